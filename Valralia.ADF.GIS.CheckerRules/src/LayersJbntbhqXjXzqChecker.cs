/*
 * Flags basic-farmland protection-area polygons that straddle the edge of a township region.
 * Execute groups region features by the first nine characters of their XZQDM code and unions each
 * group's shapes into one polygon. It then searches the protection-area layer for features that
 * this polygon's boundary crosses. Each crossing feature is reported once as a CheckError, even
 * when several groups' boundaries cross it, using a key made of the layer name and the OID.
 * CheckParaValid also opens the region layer and requires the XZQDM field, so a missing region
 * class or field is logged there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 基本农田保护区不可跨乡级行政区 
    /// </summary>
    [Serializable]
    public class LayersJbntbhqXjXzqChecker : RuleBase
    {
        /// <summary>
        /// Field name read from each crossing feature as its identifying code in the error record.
        /// </summary>
        const string CONST_BSM = "BSM";
        private CheckClass _polygonLayer;     //面校验图层

        private CheckClass _regionLayer;      //乡级行政区图层
        /// <summary>
        /// Defaults to 0.01 and can be edited as a parameter through Tolerence.
        /// </summary>
        protected double _tolerence = 0.01;   //容差
        /// <summary>
        /// 构造函数
        /// </summary>
        public LayersJbntbhqXjXzqChecker()
        {
            name = "LayersJbntbhqXjXzqChecker";
            aliasName = "基本农田保护区不可跨乡级行政区 ";
            category = "空间图形数据检查";
            helpString = "此规则用以检查基本农田保护区的各要素是否在乡级行政区范围内";
        }
        [DisplayName("待查图层"), Category("参数"), Description("待查图层")]
        public CheckClass PolygonLayer
        {
            get { return _polygonLayer; }
            set { _polygonLayer = value; }
        }

        [Description("乡级行政区图层"), DisplayName("乡级行政区图层"), Category("参数")]
        public CheckClass RegionLayer
        {
            get { return _regionLayer; }
            set { _regionLayer = value; }
        }

        [DisplayName("容差"), Category("参数"), Description("容差")]
        public double Tolerence
        {
            get { return _tolerence; }
            set { _tolerence = value; }
        }

        #region(public functions)

        /// <summary>
        /// 参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (_polygonLayer == null)
            {
                AddLogMessage("检查数据中不存在JBNTBHQ图层，将跳过此项检查");
                return false;
            }
            if (_regionLayer == null) 
            {
                AddLogMessage("检查数据中不存在乡级行政区图层，将跳过此项检查");
                return false;
            }
            IFeatureClass xzquFC = _regionLayer.GetSourceFeatureClass();
            if (xzquFC == null)
            {
                AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _regionLayer.Name));
                return false;
            }
            // FindField returns -1 for a missing field; Execute later reads XZQDM by index without
            // checking again, so a missing field is stopped here.
            int fieldIndex_xzqdm = xzquFC.Fields.FindField("XZQDM");
            if (fieldIndex_xzqdm == -1)
            {
                this.AddLogMessage("行政区代码[XZQDM]字段不存在");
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
            try
            {
                base.Execute();
                IFeatureClass pFeatureClass_XZQ = _regionLayer.GetSourceFeatureClass();
                if(pFeatureClass_XZQ==null)
                {
                    AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _regionLayer.Name));
                    return false;
                }

                IFeatureClass pFeatureClass_BHQ = _polygonLayer.GetSourceFeatureClass();
                if (pFeatureClass_BHQ == null)
                {
                    AddLogMessage(string.Format("图层{0}不存在,将跳过此项检查。", _polygonLayer.Name));
                    return false;
                }
                // Keys of the form layerName,OID for features already reported, so a polygon
                // crossed by several groups' boundaries produces one error.
                List<string> oids = new List<string>();
                int fieldIndex_bsm = 0;
                List<string> list_xzq_xian = new List<string>();
                IFeatureCursor pCursor_XZQ =  pFeatureClass_XZQ.Search(null, false);
                IFeature pFeature_XZQ = pCursor_XZQ.NextFeature();
                int fieldIndex_xzqdm = 0;
                string str_xzqdm = string.Empty;
                while(pFeature_XZQ!=null)
                {
                    fieldIndex_xzqdm = pFeature_XZQ.Fields.FindField("XZQDM");
                    str_xzqdm = CommonUtil.GetStringValue(pFeature_XZQ.get_Value(fieldIndex_xzqdm));
                    // Only codes longer than nine characters add a group, keyed by their first
                    // nine. Example: 123456789012 and 123456789034 both add 123456789 once. A code
                    // of nine characters or fewer adds no prefix of its own, though one equal to
                    // an added prefix is still matched by that prefix's LIKE query below.
                    if(str_xzqdm.Length>9)
                    {
                        string subStr = str_xzqdm.Substring(0, 9);
                        if(!list_xzq_xian.Contains(subStr))
                        {
                            list_xzq_xian.Add(subStr);
                        }
                    }
                    pFeature_XZQ = pCursor_XZQ.NextFeature();
                }
                CommonUtil.ReleaseComObject(pCursor_XZQ);
                CommonUtil.ReleaseComObject(pFeature_XZQ);
                foreach(string xian in list_xzq_xian)
                {
                    // The prefix goes into a LIKE filter, with single quotes doubled for SQL, to
                    // fetch every region in the group.
                    string str_filter = string.Format("XZQDM like '{0}%'", xian.Replace("'", "''"));
                    IQueryFilter pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = str_filter;
                    IFeatureCursor pCursor_Temp = pFeatureClass_XZQ.Search(pQueryFilter, false);
                    IFeature pFeature_Temp = pCursor_Temp.NextFeature();
                    // The union starts from the first feature's shape, and the loop then unions
                    // every feature, the first one included, so the result covers the whole group.
                    IGeometry pGeo_Temp = new PolygonClass();
                    pGeo_Temp = pFeature_Temp.Shape;
                    while (pFeature_Temp != null)
                    {
                        pGeo_Temp = ((ITopologicalOperator)pGeo_Temp).Union(pFeature_Temp.Shape);
                        pFeature_Temp = pCursor_Temp.NextFeature();
                    }
                    CommonUtil.ReleaseComObject(pCursor_Temp);
                    CommonUtil.ReleaseComObject(pFeature_Temp);
                    // Crosses against the merged polygon's boundary line selects protection areas
                    // that the outline passes through, that is, areas lying partly inside and
                    // partly outside the group; areas wholly inside or wholly outside are not
                    // returned.
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                    pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelCrosses;
                    pSpatialFilter.Geometry = ((ITopologicalOperator)pGeo_Temp).Boundary;
                    IFeatureCursor pCursor = pFeatureClass_BHQ.Search(pSpatialFilter, false);
                    IFeature pFeature = null;
                    while ((pFeature = pCursor.NextFeature()) != null)
                    {
                        // The BSM index is looked up for each feature; its value is used only in
                        // the message and the error record.
                        fieldIndex_bsm = pFeature.Fields.FindField(CONST_BSM);
                        string str_bsm = pFeature.get_Value(fieldIndex_bsm).ToString();
                        string pError = string.Format("JBNTBHQ(基本农田保护区)中标识码(BSM)为{0}的要素跨了乡界", str_bsm);
                        string strId = ((IDataset)pFeatureClass_BHQ).Name + "," + pFeature.OID.ToString();
                        if (!oids.Contains(strId))
                        {
                            oids.Add(strId);
                            CheckError err = new CheckError();
                            err.ErrorFeatureBSM = str_bsm;
                            err.ErrorDescription = pError;
                            err.ErrorFeatureOID = pFeature.OID;
                            // Both OID fields hold the protection area's OID, and the related
                            // layer is the region layer.
                            err.ErrorOldOID = pFeature.OID;
                            err.LayerName = ((IDataset)pFeatureClass_BHQ).Name;
                            err.RelatedLayerName = ((IDataset)pFeatureClass_XZQ).Name;
                            err.Rule = this;
                            err.ErrorLocateInfo = GetLoacation(pFeature);
                            SetErrorExtentKeyValue(ref err, pFeature);
                            ProcessErrorLevel(this._polygonLayer, pFeature, ref err);
                            results.Add(err);
                        }
                    }
                    // Each group's cursor is released before the next prefix is processed.
                    CommonUtil.ReleaseComObject(pCursor);
                    CommonUtil.ReleaseComObject(pFeature);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as one from a failed query or union, is logged and ends the
                // check with false, keeping errors already added.
                LogHelper.Error.Append(e.ToString());
                return false;
            }
            return true;
        }

        #endregion

    }
}
