/*
 * Reads a GB2312-encoded text metadata file line by line and turns each nonblank line into a
 * MetaItem holding an upper-cased field name and a value. Read passes the path to getContents,
 * which skips blank lines and calls getContent on each remaining line. Lines that split into too
 * few parts are dropped. The MetaDataColNum app setting decides whether the name is in the second
 * or third split part. IsValid reruns a file-existence check on CurrentMetaFile every time it is
 * read, and appends a message to logMessage when the check fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Configuration;


namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 文本格式元数据文件解析类
    /// </summary>
    class TextMetadataParserClass : MetadataParserClass
    {
        /// <summary>
        /// Set to TXT in the constructor and never changed afterwards.
        /// </summary>
        enumMetadataFileFormat metadataFileFormat;
        /// <summary>
        /// Overwritten on every IsValid read, so it only holds the result of the latest check.
        /// </summary>
        private bool isValid;
        public TextMetadataParserClass()
        {
            this.metadataFileFormat = enumMetadataFileFormat.enumMetadataFileFormatTXT;
        }

        public override enumMetadataFileFormat MetadataFileFormat
        {
            get
            {
                return this.metadataFileFormat;
            }
        }

        private IList<MetaItem> getContents(string metaFile)
        {
            IList<MetaItem> metaItemList = new List<MetaItem>();
            using (StreamReader sr = new StreamReader(metaFile, Encoding.GetEncoding("GB2312")))
            {
                string strline = "";
                MetaItem m = null;
                while ((strline = sr.ReadLine()) != null)
                {
                    if (strline.Trim() == "")
                    {
                        continue;
                    }
                    // getContent returns null for lines with too few parts, and those lines are
                    // not added.
                    m = this.getContent(strline);
                    if (m != null)
                    {
                        metaItemList.Add(m);
                    }
                }
                sr.Close();
            }
            return metaItemList;
        }

        public override bool IsValid
        {
            get
            {
                this.isValid = checkValid();
                return this.isValid;
            }
        }

        public override IList<MetaItem> Read(string metaFile)
        {
            return this.getContents(metaFile);
        }

        //读取一行分割为对应的属性信息及属性内容
        private MetaItem getContent(string strLine)
        {
            MetaItem meta = null;
            //行内容分割
            IList<string> divString = Disassembler.DisassembleString(strLine);
            //分割后属性行中的字段个数（如果是3，属性行分割后为3部分构成；如果是4，属性行分割后为4个部分构成）
            string colNum =  (ConfigurationManager.AppSettings["MetaDataColNum"].ToUpper() == "4" ? "4" : "3");
            // With the setting 4, a line split into [a, b, NAME, value] yields NAME and value;
            // with any other setting, [a, NAME, value] yields NAME and value. A line with a
            // missing value part gets an empty value. In 4 mode, a two-part line yields null.
            if (divString.Count >= 2)
            {
                if (colNum == "4")
                {
                    if (divString.Count >= 3)
                    {
                        meta = new MetaItem();
                        // The name is trimmed and upper-cased, but the value is kept exactly as
                        // split, including any whitespace.
                        meta.FieldName = divString[2].Trim().ToUpper();
                        if (divString.Count == 3)
                        {
                            meta.FieldValue = "";
                        }
                        else
                        {
                            // Any parts after the fourth are ignored.
                            meta.FieldValue = divString[3];
                        }
                    }
                }
                else
                {
                    meta = new MetaItem();
                    meta.FieldName = divString[1].Trim().ToUpper();
                    //如果列数是2则说明，比如“GEOCSETYPE=” 表示属性值为空
                    if (divString.Count == 2)
                    {
                        meta.FieldValue = "";
                    }
                    else
                    {
                        meta.FieldValue = divString[2];
                    }
                }            
            }
            return meta;
        }

        /// <summary>
        /// Only checks that the file exists and returns true whenever it does.
        /// </summary>
        private bool checkValid()
        {
            string noticeMsg = string.Empty;
            bool valid = false;
            if (!File.Exists(this.CurrentMetaFile))
            {
                noticeMsg = "元数据文件不存在！";
                // Appended to logMessage with no separator, so messages from repeated failures run
                // together.
                logMessage.Append(noticeMsg);
                valid = false;
                return valid;
            }
            return true;
        }
    }
}
