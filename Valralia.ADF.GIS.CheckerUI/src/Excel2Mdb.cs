/*
 * Imports planning spreadsheets into tables of a personal geodatabase workspace. Sheet 1 of a
 * workbook is read into a string DataTable through the XlsRead COM reader (or Excel interop), and
 * fully blank rows and columns are then dropped. Each *2Mdb import empties its T_ table, walks the
 * cleaned sheet from a fixed data row, turns Chinese names into codes through DICMANAGER/DICDETAIL
 * dictionary queries, and stores one geodatabase row per record. Set XZQDM before calling an
 * import, because most imports copy it into every row. The static members share the lazily created
 * createOp and can be used without an instance.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.DB.Public;
using System.Data;
using Microsoft.Office.Interop.Excel;
using Valralia.ADF.MIS.DB.TableFactory;
using ESRI.ArcGIS.DataSourcesGDB;
using XlsRead;
using Valralia.ADF.MIS.Utility.Core;
using DataTable = System.Data.DataTable;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Instance members depend on m_xzqdm and the database set up in the constructor. Static
    /// members rely only on their arguments and the shared createOp field.
    /// </summary>
    public class Excel2Mdb
    {
        /// <summary>
        /// Region code written into the XZQDM field of imported rows. It stays an empty string
        /// until the XZQDM setter is called.
        /// </summary>
        private string m_xzqdm = string.Empty;
        /// <summary>
        /// Construction sets up the database helper first, so the dictionary queries in the import
        /// methods have somewhere to run.
        /// </summary>
        public Excel2Mdb()
        {
            InitDBHelper();
        }

        /// <summary>
        /// Write-only. There is no getter, so the value can only be read back through the rows it
        /// is stored in.
        /// </summary>
        public string XZQDM
        {
            set
            {
                m_xzqdm = value;
            }
        }

        /// <summary>
        /// Hands CommonUtil.InitDB the path of error.mdb in the Template folder beside the running
        /// executable.
        /// </summary>
        private void InitDBHelper()
        {
            // StartupPath has no trailing separator, so the backslash is added here.
            string strSavePath = System.Windows.Forms.Application.StartupPath + "\\Template\\error.mdb";
            CommonUtil.InitDB(strSavePath);
        }

        /// <summary>
        /// Reads sheet 1 with GetExcelTableByCom and then drops every column and every row whose
        /// cells are all blank after trimming. If the reader returns null, the first use of table
        /// throws, and the catch logs the error and returns null. With zero rows, every column
        /// counts as blank and all of them are removed.
        /// </summary>
        public static DataTable GetExcelTableByXlsReader(string excelpath)
        {
            try
            {
                DataTable table = GetExcelTableByCom(excelpath, 1);
                //删除列
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    bool bEmpty = true;
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        if (table.Rows[i][j].ToString().Trim() != "")
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    if (bEmpty)
                    {
                        // RemoveAt shifts the later columns left, so j is stepped back to check
                        // the column that moved into this slot. Example: with columns A, B, C and
                        // B blank, B is removed at j=1, j falls to 0, the loop raises it to 1, and
                        // the former C is checked next.
                        table.Columns.RemoveAt(j);
                        j--;
                    }
                }
                //删除行
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    bool bEmpty = true;
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        if (table.Rows[i][j].ToString().Trim() != "")
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    if (bEmpty)
                    {
                        // Rows shift up in the same way, so i is stepped back to check the row
                        // that moved into this slot.
                        table.Rows.RemoveAt(i);
                        i--;
                    }
                }
                return table;
            }
            catch (Exception err)
            {
                // Any failure, including a null table from the reader, is logged with the full
                // exception and yields null.
                TraceHandler.AddErrorMsg(err);
                return null;
            }
        }

        /// <summary>
        /// Copies every cell of the requested sheet into a DataTable of unnamed string columns. The
        /// first sheet row becomes an ordinary data row, not the header. Any exception, for example
        /// a cell whose value is null when ToString is called, logs only the message and returns
        /// null.
        /// </summary>
        public static DataTable GetExcelTableByCom(string excelpath, short sheetNum)
        {
            try
            {
                DataTable table = new DataTable();
                XlsRead.XlsReaderClass xlsReader = new XlsRead.XlsReaderClass();
                // The result is a two-dimensional array: dimension 0 holds rows and dimension 1
                // holds columns, and the loops below index both from 0.
                Array obj = xlsReader.ReadXls(ref excelpath, ref sheetNum);
                int colCount = obj.GetLength(1);
                for (int j = 1; j <= colCount; j++)
                {
                    // Columns get the DataTable default names, so callers address them by position
                    // only.
                    table.Columns.Add();
                }
                int len = obj.GetLength(0);
                string strTemp = string.Empty;
                for (int i = 0; i < len; i++)
                {
                    DataRow dr = table.NewRow();
                    for (int j = 0; j < colCount; j++)
                    {
                        // Each value is stored as its ToString text without trimming. Blank checks
                        // elsewhere trim it themselves.
                        strTemp = obj.GetValue(i, j).ToString();
                        dr[j] = strTemp;
                    }
                    table.Rows.Add(dr);
                }
                return table;
            }
            catch (Exception err)
            {
                // Only the message is logged here, unlike the full-exception logging in the
                // cleanup wrapper.
                TraceHandler.AddDebugMsg(err.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetExcelTableByCom, sheet row 0 supplies the column names and only the later rows
        /// become data. Cells are normalised by GetStdStr, and rows that end up entirely empty are
        /// dropped. Any exception returns null, including a conversion error, a repeated header
        /// name, or a failure inside the COM reader.
        /// </summary>
        public static DataTable GetExcelTableByComEx(string excelpath, short sheetNum)
        {
            XlsRead.XlsReaderClass xlsReader = null;
            try
            {
                DataTable table = new DataTable();
                xlsReader = new XlsRead.XlsReaderClass();
                Array obj = xlsReader.ReadXls(ref excelpath, ref sheetNum);
                int colCount = obj.GetLength(1);
                for (int j = 1; j <= colCount; j++)
                {
                    // Header text is normalised before it is used as a name, so a header cell with
                    // a line break or tab still matches the checks below.
                    string name = GetStdStr(obj.GetValue(0, j - 1).ToString());
                    DataColumn column = new DataColumn(name);
                    // These three area columns are compared in upper case and typed as double.
                    // Every other column stays a string.
                    if (name.ToUpper() == "JQNMJ" || name.ToUpper() == "JQMBNMJ" || name.ToUpper() == "GHMBNMJ")
                    {
                        column.DataType = Type.GetType("System.Double");
                    }
                    table.Columns.Add(column);
                }

                int len = obj.GetLength(0);
                string strTemp = string.Empty;
                for (int i = 1; i < len; i++)
                {
                    DataRow dr = table.NewRow();
                    for (int j = 0; j < colCount; j++)
                    {
                        strTemp = GetStdStr(obj.GetValue(i, j).ToString());
                        // A blank cell cannot go into a double column as "", so it is stored as
                        // DBNull. A non-blank value is converted when it is assigned, and text
                        // that does not parse throws, which ends the read with null.
                        if (strTemp == "" && table.Columns[j].DataType == typeof(double))
                        {
                            dr[j] = DBNull.Value;
                        }
                        else
                        {
                            dr[j] = strTemp;
                        }
                    }
                    // DBNull.ToString() is an empty string, so blank double cells count as empty
                    // here just like blank text cells.
                    bool bEmpty = true;
                    foreach (DataColumn dc in table.Columns)
                    {
                        if (!string.IsNullOrEmpty(dr[dc].ToString()))
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    // Only rows holding at least one value are added. A row made only of
                    // whitespace, tabs or line breaks is discarded.
                    if (!bEmpty)
                    {
                        table.Rows.Add(dr);
                    }
                }
                // The reader object is released only after the table has been filled.
                if (System.Runtime.InteropServices.Marshal.IsComObject(xlsReader)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xlsReader);
                return table;
            }
            catch (Exception err)
            {
                TraceHandler.AddDebugMsg(err.Message);
                return null;
            }
        }
        /// <summary>
        /// Trims the outer whitespace and then removes every carriage return, line feed and tab,
        /// including inner ones. Ordinary inner spaces are kept. Example: " 12\t3\r\n " trims to
        /// "12\t3", which becomes "123".
        /// </summary>
        private static string GetStdStr(string value)
        {
            value = value.Trim();
            value = value.Replace("\r", "");
            value = value.Replace("\n", "");
            value = value.Replace("\t", "");
            return value;
        }

        /// <summary>
        /// Reads sheet 1 through a running Excel instance, takes each cell's displayed text with
        /// all spaces removed, and reports an area unit found in any cell. It then drops blank
        /// columns and rows, returns null when nothing remains, and drops a first row that has
        /// fewer than two filled cells.
        /// </summary>
        private DataTable GetExcelTableByExcel(string excelpath, out string areaUnit)
        {
            areaUnit = "";
            try
            {
                DataTable table = new DataTable();
                // Starts a separate Excel application. It is closed with Quit only when reading
                // succeeds.
                Microsoft.Office.Interop.Excel.Application xlsApp = new ApplicationClass();
                Workbook xlsBook = xlsApp.Workbooks.Open(excelpath, Type.Missing, false, Type.Missing, Type.Missing, Type.Missing, true, Type.Missing,
                                     Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                Microsoft.Office.Interop.Excel.Worksheet xlsSheet = (Worksheet)xlsBook.Worksheets[1];
                // Range.Text returns the text as Excel displays it, which depends on column width,
                // so the columns are fitted before any cell is read.
                xlsSheet.Columns.AutoFit();

                for (int j = 1; j <= xlsSheet.UsedRange.Columns.Count; j++)
                {
                    table.Columns.Add();
                }
                for (int i = 1; i <= xlsSheet.UsedRange.Rows.Count; i++)
                {
                    DataRow dr = table.NewRow();
                    for (int j = 1; j <= xlsSheet.UsedRange.Columns.Count; j++)
                    {
                        // Cells of UsedRange are addressed relative to the used area, so i=1, j=1
                        // is its top-left cell even when the sheet data does not start at A1.
                        Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)xlsSheet.UsedRange.Cells[i, j];
                        string strTemp = range.Text.ToString().Replace("\r", "").Trim();
                        // All spaces are removed, not only the outer ones, so label text such as a
                        // unit caption loses its inner spacing too.
                        strTemp = strTemp.Replace(" ", "");
                        dr[j - 1] = strTemp;
                        // For each cell, the unit words are tested in the order square metres,
                        // hectares, mu, and the first match wins. A later cell containing a unit
                        // overwrites the result, so the last such cell in row-major order decides
                        // areaUnit.
                        if (strTemp.Contains("平方米"))
                        {
                            areaUnit = "平方米";
                        }
                        else if (strTemp.Contains("公顷"))
                        {
                            areaUnit = "公顷";
                        }
                        else if (strTemp.Contains("亩"))
                        {
                            areaUnit = "亩";
                        }
                    }
                    table.Rows.Add(dr);
                }
                // The workbook is closed without saving before the instance is quit.
                xlsBook.Close(false, Type.Missing, false);
                xlsApp.Workbooks.Close();
                xlsApp.Quit();

                for (int j = 0; j < table.Columns.Count; j++)
                {
                    bool bEmpty = true;
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        if (table.Rows[i][j].ToString().Trim() != "")
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    if (bEmpty)
                    {
                        table.Columns.RemoveAt(j);
                        j--;
                    }
                }

                for (int i = 0; i < table.Rows.Count; i++)
                {
                    bool bEmpty = true;
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        if (table.Rows[i][j].ToString().Trim() != "")
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    if (bEmpty)
                    {
                        table.Rows.RemoveAt(i);
                        i--;
                    }
                }
                // When every row was blank, the method returns null rather than an empty table, so
                // callers must check for null.
                if (table.Rows.Count == 0)
                {
                    return null;
                }

                // Counts the filled cells of the first remaining row. Example: a title typed only
                // in A1 gives nNum=1 and the row is removed, while a header row with labels in two
                // or more columns is kept.
                int nNum = 0;
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (table.Rows[0][i].ToString().Trim() != "")
                    {
                        nNum++;
                    }
                }
                //第一行有值的列不足两列时不作为表头，删除该行
                if (nNum <= 1)
                {
                    table.Rows.RemoveAt(0);
                }
                // At most one leading row is removed here. A second title-like row stays in the
                // data.
                return table;
            }
            catch (Exception err)
            {
                TraceHandler.AddDebugMsg(err.Message);
                return null;
            }
        }
        /// <summary>
        /// The path every import method uses. It reads sheet 1 with the unit-detecting
        /// GetExcelTableByCom overload and applies the same blank-column, blank-row and title-row
        /// cleanup as the Excel interop reader. Because the columns are removed first, the fixed
        /// column indexes used by the imports refer to the cleaned table, and a blank sheet column
        /// shifts them.
        /// </summary>
        private DataTable GetExcelTableByXlsReader(string excelpath, out string areaUnit)
        {
            areaUnit = "";
            try
            {
                // areaUnit receives the unit found by the reader, which scans every cell,
                // including the cells of rows and columns removed below.
                DataTable table = GetExcelTableByCom(excelpath, 1, out areaUnit);
                //删除列
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    bool bEmpty = true;
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        if (table.Rows[i][j].ToString().Trim() != "")
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    if (bEmpty)
                    {
                        table.Columns.RemoveAt(j);
                        j--;
                    }
                }
                //删除行
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    bool bEmpty = true;
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        if (table.Rows[i][j].ToString().Trim() != "")
                        {
                            bEmpty = false;
                            break;
                        }
                    }
                    if (bEmpty)
                    {
                        table.Rows.RemoveAt(i);
                        i--;
                    }
                }
                // A sheet with no non-blank cells gives null. The imports then throw on dt.Rows,
                // and their catch logs it.
                if (table.Rows.Count == 0)
                {
                    return null;
                }

                // Same single-row heuristic as the interop reader: a first row with zero or one
                // filled cell is treated as a title and removed.
                int nNum = 0;
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (table.Rows[0][i].ToString().Trim() != "")
                    {
                        nNum++;
                    }
                }
                //第一行有值的列不足两列时不作为表头，删除该行
                if (nNum <= 1)
                {
                    table.Rows.RemoveAt(0);
                }

                return table;
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
                return null;
            }
        }

        /// <summary>
        /// Same COM read as the static GetExcelTableByCom, but it also looks for an area unit in
        /// every untrimmed cell text.
        /// </summary>
        private DataTable GetExcelTableByCom(string excelpath, short sheetNum, out string areaUnit)
        {
            areaUnit = "";
            try
            {
                DataTable table = new DataTable();
                XlsRead.XlsReaderClass xlsReader = new XlsRead.XlsReaderClass();
                Array obj = xlsReader.ReadXls(ref excelpath, ref sheetNum);//读取excel文件中的指定表，下标从1开始。
                int colCount = obj.GetLength(1);
                for (int j = 1; j <= colCount; j++)
                {
                    table.Columns.Add();
                }
                int len = obj.GetLength(0);
                string strTemp = string.Empty;
                for (int i = 0; i < len; i++)
                {
                    DataRow dr = table.NewRow();
                    for (int j = 0; j < colCount; j++)
                    {
                        strTemp = obj.GetValue(i, j).ToString();
                        // The unit words are tested in the order square metres, hectares, mu for
                        // each cell. A later match in any cell overwrites an earlier one.
                        if (strTemp.Contains("平方米"))
                        {
                            areaUnit = "平方米";
                        }
                        else if (strTemp.Contains("公顷"))
                        {
                            areaUnit = "公顷";
                        }
                        else if (strTemp.Contains("亩"))
                        {
                            areaUnit = "亩";
                        }
                        dr[j] = strTemp;
                    }
                    table.Rows.Add(dr);
                }
                return table;
            }
            catch (Exception err)
            {
                TraceHandler.AddDebugMsg(err.Message);
                return null;
            }
        }

        /// <summary>
        /// Shared by all callers of CreateAccessTable and created on its first call. Code that uses
        /// it before that call sees null.
        /// </summary>
        public static CreateOp createOp;

        /// <summary>
        /// Returns the four-letter text "null" when the value is null, blank, or a single "|" after
        /// carriage returns are removed and it is trimmed. Otherwise it returns the cleaned text.
        /// </summary>
        private string GetDbData(object obj)
        {
            if(obj==null||obj.ToString().Replace("\r", "").Trim()==""||obj.ToString().Replace("\r", "").Trim()=="|")
            {
                return "null";
            }
            return obj.ToString().Replace("\r", "").Trim();
        }
        /// <summary>
        /// Like GetDbData, but null or blank values become an empty string, and "|" is returned
        /// unchanged.
        /// </summary>
        private string GetDbStr(object obj)
        {
            if (obj == null || obj.ToString().Replace("\r", "").Trim() == "")
            {
                return "";
            }
            return obj.ToString().Replace("\r", "").Trim();
        }

        /// <summary>
        /// 创建初始化表结构
        /// </summary>
        /// <param name="curWorkspace"></param>
        /// <param name="name"></param>
        public static void CreateAccessTable(IWorkspace curWorkspace, string name)
        {
            // Every exception is swallowed without logging, so a caller cannot tell whether the
            // table was created.
            try
            {
                if (createOp == null)
                {
                    createOp = new CreateOp();
                }
                // The new table gets only an OBJECTID object-id field. No other fields are added
                // here.
                IFields fields = new FieldsClass();
                IFieldsEdit fieldsEdit = (IFieldsEdit)fields;
                IField field = null;

                // A null field from CreateOIDField is skipped, and CreateTable is then called with
                // an empty field set.
                field = createOp.CreateOIDField("OBJECTID");
                if (field != null)
                {
                    fieldsEdit.AddField(field);
                }

                //创建指定名称的表
                createOp.CreateTable(curWorkspace, name, fields);
            }
            catch
            { 
            
            }          
        }

        #region 方法2,判断是否表存在

        /// <summary>
        /// 判断是否表存在??
        /// </summary>
        private bool hasTable(string pTableName, IWorkspace pWS, ref ITable pTable)
        {
            try
            {
                // pTable is assigned only when OpenTable succeeds. If it throws, the exception is
                // logged, false is returned, and pTable keeps whatever the caller passed in.
                pTable = (pWS as IFeatureWorkspace).OpenTable(pTableName);

                if (pTable != null)
                    return true;
                else
                    return false;
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Opens the table on every call and stores one new row. Field names missing from the table
        /// are skipped silently. Any exception is logged and gives false, and the row may already
        /// have been created by then.
        /// </summary>
        public static bool InsertTableValue(IFeatureWorkspace pFWS, string pTableName, List<string> lstFieldName, List<object> lstValue)
        {
            try
            {
                // The two lists are paired by index, so differing lengths reject the insert before
                // the table is opened.
                if (lstFieldName.Count != lstValue.Count)
                {
                    return false;
                }
                ITable table = pFWS.OpenTable(pTableName);
                IRow row = table.CreateRow();
                for (int i = 0; i < lstFieldName.Count; i++)
                {
                    string fieldName = lstFieldName[i];
                    int index = -1;
                    index = row.Fields.FindField(fieldName);
                    // FindField returns -1 for an unknown name. Such a value is dropped while the
                    // other fields are still written.
                    if (index != -1)
                    {
                        row.set_Value(index, lstValue[i]);
                    }
                }
                // Nothing is written to the table until Store runs.
                row.Store();
                return true;
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
                return false;
            }
        }

        /// <summary>
        /// 如果表存在则删除表
        /// </summary>
        /// <param name="tableBM"></param>
        private void DelExistTable(IWorkspace pWS, string tableBM, ref ITable pTable)
        {
            // Table names are always "T_" plus tableBM. When the table cannot be opened, nothing
            // is deleted and pTable is left unchanged.
            if (!hasTable("T_" + tableBM, pWS, ref pTable))
            {
                return;
            }
            // Removes every row but keeps the table and its fields, so the import that follows
            // starts empty.
            string strSql = @"Delete from T_" + tableBM + "";
            pWS.ExecuteSQL(strSql);
        }

        /// <summary>
        /// 土地利用总体规划主要控制指标表
        /// </summary>
        /// <param name="excelpath"></param>
        public void TDLYZYTKZBB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Any exception ends the import and is logged. The table has already been emptied,
            // and rows stored before the failure stay.
            try
            {
                // pTable stays null when the T_ table cannot be opened. The first CreateRow below
                // then throws, and the error is logged.
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "ZBDM", "JQNMJ", "JQMBNMJ", "GHMBNMJ", "ZBSXDM", };
                IRow pRow = null;
                int nIndex = -1;
                // Rows 0 and 1 of the cleaned sheet are taken as headings, and data starts at row
                // 2.
                for (int i = 2; i < dt.Rows.Count; i++)
                {
                    // Column 0 holds the indicator name. Doubling single quotes keeps a name
                    // containing an apostrophe inside the SQL literal.
                    string strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[i][0].ToString().Replace("'", "''") + "' and DICMANAGER.F_DICNAME='规划主要控制指标代码'";
                    DataTable dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                    // When no dictionary name matches, dtValue is empty and the row is skipped.
                    if (dtValue.Rows.Count == 0)
                    {
                        continue;
                    }
                    // XZQDM and ZBDM are set first, and the remaining columns then fill fields 1
                    // to 4 by position.
                    pRow = pTable.CreateRow();
                    nIndex = pRow.Fields.FindField("XZQDM");
                    pRow.set_Value(nIndex, m_xzqdm);
                    nIndex = pRow.Fields.FindField(strFieldName[0]);
                    pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());
                    // Sheet columns map to strFieldName by position, so the cleaned sheet must
                    // hold at most these five columns, in this order. A sixth column indexes past
                    // the array and the outer catch ends the import and logs the error.
                    for (int j = 1; j < dt.Columns.Count; j++)
                    {
                        nIndex = pRow.Fields.FindField(strFieldName[j]);
                        if (strFieldName[j] != "ZBSXDM")
                        {
                            // Blank area cells are stored as "0" rather than left empty, so zero
                            // and missing cannot be told apart afterwards.
                            if (dt.Rows[i][j].ToString() != "")
                            {
                                pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                            }
                            else
                            {
                                pRow.set_Value(nIndex, "0");
                            }
                        }
                        else
                        {
                            strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[i][j].ToString().Replace("'", "''") + "' and DICMANAGER.F_DICNAME='规划主要控制指标属性代码'";
                            dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                            if (dtValue.Rows.Count > 0)
                            {
                                pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());
                            }
                        }
                    }
                    pRow.Store();
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }

        /// <summary>
        /// 土地利用结构调整指标表
        /// </summary>
        /// <param name="excelpath"></param>
        public void TDLYJGTZB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Unlike most imports, this one stops before reading the sheet when DelExistTable
            // could not open the table.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);
                if (pTable == null)
                {
                    return;
                }
                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "DLDM", "JQNMJ", "JQMBNMJ", "GHMBNMJ", };
                IRow pRow = null;
                int nIndex = -1;
                // Data starts at row 4, so four heading rows are skipped. The land-class name
                // comes from column 1, and column 0 is never read.
                for (int i = 4; i < dt.Rows.Count; i++)
                {
                    // The land-class name must match an entry in the land-use structure class
                    // dictionary exactly. Rows with no match are skipped.
                    string strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[i][1].ToString().Replace("'", "''") + "' and DICMANAGER.F_DICNAME='规划期土地利用结构调整地类代码'";
                    DataTable dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                    if (dtValue.Rows.Count == 0)
                    {
                        continue;
                    }
                    pRow = pTable.CreateRow();
                    nIndex = pRow.Fields.FindField(strFieldName[0]);
                    pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());

                    nIndex = pRow.Fields.FindField("XZQDM");
                    pRow.set_Value(nIndex, m_xzqdm);

                    nIndex = pRow.Fields.FindField(strFieldName[1]);
                    // Columns 2, 4 and 6 feed JQNMJ, JQMBNMJ and GHMBNMJ in turn. Columns 3 and 5
                    // and any column after 6 are not read. Each blank becomes "0".
                    if (dt.Rows[i][2].ToString() != "")
                    {
                        pRow.set_Value(nIndex, dt.Rows[i][2].ToString());
                    }
                    else
                    {
                        pRow.set_Value(nIndex, "0");
                    }

                    nIndex = pRow.Fields.FindField(strFieldName[2]);
                    if (dt.Rows[i][4].ToString() != "")
                    {
                        pRow.set_Value(nIndex, dt.Rows[i][4].ToString());
                    }
                    else
                    {
                        pRow.set_Value(nIndex, "0");
                    }

                    nIndex = pRow.Fields.FindField(strFieldName[3]);
                    if (dt.Rows[i][6].ToString() != "")
                    {
                        pRow.set_Value(nIndex, dt.Rows[i][6].ToString());
                    }
                    else
                    {
                        pRow.set_Value(nIndex, "0");
                    }
                    pRow.Store();
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }       
        }

        /// <summary>
        /// 用途分区类型面积表
        /// </summary>
        /// <param name="excelpath"></param>
        public void TDYTFQMJB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Each value cell of the sheet becomes its own row, combining the unit name in column
            // 0 with the zone type named in header row 1.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "XZDW", "YTFQLXDM", "YTFQMJ" };
                IRow pRow = null;
                int nIndex = -1;

                // The loop stops one row short of the end, so i+1 is always a valid row. The last
                // row itself can still be read as i+1.
                for (int i = 1; i < dt.Rows.Count - 1; i++)
                {
                    // The skip test looks at column 0 of row i, while the values written below
                    // come from row i+1.
                    if (dt.Rows[i][0].ToString() == "")
                    {
                        continue;
                    }

                    for (int j = 1; j < dt.Columns.Count; j++)
                    {
                        // Zone type names come from header row 1, with line breaks removed, for
                        // every column. The same lookup is repeated for each data row.
                        string strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[1][j].ToString().Replace("\n", "").Replace("'", "''") + "' and DICMANAGER.F_DICNAME='用途分区类型代码'";
                        DataTable dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                        if (dtValue.Rows.Count == 0)
                        {
                            continue;
                        }
                        pRow = pTable.CreateRow();
                        nIndex = pRow.Fields.FindField(strFieldName[1]);
                        pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());

                        nIndex = pRow.Fields.FindField("XZQDM");
                        pRow.set_Value(nIndex, m_xzqdm);

                        nIndex = pRow.Fields.FindField(strFieldName[0]);
                        // XZDW and YTFQMJ are taken from row i+1. Example: at i=1 the row reads
                        // its unit and area from cleaned row 2 and its type from row 1.
                        pRow.set_Value(nIndex, dt.Rows[i + 1][0].ToString());

                        nIndex = pRow.Fields.FindField(strFieldName[2]);
                        if (dt.Rows[i + 1][j].ToString() != "")
                        {
                            pRow.set_Value(nIndex, dt.Rows[i + 1][j].ToString());
                        }
                        else
                        {
                            pRow.set_Value(nIndex, "0");
                        }
                        pRow.Store();
                    }
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }

        /// <summary>
        /// 耕地保有量表
        /// </summary>
        /// <param name="excelpath"></param>
        public void GDBYLBHQKB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Maps one planning-period row to QXLX plus eight area fields. Columns 7 and the last
            // column are not read.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "QXLX", "TDZLZJGD", "TDFKZJGD", "TDKFZJGD", "QTZJGD", "JSZYJSGD", "ZHJSGD", "QTJSGD", "GHQJJZJ" };
                IRow pRow = null;
                int nIndex = -1;
                // Data starts at row 3. The period type in column 0 is looked up after its line
                // breaks are removed.
                for (int i = 3; i < dt.Rows.Count; i++)
                {
                    string strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[i][0].ToString().Replace("\n", "").Replace("'", "''") + "' and DICMANAGER.F_DICNAME='耕地保有量规划期限类型代码'";
                    DataTable dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                    if (dtValue.Rows.Count == 0)
                    {
                        continue;
                    }
                    pRow = pTable.CreateRow();
                    nIndex = pRow.Fields.FindField(strFieldName[0]);
                    pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());

                    nIndex = pRow.Fields.FindField("XZQDM");
                    pRow.set_Value(nIndex, m_xzqdm);

                    // Columns 3 to 6 go to fields 1 to 4 (j-2). Example: column 3 fills TDZLZJGD
                    // and column 6 fills QTZJGD. Columns 1 and 2 are not read.
                    for (int j = 3; j < 7; j++)
                    {
                        nIndex = pRow.Fields.FindField(strFieldName[j - 2]);
                        if (dt.Rows[i][j].ToString() != "")
                        {
                            pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                        }
                        else
                        {
                            pRow.set_Value(nIndex, "0");
                        }
                    }
                    // From column 8 the offset becomes j-3. With 12 columns, columns 8, 9 and 10
                    // fill JSZYJSGD, ZHJSGD and QTJSGD, and column 11 is left out by Count-1.
                    // GHQJJZJ (index 8) is reached only with at least 13 columns.
                    for (int j = 8; j < dt.Columns.Count - 1; j++)
                    {
                        nIndex = pRow.Fields.FindField(strFieldName[j - 3]);
                        if (dt.Rows[i][j].ToString() != "")
                        {
                            pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                        }
                        else
                        {
                            pRow.set_Value(nIndex, "0");
                        }
                    }
                    pRow.Store();
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }

        /// <summary>
        /// 重点建设项目用地规划表
        /// </summary>
        /// <param name="excelpath"></param>
        public void ZDJSXMYDGHB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Each project row becomes one record. The type code comes from the dictionary, and
            // the other columns map by position to strFieldName.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "XMLXDM", "XMMC", "JSXZDM", "JSNX", "YDGM", "XZJSYDMJ", "ZYGDMJ", "SJXZ", "BZ" };
                IRow pRow = null;
                int nIndex = -1;
                // Data starts at row 2. A row with a blank column 1 is treated as having no
                // project and is skipped before any lookup.
                for (int i = 2; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][1].ToString() == "")
                    {
                        continue;
                    }

                    string strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[i][0].ToString().Replace("'", "''") + "' and DICMANAGER.F_DICNAME='重点建设项目类型代码'";
                    DataTable dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                    if (dtValue.Rows.Count == 0)
                    {
                        continue;
                    }
                    pRow = pTable.CreateRow();
                    nIndex = pRow.Fields.FindField(strFieldName[0]);
                    pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());

                    nIndex = pRow.Fields.FindField("XZQDM");
                    pRow.set_Value(nIndex, m_xzqdm);

                    // Columns 1 to Count-2 map to the field with the same index, and the last
                    // column is never read. Example: with 10 columns, column 8 fills BZ and column
                    // 9 is ignored.
                    for (int j = 1; j < dt.Columns.Count - 1; j++)
                    {
                        // Only column 2 (JSXZDM) is translated through the construction-nature
                        // dictionary. Every other column is written as text, with a blank stored
                        // as "0".
                        if (strFieldName[j] != "JSXZDM")
                        {
                            nIndex = pRow.Fields.FindField(strFieldName[j]);
                            if (dt.Rows[i][j].ToString() != "")
                            {
                                pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                            }
                            else
                            {
                                pRow.set_Value(nIndex, "0");
                            }
                        }
                        else
                        {
                            nIndex = pRow.Fields.FindField(strFieldName[j]);
                            strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[i][j].ToString().Replace("'", "''") + "' and DICMANAGER.F_DICNAME='重点建设项目建设性质代码'";
                            dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                            // A construction nature with no code leaves dtValue empty, and the
                            // field is then left unset.
                            if (dtValue.Rows.Count > 0)
                            {
                                pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());
                            }
                        }
                    }
                    pRow.Store();
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }

        /// <summary>
        /// 规划控制指标表
        /// </summary>
        /// <param name="excelpath"></param>
        public void GHKZZBB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Turns a grid of indicator values into one row per cell. The indicator code comes
            // from header row 1 of that cell's column, and the value goes to MJ.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "ZBLXDM", "MJ" };
                IRow pRow = null;
                int nIndex = -1;

                // Rows 2 to Count-2 are data. The last cleaned row is not imported.
                for (int i = 2; i < dt.Rows.Count - 1; i++)
                {
                    // Columns from 1 onward are read, so column 0 is never stored.
                    for (int j = 1; j < dt.Columns.Count; j++)
                    {
                        // The header text has its line breaks removed before it is looked up in
                        // the main control indicator dictionary. A column whose header has no code
                        // is skipped for every row.
                        string strSql = "SELECT F_COCE from DICMANAGER left join DICDETAIL on DICMANAGER.F_DICKEY=DICDETAIL.F_DICKEY where DICDETAIL.F_NAME='" + dt.Rows[1][j].ToString().Replace("\n", "").Replace("'", "''") + "' and DICMANAGER.F_DICNAME='规划主要控制指标代码'";
                        DataTable dtValue = DBHelper.GlobalDBHelper.DoQueryEx("DICDETAIL", strSql, true);
                        if (dtValue.Rows.Count == 0)
                        {
                            continue;
                        }
                        pRow = pTable.CreateRow();
                        nIndex = pRow.Fields.FindField(strFieldName[0]);
                        pRow.set_Value(nIndex, dtValue.Rows[0]["F_COCE"].ToString());

                        nIndex = pRow.Fields.FindField("XZQDM");
                        pRow.set_Value(nIndex, m_xzqdm);

                        nIndex = pRow.Fields.FindField(strFieldName[1]);
                        if (dt.Rows[i][j].ToString() != "")
                        {
                            pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                        }
                        else
                        {
                            pRow.set_Value(nIndex, "0");
                        }
                        pRow.Store();
                    }
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }

        /// <summary>
        /// 基本农田统计分析表
        /// </summary>
        /// <param name="excelpath"></param>
        public void JBNTTZFXB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Writes every data row without any dictionary lookup. Each row holds XZQDM plus the
            // values of columns 1 to Count-2, mapped to strFieldName by index j-1.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "JQNJBNTMJ", "GHMBNJBNTMJ", "HJZJJBNTMJ", "TRJBNTMJ", "TCJBNTMJ", "SM" };
                IRow pRow = null;
                int nIndex = -1;

                // Rows 2 to Count-2 are imported, so the first two rows and the last row are
                // skipped.
                for (int i = 2; i < dt.Rows.Count - 1; i++)
                {
                    pRow = pTable.CreateRow();

                    nIndex = pRow.Fields.FindField("XZQDM");
                    pRow.set_Value(nIndex, m_xzqdm);

                    // The last column is never read. Example: with 8 columns, columns 1 to 6 fill
                    // JQNJBNTMJ through SM.
                    for (int j = 1; j < dt.Columns.Count - 1; j++)
                    {
                        if (strFieldName[j - 1] != "SM")
                        {
                            nIndex = pRow.Fields.FindField(strFieldName[j - 1]);
                            if (dt.Rows[i][j].ToString() != "")
                            {
                                pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                            }
                            else
                            {
                                pRow.set_Value(nIndex, "0");
                            }
                        }
                        else
                        {
                            // SM is text: a blank cell leaves it unset, where the area fields get
                            // "0".
                            nIndex = pRow.Fields.FindField(strFieldName[j - 1]);
                            if (dt.Rows[i][j].ToString() != "")
                            {
                                pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                            }
                        }
                    }
                    pRow.Store();
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }

        /// <summary>
        /// 基本农田统计分析
        /// </summary>
        /// <param name="excelpath"></param>
        public void JBNT_TDLYZYTKZBB2Mdb(string excelpath, IWorkspace pWS, string tableBM)
        {
            // Copies the cleaned sheet straight across by position. There is no dictionary lookup,
            // and unlike the other imports, XZQDM is not written.
            try
            {
                ITable pTable = null;
                DelExistTable(pWS, tableBM, ref pTable);

                string areaUnit = "";
                DataTable dt = GetExcelTableByXlsReader(excelpath, out areaUnit);
                string[] strFieldName = new string[] { "ZBDM", "JQNMJ", "JQMBNMJ", "GHMBNMJ", "ZBSXDM" };
                IRow pRow = null;
                int nIndex = -1;
                // Only row 0 is skipped as a heading. Every other row, including blank-looking
                // ones that survived cleanup, becomes a record.
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    pRow = pTable.CreateRow();
                    // Column j goes to strFieldName[j] from column 0, so the cleaned sheet must
                    // have at most five columns. A sixth column throws, and the catch ends the
                    // import.
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        nIndex = pRow.Fields.FindField(strFieldName[j]);
                        if (dt.Rows[i][j].ToString() != "")
                        {
                            pRow.set_Value(nIndex, dt.Rows[i][j].ToString());
                        }
                        else
                        {
                            pRow.set_Value(nIndex, "0");
                        }
                    }
                    pRow.Store();
                }
            }
            catch (Exception err)
            {
                TraceHandler.AddErrorMsg(err);
            }
        }
    }
}
