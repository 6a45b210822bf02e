/*
 * Checks spot-height points against a contour-line layer, flagging each point whose stored
 * elevation falls outside the band the contours allow at its location. CheckParaValid resolves
 * both layers and their fields and caches the feature classes that Execute later depends on.
 * Execute builds a TIN from the contour lines as mass points, saves and reopens it, then passes it
 * to CheckLayerByTin. CheckLayerByTin streams the point features and asks CheckPointByTin for each
 * one, recording a CheckError whenever the answer is true. The remaining helpers offer other ways
 * to build a TIN, bound a point by triangle vertices, and measure distances between points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geoprocessor;
using System.IO;
using Valralia.ADF.MIS.Utility.FileIO;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Helper;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Geometry;
using System.Runtime.InteropServices;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 等高线图层与高程点图层照线
    /// </summary>
    [Serializable]
    public class ElevationConsistencyOfPointAndLine : RuleBase
    {
        /// <summary>
        /// 高程值字段1
        /// </summary>
        protected CheckField pointElevationField;

        /// <summary>
        /// 高程值字段2
        /// </summary>
        protected CheckField lineElevationField;

        protected CheckClass terlClass;

        protected CheckClass terpClass;
        
        /// <summary>
        /// Contour interval used to widen the interpolated surface height into an allowed band;
        /// CheckParaValid rejects zero or negative values.
        /// </summary>
        private double elevDist;

        /// <summary>
        /// Feature classes are not serialized, so after deserialization they stay null until
        /// CheckParaValid reopens them.
        /// </summary>
        [NonSerialized()]
        private IFeatureClass terpFeatureClass;

        [NonSerialized()]
        private IFeatureClass terlFeatureClass;

        /// <summary>
        /// 图层与图层间高程值不一致检查
        /// </summary>
        public ElevationConsistencyOfPointAndLine()
        {
            // Category, name, alias and help text are inherited from RuleBase and are what the
            // rule shows to users.
            category = "图形检查规则";
            name = "ElevationConsistencyOfPointAndLine";
            aliasName = "高程点和等高线点线矛盾检查";
            helpString = "利用等高线层检查高程点的正确性（假设等高线正确），两条高程线之间的等高点值必须介于两条等高线高程值之间。";
        }


        /// <summary>
        /// 高程值字段1
        /// </summary>
        [CategoryAttribute("参数"), DescriptionAttribute("请选择高程点图层中的高程值字段")]
        [DisplayName("待检查的高程点图层中的高程值字段")]
        public CheckField PointElevationField
        {
            get
            {
                return pointElevationField;
            }
            set
            {
                pointElevationField = value;
            }
        }

        /// <summary>
        /// 高程值字段2
        /// </summary>
        [CategoryAttribute("参数"), DescriptionAttribute("请选择等高线图层中的高程值字段")]
        [DisplayName("参照检查的等高线图层中的高程值字段")]
        public CheckField LineElevationField
        {
            get
            {
                return lineElevationField;
            }
            set
            {
                lineElevationField = value;
            }
        }

        /// <summary>
        /// 等高距
        /// </summary>
        [CategoryAttribute("参数"), DescriptionAttribute("设置等高距")]
        [DisplayName("等高距")]
        public double ElevDist
        {
            get
            {
                return this.elevDist;
            }
            set
            {
                this.elevDist = value;
            }
        }

        /// <summary>
        /// 检查参数合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // Each step fills a field that a later step or Execute reads, so the point layer
            // (terpClass, terpFeatureClass) is resolved before the contour layer, and the first
            // failure logs a message and stops validation.
            if (pointElevationField == null)
            {
                AddLogMessage(string.Format("未设置待检查的高程点图层中的高程值字段!"));
                return false;
            }

            terpClass = pointElevationField.CheckClass;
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

            terlClass = lineElevationField.CheckClass;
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
            
            // A zero interval would make the modulo in CheckPointByTin yield NaN, and a negative
            // one would invert the band.
            if (elevDist <= 0.0)
            {
                AddLogMessage("等高距需设置为大于0的数！");
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// 检查算法实现函数
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {         
            // Execute relies on terlFeatureClass, terpFeatureClass and both field objects having
            // been set by a successful CheckParaValid.
            if (!base.Execute())
            {
                return false;
            }
            if (results == null)
                results = new List<CheckError>();

            try 
            { 
                ITin pTin = null;
                // The TIN is built from the contour feature class, with heights read from the
                // contour elevation field rather than from shape Z values.
                pTin = CreateTinByAeInterface(terlFeatureClass, lineElevationField.GetSourceField());
                if (pTin == null)
                {
                    AddLogMessage("检查出现异常,原因：构建Tin失败！");
                    return false;
                }
                // Any exception during TIN creation or checking is caught below, logged, and
                // reported as a failed run.
                return CheckLayerByTin(terpFeatureClass, pTin);
            }
            catch (Exception ex)
            {

                AddLogMessage("检查出现异常！信息：" + ex.Message);
                return false;
            }
        }

        private ITin CreateTinByAeInterface(IFeatureClass terpFClass, IField heightFld)
        {
            // The where clause configured for the contour dataset limits which lines enter the
            // TIN; when none is configured, the default keeps only lines whose height field is
            // greater than zero, so zero or negative contours are left out.
            string strPCheckCol = ((IDataset)terpFClass).Name;
            string strPSql = GetWhereClause(this, strPCheckCol);
            IQueryFilter pPQueryFilter = new QueryFilterClass();

            if (string.IsNullOrEmpty(strPSql))
            {
                strPSql = heightFld.Name + "> 0.0";
            }

            pPQueryFilter.WhereClause = strPSql;

            // TotalCount reflects the number of contour features that pass the filter, not the
            // number of points checked later.
            TotalCount = terpFClass.FeatureCount(pPQueryFilter);
            string strPath = ApplicationUtility.CurrentRuntime.CurrentTask.WorkPath;
            if (!Directory.Exists(strPath))
            {
                SystemPathUtility.CreateDirectory(strPath);
            }
            // The TIN is written into the current task's work folder, which is created first if it
            // does not exist, and any earlier TIN at the same path is overwritten.
            string strTmpTinFilePath = strPath + @"\" +"Tin_TERL."; ;
            IEnvelope ipEnvelop = null;
            // The TIN is initialized with the extent of the contour feature class.
            IGeoDataset ipPGeoDt = terpFClass as IGeoDataset;
            if (ipEnvelop == null)
            {
                ipEnvelop = ipPGeoDt.Extent;
            }
            else
            {
                IEnvelope ipCurEnvelopeNew = ipPGeoDt.Extent;
                ipCurEnvelopeNew.Project(ipEnvelop.SpatialReference);
                ipEnvelop.Union(ipCurEnvelopeNew);
            }
            ITinEdit pTinEdit = new TinClass();
            pTinEdit.InitNew(ipEnvelop);
           
            // useShapeZ is false, so each vertex takes its height from heightFld.
            object useShapeZ = false;

            // Contours are added as mass points, meaning their vertices become TIN nodes carrying
            // the field height.
            pTinEdit.AddFromFeatureClass(terpFClass,
                pPQueryFilter,
                heightFld,
                null,
                esriTinSurfaceType.esriTinMassPoint,
                ref useShapeZ);
            object overwrite = true;
            pTinEdit.SaveAs(strTmpTinFilePath, ref overwrite);
            pTinEdit.StopEditing(true);

            // The saved TIN is reopened from disk through OpenTin, and a null result there makes
            // Execute report a TIN build failure.
            return OpenTin(strTmpTinFilePath);
        }

        private bool CheckLayerByTin(IFeatureClass terpFClass, ITin tin)
        {
            int totalCount = 0;
            int processedCount = 0;
            ProgressEventArgs arg = new ProgressEventArgs();
            IQueryFilter pQueryFilter = new QueryFilterClass();

            string whereClause = "";

            // The point filter comes from the current check item's where clauses for the point
            // layer; a blank clause is turned into null so that every point feature is searched.
            if (ApplicationUtility.CurCheckItem.WhereClauses != null && ApplicationUtility.CurCheckItem.WhereClauses.CheckItemClauses != null)
            {
                whereClause = ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(this, pointElevationField.CheckClass.Name);
            }

            if (whereClause.Trim() == "")
                pQueryFilter.WhereClause = null;
            else
                pQueryFilter.WhereClause = whereClause;
            IFeatureCursor pFCursor = terpFClass.Search(pQueryFilter, false);
                
            IFeature pFeature = pFCursor.NextFeature();
            // The field index is looked up by the configured point field name, and if that field
            // is missing the method returns false without checking any point.
            int fldIndexElev = terpFClass.FindField(this.pointElevationField.Name);
            if (fldIndexElev < 0)
            {
                return false;
            }

            // The progress count is the number of points that pass the same filter used by the
            // cursor, and progress is reported once per feature, whether or not it is flagged.
            totalCount = terpFClass.FeatureCount(pQueryFilter);
            arg.Count = totalCount;
            while (pFeature != null)
            {
                processedCount++;
                // A true result means the point conflicts with the contours, so it is recorded,
                // keeping the feature itself as both Tag and ExtendedAttribute.
                if (CheckPointByTin(pFeature, tin, fldIndexElev))
                {
                    CheckError err = new CheckError();
                    err.Rule = this;
                    err.ErrorFeatureOID = pFeature.OID;
                    err.ErrorOldOID = pFeature.OID;
                    err.Tag = pFeature;
                    err.ExtendedAttribute = pFeature;
                    err.LayerName = this.terpClass.Name;
                    err.RelatedLayerName = this.terlClass.Name;
                    err.ErrorDescription = string.Format("要素ID为{0}的高程值与周边等高线高程值矛盾", err.ErrorFeatureOID);
                    results.Add(err);
                }
                arg.CurrentValue = processedCount;
                InvokeProgress(arg);

                pFeature = pFCursor.NextFeature();
            }
            // The cursor is a COM object and is released explicitly once iteration ends.
            if (Marshal.IsComObject(pFCursor)) Marshal.ReleaseComObject(pFCursor);

            return true;
        }
        
        /// <summary>
        /// Returns true when the point should be reported, so callers read true as an error.
        /// </summary>
        private bool CheckPointByTin(IFeature pFeature, ITin tin, int fldIndexElev)
        {
            try
            {
                string strPCheckCol = ((IDataset)terlFeatureClass).Name;
                string strPSql = GetWhereClause(this, strPCheckCol);
                IQueryFilter pPQueryFilter = new QueryFilterClass();
                pPQueryFilter.WhereClause = strPSql;

                ITinAdvanced pTinA = (ITinAdvanced)tin;
                double DX = 0.0;
                IPoint pPoint = null;
                ISurface pSurface = null;
                // The TIN surface is used to interpolate a height at the point's X and Y.
                pSurface  = pTinA.Surface;

                if (pFeature != null)
                {
                    
                    try
                    {
                        // If the elevation value is null or not numeric, conversion throws and the
                        // point is silently accepted, not flagged.
                        DX = Convert.ToDouble((pFeature.get_Value(fldIndexElev)).ToString());
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }

                    pPoint = pFeature.Shape as IPoint;

                    double TinZvalue = pSurface.get_Z(pPoint.X, pPoint.Y);
                    // A NaN height means the point lies outside the TIN's data area, and such
                    // points are not flagged.
                    if (double.IsNaN(TinZvalue))
                    {
                        return false;
                    }
                    double minZ, maxZ;
                    // The band runs between the contour levels that bracket the interpolated
                    // height. For example, with TinZvalue 103 and elevDist 5, the remainder is 3,
                    // so minZ is 100 and maxZ is 105.
                    double remainder = TinZvalue % elevDist;
                    if (remainder != 0) 
                    {
                        minZ = TinZvalue - remainder;
                        maxZ = TinZvalue + (elevDist-remainder);

                    }
                    else
                    {
                        minZ = TinZvalue - elevDist;
                        maxZ = TinZvalue + elevDist;
                    }
                   
                    // Both bounds are inclusive, so a point value equal to either neighbouring
                    // contour level passes.
                    if (minZ <= DX && DX <= maxZ)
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
                // Any other failure while reading the point or the surface is logged, and the
                // point is reported as an error.
                LogHelper.Error.Append(ex);
                
                return true;
            } 
        }

        /// <summary>
        /// Alternative test that bounds the point by the lowest and highest node heights of the TIN
        /// triangle containing it, instead of snapping an interpolated height to the contour
        /// interval; true again means the point should be reported.
        /// </summary>
        private bool CheckPointByTinEx(IFeature pFeature, ITin tin, int fldIndexElev)
        {
            try
            {
                ITinAdvanced pTinA = (ITinAdvanced)tin;
                double DX = 0.0;
                IPoint pPoint = null;
                double minZ = 0.0;
                double maxZ = 0.0;
     
                if (pFeature != null)
                {
                    try
                    {
                        DX = Convert.ToDouble((pFeature.get_Value(fldIndexElev)).ToString());
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }

                    pPoint = pFeature.Shape as IPoint;
                    // The triangle enclosing the point's location supplies the allowed range, and
                    // if its node heights cannot be read, the point is reported.
                    ITinTriangle tinTriangle = pTinA.FindTriangle(pPoint);
                    if (!this.GetTriangleDomainZ(tinTriangle, out minZ, out maxZ))
                    {
                        return true;
                    }
                    // For example, if the triangle's nodes are at 100, 100 and 105, a point value
                    // of 102 passes and a value of 107 is reported.
                    if (minZ <= DX && DX <= maxZ)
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
        /// Computes the minimum and maximum Z of the triangle's three nodes by comparing nodes 1
        /// and 2 against node 0. For nodes at 105, 100 and 110, the result is eleMin 100 and eleMax
        /// 110.
        /// </summary>
        private bool GetTriangleDomainZ(ITinTriangle tinTriangle, out double eleMin, out double eleMax)
        {
            eleMin = 0.0;
            eleMax = 0.0;
            try
            {
                ITinNode pTinNode1 = tinTriangle.get_Node(0);
                ITinNode pTinNode2 = tinTriangle.get_Node(1);
                ITinNode pTinNode3 = tinTriangle.get_Node(2);
                eleMin = pTinNode1.Z;
                eleMax = pTinNode1.Z;

                if (pTinNode2.Z < eleMin)
                    eleMin = pTinNode2.Z;
                if (pTinNode3.Z < eleMin)
                    eleMin = pTinNode3.Z;

                if (pTinNode2.Z > eleMax)
                    eleMax = pTinNode2.Z;
                if (pTinNode3.Z > eleMax)
                    eleMax = pTinNode3.Z;
                          
                return true;
            }
            catch (Exception ex)
            {
                // On failure the outputs may still hold their initial zeros or partial values, so
                // callers must check the return value before using them.
                LogHelper.Error.Append(ex);
                return false;
            }

        }

        /// <summary>
        /// 打开tin,如果不存在则创建
        /// </summary>
        /// <param name="terlFClass">等高线图层</param>
        /// <returns>tin对象</returns>
        private ITin GetTinByTERL(IFeatureClass terlFClass)
        {
            // The source path is built from the workspace path, the feature dataset name when
            // there is one, and the class name, in the form the geoprocessing tools accept as
            // input.
            string tempWorkspace=string.Empty;
            if (terlClass.CheckDataset != null)
                tempWorkspace = terlClass.Workspace.PathName + @"\" + terlClass.CheckDataset.Name + @"\" + terlClass.Name;
            else
                tempWorkspace = terlClass.Workspace.PathName + @"\" + terlClass.Name;

            string strPath = ApplicationUtility.CurrentRuntime.CurrentTask.WorkPath;
            if (!Directory.Exists(strPath))
            {
                SystemPathUtility.CreateDirectory(strPath);
            }
            // Builds the TIN through geoprocessing at a fixed name in the work folder, then opens
            // it the same way as the ArcObjects path.
            string tinFilePath = strPath + @"\" + "Tin_TERL"; 
            CreatTin(tempWorkspace, tinFilePath, terlFClass);

            return OpenTin(tinFilePath);
        }

        private ITin OpenTin(string tinFilePath)
       {
            try
            {
                ITinAdvanced pTinAdvanced = new TinClass();
                // The TIN is loaded from the given path and then put through one start/stop edit
                // cycle before being returned; any failure is logged and yields null.
                pTinAdvanced.Init(tinFilePath);
                (pTinAdvanced as ITinEdit).StartEditing();
                (pTinAdvanced as ITinEdit).StopEditing(true);
                return pTinAdvanced;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        private bool CreatTin(string terlFilePath, string tinPath, IFeatureClass pFeatureClass)
        {   
            try
            {
                string strPCheckCol = ((IDataset)pFeatureClass).Name;
                string strPSql = GetWhereClause(this, strPCheckCol);
                IQueryFilter pPQueryFilter = new QueryFilterClass();
                pPQueryFilter.WhereClause = strPSql;
                // Selects the contour features that match the configured where clause, using the
                // feature class's own workspace as the selection workspace.
                pFeatureClass.Select(pPQueryFilter, esriSelectionType.esriSelectionTypeIDSet, esriSelectionOption.esriSelectionOptionNormal, (pFeatureClass as IDataset).Workspace);

                IGeoDataset pGeoDataset = pFeatureClass as IGeoDataset;
                ISpatialReference spatialReference = pGeoDataset.SpatialReference;

                ValraliaGeoprocessor geoprocessor = new ValraliaGeoprocessor();
                CreateTin createTin = new ESRI.ArcGIS.Analyst3DTools.CreateTin();
                // An empty TIN is first created at tinPath with the contour layer's spatial
                // reference.
                createTin.spatial_reference = spatialReference;
                createTin.out_tin = tinPath;
                geoprocessor.ExecuteGPProcess(createTin, true);

                EditTin editTin = new ESRI.ArcGIS.Analyst3DTools.EditTin();
                editTin.in_tin = tinPath;
                // The EditTin input is a value table string: the source path, the contour height
                // field, no tag field, the masspoints surface type, and false for using shape Z
                // values.
                editTin.in_features = terlFilePath+" "+lineElevationField.Name+" <None> masspoints  false";

                geoprocessor.ExecuteGPProcess(editTin, true);

                return true;
            }
            catch (Exception ex)
            {
                // A failing geoprocessing step is logged and reported as false, leaving whatever
                // files were already written.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        private object FindIntersection(ITopologicalOperator pLines1, ITopologicalOperator plines2)
        {
            // Intersects two geometries and returns either a single IPoint or the point collection
            // of a multipoint, depending on the result type; any other result type yields null, so
            // callers must check which type they received.
            IGeometry geo = pLines1.Intersect(plines2 as IGeometry, esriGeometryDimension.esriGeometry1Dimension);
            if (geo is IPoint)
            {
                IPoint pPoint = geo as IPoint;
                return pPoint;
            }
            else if(geo is IMultipoint)
            {
                IMultipoint multipoint = geo as IMultipoint;
                IPointCollection pc = multipoint as IPointCollection;
                return pc;
            }

            return null;
        }

        private double GetDistance(IPoint pt1, IPoint pt2)
        {
            // Returns -1 when either point is null, a value no real length can take.
            if (pt1 == null || pt2 == null)
            {
                return -1;
            }
            // The distance is the length of the straight segment between the two points, in the
            // units of their coordinates.
            ILine line = new LineClass();
            line.PutCoords(pt1, pt2);
            return line.Length;
        }

        /// <summary>
        /// Returns the smallest distance from pt1 to any point in the collection, or -1 if either
        /// argument is null or the collection is empty.
        /// </summary>
        private double GetDistance(IPoint pt1, IPointCollection pts)
        {
            double distance = -1;
            if (pt1 == null || pts == null)
            {
                return distance;
            }
            for (int i = 0; i < pts.PointCount; i++)
            {
                // The first point seeds the minimum, and each later point replaces it only when
                // strictly closer. For distances 5, 3 and 4, the result is 3.
                if (i == 0)
                {
                    IPoint tmpPt = pts.get_Point(i);
                    double tmpDis = GetDistance(pt1, tmpPt);
                    distance = tmpDis;
                }
                else
                {
                    IPoint tmpPt = pts.get_Point(i);
                    double tmpDis = GetDistance(pt1, tmpPt);
                    if (tmpDis < distance)
                    {
                        distance = tmpDis;
                    }
                }
            }
            return distance;
        }
    }
}
