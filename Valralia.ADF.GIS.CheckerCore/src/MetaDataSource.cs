/*
 * Wraps a metadata file as a data source whose key-value content is parsed lazily by
 * ParseFileContent2Pairs, choosing text, .xls or .mdb parsing from the extension. Reading Data
 * runs parseMeta, which parses text and .xls files once per instance and caches the result, but
 * re-queries .mdb files on every read using the map number field. The two-argument constructor
 * also loads the map number list for .mdb files right away.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class MetaDataSource : DataSourceBase
    {
        string name;
        string fileName;
        bool containsHead;
        string headMapNO;

        private string _mapFieldName;

        /// <summary>
        /// Not serialized, so a deserialized instance starts with false and parses its file again
        /// on the first Data read.
        /// </summary>
        [NonSerialized]
        private bool hasParse;

        private IDictionary<string, string> data;

        /// <summary>
        /// Filled only by the two-argument constructor for .mdb files or through LstMapNo;
        /// otherwise it stays null.
        /// </summary>
        private List<string> _lstMapNo = null;

        #region Constructors
        public MetaDataSource(string fileName)
        {
            this.fileName = fileName;
            name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            hasParse = false;
        }

        public MetaDataSource(string fileName, string mapNoField)
        {
            this.fileName = fileName;
            name = Path.GetFileNameWithoutExtension(fileName);
            // Must be assigned before GetMapNoList, which reads _mapFieldName to query the map
            // numbers.
            _mapFieldName = mapNoField;
            string ext = Path.GetExtension(fileName);
            if (string.Compare(ext, ".mdb", true) == 0)
            {
                GetMapNoList(fileName);
            }
            hasParse = false;
        }

        #endregion
        #region Properties

        public string Name
        {
            get
            {
                // Trimmed and upper-cased on each read; for example, a file named " sheet_a .txt"
                // gives "SHEET_A".
                return name.Trim().ToUpper();
            }
        }
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        public bool ContainsHead
        {
            get { return containsHead; }
        }

        public string HeadMapNO
        {
            get { return headMapNO; }
            set { headMapNO = value; }
        }

        public string MapFieldName
        {
            get
            {
                return _mapFieldName;
            }
            set
            {
                _mapFieldName = value;
            }
        }
        public IDictionary<string, string> Data
        {
            get
            {
                // Every read goes through parseMeta, so reading Data on an .mdb source repeats the
                // database query each time.
                parseMeta();
                return data;
            }
        }

        public List<string> LstMapNo
        {
            get { return _lstMapNo; }
            set { _lstMapNo = value; }
        }

        #endregion

        private void parseMeta()
        {
            string ext = Path.GetExtension(fileName);
            // Text and .xls files parse once, guarded by hasParse; .mdb files skip the guard and
            // never set it.
            if (!hasParse && string.Compare(ext, ".mdb", true) != 0)
            {
                if (data == null)
                {
                    data = new Dictionary<string, string>();
                }
                else
                {
                    data.Clear();
                }
                // Only .xls goes to the Excel parser; every other extension that is not .mdb,
                // .xlsx included, is read as text.
                if (string.Compare(ext, ".xls", true) == 0)
                {
                    parseExcelMetaFile();
                }
                else
                {
                    parseTextMetaFile();
                }
                hasParse = true;
            }
            else if (string.Compare(ext, ".mdb", true) == 0)
            {
                if (data == null)
                {
                    data = new Dictionary<string, string>();
                }
                else
                {
                    data.Clear();
                }
                parseMDBMetaFile();
            }
        }

        private void parseTextMetaFile()
        {
            ParseFileContent2Pairs parse = new ParseFileContent2Pairs();
            data = parse.ParseTextFileContent2Pairs(fileName);
            // Only the text path refreshes the title flag and title map number; the .xls and .mdb
            // paths leave them as they were.
            containsHead = parse.ContiansTitle;
            headMapNO = parse.MapNOInTitle;
        }

        private void parseExcelMetaFile()
        {
            ParseFileContent2Pairs parse = new ParseFileContent2Pairs();
            data = parse.ParseExcelFileContent2Pairs(fileName);
        }

        private void parseMDBMetaFile()
        {
            ParseFileContent2Pairs parse = new ParseFileContent2Pairs();
            // Relies on _mapFieldName, which the one-argument constructor leaves null unless
            // MapFieldName is set before Data is read.
            data = parse.ParseMDBtFileContent2Pairs(fileName, _mapFieldName);
        }

        private bool GetMapNoList(string fileName)
        {
            ParseFileContent2Pairs parse = new ParseFileContent2Pairs();
            _lstMapNo = parse.ParseMDBMapNoList2Pairs(fileName, _mapFieldName);
            return true;
        }

        public override ESRI.ArcGIS.Geodatabase.IWorkspace Workspace
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
    }
}
