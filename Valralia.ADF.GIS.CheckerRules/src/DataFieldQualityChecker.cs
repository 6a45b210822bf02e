/*
 * Checks the attribute fields of configured tables against their expected definitions.
 * CheckParaValid first requires at least one usable table. Execute then builds an upper-cased
 * TABLE.FIELD exclusion set from ExceptFields. For each remaining table it diffs the actual field
 * names against the configured CheckFields and passes every matched field to CheckFieldIsRight,
 * which checks length or hands double and single fields to CheckPrecision. When IsCheckFieldOrder
 * is set it also compares field order through CheckFieldOrder, and all findings go into the
 * inherited results list as CheckError objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Text;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.Utility.Definition;
using Valralia.ADF.GIS.CheckerRules.UI.Report;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerRules
{

    /// <summary>
    /// 属性表结构
    /// </summary>
    [Serializable]
    public class DataFieldQualityChecker : VectorStructRuleBase 
    {
        /// <summary>
        /// Backs IsCheckFieldOrder and is read once per table in Execute to decide whether
        /// CheckFieldOrder runs; it is false until set.
        /// </summary>
        protected bool isCheckFieldOrder;
        /// <summary>
        /// Backs ExceptFields. Execute replaces a null value with an empty CheckFields, so after a
        /// run this is no longer null and GetHtmlContent builds a table instead of returning an
        /// empty string.
        /// </summary>
        private CheckFields _exceptFields;
        /// <summary>
        /// Upper-cased "TABLE.FIELD" keys built at the start of each Execute; every lookup
        /// upper-cases its own key first, so exclusion matching ignores case.
        /// </summary>
        private List<string> _exceptFieldNames;

        /// <summary>
        /// Only sets the display metadata; both parameters start unset, meaning no order check and
        /// no excepted fields.
        /// </summary>
        public DataFieldQualityChecker()
        {
            this.name = "DataFieldQualityChecker";
            this.category = "表格数据检查";
            this.aliasName = "表格属性字段的长度、小数位数是否符合《调整版》的要求";
            this.helpString = "表格属性字段的长度、小数位数是否符合《调整版》的要求";
        }

        #region 设置检查顺序
        /// <summary>
        /// 是否检查字段顺序
        /// </summary>
        [Category("参数")]
        [DisplayName("是否检查字段顺序")]
        [Description("请设置是否检查字段顺序")]
        public bool IsCheckFieldOrder
        {
            get { return isCheckFieldOrder; }
            set { isCheckFieldOrder = value; }
        }
        #endregion

        /// <summary>
        /// 排除字段
        /// </summary>
        [DisplayName("排除字段")]
        [Description("用来设置图层中允许没有的属性字段，勾选方式，可多选。")]
        [Category("参数")]
        public CheckFields ExceptFields
        {
            get { return _exceptFields; }
            set { _exceptFields = value; }
        }

        /// <summary>
        /// Fails when the base check fails, or when every model table is null, on the four-name
        /// skip list, or has no source table. An empty model list also fails because 0 equals
        /// Count; with one table lacking a source and one that opens, noneNum is 1 of 2 and
        /// validation passes.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            IList<CheckTable> modelList = GetModelCheckTableList();
            int noneNum = 0;
            foreach (CheckTable tab in modelList)
            {
                if (tab == null)
                {
                    noneNum++;
                    continue;
                }
                // The same four names are skipped again in Execute and in GetHtmlContent, so a
                // table on this list is never checked or reported.
                if (tab.Name.ToUpper() == "TDLYZYTKZBB" || tab.Name.ToUpper() == "JBNTBHPKZR" || tab.Name.ToUpper() == "JBNTBHTBZR" || tab.Name.ToUpper() == "JBNTBHTBZL")
                {
                    noneNum++;
                    continue;
                }
                ITable l = tab.GetSourceTableClass();
                if (l == null)
                {
                    noneNum++;
                }
            }
            if (noneNum == modelList.Count)
            {
                this.AddLogMessage("待检数据中没有基本农田现状登记表或者表名称错误");
                return false;
            }

            return true;
        }  

        #region DataFieldQualityChecker 成员

        /// <summary>
        /// Compares each table's actual fields with its configured CheckFields, leaving out
        /// excepted fields, and reports length mismatches on non-numeric fields and values with too
        /// many decimal places in double and single fields. Once the base
        /// check passes it always returns true; exceptions are only logged.
        /// </summary>
        public override bool Execute()
        {
            // A failing base check ends the run before any table is read, and no progress is
            // reported.
            if (!base.Execute())
            {
                return false;
            }

            // Count covers all model tables, but CurrentValue only advances for tables that reach
            // the end of the loop body, so skipped or failed tables leave the last reported value
            // below Count.
            ProgressEventArgs arg = new ProgressEventArgs();

            IList<CheckTable> layers = GetModelCheckTableList();
            int totalNum = layers.Count;
            arg.Count = totalNum;
            int currentNum = 0;

            // Rebuilt on every run, so it reflects only the ExceptFields in force now.
            _exceptFieldNames = new List<string>();

            if (_exceptFields == null)
            {
                _exceptFields = new CheckFields();
            }

            for (int i = 0; i < _exceptFields.Fields.Count; i++)
            {
                CheckField field = _exceptFields[i];
                // Key example: table t1 with field Mj becomes "T1.MJ"; a field listed twice is
                // stored once.
                string fn = field.CheckTableName.ToUpper() + "." + field.Name.ToUpper();
                if (!_exceptFieldNames.Contains(fn))
                {
                    _exceptFieldNames.Add(fn);
                }
            }

            // One try covers the whole table loop, so an exception, including one rethrown by
            // CheckFieldIsRight, is logged and ends the scan of all remaining tables.
            try
            {
                foreach (CheckTable layer in layers)
                {
                    if (layer == null || layer.Name.ToUpper() == "TDLYZYTKZBB" || layer.Name.ToUpper() == "JBNTBHPKZR" || layer.Name.ToUpper() == "JBNTBHTBZR" || layer.Name.ToUpper() == "JBNTBHTBZL")
                    {
                        continue;
                    }
                    string layerName = layer.Name;
                    ITable tab = layer.GetSourceTableClass();
                    if (tab == null)
                    {
                        continue;
                    }
                    // arrFieldsD gathers the actual names and arrFieldsP the configured ones, both
                    // upper-cased with excepted fields left out; arrFaultD will hold configured
                    // names missing from the table and arrFaultDd actual names that are not
                    // configured.
                    ArrayList arrFieldsD = new ArrayList();   
                    IFields fields = tab.Fields;
                    IField fld = null;

                    List<string> arrFaultD = new List<string>();
                    List<string> arrFaultDd = new List<string>();
                    for (int k = 0; k < fields.FieldCount; k++)
                    {
                        fld = fields.get_Field(k);
                        // On this side the exclusion key uses the source table's dataset name,
                        // while the configured side below uses CheckTableName; a field is excluded
                        // only where its key matches an entry ignoring case.
                        string fn = ((IDataset)tab).Name + "." + fld.Name;
                        if (!_exceptFieldNames.Contains(fn.ToUpper()))
                        {
                            arrFieldsD.Add(fld.Name.ToUpper());
                        }
                    }

                    ArrayList arrFieldsP = new ArrayList();
                    CheckField tmpfield = null;
                    for (int k = 0; k < layer.CheckFields.Count; k++)
                    {
                        tmpfield = layer.CheckFields[k];
                        string fn = tmpfield.CheckTableName + "." + tmpfield.Name;
                        if (!_exceptFieldNames.Contains(fn.ToUpper()))
                        {
                            arrFieldsP.Add(tmpfield.Name.ToUpper());
                        }
                    }

                    string fldName = "";

                    // Set difference in both directions: configured [BSM, MJ, DLBM] against actual
                    // [BSM, DLBM, XZQDM] gives arrFaultD [MJ] and arrFaultDd [XZQDM]. These lists
                    // are read only by CheckFieldOrder.
                    for (int j = 0; j < arrFieldsP.Count; j++)
                    {
                        fldName = arrFieldsP[j] as string;
                        if (!arrFieldsD.Contains(fldName))
                        {
                            arrFaultD.Add(fldName);
                        }
                    }

                    for (int j = 0; j < arrFieldsD.Count; j++)
                    {
                        fldName = arrFieldsD[j] as string;
                        if (!arrFieldsP.Contains(fldName))
                        {
                            arrFaultDd.Add(fldName);
                        }
                    }

                    // Only fields that are both configured and present in the table are compared;
                    // missing or extra fields raise no error in this loop.
                    for (int j = 0; j < layer.CheckFields.Count; j++)
                    {
                        CheckField gfteField = layer.CheckFields[j];
                        // 排除掉不检查的字段
                        string fn = gfteField.CheckTableName + "." + gfteField.Name;
                        if (_exceptFieldNames.Contains(fn.ToUpper()))
                        {
                            continue;
                        }
                        fldName = gfteField.Name.ToUpper();
                        if (arrFieldsD.Contains(fldName))
                        {
                            // The -1 check keeps a name that FindField cannot resolve from
                            // reaching get_Field.
                            int iFindField = fields.FindField(fldName);
                            if (iFindField != -1)
                            {
                                // layerName is the CheckTable name, not the dataset name, and it
                                // is what appears in every error from these checks.
                                CheckFieldIsRight(fields.get_Field(iFindField), gfteField, layerName);
                            }
                        }
                    }

                    // Runs after the per-field checks and works on the same two name lists, which
                    // it changes in place.
                    if (isCheckFieldOrder)
                    {
                        CheckFieldOrder(layerName, arrFieldsD, arrFieldsP, arrFaultD, arrFaultDd);
                    }

                    currentNum++;
                    arg.CurrentValue = currentNum;
                    InvokeProgress(arg);                    
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Lists, numbered from 1, the tables that own at least one excepted field, showing each
        /// table's Name and AliasName, and renders them through DataTableToHtmlTable. An exception
        /// is logged and yields an empty string, since the only Append is the final step.
        /// </summary>
        public override string GetHtmlContent()
        {
            if (_exceptFields == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            try
            {
                DataTable dt = new DataTable();
                DataRow dr = null;

                dt.Columns.Add("序号", System.Type.GetType("System.String"));
                dt.Columns.Add("要素名称", System.Type.GetType("System.String"));
                dt.Columns.Add("属性表名", System.Type.GetType("System.String"));

                int i = 1;

                List<CheckTable> lstChkTables = new List<CheckTable>();

                for (int j = 0; j < _exceptFields.Fields.Count; j++)
                {
				    CheckField field = _exceptFields.Fields[j] as CheckField;
                    if (field.CheckTable.Name.ToUpper() == "TDLYZYTKZBB" || 
                        field.CheckTable.Name.ToUpper() == "JBNTBHPKZR" ||
                        field.CheckTable.Name.ToUpper() == "JBNTBHTBZR" ||
                        field.CheckTable.Name.ToUpper() == "JBNTBHTBZL")
                    {
                        continue;
                    }
                    // Deduplicates with List.Contains on the CheckTable objects, so a table with
                    // several excepted fields gets one row and the number advances once.
                    if (!lstChkTables.Contains(field.CheckTable))
                    {
                        lstChkTables.Add(field.CheckTable);
                        dr = dt.NewRow();
                        dr["序号"] = i;
                        dr["要素名称"] = field.CheckTable.Name;
                        dr["属性表名"] = field.CheckTable.AliasName;
                        dt.Rows.Add(dr);
                        i++;
                    }       
                }

                sb.Append(DataTableToHtmlTable(dt));
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return sb.ToString();
        }

        #region CheckPrecision

        /// <summary>
        /// 检测字段长度
        /// </summary>
        /// <param name="srcField">属性面板中的字段</param>
        /// <param name="tarField">字段组件中的字段</param>
        private void CheckPrecision(IField srcField, CheckField tarField, string layerName)
        {
            try
            {   
                // Scans every row of the field's source table and reports each value whose digits
                // after the decimal point exceed FloatLength. For "12.345" that is 3, reported
                // when FloatLength is below 3. Null values become an empty string
                // through DBNull.ToString and are skipped.
                ITable ptab = tarField.GetSourceTable();
                // Search(null, false) walks every row of the table, and each row repeats a
                // FindField lookup by srcField.Name.
                ICursor cursor = ptab.Search(null, false);
                IRow ptmprow = null;
                while ((ptmprow = cursor.NextRow()) != null)
                {
                    string fieldValue = ptmprow.get_Value(ptmprow.Fields.FindField(srcField.Name)).ToString();
                    if (string.IsNullOrEmpty(fieldValue))
                    {
                        continue;
                    }
                    string[] parts = fieldValue.Split('.');
                    if (parts.Length > 1)
                    {
                        // Equal counts pass: with FloatLength 2, "3.14" passes and "3.141" is
                        // reported.
                        if (parts[1].Length > tarField.FloatLength)
                        {
                            CheckError ae = new CheckError();
                            ae.Rule = this;
                            ae.LayerName = layerName;
                            ae.ErrorDescription = string.Format("{0}({1})表格字段{2}的小数位数错误，应该为{3}，实际为{4}", TranslateLayerName(layerName), layerName, tarField.AliasName, tarField.Name, tarField.FloatLength, parts[1].Length);
                            ae.ErrorOldOID = -1;
                            ae.ErrorFeatureOID = -1;
                            ae.FieldName = tarField.Name;
                            // One error is added per offending row, so many such values in one
                            // field produce many errors for that field.
                            results.Add(ae);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged and swallowed, so they never reach CheckFieldIsRight or
                // Execute.
                LogHelper.Error.Append(ex);
            }
        }

        #endregion

        #region CheckFieldisRight

        /// <summary>
        /// Non-numeric fields are compared on Length. Double and single fields have their values'
        /// decimal places checked by CheckPrecision. Integer and small-integer fields are never
        /// reported here.
        /// </summary>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {
            try
            {
                string fieldName = tarField.Name;

                // Integer and small-integer fields fall through both branches untouched; strings,
                // dates and any other non-numeric type reach the length check.
                if (srcField.Type != esriFieldType.esriFieldTypeDouble && 
                    srcField.Type != esriFieldType.esriFieldTypeInteger &&
                    srcField.Type != esriFieldType.esriFieldTypeSingle &&
                    srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    //非数值型
                    if (tarField.Length != srcField.Length)
                    {
                        // Lengths must match exactly: a configured 60 against an actual 254 is
                        // reported with both numbers.
                        CheckError se = new CheckError();
                        se.Rule = this;
                        se.LayerName = layerName;
                        se.ErrorDescription = string.Format("{0}({1})字段{2}的长度错误，应该为{3}，实际为{4}", TranslateLayerName(layerName), layerName, tarField.Name, tarField.Length, srcField.Length);
                        se.ErrorOldOID = -1;
                        se.ErrorFeatureOID = -1;
                        se.FieldName = fieldName;
                        results.Add(se);
                    }
                }
                else if (srcField.Type == esriFieldType.esriFieldTypeDouble || srcField.Type == esriFieldType.esriFieldTypeSingle)
                {
                    CheckPrecision(srcField, tarField, layerName);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing sends failures to Execute's catch, which then stops the table loop;
                // only the message text is kept.
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #region CheckFieldsOrder
        /// <summary>
        /// 检查字段顺序
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            //去掉两个不匹配的列表中的元素
            ClearUnMatchedFields(ref desFlds, ref defaultFlds, missedFields, AddedFields);

            // After ClearUnMatchedFields both lists hold only names found on both sides, so a
            // position-by-position comparison isolates order. Configured [BSM, MJ, DLBM] against
            // actual [BSM, DLBM, MJ] differs at index 1. If desFlds is shorter, indexing it throws
            // and the catch counts that as an order error.
            bool isOrderErr = false;
            string defaultFlsOrder = string.Empty;//规定的顺序
            string desFlsOrder = string.Empty;//现在的顺序
            for (int i = 0; i < defaultFlds.Count; i++)
            {
                try
                {
                    // Both lists already arrive upper-cased from Execute, so this upper-casing
                    // changes nothing for them.
                    if (defaultFlds[i].ToString().ToUpper() != desFlds[i].ToString().ToUpper())
                    {
                        isOrderErr = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    isOrderErr = true; 
                    break;
                }
                
            }
            if (isOrderErr)
            {
                // The message gives the actual order first, then the configured order.
                defaultFlsOrder = GetFieldsOrder(defaultFlds);
                desFlsOrder = GetFieldsOrder(desFlds);
                string strError = string.Format("表格{0}的字段顺序{1}与规定的顺序{2}不一致！", layerName, desFlsOrder, defaultFlsOrder);
                CheckError errorRd = new CheckError();
                errorRd.Rule = this;
                errorRd.LayerName = layerName;
                errorRd.ErrorOldOID = -1;
                errorRd.ErrorFeatureOID = -1;
                errorRd.ErrorDescription = strError;
                // An order mismatch is always raised to VIP.
                ProcessErrorLevel(enumFeatureLevel.VIP);
                results.Add(errorRd);
            }
        }

        /// <summary>
        /// 清除列表中不匹配的项
        /// </summary>
        /// <param name="desFlds">实际的字段列表</param>
        /// <param name="defaultFlds">规定的字段列表</param>
        /// <param name="missedFields">有些字段是规定必须有的，但是没有，此时要排除外</param>
        /// <param name="AddedFields">有些字段是规定必须没有， 但是有了，此外也要排除</param>
        private void ClearUnMatchedFields(ref ArrayList desFlds, 
            ref ArrayList defaultFlds, 
            List<string> missedFields, 
            List<string> AddedFields)
        {
            // Remove drops only the first match per name and edits the lists in place, so the
            // caller's arrFieldsP and arrFieldsD are changed as well.
            foreach (string item in missedFields)
            {
                defaultFlds.Remove(item);
            }
            foreach (string item in AddedFields)
            {
                desFlds.Remove(item);
            }
        }

        /// <summary>
        /// Formats names as 【A,B,C】. Needs at least one element, because the final Append indexes
        /// Count - 1, which throws on an empty list.
        /// </summary>
        private string GetFieldsOrder(ArrayList fields)
        {
            StringBuilder sbder = new StringBuilder();
            sbder.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                sbder.Append(fields[i].ToString() + ",");
            }
            sbder.Append(fields[fields.Count - 1].ToString() + "】");
            return sbder.ToString();
        }
        #endregion
    }
}
