/*
 * Checks that each basic-farmland patch's number agrees with the block that contains it. Execute
 * walks every feature of the block layer (SrcCheckLayer) and queries the patch layer
 * (TrgCheckLayer) for features inside that block's shape. It then compares the first 16 characters
 * of each patch's JBNTTBBH value with the block's number. Each mismatch becomes a CheckError added
 * to results, and progress is reported once per block. Execute reads both layer fields without a
 * null test; if either is null, the exception is caught and logged, and Execute returns false.
 */
using System;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class LayersBhAttrChecker : RuleBase
    {
        /// <summary>
        /// Field names looked up with FindField on each feature: the block number comes from the
        /// field named by CONST_JBNTPKBH, the patch number from CONST_JBNTTBBH, and the error key
        /// from CONST_BSM.
        /// </summary>
        const string CONST_JBNTTBBH = "JBNTTBBH";
        const string CONST_JBNTPKBH = "BHPKBH";
        const string CONST_BSM = "BSM";
        private CheckClass _srcCheckLayer;
        private CheckClass _trgCheckLayer;

        public LayersBhAttrChecker()
        {
            name = "LayersBhAttrChecker";
            category = "空间属性数据标准符合性检查";
            aliasName = "编号一致性检查";
            helpString = "此规则用以检查基本农田保护图斑的编号是否与对应的基本农田保护片块编号一致";
        }
        [Description("基本农田片块"), DisplayName("基本农田片块"), Category("参数")]
        public CheckClass SrcCheckLayer
        {
            get { return _srcCheckLayer; }
            set { _srcCheckLayer = value; }
        }

        [Category("参数"), Description("基本农田图斑"), DisplayName("基本农田图斑")]
        public CheckClass TrgCheckLayer
        {
            get { return _trgCheckLayer; }
            set { _trgCheckLayer = value; }
        }

        /// <summary>
        /// Fails if the base check fails or if either layer parameter is unset, and logs which
        /// layer is missing; it does not open the feature classes, which Execute does.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_srcCheckLayer == null)
            {
                AddLogMessage("检查数据中不存在JBNTBHPK图层，将跳过此项检查");
                return false;
            }
            if(_trgCheckLayer == null)
            {
                AddLogMessage("检查数据中不存在JBNTBHTB图层，将跳过此项检查");
                return false;
            }
            return true;
        }

        public override bool Execute()
        {
            try
            {
                base.Execute();
                IFeatureClass pSrcFC = _srcCheckLayer.GetSourceFeatureClass();
                if (pSrcFC == null)
                {
                    AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _srcCheckLayer.Name));
                    return false;
                }

                IFeatureClass pTrgFC = _trgCheckLayer.GetSourceFeatureClass();
                if (pTrgFC == null)
                {
                    AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _trgCheckLayer.Name));
                    return false;
                }
                
                ISpatialFilter pSpatial = null;
                IFeatureCursor pCursorSrc = null;
                IFeature pFeatureSrc = null;
                IGeometry pGeo = null;
                IFeatureCursor pCursorTrg = null;
                IFeature pFeatureTrg = null;
                int fieldIndex1 = 0;
                int fieldIndex2 = 0;
                int fieldIndex3 = 0;
                string str_bh_pk = string.Empty;
                string str_bh_tb = string.Empty;
                string str_bsm = string.Empty;
                // A null filter returns every block, and the same null filter in FeatureCount sets
                // the progress total.
                pCursorSrc = pSrcFC.Search(null,false);
                ProgressEventArgs pg = new ProgressEventArgs();
                pg.Count = pSrcFC.FeatureCount(null);
                int count = 0;
                while((pFeatureSrc =pCursorSrc.NextFeature())!=null)
                {
                    // The index is looked up for each feature; a missing field ends the whole
                    // check with false and keeps any errors already added to results.
                    fieldIndex1 = pFeatureSrc.Fields.FindField(CONST_JBNTPKBH);
                    if (fieldIndex1 < 0)
                    {
                        AddLogMessage("字段基本农田片块编号(JBNTPKBH)不存在，将跳过此检查项");
                        return false;
                    }
                    str_bh_pk = pFeatureSrc.get_Value(fieldIndex1).ToString();
                    pGeo = pFeatureSrc.Shape;
                    // A new filter is built for each block: Contains, with the block's shape as
                    // query geometry, selects patches lying within that block, so a patch
                    // straddling two blocks is compared with neither.
                    pSpatial = new SpatialFilterClass();
                    pSpatial.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                    pSpatial.Geometry = pGeo;
                    pSpatial.GeometryField = pSrcFC.ShapeFieldName;
                    pCursorTrg = pTrgFC.Search(pSpatial, false);
                    while ((pFeatureTrg = pCursorTrg.NextFeature()) != null)
                    {
                        fieldIndex2 = pFeatureTrg.Fields.FindField(CONST_JBNTTBBH);
                        if (fieldIndex2 < 0)
                        {
                            AddLogMessage("字段基本农田图斑编号(JBNTTBBH)不存在，将跳过此检查项");
                            return false;
                        }
                        str_bh_tb = pFeatureTrg.get_Value(fieldIndex2).ToString();
                        fieldIndex3 = pFeatureTrg.Fields.FindField(CONST_BSM);
                        if(fieldIndex3 < 0)
                        {
                            AddLogMessage("字段标识码(BSM)不存在，将跳过此检查项");
                            return false;
                        }
                        str_bsm = pFeatureTrg.get_Value(fieldIndex3).ToString();
                        string strTemp = string.Empty;
                        // Only the first 16 characters are compared, and a shorter patch number
                        // leaves strTemp empty, so it mismatches any non-empty block number.
                        // Example: patch 1234567890123456001 gives 1234567890123456, which passes
                        // only if the block number is exactly that string.
                        if (str_bh_tb.Length >= 16)
                        {
                            strTemp = str_bh_tb.Substring(0, 16);
                        }
                        if (!str_bh_pk.Equals(strTemp))
                        {
                            // Blank patch or block numbers are shown in the message as a
                            // placeholder word rather than as an empty value.
                            string pError = string.Format("基本农田保护图斑(JBNTBHTB)层中标识码(BSM)为{0}的要素，基本农田图斑编号(JBNTTBBH)为{1}与所在基本农田片块编号为{2}不一致", str_bsm,str_bh_tb.Trim()==string.Empty?"空":str_bh_tb.Trim(),string.IsNullOrEmpty(str_bh_pk.Trim())?"空":str_bh_pk);
                            CheckError err = new CheckError();
                            err.ErrorFeatureBSM = str_bsm;
                            err.ErrorDescription = pError;
                            // ErrorFeatureOID holds the block's OID and ErrorOldOID the patch's
                            // OID; the layer name, location, extent and error level all come from
                            // the patch.
                            err.ErrorFeatureOID = pFeatureSrc.OID;
                            err.ErrorOldOID = pFeatureTrg.OID;
                            err.LayerName = ((IDataset)pTrgFC).Name;
                            err.RelatedLayerName = ((IDataset)pSrcFC).Name;
                            err.Rule = this;
                            err.ErrorLocateInfo = GetLoacation(pFeatureTrg);
                            SetErrorExtentKeyValue(ref err, pFeatureTrg);
                            ProcessErrorLevel(this._trgCheckLayer, pFeatureTrg, ref err);
                            results.Add(err);
                        }
                    }
                    // Progress advances once per block, however many patches it holds, which
                    // matches the FeatureCount total.
                    count++;
                    pg.CurrentValue = count;
                    InvokeProgress(pg);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a COM or null-reference failure, is logged and reported
                // as a failed run.
                LogHelper.Error.Append(e.ToString());
                return false;
            }
            return true;
        }

    }
}
