/*
 * Maps a metadata file format to a parser object that reads files of that format, through the
 * IMetadataParserFactory contract. For each format, a configuration check chooses between a parser
 * class built into this library and one produced by reflection. The factory keeps no fields, so
 * calls are independent and one instance can serve any number of them.
 */
using System;
using Valralia.ADF.MIS.DB.Public.Enum;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.DB.Public.Helper;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class MetadataParserFactoryClass : IMetadataParserFactory
    {
        #region CORE
        /// <summary>
        /// 构造
        /// </summary>
        public MetadataParserFactoryClass()
        {

        }
        #endregion

        #region IMetadataParserFactory 成员


        /// <summary>
        /// Each format uses the built-in parser, or one created by reflection when the
        /// configuration marks the built-in as not the default. An unknown format returns null.
        /// </summary>
        public IMetadataParser CreateInstance(enumMetadataFileFormat pFileType)
        {
            // Stays null on the default branch, and also when a reflection helper returns null,
            // because each branch's result is returned without a check.
            IMetadataParser parser = null;
            try
            {
                switch (pFileType)
                {
                    case enumMetadataFileFormat.enumMetadataFileFormatTXT:
                        // The configuration query runs inside the try, so a failure while reading
                        // it is also turned into the generic exception by the catch below.
                        if (MetadataFileParserConfigUtil.IsTextDefaultParser())
                        {
                            parser = new TextMetadataParserClass();
                        }
                        else
                        {
                            // The same pattern repeats for each format: a false configuration
                            // answer hands creation to the reflection helper for that format.
                            parser = ReflectorOper.CreateTextParserClass();
                        }
                        break;
                    case enumMetadataFileFormat.enumMetadataFileFormatExcel:
                        if (MetadataFileParserConfigUtil.IsExcelDefaultParser())
                        {
                            parser = new ExcelMetadataParserClass();
                        }
                        else
                        {
                            parser = ReflectorOper.CreateExcelParserClass();
                        }
                        break;
                    case enumMetadataFileFormat.enumMetadataFileFormatMDB:
                        if (MetadataFileParserConfigUtil.IsMDBDefaultParser())
                        {
                            parser = new MDBMetadataParserClass();
                        }
                        else
                        {
                            parser = ReflectorOper.CreateMDBParserClass();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                // Any exception raised while creating a parser surfaces as this generic exception
                // with a fixed message.
                throw new Exception("实例化元数据文件解析器异常");

            }
            // Reached only if no exception was raised.
            return parser;
        }

        #endregion
    }
}
