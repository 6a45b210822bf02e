/*
 * Finds rows whose required fields are empty, using a SQLite dictionary. Each dictionary row with
 * F_Nullable = 0 names a table or class (F_TableCode), a field (F_Code) and a type (F_Type).
 * Execute loads the workspace's feature classes and plain tables and opens the dictionary file
 * chosen through OpenDlg. It first totals the matching features for progress reporting, then makes
 * one pass over feature classes and one over plain tables, adding a CheckError for each empty row
 * found. getWhereClause builds the empty-value filter using the quoting style of the workspace
 * type.
 */
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Data;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 非空检查（根据字典配置信息，检查要素类为空的情况）
    /// </summary>
    [Serializable]//记得添加这个属性，表示类可以被序列化。
    public class NotNullFgw : RuleBase
    {
        public const string CON_TABLENAME = "TBPRO_DIC_FIELDS_CHK";

        /// <summary>
        /// Its FileName gives the path of the SQLite dictionary, so it must be set before Execute
        /// runs.
        /// </summary>
        private OpenFileDlg openDlg;
        /// <summary>
        /// 空值检查字典路径
        /// </summary>
        [System.ComponentModel.DisplayName("字典")]
        [System.ComponentModel.Description("设置空值检查字典路径")]
        [System.ComponentModel.Category("参数")]
        public OpenFileDlg OpenDlg
        {
            get { return openDlg; }
            set { openDlg = value; }
        }

        /// <summary>
        /// Must not be blank, which CheckParaValid checks, and may hold only letters, digits and
        /// underscores, which Execute checks, because it is placed directly into SQL text.
        /// </summary>
        private string fieldDicTbName = "TBPRO_DIC_FIELDS_CHK";
        [System.ComponentModel.Description("设置字典表中字段表名")]
        [System.ComponentModel.DisplayName("字典表中字段表名")]
        [System.ComponentModel.Category("参数")]
        public string FieldDicTbName
        {
            get { return fieldDicTbName; }
            set { fieldDicTbName = value; }
        }

        /// <summary>
        /// 构造函数，在构造函数里，规定一切类型的名称
        /// </summary>
        public NotNullFgw()
        {
            // im首先得把name,alias,category这三个属性赋值。
            name = "NotNullFgw";
            aliasName = "非空检查(根据字典内容检查非空)";
            category = "属性检查规则";
        }

        public override bool CheckParaValid()
        {
            if(!base.CheckParaValid())
            {
                return false;
            }
            // A name made only of whitespace is rejected with a log message, just like an empty
            // one.
            if(fieldDicTbName.Trim()=="")
            {
                AddLogMessage("请设置检查字典表名！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                //做一些必要的检查
                if (!base.Execute()) return false;

                #region 1.初始化一些参数

                // Both lists are filled from the task's DLG workspace before the dictionary is
                // read.
                IWorkspace wks = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
                List<IFeatureClass> featClasses = new List<IFeatureClass>();
                List<ITable> tables = new List<ITable>();

                //从工作空间初始化要素类列表
                InitFeatClassFromWks(wks, ref featClasses);

                //从工作空间初始化Table列表
                InitTablesFromWks(wks, ref tables);

                #endregion

                #region 2.连接非空检查字典，通过循环来处理

                // Because the table name is joined into the query text, any character that is not
                // a letter, digit or underscore, such as a space or ';', ends the check with false
                // before connecting. char.IsLetterOrDigit also accepts letters outside ASCII, such
                // as Chinese characters.
                foreach (char ch in fieldDicTbName)
                {
                    if (!char.IsLetterOrDigit(ch) && ch != '_')
                    {
                        AddLogMessage("检查字典表名不合法！");
                        return false;
                    }
                }

                // If connect fails, all passes are skipped, DisConnect is still called, and
                // Execute returns true with no results.
                IDBHelper dbHelper = DBHelper.Create(DBHelper.enumDBType.SQLite, DBHelper.enumDBDriver.SQLite);
                dbHelper.DBPath = openDlg.FileName;
                if (dbHelper.connect())
                {
                    // Only fields marked as not nullable (F_Nullable = 0) are read from the
                    // dictionary.
                    string strSql = "select F_Code,F_TableCode,F_Type from " + fieldDicTbName + " Where F_Nullable = 0";
                    DataTable tableDic = dbHelper.DoQueryEx(fieldDicTbName, strSql, true);

                    //统计要素的总个数
                    int allCount = 0; int curCount = 0; int sumCount=0;
                    // The first pass sums FeatureCount over entries whose feature class exists and
                    // has the field, and the total becomes the progress maximum. For example,
                    // entries with 3 and 5 empty features give allCount 8. Plain tables are not
                    // counted here.
                    for (int i = 0; i < tableDic.Rows.Count; i++)
                    {
                        string featClassName = tableDic.Rows[i]["F_TableCode"].ToString();
                        string fieldCode = tableDic.Rows[i]["F_Code"].ToString();
                        string fieldType = tableDic.Rows[i]["F_Type"].ToString();
                        IQueryFilter queryFlt = new QueryFilterClass();
                        queryFlt.WhereClause = getWhereClause(fieldCode, featClassName, fieldType);
                        IFeatureClass curClass = FindFeatClassFromList(featClasses, featClassName);
                        // Entries whose class is missing, or that lack the field, are skipped
                        // without adding any error.
                        if (curClass != null && curClass.FindField(fieldCode) != -1)
                        {
                            allCount = allCount + curClass.FeatureCount(queryFlt);
                        }
                    }

                    for (int i = 0; i < tableDic.Rows.Count; i++)
                    {
                        int curFeatCount = 0;
                        //获取参数
                        string featClassName = tableDic.Rows[i]["F_TableCode"].ToString();

                        string fieldCode = tableDic.Rows[i]["F_Code"].ToString();
                        string fieldType = tableDic.Rows[i]["F_Type"].ToString();

                        IFeatureClass curClass = FindFeatClassFromList(featClasses, featClassName);
                        if (curClass != null && curClass.FindField(fieldCode) != -1)
                        {
                            IQueryFilter queryFlt = new QueryFilterClass();
                            queryFlt.WhereClause = getWhereClause(fieldCode, featClassName, fieldType);
                            IFeatureCursor cursor = curClass.Search(queryFlt, false);
                            // sumCount is the number of matches in this class and serves as the
                            // denominator in the message. curFeatCount restarts at zero for each
                            // entry, while curCount keeps running across all entries.
                            sumCount = curClass.FeatureCount(queryFlt);
                            IFeature curFeature = cursor.NextFeature();
                            CheckError err = null;
                            while (curFeature != null)
                            {
                                curCount++;
                                curFeatCount++;

                                err = new CheckError();
                                err.Rule = this;
                                err.ErrorFeatureOID = curFeature.OID;
                                err.ErrorOldOID = curFeature.OID;
                                // The cursor is non-recycling, so each error holds its own feature
                                // object in Tag and ExtendedAttribute.
                                err.Tag = curFeature;
                                err.ExtendedAttribute = curFeature;
                                err.LayerName = featClassName;
                                err.ErrorDescription = string.Format("要素{0}的字段{1}值为空。", err.ErrorFeatureOID,fieldCode);
                                err.FieldName = fieldCode;
                                results.Add(err);

                                ProgressEventArgs args = new ProgressEventArgs();
                                args.Count = allCount;
                                args.CurrentValue = curCount;
                                args.Message = "正在检查：" + curClass.AliasName + ",第" + curFeatCount + "/" + sumCount + "条记录";
                                InvokeProgress(args);
                                curFeature = cursor.NextFeature();
                                // Tested after counting, so the loop stops once curFeatCount
                                // reaches 51. Each entry therefore reports at most 51 rows; with
                                // 80 empty features, 51 errors are added and the last message
                                // reads 51/80.
                                if (curFeatCount > 50)
                                {
                                    break;
                                }
                                
                            }
                            // Each entry's cursor is released before the next dictionary row is
                            // processed.
                            ComReleaser.ReleaseCOMObject(cursor);
                        }
                    }

                    //非空检查表的循环
                    for (int i = 0; i < tableDic.Rows.Count; i++)
                    {
                        int curFeatCount = 0;
                        //获取参数
                        string featClassName = tableDic.Rows[i]["F_TableCode"].ToString();
                        string fieldCode = tableDic.Rows[i]["F_Code"].ToString();
                        string fieldType = tableDic.Rows[i]["F_Type"].ToString();

                        // The same dictionary rows are matched against plain tables. Rows are
                        // counted with RowCount, and curCount continues from the feature-class
                        // pass.
                        ITable curClass = FindTableFromList(tables, featClassName);
                        if (curClass != null)
                        {
                            if (curClass.Fields.FindField(fieldCode) != -1)
                            {
                                IQueryFilter queryFlt = new QueryFilterClass();
                                queryFlt.WhereClause = getWhereClause(fieldCode, featClassName, fieldType);
                                ICursor cursor = curClass.Search(queryFlt, false);
                                sumCount = curClass.RowCount(queryFlt);
                                IRow curRow = cursor.NextRow();
                                CheckError err = null;
                                while (curRow != null)
                                {
                                    curCount++;
                                    curFeatCount++;

                                    err = new CheckError();
                                    err.Rule = this;
                                    err.ErrorFeatureOID = curRow.OID;
                                    err.ErrorOldOID = curRow.OID;
                                    err.Tag = curRow;
                                    err.ExtendedAttribute = curRow;
                                    err.LayerName = featClassName;
                                    err.ErrorDescription = string.Format("要素{0}的字段{1}值为空。", err.ErrorFeatureOID, fieldCode);
                                    err.FieldName = fieldCode;
                                    results.Add(err);

                                    ProgressEventArgs args = new ProgressEventArgs();
                                    args.Count = allCount;
                                    args.CurrentValue = curCount;
                                    args.Message = "正在检查：" + featClassName + ",第" + curFeatCount + "/" + sumCount + "条记录";
                                    InvokeProgress(args);
                                    curRow = cursor.NextRow();
                                    // The same limit of 51 reported rows per entry applies to
                                    // plain tables.
                                    if (curFeatCount > 50)
                                    {
                                        break;
                                    }

                                }
                                ComReleaser.ReleaseCOMObject(cursor);
                            }
                        }
                    }
                }
                // Runs whether or not connect succeeded, but it is skipped if an exception was
                // thrown earlier.
                dbHelper.DisConnect();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and Execute returns false, while the errors already
                // added to results are kept.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 从工作空间初始化要素类列表
        /// </summary>
        private void InitFeatClassFromWks(IWorkspace wks, ref List<IFeatureClass> featClasses)
        {
            // Assigns a new list, which replaces the caller's list through ref. InitTablesFromWks
            // instead clears and fills the list it receives.
            featClasses = new List<IFeatureClass>();
            //读取 要素集
            IEnumDataset ipFeatureDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            IDataset inFeatureDataset = ipFeatureDataset.Next();

            while (inFeatureDataset != null)
            {
                IEnumDataset ipClassEnumDataset = inFeatureDataset.Subsets;
                IDataset pFeatureClassDataset = ipClassEnumDataset.Next();

                while (pFeatureClassDataset != null)
                {
                    if (pFeatureClassDataset is IFeatureClass)
                    {
                        featClasses.Add(pFeatureClassDataset as IFeatureClass);
                    }
                    pFeatureClassDataset = ipClassEnumDataset.Next();
                }
                inFeatureDataset = ipFeatureDataset.Next();
            }
            //读取要素类
            IEnumDataset ipEnumDataset = wks.get_Datasets(esriDatasetType.esriDTFeatureClass);
            IDataset inDataset = ipEnumDataset.Next();
            while (inDataset != null)
            {
                if (inDataset is IFeatureClass)
                {
                    featClasses.Add(inDataset as IFeatureClass);
                }
                inDataset = ipEnumDataset.Next();
            }
        }

        /// <summary>
        /// 从工作空间初始化Table列表
        /// </summary>
        private void InitTablesFromWks(IWorkspace wks, ref List<ITable> tables)
        {
            tables.Clear();
            // Each dataset of type table is added to the list as an ITable.
            IEnumDataset ipEnumDataset = wks.get_Datasets(esriDatasetType.esriDTTable);
            IDataset inDataset = ipEnumDataset.Next();
            while (inDataset != null)
            {
                ITable table = inDataset as ITable;
                tables.Add(table);
                inDataset = ipEnumDataset.Next();
            }
        }

        /// <summary>
        /// 从要素类列表中获取要素类实例
        /// </summary>
        private IFeatureClass FindFeatClassFromList(List<IFeatureClass> featClasses, string featClassName)
        {
            for (int i = 0; i < featClasses.Count; i++)
            {
                IFeatureClass featClass = featClasses[i];
                // Only the last dot-separated part of a qualified name is compared, e.g.
                // "OWNER.ROAD" becomes "ROAD"; the comparison is case-sensitive.
                string name = (featClass as IDataset).Name;
                if (name.Contains("."))
                {
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }

                if (name == featClassName) return featClass;
            }
            return null;
        }

        /// <summary>
        /// Uses the same rule as FindFeatClassFromList: an unqualified, case-sensitive name, with
        /// the first match winning.
        /// </summary>
        private ITable FindTableFromList(List<ITable> tables, string tbName)
        {
            for (int i = 0; i < tables.Count; i++)
            {
                ITable tb = tables[i];
                string name = (tb as IDataset).Name;
                if (name.Contains("."))
                {
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }

                if (name == tbName) return tb;
            }
            return null;
        }

        /// <summary>
        /// 设置空、null值的WhereClause条件
        /// </summary>
        /// <param name="fldName">字段名</param>
        /// <param name="fldType">字段类型</param>
        /// <returns></returns>
        private string getWhereClause(string fldName,string fcName, string fldType)
        {
            // Reads the workspace type on every call. String fields also match the empty string;
            // for example, a field NAME in a local database workspace gives "[NAME] IS NULL Or
            // [NAME] = ''". Other types test IS NULL only. fldType must be exactly
            // "esriFieldTypeString" to count as a string; any other spelling is treated as
            // non-string.
            IWorkspace wks = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            string whereClause = "";

            if (fldType == "esriFieldTypeString")
            {
                if (wks.Type == esriWorkspaceType.esriFileSystemWorkspace)//文件系统
                {
                    // In file-system workspaces only the IS NULL part quotes the field name, so a
                    // field CODE gives "\"CODE\" IS NULL Or CODE = ''".
                    whereClause = "\"" + fldName + "\" IS NULL Or " + fldName + " = ''";
                }
                else if (wks.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)//Access
                {
                    whereClause = "[" + fldName + "] IS NULL Or [" + fldName + "] = ''";
                }
                else
                {
                    whereClause = "" + fldName + " IS NULL Or " + fldName + " = ''";
                }
            }
            else
            {
                if (wks.Type == esriWorkspaceType.esriFileSystemWorkspace)//文件系统
                {
                    whereClause = "\"" + fldName + "\" IS NULL";
                }
                else if (wks.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)//Access
                {
                    whereClause = "[" + fldName + "] IS NULL";
                }
                else
                {
                    whereClause = "" + fldName + " IS NULL";
                }
            }

            return whereClause;
        }
    }
}
