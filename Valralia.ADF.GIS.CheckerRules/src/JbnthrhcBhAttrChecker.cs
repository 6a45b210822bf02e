/*
 * Checks the farmland HRHC layer. Every feature whose type code field equals '2' must have an
 * HRHCTBBH value made of the current task's region code, then 12 or 9 digits, then HC.
 * CheckParaValid only confirms that the layer and both fields are configured. Execute resolves the
 * layer and the field positions, and CheckSpaceSame queries the matching features and tests each
 * value. AddError builds one CheckError per failure and appends it to the inherited results.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.AeControls;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.AnalysisTools;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class JbnthrhcBhAttrChecker : RuleBase
    {

        /// <summary>
        /// Field name read from each feature to label its errors.
        /// </summary>
        private const string CONST_BSM = "BSM";



        private const string CONST_HRHCLXDM = "HRHCLXDM";

        private const string CONST_TZLXDM = "TZLXDM";
        private const string CONST_XZQMC = "XZQMC";

        /// <summary>
        /// Layer to check. AddError uses its Name for both LayerName and RelatedLayerName of each
        /// error.
        /// </summary>
        private CheckClass _hrhcCheckClass;
       

        private CheckField _hrhcCheck_HRHCLXDM;
        private CheckField _hrhcCheck_HRHCTBBH;

        public JbnthrhcBhAttrChecker()
        {
            this.name = "JbnthrhcBhAttrChecker";
            this.category = "空间属性数据标准符合性检查";
            this.aliasName = "基本农田划入划出层划入划出图斑编号检查";
            this.helpString = "检查基本农田划入划出(JBNTHRHC)图层，当划入划出类型代码(HRHCLXDM)字段值为“2”时,划入划出图斑编号(HRHCTBBH)字段值"; 
        }

        #region 检查对象选择参数

        [DisplayName("待检图层（基本农田划入划出层）")]
        [Description("待检图层（基本农田划入划出层）")]
        [Category("参数")]
        public CheckClass HrhcCheckClass
        {
            get { return this._hrhcCheckClass; }
            set { this._hrhcCheckClass = value; }
        }
        [DisplayName("参考字段（划入划出类型代码字段）")]
        [Description("参考字段（划入划出类型代码字段）")]
        [Category("参数")]
        public CheckField HrhcCheck_HRHCLXDM
        {
            get { return _hrhcCheck_HRHCLXDM; }
            set { _hrhcCheck_HRHCLXDM = value; }
        }
        [Description("参考字段（划入划出图斑编号字段）")]
        [DisplayName("参考字段（划入划出图斑编号字段）")]
        [Category("参数")]
        public CheckField HrhcCheck_HRHCTBBH
        {
            get { return _hrhcCheck_HRHCTBBH; }
            set { _hrhcCheck_HRHCTBBH = value; }
        }

        #endregion
        /// <summary>
        /// Only tests that the three settings are non-null. Whether the layer exists and holds the
        /// fields is left to Execute, which logs a message and returns false in either case.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (this._hrhcCheckClass == null)
            {
                this.AddLogMessage("划入划出层设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (this._hrhcCheck_HRHCLXDM == null)
            {
                this.AddLogMessage("划入划出类型代码字段设置错误或没有设置，将跳过此检查项");
                return false;
            }

            if (this._hrhcCheck_HRHCTBBH == null)
            {
                this.AddLogMessage("划入划出图斑编号字段设置错误或没有设置，将跳过此检查项");
                return false;
            }

            return true;
        }


        public override bool Execute()
        {
            //基础执行
            base.Execute();
            IFeatureClass hrhcFeatureClass = _hrhcCheckClass.GetSourceFeatureClass();
            if (hrhcFeatureClass == null)
            {

                this.AddLogMessage("划入划出图层不存在，将跳过此检查项");
                return false;
            }
            // A negative index means the configured field name was not found in the layer.
            int _hrhcCheck_HRHCLXDM_index = hrhcFeatureClass.Fields.FindField(_hrhcCheck_HRHCLXDM.Name);
            if (_hrhcCheck_HRHCLXDM_index < 0)
            {
                this.AddLogMessage("划入划出类型代码字段(HRHCLXDM)不存在，将跳过此检查项");
                return false;
            }

            int _hrhcCheck_HRHCTBBH_index = hrhcFeatureClass.Fields.FindField(_hrhcCheck_HRHCTBBH.Name);
            if (_hrhcCheck_HRHCTBBH_index < 0)
            {
                this.AddLogMessage("划入划出图斑编号字段(HRHCTBBH)不存在，将跳过此检查项");
                return false;
            }
            // Execute returns true once the scan finishes. CheckSpaceSame logs its own exceptions
            // and returns nothing, so a failed scan still ends here with true.
            CheckSpaceSame(hrhcFeatureClass, _hrhcCheck_HRHCLXDM_index, _hrhcCheck_HRHCTBBH_index);
         

            return true;			
        }

        private void CheckSpaceSame(IFeatureClass hrhcFeatureClass, int _hrhcCheck_HRHCLXDM_index, int _hrhcCheck_HRHCTBBH_index)
        {
            try
            {
                IQueryFilter queryFilter = new QueryFilterClass();
                // The filter compares against the string literal '2', so the type code is matched
                // as text in SQL. string.Format receives an already built string with no
                // placeholders.
                queryFilter.WhereClause = string.Format(this._hrhcCheck_HRHCLXDM.Name  + " = '2'");
                IFeatureCursor featureCursor = hrhcFeatureClass.Search(queryFilter, false);
                IFeature hrhcFeature = featureCursor.NextFeature();
                while (hrhcFeature != null)
                {
                    int bsmIndex = hrhcFeature.Fields.FindField(CONST_BSM);
                    string bsmValue = hrhcFeature.get_Value(bsmIndex).ToString();
                    // Convert.ToString turns a DBNull value into an empty string, which the
                    // emptiness test below catches.
                    string hrhcTbbhValue = Convert.ToString(hrhcFeature.get_Value(_hrhcCheck_HRHCTBBH_index));
                    // The pattern is built again for every feature from the current task's region
                    // code, which is inserted without escaping. With region code 123456,
                    // 123456000000000001HC (12 digits) and 123456000000001HC (9 digits) match.
                    // 12345612345HC (5 digits) and a lowercase hc do not.
                    string pattern = "^" + ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + "([0-9]{12}|[0-9]{9})HC$";

                    // An empty value also fails the pattern test below, so it gets two errors: one
                    // for being empty and one quoting the empty value.
                    if (string.IsNullOrEmpty(hrhcTbbhValue))
                    {
                        string strMessage = string.Format("基本农田划入划出（JBNTHRHC）层，标识码(BSM)为{0}的要素划入划出图斑编号（HRHCTBBH）值为空，取值不符合《调整版》要求", bsmValue);
                        AddError(hrhcFeature, strMessage);
                    }

                    if (!Regex.IsMatch(hrhcTbbhValue, pattern))
                    {
                        string strMessage =string.Format("基本农田划入划出（" + "JBNTHRHC" + "）层，标识码(BSM)为{0}的要素划入划出图斑编号（HRHCTBBH）值为{1}，取值不符合《调整版》要求", bsmValue, hrhcTbbhValue);
                        AddError(hrhcFeature, strMessage);
                    }
                    hrhcFeature = featureCursor.NextFeature();

                }
                // The cursor is released only when the loop completes without an exception.
                CommonUtil.ReleaseComObject(featureCursor);
                CommonUtil.ReleaseComObject(hrhcFeature);
            }
            catch (Exception ex) 
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Fills one error from the feature and the configured layer. The base class then sets the
        /// extent keys and error level through the ref parameter before the error is added.
        /// </summary>
        private void AddError(IFeature hrhcFeature, string errorMessage)
        {
            int _hrhcCheck_HRHCLXDM_index = hrhcFeature.Fields.FindField(_hrhcCheck_HRHCLXDM.Name);
            string _hrhcCheck_HRHCLXDM_index_Value = hrhcFeature.get_Value(_hrhcCheck_HRHCLXDM_index).ToString();
            int bsmIndex = hrhcFeature.Fields.FindField(CONST_BSM);
            string bsmValue = hrhcFeature.get_Value(bsmIndex).ToString();
            CheckError ed = new CheckError();
            // An empty BSM leaves ErrorFeatureBSM at whatever CheckError sets by default.
            if (!string.IsNullOrEmpty(bsmValue))
            {
                ed.ErrorFeatureBSM = bsmValue;
            }
            ed.ErrorDescription = errorMessage;
            ed.ErrorFeatureOID = hrhcFeature.OID;
            ed.ErrorOldOID = hrhcFeature.OID;
            ed.LayerName = this._hrhcCheckClass.Name;
            ed.RelatedLayerName = this._hrhcCheckClass.Name;
            ed.FieldName = "HRHCTBBH";
            ed.Rule = this;
            ed.ErrorLocateInfo = GetLoacation(hrhcFeature);
            SetErrorExtentKeyValue(ref ed, hrhcFeature);
            ProcessErrorLevel(_hrhcCheckClass, hrhcFeature, ref ed);
            results.Add(ed);
        }

      
    }
}
