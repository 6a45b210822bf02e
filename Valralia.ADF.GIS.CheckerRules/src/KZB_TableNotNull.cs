/*
 * Reports every row in the configured extension tables whose checked field is null, or, for string
 * fields, an empty string, with one error per row carrying that row's OID. CheckParaValid must run
 * before Execute, because it fills existFields with the fields whose source table opens. For each
 * field, Execute builds the same condition twice through getWhereClause. It first counts the
 * matching rows to set TotalCount, then walks a cursor over them. Fields missing from their table
 * are skipped in both passes. GetHtmlContent lists the configured fields as a parameter table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using System.Data;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查属性字段是否为空
    /// 该规则一般用于不能为空的字段主键、重要字段、编号字段等
    /// </summary>
    [Serializable]
    public class KZB_TableNotNull : RuleBase
    {
        public KZB_TableNotNull()
        {
            this.name = "KZB_TableNotNull";
            this.aliasName = "扩展表字段值非空检查";
            this.category = "空间属性数据标准符合性检查";
            this.helpString = "检查字段内容是否为空，字段值内容若为空或空字符，则报错";
        }

        protected CheckFields checkFields;
        [Category("参数"),
        DisplayName("检查字段"),
        Description("需要进行检查的字段集合")]
        public CheckFields CheckFields
        {
            get
            {
                return checkFields;
            }
            set
            {
                IList<string> checkTables = new List<string>();
                foreach (CheckField @field in value.Fields)
                {
                    if (@field.CheckTable != null)
                    {
                        if (!checkTables.Contains(@field.CheckTableName))
                        {
                            checkTables.Add(@field.CheckTableName);
                        }
                    }
                }
                checkFields = value;
            }
        }
        /// <summary>
        /// This field is not serialized, so it stays null after deserialization until
        /// CheckParaValid rebuilds it.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;


        /// <summary>
        /// 获取检查的SQL语句
        /// </summary>
        /// <returns></returns>
        private string getWhereClause(CheckField field)
        {
            string clause = "";
            // The item clause is read only when both the clause set and its per-item clauses
            // exist; otherwise clause stays empty and no extra condition is added.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                clause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckTable.Name);
            }

            // The SQL syntax follows the workspace of the current check object's data source, not
            // the workspace of the table passed in.
            IWorkspace workspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;

            //根据字段类型获取不同的查询SQL
            string whereclause = "";
            if (field.FieldType == enumFieldType.FieldTypeString)
            {
                // File system and local database workspaces take bare field names; any other
                // workspace type gets the name in square brackets. Example: string field XM in a
                // local database gives XM IS NULL or XM = ''.
                if (workspace.Type == esriWorkspaceType.esriFileSystemWorkspace
                    || workspace.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    whereclause = field.Name + " IS NULL or " + field.Name + " = ''";
                }
                else
                {
                    whereclause = "[" + field.Name + "] IS NULL Or [" + field.Name + "] = ''";
                }
            }
            else
            {
                // For non-string fields only IS NULL is tested, with the same naming rule by
                // workspace type.
                if (workspace.Type == esriWorkspaceType.esriFileSystemWorkspace
                    || workspace.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    whereclause = field.Name + " IS NULL";
                }
                else
                {
                    whereclause = "[" + field.Name + "] IS NULL";
                }

            }
            // Example: with item clause DM = '1' the result is (XM IS NULL or XM = '') and (DM =
            // '1'); the parentheses keep the OR from absorbing the item clause.
            if (clause.Trim() != "")
            {
                whereclause = "(" + whereclause + ") and (" + clause + ")";
            }
            return whereclause;
        }

        public override bool CheckParaValid()
        {
            //先调用基类的方法检查。
            if (!base.CheckParaValid())
                return false;
            // After base validation, at least one field must be configured.
            if (checkFields == null || checkFields.Fields.Count == 0)
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }
            existFields = new List<CheckField>();
            foreach (CheckField checkField in this.CheckFields.Fields)
            {
                ITable pTable = checkField.GetSourceTable();
                // A field whose table cannot be opened is dropped without a log message;
                // validation fails only when no field remains.
                if (pTable == null)
                {
                   
                    continue;
                }
                existFields.Add(checkField);
            }
            if (existFields.Count == 0)
            {
                AddLogMessage(string.Format("待检数据中没有基本农田保护片块责任扩展表或者扩展表名称错误"));
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            try
            {
                //先调用基类的方法检查。
                if (!base.Execute())
                    return false;
                int totalCount = 0;//总记录数
                int currentCount = 0;//当前已查询数
                // The first pass only counts matching rows, so TotalCount is known before any
                // error is produced.
                foreach (CheckField infield in existFields)
                {
                    ITable pTable = infield.GetSourceTable();
                    // A field not present in its table is skipped here and again in the second
                    // pass, so it is neither counted nor reported.
                    if (pTable.Fields.FindField(infield.Name) < 0)
                    {
                        continue;
                    }
                    IQueryFilter pFilter = new QueryFilterClass();
                    pFilter.WhereClause = getWhereClause(infield);
                    totalCount += pTable.RowCount(pFilter);
                }
                base.TotalCount = totalCount;

                ProgressEventArgs args = new ProgressEventArgs();
                // Count is the number of fields, while CurrentValue is the running total of rows
                // reported before this field.
                args.Count = existFields.Count;
                int k = 0;
                foreach (CheckField infield in existFields)
                {
                    k++;
                    //更新进度条
                    args.CurrentValue = currentCount;
                    args.Message = "正在检查：" + infield.AliasName + ",第" + k + "/" + existFields.Count + "个字段";
                    base.InvokeProgress(args);

                    int count = 0;
                    ITable pTable = infield.GetSourceTable();

                    if (pTable.Fields.FindField(infield.Name) < 0)
                    {
                        continue;
                    }

                    IQueryFilter pFilter = new QueryFilterClass();
                    pFilter.WhereClause = getWhereClause(infield);
                    // Every row this cursor returns already meets the empty-value condition, so
                    // each one becomes an error.
                    ICursor cursor = pTable.Search(pFilter, false);
                    int rowCount = pTable.RowCount(pFilter);
                    IRow pRow = cursor.NextRow();
                    CheckError error = null;
                    while (pRow != null)
                    {
                        currentCount = currentCount + 1;
                        count++;
                        error = new CheckError();
                        error.Rule = this;
                        error.ErrorFeatureOID = pRow.OID;
                        error.ErrorOldOID = pRow.OID;
                        // The row object is kept in both Tag and ExtendedAttribute, next to its
                        // OID.
                        error.Tag = pRow;
                        error.ExtendedAttribute = pRow;
                        error.LayerName = infield.CheckTable.Name;
                        error.ErrorDescription = string.Format("{0}({1})ObjectID为{2}的字段{3}值为空"
                            , base.TranslateLayerName(infield.CheckTable.Name), infield.CheckTable.Name, pRow.OID, infield.Name);
                        error.FieldName = infield.Name;
                        results.Add(error);
                        pRow = cursor.NextRow();
                    }
                    // Each field's cursor is released once its rows have been read.
                    ComReleaser.ReleaseCOMObject(cursor);
                }
                return true;
            }

            catch (Exception ex)
            {
                // Any exception is logged and returns false; errors already added to results for
                // earlier rows stay there.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取HTML内容（在检查项排序时使用）
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {
            List<CheckField> fds = new List<CheckField>();
            if (this.CheckFields != null)
            foreach (CheckField field in this.CheckFields.Fields)
            {
                fds.Add(field);
            }

            if (fds == null || fds.Count == 0)
            {
                return string.Empty;
            }

            //获取参数表信息
            StringBuilder sb = new StringBuilder();

            //添加参数表格
            DataTable paraTable = new DataTable();
            DataRow dr = null;

            paraTable.Columns.Add("图层名称", System.Type.GetType("System.String"));
            paraTable.Columns.Add("图层代码", System.Type.GetType("System.String"));
            paraTable.Columns.Add("字段名称", System.Type.GetType("System.String"));
            paraTable.Columns.Add("字段代码", System.Type.GetType("System.String"));

            for (int i = 0; i < fds.Count; i++)
            {
                dr = paraTable.NewRow();
                // The name column takes the table's alias and the code column its name; these two
                // columns are merged in the HTML below.
                dr["图层名称"] = fds[i].CheckTable.AliasName;
                dr["图层代码"] = fds[i].CheckTable.Name;
                dr["字段名称"] = fds[i].AliasName;
                dr["字段代码"] = fds[i].Name;
                paraTable.Rows.Add(dr);
            }

            string[] mergCols = new string[2];
            mergCols[0] = "图层名称";
            mergCols[1] = "图层代码";
            sb.Append(base.ShowHTMLTable(paraTable, mergCols));

            //返回HTML内容
            return sb.ToString();
        }
    }
}
