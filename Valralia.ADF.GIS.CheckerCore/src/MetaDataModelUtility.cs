/*
 * Turns a metadata template file into a list of check fields. It chooses a parser from the file
 * extension and keeps only the field name of each parsed item.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO;

using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Enum;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class MetaDataModelUtility
    {
        /// <summary>
        /// 导入元数据文件，生成元数据检查模型
        /// </summary>
        /// <param name="metaFile"></param>
        /// <returns></returns>
        public static List<CheckMetaField> ImportMetadataTemplate(string metaFile)
        {
            IMetadataParser parser = null;
            IMetadataParserFactory parserFactory = new MetadataParserFactoryClass();
            IList<MetaItem> list = null;

            // The extension comparison ignores case, so .XLS and .MDB also match. Files ending in
            // .xlsx, or with any other extension, go to the text parser.
            if (String.Compare(Path.GetExtension(metaFile), ".xls", true) == 0)
            {
                parser = parserFactory.CreateInstance(enumMetadataFileFormat.enumMetadataFileFormatExcel);

            }
            else if (String.Compare(Path.GetExtension(metaFile), ".mdb", true) == 0)
            {
                parser = parserFactory.CreateInstance(enumMetadataFileFormat.enumMetadataFileFormatMDB);
            }
            else
            {
                parser = parserFactory.CreateInstance(enumMetadataFileFormat.enumMetadataFileFormatTXT);
            }

            list = parser.Read(metaFile);

            List<CheckMetaField> fields = new List<CheckMetaField>();

            // When Read returns null, the method returns an empty list rather than null.
            if (list != null)
            {
                foreach (MetaItem mitem in list)
                {
                    // Only the field name of each item is kept, in the order the parser returned
                    // them.
                    fields.Add(new CheckMetaField(mitem.FieldName));
                }
            }

            return fields;
        }
    }
}
