/*
 * Checks edge matching between map sheets: for the current task's base sheet it compares each
 * configured feature class with the class of the same name in the right and bottom neighbouring
 * sheets along the sheet frame. Execute times the run around ExecuteByChecker, which builds the
 * frame geometry from the sheet number, opens the neighbour workspaces through BetweenJoinHelper,
 * groups the configured check fields by check class and calls CheckByFeatureClass once per
 * neighbour. CheckByFeatureClass gives the pair of classes, the frame boundary, both tolerances
 * and the field indexes to a match checker and turns its error records into CheckError entries in
 * the shared results list. The _isNeedProject field is written by CheckAndAlertSpatial just before
 * a comparison and read inside CheckByFeatureClass, so those two calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.GDALWrap;
using System.ComponentModel;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.DB;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 间接边矢量数据比较规则
    /// </summary>
    [Serializable]
    public class FeatureJoinBetweenFrame : RuleBase
    {
        /// <summary>
        /// Handed to the match checker as RuleItem.Tolerance for every comparison; defaults to 1.0.
        /// </summary>
        private double mapTolerance = 1.0;
        /// <summary>
        /// Handed to the match checker as RuleItem.Tolerance4JoinValue; defaults to 0.1.
        /// </summary>
        private double cluster = 0.1;
        /// <summary>
        /// Passed with the sheet number to CommonUtil.GetFreameGeometry when the frame geometry is
        /// built.
        /// </summary>
        private bool isHasDH = true;
        /// <summary>
        /// The non-serialized fields are all assigned again during each ExecuteByChecker run, so
        /// they need not survive serialization of the rule.
        /// </summary>
        [NonSerialized]
        private MapID mapID;
        [NonSerialized]
        private IGeometry frameGeo;

        /// <summary>
        /// Neighbour workspaces opened at the start of each run; either may be null when that
        /// neighbour sheet cannot be opened, and both are released and cleared at the end of a
        /// successful run.
        /// </summary>
        [NonSerialized]
        private IFeatureWorkspace pRightWorkspace;
        [NonSerialized]
        private IFeatureWorkspace pBottomWorkspace;
        /// <summary>
        /// The configured fields to compare; CheckParaValid rejects the rule when this is null,
        /// since ExecuteByChecker walks its Fields.
        /// </summary>
        private CheckFields checkfields;
        /// <summary>
        /// True when CommonUtil.IsNeedProject reported that the neighbour's spatial reference
        /// differs from the base one; reset to false at the start of every run.
        /// </summary>
        private bool _isNeedProject;

        /// <summary>
        /// 检查字段集合
        /// </summary>
        [DisplayName("接边比较字段"),
        Category("参数"),
        Description("接边比较字段"),            
        ]
        public CheckFields CheckFields
        {
            get { return checkfields; }
            set { checkfields = value; }
        }

        /// <summary>
        /// 获取接边要素的容差
        /// </summary>
        [DisplayName("接边范围容差"),
        Category("参数"),
        Description("获取接边要素的容差"),
        ]
        public double MapTolerance
        {
            get { return mapTolerance; }
            set { mapTolerance = value; }
        }

        /// <summary>
        /// 属性不一致容差
        /// </summary>
        [DisplayName("接边容差:"),
        Category("参数"),
        Description("检查容差参数"),
        ]
        public double Cluster
        {
            get { return cluster; }
            set { cluster = value; }
        }

        /// <summary>
        /// 投影是否有带号
        /// </summary>
        [DisplayName("是否带带号:"),
        Category("参数"),
        Description("投影是否有带号"),
        ]
        public bool IsHasDH
        {
            get { return isHasDH; }
            set { isHasDH = value; }
        }         


        public FeatureJoinBetweenFrame()
            : base()
        {
            this.name = "FeatureJoinBetweenFrame";
            this.aliasName = "图幅间接边检查";
            this.category = "接边检查规则";
        }

       

        /// <summary>
        /// 检查参数是否合法
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // Base validation runs first; a missing field collection is then reported and
            // rejected.
            bool isValid = base.CheckParaValid();
            if (!isValid)
            {
                return false;
            }

            if (this.checkfields == null)
            {
                this.AddLogMessage("未设置检查图层集合(属性)！");
                return false;
            }
            return true;
        }

        public  override bool Execute()
        {
            // If the base Execute fails, the rule returns false without timing or logging
            // anything.
            if (!base.Execute())
                return false;
            bool success = false;
            try
            {
                DateTime startTime = DateTime.Now;
                success = this.ExecuteByChecker();
                DateTime endTime = DateTime.Now;
                TimeSpan span = endTime - startTime;
                string info=string.Empty;
                // Uses the Seconds component of the span: for example 3.25 s gives Seconds 3 and
                // prints 0小时0分3秒, while 0.4 s gives Seconds 0 and prints 400毫秒.
                if (span.Seconds > 0)
                {
                    info = string.Format("{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds);
                }
                else
                {
                    info = string.Format("{0}毫秒", span.Milliseconds);
                }
                base.InvokeLogMessage(this, string.Format("图幅{0}接边检查共耗时{1}",ApplicationUtility.CurrentRuntime.CurrentTask.Name,info), false);
            }
            catch (Exception e)
            {
                // Exceptions are logged and turned into a false result instead of propagating to
                // the caller.
                LogHelper.Error.Append(e);
                success = false;
            }
            return success;
        }


        #region COM调用规则
        public bool ExecuteByCOMRule()
        {       
            return false;
        }

        private void ruleEX_Progress(int MaxRange, int MinRange, int value, int Position, string Message)
        {
        }

        private void ruleEX_ErrorDes(string ErrDesc, int ErrNum)
        {
        }

        /// <summary>
        /// Returns the base class through the ref parameter and returns true only when it is
        /// non-null and not a point class, so point layers drop out of the join loop. The class is
        /// still assigned when the answer is false, and any exception is logged and gives false.
        /// </summary>
        private bool CheckBaseFeatureClass(ref IFeatureClass JoinBaseFClass, CheckClass checkClass)
        {
            try
            {
                JoinBaseFClass = checkClass.GetSourceFeatureClass();
                if (JoinBaseFClass != null)
                {
                    if (JoinBaseFClass.ShapeType == esriGeometryType.esriGeometryPoint)
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
        }
        #endregion

        #region checker调用规则

        private string getBaseMapNumber()
        {
            // The base sheet number is the DLG data file's name without its extension, so a file
            // "sheet.mdb" gives "sheet".
            return Path.GetFileNameWithoutExtension(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource
                   .DataFileName);
        }

        /// <summary>
        /// Returns false when the class is null or reading its spatial reference throws; otherwise
        /// returns true after storing the IsNeedProject comparison of base and neighbour references
        /// in _isNeedProject for the comparison that follows.
        /// </summary>
        private bool CheckAndAlertSpatial(ref IFeatureClass pClass, ref ISpatialReference pBaseSpatial, string mapNumber)
        {
            try
            {
                ISpatialReference pSpatialNext = null;
                if (pClass != null)
                {
                    pSpatialNext = (pClass as IGeoDataset).SpatialReference;

                    if (CommonUtil.IsNeedProject(pBaseSpatial, pSpatialNext))
                    {
                        this._isNeedProject = true;
                        return true;
                    }
                    else
                    {
                        this._isNeedProject = false;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
        }

        private void AlterSpatialReference(ref IFeatureClass pClass, ref ISpatialReference pSpatial)
        {
            try
            {
                //注册数据源的CoordinateSystem
                IGeoDataset pDataSet = pClass as IGeoDataset;
                IGeoDatasetSchemaEdit geoDatasetEdit = pDataSet as IGeoDatasetSchemaEdit;

                if (geoDatasetEdit == null)
                {
                    geoDatasetEdit = pClass.FeatureDataset as IGeoDatasetSchemaEdit;
                }
                geoDatasetEdit.AlterSpatialReference(pSpatial);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }

        /// <summary>
        /// Groups check fields by check class, matching classes on their ToString text uppercased
        /// and trimmed, and joins each group's field names with " And ". For example fields A and B
        /// on class ROAD plus C on class RIVER give two items in first-seen order: ROAD with "A And
        /// B" and RIVER with "C". Objectvalue keeps the CheckClass and Rendervalue the joined
        /// names, which GetFieldIndexs later splits apart.
        /// </summary>
        private System.Collections.ArrayList GetJoinFCAndFields(CheckFields pfields)
        {
            System.Collections.ArrayList rSetkeys = new System.Collections.ArrayList();
            bool isHas = false;
            for (int i = 0; i < pfields.Fields.Count; i++)
            {
                CheckField field = pfields[i];
                ItemInfoCur key = null;
                isHas = false;
                for (int j = 0; j < rSetkeys.Count; j++)
                {
                    key = (ItemInfoCur)rSetkeys[j];
                    if (key.Objectvalue.ToString().ToUpper().Trim() == field.CheckClass.ToString().ToUpper().Trim())
                    {
                        // A null or blank Rendervalue takes the name alone, so the joined text
                        // never begins with the separator.
                        if (key.Rendervalue == null || key.Rendervalue.ToString().Trim() == "")
                        {
                            key.Rendervalue = field.Name;
                        }
                        else
                        {
                            key.Rendervalue += " And " + field.Name;
                        }                       
                        isHas = true;
                        break;
                    }
                }
                if (!isHas)
                {
                    key = new ItemInfoCur(field.CheckClass, field.Name);
                    rSetkeys.Add(key);
                }
            }       
            return rSetkeys;
        }

        public bool ExecuteByChecker()
        {            
            // Cleared so that a value from an earlier run cannot reach a comparison whose spatial
            // check has not yet run.
            this._isNeedProject = false;
            //1.获取基准图幅范围
            string pBaseMapNumber = getBaseMapNumber();
            mapID = new MapID(pBaseMapNumber);

            // This frame is the single match boundary for every layer and both neighbours in this
            // run.
            frameGeo = CommonUtil.GetFreameGeometry(pBaseMapNumber, isHasDH);

            // The sheet number and the frame's X range go to the error log.
            LogHelper.Error.Append("图幅范围：" + pBaseMapNumber + frameGeo.Envelope.XMin + "," + frameGeo.Envelope.XMax);

            // BetweenJoinHelper is built from the base sheet number and supplies the neighbour
            // workspaces and their sheet numbers.
            BetweenJoinHelper helper = new BetweenJoinHelper(pBaseMapNumber);

            //2.判断接边文件是否合法            
            if (!helper.IsValid())
            {
                // Without valid join data the rule stops before any workspace is opened, and
                // TotalCount is not set.
                this.AddLogMessage("没有找到接边数据！");
                return false;
            }

            try
            {
                #region Base毗邻图幅接边
                // Every configured check class is given the current task's DLG workspace before
                // the fields are grouped and the base classes are opened.
                for (int i = 0; i < this.checkfields.Fields.Count; i++)
                {
                    CheckField item = checkfields.Fields[i] as CheckField;
                    item.CheckClass.Workspace = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource
                        .Workspace;
                }
                System.Collections.ArrayList selectedKeyArray = this.GetJoinFCAndFields(checkfields);

                IFeatureClass featureClassBase = null;
                IFeatureClass featureClassOJ = null;
                IFeatureClass 邻接图室内矢量上要素图层 = null;

                ISpatialReference pSpatialRef = null;
                string text;
                string mapnumber;

                // A missing right or bottom neighbour is only logged as an error message; the loop
                // still runs and compares against whichever neighbour did open.
                pRightWorkspace = helper.GetWorkspace(enumMapIDPositionType.Right) as IFeatureWorkspace;
                if (pRightWorkspace == null)
                {
                    text = string.Format("打开数据{0}的右图幅数据失败或没有找到右图幅数据!", pBaseMapNumber);
                    InvokeLogMessage(this, text, true);
                }
                pBottomWorkspace = helper.GetWorkspace(enumMapIDPositionType.Bottom) as IFeatureWorkspace;
                if (pBottomWorkspace == null)
                {
                    mapnumber = string.Format("打开数据{0}的下图幅数据失败或没找到下图幅数据!", pBaseMapNumber);
                    InvokeLogMessage(this, mapnumber, true);
                }

                // addCount receives the count from each comparison and tmpCount sums those counts
                // to become TotalCount.
                int tmpCount = 0;
                int addCount = 0;


                for (int j = 0; j < selectedKeyArray.Count; j++)
                {
                    ItemInfoCur key = (ItemInfoCur)selectedKeyArray[j];
                    string ShpFileName = key.Rendervalue.ToString();
                    CheckClass checkClass = key.Objectvalue as CheckClass;

                    DateTime startTime = DateTime.Now;
                    // Point layers and base layers that fail to open are skipped without a message
                    // or timing entry.
                    if (CheckBaseFeatureClass(ref featureClassBase, checkClass))
                    {
                        //获得每个图层的数据集的引用
                        pSpatialRef = (featureClassBase as IGeoDataset).SpatialReference;

                        //打开底图幅数据
                        if (pBottomWorkspace != null)
                        {
                            // The neighbour layer is looked up by the check class name, so both
                            // sheets must use the same layer names.
                            邻接图室内矢量上要素图层 = DataTransferManger.OpenFeatureClass(pBottomWorkspace, checkClass.Name);
                        }
                        else { 邻接图室内矢量上要素图层 = null; }

                        //拓扑来源数据不存在的情况
                        if (pBottomWorkspace != null && 邻接图室内矢量上要素图层 == null)
                        {
                            string info = string.Format("打开数据{0}的下图幅图层:{1}失败", pBaseMapNumber, checkClass.Name);
                            InvokeLogMessage(this, info, true);
                        }

                        //上图和相关图层数据的坐标系检查
                        if (邻接图室内矢量上要素图层 != null && !this.CheckAndAlertSpatial(ref 邻接图室内矢量上要素图层, ref pSpatialRef, helper.BottomJoinMapNum))
                        {
                            // When the bottom layer's spatial reference cannot be read, the bottom
                            // comparison is skipped for this layer.
                            邻接图室内矢量上要素图层 = null;
                        }
                        else
                        {
                            // This branch also runs when the bottom layer is null;
                            // CheckByFeatureClass then returns early with addCount set to 0, so
                            // nothing is added to the total.
                            this.CheckByFeatureClass(featureClassBase, 邻接图室内矢量上要素图层, frameGeo, pBaseMapNumber, key, ref addCount);
                            tmpCount += addCount;
                        }

                        //打开右图幅数据
                        if (pRightWorkspace != null)
                        {
                            // The right neighbour follows the same open, spatial check and compare
                            // steps as the bottom one.
                            featureClassOJ = DataTransferManger.OpenFeatureClass(pRightWorkspace, checkClass.Name);
                        }
                        else { featureClassOJ = null; }

                        //拓扑来源数据不存在的情况
                        if (pRightWorkspace != null && featureClassOJ == null)
                        {
                            string info = string.Format("打开数据{0}的右图幅图层:{1}失败", pBaseMapNumber, checkClass.Name);
                            InvokeLogMessage(this, info, true);
                        }

                        //上图和相关图层数据的坐标系检查
                        if (featureClassOJ != null && !this.CheckAndAlertSpatial(ref featureClassOJ, ref pSpatialRef, helper.RightJoinMapNum))
                        {
                            featureClassOJ = null;
                        }
                        else
                        {
                            // _isNeedProject now holds the right neighbour's result, replacing the
                            // value used for the bottom comparison.
                            this.CheckByFeatureClass(featureClassBase, featureClassOJ, frameGeo, pBaseMapNumber, key, ref addCount);
                            tmpCount += addCount;
                        }


                        DateTime endTime = DateTime.Now;
                        TimeSpan span = endTime - startTime;
                        string info1 = string.Empty;
                        if (span.Seconds > 0)
                        {
                            info1 = string.Format("{0}小时{1}分{2}秒", span.Hours, span.Minutes, span.Seconds);
                        }
                        else
                        {
                            info1 = string.Format("{0}毫秒", span.Milliseconds);
                        }
                        base.InvokeLogMessage(this, string.Format("图幅{0} 的图层{1}接边检查共耗时{2}",pBaseMapNumber, checkClass.Name, info1), false);

                        // Reported only when neither neighbour layer is available, which covers
                        // both a failed open and a failed spatial check.
                        if (邻接图室内矢量上要素图层 == null && featureClassOJ == null)
                        {
                            string error = checkClass.Name + "层周边没有可用于接边的图层";
                            this.AddLogMessage(error);
                        }
                    }
                }
                
                
                // Releases the COM objects still held in these variables after the loop and clears
                // the workspace fields.
                if (featureClassBase != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(featureClassBase);
                    featureClassBase = null;
                }

                if (featureClassOJ != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(featureClassOJ);
                    featureClassOJ = null;
                }

                if (邻接图室内矢量上要素图层 != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(邻接图室内矢量上要素图层);
                    邻接图室内矢量上要素图层 = null;
                }

                if (pBottomWorkspace!=null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pBottomWorkspace);
                    pBottomWorkspace = null;
                }

                if (pRightWorkspace!=null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRightWorkspace);
                    pRightWorkspace = null;
                }
                
                // TotalCount is set only on this successful path; an exception leaves it
                // unchanged.
                this.TotalCount = tmpCount;

                return true;
                #endregion
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                return false;
            }
        }

        /// <summary>
        /// 对输入的图层数据进行检查
        /// </summary>
        /// <param name="InFeatureClass">输入数据集</param>
        /// <param name="OutFeatureClass">图幅数据集</param>
        /// <param name="MapGeometry">当前图幅范围数据</param>
        /// <param name="MapNumber">当前图幅图号</param>
        /// <returns>是否检查成功</returns>
        private bool CheckByFeatureClass(IFeatureClass InFeatureClass, IFeatureClass OutFeatureClass, 
            IGeometry MapGeometry, string MapNumber, ItemInfoCur checkItem, ref int count)
        {
            try
            {

                // Without both classes there is nothing to compare: count becomes 0 and false is
                // returned, so a missing neighbour adds nothing to the total.
                if (InFeatureClass == null || OutFeatureClass == null)
                {
                    count = 0;
                    return false;
                }
                // The base class is the checker's input and the neighbour its output, each
                // filtered by the where clause the rule gives for that dataset's name.
                IMatchChecker pMatchChecker = new MatchCheckerClass2();
                pMatchChecker.InFeatureClass = InFeatureClass;
                pMatchChecker.OutFeatureClass = OutFeatureClass;
                pMatchChecker.InWhereClause = this.GetWhereClause(this, (InFeatureClass as ESRI.ArcGIS.Geodatabase.IDataset).Name);
                pMatchChecker.OutWhereClause = this.GetWhereClause(this, (OutFeatureClass as ESRI.ArcGIS.Geodatabase.IDataset).Name);
                // The projection flag must already describe this neighbour; the caller sets it
                // through CheckAndAlertSpatial just before this call.
                pMatchChecker.SetIsNeedProject(this._isNeedProject, true);
                // Log and progress events are hooked only when the checker implements the notify
                // interface, and they are forwarded to the rule's own log and progress.
                IMatchEdgeNotifyEvents pMatchEdgeNotifyEvent = pMatchChecker as IMatchEdgeNotifyEvents;
                if (pMatchEdgeNotifyEvent != null)
                {
                    pMatchEdgeNotifyEvent.LogInfoNotify += new LogInfoNotifyEventHandler(pMatchEdgeNotifyEvent_LogInfoNotify);
                    pMatchEdgeNotifyEvent.ProgessInfoNotify += new ProgressInfoNotifyEventHandler(pMatchEdgeNotifyEvent_ProgessInfoNotify);
                }
                // The whole sheet frame, named by the sheet number, is the only boundary examined.
                List<MatchBoundaryObject> pMatchBoundarys = GetMatchBoundary(MapGeometry, MapNumber);
                IRuleItem pRuleItem = new RuleItem();
                pRuleItem.Boundary = pMatchBoundarys;
                pRuleItem.Tolerance = MapTolerance;
                pRuleItem.Tolerance4JoinValue = Cluster;
                // Field indexes come from the base check class; see GetFieldIndexs.
                pRuleItem.FieldIndexs = GetFieldIndexs(checkItem);


                pMatchChecker.CheckRuleItem = pRuleItem;
                if (pMatchChecker.BeginCheck())
                {
                    // On success the count reported back is the checker's input feature count,
                    // which the caller adds to TotalCount.
                    count = pMatchChecker.InFeatureCount;
                    List<IErrorMatchRecord> pErrorMatchRecords = pMatchChecker.GetCheckResults();
                    // results is created on first use and shared by every comparison, so errors
                    // from both neighbours and all layers collect in one list.
                    if (results == null)
                        results = new List<CheckError>();
                    IErrorMatchRecord pErrorMatchRecord = null;

                    for (int i = 0; i < pErrorMatchRecords.Count; i++)
                    {
                        CheckError errLog = new CheckError();
                        pErrorMatchRecord = pErrorMatchRecords[i];
                        // Both OID fields of the error take OID1 from the record, and the sheet
                        // number is stored in ExtendedAttribute.
                        errLog.ErrorFeatureOID = pErrorMatchRecord.OID1;
                        errLog.ErrorOldOID = pErrorMatchRecord.OID1;
                        errLog.ErrorDescription = pErrorMatchRecord.ErrorDescription;
                        errLog.LayerName = pErrorMatchRecord.InFeatureClassName;
                        errLog.RelatedLayerName = pErrorMatchRecord.OutFeatureClassName;
                        errLog.ExtendedAttribute = MapNumber;
                        errLog.Rule = this;
                        errLog.CheckItemCategory = CheckItemCategory;
                        results.Add(errLog);
                    }
                    if (pMatchEdgeNotifyEvent != null)
                    {
                        // The handlers are removed once the error records have been copied.
                        pMatchEdgeNotifyEvent.LogInfoNotify -= new LogInfoNotifyEventHandler(pMatchEdgeNotifyEvent_LogInfoNotify);
                        pMatchEdgeNotifyEvent.ProgessInfoNotify -= new ProgressInfoNotifyEventHandler(pMatchEdgeNotifyEvent_ProgessInfoNotify);
                    }
                    return true;
                }
                else
                {
                    // A failed BeginCheck returns no errors and a count of 0.
                    count = 0;
                    return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged, shown as a rule message and reported as a failed
                // comparison with count 0.
                LogHelper.Error.Append(e);
                this.AddLogMessage(e.Message);
                count = 0;
                return false;

            }
        }

        void pMatchEdgeNotifyEvent_ProgessInfoNotify(ProgressEventArgs proArgs)
        {
            // Passes the checker's progress straight to the rule's progress reporting.
            this.InvokeProgress(proArgs);            
        }

        void pMatchEdgeNotifyEvent_LogInfoNotify(LogEventEventArgs logArgs)
        {
            // Passes the checker's message and exception flag to the rule's log.
            this.InvokeLogMessage(this,logArgs.Message, logArgs.IsException);
        }

        /// <summary>
        /// 获取匹配区域
        /// </summary>
        /// <param name="mapGeometry"></param>
        /// <param name="mapNumber"></param>
        /// <returns></returns>
        private List<MatchBoundaryObject> GetMatchBoundary(IGeometry mapGeometry, string mapNumber)
        {
            // Returns a one-element list, since RuleItem.Boundary takes a list of boundaries.
            List<MatchBoundaryObject> mbos = new List<MatchBoundaryObject>();
            MatchBoundaryObject mbo = new MatchBoundaryObject();
            mbo.Boundary = mapGeometry;
            mbo.GeometryName = mapNumber;
            mbos.Add(mbo);
            return mbos;
        }

        private List<int> GetFieldIndexs(ItemInfoCur checkItem)
        {
            List<int> indexs = new List<int>();
            // The render value is uppercased and split on " AND " with empty parts removed. For
            // example, "NAME And CODE" gives indexes for NAME and CODE.
            string fields = checkItem.Rendervalue.ToString().ToUpper();
            // The class name in Objectvalue is used to open the source feature class again for
            // each field name.
            CheckClass dataset = checkItem.Objectvalue as CheckClass;
            string[] andonandfields = fields.Split(new string[] { " AND " }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string natfile in andonandfields)
            {
                try
                {
                    int index = dataset.GetSourceFeatureClass().FindField(natfile.Trim());
                    // Only positive indexes are kept, so names FindField cannot resolve, for which
                    // it returns -1, are dropped.
                    if (index > 0)
                    {
                        indexs.Add(index);
                    }

                }
                catch
                {
                    // A lookup that throws skips only that name; the remaining names are still
                    // resolved.
                    continue;
                }
            }
            return indexs;
        }
        #endregion
    }
}
