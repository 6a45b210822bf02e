/*
 * Reports line features whose interior meets the interior of a polygon in one or more polygon
 * layers. When MustNotCross is false it instead reports lines that meet no polygon in a layer.
 * CheckParaValid must run before Execute, because it builds the polygon class list that BeginCheck
 * walks. BeginCheck passes each polygon class to CheckFeatureClass, which tests every filtered
 * line with a DE-9IM relation query in CheckFeatureValue and adds CheckError entries to results.
 * For a crossing, GetPointInAreaInterior uses a boundary hit test to choose an endpoint of the
 * overlap that lies inside the polygon, and that point becomes the error location.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.Data.ArcGIS.Utility;
using System.ComponentModel;
using System.Data;
using Valralia.Data.ArcGIS.Model;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线要素不允许穿过面要素(支持输入单个线层和多个面层)
    /// </summary>
    [Serializable]
    public class LineNoCrossArea2 : RuleBase
    {
         
        private CheckClass _checkLine = null;
        /// <summary>
        /// Its CheckClassList supplies the polygon layers; CheckParaValid drops any entry that
        /// cannot be opened or is not a polygon layer.
        /// </summary>
        protected CheckDataset _checkAreaDataset;

        [NonSerialized]
        private IFeatureClass lineFeatureClass = null;
         
        [NonSerialized]
        private IFeatureClass areaFeatureClass = null;

        [NonSerialized]
        private List<IFeatureClass> areaFeatureClassLst = null;

        /*不允许穿过的标识*/
        private bool _mustNotCross = true;

        /// <summary>
        /// 线要素不允许穿过面要素
        /// </summary>
        public LineNoCrossArea2()
        {
            AliasName = "线要素不允许穿过面要素(支持输入单个线层和多个面层)";
            Name = "LineNoCrossArea2";
            helpString = "线要素不允许穿过面要素：如道路线不能伸入房屋面内。";
            category = "拓扑检查规则基类";
        }

        #region properties
        [DescriptionAttribute("需要进行检查的线图层")]
        [DisplayName("线图层")]
        [CategoryAttribute("参数")]
        public CheckClass CheckLine
        {
            get { return _checkLine; }
            set
            {
                // Null is accepted so the property can be cleared, and CheckParaValid then rejects
                // the empty selection. Any non-line layer throws here.
                if (value != null && value.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    throw (new Exception("必须选择线图层"));
                }
                _checkLine = value;
            }
        }

        [DescriptionAttribute("需要进行检查的参照面图层集合")]
        [DisplayName("参照检查的面图层集合")]
        [CategoryAttribute("参数")]
        public CheckDataset CheckAreaDataset
        {
            get
            {
                return this._checkAreaDataset;
            }
            set
            {
                this._checkAreaDataset = value;
            }
        }

        [DescriptionAttribute("关系选项。true:不允许穿过面要素；false:必须穿过面要素")]
        [DisplayName("选项")]
        [CategoryAttribute("参数")]
        public bool MustNotCross
        {
            get 
            { 
                return _mustNotCross;
            }
            set
            {
                _mustNotCross = value;
            }
        }
        #endregion

        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Returns false when the line layer is missing or is not a line layer, when the
            // polygon dataset is empty, or when none of its entries both opens and is a polygon
            // layer. That last case returns without a log message. Entries that fail are logged
            // and skipped.
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (_checkLine == null)
            {
                AddLogMessage("未设置待检查的线图层");
                return false;
            }
            if (_checkLine.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                AddLogMessage("待检查图层不是线图层");
                return false;
            }
            if ((_checkAreaDataset == null) || (_checkAreaDataset.CheckClassList.Count == 0))
            {
                AddLogMessage("未设置待检查的参照面图层");
                return false;
            }

            areaFeatureClassLst = new List<IFeatureClass>();
            IFeatureClass aFeatClass = null;
            foreach(CheckClass aCheckClass in this._checkAreaDataset.CheckClassList)
            {
                aFeatClass = aCheckClass.GetSourceFeatureClass();
                if (aFeatClass == null)
                {
                    this.AddLogMessage("待检数据集中的参照图层：" + aCheckClass.Name + "不存在，无法进行检查！");
                    continue;
                }

                if (aCheckClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    this.AddLogMessage("待检数据集中的参照图层：" + aCheckClass.Name + "不是面图层，无法进行检查！");
                    continue;
                }
                areaFeatureClassLst.Add(aFeatClass);
            }

            if (areaFeatureClassLst.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns> 
        public override bool Execute()
        {
            if(!base.Execute())
            {
                return false;
            }

            // An exception from BeginCheck is logged and turns into false. A failure inside one
            // polygon layer is only logged by CheckFeatureClass and does not stop the remaining
            // layers.
            try
            {
                BeginCheck();
            }
            catch (Exception ex)
            {
                AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 开始检查
        /// </summary>
        private void BeginCheck()
        {
            int iTotalCount = 0;
            int iCount = 0;
            ProgressEventArgs args = new ProgressEventArgs();

            lineFeatureClass = this._checkLine.GetSourceFeatureClass();
            IQueryFilter lineFeatureFilter = null;
            string lineFeatureClassWhereClause = base.GetWhereClause(this,_checkLine.Name);
            if (!String.IsNullOrEmpty(lineFeatureClassWhereClause))
            {
                lineFeatureFilter = new QueryFilterClass();
                lineFeatureFilter.WhereClause = lineFeatureClassWhereClause;
            }
            // The progress total counts each line once per polygon class, since every class
            // rescans all lines: 10 lines and 3 polygon classes give 30. The count uses the same
            // where clause as CheckFeatureClass, so iCount reaches this total when no layer fails.
            iTotalCount = lineFeatureClass.FeatureCount(lineFeatureFilter) * areaFeatureClassLst.Count;
            args.Count = iTotalCount;
            TotalCount = iTotalCount;
            for (int i = 0; i < areaFeatureClassLst.Count; i++)
            {
                this.areaFeatureClass = this.areaFeatureClassLst[i];
                // iCount is passed by reference so the progress keeps rising across polygon
                // classes instead of restarting for each one.
                if (!CheckFeatureClass(lineFeatureClass, areaFeatureClass, args, ref iCount))
                {
                    AddLogMessage("待检查图层:" + ((IDataset)lineFeatureClass).Name + "检查出错！");
                }
            }
            
             
            return;
        }

        /// <summary>
        /// 检查图层的要素
        /// </summary>
        /// <param name="featClass"></param>
        /// <returns></returns>
        private bool CheckFeatureClass(IFeatureClass featClass, IFeatureClass areaFeatClass, 
            ProgressEventArgs prgArgs, ref int iCount)
        {
            // Returns false only when an exception is thrown, after logging it. Errors added
            // before the exception stay in results.
            try
            {
                IQueryFilter pQueryFilter = null;
                string sWhereClause = base.GetWhereClause(this,_checkLine.Name);
                if (!String.IsNullOrEmpty(sWhereClause))
                {
                    pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = sWhereClause;
                }

                // 在图层中查找符合条件的目标要素
                IFeatureCursor pFeatureCursor = featClass.Search(pQueryFilter, false);

                IFeature pFeature = pFeatureCursor.NextFeature();
                string freatClassName = ((IDataset)featClass).Name;
                string areaFeatClassName = ((IDataset)areaFeatClass).Name;

                List<IFeature> pFeaturels = null;
                IFeature pfLSt = null;
                string strMsg = string.Empty;
                while (pFeature != null)
                {
                    iCount = iCount + 1;
                    // Passing true selects the interior-intersects pattern, so a line that only
                    // touches a polygon's boundary is not returned.
                    pFeaturels = CheckFeatureValue(pFeature.ShapeCopy, areaFeatClass, true);
                    if (pFeaturels.Count > 0 && _mustNotCross == true)
                    {
                        // One error is added for each polygon the line crosses, so a line through
                        // three houses yields three errors.
                        for (int msgCount = 0; msgCount < pFeaturels.Count; msgCount++)
                        {
                            pfLSt= pFeaturels[msgCount];
                            CheckError csErr = new CheckError();
                            csErr.Rule = this;
                            csErr.ErrorFeatureOID = pFeature.OID;
                            csErr.ErrorOldOID = pFeature.OID;
                            csErr.Tag = pFeature;
                            csErr.LayerName = freatClassName;
                            csErr.RelatedLayerName = areaFeatClassName;

                            // 设置定位信息 
                            strMsg = string.Format("线图层[{0}]的要素{1}穿过面图层[{2}]的面要素{3}",
                                featClass.AliasName, pFeature.OID, areaFeatClass.AliasName, pfLSt.OID);
                            csErr.ErrorDescription = strMsg;

                            csErr.ErrLocation = new ErrorLocation();

                            // 设置定位信息                        
                            csErr.ErrLocation.LocationPoints = GetPointInAreaInterior(pFeature, pfLSt);

                            results.Add(csErr);
                        } 
                    }
                    else if (pFeaturels.Count == 0 && _mustNotCross == false)
                    {
                        // In must-cross mode the test runs per polygon layer. A line that crosses
                        // a polygon in one layer but none in another still gets an error for the
                        // other layer, and that error has no location points.
                        CheckError csErr = new CheckError();
                        csErr.Rule = this;
                        csErr.ErrorFeatureOID = pFeature.OID;
                        csErr.ErrorOldOID = pFeature.OID;
                        csErr.Tag = pFeature;
                        csErr.LayerName = freatClassName;
                        csErr.RelatedLayerName = areaFeatClassName;
                        // 设置定位信息 
                        strMsg = string.Format("线图层[{0}]的要素{1}没有穿过面图层[{2}]的任何面要素",
                            featClass.AliasName, pFeature.OID, areaFeatClass.AliasName);
                        csErr.ErrorDescription = strMsg;
                        results.Add(csErr);

                    }
                    // Progress is reported after every line, using the running count across all
                    // layers.
                    prgArgs.CurrentValue = iCount;
                    InvokeProgress(prgArgs);
                    
                    pFeature = pFeatureCursor.NextFeature();
                }
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureCursor);

                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

 

        /// <summary>
        /// 检查要素是否满足条件
        /// </summary>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        private List<IFeature> CheckFeatureValue(IGeometry pGeo, IFeatureClass pFeatClass, bool must)
        {

            // Returns the polygons in pFeatClass, filtered by that layer's where clause, whose
            // relation to pGeo matches the DE-9IM pattern. On an exception it logs and returns the
            // features found so far, which the caller reads as fewer crossings.
            List<IFeature> pFeaturels = new List<IFeature>();

            try
            {
                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                pSpatialFilter.Geometry = pGeo;
                pSpatialFilter.GeometryField = pFeatClass.ShapeFieldName;
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelRelation;
                if (must)
                {
                    // The pattern T******** requires the interiors of the line and the polygon to
                    // intersect.
                    pSpatialFilter.SpatialRelDescription = "T********";
                }
                else
                { 
                    // The pattern FF*FF**** requires the interior and the boundary of pGeo to miss
                    // both the interior and the boundary of the polygon, which means the two
                    // geometries are disjoint.
                    pSpatialFilter.SpatialRelDescription = "FF*FF****";
                }


                string sWhereClause = base.GetWhereClause(this,((IDataset)pFeatClass).Name);
                if (!String.IsNullOrEmpty(sWhereClause))
                {
                    pSpatialFilter.WhereClause = sWhereClause;
                }

                // Uses a non-recycling cursor because the returned list keeps every feature
                // object; with recycling, all entries would be the same reused feature.
                IFeatureCursor pFeatureCursor = pFeatClass.Search(pSpatialFilter, false);

                IFeature pFeature = pFeatureCursor.NextFeature();
                while (pFeature != null)
                {
                    pFeaturels.Add(pFeature);
                    pFeature = pFeatureCursor.NextFeature();
                }
                   
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureCursor);
                return pFeaturels;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return pFeaturels;

            }
        }

        /// <summary>
        /// 检查要素是否满足条件
        /// </summary>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        private bool CheckFeatureValue(IGeometry pGeo, IFeatureClass pFeatClass)
        {

            // Returns true when no feature of pFeatClass intersects pGeo. It returns false at the
            // first intersecting feature or on an exception, and it applies no where clause.
            List<IFeature> pFeaturels = new List<IFeature>();

            try
            {
                ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                pSpatialFilter.Geometry = pGeo;
                pSpatialFilter.GeometryField = pFeatClass.ShapeFieldName;
                pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;


                IFeatureCursor pFeatureCursor = pFeatClass.Search(pSpatialFilter, false);

                IFeature pFeature = pFeatureCursor.NextFeature();
                if (pFeature != null)
                {
                    return false;

                }
                if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatureCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatureCursor);
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;

            }
        }


        /// <summary>
        /// 获取相交之后的几何体所在的点
        /// </summary>
        /// <param name="pLineFeature"></param>
        /// <param name="pAreaFeature"></param>
        /// <returns></returns>
        private List<string> GetPointInAreaInterior(IFeature pLineFeature, IFeature pAreaFeature)
        {
            // Returns at most one "x,y" string: the overlap's start point if it is not within
            // 0.0001 of the polygon boundary, otherwise its end point if that one is not. Example:
            // a road that enters a house and stops inside overlaps from the wall to the road's
            // end, so the end point is returned. If both ends of the overlap lie on the boundary,
            // or an exception occurs, the list is empty.
            List<string> pStrlst = new List<string>();
            try
            {
                ITopologicalOperator pTopoOpt = (ITopologicalOperator)pLineFeature.ShapeCopy;
                // Requesting a one-dimensional intersection gives the part of the line that lies
                // within the polygon.
                IGeometry pInterectGeo = pTopoOpt.Intersect(pAreaFeature.ShapeCopy, esriGeometryDimension.esriGeometry1Dimension);

                if (pInterectGeo.GeometryType == esriGeometryType.esriGeometryPoint)
                {
 
                }
                else if (pInterectGeo.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    IPolyline pPolylien = (IPolyline)pInterectGeo;
                    IPolygon pPolygon = (IPolygon)pAreaFeature.ShapeCopy;
                    if (!IsLineEndPointInAreaBoundy(pPolygon, pPolylien.FromPoint, 0.0001))
                    {
                        string x = pPolylien.FromPoint.X.ToString() + "," + pPolylien.FromPoint.Y.ToString();
                        pStrlst.Add(x);
                    }
                    else if (!IsLineEndPointInAreaBoundy(pPolygon, pPolylien.ToPoint, 0.0001))
                    {
                        string x = pPolylien.ToPoint.X.ToString() + "," + pPolylien.ToPoint.Y.ToString();
                        pStrlst.Add(x);
                    }
                   
                }
               
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
           return pStrlst;
        }

        /// <summary>
        /// 判断相交之后的Line的端点是否在面的边界上
        /// </summary> 
        private bool IsLineEndPointInAreaBoundy(IPolygon polygon, IPoint queryPoint, double searchRadius)
        { 
            // Returns true when the polygon boundary lies within searchRadius of queryPoint, using
            // IHitTest restricted to boundary parts. Only the boolean result reaches the caller;
            // the distance, part, segment and side outputs stay local.
            double d = 0;
            int hitPartIndex =0;
            int hitSegIndex =0;
            bool bRightSide =false;
            IHitTest hitTest= (IHitTest)polygon;
            return hitTest.HitTest(queryPoint, searchRadius, esriGeometryHitPartType.esriGeometryPartBoundary, 
                queryPoint,ref d, ref hitPartIndex, ref hitSegIndex, ref bRightSide);
        }

        private bool IsLineEndPointInAreaBoundy2(IPolygon polygon, IPoint queryPoint, double searchRadius)
        {
            // Does the same test by distance: it returns true only when the distance from
            // queryPoint to the polygon boundary is strictly less than searchRadius, so a point
            // exactly searchRadius away counts as off the boundary.
            IGeometry geoPolygon = polygon;
            ITopologicalOperator topo = geoPolygon as ITopologicalOperator;
            IGeometry geometryBoundary = topo.Boundary;
            IProximityOperator proxiOpera = queryPoint as IProximityOperator;

            double distance = proxiOpera.ReturnDistance(geometryBoundary);
            if (distance < searchRadius)
                return true;
            else
                return false;
        }
         
 




    }
}
