/*
 * Flags basic farmland protection pieces that are not wholly inside a single village-level region,
 * so each offending piece gets one CheckError. CheckParaValid runs first: it requires both layers
 * and an XZQDM field, and it requires every region code to be at least 12 characters long. Execute
 * makes two spatial passes over the farmland layer. The first finds pieces that cross any single
 * region's boundary line. The second finds pieces that extend outside the union of all regions. A
 * list of "layer name,OID" keys is shared by both passes, so a piece caught more than once is
 * reported only once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class LayersJbntbhqXzqChecker : RuleBase
    {
        /// <summary>
        /// Name of the field whose value identifies a piece in the error text and in
        /// ErrorFeatureBSM. Its index is looked up again on every matched feature.
        /// </summary>
        private const string CONST_BSM = "BSM";

        /// <summary>
        /// Farmland protection piece layer that is checked. It must be set, or CheckParaValid
        /// fails.
        /// </summary>
        private CheckClass _polygonLayer;
        /// <summary>
        /// Village-level region layer whose polygons give the boundaries. It must be set and carry
        /// an XZQDM field.
        /// </summary>
        private CheckClass _regionLayer;
        protected double _tolerence = 0.01;
        public LayersJbntbhqXzqChecker()
        {
            name = "LayersJbntbhqXzqChecker";
            aliasName = "基本农田保护片块不可跨村级行政区0 ";
            category = "空间图形数据检查";
            helpString = "此规则用以检查基本农田保护片块的各要素是否在村级行政区范围内";
        }
        [Description("待查图层")]
        [Category("参数")]
        [DisplayName("待查图层")]
        public CheckClass PolygonLayer
        {
            get { return _polygonLayer; }
            set { _polygonLayer = value; }
        }
        [Category("参数")]
        [DisplayName("村级行政区图层")]
        [Description("村级行政区图层")]
        public CheckClass RegionLayer
        {
            get { return _regionLayer; }
            set { _regionLayer = value; }
        }

        [Description("容差")]
        [DisplayName("容差")]
        [Category("参数")]
        public double Tolerence
        {
            get { return _tolerence; }
            set { _tolerence = value; }
        }

        /// <summary>
        /// Each failure adds a log message and returns false, so the check is skipped rather than
        /// run on partial inputs.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            if (_polygonLayer == null)
            {
                this.AddLogMessage("检查数据中不存在基本农田保护片块图层，将跳过此项检查");
                return false;
            }
            if (_regionLayer == null)
            {
                this.AddLogMessage("检查数据中不存在行政区图层，跳过此项检查");
                return false;
            }
            IFeature feature = null;
            IFeatureClass xzqFClass = _regionLayer.GetSourceFeatureClass();
            if (xzqFClass == null)
            {
                this.AddLogMessage("检查数据中不存在行政区图层，跳过此项检查");
                return false;
            }
            // FindField returns a negative index when the field is absent, which is why the code
            // tests for below zero.
            int index = xzqFClass.Fields.FindField("XZQDM");
            if (index < 0)
            {
                this.AddLogMessage("行政区代码(XZQDM)字段缺失");
                return false;
            }
            // This scans the whole region layer, and the first code shorter than 12 characters
            // rejects the entire rule. For example, a 9-character code such as "110101001" gives
            // Length 9 < 12 and returns false.
            IFeatureCursor fCursor = xzqFClass.Search(null, false);
            while ((feature = fCursor.NextFeature()) != null)
            {
                string xzqdm = feature.get_Value(index).ToString();
                if (xzqdm.Length < 12)
                {
                    this.AddLogMessage("行政区图层行政区代码取值不符合《标准》，跳过此项检查");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any exception in either pass is logged and makes the method return false. Errors added
        /// to results before the exception stay in results.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                base.Execute();
                // These dedup keys are shared by both passes. Contains is a linear scan, so each
                // lookup costs time proportional to the number of errors already found.
                List<string> errorLogs = new List<string>();
                IFeatureClass xzqFClass = _regionLayer.GetSourceFeatureClass();
                if (xzqFClass == null)
                {
                    AddLogMessage(String.Format("图层{0}不存在,将跳过此项检查。", _regionLayer.AliasName));
                    return false;
                }
                IFeatureClass jbntFclass = _polygonLayer.GetSourceFeatureClass();
                if (jbntFclass == null)
                {
                    AddLogMessage(String.Format("图层{0}不存在,将跳过此项检查。", _polygonLayer.AliasName));
                    return false;
                }
                #region 先是看是否有跨行政区的片块
                //拿到所有村级行政区边界，然后和基本农田片块 SearchIntersection
                IFeatureCursor xzqCursor = xzqFClass.Search(null, false);
                IFeature fe = null;
                Polyline line;
                ISpatialFilter pSpatialFilter;
                IFeatureCursor jbhhdCursor;
                IFeature jbhhdFeature;
                int bsmIndex, oid;
                string bsmString, errorDescription, extekeyvalue;
                CheckError checkResult;

                // First pass: one spatial query against the farmland layer for every region
                // feature.
                while ((fe = xzqCursor.NextFeature()) != null)
                {
                    // The polygon's Boundary is a polyline. A piece that lies fully inside a
                    // region, or only touches its edge, does not cross this line and is not
                    // matched.
                    line = (fe.Shape as ITopologicalOperator).Boundary as Polyline;
                    pSpatialFilter = new SpatialFilterClass();
                    // Crosses between the boundary line and a farmland polygon means the line
                    // passes through the polygon's interior. That happens exactly when the piece
                    // lies partly on both sides of that village's edge.
                    pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelCrosses;
                    pSpatialFilter.Geometry = line as IGeometry;
                    pSpatialFilter.GeometryField = xzqFClass.ShapeFieldName;
                    jbhhdCursor = jbntFclass.Search(pSpatialFilter, false);
                    jbhhdFeature = null;
                    while ((jbhhdFeature = jbhhdCursor.NextFeature()) != null)
                    {
                        bsmIndex = jbhhdFeature.Fields.FindField(CONST_BSM);
                        bsmString = jbhhdFeature.get_Value(bsmIndex).ToString();
                        errorDescription = String.Format("基本农田保护片块(JBNTBHPK)中标识码(BSM)为{0}的要素跨了村界", bsmString);
                        //使用图层名+,+OID作为唯一判定记录
                        extekeyvalue = (jbntFclass as IDataset).Name + "," + jbhhdFeature.OID.ToString();
                        if (!errorLogs.Contains(extekeyvalue))
                        {
                            errorLogs.Add(extekeyvalue);
                            checkResult = new CheckError();
                            checkResult.ErrorFeatureBSM = bsmString;
                            checkResult.ErrorDescription = errorDescription;
                            checkResult.ErrorFeatureOID = jbhhdFeature.OID;
                            checkResult.ErrorOldOID = jbhhdFeature.OID;
                            checkResult.LayerName = (jbntFclass as IDataset).Name;
                            checkResult.RelatedLayerName = (xzqFClass as IDataset).Name;
                            checkResult.Rule = this;
                            // Location, extent key and error level are filled by RuleBase helpers
                            // before the error is stored in results.
                            checkResult.ErrorLocateInfo = GetLoacation(jbhhdFeature);
                            this.SetErrorExtentKeyValue(ref checkResult, jbhhdFeature);
                            this.ProcessErrorLevel(_polygonLayer, jbhhdFeature, ref checkResult);
                            this.results.Add(checkResult);
                        }
                    }
                    CommonUtil.ReleaseComObject(jbhhdCursor);
                    CommonUtil.ReleaseComObject(jbhhdFeature);
                }
                #endregion

                #region 看是否存在在行政区边界以外的片块
                // Second pass: the accumulator starts as an empty polygon. Each region shape is
                // unioned into it, giving the whole area covered by regions.
                IGeometry object_xzqxian = new PolygonClass();
                // A fresh cursor is needed because the first-pass cursor was already read to its
                // end.
                xzqCursor = xzqFClass.Search(null, false);
                while ((fe = xzqCursor.NextFeature()) != null)
                {
                    object_xzqxian = (object_xzqxian as ITopologicalOperator).Union(fe.Shape as IPolygon);
                }
                CommonUtil.ReleaseComObject(xzqCursor);
                CommonUtil.ReleaseComObject(fe);

                ISpatialFilter pSpatialFilter1 = new SpatialFilterClass();
                // A relation filter tests each farmland feature against the union with a DE-9IM
                // pattern. The pattern requires that one geometry's interior meets the other's
                // exterior both ways, and that one geometry's interior does not meet the other's
                // boundary. Pieces wholly covered by the union fail the interior-exterior test and
                // are not selected.
                pSpatialFilter1.SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                pSpatialFilter1.SpatialRelDescription = "*FT***T**";//覆盖是反过来的
                pSpatialFilter1.Geometry = object_xzqxian;
                pSpatialFilter1.GeometryField = xzqFClass.ShapeFieldName;
                IFeatureCursor featureCursor1 = jbntFclass.Search(pSpatialFilter1, false);

                IFeature zlBhpq = null;
                while ((zlBhpq = featureCursor1.NextFeature()) != null)
                {
                    bsmIndex = zlBhpq.Fields.FindField(CONST_BSM);
                    bsmString = zlBhpq.get_Value(bsmIndex).ToString();
                    errorDescription = String.Format("基本农田保护片块(JBNTBHPK)中标识码(BSM)为{0}的要素跨了村界", bsmString);
                    extekeyvalue = (jbntFclass as IDataset).Name + "," + zlBhpq.OID.ToString();
                    // Pieces already reported for crossing a village line in the first pass have
                    // their key in errorLogs. They are not reported a second time here, even
                    // though the error text is the same.
                    if (!errorLogs.Contains(extekeyvalue))
                    {
                        errorLogs.Add(extekeyvalue);
                        checkResult = new CheckError();
                        checkResult.ErrorFeatureBSM = bsmString;
                        checkResult.ErrorDescription = errorDescription;
                        checkResult.ErrorFeatureOID = zlBhpq.OID;
                        checkResult.ErrorOldOID = zlBhpq.OID;
                        checkResult.LayerName = (jbntFclass as IDataset).Name;
                        checkResult.RelatedLayerName = (xzqFClass as IDataset).Name;
                        checkResult.Rule = this;
                        checkResult.ErrorLocateInfo = GetLoacation(zlBhpq);
                        this.SetErrorExtentKeyValue(ref checkResult, zlBhpq);
                        this.ProcessErrorLevel(_polygonLayer,zlBhpq,ref checkResult);
                        this.results.Add(checkResult);
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // The full exception text is logged instead of being thrown back to the caller.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e.ToString());
                return false;
            }
            return true;
        }
    }
}
