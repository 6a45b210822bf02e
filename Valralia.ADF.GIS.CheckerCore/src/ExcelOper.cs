/*
 * Reads Excel workbooks into DataTables through OLE DB, and writes tables, inserted rows or single
 * cells back through Excel COM automation. Because the constructor is private, instance methods
 * are reached only through the static singon field; DeleteExcels and GetExcelSheetNames are
 * static. Reading first finds the sheet names, either from the OLE DB schema or by opening the
 * workbook in Excel, then builds a connection string from the file extension and selects the first
 * sheet. GetConnectionString test-opens that connection; when the test fails for an .xls file, it
 * copies the file to a temp folder under the startup path with an extra "x" on the name and
 * returns a string pointing at the copy. Each write method starts its own Excel instance, opens
 * the workbook, changes it, saves and quits; SetExcelCellValue also kills the Excel process by its
 * window handle.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using ESRI.ArcGIS.Geodatabase;
using System.Diagnostics;
using System.Collections;
using System.Data.OleDb;
using System.Data;
using Application = Microsoft.Office.Interop.Excel.ApplicationClass;
using DataTable = System.Data.DataTable;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;



namespace Valralia.ADF.GIS.CheckerCore
{
   public class ExcelOper
    {
       /// <summary>
       /// 获取指定窗口所属进程的ID
       /// </summary>
       /// <param name="hwnd">窗口的句柄</param>
       /// <param name="ID">进程ID</param>
       /// <returns>返回值:大于0的正整数,说明获取到句柄;=0:说明获取句柄失败</returns>
       [DllImport("User32.dll", CharSet = CharSet.Auto)]
       public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

       #region 惟一实例
       /// <summary>
       /// The private constructor and the static field together make singon the only instance of
       /// this class.
       /// </summary>
       private ExcelOper() { }
       public static ExcelOper singon = new ExcelOper();
       #endregion

       #region  excel其它方法
       /// <summary>
       /// 将包含数值的指定excel文件中的内容转换为dataTable，需要指定的特定从数据的所在的工作表的名字
       /// </summary>
       /// <param name="excelPath">Excel文件存储路径</param>
       /// <returns>返回包含数据的DataTable</returns>
       public DataTable GetExcelDataToTable(string excelPath)
       {
           // A null or empty path gives null at once, without touching any provider.
           if (string.IsNullOrEmpty(excelPath))
               return null;
           try
           {
               string strConn;
               strConn = excelPath;
               #region 不考虑字段中的中文和数值问题
               //如果HDR=yes，则表示第一行是标题，不做为数据使用 ，如果HDR=NO，则表示第一行不是标题，做为数据来使用。并且，如果指定了Excel的这个值，则系统将连接里面的列按照f1,f2..fn依次命名。
               //如果IMEX=1，则表示混合数据列（就是说数据列中的数据类型不一致）的时候，强制G作为文字类型。
               #endregion

               //获取Excel工作表的名称
               ArrayList sheetName = ExcelSheetName(excelPath);
               if (sheetName.Count < 0) return null;  //没有子sheet
               // The connection string comes from the extension; for an .xls whose test connection
               // fails, it names the temp .xlsx copy instead of excelPath.
               string connectionString = GetConnectionString(strConn);
               //获取列名
               string strExcel = "SELECT * FROM [" + sheetName[0].ToString() + "]";
               // The query reads every column of the first name the schema query returned; if that
               // list is empty, indexing it throws and the catch below returns null.
               OleDbConnection conn = new OleDbConnection(connectionString);
               conn.Open();

               OleDbCommand cmd = new OleDbCommand(strExcel, conn);
               OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);


               DataTable dtExcel = new DataTable();
               // Fill creates the columns and rows from the reader, so dtExcel needs no schema set
               // up beforehand.
               adapter.Fill(dtExcel);

               cmd.Dispose();

               conn.Close();
               conn.Dispose();

               return dtExcel;
           }
           catch (Exception ex)
           {
               // Any failure, such as a missing provider, a bad sheet name or a locked file, is
               // swallowed and shows up only as a null result.
               return null;
           }
       }
       /// <summary>
       /// 将包含数值的指定excel文件中的内容转换为dataTable，需要指定的特定从数据的所在的工作表的名字
       /// </summary>
       /// <param name="excelPath">Excel文件存储路径</param>
       /// <returns>返回包含数据的DataTable</returns>
       public DataTable GetExcelDataToTableEx(string excelPath)
       {
           if (string.IsNullOrEmpty(excelPath))
               return null;
           try
           {
               string strConn;
               strConn = excelPath;

               //获取Excel工作表的名称
               string[] sheetName = GetExcelSheetNames(excelPath);
               if (sheetName.Length < 0) return null;  //没有子sheet
               // Sheet names here come from Excel automation as plain tab names, unlike the OLE DB
               // schema names used by GetExcelDataToTable.
               string connectionString = GetConnectionString(strConn);
               //获取列名
               string strExcel = "SELECT * FROM [" + sheetName[0] + "$A:Z]";
               OleDbConnection conn = new OleDbConnection(connectionString);
               conn.Open();

               OleDbCommand cmd = new OleDbCommand(strExcel, conn);
               OleDbDataAdapter adapter = new OleDbDataAdapter(cmd);


               DataTable dtExcel = new DataTable();
               adapter.Fill(dtExcel);

               cmd.Dispose();

               conn.Close();
               conn.Dispose();

               return dtExcel;
           }
           catch (Exception ex)
           {
               return null;
           }
       }

       /// <summary>  
       /// 获取excel所有子sheet的名称  
       /// </summary>  
       /// <param name="filepath">excel路径</param>  
       /// <returns></returns>  
       public ArrayList ExcelSheetName(string filepath)
       {
           ArrayList strSheetNames = new ArrayList();
           try
           {
               // This uses the same extension-based string, so an .xls that needs the fallback has
               // its names read from the temp .xlsx copy.
               string connetionStr = GetConnectionString(filepath); //获取excel连接字符串  

               OleDbConnection conn = new OleDbConnection(connetionStr);
               conn.Open();

               //得到所有sheet的名称  
               DataTable dt = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

               conn.Close();

               // Column 2 of the Tables schema rowset holds the table name; names are kept in the
               // order the provider returns them.
               foreach (DataRow dr in dt.Rows)
               {
                   strSheetNames.Add(dr[2]);
               }
           }
           catch (Exception ex)
           {
           }
           // On any error the list is returned as far as it was filled, possibly empty, but never
           // null.
           return strSheetNames;
       }


       /// <summary>
       /// 将一个DataTable中的数据存储到已经新建好的Excel中
       /// </summary>
       /// <param name="excelPath">Excel文件的路径和文件名</param>
       /// <param name="dt">保存有数据的DataTable</param>
       /// <param name="rowStart">进行传值的起始行（一定是DataTable的对应行，除去TableHead）</param>
       /// <param name="colStart">进行传值的起始列（一定是DataTable的对应列，除去TableHead）</param>
       public void SetExcelWithTable(string excelPath, DataTable dt, int rowStart, int colStart)
       {
           // A null table or an empty path returns silently, before any Excel instance is started.
           if (dt == null) return;
           if (string.IsNullOrEmpty(excelPath))
               return;
           object missing = System.Type.Missing;
           string[,] chr = GetArrayByTable(dt);
           // GetArrayByTable returns null for a table with no rows, so an empty table writes
           // nothing and starts no Excel instance.
           if (chr == null) return;
           // Each call starts its own Excel instance; here it is only quit at the end, not killed
           // as in SetExcelCellValue.
           Application excelApp = new Application();//生成Application对象
           excelApp.DisplayAlerts = true;

           Workbook excelDoc = excelApp.Workbooks.Open(excelPath, missing, missing, missing,
                   missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
           // The new sheet is added after the last existing one (the After argument), so existing
           // sheets keep their content.
           Worksheet xlSheet = (Worksheet)excelDoc.Sheets.Add(missing, excelDoc.Sheets[excelDoc.Sheets.Count], missing, missing);
           // The new sheet takes the DataTable's TableName; Excel throws if that name is already
           // used in the workbook or is not a valid sheet name, and nothing here catches it.
           xlSheet.Name = dt.TableName;
           // The range is exactly the size of the array. For example, rowStart 2, colStart 1 and a
           // 3-row, 4-column table give Cells[2,1] to Cells[4,4]. Column headers are not written,
           // only row values in the upper-cased, trimmed form that GetArrayByTable produces.
           xlSheet.get_Range(xlSheet.Cells[rowStart, colStart], xlSheet.Cells[rowStart + dt.Rows.Count - 1, colStart + dt.Columns.Count - 1]).Value2 = chr;
                  
                    // The workbook is saved in place at excelPath, in its existing format.
                    excelDoc.Save();
           
           try
           {
               // Quit is wrapped because it can throw across COM; that error is ignored.
               excelApp.Quit(); //ERROR CODE :80010105 
           }
           catch (System.Exception ex)
           {
           }
       }

       /// <summary>
       /// 将一个ITable中的数据存储到已经新建好的Excel中
       /// </summary>
       /// <param name="excelPath">Excel文件的路径和文件名</param>
       /// <param name="dt">保存有数据的ITable</param>
       /// <param name="rowStart">进行传值的起始行（一定是ITable的对应行，除去TableHead）</param>
       /// <param name="colStart">进行传值的起始列（一定是ITable的对应列，除去TableHead）</param>
       public void SetExcelWithITable(string excelPath, ITable dt, int rowStart, int colStart)
       {
           if (dt == null) return;
           if (string.IsNullOrEmpty(excelPath))
               return;
           // rows and cols size the target range, and they must match the array that
           // GetArrayByITable builds from the same table.
           int rows = dt.RowCount(null);
           int cols = dt.Fields.FieldCount;
           object missing = System.Type.Missing;
           string[,] chr = GetArrayByITable(dt);
           if (chr == null) return;
           Application excelApp = new Application();//生成Application对象
           excelApp.DisplayAlerts = true;

           Workbook excelDoc = excelApp.Workbooks.Open(excelPath, missing, missing, missing,
                   missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
           Worksheet xlSheet = (Worksheet)excelDoc.Sheets.Add(missing, excelDoc.Sheets[excelDoc.Sheets.Count], missing, missing);
           // The sheet is named after the table's dataset name, read through the IDataset
           // interface.
           xlSheet.Name = ((IDataset)dt).Name;

           // For example, rowStart 1, colStart 1, 10 rows and 5 fields write to A1:E10. Values go
           // in the table's field order, each as upper-cased, trimmed text.
           xlSheet.get_Range(xlSheet.Cells[rowStart, colStart], xlSheet.Cells[rowStart + rows - 1, colStart + cols - 1]).Value2 = chr;

           excelDoc.Save();

           try
           {
               excelApp.Quit(); //ERROR CODE :80010105 
           }
           catch (System.Exception ex)
           {
           }
       }

       /// <summary>
       /// 往Excel中的指定单元格写入指定的值
       /// </summary>
       /// <param name="excelPath">Excel存储路径</param>
       /// <param name="row">单元格行号</param>
       /// <param name="col">单元格列号</param>
       /// <param name="value">需要存入到指定单元格中的值</param>
       public void SetExcelCellValue(string excelPath, int row, int col, object value)
       {
           // No argument checks are made here: the path goes straight to Workbooks.Open.
           Application excelApp = new Application();//生成Application对象
           Workbook excelDoc = excelApp.Workbooks.Open(excelPath, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                   System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                   System.Type.Missing, System.Type.Missing, System.Type.Missing);
           // Sheets is 1-based, so this is the first sheet. row and col are 1-based Excel
           // coordinates, so row 1, col 3 is cell C1.
           Worksheet xlSheet = excelDoc.Sheets[1] as Worksheet;
           xlSheet.Cells[row, col] = value;
           excelDoc.Save();
           try
           {
               excelApp.Quit(); //ERROR CODE :80010105 
           }
           catch (System.Exception ex)
           {
           }
           // After Quit, the process that owns excelApp's window is killed, which ends that Excel
           // instance even if it survived Quit.
           KillExcelProcess(excelApp);
       }

       /// <summary>
       /// 将一个Table转换为对应的数组
       /// </summary>
       /// <param name="dt">需要转换的Table</param>
       /// <returns>返回对应Table的数组</returns>
       private string[,] GetArrayByTable(DataTable dt)
       {
           // A null table or one with no rows gives null, which both callers take as "nothing to
           // write".
           if (dt == null || dt.Rows.Count <= 0)
           {
               return null;
           }
           int ncols = dt.Columns.Count;
           // The array is rows by columns with no header row, matching the range the caller
           // writes.
           string[,] values = new string[(dt.Rows.Count), ncols];
           for (int i = 0; i < dt.Rows.Count; i++)
           {
               for (int j = 0; j < dt.Columns.Count; j++)
               {
                   // Every cell is stored as text, upper-cased and trimmed, so " abc " becomes
                   // "ABC"; DBNull becomes an empty string.
                   values[i, j] = dt.Rows[i][j].ToString().ToUpper().Trim();
               }
           }
           return values;
       }
       /// <summary>
       /// 将一个ITable转换为对应的数组
       /// </summary>
       /// <param name="dt">需要转换的ITable</param>
       /// <returns>返回对应Table的数组</returns>
       private string[,] GetArrayByITable(ITable dt)
       {
           if (dt == null)
           {
               return null;
           }
           // RowCount(null) counts every row and fixes the first dimension of the array. The
           // cursor below walks the same rows, so the two counts must agree or i runs past the end
           // of the array.
           int rows = dt.RowCount(null);
           int ncols = dt.Fields.FieldCount;
           string[,] values = new string[ (rows), ncols];
           // A null filter returns every row; passing false gives a non-recycling cursor, so each
           // row is its own object.
           ICursor cursor = dt.Search(null, false);
           IRow row = null;
           int i = 0;
           while ((row = cursor.NextRow()) != null)
           {
               for (int j = 0; j < ncols; j++)
               {
                   // get_Value(j) reads the field at position j, in the same order as Fields.
                   values[i, j] = row.get_Value(j).ToString().ToUpper().Trim();
               }
               i++;
           }
           return values;
       }
       /// <summary>
       /// 获取OLEDB连接指定Excel表所需要的字符串
       /// </summary>
       /// <param name="excelPath">Excel表的完整路径</param>
       /// <returns></returns>
       private string GetConnectionString(string excelPath)
       {
           string connectionString = null;
           //检查指定的存储Excel的文件类型
           string extension = Path.GetExtension(excelPath).ToUpper();
           try
           {
               // .xls and .mdb use the Jet 4.0 provider, and .xlsx and .accdb use ACE 12.0. Only
               // the two Excel cases add Extended Properties; any other extension gets the plain
               // Jet string.
               switch (extension)
               {
                   case ".XLS":
                       //有引号的和没有引号的差别较大，通过这样的操作，虽然还用传了扩展名进来，但是可以保证读取的不会是没有内网的空的电子表格文件
                        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + excelPath + ";Extended Properties='Excel 8.0;;HDR=Yes;IMEX=1;'"; //不能有空格 未验证过
                        break;
                   case ".XLSX":
                        connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + excelPath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1;'";// 不能有空格  未验证过
                        break;
                   case ".MDB":
                        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + excelPath + ";";
                        break;
                   case ".ACCDB":
                        connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + excelPath + ";";
                        break;
                   default: //如果文件类型不存在的话，以及全部都存在的情况下
                        connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + excelPath + ";";
                        break;
               }
               // The connection is opened and closed once as a test. Only a failure here reaches
               // the catch and its .xls fallback.
               OleDbConnection conn = new OleDbConnection(connectionString);
               conn.Open();
               OleDbCommand cmd = new OleDbCommand(connectionString, conn);
               OleDbDataAdapter adapter = new OleDbDataAdapter(connectionString, conn);
               conn.Close();
               //此处使用数据库连接，程序中不停地调用此方法，总是报 System.Data.OleDb.OleDbException (0x80004005):“Microsoft.ACE.OLEDB.12.0”提供程序无法用于进程内。除非禁用此进程中加载到 Microsoft Data Access Components (MDAC) 中的不可信组件，否则无法支持本机进程中操作。
               //失败了来个备选方案，先将Xls另存为xlsx，然后再用新方法连接
           }
           catch (Exception ex)
           {
               //旧格式XLS的失败了之后，发现可能是老的office版本的不支持造成的。现在将Xls文件复制为Xlsx来解决。
               if (extension.ToUpper() == ".XLS")
               {
                   // For example, a.xls is copied to <startup folder>\temp\a.xlsx; File.Copy keeps
                   // the .xls contents and only the name changes.
                   string fileName = Path.GetFileName(excelPath);
                   string savePath = System.Windows.Forms.Application.StartupPath + "\\temp\\" + fileName + "x";
                   // A copy left by an earlier call is deleted first, so each call copies the file
                   // again.
                   if (File.Exists(savePath))
                   {
                       File.Delete(savePath);
                   }
                   File.Copy(excelPath, savePath, true);
                   // From here on, the returned string points at the temp copy and not at
                   // excelPath, so later queries read the copy.
                   connectionString = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + savePath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1;'";
                   OleDbConnection conn = new OleDbConnection(connectionString);
                   conn.Open();
                   OleDbCommand cmd = new OleDbCommand(connectionString, conn);
                   OleDbDataAdapter adapter = new OleDbDataAdapter(connectionString, conn);
                   // If this second test also fails, the exception leaves the method. For other
                   // extensions a failed test is ignored and the first string is returned.
                   conn.Close();
               }
           }
           return connectionString;
       }
       #endregion
       #region excel单元格操作方法
       /// <summary>
       /// 插入一行
       /// </summary>
       /// <param name="path">路径</param>
       /// <param name="sheetIndex">索引</param>
       /// <param name="rowIndex">行号</param>
       /// <param name="count">插入行数</param>
       public void InsertRows(string excelPath, int sheetIndex, int rowIndex,int count)
       {
           if (string.IsNullOrEmpty(excelPath))
               return;
           object missing = System.Type.Missing;
           Application excelApp = new Application();//生成Application对象
           excelApp.DisplayAlerts = true;
           Workbook excelDoc = excelApp.Workbooks.Open(excelPath, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                   System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                   System.Type.Missing, System.Type.Missing, System.Type.Missing);

           // sheetIndex is 1-based. A value above the sheet count kills the Excel process before
           // throwing, so no instance is left open; values below 1 fail inside the try and reach
           // the catch.
           if (sheetIndex > excelDoc.Sheets.Count)
           {
               KillExcelProcess(excelApp);
               throw (new Exception("索引超出范围，WorkSheet索引不能大于WorkSheet数量！"));
           }
           try
           {
               Microsoft.Office.Interop.Excel.Worksheet SpreadSheet;
               SpreadSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelDoc.Worksheets.get_Item(sheetIndex);
               // Rows[rowIndex, Missing] is the whole sheet row with that 1-based number.
               Microsoft.Office.Interop.Excel.Range r = (Microsoft.Office.Interop.Excel.Range)SpreadSheet.Rows[rowIndex, System.Type.Missing];
              
               // The same Range r is inserted count times. Each insert puts a blank row above it
               // and moves r down, so count 3 at rowIndex 5 leaves rows 5 to 7 blank and the old
               // row 5 at row 8.
               for(int i=0;i<count;i++)
               {
                   r.Insert(XlInsertShiftDirection.xlShiftDown, XlDirection.xlDown);
               }
               
               excelDoc.Save();
               try
               {
                   excelApp.Quit(); //ERROR CODE :80010105 
               }
               catch (System.Exception ex)
               {
               }
           }
           catch (Exception ex)
           {
               // On failure the Excel process is killed before the exception is thrown again to
               // the caller.
               KillExcelProcess(excelApp);
               throw ex;
           }
       }
       #endregion
       #region K excel进程
        /// <summary>
       /// 根据Excel程序来杀死内存中打开的Excel进程（Excel的进程被杀死在数据处理的时候，经常需要使用的一项操作）
       /// </summary>
       /// <param name="_eApp">传入需要销毁的excel端口进程</param>
       private void KillExcelProcess(Application _eApp)
       {
           //存储进程的ID
           int eID = 0;
           // Hwnd is Excel's main window handle; GetWindowThreadProcessId fills eID with the ID of
           // the process that owns it.
           IntPtr eIp = new IntPtr(_eApp.Hwnd);
           GetWindowThreadProcessId(eIp, out eID);//获取端口ID

           Process myProcess;
           // If eID is 0 or the process has already exited, GetProcessById throws, and the
           // exception goes to the caller.
           myProcess = Process.GetProcessById(eID);//根据进程ID获取进程
           myProcess.Kill();//释放掉这个进程
       }
       #endregion


       #region 清除文件夹
       /// <summary>
       /// 删除指定文件夹下所有xlsx文件
       /// </summary>
       /// <param name="dirFullName">文件夹完整路径</param>
       public static void DeleteExcels(string dirFullName)
       {
           try
           {
               // Only *.xlsx files directly in the folder are deleted, not those in subfolders. A
               // missing folder or any delete error is ignored, and files after the one that
               // failed are left in place.
               if (!Directory.Exists(dirFullName))
               {
                   return;
               }
               DirectoryInfo dir = new DirectoryInfo(dirFullName);
               FileInfo[] files = dir.GetFiles("*.xlsx");
               foreach (var file in files)
               {
                   file.Delete();
               }
           }
           catch
           {

           }

       }
       #endregion
       #region
       public static string[] GetExcelSheetNames(string filePath)
       {
           try
           {
               // The workbook opens in a new Excel instance, and the names come back in tab order:
               // Worksheets is 1-based while the array is 0-based. Any failure is retried once for
               // an .xls using a temp .xlsx copy; other extensions give null.
               Application apps = new ApplicationClass();
               Workbooks workbooks = apps.Workbooks;
               Microsoft.Office.Interop.Excel.Workbook workbook = workbooks.Open(filePath, System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing,
                System.Type.Missing);
               int sheetCount = workbook.Worksheets.Count;
               string[] names = new string[sheetCount];
               for (int i = 1; i <= sheetCount; i++)
               {
                   Microsoft.Office.Interop.Excel.Worksheet sheet =
                    (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[i];
                   string name = sheet.Name;
                   names[i - 1] = name;

               }
               // The workbook is closed without saving before Excel quits.
               workbook.Close(false, System.Type.Missing, System.Type.Missing);
               try
               {
                   apps.Quit(); //ERROR CODE :80010105 
               }
               catch (System.Exception ex)
               {
               }
               return names;
           }
           catch
           {
               //xls
               string extension = Path.GetExtension(filePath);
               // The extension check is case-insensitive. A failure during this retry is not
               // caught and goes to the caller.
               if (extension.ToUpper() == ".XLS")
               {
                   string fileName = Path.GetFileName(filePath);
                   // This builds the same temp path as GetConnectionString, so both methods
                   // overwrite the same copy name.
                   string savePath = System.Windows.Forms.Application.StartupPath + "\\temp\\" + fileName + "x";
                   if (File.Exists(savePath))
                   {
                       File.Delete(savePath);
                   }
                   File.Copy(filePath, savePath, true);
                   Application apps = new ApplicationClass();
                   Workbooks workbooks = apps.Workbooks;
                   Microsoft.Office.Interop.Excel.Workbook workbook = workbooks.Open(savePath, System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing,
                    System.Type.Missing);
                   int sheetCount = workbook.Worksheets.Count;
                   string[] names = new string[sheetCount];
                   for (int i = 1; i <= sheetCount; i++)
                   {
                       Microsoft.Office.Interop.Excel.Worksheet sheet =
                        (Microsoft.Office.Interop.Excel.Worksheet)workbook.Worksheets[i];
                       string name = sheet.Name;
                       names[i - 1] = name;

                   }
                   workbook.Close(false, System.Type.Missing, System.Type.Missing);
                   try
                   {
                       apps.Quit(); //ERROR CODE :80010105 
                   }
                   catch (System.Exception ex)
                   {
                   }
                   return names;
               }
               else
               {
                   return null;
               }
           }


       }
       #endregion
    }
}
