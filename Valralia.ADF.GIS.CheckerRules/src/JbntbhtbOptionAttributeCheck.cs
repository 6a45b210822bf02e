/*
 * Checks basic farmland protection patches: wherever the farmland type field holds 1, the quality
 * grade code and slope grade fields must not be empty. The user sets three CheckField properties
 * to name these fields. CheckParaValid confirms that the farmland type field's source feature
 * class exists and contains all three fields. Execute then scans every feature of that class. It
 * adds one CheckError to the inherited results for each empty field and reports progress after
 * each feature. Each error identifies its feature by the BSM value and the OID.
 */
using System;
using System.ComponentModel;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Dialog;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility;
using System.Data;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// The Category, Description and DisplayName attributes on the properties below put the three
    /// field settings under 参数 in a property grid.
    /// </summary>
    [Serializable]
    public class JbntbhtbOptionAttributeCheck : RuleBase
    {
        /// <summary>
        /// This field name is read from each feature to label errors. It cannot be configured, and
        /// CheckParaValid does not check that it exists.
        /// </summary>
        private const string CONST_BSM = "BSM";
        /// <summary>
        /// 基本农田保护图斑条件必填字段非空检查
        /// </summary>
        public JbntbhtbOptionAttributeCheck()
        {
            // These values fill the identity, display name, help text and category group that
            // RuleBase provides.
            this.name = "JbntbhtbOptionAttributeCheck";
            this.aliasName = "基本农田保护图斑条件必填字段非空检查 ";
            this.helpString = "基本农田保护图斑条件必填字段非空检查";
            this.Category = "空间属性数据标准符合性检查";
        }
        /// <summary>
        /// Farmland type field. Its source feature class is the one layer the whole rule reads, so
        /// the other two fields are looked up in that same layer.
        /// </summary>
        private CheckField fieldJBNTLX;
        /// <summary>
        /// 基本农田类型（JBNTLX）字段
        /// </summary>
        [Category("参数")]
        [Description("基本农田类型（JBNTLX）字段")]
        [DisplayName("基本农田类型（JBNTLX）字段")]
        public CheckField FieldJBNTLX
        {
            get { return fieldJBNTLX; }
            set { fieldJBNTLX = value; }
        }

        /// <summary>
        /// 质量等级代码（ZLDJDM）字段
        /// </summary>
        private CheckField fieldZLDJDM;
        [Description("质量等级代码（ZLDJDM）字段")]
        [DisplayName("质量等级代码（ZLDJDM）字段")]
        [Category("参数")]
        public CheckField FieldZLDJDM
        {
            get { return fieldZLDJDM; }
            set { fieldZLDJDM = value; }
        }
        /// <summary>
        /// 坡度级别（PDJB）字段
        /// </summary>
        private CheckField fieldPDJB;
        [DisplayName("坡度级别（PDJB）字段")]
        [Description("坡度级别（PDJB）字段")]
        [Category("参数")]
        public CheckField FieldPDJB
        {
            get { return fieldPDJB; }
            set { fieldPDJB = value; }
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first problem, with one logged message:
        /// base checks, then each field being set, then the layer existing, then each field name
        /// being found in it. The source classes of the ZLDJDM and PDJB settings are never
        /// consulted.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) { return false; }
            if (fieldJBNTLX == null)
            {
                this.AddLogMessage("基本农田类型（JBNTLX）字段未设置");
                return false;
            }
            if (fieldZLDJDM == null)
            {
                this.AddLogMessage("质量等级代码（ZLDJDM）字段未设置");
                return false;
            }
            if (fieldPDJB == null)
            {
                this.AddLogMessage("坡度级别（PDJB）字段未设置");
                return false;
            }
            IFeatureClass layer = fieldJBNTLX.GetSourceFeatureClass();
            if (layer == null)
            {
                this.AddLogMessage("基本农田保护图斑图层不存在");
                return false;
            }
            // FindField returns -1 for a missing name. Trim makes leading or trailing spaces in a
            // configured name harmless here.
            if (layer.FindField(fieldJBNTLX.Name.Trim()) == -1)
            {
                this.AddLogMessage("基本农田类型（JBNTLX）字段不存在");
                return false;
            }
            if (layer.FindField(fieldZLDJDM.Name.Trim()) == -1)
            {
                this.AddLogMessage("质量等级代码（ZLDJDM）字段不存在");
                return false;
            }
            if (layer.FindField(fieldPDJB.Name.Trim()) == -1)
            {
                this.AddLogMessage("坡度级别（PDJB）字段不存在");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when the layer is missing or an exception occurs. Otherwise it returns
        /// true, however many errors were added.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                IFeatureClass pFeatureClass = this.fieldJBNTLX.GetSourceFeatureClass();
                if (pFeatureClass == null)
                {
                    this.AddLogMessage("基本农田保护图斑图层不存在");
                    return false;
                }
                ProgressEventArgs args = new ProgressEventArgs();

                int total = 0;
                int current = 0;
                IFeatureCursor pFeatureCursor = null;
                IFeature pFeature = null;
                // A non-recycling cursor with no filter visits every feature, and each NextFeature
                // call returns a separate feature object.
                pFeatureCursor = pFeatureClass.Search(null, false);
                // The total comes from a separate count query. It is used only for args.Count and
                // the progress text.
                total = pFeatureClass.FeatureCount(null);
                args.Count = total;
                args.CurrentValue = current;
                while ((pFeature = pFeatureCursor.NextFeature()) != null)
                {
                    int bsmIndex = pFeature.Fields.FindField(JbntbhtbOptionAttributeCheck.CONST_BSM);
                    int jbntlxIndex = pFeature.Fields.FindField(this.fieldJBNTLX.Name);
                    int zldjdmIndex = pFeature.Fields.FindField(this.fieldZLDJDM.Name);
                    int pdjbIndex = pFeature.Fields.FindField(this.fieldPDJB.Name);
                    string bsmValue = CommonUtil.GetStringValue(pFeature.get_Value(bsmIndex));
                    string jbntlxValue = CommonUtil.GetStringValue(pFeature.get_Value(jbntlxIndex));
                    string zldjdmValue = CommonUtil.GetStringValue(pFeature.get_Value(zldjdmIndex));
                    string pdjbValue = CommonUtil.GetStringValue(pFeature.get_Value(pdjbIndex));
                    // Only features whose trimmed farmland type equals "1" are examined. A value
                    // such as " 1 " still qualifies after Trim, while any other value, including
                    // empty, produces no error.
                    if (jbntlxValue.Trim() == "1")
                    {
                        // Whitespace-only values trim to empty and are reported. The two tests are
                        // independent, so one feature can produce two errors, one per field.
                        if (zldjdmValue.Trim() == "")
                        {
                            string msg = string.Format("基本农田保护图斑(JBNTBHTB)中标识码（BSM）为{0}的要素质量等级代码（ZLDJDM）取值为空", bsmValue);
                            CheckError ed = new CheckError();
                            ed.ErrorDescription = msg;
                            ed.ErrorFeatureBSM = bsmValue;
                            ed.ErrorFeatureOID = pFeature.OID;
                            ed.ErrorOldOID = pFeature.OID;
                            // The layer name comes from the dataset name, not from the alias shown
                            // in the progress text.
                            ed.LayerName = ((IDataset)pFeatureClass).Name;
                            ed.FieldName = "ZLDJDM";
                            ed.ErrorLocateInfo = this.GetLoacation(pFeature);
                            ed.Rule = this;
                            ed.ExtentValue = string.Empty;
                            results.Add(ed);
                        }
                        if (pdjbValue.Trim() == "")
                        {
                            string msg = string.Format("基本农田保护图斑(JBNTBHTB)中标识码（BSM）为{0}的要素坡度级别（PDJB）取值为空", bsmValue);
                            CheckError ed = new CheckError();
                            ed.ErrorDescription = msg;
                            ed.ErrorFeatureBSM = bsmValue;
                            ed.ErrorFeatureOID = pFeature.OID;
                            ed.ErrorOldOID = pFeature.OID;
                            ed.LayerName = ((IDataset)pFeatureClass).Name;
                            ed.FieldName = "PDJB";
                            ed.ErrorLocateInfo = this.GetLoacation(pFeature);
                            ed.Rule = this;
                            ed.ExtentValue = string.Empty;
                            results.Add(ed);
                        }
                    }
                    // Progress is raised once per feature. For the 3rd of 120 features, the
                    // message ends with 第3/120个图斑.
                    current++;
                    args.CurrentValue = current;
                    args.Message = "正在检查：" + pFeatureClass.AliasName + ",第" + current + "/" + total + "个图斑";
                    this.InvokeProgress(args);
                }
                CommonUtil.ReleaseComObject(pFeatureCursor);
                CommonUtil.ReleaseComObject(pFeature);
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged, not rethrown. The rule reports failure, and any errors
                // added before the exception stay in results.
                LogHelper.Error.Append(e);
                return false;
            }
        }
     
    }
}
