/*
 * Builds Word inspection reports from stored check errors. Each exporter opens a .doc template
 * through WordOperation and fills bookmarks with the current task's name and the date. It then
 * appends table rows below template row col_index_Row, saves over the same path and closes Word.
 * The per-type exporter walks the task scheme: GetStaticElemet picks categories, GetCheckItems
 * flattens their items, errors are queried per item code and narrowed per rule by GetRuleErrors,
 * and GetErrorLocationInfo turns a geometry into an "x,y" text. A second group of helpers queries
 * the error table by layer, item and check kind to fill per-layer count rows, sharing _tableName
 * and EscapeSqlValue; most methods catch exceptions and log them instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Keeps no report state between calls besides the error table name and task version; exporters
    /// read the task from ApplicationUtility.CurrentRuntime or take it as an argument.
    /// </summary>
    public class CheckErrorStatistic
    {
        /// <summary>
        /// Stands in for a layer name that is DBNull in the error table: the layer queries
        /// substitute it, and AddArtiCheckErrReport shows it as "其他".
        /// </summary>
        const string No_Layer_Name = "-1";
        /// <summary>
        /// Column numbers are 1-based like Word table columns; the fill calls below use literal
        /// numbers with the same layout, e.g. column 4 holds the error count in
        /// FillAutoCheckValues.
        /// </summary>
        private const int Col_CheckType_Const = 1;  //检查类型列
        private const int Col_LayerName_Const = 2;  //图层名称列
        private const int Col_ItemName_Const = 3;   //检查项名称列
        private const int Col_ErrCount_Const = 4;  //错误数目列
        private const int Col_Bz_Const = 5;         //备注列
        /// <summary>
        /// A second, two-column layout whose numbers overlap the first set, so the two sets must
        /// not be mixed within one table.
        /// </summary>
        private const int Col_Description_Const = 1; //错误描述列
        private const int Col_Remark_Const = 2;      //备注列

        /// <summary>
        /// Table read by the auto-check queries and counts (GetAutoCheckErrorLayers,
        /// GetAutoCheckItemCodes, GetAutoCheckItemCodesByLayer, GetAutoCheckErrorCount); the
        /// manual-check queries use CheckErrorDAL.TABLE_NAME instead. It must be set before those
        /// run, since a null value formats into the SQL as an empty string.
        /// </summary>
        private string _tableName = null;
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        private int _taskVersion = 0;
        public int TaskVersion
        {
            get {return _taskVersion;}       
            set { _taskVersion = value; }
        }

        //检查验收报告
        public void ExportWordStatisticTable(string fileName)
        {
            // Source and output paths are both fileName, so the template at that path is
            // overwritten by the filled report and must already contain the table that GetTable
            // returns.
            WordOperation wordOp = null;
            try
            {
                wordOp = new WordOperation();

                wordOp.StrFromFilePath = fileName;
                wordOp.StrOutFilePath = fileName;
                // A false return is turned into an exception so it reaches the catch block below,
                // which logs it and leaves no saved report.
                if (!wordOp.OpenWord(false))
                {
                    throw new Exception("创建Word文档失败，请确认本机是否安装了Word!");
                }

                Microsoft.Office.Interop.Word.Table table = wordOp.GetTable();

                // The task comes from the running application, not a parameter, so a current task
                // must be loaded before this is called.
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;

                // The number bookmark is cleared, and both the project and result name bookmarks
                // get the same task name.
                wordOp.InsertWhenBookMark("编号", "", false);
                string pStr_XMMC_Name = task.Name;
                wordOp.InsertWhenBookMark("项目名称", pStr_XMMC_Name, false);
                string pStr_CGMC_Name = task.Name;
                wordOp.InsertWhenBookMark("成果名称", pStr_CGMC_Name, false);

                // Takes every stored error with no filter on the exception flag, unlike the
                // per-type exporter, which selects only rows whose exception flag is 0.
                IList<ICheckError> allErrors = CheckError.SelectAll();
                
                // Rows start at 6 (col_index_Row + 1); the serial number is errorIndex - 5, so the
                // first error is numbered "1", the second "2".
                int errorIndex = col_index_Row + 1;

                // Each element is cast to CheckError; an element of another ICheckError type
                // raises InvalidCastException, which the catch below logs, leaving the report
                // unsaved.
                foreach (CheckError item in allErrors)
                {
                    //添加新行
                    object oRow = table.Rows[errorIndex];
                    // Word inserts the new row before the row passed in, so the table must already
                    // have a row at errorIndex, and that original row stays just below the filled
                    // rows after each insert.
                    table.Rows.Add(ref oRow);


                    //序号
                    wordOp.FillCell(table, errorIndex, 1, (errorIndex - col_index_Row).ToString());
                    //错误描述
                    wordOp.FillCell(table, errorIndex, 2, item.ErrorDescription);
                    if (item.ErrorImage != null)
                    {
                        // Every image goes through the same temp file, overwritten per error; the
                        // Temp folder under the startup path has to exist for Save to succeed.
                        string imageTempFile = Application.StartupPath + @"\Temp\temp.jpg";
                        item.ErrorImage.Save(imageTempFile);
                        wordOp.InsertImage(table, errorIndex, 2, imageTempFile);
                    }
                    //检查项
                    wordOp.FillCell(table, errorIndex, 3, item.CheckItemName);
                    //出错位置
                    wordOp.FillCell(table, errorIndex, 4, GetErrorLocationInfo(item));
                    //备注
                    wordOp.FillCell(table, errorIndex, 5, "");


                    errorIndex++;
                }


                // The date uses the short date format of the current culture.
                wordOp.InsertWhenBookMark("时间", DateTime.Now.ToShortDateString(), false);
                wordOp.SaveAs();
                wordOp.CloseWord(false);
            }
            catch (Exception ex)
            {
                // Closes Word without saving, so a failure anywhere discards all rows filled so
                // far.
                wordOp.CloseWord(false);
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Fills a template whose table holds a "图号" label: the cell right of the first such label
        /// gets the task name. All error descriptions are then joined into one numbered block and
        /// written into row 6, column 1 with FillCellLeft.
        /// </summary>
        public void ExportWordStatisticTableGS(string fileName)
        {
            WordOperation wordOp = null;
            try
            {
                wordOp = new WordOperation();

                wordOp.StrFromFilePath = fileName;
                wordOp.StrOutFilePath = fileName;
                if (!wordOp.OpenWord(false))
                {
                    throw new Exception("创建Word文档失败，请确认本机是否安装了Word!");
                }

                Microsoft.Office.Interop.Word.Table table = wordOp.GetTable();

                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;

                //替换"图号"后面的一个单元格的值
                bool findResult = false;
                // Scans row by row, left to right, and stops at the first match; the inner break
                // only leaves the column loop, so findResult also stops the row loop.
                for (int r = 1; r <= table.Rows.Count; r++)
                {
                    for (int c = 1; c <= table.Columns.Count; c++)
                    {
                        string text = table.Cell(r, c).Range.Text;
                        //去掉结尾的单元格结束符
                        text = text.Replace("\r\a", "");
                        if (text == "图号")
                        {
                            wordOp.FillCell(table, r, c + 1, task.Name);
                            findResult = true;
                            break;
                        }
                    }
                    if (findResult) break;
                }
                

                IList<ICheckError> allErrors = CheckError.SelectAll();

                // errorIndex is 6 here, but it marks the single cell that takes the whole block
                // rather than the start of one row per error.
                int errorIndex = col_index_Row + 1;
                int id = 0;

                string errDesc = string.Empty;
                foreach (CheckError item in allErrors)
                {
                    id++;

                    //错误描述
                    errDesc = errDesc + id + "、" + item.ErrorDescription;
                    // With three errors A, B, C the text becomes "1、A\r\n2、B\r\n3、C"; the last
                    // entry gets no line break because its id equals Count. An empty list writes
                    // an empty string.
                    if (id != allErrors.Count) errDesc = errDesc + "\r\n";
                }

                //填充错误描述到模板表格
                wordOp.FillCellLeft(table, errorIndex, 1, errDesc);

                wordOp.SaveAs();
                wordOp.CloseWord(false);
            }
            catch (Exception ex)
            {
                // Any failure, including the label search, ends with Word closed unsaved and the
                // error logged.
                wordOp.CloseWord(false);
                LogHelper.Error.Append(ex);
            }
        }

        //按数据类型（DLG、DEM、DOM、目录）分别导出检查报告
        public void ExportWordStatisticTable(string fileName,CheckTask task)
        {
            // fileName is a folder here. For folder D and task T the reports are D\DLG_T.doc,
            // D\DEM_T.doc, D\DOM_T.doc and D\目录正确性检查.doc.
            string fileNameDLG = fileName + "\\DLG_" + task.Name + ".doc";
            string fileNameDEM = fileName + "\\DEM_" + task.Name + ".doc";
            string fileNameDOM = fileName + "\\DOM_" + task.Name + ".doc";
            string fileCatalog = fileName + "\\目录正确性检查.doc";
            // Copies are made with overwrite on, replacing earlier reports; these copies are
            // outside any try block, so a missing template throws to the caller before any report
            // is filled.
            System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + @"\Template\DLGErrorTemplate.doc", fileNameDLG, true);
            System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + @"\Template\DEMErrorTemplate.doc", fileNameDEM, true);
            System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + @"\Template\DOMErrorTemplate.doc", fileNameDOM, true);
            System.IO.File.Copy(System.Windows.Forms.Application.StartupPath + @"\Template\CATALOGErrorTemplate.doc", fileCatalog, true);
            // Maps each report path to the object type whose errors it lists; all four keys differ
            // by prefix or name, so Add does not meet a duplicate.
            Dictionary<string, EnumCheckObjectType> excelToCheckObjType = new Dictionary<string, EnumCheckObjectType>();
            excelToCheckObjType.Add(fileNameDLG, EnumCheckObjectType.VectorType);
            excelToCheckObjType.Add(fileNameDEM, EnumCheckObjectType.RasterDEMType);
            excelToCheckObjType.Add(fileNameDOM, EnumCheckObjectType.RasterDOMType);
            excelToCheckObjType.Add(fileCatalog, EnumCheckObjectType.CatalogType);
            foreach (KeyValuePair<string, EnumCheckObjectType> item in excelToCheckObjType) 
            {
                // Each report is opened, filled and closed inside its own try, so a failure in one
                // is logged and the loop goes on with the next.
                WordOperation wordOp = null;
                //目录正确性检查
                if (item.Value == EnumCheckObjectType.CatalogType)
                {
                    try
                    {
                        wordOp = new WordOperation();
                        wordOp.StrFromFilePath = item.Key;
                        wordOp.StrOutFilePath = item.Key;
                        if (!wordOp.OpenWord(false))
                        {
                            throw new Exception("创建Word文档失败，请确认本机是否安装了Word!");
                        }
                        Microsoft.Office.Interop.Word.Table table = wordOp.GetTable();
                        wordOp.InsertWhenBookMark("编号", "", false);
                        // Project and result name are left empty for the catalog report, unlike
                        // the other three.
                        wordOp.InsertWhenBookMark("项目名称", "", false);
                        wordOp.InsertWhenBookMark("成果名称", "", false);
                        wordOp.InsertWhenBookMark("检验内容", "目录正确性检查", false);

                        int index_Row = col_index_Row + 1;
                        //添加目录错误信息

                        string path = Application.StartupPath + @"\CheckTasks\" + ApplicationUtility.CurrentRuntime.CurrentTask.TaskContainerName + "\\" + "目录完整性检查.CheckResult";
                        // The file path follows the current task's container folder; the stored
                        // list holds one error text per entry, and each entry becomes one row.
                        List<string> CatalogError =  SerializationUtility.DeSerializationBin<List<string>>(path);

                        //添加错误记录
                        foreach (string errorDesc in CatalogError)
                        {
                            //添加新行
                            object oRow = table.Rows[index_Row];
                            table.Rows.Add(ref oRow);

                            // index_Row starts at 6, so the first catalog error gets serial 1;
                            // column 2 always holds the fixed check name, column 3 the text,
                            // column 4 is left as in the template.
                            int serialNumber = index_Row - col_index_Row;
                            wordOp.FillCell(table, index_Row, 1, serialNumber.ToString());
                            wordOp.FillCell(table, index_Row, 2, "目录正确性检查");
                            wordOp.FillCell(table, index_Row, 3, errorDesc);
                            wordOp.FillCell(table, index_Row, 5, "");

                            index_Row++;
                        }
                        wordOp.InsertWhenBookMark("时间", DateTime.Now.ToShortDateString(), false);
                        //---------保存文档
                        wordOp.SaveAs();
                        wordOp.CloseWord(false);
                    }
                    catch (Exception ex)
                    {
                        wordOp.CloseWord(false);
                        LogHelper.Error.Append(ex);
                    }
                    // Skips the generic path below, which would otherwise process the catalog
                    // report a second time.
                    continue;
                }
                try
                {
                    wordOp = new WordOperation();

                    wordOp.StrFromFilePath = item.Key;
                    wordOp.StrOutFilePath = item.Key;
                    if (!wordOp.OpenWord(false))
                    {
                        throw new Exception("创建Word文档失败，请确认本机是否安装了Word!");
                    }

                    Microsoft.Office.Interop.Word.Table table = wordOp.GetTable();

                    wordOp.InsertWhenBookMark("编号", "", false);
                    string pStr_XMMC_Name = task.Name;
                    wordOp.InsertWhenBookMark("项目名称", pStr_XMMC_Name, false);
                    string pStr_CGMC_Name = task.Name;
                    wordOp.InsertWhenBookMark("成果名称", pStr_CGMC_Name, false);
                    //获取包含该类型检查项的检查分类
                    List<CheckItemType> types = GetStaticElemet(task, item.Value);
                    wordOp.InsertWhenBookMark("检验内容", GetCheckContent(types), false);

                    // Each mergeArea entry is "firstRow,2,lastRow,2,categoryNumber", where
                    // categoryNumber is parentCount, the 1-based position of the category in
                    // types.
                    int index_Row = col_index_Row + 1;
                    List<string> mergeArea = new List<string>();
                    int parentCount = 0;
                    //添加错误记录
                    foreach (CheckItemType itemType in types)
                    {
                        // Items come from the category and its nested categories, limited to the
                        // report's object type and its related metadata type.
                        List<CheckItem> checkItems = GetCheckItems(itemType, item.Value);
                        parentCount++;
                        int parentItemCount = 0;
                        foreach (CheckItem checkItem in checkItems)
                        {
                            // One table row is written per rule that has errors, not per check
                            // item.
                            foreach(RuleBase rule in checkItem.Rules)
                            {
                                // Rules in the position-accuracy category and the four named
                                // error-statistic rules are skipped and never get a row in these
                                // reports.
                                if (rule.Category == "位置精度检查" || rule.AliasName == "平面位置中误差" || rule.AliasName == "等高线高程中误差检查" ||
                                    rule.AliasName == "高程中误差检查" || rule.AliasName == "高程注记点高程中误差检查")
                                    continue;

                                CheckErrorDAL cedal = CheckErrorDAL.Singleton;
                                // LIKE 'code%' also matches items whose code starts with this
                                // item's code; exception-flagged errors are left out. The query
                                // runs once per rule with the same filter, and GetRuleErrors
                                // narrows the result to the rule.
                                List<ICheckError> itemErrors = (List<ICheckError>)cedal.Select(string.Format("{0} LIKE '{1}%' and {2}={3}", CheckErrorDAL.F_CHECKITEMCODE, EscapeSqlValue(checkItem.CheckItemCode), CheckErrorDAL.F_ISEXCEPTION, 0));
                                List<ICheckError> rightItemErrors = GetRuleErrors(itemErrors, rule);
                                // A rule with no errors adds no row, so parentItemCount counts
                                // only rules that produced rows.
                                if (rightItemErrors.Count == 0)
                                    continue;

                                // Picks the row text from the rule's export template. Empty gives
                                // e.g. "检查规则【R】存在2个错误项。" for rule R with 2 errors; a template with
                                // {0} and {1} gets the first error's location and the count; a
                                // template with only {0}, such as "存在{0}处错误", gives "存在3处错误" for 3
                                // errors; any other text is used as is.
                                string itemExportDesc = rule.RuleExportDescription;
                                string itemExportValue = string.Empty;
                                if (string.IsNullOrEmpty(itemExportDesc))
                                {
                                    itemExportValue = "检查规则【" + rule.AliasName + "】存在" + rightItemErrors.Count + "个错误项。";
                                }
                                else if (itemExportDesc.Contains("{0}") && itemExportDesc.Contains("{1}"))
                                {
                                    itemExportValue = string.Format(itemExportDesc, GetErrorLocationInfo(rightItemErrors[0]), rightItemErrors.Count);
                                }
                                else if (itemExportDesc.Contains("{0}") && !itemExportDesc.Contains("{1}"))
                                {
                                    itemExportValue = string.Format(itemExportDesc, rightItemErrors.Count);
                                }
                                else
                                {
                                    itemExportValue = itemExportDesc;
                                }
                                parentItemCount++;
                                //添加新行
                                object oRow = table.Rows[index_Row];
                                table.Rows.Add(ref oRow);

                                // Serial number counts rows across all categories of this report,
                                // e.g. the seventh rule row is at row 12 and gets 7.
                                int serialNumber = index_Row - col_index_Row;
                                wordOp.FillCell(table, index_Row, 1, serialNumber.ToString());
                                wordOp.FillCell(table, index_Row, 2, itemType.Name);
                                // Only the first error that has an image is shown; the loop stops
                                // after inserting it.
                                foreach (ICheckError iError in rightItemErrors)
                                {
                                    if (iError.ErrorImage != null)
                                    {
                                        string imageTempFile = Application.StartupPath + @"\Temp\temp.jpg";
                                        iError.ErrorImage.Save(imageTempFile);
                                        wordOp.InsertImage(table, index_Row, 3, imageTempFile);
                                        // Calls run image first, then the "例如" lead-in, then the
                                        // description, each placed before the existing content, so
                                        // the cell reads description, lead-in, line break, image.
                                        wordOp.FillCellBefore(table, index_Row, 3, "。例如：\r\n");
                                        break;
                                    }
                                }
                                wordOp.FillCellBefore(table, index_Row, 3, itemExportValue);
                                wordOp.FillCell(table, index_Row, 5, "");


                                index_Row++;
                            }
                        }
                        // Only a category with two or more rows needs merging. For rows 8 to 10 in
                        // the second category, parentItemCount is 3 and index_Row is 11, giving
                        // "8,2,10,2,2".
                        if (parentItemCount >= 2)
                        {
                            mergeArea.Add((index_Row - parentItemCount) + "," + 2 + "," + (index_Row - 1) + "," + 2 + "," + parentCount);
                        }
                    }

                    //合并单元格
                    for (int i = 0; i < mergeArea.Count; i++)
                    {
                        // Entries are taken from the last recorded category to the first.
                        string needMergeStr = mergeArea[mergeArea.Count - i - 1];
                        string[] str = needMergeStr.Split(',');
                        wordOp.MerageCell(table, Convert.ToInt32(str[0]), Convert.ToInt32(str[1]), Convert.ToInt32(str[2]), Convert.ToInt32(str[3]));
                        // After the merge the top cell is filled again with the category name,
                        // found by the 1-based number stored as the fifth part.
                        wordOp.FillCell(table, Convert.ToInt32(str[0]), 2, types[Convert.ToInt32(str[4]) - 1].Name);
                    }

                    wordOp.InsertWhenBookMark("时间", DateTime.Now.ToShortDateString(), false);
                    //---------保存文档
                    wordOp.SaveAs();
                    wordOp.CloseWord(false);
                }
                catch (Exception ex)
                {
                    wordOp.CloseWord(false);
                    LogHelper.Error.Append(ex);
                }
            }
        }

        //文档检验内容
        private string GetCheckContent(List<CheckItemType> itemtypes)
        {
            // Joins names with "、" and no trailing separator: ["A","B","C"] gives "A、B、C"; an
            // empty list gives an empty string.
            string rString = string.Empty;
            try
            {
                for (int i = 0; i < itemtypes.Count; i++)
                {
                    if (i == (itemtypes.Count - 1))
                    {
                        rString += itemtypes[i].Name;
                    }
                    else
                    {
                        rString = rString + itemtypes[i].Name + @"、";
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return rString;
        }

        //获取规则所有的错误数据
        private List<ICheckError> GetRuleErrors(List<ICheckError> itemErrors, RuleBase rule)
        {
            // Errors match a rule by alias text, not by object identity; a failure part-way, such
            // as an error with no rule, returns the matches collected so far.
            List<ICheckError> tempErrors = new List<ICheckError>();
            try
            {
                foreach (ICheckError iError in itemErrors)
                {
                    if (iError.Rule.AliasName == rule.AliasName)
                    {
                        tempErrors.Add(iError);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return tempErrors;
        }

        //获取检查队列中的非复合检查单元
        private List<CheckItem> GetCheckItems(CheckItemType itemType,EnumCheckObjectType type)
        {
            // Flattens nested categories depth-first, passing the original type down so nested
            // levels filter the same way.
            EnumCheckObjectType relType = GetRelType(type);
            List<CheckItem> items = new List<CheckItem>();
            try
            {
                foreach (object item in itemType.ChildItems)
                {
                    if (item is CheckItemType)
                    {
                        items.AddRange(GetCheckItems(item as CheckItemType,type));
                    }
                    else if (item is CheckItem && !items.Contains(item as CheckItem))
                    {
                        CheckItem ci = item as CheckItem;
                        // An item is kept when its object type is the report type or that type's
                        // related metadata type from GetRelType.
                        if (ci.CheckObjectType == type || ci.CheckObjectType == relType)
                        {
                            items.Add(item as CheckItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return items;
        }

        //获取与检查对象类型相关联的元数据类型
        private EnumCheckObjectType GetRelType(EnumCheckObjectType type)
        {
            try
            {
                // Each data type maps to its metadata type; catalog and any other type map to
                // OtherDataType.
                switch (type)
                {
                    case EnumCheckObjectType.VectorType:
                        return EnumCheckObjectType.MetaDataTypeDLG;
                    case EnumCheckObjectType.RasterDOMType:
                        return EnumCheckObjectType.MetaDataTypeDOM;
                    case EnumCheckObjectType.RasterDEMType:
                        return EnumCheckObjectType.MetaDataTypeDEM;
                    case EnumCheckObjectType.CatalogType:
                        return EnumCheckObjectType.OtherDataType;
                    default:
                        return EnumCheckObjectType.OtherDataType;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return EnumCheckObjectType.OtherDataType;
        }
        //获取检查方案中包含指定类型检查项的检查分类
        private List<CheckItemType> GetStaticElemet(CheckTask task, EnumCheckObjectType type)
        {
            // Looks only two levels deep: for each top-level category, a child category is added
            // if it holds a matching item, and the top-level category itself is added if it has a
            // direct item child and a match anywhere below it.
            List<CheckItemType> types = new List<CheckItemType>();
            try
            {
                CheckScheme sch = task.Scheme;
                foreach (object content in sch.ItemTypes)
                {
                    if (content is CheckItemType)
                    {
                        CheckItemType cType = content as CheckItemType;
                        foreach (object item in cType.ChildItems)
                        {
                            if (item is CheckItemType)
                            {
                                CheckItemType childType = (item as CheckItemType);
                                // Contains keeps each category once even when several children
                                // lead to it.
                                if (!types.Contains(childType) && IsExsitItem(childType, type))
                                {
                                    types.Add(childType);
                                }
                            }
                            else if (item is CheckItem)
                            {
                                CheckItemType temp = cType;
                                if (!types.Contains(temp) && IsExsitItem(temp, type))
                                {
                                    types.Add(temp);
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
            return types;
        }
        //判断检查目录下ItemType是否包含检查项
        private bool IsExsitItem(CheckItemType itemType, EnumCheckObjectType type)
        {
            bool found = false;
            try
            {
                // Depth-first search that returns true on the first item whose object type equals
                // type exactly; unlike GetCheckItems, related metadata types do not count. No
                // match, or no children, gives false.
                foreach (object item in itemType.ChildItems)
                {
                    if (item is CheckItemType)
                    {
                        if (IsExsitItem(item as CheckItemType, type))
                        {
                            return true;
                        }
                    }
                    if (item is CheckItem)
                    {
                        CheckItem checkItem = item as CheckItem;
                        if (checkItem.CheckObjectType == type)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return found;
        }

        //获取错误地物坐标
        private string GetErrorLocationInfo(ICheckError errObj)
        {
            try
            {
                // Errors without location info, and any failure, give "0,0".
                if (errObj.ErrorLocateInfo != null)
                {
                    return GetLoactionString(errObj.ErrorLocateInfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return "0,0";
            }

            return "0,0";
        }

        private string GetLoactionString(ErrorLoactionInfo location)
        {
            // Stays "0,0" when there is no element or geometry, for geometry types other than
            // point, polygon and polyline, and on failure.
            string gpsInfoStr = "0,0";
            try
            {
                if (location.Element == null)
                {
                    return gpsInfoStr;
                }
                if (location.Element.Geometry == null)
                {
                    return gpsInfoStr;
                }

                switch (location.Element.Geometry.GeometryType)
                {
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint:
                        {
                            ESRI.ArcGIS.Geometry.IPoint pPoint = location.Element.Geometry as ESRI.ArcGIS.Geometry.IPoint;
                            // Two decimals: a point at 123.456, 7.891 gives "123.46,7.89"; the
                            // decimal separator follows the current culture.
                            gpsInfoStr = pPoint.X.ToString("f2") + "," + pPoint.Y.ToString("f2");
                            break;
                        }
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                        {
                            ESRI.ArcGIS.Geometry.IPolygon pPolyGon = location.Element.Geometry as ESRI.ArcGIS.Geometry.IPolygon;
                            ESRI.ArcGIS.Geometry.IArea pArea = pPolyGon as ESRI.ArcGIS.Geometry.IArea;
                            // For a polygon the reported location is its centroid.
                            ESRI.ArcGIS.Geometry.IPoint pPoint = pArea.Centroid;
                            gpsInfoStr = pPoint.X.ToString("f2") + "," + pPoint.Y.ToString("f2");
                            break;
                        }
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                        {
                            ESRI.ArcGIS.Geometry.IPolyline pPolyline = location.Element.Geometry as ESRI.ArcGIS.Geometry.IPolyline;
                            // For a polyline the reported location is the centre of its bounding
                            // envelope, which need not lie on the line.
                            ESRI.ArcGIS.Geometry.IEnvelope pEnvelope = pPolyline.Envelope;
                            ESRI.ArcGIS.Geometry.IArea pArea = pEnvelope as ESRI.ArcGIS.Geometry.IArea;
                            ESRI.ArcGIS.Geometry.IPoint pPoint = pArea.Centroid;
                            gpsInfoStr = pPoint.X.ToString("f2") + "," + pPoint.Y.ToString("f2");
                            break;
                        }
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return gpsInfoStr;
        }


        //添加人工检查错误报表
        private void AddArtiCheckErrReport(WordOperation wordOp, Microsoft.Office.Interop.Word.Table table)
        {
            try
            {
                //获取人工检查错误所在图层，按图层逐一添加检查项
                List<string> layerNames = GetArtiCheckErrorLayers();

                if (layerNames == null || layerNames.Count == 0) return;
                List<string> checkItemNames = null;
                string layerNameCN = string.Empty;

                // startRow is numbered from the current last row plus one, so the rows AddRows
                // adds are taken to follow the current last row; startRow2 keeps that first row
                // for the final merge.
                int startRow = table.Rows.Count + 1;
                int startRow2 = table.Rows.Count + 1;
                //添加行
                foreach (string layerName in layerNames)
                {
                    checkItemNames = GetArtiCheckItemNamesByLayer(layerName);
                    wordOp.AddRows(table, checkItemNames.Count);
                    // A layer with several items gets column 2 merged over its rows. With layers A
                    // (2 items) and B (1 item) from row 10, A fills rows 10 and 11 with column 2
                    // merged, B fills row 12.
                    if (checkItemNames.Count > 1) 
                        wordOp.MerageCell(table, startRow, 2, startRow + checkItemNames.Count - 1, 2);
                    //图层名称为-1时显示为“其他”
                    layerNameCN = layerName.Trim() == No_Layer_Name ? "其他" : layerName;
                    wordOp.FillCell(table, startRow, 2, layerNameCN);
                    FillArtiCheckValues(wordOp, table, startRow, layerName, checkItemNames);
                    startRow += checkItemNames.Count;
                }

                // In the example above startRow ends at 13, so count is 3 and column 1 of rows 10
                // to 12 is merged under "人工检查".
                int count = startRow - startRow2;
                //Merge 检查类型
                if (count > 1)
                {
                    wordOp.MerageCell(table, startRow2, 1, startRow - 1, 1);
                }
                wordOp.FillCell(table, startRow2, 1, "人工检查","宋体",12);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        //填充自动检查行
        private void FillAutoCheckValues(WordOperation wordOp, Microsoft.Office.Interop.Word.Table table, int startRow, string layerName, List<string> checkItems, Dictionary<string, string> Code2NameDic)
        {
            // startRow is a local copy, so the caller must advance its own row by
            // checkItems.Count.
            try
            {
                string checkItemCode = string.Empty;
                int pointNumber = 0;
                for (int i = 0; i < checkItems.Count; i++)
                {
                    checkItemCode = checkItems[i];
                    pointNumber = GetAutoCheckErrorCount(checkItemCode, layerName);
                    // A code missing from Code2NameDic throws KeyNotFoundException, which is
                    // logged and leaves the remaining rows unfilled.
                    wordOp.FillCell(table, startRow, 3, Code2NameDic[checkItemCode]);
                    wordOp.FillCell(table, startRow, 4, pointNumber.ToString());
                    startRow++;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        //填充人工检查行
        private void FillArtiCheckValues(WordOperation wordOp, Microsoft.Office.Interop.Word.Table table, int startRow, string layerName, List<string> checkItems)
        {
            // Fills column 3 with the item name and column 4 with its count, one row per item
            // starting at startRow; the caller's row is not advanced.
            try
            {
                string checkItemName = string.Empty;
                int pointNumber = 0;
                for (int i = 0; i < checkItems.Count; i++)
                {
                    checkItemName = checkItems[i];
                    pointNumber = GetArtiCheckErrorCount(checkItemName, layerName);
                    wordOp.FillCell(table, startRow, 3, checkItemName);
                    wordOp.FillCell(table, startRow, 4, pointNumber.ToString());
                    startRow++;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        //计算自动检查错误报表中人工检查的行数
        private int CalNeedRowCount(int layerCount, int checkItemCount)
        {
            // Example: 3 layers with 4 items each need 3 × 4 + 2 = 14 rows.
            return layerCount * checkItemCount + 2;
        }

        //获取自动检查错误中的所有图层
        private List<string> GetAutoCheckErrorLayers()
        {
            List<string> layerNames = new List<string>();
            try
            {
                // Grouping by layer gives one row per distinct layer among auto-check errors in
                // _tableName; a null reader gives an empty list, and a null layer is read as "-1".
                string layerNameSql = "select {0} from {1} where {2} = {3} group by {0}";
                layerNameSql = string.Format(layerNameSql, CheckErrorDAL.F_LAYERNAME, _tableName, CheckErrorDAL.F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.AutoCheck));

                System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(layerNameSql);
                if (reader == null) return layerNames;
                string layer= string.Empty;
                while (reader.Read())
                {
                    layer = reader[0] == DBNull.Value ? No_Layer_Name : reader[0].ToString();
                    layerNames.Add(layer);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return layerNames;
           
        }

        //初步获取自动检查错误中的所有检查项CheckItemCode
        private List<string> GetAutoCheckItemCodes()
        {
            List<string> layerNames = new List<string>();
            try
            {
                // Gives each distinct check item code among auto-check errors once; null or empty
                // codes are dropped.
                string layerNameSql = "select {0} from {1} where {2}={3} group by {0}";
                layerNameSql = string.Format(layerNameSql, CheckErrorDAL.F_CHECKITEMCODE,_tableName,CheckErrorDAL.F_ClassifyFlag,Convert.ToInt32(enumCheckErrorType.AutoCheck));
                System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(layerNameSql);
                if (reader == null) return layerNames;
                string layer= string.Empty;
                while (reader.Read())
                {
                    layer = reader[0] == DBNull.Value ? string.Empty : reader[0].ToString();
                    if(!string.IsNullOrEmpty(layer))
                        layerNames.Add(layer);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return layerNames;
        }

        //根据一定图层获取自动检查错误中的所有检查项
        private List<string> GetAutoCheckItemCodesByLayer(string layerName)
        {
            List<string> layerNames = new List<string>();
            try
            {
                // Codes for one layer, filtered by flag value 0 and the exact layer name, with the
                // name's quotes doubled.
                string sql = @"select {0} from {1} where {2}={3}  and {4}='{5}' group by {0}";
                sql = string.Format(sql,CheckErrorDAL.F_CHECKITEMCODE,_tableName ,CheckErrorDAL.F_ClassifyFlag,0,CheckErrorDAL.F_LAYERNAME,EscapeSqlValue(layerName));

                System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                if (reader == null) return layerNames;
                string layer= string.Empty;
                while (reader.Read())
                {
                    layer = reader[0] == DBNull.Value ? string.Empty : reader[0].ToString();
                    if (!string.IsNullOrEmpty(layer))
                        layerNames.Add(layer);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return layerNames;

        }

        //获取人工检查错误中的所有图层
        private List<string> GetArtiCheckErrorLayers()
        {
            List<string> layerNames = new List<string>();
            try
            {
                // Same as the auto-check layer query but for manual-check errors and always in
                // CheckErrorDAL.TABLE_NAME.
                string layerNameSql = "select {0} from {1} where {2} = {3} group by {0}";
                layerNameSql = string.Format(layerNameSql, CheckErrorDAL.F_LAYERNAME,CheckErrorDAL.TABLE_NAME,  CheckErrorDAL.F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.ArticialCheck));

                System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(layerNameSql);
                if (reader == null) return layerNames;
                string layer= string.Empty;
                while (reader.Read())
                {
                    layer = reader[0] == DBNull.Value ? No_Layer_Name : reader[0].ToString();
                    layerNames.Add(layer);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return layerNames;
        }

        //获取人工检查错误一定图层中的所有检查项ItemName
        private List<string> GetArtiCheckItemNamesByLayer(string layerName)
        {
            List<string> layerNames = new List<string>();
            try
            {
                // Returns item names rather than codes, filtered by flag value 1 and the exact
                // layer name.
                string sql = @"select {0} from {1} where {2}={3}  and {4}='{5}' group by {0}";
                sql = string.Format(sql, CheckErrorDAL.F_CheckItemName ,CheckErrorDAL.TABLE_NAME ,CheckErrorDAL.F_ClassifyFlag,1,CheckErrorDAL.F_LAYERNAME,EscapeSqlValue(layerName));

                System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(sql);
                if (reader == null) return layerNames;
                string layer= string.Empty;
                while (reader.Read())
                {
                    layer = reader[0] == DBNull.Value ? string.Empty : reader[0].ToString();
                    if (!string.IsNullOrEmpty(layer))
                        layerNames.Add(layer);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return layerNames;

        }

        private List<string> GetArtiCheckItemNames()
        {
            List<string> layerNames = new List<string>();
            try
            {
                // Distinct manual-check item names over all layers; null or empty names are
                // dropped.
                string layerNameSql = "select {0} from {1} where {2}={3} group by {0}";
                layerNameSql = string.Format(layerNameSql, CheckErrorDAL.F_CheckItemName,CheckErrorDAL.TABLE_NAME ,CheckErrorDAL.F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.ArticialCheck));
                System.Data.IDataReader reader = ApplicationUtility.GlobalDBHelper.DoQuery(layerNameSql);
                if (reader == null) return layerNames;
                string layer= string.Empty;
                while (reader.Read())
                {
                    layer = reader[0] == DBNull.Value ? string.Empty : reader[0].ToString();
                    if(!string.IsNullOrEmpty(layer))
                        layerNames.Add(layer);
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return layerNames;
        }

        //获取CheckItemCode->CheckItemName的字典
        private Dictionary<string, string> GetCheckItemCode2NameDic()
        {
            // Maps codes to names from the current task's scheme; when a code repeats, the first
            // item's name wins.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                CheckScheme scheme = Utility.ApplicationUtility.CurrentRuntime.CurrentTask.Scheme;
                foreach (CheckItem item in scheme.CheckItems)
                {
                    if (!dic.ContainsKey(item.CheckItemCode))
                    {
                        dic.Add(item.CheckItemCode, item.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return dic;
        }

        //获取自动检查错误自动检查项错误个数
        private int GetAutoCheckErrorCount(string itemCode, string layerName)
        {
            string whereClause = string.Empty;
            int errors = 0;
            try
            {
                // Counts errors of one item code and layer that are auto-check rows and not
                // flagged as exceptions. Under SQL rules a null exception flag also fails "<> 1",
                // so such rows are not counted. For code a'b the clause holds 'a''b'.
                whereClause = string.Format(" {0}='{1}' and {2}='{3}' and {4} <> 1 and {5} = {6}", CheckErrorDAL.F_CHECKITEMCODE, EscapeSqlValue(itemCode), CheckErrorDAL.F_LAYERNAME, EscapeSqlValue(layerName)
                    , CheckErrorDAL.F_ISEXCEPTION, CheckErrorDAL.F_ClassifyFlag,Convert.ToInt32( enumCheckErrorType.AutoCheck));
                // The count runs against _tableName; any failure gives 0, which then reads as "no
                // errors" in the report.
                errors = CheckErrorDAL.Singleton.SelectCountInSpecialTable(whereClause,_tableName);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                errors = 0;
            }
            return errors;
        }

        //获取人工检查错误自动检查项错误个数
        private int GetArtiCheckErrorCount(string itemName, string layerName)
        {
            string whereClause = string.Empty;
            int errors = 0;
            try
            {
                // Same filter as the auto-check count but matching item name and the manual-check
                // flag; the count runs on the DAL's own table through SelectCount.
                whereClause = string.Format(" {0}='{1}' and {2}='{3}' and {4} <> 1 and {5} = {6}", CheckErrorDAL.F_CheckItemName, EscapeSqlValue(itemName), CheckErrorDAL.F_LAYERNAME, EscapeSqlValue(layerName)
                    , CheckErrorDAL.F_ISEXCEPTION, CheckErrorDAL.F_ClassifyFlag, Convert.ToInt32(enumCheckErrorType.ArticialCheck));
                errors = CheckErrorDAL.Singleton.SelectCount(whereClause);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                errors = 0;
            }
            return errors;
        }

        //转义SQL字符串中的单引号
        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes so a value stays inside its SQL quotes: a'b becomes a''b. Null
            // stays null and formats into the SQL as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Last template row before the data: the first error row is 6, and every serial number is
        /// row index minus 5.
        /// </summary>
        private const int col_index_Row = 5;
    }
}
