/*
 * Reports each point of one layer that lies inside any polygon of a reference polygon layer.
 * CheckParaValid checks both check classes and their layer types, then opens their feature classes
 * into non-serialized fields that Execute reads, so it must run on the same instance before
 * Execute. Execute passes those classes to CheckFeatureClass. CheckFeatureClass walks the points
 * under the point layer's where clause and, for each point, asks CheckFeatureValue for the
 * polygons that contain it. Both layers take their where clauses from the current check item, and
 * a point inside at least one polygon produces one error.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class PointNotInArea : RuleBase
    {
        #region ///构造方法
        public PointNotInArea()
        {
            category = "图形检查规则";
            name = "PointNotInArea";
            aliasName = "点不在面内";
            helpString = "检查指定的点层必须不在面层中任何面内。如高层点必须不在居民地、面水系内。";
        }
        #endregion

        #region ///参数
        [DisplayName("待检查的点图层")]
        [Description("请选择待检查的点图层"), Category("参数")]
        public CheckClass PointCheckClass
        {
            get { return pointCheckClass; }
            set { pointCheckClass = value; }
        }

        [Description("请选择参照检查的面图层"), DisplayName("参照检查的面图层"), Category("参数")]
        public CheckClass AreaCheckClass
        {
            get { return areaCheckClass; }
            set { areaCheckClass = value; }
        }
        #endregion

        #region ///私有变量
        /// <summary>
        /// Set through the property grid and serialized with the rule, unlike the opened feature
        /// classes below.
        /// </summary>
        protected CheckClass pointCheckClass = null;
        protected CheckClass areaCheckClass = null;
        /// <summary>
        /// Assigned only by CheckParaValid, so on a fresh or deserialized rule they are null until
        /// CheckParaValid runs.
        /// </summary>
        [NonSerialized]
        private IFeatureClass pointFeatureClass;
        [NonSerialized]
        private IFeatureClass areaFeatureClass;
        #endregion

        #region ///公共方法
        /// <summary>
        /// 主检查逻辑
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
                return false;

            // Creates the result list if no earlier step did, so CheckFeatureClass can append to
            // it.
            if (results == null)
            {
                results = new List<CheckError>();
            }
            try
            {
                // A false return from CheckFeatureClass is only logged and Execute still returns
                // true; only an exception that escapes to this catch makes it return false.
                if (!CheckFeatureClass(pointFeatureClass, areaFeatureClass))
                {
                    AddLogMessage("待检查图层:" + ((IDataset)pointFeatureClass).Name + "检查出错！");
                }
                return true;
            }
            catch (Exception ex)
            {
                AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
        }

        public override bool CheckParaValid()
        {
            // The checks run in order and stop at the first failure, each logging its own message;
            // the point class is opened before the area parameters are looked at.
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (pointCheckClass == null)
            {
                AddLogMessage(string.Format("未设置待检查的点图层！"));
                return false;
            }
            if (pointCheckClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                AddLogMessage(string.Format("待检查的图层必须为点图层！"));
                return false;
            }

            // The opened classes stay on the instance for Execute; a later failed check leaves
            // anything opened before it in place.
            pointFeatureClass = pointCheckClass.GetSourceFeatureClass();

            if (pointFeatureClass == null)
            {
                AddLogMessage(string.Format("打开待检查的点图层：{0}失败！", pointCheckClass.Name));
                return false;
            }

            if (areaCheckClass == null)
            {
                AddLogMessage(string.Format("未设置参照检查的面图层！"));
                return false;
            }
            if (areaCheckClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage(string.Format("待检查的图层必须为面图层！"));
                return false;
            }
            areaFeatureClass = areaCheckClass.GetSourceFeatureClass();
            if (areaFeatureClass == null)
            {
                AddLogMessage(string.Format("打开参照的面图层：{0}失败！", areaCheckClass.Name));
                return false;
            }
            return true;
        }
        #endregion

        #region ///私有方法
        private bool CheckFeatureClass(IFeatureClass featClass, IFeatureClass pAreaFeatClass)
        {
            try
            {
                int featureCount = 0;
                int currentNum = 0;
                ProgressEventArgs args = new ProgressEventArgs();
                IQueryFilter queryFilter = new QueryFilterClass();
                string whereclause = "";
                // Without where clauses on the current check item the string stays empty, and a
                // blank or whitespace-only clause becomes a null WhereClause, so every point is
                // read.
                if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
                {
                    whereclause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, PointCheckClass.Name);
                }
                if (whereclause.Trim() == "")
                {
                    queryFilter.WhereClause = null;
                }
                else
                {
                    queryFilter.WhereClause = whereclause;
                }
                featureCount = featClass.FeatureCount(queryFilter);
                args.Count = featureCount;

                // Added to rather than assigned, so TotalCount sums over every call on this
                // instance.
                TotalCount += featureCount;
                IFeatureCursor featureCursorTmp = featClass.Search(queryFilter, false);
                IFeature featureTmp = featureCursorTmp.NextFeature();
                string lyrName = ((IDataset)(featClass)).Name;
                string lyrName2 = ((IDataset)(pAreaFeatClass)).Name;
                while (featureTmp != null)
                {
                    currentNum++;
                    // ShapeCopy hands CheckFeatureValue a copy of the point rather than the cursor
                    // feature's own shape.
                    List<IFeature> findFeatures = CheckFeatureValue(featureTmp.ShapeCopy, pAreaFeatClass);
                    // One error is raised per point, however many polygons contain it; the polygon
                    // list is used only for its count.
                    if (findFeatures.Count > 0)
                    {
                        CheckError checkError = new CheckError();
                        checkError.Rule = this;

                        checkError.ErrorFeatureOID = featureTmp.OID;
                        checkError.ErrorOldOID = featureTmp.OID;
                        // The point feature itself is kept in both Tag and ExtendedAttribute.
                        checkError.Tag = featureTmp;
                        checkError.ExtendedAttribute = featureTmp;
                        checkError.LayerName = lyrName;
                        checkError.RelatedLayerName = lyrName2;
                        checkError.ErrorDescription = string.Format("图层{0}要素{1}点在{2}面图层中的面内",
                            this.pointCheckClass.Name, featureTmp.OID.ToString(), this.areaCheckClass.Name);
                        this.SetErrorExtentKeyValue(ref checkError, featureTmp);
                        results.Add(checkError);

                    }
                    args.CurrentValue = currentNum;
                    InvokeProgress(args);

                    featureTmp = featureCursorTmp.NextFeature();
                }
                // The point cursor is released after the loop; an exception inside the loop goes
                // to the catch instead, is logged, and the method returns false.
                if (Marshal.IsComObject(featureCursorTmp)) Marshal.ReleaseComObject(featureCursorTmp);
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
            // The polygon layer's where clause is applied by first selecting the IDs of the
            // matching polygons, then running the spatial search only within that selection.
            IQueryFilter queryFilter = GetQueryFilterSQL(areaCheckClass);

            ISelectionSet pSelSet = pFeatClass.Select(queryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, (pFeatClass as IDataset).Workspace);
            List<IFeature> findFeatures = new List<IFeature>();
            try
            {
                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                pSpatialFilter.Geometry = pGeo;
                pSpatialFilter.GeometryField = pFeatClass.ShapeFieldName;
                // With Within, the query geometry, here the point, must lie within the target, so
                // each feature returned is a polygon that contains the point.
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelWithin;
                ICursor pcursor = null;
                pSelSet.Search(pSpatialFilter, false, out pcursor);
                IFeatureCursor pFeatCursor = (IFeatureCursor)pcursor;
                IFeature pFeat = pFeatCursor.NextFeature();
                // Both branches release the cursor and return the same list, which is empty when
                // no polygon contained the point.
                if (pFeat != null)  //存在被xxx面压盖的点
                {
                    while (pFeat != null)
                    {
                        findFeatures.Add(pFeat);
                        pFeat = pFeatCursor.NextFeature();
                    }
                    if (Marshal.IsComObject(pFeatCursor)) Marshal.ReleaseComObject(pFeatCursor);
                    return findFeatures;
                }
                else
                {
                    if (Marshal.IsComObject(pFeatCursor)) Marshal.ReleaseComObject(pFeatCursor);
                    return findFeatures;
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged and the list as built so far is returned, so the
                // point is reported only if a polygon was found before the failure.
                LogHelper.Error.Append(ex);
                return findFeatures;
            }

        }

        /// <summary>
        /// Builds a plain attribute filter for the given class from the current check item's where
        /// clauses; a missing or blank clause gives a null WhereClause, which matches every
        /// feature.
        /// </summary>
        private IQueryFilter GetQueryFilterSQL(CheckClass checkClass)
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            string whereclause = "";
            if (ApplicationUtility.CurCheckItem.WhereClauses != null &&
                ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereclause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkClass.Name);
            }

            if (whereclause.Trim() == "")
            {
                queryFilter.WhereClause = null;
                return queryFilter;
            }
            queryFilter.WhereClause = whereclause;
            return queryFilter;
        }
        #endregion
    }
}
