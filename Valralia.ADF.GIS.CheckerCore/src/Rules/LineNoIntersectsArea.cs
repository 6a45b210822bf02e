/*
 * Reports line features that intersect any polygon in a set of reference area layers.
 * CheckParaValid must run first: it checks that the line set holds only line layers and the area
 * set only polygon layers, that every layer opens, and it stores both layer lists for Execute.
 * Execute totals the filtered line features for progress and then checks each line layer against
 * each area layer. Each line feature that meets at least one polygon gives one CheckError per area
 * layer. Both sides are filtered by the where clause set for this rule and layer in the current
 * check item.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Core.Runtime;
using Valralia.ADF.MIS.Utility.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线面图形相交检查
    /// </summary>
    [Serializable]
    public class LineNoIntersectsArea : RuleBase
    {
        #region 规则参数

        protected CheckDataset lineCheckDataset;
        protected CheckDataset areaCheckDataset;

        /// <summary>
        /// Filled by CheckParaValid and not serialized; Execute fails if it runs before a
        /// successful validation.
        /// </summary>
        [NonSerialized]
        private List<CheckClass> checkLineClassLst;
        [NonSerialized]
        private List<CheckClass> checkAreaClassLst;

        #endregion

        public LineNoIntersectsArea()
        {
            this.category = "图形检查规则";
            this.name = "LineNoIntersectsArea";
            this.aliasName = "线面不相交";
            this.helpString = "检查指定的线层必须不能与面层中任何面相交。";
        }

        #region 重写基类属性
        /// <summary>
        /// 获取或设置参与检查的线图层
        /// </summary>
        [DisplayName("待检查的线图层")]
        [Description("请选择待检查的线图层")]
        [Category("参数")]
        public CheckDataset LineCheckDataset
        {
            get { return this.lineCheckDataset; }
            set { this.lineCheckDataset = value; }
        }
        /// <summary>
        /// 获取或设置参照检查的面图层
        /// </summary>
        [DisplayName("参照检查的面图层")]
        [Description("请选择参照检查的面图层")]
        [Category("参数")]
        public CheckDataset AreaCheckDataset
        {
            get { return this.areaCheckDataset; }
            set { this.areaCheckDataset = value; }
        }
        #endregion

        /// <summary>
        /// 检查参数的合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // The dataset checks come after base validation, so a failing base check returns
            // without logging the messages below.
            if (!base.CheckParaValid())
                return false;
            if (this.lineCheckDataset == null)
            {
                this.AddLogMessage("未设置待检查的线图层");
                return false;
            }
            if (this.areaCheckDataset == null)
            {
                this.AddLogMessage("未设置待检查的面图层");
                return false;
            }

            //判断待检查的线图层是否合法
            this.checkLineClassLst = lineCheckDataset.CheckClassList;
            foreach (CheckClass checkClass in this.checkLineClassLst)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    this.AddLogMessage(string.Format("名称为{0}的图层不是线图层", checkClass.Name));
                    return false;
                }
                // The class is opened here only to show that it can be opened; Execute opens it
                // again.
                IFeatureClass featClass = checkClass.GetSourceFeatureClass();
                if (featClass == null)
                {
                    this.AddLogMessage(string.Format("打开名称：{0}的线图层失败", checkClass.Name));
                    return false;
                }
            }
            //判断参照检查的面图层是否合法
            this.checkAreaClassLst = areaCheckDataset.CheckClassList;
            foreach (CheckClass checkClass in this.checkAreaClassLst)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    this.AddLogMessage(string.Format("参照的面图层:{0}不是面图层", checkClass.Name));
                    return false;
                }
                // Any one failing polygon layer rejects the whole rule; no layer is skipped.
                IFeatureClass featClass = checkClass.GetSourceFeatureClass();
                if (featClass == null)
                {
                    this.AddLogMessage(string.Format("打开参照的面图层：{0}失败", checkClass.Name));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 执行线面检查规则
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
                return false;

            try
            {
                // The total covers only the line layers with their filters, and it is shared by
                // TotalCount and the progress count.
                int totalCount = 0;
                int iRight = 0;
                IQueryFilter pQueryFilter = null;
                IFeatureClass pFeatClass = null;
                foreach (CheckClass checkClass in checkLineClassLst)
                {
                    pQueryFilter = GetQueryFilterSQL(checkClass);
                    pFeatClass = checkClass.GetSourceFeatureClass();
                    totalCount += pFeatClass.FeatureCount(pQueryFilter);
                }
                ProgressEventArgs prgArgs = new ProgressEventArgs();
                prgArgs.Count = totalCount;
                this.TotalCount = totalCount;
                foreach (CheckClass pChkLineFC in checkLineClassLst)
                {
                    foreach (CheckClass pChkAreaFC in checkAreaClassLst)
                    {
                        // iRight is passed by ref through every line/area pair, so the progress
                        // value keeps growing across pairs instead of starting again at zero.
                        if (!this.CheckFeatureClass(pChkLineFC, pChkAreaFC, prgArgs, ref iRight))
                        {
                            // A failed pair is logged and the loop goes on with the remaining
                            // pairs.
                            this.AddLogMessage("待检查图层:" + pChkLineFC.Name + "检查出错！");
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as a null layer list, stops the whole check and returns
                // false, but errors already added stay in results.
                this.AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 检查图层的数据是否符合当前规则
        /// </summary>
        /// <returns></returns>
        private bool CheckFeatureClass(CheckClass checkLineClass, CheckClass checkAreaClass, ProgressEventArgs prgArgs, ref int iCount)
        {
            try
            {
                IFeatureClass pChkLineFC = checkLineClass.GetSourceFeatureClass();
                IFeatureClass pChkAreaFC = checkAreaClass.GetSourceFeatureClass();
                IQueryFilter pQueryFilter = null;
                pQueryFilter = this.GetQueryFilterSQL(checkLineClass);
                // Recycling is off so each returned feature is a separate object; the feature is
                // kept in the error's Tag and ExtendedAttribute after the cursor moves on.
                IFeatureCursor pFeatureCursor = pChkLineFC.Search(pQueryFilter, false);
                IFeature pFeature = pFeatureCursor.NextFeature();
                string strLineName = ((IDataset)pChkLineFC).Name;
                string strAreaName = ((IDataset)pChkAreaFC).Name;
                CheckError error;
                List<IFeature> lstFea;
                // The area filter is built once per pair and reused for every line feature.
                IQueryFilter pAreaQueryFtr = GetQueryFilterSQL(checkAreaClass);
                while (pFeature != null)
                {
                    iCount = iCount + 1;
                    // ShapeCopy gives the spatial filter its own geometry, separate from the
                    // feature's shape.
                    lstFea = this.CheckFeatureValue(pFeature.ShapeCopy, pChkAreaFC, pAreaQueryFtr);
                    // Only whether an intersection exists matters; the matched polygons themselves
                    // are not stored in the error.
                    if (lstFea.Count > 0)
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.ErrorFeatureOID = pFeature.OID;
                        error.ErrorOldOID = pFeature.OID;
                        error.Tag = pFeature;
                        error.ExtendedAttribute = pFeature;
                        error.LayerName = strLineName;
                        error.RelatedLayerName = strAreaName;

                        error.ErrorDescription = string.Format("要素{0}线要素与面要素相交错误", pFeature.OID);
                        // Fills the error's extent from the feature so it can be located later.
                        this.SetErrorExtentKeyValue(ref error, pFeature);
                        this.results.Add(error);
                    }
                    prgArgs.CurrentValue = iCount;
                    this.InvokeProgress(prgArgs);
                    pFeature = pFeatureCursor.NextFeature();
                }
                // The cursor is released at once rather than left to garbage collection; after an
                // exception it is not released.
                if (Marshal.IsComObject(pFeatureCursor)) Marshal.ReleaseComObject(pFeatureCursor);
                return true;
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
        }

        /// <summary>
        /// Returns every feature of pFeatClass that passes pQueryFilter and intersects pGeo. It
        /// first selects the IDs matching the attribute filter and then runs the spatial search
        /// only inside that selection. On an exception it logs and returns whatever it collected so
        /// far, possibly an empty list, and the caller treats that as no intersection.
        /// </summary>
        private List<IFeature> CheckFeatureValue(IGeometry pGeo, IFeatureClass pFeatClass, IQueryFilter pQueryFilter)
        {
            List<IFeature> lstFeatures = new List<IFeature>();
            try
            {
                ISelectionSet pSelectionSet = pFeatClass.Select(pQueryFilter,
                                                                       esriSelectionType.esriSelectionTypeIDSet,
                                                                       esriSelectionOption.esriSelectionOptionNormal,
                                                                       ((IDataset)pFeatClass).Workspace);
                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                pSpatialFilter.Geometry = pGeo;
                pSpatialFilter.GeometryField = pFeatClass.ShapeFieldName;
                // Intersects also matches lines that only touch a polygon's boundary, so touching
                // counts as an error.
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                ICursor pTmpCursor;
                pSelectionSet.Search(pSpatialFilter, false, out pTmpCursor);
                IFeatureCursor pFeatureCursor = (IFeatureCursor)pTmpCursor;
                IFeature pFeature = pFeatureCursor.NextFeature();
                while (pFeature != null)
                {
                    lstFeatures.Add(pFeature);
                    pFeature = pFeatureCursor.NextFeature();
                }
                if (Marshal.IsComObject(pFeatureCursor)) Marshal.ReleaseComObject(pFeatureCursor);
                return lstFeatures;
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
                return lstFeatures;
            }
        }

        /// <summary>
        /// 获取SQL过滤条件
        /// </summary>
        /// <param name="checkClass"></param>
        /// <returns></returns>
        private IQueryFilter GetQueryFilterSQL(CheckClass checkClass)
        {
            // Looks up a where clause in the current check item by this rule and the layer name. A
            // blank result gives a null WhereClause, which selects every row, so a layer with no
            // configured clause is checked in full.
            IQueryFilter pQueryFilter = new QueryFilterClass();
            string tempWhereClause = "";
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                tempWhereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, checkClass.Name);
            }
            if (tempWhereClause.Trim() == "")
            {
                pQueryFilter.WhereClause = null;
                return pQueryFilter;
            }
            pQueryFilter.WhereClause = tempWhereClause;
            return pQueryFilter;
        }
    }
}
