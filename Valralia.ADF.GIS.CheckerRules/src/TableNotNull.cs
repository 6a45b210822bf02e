/*
 * Reports every row whose configured field is null, or, for text fields, null or an empty string.
 * CheckParaValid keeps in existFields only the configured fields whose source table exists, and
 * Execute works from that list. Execute makes two passes over it with the same filter from
 * getWhereClause: the first counts matching rows into TotalCount, and the second opens a cursor
 * per field and adds one CheckError per row. GetHtmlContent lists all configured fields by layer
 * and field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.ADF;
using System.Data;
using Valralia.ADF.MIS.Utility.Log;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 表格字段取值非空检查
    /// </summary>
    [Serializable]
    public class TableNotNull : RuleBase
    {
        protected CheckFields checkFields;
        /// <summary>
        /// Built by CheckParaValid from checkFields and not serialized, so CheckParaValid must run
        /// before Execute on each instance.
        /// </summary>
        [NonSerialized]
        protected List<CheckField> existFields;

        /// <summary>
        /// 规则构造函数
        /// </summary>
        public TableNotNull()
        {
            // helpString describes empty and empty-string values as errors; getWhereClause applies
            // the empty-string test to text fields only.
            name = "TableNotNull";
            aliasName = "表格字段取值非空检查";
            category = "表格数据检查";
            helpString = "检查字段内容是否为空，字段值内容若为空或空字符，则报错";
        }

        #region 属性

        /// <summary>
        /// 检查字段集合
        /// </summary>
        [Description("需要进行检查的字段集合")]
        [Category("参数")]
        [DisplayName("检查字段")]
        public CheckFields CheckFields
        {
            get { return this.checkFields; }
            set
            {
                IList<string> sTableList = new List<string>();
                foreach (CheckField @field in value.Fields)
                {
                    if ((@field.CheckTable != null) && (!sTableList.Contains(@field.CheckTableName)))
                    {
                        sTableList.Add(@field.CheckTableName);
                    }
                }
               
                this.checkFields = value;
            }
        }
        #endregion

        #region 重载函数

        /// <summary>
        /// 获得字段的检查条件WHERE语句
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string getWhereClause(CheckField field)
        {
            string sWhere = "";
            
            // A per-item clause for this rule and table is added only when the current check item
            // defines clauses.
            if ((ApplicationUtility.CurCheckItem.WhereClauses!=null)&&(ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses!=null))
            {
                sWhere = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, field.CheckTable.Name);
            }
            IWorkspace ws = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
            string sClause = "";
            if (field.FieldType == Valralia.ADF.GIS.CheckerCore.enumFieldType.FieldTypeString)    //string
            {
                // For file-system and local-database workspaces, the name is double-quoted.
                // Elsewhere the name goes in brackets. String fields also
                // match ''.
                if (ws.Type == esriWorkspaceType.esriFileSystemWorkspace || ws.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                    sClause = "\"" + field.Name + "\" IS NULL Or \"" + field.Name + "\" = ''";
                else
                    sClause = "[" + field.Name + "] IS NULL Or [" + field.Name + "] = ''";
            }
            else
            {
                // Non-text fields only test IS NULL, using the same quoting rule.
                if (ws.Type == esriWorkspaceType.esriFileSystemWorkspace || ws.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
                    sClause = "\"" + field.Name + "\" IS NULL";
                else
                    sClause = "[" + field.Name + "] IS NULL";
            }
            // The item clause is ANDed with the null test: for a text field NAME in a local
            // database with item clause X>0, the result is ("NAME" IS NULL Or "NAME" = '') and
            // (X>0).
            if (sWhere.Trim() != "")
            {
                sClause = "(" + sClause + ") and (" + sWhere + ")";
            }

            return sClause;
        }

        /// <summary>
        /// 检查参数是否合法
        /// </summary>
        /// <returns>是否合法</returns>
        public override bool CheckParaValid()
        {
            //判断参数是否设置
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (this.checkFields == null || this.checkFields.Fields.Count == 0)
            {
                this.AddLogMessage("未设置检查字段！");
                return false;
            }
            // Rebuilt on every validation. Fields whose table is missing are dropped without a
            // message, and validation fails only when none remain.
            existFields = new List<CheckField>();
            foreach (CheckField checkField in this.CheckFields.Fields)
            {
                ITable pTable = checkField.GetSourceTable();
                //业务判断，如果图层不存在则不添加到检查集合
                if (pTable != null)
                {
                    existFields.Add(checkField);
                }
            }
            if (existFields.Count == 0)
            {
                this.AddLogMessage(string.Format("待检数据中没有基本农田现状登记表或者表名称错误"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 开始执行规则检查
        /// </summary>
        /// <returns>执行成功返回true，否则返回false</returns>
        public override bool Execute()
        {
            #region 单图层取值完整行检查
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                // The first pass counts the rows that will be reported, so TotalCount is known
                // before any error is added.
                int total = 0;
                int current = 0;
                foreach (CheckField field in existFields)
                {
                    ITable fieldTable = field.GetSourceTable();
                    // Fields absent from their table are skipped in both passes.
                    if (fieldTable.Fields.FindField(field.Name) < 0)
                    {
                        continue;
                    }
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = getWhereClause(field);
                    total += fieldTable.RowCount(queryFilter);
                }
                this.TotalCount = total;
                ProgressEventArgs progress = new ProgressEventArgs();
                // Count is the number of fields, while CurrentValue is set from current, the
                // running number of rows reported before this field.
                progress.Count = existFields.Count;
                int num = 0;
                foreach (CheckField field in existFields)
                {
                    num++;
                    
                    progress.CurrentValue = current;
                    progress.Message = "正在检查：" + field.AliasName + ",第" + num + "/" + existFields.Count + "个字段";
                    this.InvokeProgress(progress);
                    
                    int subRoutine = 0;
                    ITable fieldTable = field.GetSourceTable();
                    IFields fields = fieldTable.Fields;
                    if (fields.FindField(field.Name) < 0)
                    {
                        continue;
                    }
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause =getWhereClause(field);
                    // The cursor returns only rows matched by the filter, so every row read
                    // becomes an error.
                    ICursor pCursor = fieldTable.Search(queryFilter, false);
                    int count = fieldTable.RowCount(queryFilter);
                    IRow row = null;
                    CheckError cErr = null;
                    while ((row = pCursor.NextRow()) != null)
                    {
                        current++;
                        subRoutine++;
                        cErr = new CheckError();
                        cErr.Rule = this;
                        // Both OIDs are the row's own, and the row object itself is kept as Tag
                        // and ExtendedAttribute.
                        cErr.ErrorFeatureOID = row.OID;
                        cErr.ErrorOldOID = row.OID;
                        cErr.Tag = row;
                        cErr.ExtendedAttribute=row;
                        cErr.LayerName = field.CheckTable.Name;
                        cErr.ErrorDescription = string.Format("{0}({1})ObjectID为{2}的字段{3}值为空", TranslateLayerName(field.CheckTable.Name), field.CheckTable.Name, row.OID, field.Name);
                        cErr.FieldName = field.Name;
                        results.Add(cErr);
                    }
                    // The cursor is released after each field, before the next one is queried.
                    ComReleaser.ReleaseCOMObject(pCursor);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any failure is logged and returns false; errors already added stay in results.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return false;
            }
            #endregion
        }

        /// <summary>
        /// 生成界面表
        /// </summary>
        /// <returns></returns>
        public override string GetHtmlContent()
        {

            // An empty string is returned when CheckFields is null or holds no fields.
            List<CheckField> checkFields = new List<CheckField>();
            if (this.CheckFields != null)
            foreach (CheckField tmpcheckField in this.CheckFields.Fields)
            {
                checkFields.Add(tmpcheckField);
            }
            if (checkFields == null || checkFields.Count==0)
            {
                return string.Empty;
            }

            StringBuilder strHTML = new StringBuilder();

            DataTable dtTable = new DataTable();
            DataRow newRow = null;
            dtTable.Columns.Add("图层名称", System.Type.GetType("System.String"));
            dtTable.Columns.Add("图层代码", System.Type.GetType("System.String"));
            dtTable.Columns.Add("字段名称", System.Type.GetType("System.String"));
            dtTable.Columns.Add("字段代码", System.Type.GetType("System.String"));
            // One row per configured field in configuration order, including fields that
            // CheckParaValid dropped because their table was missing.
            for (int i = 0; i < checkFields.Count; i++)
            {
                newRow = dtTable.NewRow();
                newRow["图层名称"] = checkFields[i].CheckTable.AliasName;
                newRow["图层代码"] = checkFields[i].CheckTableName;
                newRow["字段名称"] = checkFields[i].AliasName;
                newRow["字段代码"] = checkFields[i].Name;
                dtTable.Rows.Add(newRow);
            }
            string[] strMergeGridCols = new string[2] { "图层名称", "图层代码" };
            strHTML.Append(ShowHTMLTable(dtTable, strMergeGridCols));
            return strHTML.ToString();
        }
        #endregion
    }
}
