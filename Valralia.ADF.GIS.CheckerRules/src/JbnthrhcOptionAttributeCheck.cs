/*
 * Flags features in a land-zoning layer whose reason, project, approver, document number or date
 * fields are empty, and records one error per empty field. CheckParaValid checks that a layer, a
 * reference field and at least one check field are set. Execute then opens the layer and makes
 * sure the reference field exists before calling CheckSpaceSameEx. CheckSpaceSameEx runs two
 * attribute queries and passes each matching feature to AddErrorEx, which appends to the shared
 * results list. Progress is reported through InvokeProgress as features are visited.
 */
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Valralia.ADF.GIS.CheckerRules
{
    //--------------------------------------------------
    // 功能:基本农田划入划出数据的HCYY\SJXMMC\PZJG\PZWH\PZRQ不能为空
    //--------------------------------------------------
    [Serializable]
    public class JbnthrhcOptionAttributeCheck : RuleBase
    {
        /// <summary>
        /// Sets the rule's identity, its display name, its category and its help text, which the
        /// rule framework reads from the base-class fields.
        /// </summary>
        public JbnthrhcOptionAttributeCheck()
            : base()
        {
            name = "JbnthrhcOptionAttributeCheck";
            aliasName = "基本农田划入划出条件必填字段非空检查";
            Category = "空间属性数据标准符合性检查";
            helpString = "JBNTHRHC图层，根据字段HRHCLXDM的值，去检查字段（HCYY、SJXMMC、PZJG、PZWH、PZRQ）值是否不为空,当HRHCLXDM为“2”时，以上字段值必须不为空";
        }

        /// <summary>
        /// Fixed field names used to build the where clauses and to read values from each feature,
        /// whatever RefField is set to.
        /// </summary>
        private const string CONST_BSM = "BSM";
        private const string CONST_HRHCLXDM = "HRHCLXDM";
        private const string CONST_TZLXDM = "TZLXDM";
        private const string CONST_XZQMC = "XZQMC";
        private const string CONST_HCYY = "HCYY";
        private const string CONST_SJXMMC = "SJXMMC";
        private const string CONST_PZJG = "PZJG";
        private const string CONST_PZWH = "PZWH";
        private const string CONST_PZRQ = "PZRQ";

        /// <summary>
        /// Backing state set through the property grid; CheckParaValid must succeed before Execute
        /// can use these without null checks.
        /// </summary>
        private CheckClass _chkClass;
        private CheckFields _chkFields;
        private CheckField _refField;

        /// <summary>
        /// Both RefClass and the private _chkClass refer to the same layer, so errors get equal
        /// LayerName and RelatedLayerName.
        /// </summary>
        [Description("待检图层（基本农田划入划出层）")]
        [DisplayName("待检图层（基本农田划入划出层）")]
        [Category("参数")]
        public CheckClass RefClass
        {
            get { return _chkClass; }
            set { _chkClass = value; }
        }

        [Category("参数")]
        [Description("检查字段（划入划出图斑编号字段）")]
        [DisplayName("检查字段（划入划出图斑编号字段）")]
        public CheckFields chkFields
        {
            get { return _chkFields; }
            set { _chkFields = value; }
        }

        [Category("参数")]
        [DisplayName("参考字段（划入划出类型代码字段）")]
        [Description("参考字段（划入划出类型代码字段）")]
        public CheckField RefField
        {
            get { return _refField; }
            set { _refField = value; }
        }

        /// <summary>
        /// Runs the base checks first, then rejects a missing layer, reference field or check-field
        /// list, logging why the item is skipped.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;

            if (_chkClass == null)
            {
                AddLogMessage("划入划出层设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (_refField == null)
            {
                AddLogMessage("划入划出类型代码字段设置错误或没有设置，将跳过此检查项");
                return false;
            }

            // An empty field collection counts as unset, just like null.
            if ((_chkFields == null) || (_chkFields.Fields.Count == 0))
            {
                AddLogMessage("检查字段设置错误或没有设置，将跳过此检查项");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the layer or the reference field is missing, or when any exception
        /// escapes; otherwise true, whatever CheckSpaceSameEx returns.
        /// </summary>
        public override Boolean Execute()
        {
            try
            {
                // The base run comes first, before any errors are added to results.
                base.Execute();
                
                //1.遍历HRHC层要素，若HRHCLXDM = 2,则开始检查 HCYY\SJXMMC\PZJG\PZWH\PZRQ是否为空，根据资料所述，若该记录HRHCLXDM = 2，则其余几个字段不应为空
                IFeatureClass hrhcFeatureClass = _chkClass.GetSourceFeatureClass();
                if (hrhcFeatureClass == null)
                {
                    AddLogMessage("划入划出图层不存在，将跳过此检查项");
                    return false;
                }
                // FindField returns -1 when the name is absent, which is why any negative index
                // ends the check here.
                int _hrhcCheck_HRHCLXDM_index = hrhcFeatureClass.Fields.FindField(_refField.Name);
                if (_hrhcCheck_HRHCLXDM_index < 0)
                {
                    AddLogMessage("划入划出类型代码字段(HRHCLXDM)不存在，将跳过此检查项");
                    return false;
                }

                //3.5.	基本农田划入划出数据的HCYY\SJXMMC\PZJG\PZWH\PZRQ不能为空
                CheckSpaceSameEx(hrhcFeatureClass);
                // Reached even if CheckSpaceSameEx caught an exception, logged it and returned
                // false.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 同时检查。新添加
        /// </summary>
        private bool CheckSpaceSameEx(IFeatureClass hrhcFeatureClass)
        {
            // Runs two independent queries on the same layer and reports each hit, returning false
            // after logging any exception.
            try
            {
                IQueryFilter queryFilterHCYY = new QueryFilterClass();
                // Picks features whose HRHCLXDM is the text '2' and whose HCYY is an empty string
                // or null; field names are double-quoted as delimited identifiers.
                queryFilterHCYY.WhereClause = string.Format("\"{0}\"='2' and (\"{1}\"='' or \"{1}\" is null)", CONST_HRHCLXDM, CONST_HCYY);
                IFeatureCursor pCursorHCYY = hrhcFeatureClass.Search(queryFilterHCYY, false);

                IQueryFilter queryFilter = new QueryFilterClass();
                // Picks features whose HCYY is the text '02' and where at least one of SJXMMC,
                // PZJG, PZWH or PZRQ is empty or null, without any condition on HRHCLXDM.
                queryFilter.WhereClause = string.Format("\"{0}\"='02' and (\"{1}\"='' or \"{1}\" is null or \"{2}\"='' or \"{2}\" is null or \"{3}\"='' or \"{3}\" is null or \"{4}\"='' or \"{4}\" is null)", CONST_HCYY, CONST_SJXMMC, CONST_PZJG, CONST_PZWH, CONST_PZRQ);
                IFeatureCursor pCursor = hrhcFeatureClass.Search(queryFilter, false);

                //进度条设置
                int count = hrhcFeatureClass.FeatureCount(queryFilterHCYY) + hrhcFeatureClass.FeatureCount(queryFilter);
                // The total is the sum of both query counts, so a feature matching both filters is
                // counted and visited twice; for example 3 and 5 hits give Count 8, and value
                // climbs to 8.
                int value = 0;
                ProgressEventArgs args = new ProgressEventArgs();
                args.Count = count;
                args.CurrentValue = value;
                InvokeProgress(args);

                IFeature pFeature = null;
                IFeature pFeature2 = null;

                // Each hit from the first query yields exactly one HCYY error, with the feature's
                // BSM in the message.
                while ((pFeature = pCursorHCYY.NextFeature()) != null)
                {
                    // BSM is converted with ToString and may be an empty string, in which case
                    // AddErrorEx leaves ErrorFeatureBSM unset.
                    string value_bsm = pFeature.get_Value(pFeature.Fields.FindField(CONST_BSM)).ToString();
                    string errorMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的划出原因(HCYY)值为空，取值不符合《调整版》要求", value_bsm);

                    AddErrorEx(pFeature, errorMessage, value_bsm, CONST_HCYY);

                    value++;
                    args.CurrentValue = value;
                    InvokeProgress(args);
                }

                // A feature enters this loop because at least one of the four fields matched the
                // filter; each field is then tested on its own, so one feature can yield up to
                // four errors.
                while ((pFeature2 = pCursor.NextFeature()) != null)
                {
                    string errorMessage = "";
                    string value_bsm = pFeature2.get_Value(pFeature2.Fields.FindField(CONST_BSM)).ToString();

                    // Trim makes a value made only of whitespace count as empty here, even though
                    // the filter itself matches only '' or null.
                    string value_sjxmmc = pFeature2.get_Value(pFeature2.Fields.FindField(CONST_SJXMMC)).ToString().Trim();
                    if (string.IsNullOrEmpty(value_sjxmmc))
                    {
                        errorMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的涉及项目名称(SJXMMC)值为空，取值不符合《调整版》要求", value_bsm);
                        AddErrorEx(pFeature2, errorMessage, value_bsm, CONST_SJXMMC);
                    }

                    string value_pzjg = pFeature2.get_Value(pFeature2.Fields.FindField(CONST_PZJG)).ToString().Trim();
                    if (string.IsNullOrEmpty(value_pzjg))
                    {
                        errorMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的批准机关(PZJG)值为空，取值不符合《调整版》要求", value_bsm);
                        AddErrorEx(pFeature2, errorMessage, value_bsm, CONST_PZJG);
                    }
                    string value_pzwh = pFeature2.get_Value(pFeature2.Fields.FindField(CONST_PZWH)).ToString().Trim();
                    if (string.IsNullOrEmpty(value_pzwh))
                    {
                        errorMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的批准文号(PZWH)值为空，取值不符合《调整版》要求", value_bsm);
                        AddErrorEx(pFeature2, errorMessage, value_bsm, CONST_PZWH);
                    }
                    string value_pzrq = pFeature2.get_Value(pFeature2.Fields.FindField(CONST_PZRQ)).ToString().Trim();
                    if (string.IsNullOrEmpty(value_pzrq))
                    {
                        errorMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的批准日期(PZRQ)值为空，取值不符合《调整版》要求", value_bsm);
                        AddErrorEx(pFeature2, errorMessage, value_bsm, CONST_PZRQ);
                    }


                    value++;
                    args.CurrentValue = value;
                    InvokeProgress(args);
                }

                // Both cursors are released only on the normal path; an exception skips these
                // calls.
                CommonUtil.ReleaseComObject(pCursorHCYY);
                CommonUtil.ReleaseComObject(pCursor);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Single-field form: reports features whose reference field is '2' and whose value at the
        /// given index is blank, naming the given field in the message.
        /// </summary>
        private void CheckSpaceSame(IFeatureClass hrhcFeatureClass, int _hrhcCheck_HRHCLXDM_index, int _hrhcCheck_HRHCTBBH_index, CheckField field)
        {
            try
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                // The reference field name is joined directly into the clause, unquoted, and
                // compared with the text '2'.
                queryFilter.WhereClause = string.Format(_refField.Name + " = '2'", new object[0]);
                IFeatureCursor pCursor = hrhcFeatureClass.Search(queryFilter, false);
                IFeature pFeature = pCursor.NextFeature();
                // The cursor only moves forward inside the block that runs when the BSM value is
                // not null.
                while (pFeature != null)
                {
                    int bsm = pFeature.Fields.FindField(CONST_BSM);
                    

                    if (pFeature.get_Value(bsm) != null)
                    {
                        string value_bsm = pFeature.get_Value(bsm).ToString();
                        string errorMessage = string.Empty;

                        // Convert.ToString turns DBNull and null into an empty string, so Trim is
                        // always called on a string.
                        string hrhcTbbhValue = System.Convert.ToString(pFeature.get_Value(_hrhcCheck_HRHCTBBH_index));
                        if (string.IsNullOrEmpty(hrhcTbbhValue.Trim()))
                        {
                            errorMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的" + field.AliasName + "（" + field.Name + "）值为空，取值不符合《调整版》要求", value_bsm);
                            AddError(pFeature, errorMessage, field);
                        }

                        pFeature = pCursor.NextFeature();
                    }
                }

                // By the time the loop ends pFeature is null, so only the cursor holds a live
                // object here.
                CommonUtil.ReleaseComObject(pCursor);
                CommonUtil.ReleaseComObject(pFeature);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }

        /// <summary>
        /// Builds a CheckError from the feature, taking BSM from the feature itself and the field
        /// name from checkField, then adds it to results.
        /// </summary>
        private void AddError(IFeature hrhcFeature, string errorMessage, CheckField checkField)
        {

            int _RefField_index = hrhcFeature.Fields.FindField(_refField.Name);
            string _RefField_Value = hrhcFeature.get_Value(_RefField_index).ToString();

            int BSM_index = hrhcFeature.Fields.FindField(CONST_BSM);
            string BSM_Value = hrhcFeature.get_Value(BSM_index).ToString();

            CheckError e = new CheckError();
            // An empty BSM leaves ErrorFeatureBSM at its default value.
            if (!string.IsNullOrEmpty(BSM_Value))
            {
                e.ErrorFeatureBSM = BSM_Value;
            }
            e.ErrorDescription = errorMessage;                   //错误描述
            e.ErrorFeatureOID = hrhcFeature.OID;
            e.ErrorOldOID = hrhcFeature.OID;
            e.LayerName = _chkClass.Name;                //层名称
            e.RelatedLayerName = RefClass.Name;   //相关层名称
            e.FieldName = checkField.Name;                        //错误字段名    
            e.Rule = this;                       //构建此错误的检查规则对象
            // Location, extent key and error level come from base-class helpers and are all taken
            // from the same feature.
            e.ErrorLocateInfo = base.GetLoacation(hrhcFeature);      //错误位置
            base.SetErrorExtentKeyValue(ref e, hrhcFeature);//设置错误范围显示关键值
            base.ProcessErrorLevel(_chkClass, hrhcFeature, ref e);//处理错误等级问题
            results.Add(e);
        }

        /// <summary>
        /// Same as AddError, except that BSM and the field name are passed in by the caller instead
        /// of being looked up on the feature.
        /// </summary>
        private void AddErrorEx(IFeature hrhcFeature, string errorMessage, string value_bsm, string fieldName)
        {
            CheckError e = new CheckError();
            if (!string.IsNullOrEmpty(value_bsm))
            {
                e.ErrorFeatureBSM = value_bsm;
            }
            e.ErrorDescription = errorMessage;                   //错误描述
            e.ErrorFeatureOID = hrhcFeature.OID;
            e.ErrorOldOID = hrhcFeature.OID;
            e.LayerName = _chkClass.Name;                //层名称
            e.RelatedLayerName = RefClass.Name;   //相关层名称
            // This is the name of the field found empty, so the same feature can appear several
            // times with different FieldName values.
            e.FieldName = fieldName;                        //错误字段名    
            e.Rule = this;                       //构建此错误的检查规则对象
            e.ErrorLocateInfo = base.GetLoacation(hrhcFeature);      //错误位置
            base.SetErrorExtentKeyValue(ref e, hrhcFeature);//设置错误范围显示关键值
            base.ProcessErrorLevel(_chkClass, hrhcFeature, ref e);//处理错误等级问题
            // results is the rule's shared error list; every call appends, so entries for one
            // feature are never merged.
            results.Add(e);
        }
    }
}
