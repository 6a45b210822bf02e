/*
 * Checks which way ridge-like line features face by comparing them with contours in the same line
 * layer. Execute selects the features whose code field value is in the filter dictionary and reads
 * each one's first two vertices. From the second vertex it casts a probe to the right of the
 * direction of travel, perpendicular to the first segment. Contours crossed by the probe (features
 * whose code is outside the dictionary) are ordered by distance from that vertex, and the feature
 * is reported when elevation rises away from it. The probe length starts at the buffer distance
 * and doubles whenever fewer than two contours are hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerCore.Rules.DLG.TopologyRule.Interact
{
    /// <summary>
    /// 功能：判断坎等地物的方向<br/>
    /// </summary>
    [Serializable]
    public class DirectionOfRidge : RuleBase
    {        
        /// <summary>
        /// One line layer holds both the checked features and the contours they are compared with.
        /// CheckParaValid rejects any other layer type.
        /// </summary>
        private CheckClass _contourLineLayer = null; //等高线图层

        /// <summary>
        /// Probe length beyond the second vertex, in the layer's coordinate units. Execute doubles
        /// this field in place while searching and then writes back the saved value.
        /// </summary>
        private double _contourValue = 0;//缓冲距离

        /// <summary>
        /// Field read from each crossed contour as its elevation. Contours whose value is 0,
        /// infinite or NaN are left out of the comparison.
        /// </summary>
        CheckField _contourValueField = null; //高程字段

        /// <summary>
        /// Code field that splits the layer into two groups: features whose value is in the
        /// dictionary are checked, and all other features are contours.
        /// </summary>
        private CheckField _gbField = null;//国标码字段

        /// <summary>
        /// The entries of Values.Values are the codes of the features to be checked.
        /// </summary>
        EnumValues _dictionary = null;//字典

        public DirectionOfRidge()
        {
            this.name = "DirectionOfRidge";
            this.category = "拓扑检查规则";
            this.aliasName = "判断坎等地物的方向";
            this.helpString = "判断坎等地物的方向";
        }

        [System.ComponentModel.DisplayName("等高线")]
        [System.ComponentModel.Description("等高线图层")]
        [System.ComponentModel.Category("参数")]
        public CheckClass ContourLineLayer
        {
            get
            {
                return _contourLineLayer;
            }
            set
            {
                _contourLineLayer = value;
            }
        }

        #region 缓冲距离
        
        [System.ComponentModel.DisplayName("缓冲距离(米)")]
        [System.ComponentModel.Description("缓冲距离，用于查找相对应等高线半径。")]
        [System.ComponentModel.Category("参数")]
        public double ContourValue
        {
            get
            {
                return _contourValue;
            }
            set
            {
                // Zero or negative input only shows a message and keeps the previous value. The
                // field therefore stays at its default of 0 until a positive value is set.
                if(value <= 0)
                {
                    DevMessageUtil.ShowMessageDialog("缓冲距离必须大于0");
                    return;
                }
                _contourValue = value;
            }
        }

        #endregion

        #region 高程字段
        /// <summary>
        /// 高程字段
        /// </summary>
        [System.ComponentModel.DisplayName("高程字段")]
        [System.ComponentModel.Description("高程字段")]
        [System.ComponentModel.Category("参数")]
        public CheckField ContourValueField
        {
            get
            {
                return _contourValueField;
            }
            set
            {
                _contourValueField = value;
            }
        }
        #endregion

        #region 国标码字段
        /// <summary>
        /// 国标码字段
        /// </summary>
        [System.ComponentModel.Description("国标码字段,支持数字格式和文本格式")]
        [System.ComponentModel.DisplayName("国标码字段")]
        [System.ComponentModel.Category("参数")]
        public CheckField GBField
        {
            get
            {
                return _gbField;
            }
            set
            {
                // Only string and numeric field types are accepted, because Execute quotes string
                // codes and writes numeric codes bare. Any other type shows a message and the
                // previous field is kept.
                if (value.FieldType != enumFieldType.FieldTypeString
                    && value.FieldType != enumFieldType.FieldTypeDouble
                    && value.FieldType != enumFieldType.FieldTypeFloat
                    && value.FieldType != enumFieldType.FieldTypeLong
                    && value.FieldType != enumFieldType.FieldTypeShort
                    )
                {
                    DevMessageUtil.ShowMessageDialog("国标码字段类型不合理");
                    return;
                }
                _gbField = value;
            }
        }
        #endregion

        #region 国标码过滤字典
        /// <summary>
        /// 国标码字典
        /// </summary>
        [System.ComponentModel.DisplayName("国标码过滤字典")]
        [System.ComponentModel.Description("国标码过滤字典")]
        [System.ComponentModel.Category("参数")]
        public EnumValues Dictionary
        {
            get
            {
                return _dictionary;
            }
            set
            {
                _dictionary = value;
            }
        }
        #endregion
        /// <summary>
        /// 检查参数是否有效
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // Execute also reads GBField and Dictionary, so both must be set before it runs.
            if (_contourLineLayer == null || _contourValueField == null )
            {
                return false;
            }
            if (_contourLineLayer.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 规则执行
        /// </summary>
        /// <returns>规则执行是否成功</returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            IFeatureClass pLineContourLayer = this._contourLineLayer.GetSourceFeatureClass();
            IQueryFilter pFilter = new QueryFilterClass();

            #region 根据字典过滤出等值点
            string strWhereClause = string.Empty;
            // Builds the comma-separated IN list. For a text field each code is quoted, with
            // embedded single quotes doubled. For a numeric field only codes that parse as
            // invariant-culture numbers are kept, and they are written as given. Example: on a
            // long field the codes "12" and "ab" give "12,".
            foreach (string Gb in _dictionary.Values.Values)
            {
                if (_gbField.FieldType == enumFieldType.FieldTypeString)
                {
                    strWhereClause += string.Format("'{0}',", (Gb ?? string.Empty).Replace("'", "''"));
                }
                else
                {
                    double gbNumber;
                    if (double.TryParse(Gb, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out gbNumber))
                    {
                        strWhereClause += string.Format("{0},", Gb);
                    }
                }
            }
            #endregion

            // Removes the comma that each entry leaves at the end.
            strWhereClause = strWhereClause.Trim(',');

            pFilter.WhereClause = this._gbField.Name + "  in (" + strWhereClause + ")";


            // The same list negated. It selects the contours the probe is tested against, so
            // checked features never count as hits.
            string strWhereClause1 = this._gbField.Name + " not in (" + strWhereClause + ")";

            // This count only sets TotalCount and the progress total. The recycling cursor below
            // then walks the same selection, and each feature is used before the next NextFeature
            // call.
            int iCount = pLineContourLayer.FeatureCount(pFilter);
            TotalCount = iCount;

            IFeatureCursor pCursor = pLineContourLayer.Search(pFilter, true);
            IFeature modifyFeature = null;

            ProgressEventArgs progressArgs = new ProgressEventArgs();
            progressArgs.Count = iCount;

            // Stops with failure when the elevation field is not present in the layer.
            int iLayerFieldIndex = pLineContourLayer.Fields.FindField(this._contourValueField.Name);
            if (iLayerFieldIndex == -1)
            {
                return false;
            }
            modifyFeature = pCursor.NextFeature();
            int iFeatureCount = 0;

            //容差先保存
            double tempContourValue = this._contourValue;

            while (modifyFeature != null)
            {

                try
                {
                    int id = modifyFeature.OID;
                    iFeatureCount++;
                    progressArgs.CurrentValue = iFeatureCount;
                    progressArgs.Message = "正在检查:第" + iFeatureCount + "/" + iCount + "条记录";
                    InvokeProgress(progressArgs);

                    IGeometry pGeo = modifyFeature.Shape;
                    IPointCollection lnPointsCol = pGeo as IPointCollection;
                    IPoint fromPoint = null, toPoint = null;
                    // Keeps only vertex 0 as fromPoint and vertex 1 as toPoint. The probe is
                    // anchored at vertex 1 and takes its direction from the first segment alone.
                    for (int iPointIndex = 0; iPointIndex < lnPointsCol.PointCount; iPointIndex++)
                    {
                        if (iPointIndex == 0)
                        {
                            fromPoint = lnPointsCol.get_Point(iPointIndex);
                        }
                        if (iPointIndex == 1)
                        {
                            toPoint = lnPointsCol.get_Point(iPointIndex);
                            break;
                        }
                    }

                    int iCurIntersectCount = 0;

                    // distValue maps the distance from vertex 1 to each accepted contour crossing
                    // onto that contour's elevation. listValue holds the same distances so they
                    // can be sorted nearest first. Both are built once per checked feature.
                    Dictionary<double, double> distValue = new Dictionary<double,double>();
                    List<double> listValue = new List<double>();

                    // Repeats until the probe crosses at least two contour features, and each miss
                    // doubles the probe length. The enlarged length carries over to the following
                    // features and is reset only after the whole scan, or when doubling can no
                    // longer grow it.
                    while (iCurIntersectCount < 2)
                    {

                        ILine destLine = new LineClass();
                        destLine.PutCoords(toPoint, fromPoint);
                        // 计算方向翻转
                        double dx, dy, xc, yc;
                        // Rotates the vector from vertex 1 back to vertex 0 by -90 degrees. With
                        // cos ≈ 0 and sin = -1, (a, b) becomes (b, -a). Example: vertex 0 at (0,0)
                        // and vertex 1 at (10,0) give (-10,0), which becomes (0,10), so tempPt is
                        // (10,10).
                        xc = (fromPoint.X - toPoint.X) * System.Math.Cos(-System.Math.PI / 2.0) -
                                        (fromPoint.Y - toPoint.Y) * System.Math.Sin(-System.Math.PI / 2.0);
                        yc = (fromPoint.X - toPoint.X) * System.Math.Sin(-System.Math.PI / 2.0) +
                                       (fromPoint.Y - toPoint.Y) * System.Math.Cos(-System.Math.PI / 2.0);
                        
                        dx = toPoint.X + xc;
                        dy = toPoint.Y + yc;
                        IPoint tempPt = new PointClass();
                        tempPt.PutCoords(dx, dy);
                        destLine.PutCoords(toPoint, tempPt);

                        // Starts at tempPt and walks toward vertex 1 for the segment length plus
                        // the probe length. The probe therefore ends that far beyond vertex 1 on
                        // the side away from tempPt, to the right of the travel direction.
                        // Continuing the example with a probe length of 5: L = 10, X = 15*0/10+10
                        // = 10, Y = 15*(0-10)/10+10 = -5. The probe runs from (10,0) to (10,-5).
                        double probeEndX = (destLine.Length + this._contourValue) * (destLine.FromPoint.X - destLine.ToPoint.X) / destLine.Length + destLine.ToPoint.X;
                        double probeEndY = (destLine.Length + this._contourValue) * (destLine.FromPoint.Y - destLine.ToPoint.Y) / destLine.Length + destLine.ToPoint.Y;
                        // The probe end is kept in its own point, so a retry builds its probe
                        // from the first vertex again.
                        IPoint probeEnd = new PointClass();
                        probeEnd.PutCoords(probeEndX, probeEndY);

                        destLine.PutCoords(toPoint, probeEnd);

                        destLine.SpatialReference = pGeo.SpatialReference;
                        ISpatialFilter pSpatialFilter = new SpatialFilterClass();

                        // The spatial filter is given a polyline built from the two probe ends.
                        // Type.Missing leaves the insert position unspecified, so each point is
                        // appended.
                        IPointCollection destPntCol = new PolylineClass();
                        object missing = Type.Missing;
                        object missing2 = Type.Missing;
                        destPntCol.AddPoint(destLine.FromPoint, ref missing,ref missing2);
                        destPntCol.AddPoint(destLine.ToPoint, ref missing,ref missing2);
                        IPolyline pline = destPntCol as IPolyline;
                        IGeometry line = pline as IGeometry;

                        pSpatialFilter.Geometry = line;
                        // Only contours that intersect the probe are counted; features whose code
                        // is in the dictionary are excluded.
                        pSpatialFilter.WhereClause = strWhereClause1;

                        pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                                               
                        iCurIntersectCount = pLineContourLayer.FeatureCount(pSpatialFilter);
                       
                        // With two or more hits, each crossed contour contributes its elevation
                        // and its crossing distance from vertex 1.
                        if (iCurIntersectCount >= 2)
                        {
                            //修改方向
                             IFeatureCursor pSearchCursor =
                            pLineContourLayer.Search(pSpatialFilter, false);
                            IFeature pNextFeature = pSearchCursor.NextFeature();
                            while (pNextFeature != null)
                            {
                                int nextFeaLayerFieldIndex = 
                                    pNextFeature.Fields.FindField(this._contourValueField.Name);
                                double nextFeaGbMa = 
                                    System.Convert.ToDouble(pNextFeature.get_Value(nextFeaLayerFieldIndex)); 
                                double temp_Intersect = -1;
                                // The crossing comes back as a single point or as a point
                                // collection. For several crossings the one nearest vertex 1 is
                                // used. When there is no 0-dimensional result the distance stays
                                // -1.
                                object obj_temp = FindIntersection(pline as ITopologicalOperator, pNextFeature.Shape as ITopologicalOperator);
                                if (obj_temp is IPoint)
                                {
                                    temp_Intersect = GetDistance(toPoint, obj_temp as IPoint);
                                }
                                else if (obj_temp is IPointCollection)
                                {
                                    temp_Intersect = GetDistance(toPoint, obj_temp as IPointCollection);
                                }


                                if (distValue.ContainsKey(nextFeaGbMa))
                                {
                                    pNextFeature = pSearchCursor.NextFeature();
                                    continue;
                                }
                                else if (nextFeaGbMa == 0)
                                {
                                    // A contour with elevation 0 is left out of the comparison.
                                    pNextFeature = pSearchCursor.NextFeature();
                                    continue;
                                }
                                else if (double.IsNegativeInfinity(nextFeaGbMa) || double.IsInfinity(nextFeaGbMa)
                                    || double.IsPositiveInfinity(nextFeaGbMa) || double.IsNaN(nextFeaGbMa))
                                {
                                    // Infinite or NaN elevations are left out as well.
                                    pNextFeature = pSearchCursor.NextFeature();
                                    continue;
                                }

                                // Dictionary.Add throws when the same distance is already present.
                                // That throw ends this feature through the outer catch.
                                distValue.Add(temp_Intersect, nextFeaGbMa);
                                listValue.Add(temp_Intersect);
                                pNextFeature = pSearchCursor.NextFeature();
                            }

                            ComReleaser.ReleaseCOMObject(pSearchCursor);

                            // Sorting puts the nearest crossing first, so listValue[0], [1] and
                            // [2] are the keys of the three nearest contours in distValue.
                            listValue.Sort();
                            
                            // With fewer than two usable contours the feature gets no result. The
                            // hit count already meets the loop condition, so there is no retry.
                            if (distValue.Count >= 2)
                            {
                                // When the two nearest contours share an elevation, the third
                                // nearest decides. With only two contours there is no result.
                                // Example: elevations 100, 100, 105 by distance report the
                                // feature; 100, 100, 95 do not.
                                if (distValue[listValue[0]] == distValue[listValue[1]])
                                {
                                    if (distValue.Count > 2)
                                    {
                                        if (distValue[listValue[0]] < distValue[listValue[2]])
                                        {        
                                            CheckError error = new CheckError();
                                            error.ErrorDescription = string.Format("ID为{0}的地物朝向错误", modifyFeature.OID.ToString());
                                            error.ErrorFeatureOID = modifyFeature.OID;
                                            error.ErrorOldOID = modifyFeature.OID;
                                            error.LayerName = _contourLineLayer.Name;
                                            error.Rule = this;
                                            results.Add(error);
                                        }
                                    }
                                }
                                else if (distValue[listValue[0]] < distValue[listValue[1]])
                                {
                                    // Elevation rising from the nearest contour to the second one
                                    // on the probe side reports the feature. Example: 100 then 105
                                    // is reported, 105 then 100 is not.
                                    CheckError error = new CheckError();
                                    error.ErrorDescription = string.Format("ID为{0}的地物朝向错误", modifyFeature.OID.ToString());
                                    error.ErrorFeatureOID = modifyFeature.OID;
                                    error.ErrorOldOID = modifyFeature.OID;
                                    error.LayerName = _contourLineLayer.Name;
                                    error.Rule = this;
                                    results.Add(error);
                                }

                            }
                        }
                        else
                        {
                            // No hit at this length, so double it and retry: 5, 10, 20 and so on.
                            // A length that doubling cannot grow ends the search for this feature.
                            this._contourValue +=this._contourValue;
                            if (this._contourValue <= 0 || double.IsInfinity(this._contourValue))
                            {
                                this._contourValue = tempContourValue;
                                break;
                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    // A failure on one feature is logged and the scan continues with the next one.
                    // The probe length keeps whatever doubling it had reached.
                    LogHelper.Error.Append(ex);
                }

                modifyFeature = pCursor.NextFeature();
            }
            ComReleaser.ReleaseCOMObject(pCursor);

            this._contourValue = tempContourValue;

            return true;
        }

        #region 获取两条线的交点

        /// <summary>
        /// Intersects the probe with a contour as 0-dimensional geometry. It returns an IPoint, a
        /// multipoint as an IPointCollection, or null for any other result, and callers test the
        /// type with "is".
        /// </summary>
        private object FindIntersection(ITopologicalOperator pLines1, ITopologicalOperator plines2)
        {
            IGeometry pLine = pLines1.Intersect(plines2 as IGeometry, esriGeometryDimension.esriGeometry0Dimension);
            if (pLine is IPoint)
            {
                IPoint _interPoint = pLine as IPoint;
                return _interPoint;
            }
            else if (pLine is IMultipoint)
            {
                IMultipoint _interMPoint = pLine as IMultipoint;
                IPointCollection _interMultipoint = _interMPoint as IPointCollection;
                return _interMultipoint;
            }
            return null;
        }

        #endregion

        #region 两点间的距离
                
        /// <summary>
        /// Returns the length of the segment between the two points, or -1 when either point is
        /// null.
        /// </summary>
        private double GetDistance(IPoint pt1, IPoint pt2)
        {
            if (pt1 != null && pt2 != null)
            {
                ILine line1 = new LineClass();
                line1.PutCoords(pt1, pt2);
                return line1.Length;
            }
            return -1;
        }

        #region 获取某个点到点集的最小距离

        /// <summary>
        /// Returns the minimum distance from pt1 to the collection's points, starting from the
        /// first point's distance. It returns -1 for a null argument or an empty collection.
        /// Example: distances 7 and 3 give 3.
        /// </summary>
        private double GetDistance(IPoint pt1, IPointCollection pts)
        {
            double dMinDis = -1;
            if (pt1 != null && pts != null)
            {
                for (int ai = 0; ai < pts.PointCount; ai++)
                {
                    if (ai == 0)
                    {
                        IPoint pt2 = pts.get_Point(ai);
                        double cc = GetDistance(pt1, pt2);
                        dMinDis = cc;
                    }
                    else
                    {
                        IPoint pt2 = pts.get_Point(ai);
                        double cc = GetDistance(pt1, pt2);
                        if (cc < dMinDis)
                            dMinDis = cc;
                    }
                }
            }
            return dMinDis;
        }

        #endregion

        #endregion

    }
}
