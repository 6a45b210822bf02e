/*
 * Reads metadata items from the first sheet of an Excel workbook by automating Excel through COM.
 * Read copies the file to the temp folder, opens the copy, and turns each row with a non-empty
 * first cell into a MetaItem whose value is the second cell. In the finally block every COM object
 * is released, Excel is quit and the temp copy is deleted, whether or not the read worked. Errors
 * go to the inherited logMessage and give an empty or partial list instead of an exception.
 * IsValid only checks that CurrentMetaFile exists.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.OpenDataDialog;
using System.IO;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 类名: ExcelMetadataParserClass
    /// 描述: 元数据Excel解析器
    /// </summary>
    internal class ExcelMetadataParserClass : MetadataParserClass
    {
        /// <summary>
        /// Loops stop before this row, so at most rows 1 to 249 are read.
        /// </summary>
        private const int CONST_MAX_METAFIELD_COUNT = 250;
        private enumMetadataFileFormat metadataFileFormat;
        private bool isValid;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ExcelMetadataParserClass()
            : base()
        {
            metadataFileFormat = enumMetadataFileFormat.enumMetadataFileFormatExcel;
        }

        #region MetadataParserBase 成员

        /// <summary>
        /// 元数据文件格式：Excel格式
        /// </summary>
        public override enumMetadataFileFormat MetadataFileFormat
        {
            get { return this.metadataFileFormat; }
        }

        /// <summary>
        /// 元数据文件对应模板元数据是否匹配
        /// </summary>
        public override bool IsValid
        {
            // The check is run again on each get and its result kept in isValid.
            get
            {
                this.isValid = this.checkValid();

                return this.isValid;
            }
        }

        /// <summary>
        /// 检查元数据有效性
        /// </summary>
        /// <returns>是否成功</returns>
        private bool checkValid()
        {
            string strMessage = string.Empty;

            //验证文件是否存在
            if (!File.Exists(CurrentMetaFile))
            {
               // The message goes to the shared log, and the caller only sees false.
               strMessage = "元数据文件不存在！";
                logMessage.Append(strMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 读取当前元数据文件元数据
        /// </summary>
        /// <param name="metaFile">元数据文件</param>
        /// <returns>元数据项列表</returns>
        public override IList<MetaItem> Read(string metaFile)
        {
            // Reads the path passed in, not CurrentMetaFile, which only IsValid looks at.
            return this.getContents(metaFile);
        }

        /// <summary>
        /// 获取 Excel文件 中的元数据项属性集合
        /// </summary>
        /// <param name="metaFile">元数据文件</param>
        /// <returns>元数据项属性集合</returns>
        private IList<MetaItem> getContents(string metaFile)
        {
            IList<MetaItem> metaItemCollecion = new List<MetaItem>();
            Excel.Application xApplication = null;
            Workbooks xWorkbooks = null;
            Workbook xWorkbook = null;
            Sheets xSheets = null;
            Worksheet xSheet = null;

           string filePath = "";
            try
            {
                xApplication = new Excel.Application();
                xApplication.Visible = false;
                
                /*
                 * 为确保元数据文件内容不被修改，此处将元数据文件拷贝到临时目录下
                 */
                filePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(metaFile));
                // Any file with the same name in the temp folder is overwritten, so metadata files
                // with equal names from different folders share one temp path.
                File.Copy(metaFile, filePath, true);

                xWorkbooks = xApplication.Workbooks;

                // Every optional argument is Missing, so the copy opens with Excel's default
                // settings.
                xWorkbook = xWorkbooks._Open(filePath,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value,
                    System.Reflection.Missing.Value);

                xSheets = xWorkbook.Sheets;

                //默认第一个Sheet为元数据信息表（Excel文件的格式信息）
                xSheet = (Excel.Worksheet)xSheets[1];

                /*
                 * 从Sheet表中获取元数据项信息
                 */
                metaItemCollecion = this.getFieldAndValueFromExcel(xSheet);
            }
            catch (Exception ex)
            {
                // An error here leaves the empty list created at the start as the result.
                logMessage.Append(ex.Message);
            }
            finally
            {
                //保证Excel可正常关闭
                if (xSheet != null)
                {
                    // References are released child first, sheet then sheets then workbook then
                    // workbooks then application, so Excel can close.
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xSheet)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xSheet);
                    xSheet = null;
                }
                if (xSheets != null)
                {
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xSheets)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xSheets);
                    xSheets = null;
                }

                if (xWorkbook != null)
                {
                    // The workbook is closed without saving, so the temp copy is not changed.
                    xWorkbook.Close(false, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xWorkbook)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xWorkbook);
                    xWorkbook = null;
                }

                if (xWorkbooks != null)
                {
                    xWorkbooks.Close();
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xWorkbooks)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xWorkbooks);
                    xWorkbooks = null;
                }

                if (xApplication != null)
                {
                    xApplication.Quit();
                    if (System.Runtime.InteropServices.Marshal.IsComObject(xApplication)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xApplication);
                    xApplication = null;
                }

                //进行垃圾收集
                GC.Collect();

                //删除临时文件
                if (File.Exists(filePath))
                {
                    // A failed delete is ignored and the copy stays in the temp folder.
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    {
                    }
                }
            }

            return metaItemCollecion;
        }

        /// <summary>
        /// 从指定Excel文件中获取元数据项
        /// </summary>
        /// <param name="xSheet">选中的Sheet表</param>
        /// <returns>获取的元数据项属性集列表</returns>
        private IList<MetaItem> getFieldAndValueFromExcel(Excel.Worksheet xSheet)
        {
            IList<MetaItem> metaItemCollection = new List<MetaItem>();
            try
            {
                if (null != xSheet)
                {
                    int effectiveRows = 0;
                    // Rows.Count is the full row count of the sheet, not the used rows, so after
                    // the cap totalRows is 250 for a standard sheet.
                    int totalRows = xSheet.Rows.Count;
                    //暂时设置最大的元数据项：250
                    if (totalRows > (CONST_MAX_METAFIELD_COUNT))
                    {
                        totalRows = CONST_MAX_METAFIELD_COUNT;
                    }

                    string fieldName = "";
                    string fieldValue = "";

                    //获取有效的元数据项数
                    Excel.Range metaRange;
                    for (int i = 2; i < totalRows; i++)
                    {
                        metaRange = xSheet.Cells[i, 1] as Excel.Range;
                        if ((metaRange.Value2 != null) && (metaRange.Value2.ToString().Trim() != ""))
                        {
                            effectiveRows++;
                        }
                    }

                    MetaItem item = null;

                    //读取有效的元数据项
                    Excel.Range xFieldRange, xValueRange;

                    // Reads rows 1 to totalRows-1 and skips rows whose first cell is empty, so
                    // blank rows between items do not end the read.
                    for (int i = 1; i < totalRows; i++)
                    {
                        // Column 1 holds the item name and column 2 its value.
                        xFieldRange = xSheet.Cells[i, 1] as Excel.Range;
                        xValueRange = xSheet.Cells[i, 2] as Excel.Range;

                        if (xFieldRange.Value2 != null)
                        {
                            fieldName = xFieldRange.Value2.ToString();

                            //注：有可能存在元数据项值为null，但元数据项不为空的情况
                            if (fieldName != "")
                            {
                                item = new MetaItem();
                                item.FieldName = fieldName;

                                // An empty value cell leaves FieldValue at the MetaItem default,
                                // and the item is still added.
                                if (xValueRange.Value2 != null)
                                {
                                    // Value2 gives a double for numeric cells, so 12 is read as
                                    // "12" and a date comes through as its serial number.
                                    fieldValue = xValueRange.Value2.ToString();

                                    item.FieldValue = fieldValue;
                                }

                                metaItemCollection.Add(item);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through the sheet keeps the items read before it.
                logMessage.Append(ex.Message);
            }

            return metaItemCollection;
        }

        #endregion
    }
}
