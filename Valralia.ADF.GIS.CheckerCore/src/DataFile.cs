/*
 * Describes one data file belonging to a checked data format. It holds the format name, file
 * extension, compression flag, main-file flag and a custom file-name string, along with the state
 * inherited from GwDataObject. The constructor tags the object as EnumObjectType.DataFile, and
 * GetAllChildObjects reports no children. CheckParaValid adds format and extension checks on top
 * of the base validation. Clone builds a new DataFile field by field and gives it its own copy of
 * the naming rule.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class DataFile : GwDataObject
    {
        private string _DataFormat;
        private string _FileExtension;
        private bool _IsCompression;
        private bool _isMainDataFile = false; //是否为主文件(主数据文件是指图件的特征文件，比如shp的shp文件)
        private string _fileNameRulerCustomString = string.Empty;//文件名自定义字符串

        public DataFile()
        {
            this._ObjectType = EnumObjectType.DataFile;
        }

        #region 数据特征

        /// <summary>
        ///获取或设定数据格式，aimdb,arcshp
        /// </summary>
        public string DataFormat
        {
            get { return _DataFormat; }
            set { _DataFormat = value; }
        }

        /// <summary>
        ///获取或设定文件扩展名，shp, mdb
        /// </summary>
        public string FileExtension
        {
            get { return _FileExtension; }
            set { _FileExtension = value; }
        }
        public bool IsCompression
        {
            get { return _IsCompression; }
            set { _IsCompression = value; }
        }

        /// <summary>
        ///获取或设置主文件标记
        /// </summary>
        public bool IsMainDataFile
        {
            get
            {
                return _isMainDataFile;
            }
            set
            {
                _isMainDataFile = value;
            }
        }

        public string FileNameRulerCustomString
        {
            get { return _fileNameRulerCustomString; }
            set { _fileNameRulerCustomString = value; }
        }

        #endregion

        /// <summary>
        /// Returns null rather than an empty list, so callers walking the object tree must test for
        /// null before iterating.
        /// </summary>
        public override List<GwDataObject> GetAllChildObjects()
        {
            return null;
        }

        /// <summary>
        /// Valid only when base validation passes and both DataFormat and FileExtension are
        /// non-null and non-empty; for example, format "arcshp" with an empty extension yields
        /// false.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;
            if (string.IsNullOrEmpty(_DataFormat))
                return false;
            if (string.IsNullOrEmpty(_FileExtension))
                return false;
            return true;
        }

        public override object Clone()
        {
            DataFile obj = new DataFile();
            // ParentObject, CheckObject and DataSourceLink are assigned by reference, and ID is
            // copied as-is, so the clone reports the same ID as its source.
            obj.ParentObject = this.ParentObject;
            obj.Name = this.Name;
            obj.IsCompression = this.IsCompression;
            obj.FileExtension = this.FileExtension;
            obj.Description = this.Description;
            obj.DataFormat = this.DataFormat;
            obj.CheckObject = this.CheckObject;
            obj.CheckObjectType = this.CheckObjectType;
            obj.IsCheckObject = this.IsCheckObject;
            obj.AddChild(this.ChildObjects);
            obj.IsMainDataFile = this.IsMainDataFile;
            obj.DataNameRuler = this.DataNameRuler;
            obj.DataSourceLink = this.DataSourceLink;
            obj.FileNameRulerCustomString = this.FileNameRulerCustomString;

            // A non-null DataNameRuler is replaced with its own Clone, so later edits to the
            // copy's rule do not reach the source.
            if (this.DataNameRuler == null)
            {
                obj.DataNameRuler = null;
            }
            else
            {
                obj.DataNameRuler = this.DataNameRuler.Clone();
            }
            obj.FileNameRulerCustomString = this.FileNameRulerCustomString;
            obj.ID = this.ID;
            return obj;
        }
    }
}
