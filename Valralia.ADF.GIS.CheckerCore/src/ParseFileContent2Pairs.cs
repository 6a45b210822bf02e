/*
 * Turns a metadata table into key/value pairs from one of three sources: a GB2312 text file, the
 * first sheet of an Excel workbook read through COM interop, or the METADATA table of a personal
 * geodatabase. Text lines are split by Disassembler into a numeric index followed by columns, and
 * which columns give key and value depends on the MetaDataColNum app setting. For text files a
 * header probe runs first and records on the instance whether a title block exists and the map
 * number in it. Repeated keys keep the first value; titled text and both MDB readers also record a
 * CheckError for each repeat. Exceptions inside the Excel and MDB try blocks are logged, and the
 * pairs gathered so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using Valralia.ADF.GIS.CheckerCore;
using System.Reflection;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility;
using System.Runtime.InteropServices;
using Valralia.ADF.GIS.Utility;
using System.Data;

using Excel = Microsoft.Office.Interop.Excel;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 解析文本文件的内容（将每行内容解析成一对键值对）等等
    /// </summary>
    public class ParseFileContent2Pairs
    {
        /// <summary>
        /// 是否含有标题
        /// </summary>
        private bool _contiansTitle;
        /// <summary>
        /// 标题中所含的图号
        /// </summary>
        private string _mapNOInTitle = "";

        /// <summary>
        /// 是否含有标题
        /// </summary>
        public bool ContiansTitle
        {
            // Set to true by the header probe during a text parse; this class never sets it back
            // to false except through the setter, so one instance keeps true after any titled
            // file.
            get { return _contiansTitle; }
            set { _contiansTitle = value; }
        }

        /// <summary>
        /// 获取标题中的图号
        /// </summary>
        public string MapNOInTitle
        {
            // Filled by the header probe from the first non-empty line when it starts with 文件 and
            // contains a colon; otherwise it keeps its previous value.
            get { return _mapNOInTitle; }
            set { _mapNOInTitle = value; }
        }


        #region 处理文本类型的元数据表
        /// <summary>
        /// 转换文件
        /// </summary>
        /// <param name="fileFullName">文本文件全路径</param>
        /// <returns></returns>
        public Dictionary<string, string> ParseTextFileContent2Pairs(string fileFullName)
        {
            // The file is read twice, once by the header probe and once to collect pairs, and the
            // probe updates ContiansTitle and MapNOInTitle as a side effect.
            return this.GetMetaTxtFileContent(fileFullName);
        }


        #endregion

        #region 处理EXCEL类型的元数据表

        public Dictionary<string, string> ParseExcelFileContent2Pairs(string fileFullName)
        {
            return this.GetMetaExcelFileContent(fileFullName);
        }

        #endregion

        #region 处理MDB类型的元数据表

        public Dictionary<string, string> ParseMDBtFileContent2Pairs(string fileFullName, string mapNoFieldName)
        {
            return this.GetMetaMDBFileContent(fileFullName, mapNoFieldName);
        }

        /// <summary>
        /// Returns the map numbers of all METADATA rows rather than key/value pairs.
        /// </summary>
        public List<string> ParseMDBMapNoList2Pairs(string fileFullName, string mapNoFieldName)
        {
            return this.GetMetaMDBMapNoList(fileFullName, mapNoFieldName);
        }

        #endregion

        #region 私有函数的获取数据

        private Dictionary<string, string> GetMetaTxtFileContent(string metaTxtFileFullName)
        {
            // A missing file yields an empty dictionary with no error record.
            Dictionary<string, string> metadataErrorPair = new Dictionary<string, string>();
            if (File.Exists(metaTxtFileFullName))
            {
                string value = string.Empty;
                string line = "";
                int lineindex = 1;

                // The probe opens its own reader, so the main reader below starts again from the
                // top of the file.
                bool contiansTitle = ContainsFileHead(metaTxtFileFullName);
                using (StreamReader sr = new StreamReader(metaTxtFileFullName, Encoding.GetEncoding("GB2312")))
                {
              
                    if (contiansTitle)
                    {
                        lineindex = 1;
                       
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.Trim() != "")
                            {
                                // lineindex counts only non-empty lines, so the first three
                                // non-empty lines, the header block, are skipped wherever blank
                                // lines sit, and pairs start at the fourth.
                                if (lineindex >= 4)
                                {
                                    line = line.Trim();
                                    System.Collections.DictionaryEntry entry = GetContent(line);
                                    if (entry.Key != null && entry.Key.ToString() != "")
                                    {
                                        // In titled files every space is removed from values, not
                                        // just outer ones, so "a b c" is stored as "abc".
                                        value = entry.Value.ToString().Trim().Replace(" ", "");
                                        // The first value for a key wins; each later repeat is
                                        // recorded as a data-source correctness CheckError against
                                        // this file and its value dropped.
                                        if (!metadataErrorPair.ContainsKey(entry.Key.ToString()))
                                        {
                                            metadataErrorPair.Add(entry.Key.ToString(), value);
                                        }
                                        else
                                        {
                                            CheckError checkError = new CheckError();
                                            checkError.CheckItemCode = "000000000";
                                            checkError.CheckItemName = "元数据数据源正确性";
                                            checkError.CheckObjectFile = metaTxtFileFullName;
                                            checkError.Classify = enumCheckErrorType.AutoCheck;
                                            checkError.ExceptionDesc ="元数据数据源存在重复项";
                                            checkError.Add();
                                        }
                                    }
                                }
                                lineindex++;
                            }
                        }
                    }
                    else
                    {
                        lineindex = 1;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.Trim() != "")
                            {
                                line = line.Trim();
                                System.Collections.DictionaryEntry entry = GetContent(line);
                                // Untitled files keep values with inner spaces and skip repeated
                                // keys silently, with no error record.
                                if (entry.Key != null && !metadataErrorPair.ContainsKey(entry.Key.ToString()))
                                {
                                    metadataErrorPair.Add(entry.Key.ToString(), entry.Value.ToString());
                                }
                                lineindex++;
                            }
                        }
                    }
                }
            }

            return metadataErrorPair;
        }

        /// <summary>
        /// Looks only at the first three non-empty lines. A first line starting with 文件 supplies
        /// the title map number, and a second line beginning with datamark, in any case, marks the
        /// file as having a header.
        /// </summary>
        private bool ContainsFileHead(string metaTxtFileFullName)
        {
            string line = "";
            bool hasHander = false;
            int lineindex = 1;
            using (StreamReader sr = new StreamReader(metaTxtFileFullName, Encoding.GetEncoding("GB2312")))
            {
                
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Trim() != "")
                    {
                        if (lineindex == 1)
                        {
                            // Text after the first ASCII colon and before any second one becomes
                            // the map number, e.g. "文件: ABC" gives "ABC".
                            string titleflag = line.Trim().Length >= 2 ? line.Trim().Substring(0, 2).ToLower() : "";
                            if (titleflag == "文件" && line.Contains(":"))
                            {
                                _mapNOInTitle = line.Split(':')[1].Trim();
                            }
                        }

                        // Only the second non-empty line is tested, and finding datamark ends the
                        // scan early with true.
                        if (lineindex == 2 && line.Trim().Length >= 8 && line.Trim().Substring(0, 8).ToLower() == "datamark")
                        {
                            hasHander = true;
                            this._contiansTitle = true;
                            break;
                        }
                        lineindex++;
                        // After three non-empty lines without a datamark line, the probe stops and
                        // returns false.
                        if (lineindex >= 4)
                        {
                            break;
                        }
                    }
                }
                sr.Close();
            }

            return hasHander;
        }

        /// <summary>
        /// 从读到的行中分解出值（需要对元数据文件的格式做以下要求：“序号空格Key空格Value（空值或者有效值）”）
        /// </summary>
        /// <param name="strLine"></param>
        /// <returns></returns>
        private System.Collections.DictionaryEntry GetContent(string strLine)
        {
            // Returns a default entry with a null Key when the line has too few columns; callers
            // use that to skip the line.
            System.Collections.DictionaryEntry dictionaryEntry = new System.Collections.DictionaryEntry();
            System.Collections.Generic.IList<string> parts = Disassembler.DisassembleString(strLine);
            // The MetaDataColNum app setting must be present, because its value is upper-cased
            // directly. A value of 4 means an extra column before the key, and anything else means
            // three columns.
            string MetaDataColNum = System.Configuration.ConfigurationManager.AppSettings["MetaDataColNum"].ToUpper() == "4" ? "4" : "3";
            // Four-column mode needs index, extra column and key (3 parts); three-column mode
            // needs index and key (2 parts). Lines that Disassembler rejects give 0 parts and fall
            // through.
            if (parts.Count >= (MetaDataColNum == "4" ? 3 : 2))
            {
                if (MetaDataColNum == "4")
                {
                    dictionaryEntry = new System.Collections.DictionaryEntry();
                    // Keys are trimmed and upper-cased. In four-column mode, "5 A TITLE some text"
                    // gives key "TITLE" and value "some text"; with only three parts the value is
                    // empty.
                    dictionaryEntry.Key = parts[2].Trim().ToUpper();
                    if (parts.Count == 3)
                    {
                        dictionaryEntry.Value = "";
                    }
                    else
                    {
                        dictionaryEntry.Value = parts[3];
                    }
                }
                else
                {
                    dictionaryEntry = new System.Collections.DictionaryEntry();
                    // In three-column mode a fourth part is not used: "5 TITLE some more text"
                    // gives value "some", because Disassembler splits out a third single token
                    // before the remainder.
                    dictionaryEntry.Key = parts[1].Trim().ToUpper();
                    if (parts.Count == 2)
                    {
                        dictionaryEntry.Value = "";
                    }
                    else
                    {
                        dictionaryEntry.Value = parts[2];
                    }
                }
            }
            return dictionaryEntry;
        }

        #endregion


        #region 处理EXCEL类型的元数据方法

        /// <summary>
        /// Excel opens only a copy in the temp folder, not the source file, and a hidden Excel
        /// instance is started for each call.
        /// </summary>
        private Dictionary<string, string> GetMetaExcelFileContent(string metaExcelFileFullName)
        {
            Dictionary<string, string> metadataErrorPair = new Dictionary<string, string>();

            Excel.Application app = null;
            Excel.Workbooks workbooks = null;
            Excel.Workbook workbook = null;
            Excel.Sheets worksheets = null;
            Excel._Worksheet worksheet = null;
            string tmpFile = "";

            try
            {
                // Requires Excel to be installed. A failure in this try block is logged, and the
                // method then returns an empty dictionary.
                app = new Excel.ApplicationClass();
                ((Excel._Application)app).Visible = false;

                // The copy keeps the source file name and overwrites any file of that name already
                // in the temp folder.
                tmpFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(metaExcelFileFullName));
                File.Copy(metaExcelFileFullName, tmpFile, true);

                workbooks = ((Excel._Application)app).Workbooks;
                workbook = workbooks._Open(tmpFile, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                worksheets = ((Excel._Workbook)workbook).Sheets;
                // Excel sheet indexes start at 1, so this is the first sheet, and other sheets are
                // ignored.
                worksheet = (Excel._Worksheet)worksheets[1];

                metadataErrorPair = this.getFieldAndValueFromExcel(worksheet);

            }
            catch (Exception ex)
            {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            finally
            {
                // COM objects are released child first: sheet, sheet collection, workbook (closed
                // without saving), workbooks, then the application after Quit.
                releaseCOMObject(worksheet);
                releaseCOMObject(worksheets);

                if (workbook != null)
                {
                    ((Excel._Workbook)workbook).Close(false, Missing.Value, Missing.Value);
                }
                releaseCOMObject(workbook);

                if (workbooks != null)
                {
                    workbooks.Close();
                }
                releaseCOMObject(workbooks);

                if (app != null)
                {
                    ((Excel._Application)app).Quit();
                }
                releaseCOMObject(app);

                // GC.Collect runs before the copy is deleted. A failed delete is ignored and
                // leaves the copy in the temp folder.
                System.GC.Collect();
                if (File.Exists(tmpFile))
                {
                    try
                    {
                        File.Delete(tmpFile);
                    }
                    catch { }
                }
            }

            return metadataErrorPair;
        }

        /// <summary>
        /// Setting comObj to null clears only this parameter; the caller's variable still holds the
        /// released reference.
        /// </summary>
        private void releaseCOMObject(object comObj)
        {
            if (comObj != null)
            {
                if (Marshal.IsComObject(comObj)) Marshal.ReleaseComObject(comObj);
                comObj = null;
            }
        }
        /// <summary>
        /// 从excel中得到键值对
        /// </summary>
        /// <param name="xSheet"></param>
        /// <returns></returns>
        private Dictionary<string, string> getFieldAndValueFromExcel(Microsoft.Office.Interop.Excel._Worksheet xSheet)
        {
            // Errors are logged, and the pairs read before the failure are returned.
            Dictionary<string, string> metaDataValues = new Dictionary<string, string>();
            try
            {
                if (xSheet != null)
                {
                    int rowCount = xSheet.Rows.Count;
                    // The last used row is the first used row plus the row count minus one, e.g. a
                    // used range starting at row 2 with 10 rows ends at row 11.
                    int rowLast = xSheet.UsedRange.Row + xSheet.UsedRange.Rows.Count - 1;
                    int colLast = xSheet.UsedRange.Columns.Count;
                    int rowFirst = xSheet.UsedRange.Row;
                    int colFirst = xSheet.UsedRange.Column;


                    string fieldname = "";
                    string fieldvalue = "";
                    // The first used row is treated as a header and skipped.
                    rowFirst = rowFirst + 1;
                    for (int index = rowFirst; index <= rowLast; index++)
                    {
                        // The first used column holds field names and the column right after it
                        // holds their values; only these two columns are read.
                        Microsoft.Office.Interop.Excel.Range c1 = xSheet.Cells[index, colFirst] as Microsoft.Office.Interop.Excel.Range;
                        Microsoft.Office.Interop.Excel.Range c2 = xSheet.Cells[index, colFirst + 1] as Microsoft.Office.Interop.Excel.Range;
                        fieldvalue = "";
                        // Emptiness is tested on Value2, but the stored strings come from Text,
                        // the cell as displayed with its formatting.
                        if (c1.Value2 != null)
                        {
                            fieldname = c1.Text.ToString();
                            if (fieldname != "")
                            {
                                if (c2.Value2 != null)
                                {
                                    fieldvalue = c2.Text.ToString();
                                }
                                // Repeated names keep the first value, with no CheckError.
                                if (!metaDataValues.ContainsKey(fieldname))
                                {
                                    metaDataValues.Add(fieldname, fieldvalue);
                                }
                            }
                        }
                 
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return metaDataValues;
        }

        #endregion

        #region 处理MDB类型的元数据方法

        /// <summary>
        /// Reads the METADATA row whose mapNoFieldName column equals the current task name and
        /// turns each column into a name/value pair.
        /// </summary>
        private Dictionary<string, string> GetMetaMDBFileContent(string metaMDBFileFullName, string mapNoFieldName)
        {
            Dictionary<string, string> metadataErrorPair = new Dictionary<string, string>();
            if (!File.Exists(metaMDBFileFullName))
            {
                return metadataErrorPair;
            }

            ESRI.ArcGIS.Geodatabase.IWorkspace workSpace = Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.OpenPersonalGDBWorkspace(metaMDBFileFullName);
            if (workSpace == null)
            {
                return metadataErrorPair;
            }

            try
            {
                // DBWorkspaceHelper holds the workspace statically, so ExcuteQurey runs against
                // this file until CloseDatabasae in finally. The early return below still passes
                // through finally.
                DBWorkspaceHelper.WorkSpace = workSpace;

                string mapNO = ApplicationUtility.CurrentRuntime.CurrentTask.Name;
                // Single quotes in the task name are doubled for the SQL literal, while the field
                // name is inserted as given.
                string sql = string.Format("SELECT * FROM METADATA WHERE {0}='{1}'", mapNoFieldName, (mapNO ?? "").Replace("'", "''"));
                System.Data.DataTable dt = DBWorkspaceHelper.ExcuteQurey(sql);

                // No matching row gives an empty dictionary; with several matches, only the first
                // row is read.
                if (dt.Rows.Count == 0)
                {
                    return metadataErrorPair;
                }
                string strFields = string.Empty;
                string strValue = string.Empty;

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strFields = dt.Columns[j].ToString();
                    strValue = CommonUtil.GetStringValue(dt.Rows[0][strFields]);
                    // A column name already present is recorded as a CheckError and its value
                    // dropped.
                    if (metadataErrorPair.ContainsKey(strFields))
                    {
                        CheckError checkError = new CheckError();
                                            checkError.CheckItemCode = "000000000";
                                            checkError.CheckItemName = "元数据数据源正确性";
                                            checkError.CheckObjectFile = metaMDBFileFullName;
                                            checkError.Classify = enumCheckErrorType.AutoCheck;
                                            checkError.ExceptionDesc ="元数据数据源存在重复项";
                                            checkError.Add();
                    }
                    else
                    {
                        metadataErrorPair.Add(strFields, strValue);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                DBWorkspaceHelper.CloseDatabasae();
            }

            return metadataErrorPair;
        }

        /// <summary>
        /// For the listed scales, slides a 10-character window from the left across a longer mapNO
        /// and keeps the first window that MapNoUtil.ValidMapNO accepts, returning false if none
        /// matches. scale_2000 does the same with 12 characters and ValidMapNo2K. Other scales
        /// return true and leave mapNO unchanged.
        /// </summary>
        private bool GetMapNO(ref string mapNO)
        {
            enumMapScale scale = ((MetaDataModel)ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.CheckObject).Scale;
            if ((scale == enumMapScale.scale_50w)
                || (scale == enumMapScale.scale_25w)
                || (scale == enumMapScale.enumMS_250000)
                || (scale == enumMapScale.enumMS_100000)
                || (scale == enumMapScale.enumMS_50000)
                || (scale == enumMapScale.enumMS_25000)
                || (scale == enumMapScale.enumMS_10000)
                || (scale == enumMapScale.enumMS_5000)
                || (scale == (enumMapScale)16))
            {
                string resMapNO = string.Empty;
                bool founded = false;
                if (mapNO.Length > 10)
                {
                    // Example: a 13-character input is tried at offsets 0 through 3, and on a
                    // match mapNO is replaced by that substring.
                    for (int i = 0; i <= mapNO.Length - 10; i++)
                    {
                        resMapNO = mapNO.Substring(i, 10);
                        if (MapNoUtil.ValidMapNO(resMapNO, scale))
                        {
                            founded = true;
                            mapNO = resMapNO;
                            break;
                        }

                    }
                    if (!founded)
                    {
                        return false;
                    }
                }
                else
                {
                    if (MapNoUtil.ValidMapNO(resMapNO, scale))
                    {
                        mapNO = resMapNO;
                    }
                }

            }
            else if (scale == enumMapScale.scale_2000)
            {
                string resMapNO = string.Empty;
                bool founded = false;
                if (mapNO.Length > 12)
                {
                    for (int i = 0; i <= mapNO.Length - 12; i++)
                    {
                        resMapNO = mapNO.Substring(i, 12);
                        if (MapNoUtil.ValidMapNo2K(resMapNO))
                        {
                            founded = true;
                            mapNO = resMapNO;
                            break;
                        }

                    }
                    if (!founded)
                    {
                        return false;
                    }
                }
                else
                {
                    if (MapNoUtil.ValidMapNo2K(resMapNO))
                    {
                        mapNO = resMapNO;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the map-number values of every METADATA row in row order, each value once. It
        /// follows the same static DBWorkspaceHelper open and close pattern as
        /// GetMetaMDBFileContent.
        /// </summary>
        private List<string> GetMetaMDBMapNoList(string metaMDBFileFullName, string mapNoFieldName)
        {
            List<string> metadataErrorPair = new List<string>();
            if (!File.Exists(metaMDBFileFullName))
            {
                return metadataErrorPair;
            }
            ESRI.ArcGIS.Geodatabase.IWorkspace workSpace = Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.OpenPersonalGDBWorkspace(metaMDBFileFullName);
            if (workSpace == null)
            {
                return metadataErrorPair;
            }
            try
            {
                DBWorkspaceHelper.WorkSpace = workSpace;
                // Only the first selected column is read per row, and the field name goes into the
                // SQL as given.
                string sql = string.Format("SELECT {0} FROM METADATA", mapNoFieldName);
                System.Data.DataTable dt = DBWorkspaceHelper.ExcuteQurey(sql);
                if (dt.Rows.Count == 0)
                {
                    return metadataErrorPair;
                }
                string strValue = string.Empty;

                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    strValue = CommonUtil.GetStringValue(dt.Rows[j][0]);
                    // Each repeat after the first adds its own CheckError, so a value present
                    // three times gives two records.
                    if (metadataErrorPair.Contains(strValue))
                    {
                        CheckError checkError = new CheckError();
                                            checkError.CheckItemCode = "000000000";
                                            checkError.CheckItemName = "元数据数据源正确性";
                                            checkError.CheckObjectFile = metaMDBFileFullName;
                                            checkError.Classify = enumCheckErrorType.AutoCheck;
                                            checkError.ExceptionDesc ="元数据数据源存在重复项";
                                            checkError.Add();
                    }
                    else
                    {
                        metadataErrorPair.Add(strValue);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                DBWorkspaceHelper.CloseDatabasae();
            }

            return metadataErrorPair;
        }

        #endregion


    }
}
