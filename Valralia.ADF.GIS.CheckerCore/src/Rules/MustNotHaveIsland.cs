/*
 * Flags polygon features that contain interior rings (holes). For every configured layer it opens
 * the source feature class and applies the rule's per-layer where clause if one is set. It then
 * walks each feature's parts, adding one CheckError per interior ring to the shared results list
 * and adding the layer's feature count to TotalCount. CheckParaValid accepts only a non-null layer
 * set whose classes are all polygon layers. Execute uses CheckLayers without its own null check,
 * so it relies on that validation having passed first.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Checker;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 面要素不能有空洞
    /// </summary>
    [Serializable]
    public class MustNotHaveIsland : RuleBase
    {
        /// <summary>
        /// Holds the layers to check; it stays null until assigned through CheckLayers, and
        /// CheckParaValid rejects the null case.
        /// </summary>
        private CheckDataset _CheckLayers;

        public MustNotHaveIsland()
        {
            //字段赋初值
            name = "MustNotHaveIsland";
            aliasName = "面要素空洞检查";
            category = "拓扑检查规则";
            helpString = "面状要素不能有空洞";
        }

        /// <summary>
        /// 需要进行面空洞检查的图层
        /// </summary>
        [System.ComponentModel.Description("需要进行面空洞检查的图层")]
        [System.ComponentModel.DisplayName("待检查图层")]
        [System.ComponentModel.Category("参数")]
        public CheckDataset CheckLayers
        {
            get { return _CheckLayers; }
            set { _CheckLayers = value; }
        }

        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (_CheckLayers == null)
            {
                return false;
            }

            // An empty class list passes validation, while the first non-polygon class makes the
            // whole parameter set invalid.
            foreach (CheckClass checkLayer in _CheckLayers.CheckClassList)
            {
                if (checkLayer.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    return false;

                }
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            IFeatureClass pFeaClass;
            IQueryFilter pFilter = null;
            IFeatureCursor pFeaSor;
            IFeature pFeature;
            IGeometryCollection pGeoCollection;
            CheckError pCheckError;

            foreach (CheckClass checkLayer in _CheckLayers.CheckClassList)
            {
                pFeaClass = checkLayer.GetSourceFeatureClass();
                if (pFeaClass == null)
                {
                    this.AddLogMessage("图层" + checkLayer.Name + "打开失败");
                    continue;
                }

                // Reset for each layer so a filter from the previous layer never carries over; a
                // null filter makes FeatureCount and Search cover every feature in the class.
                pFilter = null;
                if (!string.IsNullOrEmpty(this.WhereClauses.GetWhereClause(this, checkLayer.Name)))
                {
                    pFilter = new QueryFilterClass();
                    pFilter.WhereClause = this.WhereClauses.GetWhereClause(this, checkLayer.Name);
                }

                // Counted with the same filter as the search below, so TotalCount matches the
                // number of features actually visited.
                TotalCount += pFeaClass.FeatureCount(pFilter);
                pFeaSor = pFeaClass.Search(pFilter, false);

                pFeature = pFeaSor.NextFeature();
                while (pFeature != null)
                {
                    // A shape that is not a geometry collection, or has a single part, cannot hold
                    // a hole and is skipped; a polygon with two outer rings and no holes passes
                    // the loop below without producing errors.
                    pGeoCollection = pFeature.Shape as IGeometryCollection;

                    //单环情况
                    if (pGeoCollection == null || pGeoCollection.GeometryCount == 1)
                    {
                        pFeature = pFeaSor.NextFeature();
                        continue;
                    }

                    // One error is added per interior ring, so a feature with three holes yields
                    // three CheckError entries with the same OID.
                    for (int jIndex = 0; jIndex < pGeoCollection.GeometryCount; jIndex++)
                    {
                        IGeometry pGeo = pGeoCollection.Geometry[jIndex];
                        if (pGeo is IRing && !(pGeo as IRing).IsExterior)
                        {
                            pCheckError = new CheckError();
                            pCheckError.ErrorDescription = "要素ID为" + pFeature.OID + "的要素存在空洞";
                            pCheckError.ErrorFeatureOID = pFeature.OID;
                            pCheckError.ErrorOldOID = pFeature.OID;
                            pCheckError.LayerName = checkLayer.Name;
                            pCheckError.Rule = this;
                            this.results.Add(pCheckError);
                        }
                    }
                    pFeature = pFeaSor.NextFeature();
                }
            }

            return true;
        }

    }
}
