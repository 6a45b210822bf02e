/*
 * Finds every point where a feature of one line layer crosses a feature of a second line layer and
 * checks whether a target layer has a feature within a tolerance buffer around that point. The
 * line layer with more features drives the outer cursor. For each of its features, a spatial query
 * finds the crossing features of the other layer. A zero-dimension intersection turns each pair
 * into points, and each point is tested with a buffered query on the target layer. Depending on
 * MustNotHaveFeature, a missing or a present target feature is recorded as a CheckError in
 * results, while CheckParaValid verifies the three layer parameters that Execute relies on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;

using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// （8）两线相交处在某图层处必须有其他要素（如河流穿过道路处都会有桥梁，否则需要重新核实）
    /// </summary>
    [Serializable]
    public class InteractPointMustCoveredByPoint : RuleBase
    {
        /// <summary>
        /// Fills the inherited name, alias, help text and category fields that identify this rule.
        /// </summary>
        public InteractPointMustCoveredByPoint()
        {
            name = "InteractPointMustCoveredByPoint";
            aliasName = "两线相交处必须有其他地物(不同层之间)";
            helpString = "两线相交处必须有其他地物,如道路与河流相交处是否存在桥梁";
            category = "拓扑检查规则";
        }

        private CheckClass _layerLine1;
        /// <summary>
        /// 线图层
        /// </summary>
        [System.ComponentModel.DisplayName("线图层1")]
        [System.ComponentModel.Description("线图层")]
        [System.ComponentModel.Category("参数")]
        public CheckClass LayerLine1
        {
            set { _layerLine1 = value; }
            get { return _layerLine1; }
        }

        private CheckClass _layerLine2;
        /// <summary>
        /// 线图层
        /// </summary>
        [System.ComponentModel.Description("线图层")]
        [System.ComponentModel.DisplayName("线图层2")]
        [System.ComponentModel.Category("参数")]
        public CheckClass LayerLine2
        {
            set { _layerLine2 = value; }
            get { return _layerLine2; }
        }

        /// <summary>
        /// Defaults to 0.01 and is used as the buffer distance around each crossing point when the
        /// target layer is queried.
        /// </summary>
        private double _tolorance = 0.01;
        /// <summary>
        /// 检查容差
        /// </summary>
        [System.ComponentModel.Description("检查容差，单位：米")]
        [System.ComponentModel.DisplayName("容差")]
        [System.ComponentModel.Category("参数")]
        public double Tolorance
        {
            set 
            { 
                // A zero or negative value shows a message and returns without assigning, so the
                // previous tolerance stays; for example, setting 0 leaves 0.01 in place.
                if(value <= 0) 
                { 
                    DevMessageUtil.ShowMessageDialog("容差不可以小于等于0"); 
                    return; 
                }

                _tolorance = value; 
            }
            get { return _tolorance; }
        }

        private CheckClass _layerTarget;
        /// <summary>
        /// 要素图层
        /// </summary>
        [System.ComponentModel.DisplayName("要素图层")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("要素图层")]
        public CheckClass LayerTarget
        {
            set { _layerTarget = value; }
            get { return _layerTarget; }
        }

        /// <summary>
        /// False, the default, reports crossings that lack a target feature; true reports crossings
        /// that have one.
        /// </summary>
        private bool _MustNotHaveFeature = false;
        /// <summary>
        /// 检查选项
        /// </summary>
        [System.ComponentModel.DisplayName("检查选项")]
        [System.ComponentModel.Category("参数")]
        [System.ComponentModel.Description("True：两线相交处不能有其他地物；False：两线相交处必须有其他地物")]
        public bool MustNotHaveFeature
        {
            set { _MustNotHaveFeature = value; }
            get { return _MustNotHaveFeature; }
        }

        /// <summary>
        /// 检查参数合法性
        /// </summary>
        /// <returns>是否正确</returns>
        public override bool CheckParaValid()
        {
            // Returns false without logging when any of the three layers is unset; the target
            // layer's geometry type is not checked here.
            if (null == _layerLine1 || null == _layerLine2 || null == _layerTarget)
            {
                return false;
            }

            // Only the two crossing layers must be line layers, because Execute intersects their
            // shapes as curves.
            if (_layerLine1.FeatureLayerType != enumFeatureLayerType.FTLine || _layerLine2.FeatureLayerType != enumFeatureLayerType.FTLine )
            {
                AddLogMessage("检查图层必须是线图层");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行拓扑检查和属性检查
        /// </summary>
        public override bool Execute()
        {
            try
            {
                base.Execute();
                IFeatureClass fc1 = _layerLine1.GetSourceFeatureClass();
                IFeatureClass fc2 = _layerLine2.GetSourceFeatureClass();
                // FeatureCount(null) counts every feature and ignores any where clause; these
                // counts only pick which layer drives the outer loop.
                int count1 = fc1.FeatureCount(null);
                int count2 = fc2.FeatureCount(null);

                IFeatureClass fcP = null;
                IFeatureClass fcR = null;
                CheckClass layerP = _layerLine1;
                CheckClass layerR = _layerLine2;
                IFeatureClass fc3 = _layerTarget.GetSourceFeatureClass();

                // For example, with 500 features in layer 1 and 200 in layer 2, layer 1 is the
                // outer layer; on a tie, the else branch makes layer 2 the outer one.
                if (count1 > count2)
                {
                    fcP = fc1;
                    fcR = fc2;
                }
                else
                {
                    fcP = fc2;
                    fcR = fc1;
                    layerP = _layerLine2;
                    layerR = _layerLine1;
                }

                IQueryFilter qf = null;
                string strWhere = "";

                // A null filter searches all features; otherwise, the where clause that
                // GetWhereClause returns for the outer dataset limits the outer cursor.
                if (!string.IsNullOrEmpty((strWhere = GetWhereClause(this, ((IDataset)fcP).Name))))
                {
                    qf = new QueryFilterClass();
                    qf.WhereClause = strWhere;
                }

                IFeatureCursor ptFeatureCursor = fcP.Search(qf, false);
                ProgressEventArgs arg = new ProgressEventArgs();
                // The progress total uses the same filter as the cursor, so CurrentValue reaches
                // Count when the loop ends.
                arg.Count = fcP.FeatureCount(qf); 
                arg.CurrentValue = 0;
                TotalCount = arg.Count;
                InvokeProgress(arg);

                IFeature pFeature = ptFeatureCursor.NextFeature();

                // One spatial filter is reused for every outer feature: only its geometry changes
                // per iteration, and a where clause, once set, stays on the filter.
                IQueryFilter pFilter = new SpatialFilterClass();
                (pFilter as ISpatialFilter).SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                (pFilter as ISpatialFilter).GeometryField = fcR.ShapeFieldName;
                while (null != pFeature)
                {
                    arg.CurrentValue ++;
                    InvokeProgress(arg);

                    // Pumps the message loop so the UI stays responsive during a long scan.
                    Application.DoEvents();

                    //相交的点集合
                    ITopologicalOperator pOperator = pFeature.Shape as ITopologicalOperator;
                    (pFilter as ISpatialFilter).Geometry = pFeature.Shape;

                    string strWhere1 = null;
                    if (!string.IsNullOrEmpty(strWhere1 = GetWhereClause(this, ((IDataset)fcR).Name)))
                    {
                        (pFilter as ISpatialFilter).WhereClause = strWhere1;
                    }

                    IFeatureCursor pFeatureCursor1 = fcR.Search(pFilter, false);

                    IFeature pFeature1 = pFeatureCursor1.NextFeature();
                    while (null != pFeature1)
                    {
                        // Zero-dimension intersection yields the crossing points of the two shapes
                        // as a point collection rather than shared line segments.
                        IGeometry intersectedGeometry = pOperator.Intersect(pFeature1.Shape, esriGeometryDimension.esriGeometry0Dimension);

                        if (null != intersectedGeometry)
                        {
                            IPointCollection ptCol = intersectedGeometry as IPointCollection;

                            IPoint ptForError = null;

                            // Each crossing point is tested on its own, so two lines that cross
                            // three times can add up to three errors.
                            for (int k = 0; k < ptCol.PointCount; k++)
                            {
                                ptForError = ptCol.get_Point(k);

                                // A new filter is built for each point, with the point buffered by
                                // the tolerance so that target features near but not exactly on
                                // the crossing still count.
                                IQueryFilter pFilter1 = new SpatialFilterClass();
                                (pFilter1 as ISpatialFilter).SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                                (pFilter1 as ISpatialFilter).Geometry = (ptForError as ITopologicalOperator).Buffer(_tolorance);
                                (pFilter1 as ISpatialFilter).GeometryField = fc3.ShapeFieldName;

                                IFeatureCursor pFeatureCursor2 = fc3.Search(pFilter1, false);
                                // Only the first result is read, because the test needs to know
                                // only whether any target feature exists near the point.
                                IFeature pFeature2 = pFeatureCursor2.NextFeature();
                                // Without MustNotHaveFeature, an empty result near the crossing is
                                // an error.
                                if (!_MustNotHaveFeature && null == pFeature2)
                                {
                                    CheckError checkError = new CheckError();
                                    checkError.ErrorDescription = string.Format("图层{0}要素ID为{1}的要素和图层{2}要素ID为{3}的要素相交处在图层{4}处没有要素", layerP.Name, pFeature.OID, layerR.Name, pFeature1.OID, _layerTarget.Name);
                                    // The error is attributed to the outer-layer feature, while
                                    // the inner-layer feature's OID appears only in the
                                    // description.
                                    checkError.ErrorFeatureOID = pFeature.OID;

                                    checkError.ErrorOldOID = pFeature.OID;
                                    checkError.LayerName = layerP.Name;
                                    // The related layer names are the inner layer and the target
                                    // layer, joined by a semicolon.
                                    checkError.RelatedLayerName = layerR.Name + ";" + _layerTarget.Name;
                                    checkError.Rule = this;
                                    checkError.ErrLocation = new ErrorLocation();
                                    checkError.ErrLocation.LocationPoints = new List<string>();
                                    // The location is stored as an "X,Y" string in the crossing
                                    // point's coordinates.
                                    checkError.ErrLocation.LocationPoints.Add(string.Format("{0},{1}", ptForError.X, ptForError.Y));

                                    results.Add(checkError);
                                }
                                else if (_MustNotHaveFeature && null != pFeature2)
                                {
                                    // With MustNotHaveFeature, any target feature found near the
                                    // crossing is an error; the record is built the same way as in
                                    // the other branch.
                                    CheckError checkError = new CheckError();
                                    checkError.ErrorDescription = string.Format("图层{0}要素ID为{1}的要素和图层{2}要素ID为{3}的要素相交处在图层{4}处有其他要素", layerP.Name, pFeature.OID, layerR.Name, pFeature1.OID, _layerTarget.Name);
                                    checkError.ErrorFeatureOID = pFeature.OID;

                                    checkError.ErrorOldOID = pFeature.OID;
                                    checkError.LayerName = layerP.Name;
                                    checkError.RelatedLayerName = layerR.Name + ";" + _layerTarget.Name;
                                    checkError.Rule = this;
                                    checkError.ErrLocation = new ErrorLocation();
                                    checkError.ErrLocation.LocationPoints = new List<string>();
                                    checkError.ErrLocation.LocationPoints.Add(string.Format("{0},{1}", ptForError.X, ptForError.Y));

                                    results.Add(checkError);
                                }

                                // The per-point cursor is released right away, since one outer
                                // feature can trigger many target queries.
                                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatureCursor2)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureCursor2);
                            }

                            pFeature1 = pFeatureCursor1.NextFeature();
                        }
                    }

                    // The inner cursor is released once per outer feature, before the next outer
                    // feature is fetched.
                    ComReleaser.ReleaseCOMObject(pFeatureCursor1);

                    pFeature = ptFeatureCursor.NextFeature();
                }

                // The outer cursor is released after every outer feature has been processed.
                if (System.Runtime.InteropServices.Marshal.IsComObject(ptFeatureCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(ptFeatureCursor);
            }
            catch (Exception ex) { LogHelper.Error.Append(ex); return false; }

            // Reached only when the scan finishes without throwing; an exception is logged and
            // makes Execute return false, but errors already added to results remain.
            return true;
        }
    }
}
