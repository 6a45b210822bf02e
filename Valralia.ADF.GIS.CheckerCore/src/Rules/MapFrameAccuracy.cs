/*
 * Checks a map sheet's frame polygon and grid-line crossings against the positions its sheet
 * number implies. Execute gets the frame and grid layers from the two CheckField settings and
 * takes the sheet number from the task data file's name. It then calls CheckTkIsRight before
 * CheckGridIsRight, because the first stores the theoretical lower-left corner in leftLowerPt and
 * the second starts from it. The frame check turns the sheet number into corner degrees with
 * GetLBFormMapNum and projects them into the layer's reference, or into a Gauss-Kruger reference
 * built from DatumTypeIs and GetZoneNO. It compares each corner with the nearest frame vertex. The
 * grid check matches each grid-line intersection to a 5×5 block of expected nodes by a kilometre
 * key, and every mismatch becomes a CheckError in results.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Dialogs;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class MapFrameAccuracy : RuleBase
    {
        /// <summary>
        /// Not serialized with the rule. CheckTkIsRight resets it on each run and sets it to the
        /// projected theoretical lower-left corner, and CheckGridIsRight reads it. A null value
        /// means the frame check found no single frame, so the grid check does nothing.
        /// </summary>
        [NonSerialized]
        private IPoint leftLowerPt;

        /// <summary>
        /// Used only when the frame layer's spatial reference is named "Unknown". It then picks the
        /// geographic base (1980, 1954 or 2000) and the zone width (3 or 6 degrees) of the
        /// projected reference that CheckTkIsRight builds.
        /// </summary>
        private DatumType datumTypeIs;

        /// <summary>
        /// Starts as true. While it is true, CheckTkIsRight looks at the frame's XMax to decide
        /// whether the built reference's false easting carries the zone number as a prefix.
        /// </summary>
        private bool _isWithNone = true;

        /// <summary>
        /// Uses the units of the projected coordinates. A corner or grid node fails when its X or Y
        /// difference strictly exceeds this value, so a difference equal to it passes.
        /// CheckParaValid requires a value above 0.
        /// </summary>
        private double tolerence;

        /// <summary>
        /// Step between expected grid lines. getTheoryGridPoint adds it one to five times to the
        /// corner, rounded down to a whole thousand, on each axis.
        /// </summary>
        private double gridDistance;

        /// <summary>
        /// Its GetSourceFeatureClass gives the frame layer, and its Name is the attribute that
        /// getCheckFeature compares with tkGbCheckValue.
        /// </summary>
        private CheckField tkGbCheckField;
        /// <summary>
        /// Same role as tkGbCheckField, but for the grid-line layer.
        /// </summary>
        private CheckField gridGbCheckField;
        /// <summary>
        /// Attribute values that pick out the frame feature and the grid-line features. They are
        /// quoted into a where clause by getCheckFeature.
        /// </summary>
        private string tkGbCheckValue;
        private string gridGbCheckValue;
        

        /// <summary>
        /// 构造函数
        /// </summary>
        public MapFrameAccuracy()
        {
            // Identity strings that RuleBase presumably shows to the user. They do not affect the
            // check itself.
            name = "MapFrameAccuracyCheck";
            aliasName = "图廓精度检查";
            category = "数学基础规则";
            helpString = "图廓精度检查包括理论图幅号坐标检查和格网交点坐标检查";
        }

        /// <summary>
        /// 坐标系统
        /// </summary>
        [Category("参数"), DisplayName("坐标系统"), Description("坐标系统")]
        public DatumType DatumTypeIs
        {
            // The six DatumType values tested in CheckTkIsRight are the only ones that lead to a
            // reference being built. Any other value leaves the reference null when the layer's
            // own reference is "Unknown".
            get
            {
                return datumTypeIs;
            }
            set
            {
                datumTypeIs = value;
            }
        }

        /// <summary>
        /// 是否带带号
        /// </summary>
        [Category("参数"), DisplayName("是否带带号"), Description("是否将带号参与检查")]
        public bool IsWithNode
        {
            // Reads and writes _isWithNone. Turning it off makes every built reference use a plain
            // 500000 false easting, whatever the frame coordinates look like.
            get
            {
                return _isWithNone;
            }
            set
            {
                _isWithNone = value;
            }
        }

        /// <summary>
        /// 检查容差
        /// </summary>
        [Category("参数"), DisplayName("容差"), Description("图廓或格网坐标精度容差")]
        public double Tolerence
        {
            get
            {
                return tolerence;
            }
            set
            {
                tolerence = value;
            }
        }

        /// <summary>
        /// 格网间距
        /// </summary>
        [Category("参数"), DisplayName("格网间距"), Description("格网相差间距")]
        public double GridDistance
        {
            get
            {
                return gridDistance;
            }
            set
            {
                gridDistance = value;
            }
        }

        /// <summary>
        /// 图廓编码字段
        /// </summary>
        [Category("参数"), DisplayName("图廓编码字段"), Description("图廓GB字段")]
        public CheckField TkGbCheckField
        {
            get
            {
                return tkGbCheckField;
            }
            set
            {
                tkGbCheckField = value;
            }
        }

        /// <summary>
        /// 格网编码字段
        /// </summary>
        [Category("参数"), DisplayName("格网编码字段"), Description("格网GB字段")]
        public CheckField GridGbCheckField
        {
            get
            {
                return gridGbCheckField;
            }
            set
            {
                gridGbCheckField = value;
            }
        }

        /// <summary>
        /// 图廓编码字段值
        /// </summary>
        [Category("参数"), DisplayName("图廓编码字段值"), Description("图廓GB字段值")]
        public string TkGbCheckValue
        {
            get
            {
                return tkGbCheckValue;
            }
            set
            {
                tkGbCheckValue = value;
            }
        }

        /// <summary>
        /// 格网编码字段值
        /// </summary>
        [Category("参数"), DisplayName("格网编码字段值"), Description("格网GB字段值")]
        public string GridGbCheckValue
        {
            get
            {
                return gridGbCheckValue;
            }
            set
            {
                gridGbCheckValue = value;
            }
        }


        /// <summary>
        /// Runs the base checks first, then tests each setting in turn. It stops at the first
        /// missing or non-positive value, logs one message and returns false, so the user sees only
        /// one problem per call.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;

             // A zero tolerance would fail on any floating-point noise, and a zero grid spacing
             // would place all 25 expected nodes on the same spot. That is why both must be above
             // 0.
             if(tolerence<=0)
            {
                AddLogMessage("请设置检查容差！");
                return false;
            }
             if (gridDistance <= 0)
             {
                 AddLogMessage("请设置格网间距离！");
                 return false;
             }
             if (this.tkGbCheckField == null)
             {
                 AddLogMessage("请设置图廓国标码字段！");
                 return false;
             }
            if(gridGbCheckField==null)
            {
                AddLogMessage("请设置格网国标码字段！");
                return false;
            }

            if (string.IsNullOrEmpty(this.tkGbCheckValue))
            {
                AddLogMessage("请设置图廓国标码字段值！");
                return false;
            }
            if (string.IsNullOrEmpty(this.GridGbCheckValue))
            {
                AddLogMessage("请设置格网国标码字段值！");
                return false;
            }

            return true;
        }



        /// <summary>
        /// Runs both checks in a fixed order and returns true even when it finds errors. Findings
        /// go into results. False means the check could not run, or it threw.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                //执行 初始化条件
                if (!base.Execute()) return false;

                // Both layers are resolved before any work starts. A missing layer stops the run
                // with a log message and leaves results unchanged.
                IFeatureClass tkLayer = this.tkGbCheckField.GetSourceFeatureClass();
                if (tkLayer == null)
                {
                    AddLogMessage("待检查图廓层不存在！");
                    return false;
                }
                // The grid layer is required here even though the grid check later returns early
                // when no single frame was found.
                IFeatureClass gridLayer = this.gridGbCheckField.GetSourceFeatureClass();
                if (gridLayer == null)
                {
                    AddLogMessage("待检查格网层不存在！");
                    return false;
                }
           
                //获取任务文件全名
                string taskFileName = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName;
                // The sheet number is taken from this file name by GetMapNoEx. An empty name stops
                // the run before either check.
                if (string.IsNullOrEmpty(taskFileName))
                {
                    AddLogMessage(string.Format("待查{0}数据源文件不存在！", "任务"));
                    return false;
                }

          
                //检查图幅号坐标
                this.CheckTkIsRight(tkLayer, this.tkGbCheckField.Name, this.tkGbCheckValue,taskFileName);


                //检查格网交点坐标
                this.CheckGridIsRight(gridLayer, this.gridGbCheckField.Name, this.gridGbCheckValue, taskFileName);

               

                // The frame check must come first. The grid check depends on the leftLowerPt that
                // the frame check leaves behind.
                return true;
            }
            catch (Exception ex)
            {
                // Catches anything thrown by the two checks and logs it, then returns false.
                // Examples are a sheet number that Convert.ToInt32 cannot read, or an empty corner
                // list when the number does not parse.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        //获取不带后缀名文件名称
        private string GetMapNoEx(string FileFullName)
        {
            // Takes the text between the last '\' or '/' and the last '.': "data\J50D010010.mdb" gives
            // "J50D010010". A name with no '.' after the last separator makes Substring throw.
            int rtPos = FileFullName.LastIndexOf(".");
            int lfPos = FileFullName.Replace('/', '\\').LastIndexOf("\\");
            // A name with no path separator gives lfPos = -1, so the result starts at index 0. For
            // "J50D010010.mdb", rtPos is 10 and the result is "J50D010010".
            return FileFullName.Substring(lfPos + 1, rtPos - lfPos - 1);
        }

        //检查图廓
        private void CheckTkIsRight(IFeatureClass featClass, string fieldName,string fieldValue, string taskFileName)
        {
            // Starts false, so a reference built below uses the plain 500000 false easting unless
            // the XMax test sets this flag.
            bool isWithNone=false;
            // Cleared before anything else, so a corner left from an earlier run cannot drive this
            // run's grid check when no single frame is found.
            leftLowerPt = null;
            string mapNo = this.GetMapNoEx(taskFileName);
            IGeoDataset TkGeoDataset = (IGeoDataset)featClass;
            List<IFeature> tkList = this.getCheckFeature(featClass, fieldName, fieldValue);
            // Computed before it is known whether a reference must be built. GetZoneNO returns
            // 9999 when the sheet number cannot be read.
            int zoneSNO = GetZoneNO(mapNo);
            // When zero or several frames match the code value, the frame check is skipped without
            // reporting an error, and leftLowerPt stays null.
            if (tkList.Count == 1)
            {
                IFeature tk = tkList[0];
                IEnvelope tkEnv = tk.Extent;


                // Example: XMax 38501234.5 has the integer part "38501234", which has 8 digits, so
                // the coordinates count as zone-prefixed. XMax 501234.5 has 6 digits, so they do
                // not. Only XMax is tested.
                if (_isWithNone)
                {
                    string s=tkEnv.XMax.ToString();
                    if (s.Split('.')[0].ToString().Length > 6)
                    {
                        isWithNone = true;
                    }
                }


                //转受坐标系到标准坐标系
                ISpatialReference pGCS = null;
                // A reference is built only when the layer's reference is named "Unknown".
                // Otherwise the layer's own reference is used and DatumTypeIs plays no part. An
                // unmatched DatumTypeIs leaves pGCS null.
                if (TkGeoDataset.SpatialReference.Name == "Unknown")
                {
                    if (DatumTypeIs == DatumType.enum1980With3)
                    {
                        IGeographicCoordinateSystem spatialRef = (IGeographicCoordinateSystem)GetSpatialRef1980GCS();
                        if (isWithNone)
                        {
                            pGCS = GetSpatialRef1980PCS(3, zoneSNO, true, spatialRef);
                        }
                        else
                        {
                            pGCS = GetSpatialRef1980PCS(3, zoneSNO, false, spatialRef);
                        }
                      
                    }
                    else if (DatumTypeIs == DatumType.enum1980With6)
                    {
                        IGeographicCoordinateSystem gcs = (IGeographicCoordinateSystem)GetSpatialRef1980GCS();
                        if (isWithNone)
                        {
                            pGCS = GetSpatialRef1980PCS(6, zoneSNO, true, gcs);
                        }
                        else
                        {
                            pGCS = GetSpatialRef1980PCS(6, zoneSNO, false, gcs);
                        }
                    }
                    else if (DatumTypeIs == DatumType.enum1954With3)
                    {
                        // The 1954 branches pass the Beijing 1954 geographic system into
                        // GetSpatialRef1980PCS. That builder takes its datum from this argument
                        // and fixes only the projection's name strings.
                        IGeographicCoordinateSystem gcs = (IGeographicCoordinateSystem)GetSpatialRef1954GCS();
                        if (isWithNone)
                        {
                            pGCS = GetSpatialRef1980PCS(3, zoneSNO, true, gcs);
                        }
                        else
                        {
                            pGCS = GetSpatialRef1980PCS(3, zoneSNO, false, gcs);
                        }
                    }
                    else if (DatumTypeIs == DatumType.enum1954With6)
                    {
                        IGeographicCoordinateSystem gcs = (IGeographicCoordinateSystem)GetSpatialRef1954GCS();
                        if (isWithNone)
                        {
                            pGCS = GetSpatialRef1980PCS(6, zoneSNO, true, gcs);
                        }
                        else
                        {
                            pGCS = GetSpatialRef1980PCS(6, zoneSNO, false, gcs);
                        }
                    }
                    else if (DatumTypeIs == DatumType.enum2000With3)
                    {
                        IGeographicCoordinateSystem gcs = (IGeographicCoordinateSystem)GetSpatialRef2000GCS();
                        if (isWithNone)
                        {
                            pGCS = GetSpatialRef2000PCS(3, zoneSNO, true, gcs);
                        }
                        else
                        {
                            pGCS = GetSpatialRef2000PCS(3, zoneSNO, false, gcs);
                        }
                    }
                    else if (DatumTypeIs == DatumType.enum2000With6)
                    {
                        IGeographicCoordinateSystem gcs = (IGeographicCoordinateSystem)GetSpatialRef2000GCS();
                        if (isWithNone)
                        {
                            pGCS = GetSpatialRef2000PCS(6, zoneSNO, true, gcs);
                        }
                        else
                        {
                            pGCS = GetSpatialRef2000PCS(6, zoneSNO, false, gcs);
                        }
                    }
                }
                else
                {
                    pGCS = TkGeoDataset.SpatialReference;
                }
               
                //获取图廓面的角点
                IPointCollection pTkPtColl = (IPointCollection)(tk.Shape);
                // Collects the theoretical corner positions that failed. They are attached to the
                // single error for this frame.
                List<IPoint> pErrorPt = new List<IPoint>();

                //获取当前任务文件的理论的角点
                List<IGeometry> baseFrame = this.getFrame4Point(mapNo, pGCS);
                // baseFrame holds lower-left, upper-left, upper-right and lower-right, in that
                // order. It is empty when the sheet number does not parse, and then index 0 throws
                // and Execute catches it.
                CheckError ce = new CheckError();
                
                //左下角误差
                IPoint theoryPt = (IPoint)baseFrame[0];
                // Stored before any comparison, so the grid check still runs when this frame has
                // corner errors.
                leftLowerPt = theoryPt;
                // The data corner is the frame vertex nearest to the envelope corner, not the
                // envelope corner itself. A frame whose corners do not sit exactly on its bounding
                // box is still measured at its real vertices.
                IPoint dataPt = this.getLowerLeft(pTkPtColl, tkEnv);
                bool isError = false;
                CheckError ceTk = new CheckError();
                string errorDescription = "";
                
                // Example: with tolerance 0.1, a theoretical X of 38500000.00 and a data X of
                // 38500000.35, the difference 0.35 exceeds 0.1. The text "图廓左下角X理论值与实际值相差0.35" is
                // appended. Messages are joined with no separator.
                if (Math.Abs(theoryPt.X - dataPt.X) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.X - dataPt.X), 2);
                    errorDescription = errorDescription +"图廓左下角X理论值与实际值相差"+ distance;
                    // Added once for each failing axis, so a corner that is off in both X and Y
                    // appears twice in the list.
                    pErrorPt.Add(theoryPt);
                    
                }
                if (Math.Abs(theoryPt.Y - dataPt.Y) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.Y - dataPt.Y), 2);
                    errorDescription = errorDescription + "图廓左下角Y理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                    
                }

                //左上角
                theoryPt = (IPoint)baseFrame[1];
                // The upper-left, upper-right and lower-right corners below repeat the same
                // X-then-Y test against baseFrame[1], [2] and [3].
                dataPt = this.getTopLeft(pTkPtColl, tkEnv);
                if (Math.Abs(theoryPt.X - dataPt.X) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.X - dataPt.X), 2);
                    errorDescription = errorDescription + "图廓左上角X理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                }
                if (Math.Abs(theoryPt.Y - dataPt.Y) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.Y - dataPt.Y), 2);
                    errorDescription = errorDescription + "图廓左上角Y理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                }

                //右上角
                theoryPt = (IPoint)baseFrame[2];
                dataPt = this.getTopRight(pTkPtColl, tkEnv);
                if (Math.Abs(theoryPt.X - dataPt.X) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.X - dataPt.X), 2);
                    errorDescription = errorDescription + "图廓右上角X理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                }
                if (Math.Abs(theoryPt.Y - dataPt.Y) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.Y - dataPt.Y), 2);
                    errorDescription = errorDescription + "图廓右上角Y理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                }

                //右下角
                theoryPt = (IPoint)baseFrame[3];
                dataPt = this.getLowerRight(pTkPtColl, tkEnv);
                if (Math.Abs(theoryPt.X - dataPt.X) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.X - dataPt.X), 2);
                    errorDescription = errorDescription + "图廓右下角X理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                }
                if (Math.Abs(theoryPt.Y - dataPt.Y) > tolerence)
                {
                    isError = true;
                    double distance = Math.Round(Math.Abs(theoryPt.Y - dataPt.Y), 2);
                    errorDescription = errorDescription + "图廓右下角Y理论值与实际值相差" + distance;
                    pErrorPt.Add(theoryPt);
                }
                // Reports one error per frame, carrying the frame's OID and every corner message
                // together, rather than one error per corner.
                if (isError)
                {
                    ceTk.Rule = this;
                    ceTk.Tag = "";
                    ceTk.LayerName = ((IDataset)featClass).Name;
                    ceTk.ErrorFeatureOID = tk.OID;
                    ceTk.ErrorOldOID = tk.OID;
                    ceTk.ErrorDescription = errorDescription;

                    //图廓错误点扩展字段
                    ceTk.ExtendedAttribute = pErrorPt;

                    // results comes from RuleBase. Both checks append to it, and Execute does not
                    // clear it.
                    results.Add(ceTk);

                }
               
            }
        }

        //检查格网点
        private void CheckGridIsRight(IFeatureClass featClass, string fieldName, string fieldValue, string taskFileName)
        {
            List<IPoint> pErrorPt = null;//错误点
            
            // The query runs even when the early return just below follows, because no frame
            // corner is known.
            List<IFeature> gridList = this.getCheckFeature(featClass, fieldName, fieldValue);
            // When the frame check found zero or several frames, no grid errors are reported at
            // all.
            if (leftLowerPt == null) return;
            // If getTheoryGridPoint failed it returns null, and the ContainsKey call below then
            // throws. That ends the run through the catch in Execute.
            Dictionary<string, IPoint> theoryGridPoints = this.getTheoryGridPoint(leftLowerPt);
            List<IPoint> intersectPts = this.getGridIntersectPts(gridList);
            // Each distinct intersection yields at most one error: an X error, a Y error, or "not
            // a theoretical node".
            for (int i = 0; i < intersectPts.Count; i++)
            {
                IPoint intersectPt = intersectPts[i];
                // Builds a kilometre key by rounding to the nearest thousand and dropping three
                // digits. Example: X 38456789.6 becomes 38456.7896 after division, which rounds to
                // 38457 and gives "38457". Y 3210499.2 becomes 3210.4992, which rounds to 3210 and
                // gives "3210". The key is "384573210".
                double tempX = Math.Round(intersectPt.X, 3);
                double tempY = Math.Round(intersectPt.Y, 3);
                tempX = Math.Round(tempX / 1000) * 1000;
                tempY = Math.Round(tempY / 1000) * 1000;
               
                // After rounding to thousands the text usually has no '.', so the first branch
                // drops the last three characters. The second branch drops the three integer
                // digits before the point.
                int pos = tempX.ToString().IndexOf('.');
                string X = string.Empty;
                if (pos == -1)
                {
                    X = tempX.ToString().Substring(0, tempX.ToString().Length - 3);
                }
                else
                {
                    X = tempX.ToString().Substring(0, pos - 3);
                }
                int pos2 = tempY.ToString().IndexOf('.');
                string Y = string.Empty;
                if (pos2 == -1)
                {
                    Y = tempY.ToString().Substring(0, tempY.ToString().Length - 3);
                }
                else
                {
                    Y = tempY.ToString().Substring(0, pos2 - 3);
                }
                // getTheoryGridPoint builds its keys by truncating exact node values. So with a
                // spacing that is a multiple of 1000, an intersection within 500 of a node rounds
                // to that node's key.
                string key = X + Y;
                if (theoryGridPoints.ContainsKey(key))
                {
                    IPoint theoryPt = theoryGridPoints[key];
                    // X is tested before Y. When X fails, the Y difference is not reported for
                    // that intersection.
                    if (Math.Abs(theoryPt.X - intersectPt.X) > tolerence)
                    {
                        CheckError ce = new CheckError();
                        pErrorPt = new List<IPoint>();
                        ce.Rule = this;
                        ce.Tag = "";
                        ce.LayerName = ((IDataset)featClass).Name;
                        // An intersection comes from a pair of grid features rather than one, so
                        // no feature OID is recorded.
                        ce.ErrorOldOID = -1;
                        ce.ErrorFeatureOID = -1;
                        ce.ErrorDescription = "格网X值在理论点位X：" + theoryPt.X.ToString() + "处错误";
                        //格网错误点扩展字段
                        pErrorPt.Add(theoryPt);
                        ce.ExtendedAttribute = pErrorPt;
                        results.Add(ce);
                        continue;
                    }
                    else if (Math.Abs(theoryPt.Y - intersectPt.Y) > tolerence)
                    {
                        CheckError ce = new CheckError();
                        pErrorPt = new List<IPoint>();
                        ce.Rule = this;
                        ce.Tag = "";
                        ce.LayerName = ((IDataset)featClass).Name;
                        ce.ErrorOldOID = -1;
                        ce.ErrorFeatureOID = -1;
                        ce.ErrorDescription = "格网X值在理论点位Y：" + theoryPt.Y.ToString() + "处错误";
                        pErrorPt.Add(theoryPt);
                        ce.ExtendedAttribute = pErrorPt;
                        results.Add(ce);
                    }
                }
                else
                {
                    // The rounded key matches none of the 25 nodes, for example an intersection
                    // beyond the fifth step from the corner. Only here does Tag carry the
                    // intersection point as well.
                    CheckError ce = new CheckError();
                    
                    pErrorPt = new List<IPoint>();
                    List<IPoint> list=new List<IPoint>();
                    list.Add(intersectPts[i]);
                    ce.Rule = this;
                    ce.Tag = list;
                    ce.LayerName = ((IDataset)featClass).Name;
                    ce.ErrorOldOID = -1;
                    ce.ErrorFeatureOID = -1;
                    ce.ErrorDescription = "格网交点与理论值不同！";
                    pErrorPt.Add(intersectPts[i]);
                    ce.ExtendedAttribute = pErrorPt;
                    results.Add(ce);
                }
            }
        }

        //获取图廓理论格网的交点
        private Dictionary<string, IPoint> getTheoryGridPoint(IPoint startPt)
        {
            try
            {
                // Keyed by the same kilometre string that CheckGridIsRight builds, so the lookup
                // there is a plain dictionary hit.
                Dictionary<string, IPoint> dictPoint = new Dictionary<string, IPoint>();

                // Cuts off the fraction and the last three integer digits, then appends "000" to
                // round down to a thousand. Example: 38456123.4 gives "38456", which becomes
                // 38456000. A value whose text has no '.' makes pos - 3 negative and Substring
                // throws.
                int pos = startPt.X.ToString().LastIndexOf('.');
                string x = startPt.X.ToString().Substring(0, pos - 3);
                double X = Convert.ToDouble(x + "000");

                pos = startPt.Y.ToString().LastIndexOf('.');
                string y = startPt.Y.ToString().Substring(0, pos - 3);
                double Y = Convert.ToDouble(y + "000");

                // Builds 5×5 nodes starting one step past the rounded corner. Example: with a
                // corner at 38456000, 3210000 and a spacing of 1000, X runs from 38457000 to
                // 38461000 and Y from 3211000 to 3215000.
                for (int i = 0; i < 5; i++)
                {
                    double tempX = X + (i + 1) * gridDistance;
                    for (int j = 0; j < 5; j++)
                    {
                        IPoint gridPoint = new PointClass();
                        double tempY = Y + (j + 1) * gridDistance;

                        // Rounds to 3 decimals so the stored node and its key come from the same
                        // value.
                        double x2 = Math.Round(tempX, 3);
                        double y2 = Math.Round(tempY, 3);

                        // The key truncates three integer digits. With a spacing of 500, both
                        // 38457000 and 38457500 give "38457", so Add throws on the duplicate and
                        // the method returns null.
                        int pos2 = x2.ToString().IndexOf('.');
                        string X2 = string.Empty;
                        if (pos2 == -1)
                        {
                            X2 = x2.ToString().Substring(0, x2.ToString().Length - 3);
                        }
                        else
                        {
                            X2 = x2.ToString().Substring(0, pos2 - 3);
                        }
                        int pos3 = y2.ToString().IndexOf('.');
                        string Y2 = string.Empty;
                        if (pos3 == -1)
                        {
                            Y2 = y2.ToString().Substring(0, y2.ToString().Length - 3);
                        }
                        else
                        {
                            Y2 = y2.ToString().Substring(0, pos3 - 3);
                        }
                        string key = X2 + Y2;


                        gridPoint.X = x2;
                        gridPoint.Y = y2;
                        dictPoint.Add(key, gridPoint);
                    }
                }
                return dictPoint;
            }
            catch (Exception ex)
            {
                // Any failure, including a duplicate key or a corner coordinate with no decimal
                // point, is logged and turned into a null result.
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        //求相交线的交点
        private List<IPoint> getGridIntersectPts(List<IFeature> featList)
        {
            // Holds the text form of every point seen, repeats included. It is used only to decide
            // whether a point is new.
            List<string> strList = new List<string>();
            List<IPoint> pointList = new List<IPoint>();
            try
            {
                //求线的交点
                for (int i = 0; i < featList.Count; i++)
                {
                    IFeature pFeature1 = featList[i];
                    // Visits ordered pairs, so each pair of features is intersected twice. n
                    // features cost n(n-1) Intersect calls, and the second result of each pair is
                    // dropped by the key test.
                    for (int j = 0; j < featList.Count; j++)
                    {
                        IFeature pFeature2 = featList[j];
                        if (j != i)
                        {
                            //第一步：获取相交线段
                            ITopologicalOperator topoInt = pFeature1.Shape as ITopologicalOperator;
                            // Asks for a 0-dimensional result, which is a multipoint of the
                            // crossing points. Features that do not meet return an empty geometry
                            // and are skipped.
                            IGeometry geoTemp = topoInt.Intersect(pFeature2.Shape, esriGeometryDimension.esriGeometry0Dimension);
                            if (geoTemp != null && !geoTemp.IsEmpty)
                            {
                                IMultipoint multiPoint = geoTemp as IMultipoint;
                                IPointCollection pPointCollection = multiPoint as IPointCollection;
                                // Only the first crossing point of a pair is kept. Two lines that
                                // cross more than once contribute just one point.
                                IPoint pPoint = pPointCollection.get_Point(0);
                                // Duplicates are found by exact text match on X and Y, so points
                                // that differ only in the last printed digit are both kept.
                                string keyTemp = pPoint.X.ToString() + pPoint.Y.ToString();
                                if (!strList.Contains(keyTemp))
                                {
                                    pointList.Add(pPoint);
                                }
                                strList.Add(keyTemp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in any Intersect call is logged and the points gathered so far are
                // returned, so the grid check sees a partial list.
                LogHelper.Error.Append(ex);
            }
            return pointList;
        }

        //获取左下角的角点
        private IPoint getLowerLeft(IPointCollection pts, IEnvelope envTk)
        {

            // Returns the vertex nearest to the envelope's lower-left corner by straight-line
            // distance. The other three corner finders differ only in which envelope corner they
            // use.
            IPoint ptTemplet = new PointClass();
            ptTemplet = envTk.LowerLeft;
            double disTemp = -1;
            IPoint ptTemp = new PointClass();
            for (int i = 0; i < pts.PointCount; i++)
            {
                IPoint compPt = pts.get_Point(i);
                double distance = Math.Sqrt((compPt.X - ptTemplet.X) * (compPt.X - ptTemplet.X) + (compPt.Y - ptTemplet.Y) * (compPt.Y - ptTemplet.Y));
                // The first vertex seeds the minimum. Later vertices replace it only when strictly
                // closer, so on a tie the earlier vertex wins.
                if (i == 0)
                {
                    disTemp = distance;
                    ptTemp = compPt;
                }
                else
                {
                    if (distance < disTemp)
                    {
                        disTemp = distance;
                        ptTemp = compPt;
                    }
                }
            }
            // An empty collection skips the loop and returns the new, coordinate-less point
            // created above.
            return ptTemp;

        }

        //获取右下角的角点
        private IPoint getLowerRight(IPointCollection pts, IEnvelope envTk)
        {
            IPoint ptTemplet = new PointClass();
            // Same nearest-vertex search, measured from the envelope's lower-right corner.
            ptTemplet = envTk.LowerRight;
            double disTemp = -1;
            IPoint ptTemp = new PointClass();
            for (int i = 0; i < pts.PointCount; i++)
            {
                IPoint compPt = pts.get_Point(i);
                double distance = Math.Sqrt((compPt.X - ptTemplet.X) * (compPt.X - ptTemplet.X) + (compPt.Y - ptTemplet.Y) * (compPt.Y - ptTemplet.Y));
                if (i == 0)
                {
                    disTemp = distance;
                    ptTemp = compPt;
                }
                else
                {
                    if (distance < disTemp)
                    {
                        disTemp = distance;
                        ptTemp = compPt;
                    }
                }
            }
            return ptTemp;
        }

        //获取右上角的角点
        private IPoint getTopRight(IPointCollection pts, IEnvelope envTk)
        {
            IPoint ptTemplet = new PointClass();
            // Same nearest-vertex search, measured from the envelope's upper-right corner.
            ptTemplet = envTk.UpperRight;
            double disTemp = -1;
            IPoint ptTemp = new PointClass();
            for (int i = 0; i < pts.PointCount; i++)
            {
                IPoint compPt = pts.get_Point(i);
                double distance = Math.Sqrt((compPt.X - ptTemplet.X) * (compPt.X - ptTemplet.X) + (compPt.Y - ptTemplet.Y) * (compPt.Y - ptTemplet.Y));
                if (i == 0)
                {
                    disTemp = distance;
                    ptTemp = compPt;
                }
                else
                {
                    if (distance < disTemp)
                    {
                        disTemp = distance;
                        ptTemp = compPt;
                    }
                }
            }
            return ptTemp;
        }

        //获取左上角的角点
        private IPoint getTopLeft(IPointCollection pts, IEnvelope envTk)
        {
            IPoint ptTemplet = new PointClass();
            // Same nearest-vertex search, measured from the envelope's upper-left corner.
            ptTemplet = envTk.UpperLeft;
            double disTemp = -1;
            IPoint ptTemp = new PointClass();
            for (int i = 0; i < pts.PointCount; i++)
            {
                IPoint compPt = pts.get_Point(i);
                double distance = Math.Sqrt((compPt.X - ptTemplet.X) * (compPt.X - ptTemplet.X) + (compPt.Y - ptTemplet.Y) * (compPt.Y - ptTemplet.Y));
                if (i == 0)
                {
                    disTemp = distance;
                    ptTemp = compPt;
                }
                else
                {
                    if (distance < disTemp)
                    {
                        disTemp = distance;
                        ptTemp = compPt;
                    }
                }
            }
            return ptTemp;
        }

        //获取当前图幅号理论上的坐标
        private List<IGeometry> getFrame4Point(string mapNo, ISpatialReference spatialRef)
        {
            List<IGeometry> pPointList = new List<IGeometry>();
            double startX = 0;
            double startY = 0;
            double endX = 0;
            double endY = 0;
            long scale = 0;
            IGeometry pGeo = null;


       
            // The out values arrive as west and east longitude, then south and north latitude, all
            // in degrees. The scale is not used here. When parsing fails, an empty list is
            // returned.
            if (GetLBFormMapNum(mapNo, ref startX, ref endX, ref startY, ref endY, ref scale))
            {
                //定义地理坐标参考
                ISpatialReferenceFactory pSrfactory = new SpatialReferenceEnvironmentClass();
                // The corner degrees are always tagged as Xian 1980, whatever DatumTypeIs says,
                // and are then projected into spatialRef.
                IGeographicCoordinateSystem GeoSRef = pSrfactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_Xian1980);


                ISpatialReference ISpatialRef = (ISpatialReference)GeoSRef;

                IPoint sLowerPt = new PointClass();
                IPoint sUpperPt = new PointClass();
                IPoint eLowerPt = new PointClass();
                IPoint eUpperPt = new PointClass();
                sLowerPt.PutCoords(startX, startY);
                sLowerPt.SpatialReference = ISpatialRef;
                pGeo = (IGeometry)sLowerPt;
                // Project changes the point in place. pGeo and sLowerPt are the same object, so
                // the list holds the projected point.
                pGeo.Project(spatialRef);
                pPointList.Add(pGeo);
                sUpperPt.PutCoords(startX, endY);
                sUpperPt.SpatialReference = ISpatialRef;
                pGeo = (IGeometry)sUpperPt;
                pGeo.Project(spatialRef);
                pPointList.Add(pGeo);
                // The third point is (east, north), the upper-right corner, and the fourth is
                // (east, south), the lower-right. This order matches the indexes used in
                // CheckTkIsRight.
                eLowerPt.PutCoords(endX, endY);
                eLowerPt.SpatialReference = ISpatialRef;
                pGeo = (IGeometry)eLowerPt;
                pGeo.Project(spatialRef);
                pPointList.Add(pGeo);
                eUpperPt.PutCoords(endX, startY);
                eUpperPt.SpatialReference = ISpatialRef;
                pGeo = (IGeometry)eUpperPt;
                pGeo.Project(spatialRef);
                pPointList.Add(pGeo);

            }

            return pPointList;
        }

        //获取指定类型、字段状态、字段值的所有要素
        private List<IFeature> getCheckFeature(IFeatureClass featClass, string fieldName, string fieldValue)
        {
            List<IFeature> retFeatList = new List<IFeature>();

            IQueryFilter queryFilter = new QueryFilterClass();
            // Single quotes in the value are doubled and a null value becomes empty. For example,
            // "a'b" gives "F = 'a''b'". The field name is inserted as given.
            queryFilter.WhereClause = fieldName + " = '" + (fieldValue ?? string.Empty).Replace("'", "''") + "'";

            // A non-recycling cursor returns a separate feature object on each call, so the
            // features kept in the list stay distinct.
            IFeatureCursor featCursor = featClass.Search(queryFilter, false);
            IFeature curFeat = featCursor.NextFeature();
            while (curFeat != null)
            {
                retFeatList.Add(curFeat);
                curFeat = featCursor.NextFeature();
            }

            return retFeatList;
        }

        //获取带号经纬度范围
        bool GetLBFormMapNum(string pNewMapNum, ref double pLongitude1, ref double pLongitude2, ref double pLatitude1, ref double pLatitude2, ref long pScale)
        {
            // A 1:1,000,000 sheet spans 6 degrees of longitude and 4 of latitude. The finer sheets
            // below divide these spans.
            int pStartJW = 6;
            int pStartWW = 4;
            long iLongiSpan;
            long iLatitSpan;
            int zoneNum = 0;
            long LineNum;
            long ColNum;
            long LongiNum;
            string strTemp;
            double dLeftLong;
            double dLeftLati;
            int LongZone;

            //判断图幅的类型
            string strType = pNewMapNum.Substring(0, 1);
            string zoneNumStr = pNewMapNum.Substring(1, 2);

            // The first character picks the latitude row: A or 1 gives 1, and V gives 22. Any
            // other character returns false.
            switch (strType.ToUpper())
            {
                case "A":
                case "1":
                    zoneNum = 1;
                    break;
                case "B":
                case "2":
                    zoneNum = 2;
                    break;
                case "C":
                case "3":
                    zoneNum = 3;
                    break;
                case "D":
                case "4":
                    zoneNum = 4;
                    break;
                case "E":
                case "5":
                    zoneNum = 5;
                    break;
                case "F":
                case "6":
                    zoneNum = 6;
                    break;
                case "G":
                case "7":
                    zoneNum = 7;
                    break;
                case "H":
                case "8":
                    zoneNum = 8;
                    break;
                case "I":
                case "9":
                    zoneNum = 9;
                    break;
                case "J":
                case "10":
                    zoneNum = 10;
                    break;
                case "K":
                case "11":
                    zoneNum = 11;
                    break;
                case "L":
                case "12":
                    zoneNum = 12;
                    break;
                case "M":
                case "13":
                    zoneNum = 13;
                    break;
                case "N":
                case "14":
                    zoneNum = 14;
                    break;
                case "O":
                case "15":
                    zoneNum = 15;
                    break;
                case "P":
                case "16":
                    zoneNum = 16;
                    break;
                case "Q":
                case "17":
                    zoneNum = 17;
                    break;
                case "R":
                case "18":
                    zoneNum = 18;
                    break;
                case "S":
                case "19":
                    zoneNum = 19;
                    break;
                case "T":
                case "20":
                    zoneNum = 20;
                    break;
                case "U":
                case "21":
                    zoneNum = 21;
                    break;
                case "V":
                case "22":
                    zoneNum = 22;
                    break;
                default:
                    return false;
            }
            // Characters 1–2 are the longitude column. Values above 60 return false, and
            // non-digits throw a FormatException.
            LongZone = Convert.ToInt32(zoneNumStr);
            if (LongZone > 60)
            {
                return false;
            }
            switch (zoneNum)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    // Rows 1–15 span 6 degrees of longitude, rows 16–19 span 12, and rows 20–22
                    // span 24.
                    iLongiSpan = pStartJW;
                    break;
                case 16:
                case 17:
                case 18:
                case 19:
                    iLongiSpan = 12;
                    break;
                case 20:
                case 21:
                case 22:
                    iLongiSpan = 24;
                    break;
                default:
                    return false;
            }
            iLatitSpan = pStartWW;

            LineNum = 0;

            // The length is measured on the trimmed number. A length of 3 or 4 means a whole
            // 1:1,000,000 sheet, 10 means a subdivided sheet, and anything else returns false.
            switch ((pNewMapNum.Trim().Length))
            {
                case 3:
                case 4:
                    // Example: "J50" gives a longitude of 19*6 = 114 to 120, and a latitude of 9*4
                    // = 36 to 40.
                    LineNum = 1;
                    pScale = 1000000;
                    strTemp = "A";
                    //经度范围
                    pLongitude1 = (LongZone - 31) * pStartJW;
                    pLongitude2 = pLongitude1 + iLongiSpan;
                    //纬度范围
                    pLatitude1 = (zoneNum - 1) * pStartWW;
                    pLatitude2 = pLatitude1 + iLatitSpan;
                    return true;

                case 10:
                    // Character 3 is the scale letter, and LineNum is the count of rows and
                    // columns per million sheet. An unknown letter leaves LineNum at 0, so the
                    // range test below returns false.
                    strTemp = pNewMapNum.Substring(3, 1);
                    switch (strTemp.ToUpper())
                    {
                        case "B":
                            LineNum = 2;
                            pScale = 500000;
                            break;
                        case "C":
                            LineNum = 4;
                            pScale = 250000;
                            break;
                        case "D":
                            LineNum = 12;
                            pScale = 100000;
                            break;
                        case "E":
                            LineNum = 24;
                            pScale = 50000;
                            break;
                        case "F":
                            LineNum = 48;
                            pScale = 25000;
                            break;
                        case "G":
                            LineNum = 96;
                            pScale = 10000;
                            break;
                        case "H":
                            LineNum = 192;
                            pScale = 5000;
                            break;

                    }
                    break;
                default:
                    return false;
            }

            // Characters 4–6 are the row, counted from the north edge. Characters 7–9 are the
            // column, counted from the west edge. Each must lie between 1 and LineNum.
            ColNum = Convert.ToInt32(pNewMapNum.Substring(4, 3));
            LongiNum = Convert.ToInt32(pNewMapNum.Substring(7, 3));
            if (ColNum < 1 || ColNum > LineNum)
            {
                return false;
            }

            if (LongiNum < 1 || LongiNum > LineNum)
            {
                return false;
            }
            double oneDesWidthtemp;
            double oneDesHeighttemp;
            // Example: for "J50D010010", LineNum is 12, so a sheet spans 1800 seconds (0.5
            // degrees) by 1200 seconds (1/3 degree). West is 114 + 9*0.5 = 118.5 and east is 119.
            oneDesWidthtemp = Convert.ToDouble(iLongiSpan * 3600.0 / Convert.ToDouble(LineNum));
            oneDesHeighttemp = Convert.ToDouble(iLatitSpan * 3600.0 / Convert.ToDouble(LineNum));
            dLeftLong = Convert.ToDouble((LongZone - 31) * pStartJW + Convert.ToDouble(((LongiNum - 1) * oneDesWidthtemp) / 3600.0));
            // Rows are counted down from the top of the million sheet. For the example, south is
            // 36 + 4 - 10/3 ≈ 36.667 and north is 37.
            dLeftLati = Convert.ToDouble((zoneNum - 1) * pStartWW + iLatitSpan - Convert.ToDouble(ColNum * oneDesHeighttemp / 3600.0));
            pLongitude1 = Convert.ToDouble(dLeftLong);
            pLongitude2 = Convert.ToDouble(pLongitude1 + Convert.ToDouble(oneDesWidthtemp / 3600.0));
            pLatitude1 = Convert.ToDouble(dLeftLati);
            pLatitude2 = Convert.ToDouble(pLatitude1 + Convert.ToDouble(oneDesHeighttemp / 3600.0));
            return true;
        }

    

        /// <summary>
        /// 创建2000坐标系
        /// </summary>
        /// <param name="iZoneInterval">分带跨度</param>
        /// <param name="iZoneNo">带号</param>
        /// <param name="bWithZoneNum">是否带带号</param>
        /// <param name="gcs"></param>
        /// <returns></returns>
        public static ISpatialReference GetSpatialRef2000PCS(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            try
            {

                // Builds a metre-based Gauss-Kruger reference on the given geographic system. The
                // zone number sets both the central meridian and, optionally, the easting prefix.
                IProjectedCoordinateSystem pgGroup = new ProjectedCoordinateSystemClass();
                ISpatialReferenceFactory pSrfactory = new SpatialReferenceEnvironmentClass();
                IProjection projection = null;
                //Unit,线性单位
                double pUnitValue = 1;
                object missing = System.Reflection.Missing.Value;
                string unitnameIs = "Meter";

                IUnit pUnit = pSrfactory.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter);

                ((ILinearUnitEdit)pUnit).DefineEx(unitnameIs, null, null, null, ref pUnitValue);

                projection = pSrfactory.CreateProjection((int)esriSRProjectionType.esriSRProjection_GaussKruger);

                object name = "2000CGCS";
                object geoCoodSys = gcs;
                object coordUnit = pUnit;
                object proj = projection;
                double param1 = 500000;
                double param2 = 0;
                object alias = "2000_GaussKruger";
                object abbrd = "GaussKruger";
                object remak = "GaussKruger is the projection";
                object usage = "";
                string newparam1;
                // Prefixes the zone number to the false easting as text. Zone 38 gives "38" +
                // "500000", which becomes 38500000.
                if (bWithZoneNum)
                {
                    newparam1 = param1.ToString();
                    newparam1 = iZoneNo.ToString() + newparam1;
                    param1 = Convert.ToDouble(newparam1);
                }

                // The central meridian in degrees follows from the zone: 3*iZoneNo for 3° zones
                // (zone 38 gives 114), and 6*iZoneNo-3 for 6° zones. Any other interval leaves it
                // at 0.
                if (iZoneInterval == 3)
                {
                    param2 = 3 * iZoneNo;
                }
                else if (iZoneInterval == 6)
                {
                    param2 = 6 * iZoneNo - 3;
                }

                // The default parameters are filled by index. Index 2 receives the central
                // meridian computed above, and the other indexes get fixed values.
                IParameter[] projparams = ((IProjectionGEN)projection).GetDefaultParameters();
                ((IParameterEdit)projparams[0]).Value = param1;//假东
                ((IParameterEdit)projparams[1]).Value = 0;
                ((IParameterEdit)projparams[2]).Value = param2;
                ((IParameterEdit)projparams[3]).Value = 1;//比例因子
                ((IParameterEdit)projparams[4]).Value = 0;
                object wktParams = projparams;
                // A failed Define is only logged. The returned reference then has not been
                // defined.
                try
                {
                    ((IProjectedCoordinateSystemEdit)pgGroup).Define(name, alias, abbrd, remak, usage, geoCoodSys, coordUnit, proj, wktParams);//定义投影参考系
                }
                catch (Exception e)
                {
                  LogHelper.Error.Append(e);
                }


                return pgGroup as ISpatialReference;
            }
            catch (Exception ex)
            {
              LogHelper.Error.Append(ex);
                // Only failures outside Define reach this point, and they yield null.
                return null;

            }


        }

        /// <summary>
        /// 创建1980坐标系
        /// </summary>
        /// <returns></returns>
        ISpatialReference GetSpatialRef1980PCS(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            try
            {

                // Follows the same steps as GetSpatialRef2000PCS, with different name strings.
                // Example: a 6-degree zone 20 gives a central meridian of 117, and a prefixed
                // false easting of 20500000.
                IProjectedCoordinateSystem pgGroup = new ProjectedCoordinateSystemClass();
                ISpatialReferenceFactory pSrfactory = new SpatialReferenceEnvironmentClass();
                IProjection projection = null;
                //Unit,线性单位
                double pUnitValue = 1;
                object missing = System.Reflection.Missing.Value;
                string unitnameIs = "Meter";

                IUnit pUnit = pSrfactory.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter);

                ((ILinearUnitEdit)pUnit).DefineEx(unitnameIs, null, null, null, ref pUnitValue);

                projection = pSrfactory.CreateProjection((int)esriSRProjectionType.esriSRProjection_GaussKruger);

                object name = "1980CGCS";
                object geoCoodSys = gcs;
                object coordUnit = pUnit;
                object proj = projection;
                double param1 = 500000;
                double param2 = 0;
                object alias = "1980_GaussKruger";
                object abbrd = "GaussKruger";
                object remak = "GaussKruger is the projection";
                object usage = "";
                string newparam1;
                if (bWithZoneNum)
                {
                    newparam1 = param1.ToString();
                    newparam1 = iZoneNo.ToString() + newparam1;
                    param1 = Convert.ToDouble(newparam1);
                }

                // 3-degree zones use 3*zone and 6-degree zones use 6*zone-3. Any other interval
                // leaves the central meridian at 0.
                if (iZoneInterval == 3)
                {
                    param2 = 3 * iZoneNo;
                }
                else if (iZoneInterval == 6)
                {
                    param2 = 6 * iZoneNo - 3;
                }

                IParameter[] projparams = ((IProjectionGEN)projection).GetDefaultParameters();
                ((IParameterEdit)projparams[0]).Value = param1;//假东
                ((IParameterEdit)projparams[1]).Value = 0;
                ((IParameterEdit)projparams[2]).Value = param2;
                ((IParameterEdit)projparams[3]).Value = 1;//比例因子
                ((IParameterEdit)projparams[4]).Value = 0;
                object wktParams = projparams;
                try
                {
                    ((IProjectedCoordinateSystemEdit)pgGroup).Define(name, alias, abbrd, remak, usage, geoCoodSys, coordUnit, proj, wktParams);//定义投影参考系
                }
                catch (Exception e)
                {
                   LogHelper.Error.Append(e);
                }


                return pgGroup as ISpatialReference;
            }
            catch (Exception ex)
            {
              LogHelper.Error.Append(ex);
                return null;

            }


        }


        /// <summary>
        /// 创建1954坐标系
        /// </summary>
        /// <param name="iZoneInterval">分带跨度</param>
        /// <param name="iZoneNo">带号</param>
        /// <param name="bWithZoneNum">是否带带号</param>
        /// <param name="gcs"></param>
        /// <returns></returns>
        ISpatialReference GetSpatialRef1954PCS(int iZoneInterval, int iZoneNo, bool bWithZoneNum, IGeographicCoordinateSystem gcs)
        {
            try
            {

                // Builds the same Gauss-Kruger parameters as the 1980 and 2000 builders, under
                // 1954 names.
                IProjectedCoordinateSystem pgGroup = new ProjectedCoordinateSystemClass();
                ISpatialReferenceFactory pSrfactory = new SpatialReferenceEnvironmentClass();
                IProjection projection = null;
                //Unit,线性单位
                double pUnitValue = 1;
                object missing = System.Reflection.Missing.Value;
                string unitnameIs = "Meter";

                IUnit pUnit = pSrfactory.CreateUnit((int)esriSRUnitType.esriSRUnit_Meter);

                ((ILinearUnitEdit)pUnit).DefineEx(unitnameIs, null, null, null, ref pUnitValue);

                projection = pSrfactory.CreateProjection((int)esriSRProjectionType.esriSRProjection_GaussKruger);

                object name = "1954CGCS";
                object geoCoodSys = gcs;
                object coordUnit = pUnit;
                object proj = projection;
                double param1 = 500000;
                double param2 = 0;
                object alias = "1954_GaussKruger";
                object abbrd = "GaussKruger";
                object remak = "GaussKruger is the projection";
                object usage = "";
                string newparam1;
                if (bWithZoneNum)
                {
                    newparam1 = param1.ToString();
                    newparam1 = iZoneNo.ToString() + newparam1;
                    param1 = Convert.ToDouble(newparam1);
                }

                if (iZoneInterval == 3)
                {
                    param2 = 3 * iZoneNo;
                }
                else if (iZoneInterval == 6)
                {
                    param2 = 6 * iZoneNo - 3;
                }

                IParameter[] projparams = ((IProjectionGEN)projection).GetDefaultParameters();
                ((IParameterEdit)projparams[0]).Value = param1;//假东
                ((IParameterEdit)projparams[1]).Value = 0;
                ((IParameterEdit)projparams[2]).Value = param2;
                ((IParameterEdit)projparams[3]).Value = 1;//比例因子
                ((IParameterEdit)projparams[4]).Value = 0;
                object wktParams = projparams;
                try
                {
                    ((IProjectedCoordinateSystemEdit)pgGroup).Define(name, alias, abbrd, remak, usage, geoCoodSys, coordUnit, proj, wktParams);//定义投影参考系
                }
                catch (Exception e)
                {
                   LogHelper.Error.Append(e);
                }


                return pgGroup as ISpatialReference;
            }
            catch (Exception ex)
            {
              LogHelper.Error.Append(ex);
                return null;
            }


        }



        /// <summary>
        /// 创建1980地理坐标系
        /// </summary>
        /// <returns></returns>
        ISpatialReference GetSpatialRef1980GCS()
        {

            //定义地理坐标参考
            ISpatialReferenceFactory pSrfactory = new SpatialReferenceEnvironmentClass();

            ISpatialReference ISpatialRef = null;
            // Uses the factory's predefined Xian 1980 geographic system.
            ISpatialRef = pSrfactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_Xian1980);
            return ISpatialRef;

        }
        /// <summary>
        /// 创建1954地理坐标系
        /// </summary>
        /// <returns></returns>
        ISpatialReference GetSpatialRef1954GCS()
        {

            //定义地理坐标参考
            ISpatialReferenceFactory pSrfactory = new SpatialReferenceEnvironmentClass();

            ISpatialReference ISpatialRef = null;
            // Uses the factory's predefined Beijing 1954 geographic system.
            ISpatialRef = pSrfactory.CreateGeographicCoordinateSystem((int)esriSRGeoCSType.esriSRGeoCS_Beijing1954);
            return ISpatialRef;


        }

        /// <summary>
        /// 创建2000地理坐标系
        /// </summary>
        /// <returns></returns>
        ISpatialReference GetSpatialRef2000GCS()
        {
            try
            {


                //定义地理坐标参考
                ISpatialReferenceFactory3 pSrf = new SpatialReferenceEnvironmentClass();

                IGeographicCoordinateSystem gcs = null;

                // Defines the 2000 system by hand, from a spheroid with a semi-major axis of
                // 6378137 metres and a flattening of 1/298.257222101. It uses degree units and the
                // Greenwich prime meridian.
                ISpheroid pSpheroid = new SpheroidClass();
                IDatum pDatum = new DatumClass();

                string gcs2000 = "GCS2000";
                double pSemiMajorAxis = 6378137;

                double pFalttening = 1 / 298.257222101;

                ((ISpheroidEdit)pSpheroid).DefineEx(gcs2000, null, null, null, ref pSemiMajorAxis, ref pFalttening);
                ((IDatumEdit)pDatum).DefineEx(gcs2000, null, null, null, pSpheroid);


                IUnit pUnit = pSrf.CreateUnit((int)esriSRUnitType.esriSRUnit_Degree);
                IPrimeMeridian pPM = pSrf.CreatePrimeMeridian((int)esriSRPrimeMType.esriSRPrimeM_Greenwich);

                gcs = new GeographicCoordinateSystemClass();
                IGeographicCoordinateSystemEdit gcsEdit = gcs as IGeographicCoordinateSystemEdit;
                IAngularUnit pAngleUnit = pUnit as IAngularUnit;

                string name = "国家2000坐标系";
                string alias = "GCS_2000";
                string abbrd = "国家2000坐标系";
                string remark = "2000";

                try
                {
                    // If DefineEx fails, the method returns null without logging. Other failures
                    // are logged by the outer catch.
                    gcsEdit.DefineEx(gcs2000, name, alias, abbrd, remark, pDatum, pPM, pAngleUnit);
                }
                catch
                {
                    return null;
                }


                return gcs;
            }
            catch (Exception ex)
            {
              LogHelper.Error.Append(ex);
                return null;
            }

        }




        //根据图幅号给定值求图幅号所在带号 
        private int GetZoneNO(string strMapNo)
        {
            int iZoneSNO;
            string sNewZoneS;
            double dZoneS;
            string sType;
            double dZoneWidth = 0;

            int iTBHth;
            double dMapLatitude;
            int ErrorValue;

            //为防止传入E44H0002等省级图、分省图之类图幅号
            try
            {
                // Reads the longitude column from characters 1–2, the scale letter from character
                // 3, and the sheet column from characters 7–9. A number shorter than 10 characters
                // throws and yields 9999.
                sNewZoneS = strMapNo.Substring(1, 2);
                dZoneS = Convert.ToDouble(sNewZoneS);
                sType = strMapNo.Substring(3, 1).ToUpper();
                dZoneWidth = 0;
                iTBHth = Convert.ToInt32(strMapNo.Substring(7, 3));

                #region GetZone
                //判断图幅类型
                switch (sType)
                {
                    // Sets the longitude width of one sheet in seconds for each scale letter. An
                    // unlisted letter leaves the width at 0.
                    case "A":
                        dZoneWidth = 6 * 60 * 60; break;
                    case "B":
                        dZoneWidth = 3 * 60 * 60; break;
                    case "C":
                        dZoneWidth = 1.5 * 60 * 60; break;
                    case "D":
                        dZoneWidth = 0.5 * 60 * 60; break;
                    case "E":
                        dZoneWidth = 0.25 * 60 * 60; break;
                    case "F":
                        dZoneWidth = 7.5 * 60; break;
                    case "G":
                        dZoneWidth = 3.75 * 60; break;
                    case "H":
                        dZoneWidth = 1.875 * 60; break;
                }

                //根据图幅编号计算其所在带号
                //计算横坐标所在行列位置

                dMapLatitude = (((dZoneS - 31) * 6 * 60 * 60) + (iTBHth - 1) * dZoneWidth) / 3600;
                //根据横坐标行号计算所在带号
                if (strMapNo.Substring(3, 1).ToUpper() == "G" || strMapNo.Substring(3, 1).ToUpper() == "H" || strMapNo.Substring(3, 1).ToUpper() == "I")
                {
                    // The cast applies before the division. For a G sheet in column 50 with sheet
                    // column 1, the longitude is 114, so (int)115.5 = 115, and 115/3 = 38.
                    iZoneSNO = (int)(dMapLatitude + 1.5) / 3;
                }
                else
                {
                    // Example: for "J50D010010", the longitude is (19*21600 + 9*1800)/3600 =
                    // 118.5. Then (int)124.5 = 124, and 124/6 = 20.
                    iZoneSNO = (int)(dMapLatitude + 6) / 6;
                }
                #endregion

            }
            catch
            {
                // 9999 is returned as the zone on any parse failure and is passed on unchanged to
                // the reference builders.
                ErrorValue = 9999;
                return ErrorValue;
            }
            return iZoneSNO;
        }

        //////////////////////////////////////
        //根据图幅号获取西南、东北角点坐标
        private bool GetLBFormMapNO(string sMapNO, out double dSWX, out double dSWY, out double dNEX, out double dNEY, out enumMapScale iScale, out double dJingCha, out double dWeiCha)
        {
            // Works on the trimmed, upper-case number, so lower-case letters are accepted.
            sMapNO = sMapNO.Trim().ToUpper();

            dSWX = 0;
            dSWY = 0;
            dNEX = 0;
            dNEY = 0;
            iScale = 0;

            dJingCha = 0;//经差
            dWeiCha = 0;//纬差

            // Names shorter than 3 characters are rejected before any Substring call.
            if (sMapNO.Length < 3)
            {
                return false;
            }

            int StartJW = 6;//初始经差：1:100w
            int StartWW = 4;//初始纬差:1:100w

            double dWidth = 0;
            double dHeigth = 0;

            // Characters 1–2 are the longitude column. Values above 60 are rejected, and
            // non-digits throw.
            int iCol = Convert.ToInt32(sMapNO.Substring(1, 2));
            if (iCol > 60)
            {
                return false;
            }

            char pCh = sMapNO.Substring(0, 1)[0];
            // The row comes from the character code minus 64, so 'A' gives 1 and 'J' gives 10. A
            // digit gives a row below 1 and is rejected.
            int iRow = Convert.ToInt32(pCh) - 64;

            // Uses the same row bands as GetLBFormMapNum: rows 1–15 span 6 degrees, rows 16–19
            // span 12 and rows 20–22 span 24.
            if ((iRow >= 1) && iRow < 16)
            {
                StartJW = 6;
            }
            else if (iRow >= 16 && iRow < 20)
            {
                StartJW = 12;
            }
            else if (iRow >= 20 && iRow <= 22)
            {
                StartJW = 24;
            }
            else
            {
                return false;
            }
            StartWW = 4;


            int iLineNum = 0;
            switch (sMapNO.Length)
            {
                // A 3-character number sets the scale, then leaves the switch and returns false
                // from the final line.
                case 3:
                    iScale = enumMapScale.Scale_100WM;
                    break;
                case 4://1:100万标准图幅
                    {
                        // Example: "J50A" gives a south-west corner of (114, 36), a north-east
                        // corner of (120, 40), and differences of 6 and 4 degrees.
                        iLineNum = 1;
                        iScale = enumMapScale.Scale_50w;
                        string sType = "A";
                        dWidth = 3;//3秒
                        dHeigth = 2;

                        //经度
                        dSWX = (iCol - 31) * 6;
                        dNEX = dSWX + StartJW;
                        //纬度区
                        dSWY = (iRow - 1) * StartWW;
                        dNEY = dSWY + StartWW;

                        dJingCha = StartJW;
                        dWeiCha = StartWW;
                        return true;
                    }
                case 10://
                    {
                        // An unknown scale letter leaves iLineNum at 0, so the row and column
                        // range tests reject the number.
                        string sType = sMapNO.Substring(3, 1);
                        switch (sType.ToUpper())
                        {
                            case "B":
                                iLineNum = 2;
                                iScale = enumMapScale.Scale_50w;
                                break;
                            case "C":
                                iLineNum = 4;
                                iScale = enumMapScale.Scale_25w;
                                break;
                            case "D":
                                iLineNum = 12;
                                iScale = enumMapScale.Scale_10W;
                                break;
                            case "E":
                                iLineNum = 24;
                                iScale = enumMapScale.Scale_5W;
                                break;
                            case "F":
                                iLineNum = 48;
                                iScale = enumMapScale.Scale_2_5W;
                                break;
                            case "G":
                                iLineNum = 96;
                                iScale = enumMapScale.Scale_1W;
                                break;
                            case "H":
                                iLineNum = 192;
                                iScale = enumMapScale.Scale_5000;
                                break;
                            default:
                                break;
                        }
                        // iSolution is the row counted from the north edge, and iTBHth is the
                        // column counted from the west edge.
                        int iSolution = Convert.ToInt32(sMapNO.Substring(4, 3));
                        int iTBHth = Convert.ToInt32(sMapNO.Substring(7, 3));
                        if (iSolution < 1 || iSolution > iLineNum)
                        {
                            return false;
                        }
                        if (iTBHth < 1 || iTBHth > iLineNum)
                        {
                            return false;
                        }
                        //每图幅对应的经纬差
                        dWidth = Convert.ToDouble((StartJW * 3600.0) / iLineNum);
                        // The sheet size is in seconds. LineNum 12 gives 1800 by 1200 seconds.
                        dHeigth = Convert.ToDouble((StartWW * 3600.0) / iLineNum);
                        //经度
                        dSWX = Convert.ToDouble((iCol - 31) * 6 + Convert.ToDouble(((iTBHth - 1) * dWidth) / 3600.0));

                        // Example: for "J50D010010", the south-west longitude is 114 + 9*1800/3600
                        // = 118.5, so the north-east longitude is 119.
                        dNEX = dSWX + Convert.ToDouble(dWidth / 3600.0);

                        //纬度
                        dSWY = Convert.ToDouble(iRow) * 4 - Convert.ToDouble((iSolution * dHeigth) / 3600.0);
                        // The south latitude is row*4 minus iSolution sheet heights, which is 40 -
                        // 10/3 ≈ 36.667 for the example. North is one sheet higher, at 37.
                        dNEY = dSWY + Convert.ToDouble(dHeigth / 3600.0);

                        dJingCha = Convert.ToDouble(dWidth / 3600.0);
                        dWeiCha = Convert.ToDouble(dHeigth / 3600.0);

                        return true;
                    }
                default:
                    return false;
            }
            // Reached only by the 3-character case. All other cases return inside the switch.
            return false;
        }

    }
}
