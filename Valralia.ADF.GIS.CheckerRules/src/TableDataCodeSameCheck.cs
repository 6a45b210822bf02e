/*
 * Reports rows whose field values are not in a configured dictionary of codes. For each configured
 * field, Execute builds a filter of the form "field" not in (...) from the dictionary entries,
 * quoting and escaping them unless the field is numeric. It ANDs that filter with the rule's range
 * clause for the table. Every row the search returns becomes a CheckError in results.
 * CheckParaValid must succeed first, because Execute dereferences both the field list and the
 * dictionary without testing them.
 */
using System;
using System.Linq;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查表格数据代码一致性
    /// </summary>
    [Serializable]
    public class TableDataCodeSameCheck : RuleBase
    {
        /// <summary>
        /// Both parameters are required. CheckParaValid rejects a null value for either one.
        /// </summary>
        private CheckFields _checkFields;
        private CheckDicDetails _checkDicDetails;

        public TableDataCodeSameCheck()
        {
            name = "TableDataCodeSameCheck";
            aliasName = "字段值是代码的字段取值是否符合《调整版》的要求";
            category = "表格数据检查";
            helpString = "检查表格数据代码一致性";
        }

        [System.ComponentModel.Description("检查字段")]
        [System.ComponentModel.DisplayName("检查字段")]
        [System.ComponentModel.Category("参数")]
        public CheckFields SourseCheckFields
        {
            get { return _checkFields; }
            set { _checkFields = value; }
        }

        [System.ComponentModel.DisplayName("字典")]
        [System.ComponentModel.Description("")]
        [System.ComponentModel.Category("参数")]
        public CheckDicDetails SourseCheckDicDetails
        {
            get { return _checkDicDetails; }
            set { _checkDicDetails = value; }
        }

        /// <summary>
        /// 检查输入参数是否合法
        /// </summary>
        /// <returns>有效返回true，无效返回false</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_checkFields == null)
            {
                base.AddLogMessage("未设置检查字段。");
                return false;
            }

            if (_checkDicDetails == null)
            {
                base.AddLogMessage("未设置字典值。");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns>检查成功返回true，检查失败返回false</returns>
        public override bool Execute()
        {
            try
            {
                base.Execute();
                foreach (CheckField field in _checkFields.Fields)
                {
                    // The value list is rebuilt for each field because quoting depends on that
                    // field's type. Dictionary codes X and Y give (X,Y) for a short, long, double
                    // or float field, and ('X','Y') for any other type.
                    StringBuilder str = new StringBuilder();
                    str.Append("(");
                    for (int i = 0; i < _checkDicDetails.DicDetails.Count; i++)
                    {
                        CheckDicDetail dicDetail = _checkDicDetails.DicDetails[i];
                        if (field.FieldType == enumFieldType.FieldTypeShort ||
                            field.FieldType == enumFieldType.FieldTypeLong ||
                            field.FieldType == enumFieldType.FieldTypeDouble ||
                            field.FieldType == enumFieldType.FieldTypeFloat)
                        {
                            str.Append(dicDetail.DicName);
                        }
                        else
                        {
                            // Single quotes inside a code are doubled so the literal stays intact:
                            // O'K becomes 'O''K'. A null name formats as ''.
                            str.Append(string.Format("'{0}'", dicDetail.DicName == null ? null : dicDetail.DicName.Replace("'", "''")));
                        }

                        // The comma is left off only after the last entry.
                        if (i != _checkDicDetails.DicDetails.Count - 1)
                        {
                            str.Append(",");
                        }
                    }
                    str.Append(")");
                    // The field name is double-quoted as an identifier, so field F gives "F" not
                    // in ('a','b'). Under SQL rules a null value does not satisfy not in, so rows
                    // with null in the field are not returned.
                    string sqlFilter = string.Format("\"{0}\" not in {1}",
                        field.Name, str.ToString());
                    // A missing table or missing field is logged and skips only that field. The
                    // remaining fields are still checked.
                    ITable checkTable = field.GetSourceTable();
                    if (checkTable == null)
                    {
                        base.AddLogMessage(string.Format("表{0}不存在。", field.CheckTableName));
                        continue;
                    }
                    if (checkTable.Fields.FindField(field.Name) < 0)
                    {
                        base.AddLogMessage(string.Format("字段{0}不存在。", field.Name));
                        continue;
                    }
                    // Both parts are wrapped in parentheses so that an or inside either one keeps
                    // its meaning once they are joined with and.
                    string whereClause = GetWhereClause(this, (checkTable as IDataset).Name);
                    if (!string.IsNullOrEmpty(whereClause))
                    {
                        sqlFilter = string.Format("({0}) and ({1})", sqlFilter, whereClause);
                    }
                    IQueryFilter pFilter = new QueryFilterClass();
                    pFilter.WhereClause = sqlFilter;
                    ICursor pCursor = null;
                    try
                    {
                        // A filter that the data source cannot parse fails here. The failure is
                        // logged and aborts the whole check with false, not just this field.
                        pCursor = checkTable.Search(pFilter, false);
                    }
                    catch
                    {
                        base.AddLogMessage(string.Format("查询条件{0}设置错误",pFilter.WhereClause));
                        return false;
                    }
                    IRow row = null;
                    // Every returned row already violates the dictionary, so each one becomes
                    // exactly one error. The error uses the table name as both layer and related
                    // layer.
                    while ((row = pCursor.NextRow()) != null)
                    {
                        string msg = string.Format("ID为{0}的要素字段{1}的值{2}不在字典范围内。",
                            row.OID, field.Name, row.get_Value(row.Fields.FindField(field.Name)));
                        CheckError error = new CheckError();
                        error.ErrorDescription = msg;

                        error.ErrorFeatureOID = row.OID;
                        error.ErrorOldOID = row.OID;
                        error.LayerName = ((IDataset)checkTable).Name;
                        error.RelatedLayerName = ((IDataset)checkTable).Name;
                        error.Rule = this;
                        this.results.Add(error);
                    }
                    // The cursor is released once all its rows are read, before the next field is
                    // searched.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pCursor);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex.ToString());
                return false;
            }

            return true;
        }
    }
}
