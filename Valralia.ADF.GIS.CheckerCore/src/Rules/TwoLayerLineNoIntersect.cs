/*
 * Reports each line in the origin layer that shares any point with a line in the reference layer.
 * Both layers must be line layers, and both are opened from the current task's topology workspace
 * when Execute runs. CheckFeatureClass walks the origin features and runs an intersects query
 * against the reference class through CheckFeatureValue. It adds one error per origin feature that
 * has at least one hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class TwoLayerLineNoIntersect : RelationLayerTopologyRuleBase
    {
        //待检查图层
        [NonSerialized]
        private IFeatureClass oriFeatureClass;
        //参照图层
        [NonSerialized]
        private IFeatureClass desFeatureClass;

        /// <summary>
        /// Unlike the other rules, this constructor sets the name and alias through the public
        /// properties.
        /// </summary>
        public TwoLayerLineNoIntersect()
        {
            this.AliasName = "两个图层之间的线与线不能交叉";
            this.Name = "TwoLayerLineNoIntersect";
            this.helpString = "两个图层之间的线与线不能交叉。例如，如等高线与地类界不应交叉。";
        }
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            // Both layers must be line layers; either check failing aborts the rule before
            // Execute.
            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                this.AddLogMessage("待检数据集中参加拓扑的源图层：" + this.OriginClass.Name + "不是线图层，无法进行检查！");
                return false;
            }
            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是线图层，无法进行检查！");
                return false;
            }
            return true;
        }
        public override bool Execute()
        {
            if (!base.Execute()) return false;
            // Both classes are resolved at execution time from the current task's topology
            // workspace.
            this.oriFeatureClass = this.OriginClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            this.desFeatureClass =this.DestinationClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            if (results == null) results = new List<CheckError>();
            try
            {
                // A failed pass is only logged; Execute still returns true.
                if (!CheckFeatureClass(this.oriFeatureClass, this.desFeatureClass))
                {
                    this.AddLogMessage("待检查图层:" + ((IDataset)this.oriFeatureClass).Name + "检查出错！");
                }
                return true;
            }
            catch (Exception ex)
            {
                this.AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
        }
        private bool CheckFeatureClass(IFeatureClass featClass,IFeatureClass lineFeatClass)
        {
            try
            {
                int totalCount = 0;
                int num = 0;
                ProgressEventArgs pe = new ProgressEventArgs();
                // Progress advances once per origin feature, out of the class's full feature
                // count.
                totalCount = featClass.FeatureCount(null);
                pe.Count = totalCount;
                IFeatureCursor featureCursor = featClass.Search(null, false);
                IFeature feature = featureCursor.NextFeature();
                string fcName = ((IDataset)featClass).Name;
                string lineFcName = ((IDataset)lineFeatClass).Name;

                while (feature != null)
                {
                    num++;
                    // Each origin feature's geometry copy is the query shape against the whole
                    // reference class.
                    List<IFeature> featList = this.CheckFeatureValue(feature.ShapeCopy, lineFeatClass);
                    // One error is raised per origin feature, however many reference lines it
                    // meets.
                    if (featList.Count > 0)
                    {
                        CheckError result = new CheckError();
                        result.Rule = this;
                        result.ErrorFeatureOID = feature.OID;
                        result.ErrorOldOID = feature.OID;
                        // Tag keeps the feature itself. The cursor is non-recycling, so each error
                        // holds its own feature object.
                        result.Tag = feature;
                        result.LayerName = fcName;
                        result.RelatedLayerName = lineFcName;
                        result.ErrorDescription = "线要素与线要素相交错误";
                        this.results.Add(result);
                    }
                    pe.CurrentValue = num;
                    this.InvokeProgress(pe);
                    feature = featureCursor.NextFeature();
                }
                if (Marshal.IsComObject(featureCursor)) Marshal.ReleaseComObject(featureCursor);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }
        private List<IFeature> CheckFeatureValue(IGeometry pGeo, IFeatureClass pFeatClass)
        {
            List<IFeature> f = new List<IFeature>();
            try
            {
                //空间查询线，查找是否存在线交叉
                ISpatialFilter pFilter = new SpatialFilterClass();
                pFilter.Geometry = pGeo;
                pFilter.GeometryField = pFeatClass.ShapeFieldName;
                // Intersects matches any shared point, so lines that only touch at an endpoint or
                // overlap are reported too.
                pFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor fCursor = pFeatClass.Search(pFilter, false);
                IFeature pFeature = fCursor.NextFeature();
                while (pFeature != null)
                {
                    f.Add(pFeature);
                    pFeature = fCursor.NextFeature();
                }
                if (Marshal.IsComObject(fCursor)) Marshal.ReleaseComObject(fCursor);
                return f;
            }
            catch (Exception ex)
            {
                // On an exception the list built so far is returned, which may be empty, so that
                // feature may go unreported.
                LogHelper.Error.Append(ex);
                return f;
            }
        }
    }
}
