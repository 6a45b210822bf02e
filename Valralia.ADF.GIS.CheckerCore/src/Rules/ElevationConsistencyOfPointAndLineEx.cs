/*
 * Flags elevation points whose stored height disagrees with the contour lines around them.
 * CheckParaValid resolves the point and contour feature classes from the two configured fields
 * and, when no positive contour interval is set, takes one from a per-workspace table or computes
 * it. Execute then builds a TIN from the contour features, saves and reopens it, and
 * CheckLayerByTin walks the selected points, asking CheckPointByTin whether each stored height
 * lies in an interval band around the TIN surface height there. Each failing point becomes a
 * CheckError in results. The feature classes sit in non-serialized fields, so CheckParaValid has
 * to run on an instance before Execute can use them.
 */
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Valralia.ADF.GIS.CheckerCore.Utility.Units;
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class ElevationConsistencyOfPointAndLineEx:RuleBase
    {
        protected CheckField pointElevationField;
        protected CheckField lineElevationField;
        protected CheckClass terlClass;
        protected CheckClass terpClass;

        /// <summary>
        /// Contour interval that sets the width of the height band in CheckPointByTin; a value of
        /// zero or below makes CheckParaValid look it up or compute it.
        /// </summary>
        private double elevDist;
        /// <summary>
        /// Not saved with the rule; CheckParaValid fills it from the point field's CheckClass each
        /// time the rule is validated.
        /// </summary>
        [NonSerialized]
        private IFeatureClass terpFeatureClass;
        /// <summary>
        /// Filled by CheckParaValid from the contour field's CheckClass; Execute,
        /// CreateTinByAeInterface and CheckPointByTin all read it.
        /// </summary>
        [NonSerialized]
        private IFeatureClass terlFeatureClass;

        public ElevationConsistencyOfPointAndLineEx()
        {
            category = "图形检查规则";
            name = "ElevationConsistencyOfPointAndLineEx";
            aliasName = "高程点和等高线点线矛盾检查(自动获取等高距)";
            helpString = "利用等高线层检查高程点的正确性（假设等高线正确），两条高程线之间的等高点值必须介于两条等高线高程值之间。";
        }

        [System.ComponentModel.Description("请选择高程点图层中的高程值字段")]
        [System.ComponentModel.DisplayName("待检查的高程点图层中的高程值字段")]
        [System.ComponentModel.Category("参数")]
        public CheckField PointElevationField
        {
            get { return pointElevationField; }
            set { pointElevationField = value; }
        }
        [System.ComponentModel.DisplayName("参照检查的等高线图层中的高程值字段")]
        [System.ComponentModel.Description("请选择等高线图层中的高程值字段")]
        [System.ComponentModel.Category("参数")]
        public CheckField LineElevationField
        {
            get { return lineElevationField; }
            set { lineElevationField = value; }
        }

        /// <summary>
        /// Hidden from the property grid, so it normally stays at zero and gets filled in
        /// automatically during validation.
        /// </summary>
        [System.ComponentModel.DisplayName("等高距")]
        [System.ComponentModel.Description("设置等高距")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("参数")]
        public double ElevDist
        {
            get
            {
                return elevDist;
            }
            set
            {
                elevDist = value;
            }
        }

 
        /// <summary>
        /// 参数有效性检查
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Base validation runs first, and any failure there ends validation before this rule's
            // own checks.
            if (!base.CheckParaValid())
            {
                return false;
            }
            #region 参数有效性判断
            if (pointElevationField == null)
            {
                AddLogMessage(string.Format("未设置待检查的高程点图层中的高程值字段!"));
                return false;
            }
            // The layer to check is not configured separately; it always comes from the field's
            // own CheckClass.
            this.terpClass = pointElevationField.CheckClass;
            if (terpClass == null)
            {
                AddLogMessage(string.Format("未设置待检查的高程点图层！"));
                return false;
            }
            terpFeatureClass = terpClass.GetSourceFeatureClass();
            if (terpFeatureClass == null)
            {
                AddLogMessage(string.Format("打开待检查的高程点图层：{0}失败！", terpClass.Name));
                return false;
            }

            if (lineElevationField == null)
            {
                AddLogMessage(string.Format("未设置参照检查的等高线图层中的高程值字段!"));
                return false;
            }
            this.terlClass = lineElevationField.CheckClass;
            if (terlClass == null)
            {
                AddLogMessage(string.Format("未设置参照检查的等高线图层！"));
                return false;
            }
            terlFeatureClass = terlClass.GetSourceFeatureClass();
            if (terlFeatureClass == null)
            {
                AddLogMessage(string.Format("打开参照的等高线图层：{0}失败！", terlClass.Name));
                return false;
            }

            // Lookup only happens when no positive interval is set, so a value set in code or
            // already found earlier is kept as it is.
            if (elevDist <= 0)
            {
                IDataset ds = terlFeatureClass as IDataset;
                // The table key is the workspace file name without its extension; for example, a
                // workspace path ending in sheet01.gdb gives the key sheet01.
                string wkName = System.IO.Path.GetFileNameWithoutExtension(ds.Workspace.PathName);
               Dictionary<string, double> dic= CommonUtility.GetElvateDist();
               if (dic.ContainsKey(wkName))
               {
                   // A table entry wins over computing the interval, and its value is only checked
                   // at the positive test below.
                   dic.TryGetValue(wkName, out elevDist);
               }
                else
                {
                    // Falls back to computing the interval from the contour heights in
                    // lineElevationField; a failure is logged and stops validation.
                    if (!CommonUtil.GetElevDist(terlFeatureClass, lineElevationField.Name, ref elevDist))
                    {
                        string log = string.Format("自动计算图层{0}的等高距失败!", terlFeatureClass.AliasName);
                        AddLogMessage(log);
                        return false;
                    }
                }               
                // Catches a zero or negative interval from either source, because the band in
                // CheckPointByTin would make no sense with it.
                if (elevDist <= 0)
                {
                    AddLogMessage("等高距需设置为大于0的数！");
                    return false;
                }
            }
            
            #endregion
            return true;
        }

        /// <summary>
        /// 检查逻辑
        /// </summary>
        /// <returns>检查通过返回true,否则返回false</returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            // Existing entries in results are kept; this run only appends new errors to them.
            if (results == null)
            {
                results = new List<CheckError>();
            }
            try
            {
                ITin tin = null;
                //第一步，构建TIN
                tin = CreateTinByAeInterface(terlFeatureClass, lineElevationField.GetSourceField());
                if (tin == null)
                {
                    AddLogMessage("检查出现异常,原因：构建Tin失败！");
                    return false;
                }
                //第二步，按照高程点图层中的点遍历Tin
                if (!CheckLayerByTin(terpFeatureClass, tin))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通过AE接口构建高程TIN
        /// </summary>
        /// <param name="terpFClass"></param>
        /// <param name="heightFld"></param>
        /// <returns></returns>
        private ITin CreateTinByAeInterface(IFeatureClass terpFClass, IField heightFld)
        {
            string tableName = (terpFClass as IDataset).Name;
            // Uses the rule's configured filter for this table, and falls back to height greater
            // than zero when none is set; a field named ELEV gives "ELEV> 0.0", which leaves zero
            // and negative heights out of the TIN.
            string whereCaluse = GetWhereClause(this, tableName);

            IQueryFilter qFilter = new QueryFilterClass();
            if (string.IsNullOrEmpty(whereCaluse))
            {
                whereCaluse = heightFld.Name + "> 0.0";
            }
            qFilter.WhereClause = whereCaluse;
            // TotalCount reflects the contour features that feed the TIN, not the points that get
            // checked.
            TotalCount = terpFClass.FeatureCount(qFilter);

            // The TIN file lives in the current task's work path, created if missing, and each run
            // overwrites the same file.
            string pathStr = ApplicationUtility.CurrentRuntime.CurrentTask.WorkPath;
            if (!Directory.Exists(pathStr))
            {
                SystemPathUtility.CreateDirectory(pathStr);
            }
            string tinFilePath = pathStr + "\\Tin_TERL.";

            IEnvelope tinExtent = null;
            IGeoDataset pGeodata = terpFClass as IGeoDataset;
            if (tinExtent == null)
            {
                // The TIN covers the full extent of the contour feature class.
                tinExtent = pGeodata.Extent;
            }
            else
            {
                IEnvelope env = pGeodata.Extent;
                env.Project(tinExtent.SpatialReference);
                tinExtent.Union(env);
            }

            ITinEdit tinEdit = new TinClass();
            tinEdit.InitNew(tinExtent);

            object useShapeZ = false;
            // The ref object tells whether heights come from the shapes' Z values; false takes
            // them from heightFld.
            tinEdit.AddFromFeatureClass(terpFClass, qFilter, heightFld, null, esriTinSurfaceType.esriTinMassPoint, ref useShapeZ);

            object overwrite = true;
            // Saved before editing stops, and the returned TIN is read back from disk through
            // OpenTin rather than taken from tinEdit.
            tinEdit.SaveAs(tinFilePath, ref overwrite);
            tinEdit.StopEditing(true);

            ITin tin = OpenTin(tinFilePath);
            return tin;
        }

        /// <summary>
        /// 按照高程点遍历TIN文件
        /// </summary>
        /// <param name="terpFClass">待检查的图层，即高程点</param>
        /// <param name="tin">TIN文件</param>
        private bool CheckLayerByTin(IFeatureClass terpFClass, ITin tin)
        {
            int count = 0;
            int index = 0;
            ProgressEventArgs e = new ProgressEventArgs();
            IQueryFilter qFilter = new QueryFilterClass();
            string whereClause = "";
            // A filter is only looked up when the current check item carries where clauses; a
            // blank result becomes a null filter, which selects every point.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null &&
                  ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this,
                    pointElevationField.CheckClass.Name);
            }
            if (whereClause.Trim() == "")
            {
                qFilter.WhereClause = null;
            }
            else
            {
                qFilter.WhereClause = whereClause;
            }
            // Recycling is off, so each NextFeature returns its own object; this matters because
            // the feature is kept in the error's Tag and ExtendedAttribute.
            IFeatureCursor featureCursor = terpFClass.Search(qFilter, false);
            IFeature pFeature = featureCursor.NextFeature();
            int fldIndexElev = terpFClass.FindField(pointElevationField.Name);
            // A missing elevation field ends the walk with false and adds no errors.
            if (fldIndexElev < 0)
            {
                return false;
            }

            // The same filter as the cursor gives the progress total.
            count = terpFClass.FeatureCount(qFilter);
            e.Count = count;

            while (pFeature != null)
            {
                index++;
                // A true result means inconsistent, so only true creates an error.
                if (CheckPointByTin(pFeature, tin, fldIndexElev))
                {
                    CheckError pCheckError = new CheckError();
                    pCheckError.Rule = this;
                    // The current and old OID are both set to the same OID of the point.
                    pCheckError.ErrorFeatureOID = pFeature.OID;
                    pCheckError.ErrorOldOID = pFeature.OID;
                    pCheckError.Tag = pFeature;
                    pCheckError.ExtendedAttribute = pFeature;
                    pCheckError.LayerName = terpClass.Name;
                    pCheckError.RelatedLayerName = terlClass.Name;
                    pCheckError.ErrorDescription = string.Format("要素ID为{0}的高程值与周边等高线高程值矛盾", pCheckError.ErrorFeatureOID);
                    results.Add(pCheckError);
                }
                //报告进度
                e.CurrentValue = index;
                // Progress is raised for each point; for example, after the 37th of 200 it reports
                // CurrentValue 37 with Count 200.
                InvokeProgress(e);
                pFeature = featureCursor.NextFeature();
            }
            if (Marshal.IsComObject(featureCursor)) Marshal.ReleaseComObject(featureCursor);
            return true;
        }

        /// <summary>
        /// 检查点要素
        /// </summary>
        /// <param name="pFeature">点要素</param>
        /// <param name="tin">tin文件</param>
        /// <param name="fldIndexElev">字段标识</param>
        /// <returns></returns>
        private bool CheckPointByTin(IFeature pFeature, ITin tin, int fldIndexElev)
        {
            try
            {
                string tableName = (terlFeatureClass as IDataset).Name;
                string whereCaluse = GetWhereClause(this, tableName);
                IQueryFilter qFilter = new QueryFilterClass();
                qFilter.WhereClause = whereCaluse;
                // The surface interpolates a height at any XY inside the TIN triangles.
                ITinAdvanced tinAdv = (ITinAdvanced)tin;
                double elevation = 0;
                IPoint pPoint = null;
                ISurface pSurface = null;
                pSurface = tinAdv.Surface;
                if (pFeature != null)
                {
                    try
                    {
                        // The stored value goes through ToString and Convert; a null or
                        // non-numeric value lands in the catch and the point is not flagged.
                        elevation = System.Convert.ToDouble(pFeature.get_Value(fldIndexElev).ToString());
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    pPoint = pFeature.Shape as IPoint;
                    double eleValue = pSurface.get_Z(pPoint.X, pPoint.Y);
                    // get_Z gives NaN where the point falls outside the TIN, and such points are
                    // not flagged.
                    if (double.IsNaN(eleValue))
                    {
                        return false;
                    }
                    double minEleValue;
                    double maxEleValue;
                    // Band example with elevDist 5: a surface height of 12.3 gives decim 2.3 and a
                    // band of 10 to 15. A surface height of exactly 10 gives decim 0 and a band of
                    // 5 to 15, two intervals wide. A stored height of 16 in the first case is
                    // flagged.
                    double decim = eleValue % elevDist;
                    if (decim != 0)
                    {
                        minEleValue = eleValue - decim;
                        maxEleValue = eleValue + (elevDist - decim);
                    }
                    else
                    {
                        minEleValue = eleValue - elevDist;
                        maxEleValue = eleValue + elevDist;
                    }

                    // Both ends count as inside, so a stored height equal to either contour value
                    // passes.
                    if (minEleValue <= elevation && elevation <= maxEleValue)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // A null feature is reported as an error rather than skipped.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged, and the point is flagged so the problem stays
                // visible in the results.
                LogHelper.Error.Append(ex);
                return true;
            }
        }

        /// <summary>
        /// 检查点要素
        /// </summary>
        /// <param name="pFeature">点要素</param>
        /// <param name="tin">tin文件</param>
        /// <param name="fldIndexElev">字段标识</param>
        /// <returns></returns>
        private bool CheckPointByTinEx(IFeature pFeature, ITin tin, int fldIndexElev)
        {
            // Alternative test that compares the stored height with the lowest and highest node
            // heights of the TIN triangle containing the point, instead of an interval band.
            try
            {
                ITinAdvanced tinAdv = (ITinAdvanced)tin;
                double elevation = 0;
                IPoint pPoint = null;

                double eleMin = 0, eleMax = 0;
                if (pFeature != null)
                {
                    try
                    {
                        elevation = System.Convert.ToDouble(pFeature.get_Value(fldIndexElev).ToString());
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    pPoint = pFeature.Shape as IPoint;
                    ITinTriangle tinT = tinAdv.FindTriangle(pPoint);
                   bool isGet= GetTriangleDomainZ(tinT, out eleMin, out eleMax);
                    // If the triangle's node heights cannot be read, the point is flagged.
                    if (!isGet)
                    {
                        return true;
                    }
                    if (eleMin <= elevation && elevation <= eleMax)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return true;
            }
        }


        /// <summary>
        /// 获取三角网的最大最小值
        /// </summary>
        /// <param name="tinTriangle">三角网</param>
        /// <param name="eleMin">最小值</param>
        /// <param name="eleMax">最大值</param>
        /// <returns></returns>
        private bool GetTriangleDomainZ(ITinTriangle tinTriangle, out double eleMin, out double eleMax)
        {
            // The outputs are zeroed before the try, so they are still assigned when an exception
            // returns false.
            eleMin = 0;
            eleMax = 0;
            try
            {
                ITinNode node0 = tinTriangle.get_Node(0);
                ITinNode node1 = tinTriangle.get_Node(1);
                ITinNode node2 = tinTriangle.get_Node(2);
                // Example: node heights 100, 110 and 105 give eleMin 100 and eleMax 110.
                eleMin = node0.Z;
                eleMax = node0.Z;
                if (node1.Z <eleMin)
                {
                    eleMin = node1.Z;
                }
                if (node2.Z < eleMin)
                {
                    eleMin = node2.Z;
                }
                if (node1.Z > eleMax)
                {
                    eleMax = node1.Z;
                }
                if (node2.Z > eleMax)
                {
                    eleMax = node2.Z;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 根据等高线要素类创建Tin
        /// 该方法已弃用
        /// </summary>
        /// <param name="terlFClass">等高线要素类</param>
        /// <returns>返回等高线中的Tin文件</returns>
        private ITin GetTinByTERL(IFeatureClass terlFClass)
        {
            // Builds the on-disk path of the contour class, as workspace, dataset and class name
            // when it sits in a feature dataset, or workspace and class name otherwise.
            string terlFilePath = string.Empty;
            if (terlClass.CheckDataset != null)
            {
                terlFilePath = terlClass.Workspace.PathName + "\\" + terlClass.CheckDataset.Name + "\\" + terlClass.Name;
            }
            else
            {
                terlFilePath = terlClass.Workspace.PathName + "\\" + terlClass.Name;
            }
            string pathStr = ApplicationUtility.CurrentRuntime.CurrentTask.WorkPath;
            if (!Directory.Exists(pathStr))
            {
                SystemPathUtility.CreateDirectory(pathStr);
            }
            string tinPath = pathStr + "\\Tin_TERL";
            string tableName = (terlFClass as IDataset).Name;
            string whereCaluse = GetWhereClause(this, tableName);
            IQueryFilter qFilter = new QueryFilterClass();
            qFilter.WhereClause = whereCaluse;

            terlFClass.Select(qFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, (terlFClass as IDataset).Workspace);
            // The TIN is built by geoprocessing from the class path and then opened from tinPath.
            CreatTin(terlFilePath, tinPath);
            return OpenTin(tinPath);
        }

        /// <summary>
        /// 打开Tin文件
        /// </summary>
        /// <param name="tinFilePath"></param>
        /// <returns></returns>
        private ITin OpenTin(string tinFilePath)
        {
            try
            {
                ITinAdvanced resultTin = new TinClass();
                // Init loads the TIN stored at the path; any failure is logged and gives null,
                // which Execute reports as a failed TIN build.
                resultTin.Init(tinFilePath);
                ((ITinEdit)resultTin).StartEditing(); //optional to edit
                ((ITinEdit)resultTin).StopEditing(true);
                return (ITin)resultTin;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 根据等高线要素层生成Tin
        /// </summary>
        /// <param name="terlFilePath">等高线要素层路径</param>
        /// <param name="tinPath">Tin的保存路径</param>
        /// <returns></returns>
        private bool CreatTin(string terlFilePath, string tinPath)
        {
            try
            {
                ValraliaGeoprocessor gp = new ValraliaGeoprocessor();
                ESRI.ArcGIS.Analyst3DTools.CreateTin pCreatTin = new ESRI.ArcGIS.Analyst3DTools.CreateTin();
                // CreateTin with a null spatial reference makes an empty TIN at tinPath, which
                // EditTin then fills.
                pCreatTin.spatial_reference = null;
                //矢量图层与结果Tin的保存路径
                pCreatTin.out_tin = tinPath;
                gp.ExecuteGPProcess(pCreatTin, true);
                ESRI.ArcGIS.Analyst3DTools.EditTin pEditTin = new ESRI.ArcGIS.Analyst3DTools.EditTin();
                pEditTin.in_tin = tinPath;
                // The in_features string lists the feature class path, the height field, no tag
                // field, hardline surface type and use-Z false, so contours are added as hard
                // breaklines with heights from the field.
                pEditTin.in_features = terlFilePath + " " + lineElevationField.Name + " <None> hardline false";
                gp.ExecuteGPProcess(pEditTin, true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        #region 几何对象之间的关系辅助方法
        /// <summary>
        /// A 0-dimension intersection returns points, so the result is an IPoint, an
        /// IPointCollection for several crossings, or null; callers have to test the type.
        /// </summary>
        private object FindIntersection(ITopologicalOperator pLines1, ITopologicalOperator plines2)
        {
            //相交要素不会考虑自交的情况，对于等高线不存在此问题，对于等高线与高程点同样存在
            IGeometry pGeom = pLines1.Intersect(plines2 as IGeometry, esriGeometryDimension.esriGeometry0Dimension);
            if (pGeom is IPoint)
            {
                IPoint pPoint = pGeom as IPoint;
                return pPoint;
            }
            else if (pGeom is IMultipoint)
            {
                IMultipoint pMultipoint = pGeom as IMultipoint;
                IPointCollection pPointCollection = pMultipoint as IPointCollection;//应该不存在自交，因为是等高线
                return pPointCollection;
            }
            return null;
        }

        private double GetDistance(IPoint pt1, IPoint pt2)
        {
            // Returns -1 as a sentinel when either point is null; real distances are never
            // negative.
            if (pt1 != null && pt2 != null)
            {
                ILine tempLine = new ESRI.ArcGIS.Geometry.LineClass() as ILine;
                tempLine.PutCoords(pt1, pt2);
                return tempLine.Length;
            }
            return -1;
        }
        /// <summary>
        /// 点与点集，求得最短距离
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pts"></param>
        /// <returns></returns>
        private double GetDistance(IPoint pt1, IPointCollection pts)
        {
            // Returns the shortest distance to any point in the collection; for example, distances
            // 4, 2 and 3 give 2. A null argument or an empty collection leaves -1.
            double tempDis = -1;
            if (pt1 != null && pts != null)
            {
                for (int i = 0; i < pts.PointCount; i++)
                {
                    if (i == 0)
                    {
                        IPoint tPoint = pts.get_Point(i);
                        double dis = GetDistance(pt1, tPoint);
                        tempDis = dis;
                        continue;
                    }
                    else
                    {
                        IPoint tPoint = pts.get_Point(i);
                        double dis = GetDistance(pt1, tPoint);
                        if (dis < tempDis)
                        {
                            tempDis = dis;
                        }
                    }
                }
            }
            return tempDis;
        }
        #endregion

        #region 获取高程值间隔的相关方法 已弃用

        /// <summary>
        /// 等高距是等高线之间高程的差值
        /// 会遍历等高线，将等高线高程值保存到一个高程值List，该List经过排序之后将排序前后的高程值做差得到高程值间隔，同一个高程值间隔可能有多个，
        /// 将这些高程值间隔保存到差值集合中，最终统计得到该等高线图层中高值间隔出现的次数，出现次数最多的值也就是此次检查的高值间隔。
        /// </summary>
        /// <param name="terlFeatClass"></param>
        /// <param name="elevlation"></param>
        /// <returns></returns>
        private bool getElevDist(IFeatureClass terlFeatClass, ref double elevlation)
        {
            // Reads the height of each contour from lineElevationField, keeps distinct positive
            // values in a sorted list and recomputes elevlation from that list as it goes.
            try
            {
                IFeatureCursor featCurosr = terlFeatClass.Search(null, false);
                int fldIndex = terlFeatClass.Fields.FindField(lineElevationField.Name);
                List<double> elevValues = new List<double>();
                IFeature pFeature = featCurosr.NextFeature();
                while (pFeature != null)
                {
                    double elevValue = Convert.ToDouble(pFeature.get_Value(fldIndex));
                    if (elevValue > 0)
                    {
                        if (!elevValues.Contains(elevValue))
                        {
                            elevValues.Add(elevValue);
                        }
                        Sort(ref elevValues);
                        elevlation = computerElevDist(elevValues);
                    }
                    pFeature = featCurosr.NextFeature();
                }
                if (Marshal.IsComObject(featCurosr)) Marshal.ReleaseComObject(featCurosr);
                return false;
            }
            catch
            {

                return false;
            }


        }
        /// <summary>
        /// 冒泡法将elevList排序
        /// </summary>
        /// <param name="sortList"></param>
        private void Sort(ref List<double> sortList)
        {
            // In-place ascending bubble sort; done stops the passes early once a full pass makes
            // no swap, so an already sorted list takes a single pass.
            int i, j;
            double temp;
            bool done = false;
            for (j = 1; (j < sortList.Count) && (!done); j++)
            {
                done = true;
                for (i = 0; i < sortList.Count - j; i++)
                {
                    if (sortList[i] > sortList[i + 1])
                    {
                        done = false;
                        temp = sortList[i];
                        sortList[i] = sortList[i + 1];
                        sortList[i + 1] = temp;
                    }
                }
            }
        }
        /// <summary>
        /// 将高程值List中高值差的集合，统计出现次数最多的高值差。
        /// </summary>
        /// <param name="elevValues"></param>
        /// <returns></returns>

        private double computerElevDist(List<double> elevValues)
        {
            // Example: sorted heights 100, 105, 110 and 120 give differences 5, 5 and 10; 5 occurs
            // twice and is returned.
            List<double> elevDistList = new List<double>();//保存高值差集合
            List<double> elevDistOnly = new List<double>();//保存高值差集合里所有不同的高值差
            for (int m = 0; m < elevValues.Count; m++)
            {
                if (m + 1 < elevValues.Count)
                {
                    double distTemp = elevValues[m + 1] - elevValues[m];
                    if (distTemp > 0)
                    {
                        elevDistList.Add(distTemp);
                        if (!elevDistOnly.Contains(distTemp))
                        {
                            elevDistOnly.Add(distTemp);
                        }
                    }
                }
            }
            // With only one distinct difference there is nothing to count, so it is returned
            // straight away.
            if (elevDistOnly.Count == 1)
            {
                return elevDistOnly[0];
            }
            int maxCount = 0;
            double mostFrequentDist = 0;
            for (int t = 0; t < elevDistOnly.Count; t++)
            {
                // The strict greater-than means a tie goes to the difference seen first; an empty
                // list returns 0.
                if (getCount(elevDistList, elevDistOnly[t]) > maxCount)
                {
                    maxCount = getCount(elevDistList, elevDistOnly[t]);
                    mostFrequentDist = elevDistOnly[t];
                }
            }
            return mostFrequentDist;
        }
        /// <summary>
        /// 获取高值差出现的次数
        /// </summary>
        /// <param name="elevDistList"></param>
        /// <param name="mathValue"></param>
        /// <returns></returns>
        private int getCount(List<double> elevDistList, double mathValue)
        {
            int count = 0;
            for (int i = 0; i < elevDistList.Count; i++)
            {
                // Uses exact double equality, so only identical differences count together.
                if (elevDistList[i] == mathValue)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion
    }
}
