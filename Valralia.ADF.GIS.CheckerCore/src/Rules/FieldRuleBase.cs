/*
 * Holds field-level rules: an abstract base that requires a named check field, and GivenValue,
 * which reports every feature whose field differs from a configured value or is NULL.
 * GivenValue.Execute validates through the base, then resets results and resolves the source
 * feature class. It computes the progress total with the same filter used for the search. It adds
 * one layer-level error for Blob or Geometry fields, then walks a cursor over the matching
 * features, adding one CheckError per feature and raising progress. getSqlString builds that
 * filter from a per-type inequality, an IS NULL test and an optional extra clause taken from the
 * current check item.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public abstract class SingleLayerFieldRuleBase : RuleBase
    {
        /// <summary>
        /// A null field, or one whose name is the empty string, makes CheckParaValid fail.
        /// </summary>
        protected CheckField checkField;
        public SingleLayerFieldRuleBase()
        {
            this.category = "属性检查规则";
        }
        [System.ComponentModel.CategoryAttribute("参数"), System.ComponentModel.DescriptionAttribute("需要进行检查的字段"), System.ComponentModel.DisplayName("检查字段")]
        public CheckField CheckField
        {
            get
            {
                return this.checkField;
            }
            set
            {
                this.checkField = value;
            }
        }
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (this.checkField == null || this.checkField.Name == "")
            {
                AddLogMessage("未设置检查字段！");
                return false;
            }
            return true;
        }
        public override bool Execute()
        {
            return base.Execute();
        }
    }

    [Serializable]
    public class GivenValue : SingleLayerFieldRuleBase
    {
        public GivenValue()
        {
            this.name = "GivenValue";
            this.aliasName = "定值检查";
        }


        /// <summary>
        /// The value is stored as text and spliced into SQL; for numeric field types it goes in
        /// unquoted, so it has to be a numeric literal for the query to parse.
        /// </summary>
        private string valueForCheck;
        [System.ComponentModel.CategoryAttribute("参数"), System.ComponentModel.DisplayNameAttribute("给定值"), System.ComponentModel.DescriptionAttribute("设置需检查的值")]
        public string ValueForCheck
        {
            get
            {
                return valueForCheck;
            }
            set
            {
                valueForCheck = value;
            }
        }


        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Both a null value and the empty string are rejected here.
            if (string.IsNullOrEmpty(this.valueForCheck))
            {
                AddLogMessage("所设置的值不能为空");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            // Results are created on first use and cleared, so running Execute again does not pile
            // up errors from earlier runs.
            if (results == null)
            {
                results = new List<CheckError>();
            }
            results.Clear();
            int allCount = 0;
            int iErrorProcessedCount = 0;
            IFeatureClass pCheckFeatureClass = this.CheckField.GetSourceFeatureClass();
            if (pCheckFeatureClass == null)
            {
                AddLogMessage("所指定的质检数据源中不存在" + this.CheckField.CheckClass.Name + "!");
                return false;
            }
            ProgressEventArgs pcProgressEventArgs = new ProgressEventArgs();
            // getAllCount adds one for a Blob or Geometry field and then counts with the same
            // filter, so the last CurrentValue equals Count as long as the data does not change
            // between the two queries.
            allCount = getAllCount(this.CheckField);
            pcProgressEventArgs.Count = (allCount);
            this.TotalCount = allCount;
            // Blob and Geometry fields each get a single error with OID -1, which is not tied to
            // any feature; the search still runs afterwards, and for these types the filter is
            // only the IS NULL test.
            if (CheckField.FieldType == enumFieldType.FieldTypeBlob)
            {
                iErrorProcessedCount++;
                CheckError ce = new CheckError();
                ce.Rule = this;
                ce.LayerName = this.CheckField.CheckClass.Name;
                ce.ErrorDescription = "Blob字段不允许做定值检查";
                ce.FieldName = this.CheckField.Name;
                ce.ErrorFeatureOID = -1;
                ce.ErrorOldOID = -1;
                results.Add(ce);
            }
            if (CheckField.FieldType == enumFieldType.FieldTypeGeometry)
            {
                iErrorProcessedCount++;
                CheckError ce = new CheckError();
                ce.Rule = this;
                ce.LayerName = this.CheckField.CheckClass.Name;
                ce.ErrorDescription = "Geometry字段不允许做定值检查";
                ce.FieldName = this.CheckField.Name;
                ce.ErrorFeatureOID = -1;
                ce.ErrorOldOID = -1;
                results.Add(ce);
            }
            
            IQueryFilter pQueryFromclass = this.getQueryFilter(CheckField);
            // The cursor is non-recycling because each feature is kept in Tag and
            // ExtendedAttribute, so every row must be its own object.
            IFeatureCursor pCheckFeaCus = pCheckFeatureClass.Search(pQueryFromclass, false);
            IFeature pCheckFeature = pCheckFeaCus.NextFeature();
            while (pCheckFeature != null)
            {
                iErrorProcessedCount++;

                CheckError err = new CheckError();
                err.Rule = this;
                err.LayerName = this.CheckField.CheckClass.Name;
                // The actual value is read by looking up the field index in the feature's own
                // field set.
                err.ErrorDescription = "["+ this.CheckField.ToString() + "]字段的值为："+pCheckFeature.get_Value(pCheckFeature.Fields.FindField(this.CheckField.Name)) + ",设定的值为："+ this.valueForCheck;
                err.FieldName = this.CheckField.Name;
                err.ErrorFeatureOID = pCheckFeature.OID;
                err.ErrorOldOID = pCheckFeature.OID;
                err.Tag = pCheckFeature;
                err.ExtendedAttribute =pCheckFeature ;
                results.Add(err);
                pcProgressEventArgs.CurrentValue = (iErrorProcessedCount);
                InvokeProgress(pcProgressEventArgs);
                pCheckFeature = pCheckFeaCus.NextFeature();
            }
            // The cursor is released at once rather than waiting for garbage collection of the COM
            // object.
            if (System.Runtime.InteropServices.Marshal.IsComObject(pCheckFeaCus)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pCheckFeaCus);
            return true;
        }


        /// <summary>
        ///  获取查询物件
        /// </summary>
        /// <param name="checkField">检查字段</param>
        private IQueryFilter getQueryFilter(CheckField checkField)
        {
            // The filter sets only a where clause, so features come back with their default
            // fields.
            IQueryFilter queryfilter = new QueryFilterClass();
            queryfilter.WhereClause = this.getSqlString(checkField.FieldType,checkField.Name);
            return queryfilter;
        }

        private string getSqlString(enumFieldType enumFieldType, string fieldName)
        {
            string whereClause = "";
            // The extra clause is read only when the current check item carries where clauses;
            // otherwise it stays empty.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkField.CheckClass.Name);
            }
            // Single quotes are doubled for the string and date literals, so a'b becomes a''b; a
            // null value is treated as empty.
            string quotedValue = (valueForCheck ?? "").Replace("'", "''");
            string subSql = "";
            switch (enumFieldType)
            {
                // Short, float, long, double and OID fields all use an unquoted inequality against
                // the raw value.
                case enumFieldType.FieldTypeShort:
                    subSql = fieldName + " <> " + valueForCheck;
                    break;
                case enumFieldType.FieldTypeFloat:
                    subSql = fieldName + " <> " + valueForCheck;
                    break;
                case enumFieldType.FieldTypeString:
                    subSql = fieldName + " <> '" + quotedValue + "'";
                    break;
                case enumFieldType.FieldTDateTime:
                    // The date value has to follow the year-month-day hour:minute:second pattern
                    // given in the format mask.
                    subSql = fieldName + "<> to_date('" + quotedValue + "','yyyy-mm-dd HH24:MI:SS')";
                    break;
                case enumFieldType.FieldTypeLong:
                    subSql = fieldName + " <> " + valueForCheck;
                    break;
                case enumFieldType.FieldTypeDouble:
                    subSql = fieldName + " <> " + valueForCheck;
                    break;
                case enumFieldType.FieldTypeOID:
                    subSql = fieldName + " <> " + valueForCheck;
                    break;
                // Unknown, Geometry and Blob leave the inequality empty, so only the IS NULL test
                // remains below.
                case enumFieldType.FieldTypeUnknown:
                    break;
                case enumFieldType.FieldTypeGeometry:
                    break;
                case enumFieldType.FieldTypeBlob:
                    break;
                default:
                    break;
            }
            // For example, with a Long field CODE, value 5 and extra clause TYPE=1, this gives
            // (CODE <> 5 or CODE IS NULL) and (TYPE=1).
            if (whereClause.Trim() != "")
            {
                // In SQL, AND binds tighter than OR, so the OR is grouped and the extra clause
                // applies to NULL rows as well.
                subSql = "(" + (subSql == "" ? "" : subSql + " or ") + fieldName + " IS NULL) and (" + whereClause + ")";

            }
            else
            {
                // Without an extra clause the same case gives CODE <> 5 or CODE IS NULL, and a
                // Blob field gives just CODE IS NULL.
                subSql = (subSql == "" ? "" : subSql + " or ") + fieldName + " IS NULL";
            }
            
            return subSql;
        }


        /// <summary>
        /// 获取所有要素个数，用质检实现之前进度设置
        /// </summary>
        /// <param name="checkField"></param>
        /// <returns></returns>
        private int getAllCount(CheckField checkField)
        {
            #region
            // The count mirrors Execute, with one for each layer-level error plus the number of
            // features that match the filter.
            int allCount = 0;
            if (checkField.FieldType == enumFieldType.FieldTypeBlob)
            {
                allCount++;
            }
            if (checkField.FieldType == enumFieldType.FieldTypeGeometry)
            {
                allCount++;
            }
            IFeatureClass pLayer = checkField.GetSourceFeatureClass();
            IQueryFilter pFilter = this.getQueryFilter(checkField);
            allCount = allCount + pLayer.FeatureCount(pFilter);
            return allCount;
            #endregion
        }
        
    }
}
