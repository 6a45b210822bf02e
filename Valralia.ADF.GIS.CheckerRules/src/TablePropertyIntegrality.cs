/*
 * Compares each model-defined table against the table actually found in the data, and records a
 * CheckError in results for each expected field that is missing, each extra field, each field
 * whose type does not fit the model, and, if enabled, a wrong field order. CheckParaValid runs
 * first and fails when no table can be checked. Execute first turns ExceptFields into a set of
 * upper-case "CLASS.FIELD" keys. It then builds two upper-case name lists per table, one for the
 * actual fields and one for the expected fields, both minus those keys, and diffs the lists.
 * CheckFieldIsRight and CheckFieldOrder then reuse those lists. GetHtmlContent separately renders
 * the tables that the exclusions refer to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Geodatabase;
using System.Collections;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using System.Data;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查表格字段的数量和字段名称、类型是否符合《调整版》的要求
    /// </summary>
    [Serializable]
    public class TablePropertyIntegrality : VectorStructRuleBase
    {
        /// <summary>
        /// When true, Execute calls CheckFieldOrder for each table after the missing, extra and
        /// type checks.
        /// </summary>
        protected bool isCheckFieldOrder = false;
        /// <summary>
        /// Fields the data may lack without error. Null means no exclusions, and Execute replaces
        /// null with an empty CheckFields.
        /// </summary>
        private CheckFields _exceptFields = null;
        /// <summary>
        /// Holds the upper-case "CLASS.FIELD" keys derived from _exceptFields. It is rebuilt at the
        /// start of every Execute, so it is not serialized.
        /// </summary>
        [NonSerialized]
        private List<string> _exceptFieldNames = null;

        public TablePropertyIntegrality()
        {
            name = "TablePropertyIntegrality";
            aliasName = "表格字段的数量和字段名称、类型是否符合《调整版》的要求";
            category = "表格数据检查";

            helpString = "检查表格字段的数量和字段名称、类型是否符合《调整版》的要求";
        }

        #region 属性

        [Description("请设置是否检查字段顺序")]
        [DisplayName("是否检查字段顺序")]
        [CategoryAttribute("参数")]
        public bool IsCheckFieldOrder
        {
            get { return isCheckFieldOrder; }
            set { isCheckFieldOrder = value; }
        }

        [Description("用来设置图层中允许没有的属性字段，勾选方式，可多选。")]  //描述
        [CategoryAttribute("参数")]
        [DisplayName("排除字段")]
        public CheckFields ExceptFields
        {
            get { return _exceptFields; }
            set { _exceptFields = value; }
        }

        #endregion

        /// <summary>
        /// Counts the tables that cannot be checked: null entries, the four table names this rule
        /// always skips, and tables whose source lookup returns null. It fails only when that count
        /// equals the list size. For example, with 3 tables, one skipped by name and two with no
        /// source, n is 3, so it logs a message and returns false. An empty list gives 0 == 0, so
        /// it also returns false.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;
            IList<CheckTable> list = GetModelCheckTableList();
            int n = 0;
            foreach (CheckTable ct in list)
            {
                if (ct == null)
                {
                    n++;
                    continue;
                }

                #region 格式矫正

                // The same four names are skipped in Execute and GetHtmlContent, so a change here
                // must be made in all three places.
                if (ct.Name.ToUpper() == "TDLYZYTKZBB" ||
                    ct.Name.ToUpper() == "JBNTBHPKZR" ||
                    ct.Name.ToUpper() == "JBNTBHTBZR" ||
                    ct.Name.ToUpper() == "JBNTBHTBZL")
                {
                    n++;
                    continue;
                }
                #endregion

                // A null source table counts as not checkable here, and Execute silently skips it.
                ITable tb = ct.GetSourceTableClass();
                if (tb == null)
                    n++;
            }

            if (n == list.Count)
            {
                AddLogMessage("待检数据中没有基本农田现状登记表或者表名称错误");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false if the base check fails or if any exception is thrown while tables are
        /// processed. Errors already added to results before an exception stay there.
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
                return false;
            ProgressEventArgs e = new ProgressEventArgs();
            IList<CheckTable> list = GetModelCheckTableList();
            // The progress total counts every entry in the list, but nCurrInfo only advances for
            // tables that are actually processed. Skipped or sourceless tables therefore leave the
            // final value below the total.
            int nTotalFeatures = list.Count;
            e.Count = nTotalFeatures;
            int nCurrInfo = 0;

            // Rebuilt on every run so that edits to ExceptFields between runs take effect.
            _exceptFieldNames = new List<string>();
            if (_exceptFields == null)
            {
                _exceptFields = new CheckFields();
            }

            #region 要素检查

            // Both parts of each key are upper-cased and duplicates are dropped. For example,
            // class "T1" with field "Bz" becomes "T1.BZ".
            for (int i = 0; i < _exceptFields.Fields.Count; i++)
            {
                CheckField cf = _exceptFields[i];
                string s1 = cf.CheckClassName.ToUpper() + "." + cf.Name.ToUpper();
                if (!_exceptFieldNames.Contains(s1))
                {
                    _exceptFieldNames.Add(s1);
                }
            }

            // A single failing table aborts the whole run instead of just being skipped.
            try
            {
                foreach (CheckTable ct in list)
                {
                    #region 格式矫正

                    // The null test comes first, so ct.Name is never read on a null entry.
                    if (ct == null ||
                        ct.Name.ToUpper() == "TDLYZYTKZBB" ||
                        ct.Name.ToUpper() == "JBNTBHPKZR" ||
                        ct.Name.ToUpper() == "JBNTBHTBZR" ||
                        ct.Name.ToUpper() == "JBNTBHTBZL")
                        continue;
                    #endregion

                    string curLayerName = ct.Name;
                    ITable tb = ct.GetSourceTableClass();
                    if (tb != null)
                    {
                        // Upper-case names of the actual table's fields, minus excluded ones. This
                        // list is later diffed against the expected list.
                        ArrayList desFields = new ArrayList();

                        IFields fs = tb.Fields;
                        IField fd = null;

                        //不检查字段
                        for (int i = 0; i < fs.FieldCount; i++)
                        {
                            fd = fs.get_Field(i);
                            // The key is built from the data's dataset name rather than the
                            // model's CheckTable name. An exclusion only applies when the two
                            // match ignoring case.
                            string s = ((IDataset)tb).Name + "." + fd.Name;

                            if (!_exceptFieldNames.Contains(s.ToUpper()))
                            {
                                desFields.Add(fd.Name.ToUpper());
                            }
                        }

                        // Upper-case names of the model's expected fields. Entries are excluded by
                        // CheckClassName plus field name.
                        ArrayList flds = new ArrayList();
                        CheckField cf = null;
                        //不检查字段
                        for (int j = 0; j < ct.CheckFields.Count; j++)
                        {
                            cf = ct.CheckFields[j];
                            string s1 = cf.CheckClassName + "." + cf.Name;
                            if (!_exceptFieldNames.Contains(s1.ToUpper()))
                            {
                                flds.Add(cf.Name.ToUpper());
                            }
                        }

                        string defaultFld = "";

                        List<string> missedFields = new List<string>();

                        // Each expected name absent from the actual list becomes one error.
                        // Because both lists are upper-case, the comparison ignores case. The
                        // names are also kept in missedFields so the order check can drop them.
                        for (int j = 0; j < flds.Count; j++)
                        {
                            defaultFld = flds[j] as string;
                            if (!desFields.Contains(defaultFld))
                            {
                                missedFields.Add(defaultFld);
                                CheckError ce = new CheckError();
                                ce.Rule = this;
                                ce.LayerName = curLayerName;
                                // Arguments: translated layer name, raw layer name, translated
                                // field name, and the upper-case field name.
                                ce.ErrorDescription = string.Format("{0}({1})表格{2}({3})字段缺失", TranslateLayerName(curLayerName), curLayerName, TranslateFieldName(defaultFld), defaultFld);
                                ce.FieldName = defaultFld;
                                // An OID of -1 on both fields marks a table-level error that is
                                // not tied to any row.
                                ce.ErrorOldOID = -1;
                                ce.ErrorFeatureOID = -1;
                                // Every structural error in this rule is raised at level Normal.
                                ProcessErrorLevel(enumFeatureLevel.Normal);
                                results.Add(ce);
                            }
                        }

                        List<string> addedFields = new List<string>();
                        // Each actual name absent from the expected list is reported as redundant
                        // and kept in addedFields for the order check.
                        for (int j = 0; j < desFields.Count; j++)
                        {
                            defaultFld = desFields[j] as string;
                            if (!flds.Contains(defaultFld))
                            {
                                addedFields.Add(defaultFld);
                                CheckError ce = new CheckError();
                                ce.Rule = this;
                                ce.LayerName = curLayerName;
                                // Unlike the missing-field message, this one shows only the raw
                                // upper-case field name, without a translation.
                                ce.ErrorDescription = string.Format("{0}({1})字段{2}冗余", TranslateLayerName(curLayerName), curLayerName, defaultFld);
                                ce.ErrorOldOID = -1;
                                ce.ErrorFeatureOID = -1;
                                ce.FieldName = defaultFld;
                                ProcessErrorLevel(enumFeatureLevel.Normal);
                                results.Add(ce);
                            }
                        }

                        // Types are checked only for expected, non-excluded fields that exist in
                        // the data. Missing fields were already reported above and are not checked
                        // again.
                        for (int j = 0; j < ct.CheckFields.Count; j++)
                        {
                            CheckField defcf = ct.CheckFields[j];
                            string s1 = defcf.CheckClassName + "." + defcf.Name;
                            if (!_exceptFieldNames.Contains(s1.ToUpper()))
                            {
                                defaultFld = defcf.Name;
                                if (desFields.Contains(defaultFld.ToUpper()))
                                {
                                    // FindField is given the model's own spelling rather than the
                                    // upper-case form. A -1 result skips the type check for that
                                    // field.
                                    int index = fs.FindField(defaultFld);
                                    if (index != -1)
                                    {
                                        CheckFieldIsRight(fs.get_Field(index), defcf, curLayerName);
                                    }
                                }
                            }
                        }

                        // desFields and flds are passed by reference to the same list objects.
                        // CheckFieldOrder removes entries from them, which is safe because this is
                        // their last use.
                        if (isCheckFieldOrder)
                        {
                            CheckFieldOrder(curLayerName, desFields, flds, missedFields, addedFields);
                        }

                        // Progress is raised once per processed table, after all of that table's
                        // checks have finished.
                        nCurrInfo++;
                        e.CurrentValue = nCurrInfo;
                        InvokeProgress(e);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Returns an empty string when no exclusions are set. Otherwise it returns an HTML table
        /// with one row per distinct CheckTable referenced by an excluded field, numbered from 1.
        /// An exception is logged, and whatever the builder holds, usually nothing, is returned.
        /// </summary>
        public override string GetHtmlContent()
        {
            if (_exceptFields == null)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            try
            {
                DataTable colLegend = new DataTable();
                DataRow dr = null;
                colLegend.Columns.Add("序号", System.Type.GetType("System.String"));
                colLegend.Columns.Add("要素名称", System.Type.GetType("System.String"));
                colLegend.Columns.Add("属性表名", System.Type.GetType("System.String"));
                int j = 1;
                List<CheckTable> ctList = new List<CheckTable>();
                for (int i = 0; i < _exceptFields.Fields.Count; i++)
                {
                    CheckField cf = _exceptFields.Fields[i] as CheckField;

                    #region 格式矫正

                    // An excluded field belonging to one of the four skipped tables adds no row.
                    if (cf.CheckTable.Name.ToUpper() == "TDLYZYTKZBB" ||
                        cf.CheckTable.Name.ToUpper() == "JBNTBHPKZR" ||
                        cf.CheckTable.Name.ToUpper() == "JBNTBHTBZR" ||
                        cf.CheckTable.Name.ToUpper() == "JBNTBHTBZL")
                        continue;
                    #endregion

                    // Several excluded fields in one table produce only a single row, because the
                    // table is added to ctList the first time it is seen.
                    if (!ctList.Contains(cf.CheckTable))
                    {
                        ctList.Add(cf.CheckTable);
                        dr = colLegend.NewRow();
                        dr["序号"] = j;
                        dr["要素名称"] = cf.CheckTable.Name;
                        dr["属性表名"] = cf.CheckTable.AliasName;
                        colLegend.Rows.Add(dr);
                        j++;
                    }
                    
                }
                // The DataTable is only an intermediate form. DataTableToHtmlTable produces the
                // returned markup.
                sb.Append(DataTableToHtmlTable(colLegend));
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sb.ToString();

        }

        /// <summary>
        /// 检查字段类型是否与规范一致
        /// </summary>
        /// <param name="srcField"></param>
        /// <param name="tarField"></param>
        /// <param name="layerName"></param>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {

            // Every type error for this field shares one description. It shows the model's alias
            // and name, not the actual field's.
            string fieldName = tarField.Name;
            string errorDescription = string.Format("{0}({1})字段{2}({3})类型与《标准》不一致", TranslateLayerName(layerName), layerName, tarField.AliasName, tarField.Name);
            // Maps each model type to the accepted ArcGIS types. DateTime accepts Date. Double and
            // Float each accept Double or Single. Long and Short each accept Integer or
            // SmallInteger. Geometry, OID, Blob and String each need an exact match. Any other
            // model type is not checked at all.
            if (tarField.FieldType == enumFieldType.FieldTDateTime)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeDate)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeDouble)
            {
                // A Single column passes a Double expectation, so numeric precision is not
                // enforced.
                if (srcField.Type != esriFieldType.esriFieldTypeDouble && srcField.Type != esriFieldType.esriFieldTypeSingle)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeGeometry)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeGeometry)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeLong)
            {
                // Either integer width passes, so a SmallInteger column satisfies a Long field.
                if (srcField.Type != esriFieldType.esriFieldTypeInteger && srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeOID)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeOID)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeShort)
            {
                // A short field is checked the same way as FieldTypeLong: either integer width
                // passes.
                if (srcField.Type != esriFieldType.esriFieldTypeInteger && srcField.Type != esriFieldType.esriFieldTypeSmallInteger)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeBlob)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeBlob)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeString)
            {
                if (srcField.Type != esriFieldType.esriFieldTypeString)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }
            else if (tarField.FieldType == enumFieldType.FieldTypeFloat)
            {
                // Mirrors the Double branch: either floating width passes.
                if (srcField.Type != esriFieldType.esriFieldTypeSingle && srcField.Type != esriFieldType.esriFieldTypeDouble)
                {
                    CheckError ce = new CheckError();
                    ce.Rule = this;
                    ce.LayerName = layerName;
                    ce.ErrorDescription = errorDescription;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.FieldName = fieldName;

                    ProcessErrorLevel(enumFeatureLevel.Normal);

                    results.Add(ce);
                }
            }

        }

        #region 不被调用方法

        /// <summary>
        /// Drops the names already reported as missing or extra, so that both lists hold the same
        /// names. It then compares them position by position. For example, with expected [A,B,C]
        /// and actual [A,C,B,D], D is removed; at index 1, B differs from C, so one order error is
        /// raised for the whole table.
        /// </summary>
        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            // Without this step, a single missing or extra field would shift every later position
            // and always trigger an order error.
            ClearUnMatchedFields(ref desFlds, ref defaultFlds, missedFields, AddedFields);

            bool isWrong = false;
            string defaultOrder = string.Empty;
            string curOrder = string.Empty;
            for (int i = 0; i < defaultFlds.Count; i++)
            {
                try
                {
                    // An index past the end of desFlds throws, and the catch below treats that as
                    // a mismatch as well.
                    if (defaultFlds[i].ToString().ToUpper() != desFlds[i].ToString().ToUpper())
                    {
                        isWrong = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    isWrong = true;
                    break;
                }
            }
            if (isWrong)
            {
                defaultOrder = GetFieldsOrder(defaultFlds);
                curOrder = GetFieldsOrder(desFlds);
                // The message lists the actual order first and the required order second. It has
                // no FieldName because it concerns the table as a whole.
                string descr = string.Format("图层{0}的字段顺序{1}与规定的顺序{2}不一致！", layerName, curOrder, defaultOrder);

                CheckError ce = new CheckError();
                ce.Rule = this;
                ce.LayerName = layerName;
                ce.ErrorOldOID = -1;
                ce.ErrorFeatureOID = -1;
                ce.ErrorDescription = descr;

                ProcessErrorLevel(enumFeatureLevel.Normal);

                results.Add(ce);
            }
        }

        /// <summary>
        /// Modifies the caller's lists in place. The ref parameters do not change this, because
        /// Remove acts on the same objects.
        /// </summary>
        private void ClearUnMatchedFields(ref ArrayList desFlds, ref ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            // ArrayList.Remove deletes only the first matching entry. Each name in missedFields is
            // therefore removed once.
            foreach (string s in missedFields)
            {
                defaultFlds.Remove(s);
            }

            foreach (string s in AddedFields)
            {
                desFlds.Remove(s);
            }
        }

        /// <summary>
        /// Joins the names with commas inside 【】. For example, [A,B,C] gives "【A,B,C】". It needs at
        /// least one element, because fields[Count - 1] is read unconditionally.
        /// </summary>
        private String GetFieldsOrder(ArrayList fields)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                sb.Append(fields[i].ToString() + ",");
            }
            sb.Append(fields[fields.Count - 1].ToString() + "】");
            return sb.ToString();
        }
        #endregion
    }
}
