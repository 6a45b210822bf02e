/*
 * Edge-matches a contour line layer against the layer of the same name in the bottom and right
 * neighbour sheets, and leaves the geometric and elevation comparison to
 * MatchCheckerClass4TerlLine. Execute wraps ExecuteByChecker, which derives the sheet number and
 * frame and opens the neighbour workspaces and classes. For each neighbour it first calls
 * CheckAndAlertSpatial, which sets the shared _isNeedProject flag, and then CheckByFeatureClass,
 * which reads that flag, configures the checker and turns its records into CheckError entries. A
 * missing neighbour is logged and skipped. A missing base layer, or neither neighbour layer
 * opening, makes the run return false. The checker's log and progress events are forwarded to the
 * rule's own.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;

using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.DataSource;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 相邻图幅等高线接边检查(自动上下和左右图幅)
    /// 等高线图层和其他层分开检查，否则容易漏掉等高线和等高线比较的情况
    /// </summary>
    [Serializable]
    public class TerlLineJoinBetweenFrame : RuleBase
    {
        /// <summary>
        /// Sets the identity strings kept by RuleBase; no help string is set here.
        /// </summary>
        public TerlLineJoinBetweenFrame()
        {
            this.name = "TerlLineJoinBetweenFrame";
            this.aliasName = "相邻图幅等高线接边检查(自动获取等高距)";
            this.category = "接边检查规则";
        }

        /// <summary>
        /// These runtime objects are NonSerialized so the serializable rule keeps only its
        /// parameters; ExecuteByChecker rebuilds them on every run.
        /// </summary>
        [NonSerialized]
        private MapID mapID;//基准图幅
        /// <summary>
        /// Used by the time log and both CheckByFeatureClass calls; a null frame makes the Envelope
        /// access throw, which Execute's catch turns into false.
        /// </summary>
        [NonSerialized]
        private IGeometry frameGeo;//基准图幅的范围-推理出来
        //右邻图幅工作区
        [NonSerialized]
        private IFeatureWorkspace pRightWorkspace;//右邻图幅工作区
        /// <summary>
        /// Both workspaces live in fields for the whole run and are released and nulled at the end
        /// of a successful ExecuteByChecker.
        /// </summary>
        [NonSerialized]
        private IFeatureWorkspace pBottomWorkspace;//下方图幅工作区
        /// <summary>
        /// TerlLineJoinBetweenFrame需要的基本参数信息:检查图层
        /// </summary>
        private CheckClass _checkClass = null;
        [Description("等高线图层")]
        [DisplayName("等高线图层")]
        [Category("参数")]
        public CheckClass CheckClass
        {
            get { return _checkClass; }
            set 
            {
                // A value whose FeatureLayerType isn't FTLine is refused with a dialog and the
                // previous layer stays set; a null value throws at this check.
                if (value.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    DevMessageUtil.ShowMessageDialog("必须是线图层!");
                    return;
                } 
                _checkClass = value; 
            }
        }
        /// <summary>
        /// TerlLineJoinBetweenFrame需要的高程字段名(高程字段必须为short类型)
        /// </summary>
        private CheckField _checkFieldElevateName = null;
        /// <summary>
        /// Only its Name is used, passed as ElevationFieldName when the checker supports
        /// IMatchEdge4TerlLinePara; if it is null, CheckByFeatureClass throws and returns false.
        /// </summary>
        [Description("高程值字段")]
        [Category("参数")]
        [DisplayName("高程值字段")]
        public CheckField CheckFieldElevateName
        {
            get { return _checkFieldElevateName; }
            set{_checkFieldElevateName = value;}
        }
        /// <summary>
        /// TerlLineJoinBetweenFrame需要的基本参数信息:检查字段集合
        /// </summary>
        private CheckFields checkfields = null;
        /// <summary>
        /// Passed with the contour layer to GetLayerCheckFieldsIndex to get the compared field
        /// indexes; CheckParaValid requires it to be non-null.
        /// </summary>
        [Description("接边比较字段")]
        [Category("参数")]
        [DisplayName("接边比较字段")]
        public CheckFields CheckFields
        {
            get { return checkfields; }
            set { checkfields = value; }
        }
        /// <summary>
        /// 用来获取接边要素时的容差
        /// </summary>
        private double mapTolerance = 1;
        /// <summary>
        /// Becomes RuleItem.Tolerance for the checker, the distance used to collect features near
        /// the joint.
        /// </summary>
        [DisplayName("接边范围容差")]
        [Category("参数")]
        [Description("获取接边要素的容差")]
        public double MapTolerance
        {
            get { return mapTolerance; }
            set { mapTolerance = value; }
        }
        /// <summary>
        /// 检查相邻图幅边界要素的容差
        /// </summary>
        private double cluster = 0.1;
        /// <summary>
        /// Becomes RuleItem.Tolerance4JoinValue; default 0.1, kept apart from MapTolerance (default
        /// 1).
        /// </summary>
        [DisplayName("接边容差:")]
        [Description("检查容差参数")]
        [Category("参数")]
        public double Cluster
        {
            get { return cluster; }
            set { cluster = value; }
        }
        //TerlLineJoinBetweenFrame需要的基本参数信息:是否带带号
        private bool isHasDH = true;
        /// <summary>
        /// Passed to CommonUtil.GetFreameGeometry with the sheet number.
        /// </summary>
        [Category("参数")]
        [Description("投影是否有带号")]
        [DisplayName("是否带带号:")]
        public bool IsHasDH
        {
            get { return isHasDH; }
            set { isHasDH = value; }
        }

        /// <summary>
        /// Only CheckFields is validated here; CheckClass and CheckFieldElevateName are not, so a
        /// missing value surfaces during execution.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid()) return false;
            if (checkfields == null)
            {
                AddLogMessage("未设置检查图层集合(属性)！");
                return false;
            }
            return true;
        }
        public override bool Execute()
        {
            // Any exception escaping ExecuteByChecker is written to the error log and the rule's
            // messages and turned into false.
            if (!base.Execute()) return false;
            bool bRes = false;
            try
            {//接边检查
                bRes = ExecuteByChecker();
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                AddLogMessage(ex.Message);

                bRes = false;
            }
            return bRes;
        }

        public bool ExecuteByChecker()
        {
            // Reset so a value left from an earlier run cannot reach CheckByFeatureClass before
            // CheckAndAlertSpatial sets it for a neighbour.
            _isNeedProject = false;
            string mapNumber = getBaseMapNumber();//基准图幅
            mapID = new MapID(mapNumber);//图幅号
            frameGeo = CommonUtil.GetFreameGeometry(mapNumber, this.isHasDH);//获取基准图幅的范围
            // Traces the sheet number directly followed by the frame's XMin,XMax to the error log.
            LogHelper.Error.Append("图幅范围：" + mapNumber + frameGeo.Envelope.XMin + "," + frameGeo.Envelope.XMax);

            //获取右方和下方的接边图幅
            BetweenJoinHelper joinHelper = new BetweenJoinHelper(mapNumber);
            // Without any neighbour data the rule returns false rather than reporting zero errors.
            if (!joinHelper.IsValid())
            {
                this.AddLogMessage("没有找到接边数据！");
                return false;
            }

            try
            {
                IFeatureClass pOrgFeatureClass = null;//原始要素类
                IFeatureClass pTargetFeatureClass = null;//接边图：下
                IFeatureClass pTargetFeatureClass2 = null;//接边图：右(通过此名可以区分下方图幅的)
                ISpatialReference orgSpatialReference = null;
                //右临图幅没有该图层的情况仍可以继续检查下方图幅
                pRightWorkspace = joinHelper.GetWorkspace((enumMapIDPositionType.Right)) as IFeatureWorkspace;
                // A missing right workspace is only logged; the bottom check still runs, and the
                // same holds the other way round.
                if (pRightWorkspace == null)
                {
                    string errMsg = string.Format("打开数据{0}的右图幅数据失败或没有找到右图幅数据!", mapNumber);
                    this.InvokeLogMessage(this, errMsg, true);
                }
                pBottomWorkspace = joinHelper.GetWorkspace((enumMapIDPositionType.Bottom)) as IFeatureWorkspace;
                if (pBottomWorkspace == null)
                {
                    string errMsg = string.Format("打开数据{0}的下图幅数据失败或没找到下图幅数据!", mapNumber);
                    this.InvokeLogMessage(this, errMsg, true);
                }

                int errNum = 0;
                int errNumCount = 0;
                DateTime tmStart = DateTime.Now;
                // The base layer must open and must not be a point class; otherwise the run
                // returns false before any comparison.
                if (CheckBaseFeatureClass(ref pOrgFeatureClass, _checkClass) == false)//找到并检查基准图层(可以得到待接边层的原始要素以及坐标参考及范围)
                    return false;
                // The base spatial reference is what CheckAndAlertSpatial compares each neighbour
                // against.
                orgSpatialReference = (pOrgFeatureClass as IGeoDataset).SpatialReference;
                if (pBottomWorkspace != null)
                {
                    // The neighbour class is opened by the same layer name as the base CheckClass.
                    pTargetFeatureClass = DataTransferManger.OpenFeatureClass(pBottomWorkspace, _checkClass.Name);
                }
                else
                {
                    pTargetFeatureClass = null;
                }
                if (pBottomWorkspace != null && pTargetFeatureClass == null)
                {
                    string errMsg = string.Format("打开数据{0}的下图幅图层:{1}失败", mapNumber, _checkClass.Name);
                    this.InvokeLogMessage(this, errMsg, true);
                }
                #region 检查和下方图幅
                // For an existing bottom class, CheckAndAlertSpatial sets _isNeedProject right
                // before CheckByFeatureClass reads it. The else branch is also taken when the
                // class is null; CheckByFeatureClass then returns false at once and errNumCount
                // stays 0.
                if (pTargetFeatureClass != null && CheckAndAlertSpatial(ref pTargetFeatureClass, ref orgSpatialReference, joinHelper.BottomJoinMapNum) == false)
                {
                    pTargetFeatureClass = null;
                }
                else
                {
                    CheckByFeatureClass(pOrgFeatureClass, pTargetFeatureClass, frameGeo, mapNumber, ref errNumCount);
                    errNum = errNum + errNumCount;
                }
                #endregion

                if (pRightWorkspace != null)
                {
                    pTargetFeatureClass2 = DataTransferManger.OpenFeatureClass(pRightWorkspace, _checkClass.Name);//右
                }
                else
                {
                    pTargetFeatureClass2 = null;
                }
                if (pRightWorkspace != null && pTargetFeatureClass2 == null)
                {
                    string errMsg = string.Format("打开数据{0}的右图幅图层:{1}失败", mapNumber, _checkClass.Name);
                    this.InvokeLogMessage(this, errMsg, true);
                }

                #region 检查和右方图幅
                if (pTargetFeatureClass2 != null && CheckAndAlertSpatial(ref pTargetFeatureClass2, ref orgSpatialReference, joinHelper.RightJoinMapNum) == false)
                {//坐标是否需要更改
                    pTargetFeatureClass2 = null;
                }
                else
                {//检查和右比较(不管右有没有都往下执行)
                    // Reset because CheckByFeatureClass writes count only on success; without this
                    // a skipped or failed right check would add the bottom count a second time.
                    errNumCount = 0;
                    CheckByFeatureClass(pOrgFeatureClass, pTargetFeatureClass2, frameGeo, mapNumber, ref errNumCount);
                    errNum = errNum + errNumCount;
                }
                #endregion

                DateTime tmEnd = DateTime.Now;
                TimeSpan tmSpan = tmEnd - tmStart;
                string tmFormat = string.Empty;
                // tmSpan.Seconds is the seconds part (0 to 59), not the total, so 75.2 s prints
                // 0小时1分15秒, while 120.4 s has Seconds 0 and prints 400毫秒.
                if (tmSpan.Seconds > 0)
                {
                    tmFormat = string.Format("{0}小时{1}分{2}秒", tmSpan.Hours, tmSpan.Minutes, tmSpan.Seconds);
                }
                else
                {
                    tmFormat = string.Format("{0}毫秒", tmSpan.Milliseconds);
                }
                InvokeLogMessage(this, string.Format("图幅{0} 的图层{1}接边检查共耗时{2}", mapNumber, _checkClass.Name, tmFormat), false);

                // Both neighbour classes null means nothing was compared, so the run fails with a
                // message; this test comes after both comparison attempts and the time log.
                if (pTargetFeatureClass == null && pTargetFeatureClass2 == null)
                {
                    string strmsg = _checkClass.Name + "层周边没有可用于接边的图层";
                    AddLogMessage(strmsg);
                    return false;
                }
                // Releases the base and neighbour classes and both workspaces; the workspace
                // fields are nulled so the next run reopens them.
                if (pOrgFeatureClass != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOrgFeatureClass);
                    pOrgFeatureClass = null;
                }
                if (pTargetFeatureClass2 != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pTargetFeatureClass2);
                    pTargetFeatureClass2 = null;
                }
                if (pTargetFeatureClass != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pTargetFeatureClass);
                    pTargetFeatureClass = null;
                }
                if (pBottomWorkspace != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pBottomWorkspace);
                    pBottomWorkspace = null;
                }
                if (pRightWorkspace != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRightWorkspace);
                    pRightWorkspace = null;
                }

                // errNum sums the checker's InFeatureCount from each successful run; the error
                // records themselves are in results.
                this.TotalCount = errNum;
                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                AddLogMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs one MatchCheckerClass4TerlLine comparison of the base class against one neighbour
        /// class and appends a CheckError for each returned record. Returns false for a null class,
        /// a failed BeginCheck or any exception, and sets count only on success.
        /// </summary>
        private bool CheckByFeatureClass(IFeatureClass InFeatureClass, IFeatureClass OutFeatureClass, IGeometry MapGeometry, string MapNumber, ref int count)
        {
            try
            {
                if (InFeatureClass == null || OutFeatureClass == null) return false;
                IMatchChecker pMatchEdge = new MatchCheckerClass4TerlLine();
                pMatchEdge.InFeatureClass = InFeatureClass;
                pMatchEdge.OutFeatureClass = OutFeatureClass;
                // Where clauses are looked up by each class's dataset name, so the base and the
                // neighbour each get the clause configured for their own name.
                pMatchEdge.InWhereClause = base.GetWhereClause(this, (InFeatureClass as IDataset).Name);
                pMatchEdge.OutWhereClause = base.GetWhereClause(this, (OutFeatureClass as IDataset).Name);

                // Reads the flag CheckAndAlertSpatial just set for this neighbour, so those two
                // calls must stay paired and in this order.
                pMatchEdge.SetIsNeedProject(_isNeedProject, true);//是否需要投影转换

                // Log and progress events are forwarded only if the checker exposes
                // IMatchEdgeNotifyEvents.
                IMatchEdgeNotifyEvents pMatchEdgeNotifyEvent = pMatchEdge as IMatchEdgeNotifyEvents;
                if (pMatchEdgeNotifyEvent != null)
                {
                    pMatchEdgeNotifyEvent.LogInfoNotify += new LogInfoNotifyEventHandler(pMatchEdgeNotifyEvent_LogInfoNotify);
                    pMatchEdgeNotifyEvent.ProgessInfoNotify += new ProgressInfoNotifyEventHandler(pMatchEdgeNotifyEvent_ProgessInfoNotify);
                }
                IMatchEdge4TerlLinePara pCarEdge = pMatchEdge as IMatchEdge4TerlLinePara;
                if (pCarEdge != null)
                {
                    // A null CheckFieldElevateName throws here and the catch returns false.
                    pCarEdge.ElevationFieldName = _checkFieldElevateName.Name;
                }
                // The boundary list holds one entry: the base frame named by the sheet number.
                List<MatchBoundaryObject> pMatchBoundary = GetMatchBoundary(MapGeometry, MapNumber);
                IRuleItem ruleItem = new RuleItem();
                ruleItem.Boundary = pMatchBoundary;
                ruleItem.Tolerance = MapTolerance;
                ruleItem.Tolerance4JoinValue = Cluster;
                // Field indexes come from the configured CheckFields for the contour layer.
                ruleItem.FieldIndexs = GetLayerCheckFieldsIndex(checkfields, _checkClass);
                pMatchEdge.CheckRuleItem = ruleItem;

                if (pMatchEdge.BeginCheck())
                {
                    count = pMatchEdge.InFeatureCount;
                    List<IErrorMatchRecord> results = pMatchEdge.GetCheckResults();
                    // results is created here if RuleBase left it null, so the appends below
                    // always have a list.
                    if (base.results == null) base.results = new List<CheckError>();
                    CheckError checkError = null;
                    IErrorMatchRecord resultError = null;

                    for (int i = 0; i < results.Count; i++)
                    {
                        checkError = new CheckError();
                        resultError = results[i];
                        // OID1 fills both feature OID fields; the sheet number goes to
                        // ExtendedAttribute and the neighbour layer to RelatedLayerName.
                        checkError.ErrorFeatureOID = resultError.OID1;
                        checkError.ErrorOldOID = resultError.OID1;
                        checkError.ErrorDescription = resultError.ErrorDescription;
                        checkError.LayerName = resultError.InFeatureClassName;
                        checkError.RelatedLayerName = resultError.OutFeatureClassName;
                        checkError.ExtendedAttribute = MapNumber;//图幅号
                        checkError.Rule = this;
                        checkError.CheckItemCategory = CheckItemCategory;
                        base.results.Add(checkError);
                    }
                    if (pMatchEdgeNotifyEvent != null)
                    {
                        pMatchEdgeNotifyEvent.LogInfoNotify -= new LogInfoNotifyEventHandler(pMatchEdgeNotifyEvent_LogInfoNotify);
                        pMatchEdgeNotifyEvent.ProgessInfoNotify -= new ProgressInfoNotifyEventHandler(pMatchEdgeNotifyEvent_ProgessInfoNotify);
                    }
                    return true;
                }
                return false;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                AddLogMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Passes checker progress unchanged to the rule's own progress event.
        /// </summary>
        private void pMatchEdgeNotifyEvent_ProgessInfoNotify(ProgressEventArgs proArgs)
        {
            InvokeProgress(proArgs);
        }
        /// <summary>
        /// Passes checker log messages to the rule's log, keeping their exception flag.
        /// </summary>
        private void pMatchEdgeNotifyEvent_LogInfoNotify(LogEventEventArgs logArgs)
        {
            InvokeLogMessage(this, logArgs.Message, logArgs.IsException);
        }

        //构造接图的边界
        private List<MatchBoundaryObject> GetMatchBoundary(IGeometry mapGeometry, string mapNumber)
        {
            // Wraps the frame and sheet number in a one-element list, the form RuleItem.Boundary
            // takes.
            List<MatchBoundaryObject> mapBoundarys = new List<MatchBoundaryObject>();
            MatchBoundaryObject mapBoundary = new MatchBoundaryObject();
            mapBoundary.Boundary = mapGeometry;
            mapBoundary.GeometryName = mapNumber;
            mapBoundarys.Add(mapBoundary);
            return mapBoundarys;
        }

        //找到基准图幅的检查图层(点图层不参与检查)
        private bool CheckBaseFeatureClass(ref IFeatureClass JoinBaseFClass, CheckClass checkClass)
        {
            try
            {
                // JoinBaseFClass is set by ref even when the method then returns false. Only
                // esriGeometryPoint is rejected; other shape types pass, while a null class or an
                // exception fails.
                JoinBaseFClass = checkClass.GetSourceFeatureClass();//基准图幅的检查图层
                if (JoinBaseFClass != null)
                {//检查图层类型
                    if (JoinBaseFClass.ShapeType == esriGeometryType.esriGeometryPoint)
                    {
                        return false;
                    }
                }
                else
                {//图层没有找到
                    return false;
                }
                return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取基准图幅
        /// </summary>
        private string getBaseMapNumber()
        {
            //获取基准图幅
            return System.IO.Path.GetFileNameWithoutExtension(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.DataFileName);
        }

        /// <summary>
        /// 检查相接图幅存储的坐标系统与本地图幅的坐标系统是否一致，若不一致则视情况转换
        /// </summary>
        private bool _isNeedProject = false;
        /// <summary>
        /// 返回类表示空间图层是否参加检查
        /// </summary>
        private bool CheckAndAlertSpatial(ref IFeatureClass pClass, ref ISpatialReference pBaseSpatial, string mapNumber)
        {
            // Sets the shared _isNeedProject by comparing the base and neighbour spatial
            // references, and returns true for any non-null neighbour. A null neighbour or a
            // throwing comparison returns false, which makes the caller drop that neighbour;
            // neither reference is changed.
            try
            {
                ISpatialReference pSpatial = null;
                if (pClass != null)
                {
                    pSpatial = (pClass as IGeoDataset).SpatialReference;
                    if (CommonUtil.IsNeedProject(pBaseSpatial, pSpatial))
                    {
                        _isNeedProject = true;
                        return true;
                    }
                    _isNeedProject = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                AddLogMessage(ex.Message);
                return false;
            }
        }

        //将相邻图幅图层的空间参考改为基准图层的空间参考
        private void AlterSpatialReference(ref IFeatureClass pClass, ref ISpatialReference pSpatial)
        {
            // Rewrites the neighbour dataset's stored spatial reference through
            // IGeoDatasetSchemaEdit, falling back to the feature dataset for a class inside one;
            // any failure, including neither interface being available, is only logged.
            try
            {
                IGeoDataset pDataset = pClass as IGeoDataset;
                IGeoDatasetSchemaEdit pGDSE = pDataset as IGeoDatasetSchemaEdit;
                if (pGDSE == null)
                {
                    pGDSE = pClass.FeatureDataset as IGeoDatasetSchemaEdit;
                }
                pGDSE.AlterSpatialReference(pSpatial);
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// Groups CheckFields by layer into ItemInfoCur entries. Each field's CheckClass string is
        /// compared, upper-cased and trimmed, with each entry's Objectvalue. On a match the field
        /// name is appended to Rendervalue with " And ", or set if Rendervalue is empty; otherwise
        /// a new entry is built from the class and field name. E.g. a second field B of an already
        /// listed layer is appended as " And B".
        /// </summary>
        private ArrayList GetJoinFCAndFields(CheckFields pfields)
        {
            ArrayList pArlCurrent = new ArrayList();
            {
                for (int j = 0; j < pfields.Fields.Count; j++)
                {
                    CheckField pField = pfields[j];
                    ItemInfoCur pItemCur = null;
                    bool flag = false;
                    for (int i = 0; i < pArlCurrent.Count; i++)
                    {
                        pItemCur = (ItemInfoCur)pArlCurrent[i];
                        if (pItemCur.Objectvalue.ToString().ToUpper().Trim() == pField.CheckClass.ToString().ToUpper().Trim())
                        {
                            if (pItemCur.Rendervalue == null || pItemCur.Rendervalue.ToString().Trim() == "")
                            {
                                pItemCur.Rendervalue = pField.Name;
                            }
                            else
                            {
                                pItemCur.Rendervalue += " And " + pField.Name;
                            }
                            flag = true;
                            break;
                        }

                    }
                    if (flag == false)
                    {
                        pItemCur = new ItemInfoCur(pField.CheckClass, pField.Name);
                        pArlCurrent.Add(pItemCur);
                    }
                }
            }
            return pArlCurrent;
        }
    }
}
