/*
 * Checks the fields of each standard layer against the definition of that layer. For non-numeric
 * fields it compares the defined length, for Double and Single fields it compares the decimal
 * places in the stored values, and it can also compare field order. Execute first builds an
 * upper-case "LAYER.FIELD" exclusion set from ExceptFields. For each layer it then builds two
 * upper-case name lists, one from the feature class and one from the standard, and works out which
 * names are missing and which are extra. Fields present in both lists go to CheckFieldIsRight. If
 * IsCheckFieldOrder is set, CheckFieldOrder trims the missing and extra names and compares the two
 * lists by position. All findings are added to the shared results list.
 */
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Valralia.ADF.GIS.CheckerCore.Utility.XML;


namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 空间数据要素属性质量检查
    /// </summary>
    [Serializable]
    public class VectorDataFieldQualityChecker : VectorStructRuleBase
    {
        #region 属性
        /// <summary>
        /// Defaults to false, so field order is only checked when the parameter is switched on.
        /// </summary>
        protected bool isCheckFieldOrder = false;
        /// <summary>
        /// May be null after deserialization or configuration; Execute replaces null with an empty
        /// CheckFields before reading it.
        /// </summary>
        private CheckFields _exceptFields = null;
        /// <summary>
        /// Not serialized; Execute rebuilds it from _exceptFields on every run, so it holds nothing
        /// until Execute runs.
        /// </summary>
        [NonSerialized()]
        private List<string> _exceptFieldNames = null;
        #endregion

        #region 外部接口

        /// <summary>
        /// 初始化
        /// </summary>
        public VectorDataFieldQualityChecker()
        {
            this.name = "VectorDataFieldQualityChecker";
            this.category = @"空间属性数据标准符合性检查";
            this.aliasName = @"图层属性字段的长度、小数位数是否符合《调整版》的要求 ";
            this.helpString = @"图层属性字段的长度、小数位数是否符合《调整版》的要求 ";
        }

        /// <summary>
        /// 是否检查字段顺序
        /// </summary>
        [DisplayName("是否检查字段顺序"), Category("参数"), Description("请设置是否检查字段顺序")]
        public bool IsCheckFieldOrder
        {
            get { return this.isCheckFieldOrder; }
            set { this.isCheckFieldOrder = value; }
        }

        /// <summary>
        /// Each entry is matched by both its CheckClassName and its Name, so excluding a field
        /// affects only that one layer.
        /// </summary>
        [Category("参数"), Description("用来设置图层中允许没有的属性字段，勾选方式，可多选。")]
        [DisplayName("排除字段")]
        public CheckFields ExceptFields
        {
            get { return _exceptFields; }
            set { _exceptFields = value; }
        }

        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Base validation runs first; after that, at least one valid layer is required, and a
            // log message explains the failure.
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (this.GetValidCheckClassCount() == 0)
            {
                this.AddLogMessage("没有导入任何图层，执行失败");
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
            // If base setup fails, the method stops before any layer is read.
            if (!base.Execute())
            {
                return false;
            }
            // Any exception is logged and Execute still returns true, keeping the errors collected
            // before the failure.
            try
            {
                //1.遍历,执行检查
                ProgressEventArgs prog = new ProgressEventArgs();
                IList<CheckClass> checkModelList = this.GetModelCheckClassList();
                // The progress total counts every layer, including those skipped below; the
                // counter only advances for layers that are actually compared.
                int count = checkModelList.Count;
                prog.Count = count;
                int i = 0;

                // Keys are upper-cased so later lookups ignore case; for example, class "dltb" and
                // field "Dlmc" give "DLTB.DLMC". Duplicate keys are added only once.
                _exceptFieldNames = new List<string>();
                if (_exceptFields == null)
                {
                    _exceptFields = new CheckFields();
                }
                for (int f = 0; f < _exceptFields.Fields.Count; f++)
                {
                    CheckField ckField = _exceptFields[f];
                    string strName = string.Format("{0}.{1}", ckField.CheckClassName.ToUpper(), ckField.Name.ToUpper());
                    if (!_exceptFieldNames.Contains(strName))
                    {
                        _exceptFieldNames.Add(strName);
                    }
                }

                foreach (CheckClass checkClass in checkModelList)
                {
                    if (checkClass != null)
                    {
                        // These four layers are skipped, with names compared without regard to
                        // case, and they never advance the progress counter.
                        if (checkClass.Name.ToUpper() == "DLTBGJ")
                        {
                            continue;
                        }
                        if (checkClass.Name.ToUpper() == "GHJBNTTZ")
                        {
                            continue;
                        }
                        if (checkClass.Name.ToUpper() == "XZQGJ")
                        {
                            continue;
                        }
                        if (checkClass.Name.ToUpper() == "JBNTXZDJB")
                        {
                            continue;
                        }
                        string layerName = checkClass.Name;
                        IFeatureClass featureClass = checkClass.GetSourceFeatureClass();
                        // A layer whose source feature class cannot be opened is skipped silently,
                        // with no error recorded.
                        if (null != featureClass)
                        {
                            //构建检查成果的字段列表
                            ArrayList resChkFlds = new ArrayList();
                            IFields resFields = featureClass.Fields;
                            IField oneField = null;
                            //记录字段名字
                            List<string> missedFldName = new List<string>();
                            List<string> addedFldName = new List<string>();
                            for (int j = 0; j < resFields.FieldCount; j++)
                            {
                                oneField = resFields.get_Field(j);
                                // The feature class's length and area fields are left out, so they
                                // are never reported as extra fields.
                                if (oneField == featureClass.LengthField || oneField == featureClass.AreaField)
                                {
                                    continue;
                                }
                                // The key uses the dataset's real name and is upper-cased for the
                                // lookup, so it matches the keys built above.
                                string strName = string.Format("{0}.{1}", ((IDataset)featureClass).Name, oneField.Name);

                                if (!_exceptFieldNames.Contains(strName.ToUpper()))
                                {
                                    resChkFlds.Add(oneField.Name.ToUpper());
                                }
                            }
                            //构建检查的字段列表
                            ArrayList defaultFlds = new ArrayList();

                            //把规范图层的字段清单和实际检查的图层进行比较，
                            CheckField defaultField = null;
                            // The standard list keeps the order of CheckFields, which
                            // CheckFieldOrder treats as the required order.
                            for (int j = 0; j < checkClass.CheckFields.Count; j++)
                            {
                                defaultField = checkClass.CheckFields[j];
                                string strName = string.Format("{0}.{1}", defaultField.CheckClassName, defaultField.Name);
                                if (!_exceptFieldNames.Contains(strName.ToUpper()))
                                {
                                    defaultFlds.Add(defaultField.Name.ToUpper());
                                }
                            }

                            //首先得到检查的图层中没有而规范中有的字段和检查的图层中有而规范中没有的字段
                            string getFld = "";
                            // Example: standard [A,B,C] and actual [A,C,D] give missed [B] here
                            // and added [D] in the next loop.
                            for (int j = 0; j < defaultFlds.Count; j++)
                            {
                                getFld = defaultFlds[j] as string;
                                if (!resChkFlds.Contains(getFld))
                                {
                                    missedFldName.Add(getFld);
                                }
                            }

                            for (int j = 0; j < resChkFlds.Count; j++)
                            {
                                getFld = resChkFlds[j] as string;
                                if (!defaultFlds.Contains(getFld))
                                {
                                    addedFldName.Add(getFld);
                                }
                            }


                            //如果图层都有，则比较字段的属性是否符合规范
                            for (int j = 0; j < checkClass.CheckFields.Count; j++)
                            {
                                defaultField = checkClass.CheckFields[j];
                                string strName = string.Format("{0}.{1}", defaultField.CheckClassName, defaultField.Name);
                                if (!_exceptFieldNames.Contains(strName.ToUpper()))
                                {
                                    getFld = defaultField.Name.ToUpper();
                                    if (resChkFlds.Contains(getFld))
                                    {
                                        // FindField can still fail even though the name passed the
                                        // list test, so the -1 result is guarded.
                                        int fldIndex = resFields.FindField(getFld);
                                        if (fldIndex != -1)
                                        {
                                            this.CheckFieldIsRight(resFields.get_Field(fldIndex), defaultField, layerName);
                                        }
                                    }
                                }
                            }

                            if (this.isCheckFieldOrder)
                            {
                                // The two lists are trimmed in place by this call, so they are not
                                // reused for anything afterwards.
                                this.CheckFieldOrder(layerName, resChkFlds, defaultFlds, missedFldName, addedFldName);
                            }

                            i++;
                            prog.CurrentValue = i;
                            this.InvokeProgress(prog);
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return true;
        }

        /// <summary>
        /// The report comes from the base class's layer table.
        /// </summary>
        public override string GetHtmlContent()
        {
            return GetAllLayerHtmlTable();
        }
        #endregion
        #region CheckField
        /// <summary>
        /// 按照DLGDataSource
        /// </summary>
        /// <param name="srcField"></param>
        /// <param name="tarField"></param>
        /// <param name="layerName"></param>
        private void CheckPrecision(IField srcField, CheckField tarField, string layerName)
        {
            // Scans every row of the standard field's source feature class with no filter. A null
            // value turns into an empty string through DBNull and is skipped. Digits after the
            // first '.' are counted in the value's text form; for example, with FloatLength 2, the
            // value 12.345 gives "345", so 3 > 2 is reported. Each offending row adds its own
            // error with OID -1, so rows are not identified. An exception ends the scan and is
            // logged.
            try
            {
                IFeatureClass featureClass = tarField.GetSourceFeatureClass();
                ITable table = featureClass as ITable;
                ICursor cursor = table.Search(null, false);
                IRow row = null;
                while ((row = cursor.NextRow()) != null)
                {
                    string fieldValue = row.get_Value(row.Fields.FindField(srcField.Name)).ToString();
                    if (!string.IsNullOrEmpty(fieldValue))
                    {
                        string[] splitValues = fieldValue.Split(new char[] { '.' });
                        if (splitValues.Length > 1 && splitValues[1].Length > tarField.FloatLength)
                        {
                            //assg error
                            CheckError error = new CheckError();
                            error.Rule = this;
                            error.LayerName = layerName;
                            error.ErrorDescription = string.Format("{0}({1})图层字段{2}({3})的小数位数错误，应该为{4}，实际为{5}", TranslateLayerName(layerName), layerName, tarField.AliasName, tarField.Name, tarField.FloatLength, splitValues[1].Length);
                            error.ErrorOldOID = -1;
                            error.ErrorFeatureOID = -1;
                            error.FieldName = tarField.Name;
                            this.results.Add(error);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }


        /// <summary>
        /// Non-numeric fields are compared by length, with at most one error per field. Double and
        /// Single fields have their values' decimal places checked by CheckPrecision. Integer and
        /// SmallInteger fields are never reported here.
        /// </summary>
        private void CheckFieldIsRight(IField srcField, CheckField tarField, string layerName)
        {
            string fieldName = tarField.Name;
            if (srcField.Type != esriFieldType.esriFieldTypeDouble &&
                srcField.Type != esriFieldType.esriFieldTypeSingle &&
                srcField.Type != esriFieldType.esriFieldTypeInteger)
            {
                if (srcField.Type == esriFieldType.esriFieldTypeSmallInteger)
                {
                    return;
                }
                // One error per field at most; for example, a defined length of 50 against a real
                // length of 254 reports "should be 50, actual 254".
                if (tarField.Length != srcField.Length)//字段长度不同
                {
                    CheckError error = new CheckError();
                    error.Rule = this;
                    error.LayerName = layerName;
                    error.ErrorDescription = string.Format("{0}({1})图层字段{2}({3})的长度错误，应该为{4}，实际为{5}", TranslateLayerName(layerName), layerName, tarField.AliasName, tarField.Name, tarField.Length, srcField.Length);
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    error.FieldName = fieldName;
                    this.results.Add(error);
                }
            }
            else if (srcField.Type != esriFieldType.esriFieldTypeInteger)
            {
                this.CheckPrecision(srcField, tarField, layerName);
            }
        }

        #endregion
        #region 字段顺序检查

        private void CheckFieldOrder(string layerName, ArrayList desFlds, ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            //清除不匹配的字段。例如检查的图层比实际定义的规范缺少两个字段，也会显示字段顺序不一致，而事实上字段顺序是一致的。
            ClearUnMatchedFields(ref desFlds, ref defaultFlds, missedFields, AddedFields);
            bool fieldsOrderDifferent = false;
            string real_order = string.Empty;
            string right_order = string.Empty;
            // The loop walks the standard list. If the actual list is shorter, indexing it throws,
            // and the catch counts that as a difference.
            for (int i = 0; i < defaultFlds.Count; i++)
            {
                try
                {
                    if (defaultFlds[i].ToString().ToUpper() != (desFlds[i].ToString().ToUpper()))
                    {
                        fieldsOrderDifferent = true;
                        break;
                    }
                }
                catch (System.Exception ex)
                {
                    fieldsOrderDifferent = true;
                    break;
                }
            }
            // Example: standard [A,B,C] against actual [A,C,B] differ at index 1, so one error is
            // added for the layer, listing both orders.
            if (fieldsOrderDifferent)//顺序不一致
            {
                right_order = GetFieldsOrder(defaultFlds);
                real_order = GetFieldsOrder(desFlds);
                string strError = string.Format("图层{0}({1})的字段顺序{2}与规定的顺序{3}不一致！", TranslateLayerName(layerName), layerName, real_order, right_order);
                CheckError error = new CheckError();
                error.Rule = this;
                error.LayerName = layerName;
                error.ErrorOldOID = -1;
                error.ErrorFeatureOID = -1;
                error.ErrorDescription = strError;
                this.ProcessErrorLevel(enumFeatureLevel.Normal);
                this.results.Add(error);
            }
        }

        /// <summary>
        /// 清除检查的图层比实际定义的规范缺少字段，有时候检查的图层会比实际定义的规范缺少几个字段，
        /// </summary>
        /// <param name="desFlds"></param>
        /// <param name="defaultFlds"></param>
        /// <param name="missedFields"></param>
        /// <param name="AddedFields"></param>
        private void ClearUnMatchedFields(ref ArrayList desFlds, ref ArrayList defaultFlds, List<string> missedFields, List<string> AddedFields)
        {
            // ArrayList.Remove drops only the first match of each name. The lists are changed in
            // place, so the caller's lists change too.
            foreach (var fldName in missedFields)
            {
                defaultFlds.Remove(fldName);
            }
            foreach (var fldName in AddedFields)
            {
                desFlds.Remove(fldName);
            }
        }

        /// <summary>
        /// Builds "【A,B】" from [A,B]. The list must not be empty, because its last item is read by
        /// index.
        /// </summary>
        private string GetFieldsOrder(ArrayList fields)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("【");
            for (int i = 0; i < fields.Count - 1; i++)
            {
                builder.Append(fields[i].ToString() + ",");
            }
            builder.Append(fields[fields.Count - 1].ToString() + "】");
            return builder.ToString();
        }

        #endregion


    }


}
