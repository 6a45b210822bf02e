/*
 * Runs relation topology checks between feature layers and, for one rule, an extra attribute
 * comparison between lines and the polygons they meet. LineCoveredByAreaBoundary and
 * AreaBoundaryCoveredByLine validate an origin and a destination layer, build a topology, and add
 * its errors to the shared results list through TopologyHelper. RelationLayerTopologyRuleBase2
 * copies every layer of a CheckDataset into the topology workspace. BuildTopology then adds all of
 * those layers to one topology, and BeginCheck tests each unordered pair of layers with a single
 * temporary rule. Its Execute must run before BuildTopology, because it opens the feature dataset
 * that BuildTopology reads, and AreaNoOverlapArea keeps that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility;
using ESRI.ArcGIS.esriSystem;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Core;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 线要素必须被多边形要素的边界覆盖
    /// </summary>
    [Serializable]
    public class LineCoveredByAreaBoundary : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// Field on the origin line layer whose values are compared. The attribute stage in Execute
        /// runs only when both this and _targetCheckField are non-null.
        /// </summary>
        private CheckField _sourceCheckField;
        /// <summary>
        /// Field on the destination polygon layer, compared against _sourceCheckField for each
        /// matched line.
        /// </summary>
        private CheckField _targetCheckField;

        public LineCoveredByAreaBoundary()
        {
            // Sets the display name, key name, help text and the ArcGIS topology rule type that
            // the topology helper calls later read.
            this.AliasName = "线要素必须被多边形要素的边界覆盖";
            this.Name = "LineCoveredByAreaBoundary";
            this.helpString = "线要素必须被多边形要素的边界覆盖。例如，城市的内部道路至少一侧有地块多边形边界。违反规则的地方产生线错误，修正的方法是删除错误的线，或编辑多边形。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;
        }

        [Description("需要进行属性比较的源图层字段")]
        [DisplayName("源检查图层的属性比较字段")]
        [Category("参数")]
        public CheckField SourceCheckField
        {
            get { return _sourceCheckField; }
            set { _sourceCheckField = value; }
        }

        [DisplayName("参照检查图层的属性比较字段")]
        [Category("参数")]
        [Description("需要进行属性比较的参照图形字段")]
        public CheckField TargetCheckField
        {
            get { return _targetCheckField; }
            set { _targetCheckField = value; }
        }

        /// <summary>
        /// Runs the base validation first, then requires a line origin layer and a polygon
        /// destination layer. The first failing test logs a message naming the layer and returns
        /// false.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + this.OriginClass.Name + "不是线图层，无法进行检查！");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        public override bool Execute()
        {
            // A false result from the base run stops the check before any topology is built.
            if (!base.Execute())
            {
                return false;
            }

            // The rule type is assigned again right before the topology work, so the error lookup
            // below always uses the line-covered-by-area-boundary type.
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;

            //开始建立拓扑
            if (!this.BuildTopology()) return false;

            // Reads the errors of the topology just built for this rule type and appends them to
            // results, tagged with the rule flag.
            TopologyHelper pTopology = new TopologyHelper();
            string strFlag = this.GetRuleFlag();
            pTopology.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, strFlag, ref this.results);

            //如果属性匹配，需要进行额外处理
            if (_sourceCheckField != null && _targetCheckField != null)
            {
                // Holds the OIDs of origin lines that have no topology error. Only these lines
                // take part in the attribute comparison, so a line already flagged geometrically
                // is not reported a second time for its attributes.
                List<int> lstRightLine = new List<int>();                //不存在错误的线的OID列表

                //调用函数得到没有拓扑错误的线的IDList
                GetRightLineIDList(this.results, ref lstRightLine);

                // Adds one mismatch error for each correct line whose field value differs from
                // that of its matched polygon.
                ProcessAttrMatch(lstRightLine, ref this.results);
            }


            return true;
        }

        /// <summary>
        /// 获取没有拓扑错误的线
        /// </summary>
        /// <param name="resultLst">检查到的拓扑错误结果集</param>
        /// <param name="lineIdLst">没有拓扑错误的线的ID集合</param>
        private void GetRightLineIDList(List<CheckError> resultLst, ref List<int> lineIdLst)
        {
            try
            {
                List<int> errIdLst = new List<int>();                   //存在错误的线的OID列表
                foreach (CheckError pCheckError in resultLst)
                {
                    // Every error in resultLst counts here, whatever its type.
                    errIdLst.Add(pCheckError.ErrorFeatureOID);
                }

                //获得所有线的Id集合
                IFeatureClass pLineFeatureClass = this.OriginClass.GetSrcFeatClassFromTopoWks(CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                IQueryFilter pQueryFilter = null;
                string strWhereClause = null;
                // A null filter makes Search return all features; a filter is created only when a
                // where clause exists.
                if (!string.IsNullOrEmpty(strWhereClause = GetWhereClause(this, this.OriginClass.Name)))
                {
                    pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = strWhereClause;
                }

                // Recycling cursor: each NextFeature call may reuse the same feature object. That
                // is enough here because only the OID is read before the cursor advances.
                IFeatureCursor pFeatureCursor = pLineFeatureClass.Search(pQueryFilter, true);
                IFeature pFeature = pFeatureCursor.NextFeature();

                while (pFeature != null)
                {
                    // List.Contains is a linear scan, so this loop costs about (number of lines ×
                    // number of errors) comparisons.
                    if (!errIdLst.Contains(pFeature.OID))                   //被检图层中没有拓扑错误的目标要素
                    {
                        lineIdLst.Add(pFeature.OID);
                    }

                    pFeature = pFeatureCursor.NextFeature();
                }

                // Releases the cursor's COM reference. This line is skipped if an exception is
                // thrown earlier in the try block.
                CommonUtil.ReleaseComObject(pFeatureCursor);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 进行属性匹配检查以及检查结果处理
        /// </summary>
        /// <param name="lineIdLst">给定的没有拓扑错误的线的Id集合</param>
        /// <param name="resultLst">检查到的结果集</param>
        private void ProcessAttrMatch(List<int> lineIdLst, ref List<CheckError> resultLst)
        {
            // Matches each correct line to one polygon through a geoprocessing Intersect, then
            // compares the chosen fields of the two features as strings. The table maps line OID
            // to area OID. Only the first intersect row for each line is kept, so a line that
            // touches two polygons is compared only with whichever one the cursor returns first.
            Hashtable pHashTable = new Hashtable();                 //记录线与面OID的对应关系

            //选取的两图层（线和面）的FeatureClass
            IFeatureClass pLineFeatureClass = this.OriginClass.GetSrcFeatClassFromTopoWks(CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            IFeatureClass pAreaFeatureClass = this.DestinationClass.GetSrcFeatClassFromTopoWks(CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);

            // FindField returns -1 when the name is absent. Both indexes are tested below before
            // returning, so a missing field on either side gets its own log message.
            int intLineFieldIndex = pLineFeatureClass.FindField(this._sourceCheckField.Name);      //选取的图层中的字段Index
            int intAreaFieldIndex = pAreaFeatureClass.FindField(this._targetCheckField.Name);

            // A missing field is logged, and the attribute comparison is skipped.
            if (intLineFieldIndex == -1)
            {
                string sLogMsg = string.Format("图层{0} 中的待检字段：{1}不存在", this._sourceCheckField.CheckClassName, this._sourceCheckField.Name);
                AddLogMessage(sLogMsg);
            }
            if (intAreaFieldIndex == -1)
            {
                string sLogMsg = string.Format("图层{0} 中的待检字段：{1}不存在", this._targetCheckField.CheckClassName, this._targetCheckField.Name);
                AddLogMessage(sLogMsg);
            }
            if (intLineFieldIndex == -1 || intAreaFieldIndex == -1)
            {
                return;
            }

            //获取图层的原始名称
            string strLineDatasetName = ((IDataset)pLineFeatureClass).Name;
            // Dataset names are needed because the Intersect inputs are resolved in the workspace
            // set below, and the output FID columns are named after them.
            string strAreaDatasetName = ((IDataset)pAreaFeatureClass).Name;
            IWorkspace pWorkspace = CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;

            ESRI.ArcGIS.Geoprocessor.Geoprocessor gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
            // Lets the fixed output name AreaBoundary replace a feature class left by an earlier
            // run.
            gp.OverwriteOutput = true;
            gp.SetEnvironmentValue("workspace", pWorkspace.PathName);

            ESRI.ArcGIS.AnalysisTools.Intersect pIntersect = new ESRI.ArcGIS.AnalysisTools.Intersect();
            // The Intersect snaps within the same tolerance that was used to build the topology.
            pIntersect.cluster_tolerance = this.topologyTolerance;
            string inputFeature = strLineDatasetName + ";" + strAreaDatasetName;
            string outFeature = "AreaBoundary";
            pIntersect.in_features = inputFeature;
            pIntersect.out_feature_class = outFeature;
            // ALL join attributes carry every input field into the output, including the FID_
            // columns read below. LINE output keeps only line-shaped intersections.
            pIntersect.join_attributes = "ALL";
            pIntersect.output_type = "LINE";

            // Runs synchronously in the topology workspace. Failure is detected from the message
            // log below, not from a return value.
            gp.Execute(pIntersect, null);

            string sMsg = "";
            bool bGoon = true;
            for (int i = 0; i < gp.MessageCount; i++)
            {
                sMsg = gp.GetMessage(i);
                // Any message containing ERROR, in any case, counts as failure, and the check
                // fails with that message.
                if (sMsg.ToUpper().IndexOf("ERROR") >= 0)
                {
                    bGoon = false;
                    break;
                }
            }
            if (!bGoon)
            {
                // This exception is not caught in this class, so it leaves Execute and the rest of
                // the attribute comparison is abandoned.
                throw new Exception(sMsg);
            }
            if (bGoon)
            {
                //做叠加分析成功,利用叠加输出Boundary的FeatureClass,
                IFeatureClass pFeatureClass = ((IFeatureWorkspace)pWorkspace).OpenFeatureClass(outFeature);
                // The Intersect output names its source OID columns FID_ plus each input dataset
                // name; for example, a line class named Road gives FID_Road.
                int intIndexLineFID = pFeatureClass.Fields.FindField("FID_" + strLineDatasetName);
                int intIndexAreaFID = pFeatureClass.Fields.FindField("FID_" + strAreaDatasetName);

                //获取构造Boundary的面和线的在原始FeatureClassOID的对应记录,记录到Hashtable中
                IQueryFilter pQueryFilter = null;
                string strWhereClause = null;
                // The rule's where clause is looked up by the output class name, so it filters
                // rows only if one is defined for that name.
                if (!string.IsNullOrEmpty(strWhereClause = GetWhereClause(this, ((IDataset)pFeatureClass).Name)))
                {
                    pQueryFilter = new QueryFilterClass();
                    pQueryFilter.WhereClause = strWhereClause;
                }

                IFeatureCursor pFeatureCursor = pFeatureClass.Search(pQueryFilter, true);
                IFeature pFeature = pFeatureCursor.NextFeature();
                while (pFeature != null)
                {
                    int intLineOID = Convert.ToInt32(pFeature.get_Value(intIndexLineFID));
                    int intAreaOID = Convert.ToInt32(pFeature.get_Value(intIndexAreaFID));
                    // Keeps the first area found for each line; later pairs for the same line are
                    // ignored.
                    if (!pHashTable.ContainsKey(intLineOID))
                    {
                        pHashTable.Add(intLineOID, intAreaOID);
                    }
                    pFeature = pFeatureCursor.NextFeature();
                }
                CommonUtil.ReleaseComObject(pFeatureCursor);
            }
            int iAreaOId = 0;
            IFeature pLineFeature = null;
            IFeature pAreaFeature = null;
            // Index of the OldOID field on the copied line class, used to report the feature's OID
            // in the layer it was copied from.
            int intOldIdIndex = pLineFeatureClass.FindField("OldOID");

            foreach (int iLineOId in lineIdLst)
            {
                // Lines with no intersect row are skipped, so a correct line that shares no
                // geometry with any polygon produces no attribute error.
                if (pHashTable.ContainsKey(iLineOId))
                {
                    //解析OID
                    iAreaOId = int.Parse(pHashTable[iLineOId].ToString());
                    pLineFeature = pLineFeatureClass.GetFeature(iLineOId);
                    pAreaFeature = pAreaFeatureClass.GetFeature(iAreaOId);

                    // Both values are compared as text with a culture-sensitive, case-sensitive
                    // comparison. For example, the integer 5 and the text "5" match, while "05"
                    // and "5" do not.
                    if (string.Compare(pLineFeature.get_Value(intLineFieldIndex).ToString(),
                                    pAreaFeature.get_Value(intAreaFieldIndex).ToString()) != 0)
                    {
                        CheckError pResultItem = new CheckError();

                        // The error points at the copied line's OID, while ErrorOldOID gives the
                        // OID in the source layer.
                        pResultItem.ErrorFeatureOID = iLineOId;
                        pResultItem.ErrorOldOID = FindOIDFromTopLayer(iLineOId, pLineFeature, intOldIdIndex);
                        pResultItem.ErrorDescription =
                            string.Format("图层{0}的要素：{1} 字段{2}的值与图层{3} 中要素：{4}的字段{5} 的要素属性不匹配。",
                                            this._sourceCheckField.CheckClassName,
                                            iLineOId,
                                            this._sourceCheckField.Name,
                                            this._targetCheckField.CheckClassName,
                                            iAreaOId,
                                            this._targetCheckField.Name);
                        pResultItem.LayerName = this._sourceCheckField.CheckClassName;
                        pResultItem.RelatedLayerName = this._targetCheckField.CheckClassName;
                        pResultItem.Rule = this;
                        // Appended straight to the shared results field, alongside the topology
                        // errors collected earlier.
                        results.Add(pResultItem);
                    }
                }
            }
        }

        /// <summary>
        /// 找到出错要素的OldID
        /// </summary>
        /// <param name="Oid">拓扑OID</param>
        /// <param name="pTopFeature">当前数据集中要素</param>
        /// <param name="oldIdIndex">OldOID字段索引</param>
        /// <returns>原图层OID</returns>
        private int FindOIDFromTopLayer(int Oid, IFeature pTopFeature, int oldIdIndex)
        {
            // Returns the feature's OldOID value parsed from its string form. A value that does
            // not parse as an int throws a FormatException.
            int oldID = 0;
            oldID = int.Parse(pTopFeature.get_Value(oldIdIndex).ToString());
            return oldID;

        }
    }

    /// <summary>
    /// 多图层关系拓扑规则[用于临时解决问题]
    /// </summary>
    [Serializable]
    public abstract class RelationLayerTopologyRuleBase2 : TopologyRuleBase
    {
        /// <summary>
        /// _checkDataset is serialized with the rule. Fields marked NonSerialized hold ArcObjects
        /// state that is set during a run.
        /// </summary>
        protected CheckDataset _checkDataset;
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;
        /// <summary>
        /// Not serialized, so a deserialized rule starts with the default value until a subclass's
        /// Execute assigns it again, as AreaNoOverlapArea does.
        /// </summary>
        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;
        /// <summary>
        /// Topology created by BuildTopology and used by BeginCheck; it stays null until
        /// BuildTopology succeeds.
        /// </summary>
        [NonSerialized]
        protected ITopology currentTopology;
        /// <summary>
        /// Feature dataset opened by ValidateTopoDataset. BuildTopology reads it, so
        /// ValidateTopoDataset must run first.
        /// </summary>
        [NonSerialized]
        private IFeatureDataset topoFeatureDataset;
        [NonSerialized]
        private IFeatureWorkspace pFeatureWorkspace;
        /// <summary>
        /// Helper created in CreateTopology and reused by ExcuteTopoCheck to add rules, validate
        /// the topology and read its errors.
        /// </summary>
        [NonSerialized]
        private TopologyHelper topoUtil;
        /// <summary>
        /// Name of the last topology created, used in the validation-failure log message.
        /// </summary>
        private string topName = string.Empty;
        public RelationLayerTopologyRuleBase2()
        {
            this.Name = "RelationLayerTopologyRuleBase";
            this.AliasName = "多图层关系拓扑检查规则基类";
        }

        [Description("需要进行检查的图层集合")]
        [Category("参数")]
        [DisplayName("检查图层集合")]
        public CheckDataset CheckDataset
        {
            get { return _checkDataset; }
            set { _checkDataset = value; }
        }

        /// <summary>
        /// Besides the base checks, requires a CheckDataset that contains at least one layer.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (this._checkDataset == null || this._checkDataset.CheckClassList.Count == 0)
            {
                AddLogMessage("未设置待检测的图层集合！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        public override bool Execute()
        {
            // Does the base run first, then copies the layers into the topology dataset. Building
            // the topology is left to subclasses.
            if (!base.Execute())
            {
                return false;
            }

            //验证拓扑数据集
            if (!ValidateTopoDataset())
            {
                return false;
            }

            return true;
        }

        #region 辅助方法
        
        /// <summary>
        /// 加载拓扑数据
        /// </summary>
        private bool InitTopologyData()
        {
            // Copies all check classes from the current check object's source workspace into the
            // task's topology dataset, limited to WhereClauses, and stores the copied feature
            // count in TotalCount. Any exception is logged and yields false.
            bool iResult = false;
            try
            {
                TopologyDataProvider TDProvider = new TopologyDataProvider();

                TDProvider.CheckClassList = this._checkDataset.CheckClassList;
                TDProvider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;
                TDProvider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                this.TopologyDatasetName = ApplicationUtility.CurrentRuntime.CurrentTask.TopoDatasetName;
                TDProvider.TargetFeatureDatasetName = this.TopologyDatasetName;
                TDProvider.WhereClauses = WhereClauses;         //给定范围约束为本范围
                int Totalcount = 0;
                iResult = TDProvider.CopyData(this, ref Totalcount);
                TotalCount = Totalcount;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                iResult = false;
            }
            return iResult;
        }

        /// <summary>
        /// 终止编辑状态
        /// </summary>
        /// <param name="featureDataset"></param>
        private void StopEdit(IFeatureDataset featureDataset)
        {
            // If the topology workspace is being edited, the open operation is stopped and the
            // session ends with its edits saved, before the topology is created.
            IWorkspaceEdit pEdit = featureDataset.Workspace as IWorkspaceEdit;
            if (pEdit.IsBeingEdited())
            {
                pEdit.StopEditOperation();
                pEdit.StopEditing(true);
            }
        }

        /// <summary>
        /// 建立拓扑关系
        /// </summary>
        /// <param name="featureDataset">要素数据集</param>
        /// <param name="strTopoName">拓扑名称</param>
        private bool CreateTopology(IFeatureDataset featureDataset, string strTopoName, ref ITopology topology)
        {
            //实例化拓扑工具
            topoUtil = new TopologyHelper();
            // Creates the topology with the rule's tolerance and adds the copied feature class of
            // every check class to it. No rules are added here; ExcuteTopoCheck adds them one pair
            // at a time. Returns false only when the topology itself cannot be created.
            topName = strTopoName;
            //创建拓扑
            topology = topoUtil.CreateTopology(featureDataset, strTopoName, this.topologyTolerance);
            if (topology == null)
            {
                AddLogMessage("创建拓扑失败");
                return false;
            }

            //在要素数据集下创建拓扑
            IFeatureClass pFeatureClass = null;
            foreach (CheckClass ckItem in this._checkDataset.CheckClassList)
            {
                pFeatureClass = ckItem.GetSrcFeatClassFromTopoWks(CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                topoUtil.AddTopoLayer(pFeatureClass, topology);
            }

            return true;
        }

        /// <summary>
        /// 拓扑检查
        /// </summary>
        private void ExcuteTopoCheck(IRule rule)
        {
            // Tests each unordered pair of check classes once, in list order. For each pair (i, j)
            // with i < j, it adds one rule, validates the topology, appends the errors to results
            // tagged with the two layer names, and removes all rules before the next pair. With 4
            // layers that is 4*3/2 = 6 pairs: (0,1), (0,2), (0,3), (1,2), (1,3) and (2,3).
            List<CheckClass> lstCheckClass = this._checkDataset.CheckClassList;
            IWorkspace workSpace = CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
            int count = lstCheckClass.Count;
            // A single layer has no pair to test, so nothing is checked and no error is produced.
            if (count == 1)
            {
                return;
            }

            //计算总次数
            int iTotalCount = (count - 1) * count / 2;

            int iCurrentTime = 0;

            ProgressEventArgs e = new ProgressEventArgs();
            e.Count = iTotalCount;

            CheckClass srcCheckClass = null;
            CheckClass destCheckClass = null;
            IFeatureClass srcFeatureclass = null;
            IFeatureClass destFeatureClass = null;
            //拓扑要素名称
            string sTopoFeatureName = string.Empty;

            for (int i = 0; i < lstCheckClass.Count; i++)
            {
                srcCheckClass = lstCheckClass[i];
                srcFeatureclass = srcCheckClass.GetSrcFeatClassFromTopoWks(workSpace);

                for (int j = i + 1; j < lstCheckClass.Count; j++)
                {

                    // The counter is incremented before any skip, so the progress value jumps past
                    // pairs whose rule or validation was skipped.
                    iCurrentTime++;
                    destCheckClass = lstCheckClass[j];
                    destFeatureClass = destCheckClass.GetSrcFeatClassFromTopoWks(workSpace);

                    // Plain concatenation of the two layer names (for example, Lake and Land give
                    // LakeLand), used as the error flag and in log messages.
                    sTopoFeatureName = srcCheckClass.Name + destCheckClass.Name;

                    //添加规则
                    if (!this.topoUtil.AddTopoRule(this.currentTopology, srcFeatureclass, destFeatureClass, this.topologyRuleType, srcCheckClass.SubTypes.SelSubtype, destCheckClass.SubTypes.SelSubtype))
                    {
                        this.AddLogMessage("添加拓扑规则:" + this.topologyRuleType.ToString() + "出错");
                        // A pair whose rule cannot be added is logged and skipped; the remaining
                        // pairs still run.
                        continue;
                    }

                    try
                    {
                        //验证拓扑
                        ESRI.ArcGIS.Geometry.IEnvelope sMessage = this.topoUtil.ValidateTopology(this.currentTopology);
                        // A null envelope is treated as an empty layer, and the pair is skipped.
                        if (sMessage == null)
                        {
                            AddLogMessage("检查图层为空！");
                            DeleteToRules(this.currentTopology);
                            continue;
                        }
                    }
                    catch (Exception)
                    {
                        AddLogMessage("验证拓扑:[" + sTopoFeatureName + "]" + topName + "出错");
                        // A validation exception ends the whole pair loop, not just this pair, and
                        // BeginCheck still returns true.
                        return;
                    }

                    //错误验证
                    this.topoUtil.GetTopoErrorFeature2(this.currentTopology, this.topologyRuleType, rule, sTopoFeatureName, ref results);

                    //删除当前的规则
                    DeleteToRules(this.currentTopology);

                    //进度信息
                    e.CurrentValue = iCurrentTime;
                    e.Message = string.Format("正在检查图层：{0} 与 图层：{1} 的【{2}】", srcCheckClass.Name, destCheckClass.Name, rule.AliasName);
                    // Progress is raised only for pairs that finished validation and error
                    // collection.
                    this.InvokeProgress(e);
                }
            }
        }

        /// <summary>
        ///  删除拓扑规则
        /// </summary>
        private bool DeleteToRules(ITopology pTopology)
        {
            // Removes every rule from the topology's rule container. If enumeration or deletion
            // throws, the exception is logged and the method returns false.
            try
            {
                ITopologyRuleContainer pTopologyRuleContainer = pTopology as ITopologyRuleContainer;
                IEnumRule pEnumTopologyRule = pTopologyRuleContainer.Rules;
                pEnumTopologyRule.Reset();
                ESRI.ArcGIS.Geodatabase.IRule pRule = null;
                ITopologyRule pTopologyRule = null;

                pRule = pEnumTopologyRule.Next();
                while (pRule != null)
                {
                    pTopologyRule = pRule as ITopologyRule;
                    pTopologyRuleContainer.DeleteRule(pTopologyRule);

                    pRule = pEnumTopologyRule.Next();
                }

                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }
        #endregion

        #region 通用方法
        /// <summary>
        /// 验证拓扑数据集
        /// </summary>
        protected bool ValidateTopoDataset()
        {
            //获取拓扑数据工作空间
            pFeatureWorkspace = CheckerCore.Utility.ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;

            // Checks that the task's topology workspace is a feature workspace, opens the dataset
            // named TopologyDatasetName, then copies the layers into it. Each failure returns
            // false. An open failure is written only to the error log, not to the rule's messages.
            if (pFeatureWorkspace == null)
            {
                AddLogMessage("打开拓扑数据库失败！");         
                return false;
            }

            try
            {
                topoFeatureDataset = pFeatureWorkspace.OpenFeatureDataset(this.TopologyDatasetName);
            }
            catch(Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            if (!InitTopologyData())
            {
                AddLogMessage("拓扑数据库中未导入任何图层！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取建立拓扑
        /// </summary>
        /// <returns></returns>
        protected bool BuildTopology()
        {
            //拓扑名称
            this.TopologyName = TopologyUtility.GetTopologyName(this);


            //尝试终止编辑状态
            StopEdit(topoFeatureDataset);

            //建立拓扑
            return CreateTopology(topoFeatureDataset, this.TopologyName, ref currentTopology);
        }

        /// <summary>
        /// Runs the pair-wise check with the given rule, which supplies the progress text and is
        /// attached to the errors. Any exception inside the check is logged and reported as false.
        /// </summary>
        public bool BeginCheck(IRule rule)
        {
            //开始拓扑检查
            try
            {
                ExcuteTopoCheck(rule);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }

            return true;
        }

        #endregion 通用方法
    }

    /// <summary>
    /// 一个要素类中的多边形不能与另一个要素类中的多边形重叠
    /// </summary>
    [Serializable]
    public class AreaNoOverlapArea : RelationLayerTopologyRuleBase2
    {
        public AreaNoOverlapArea()
        {
            this.AliasName = "一个要素类中的多边形不能与另一个要素类中的多边形重叠";
            this.Name = "AreaNoOverlapArea";
            this.helpString = "一个要素类中的多边形不能与另一个要素类中的多边形重叠。和“同一多边形要素类中多边形之间不能重叠”规则相似，都是说不能重叠，但这里是指两个多边形要素类（Feature Class）之间的关系。比如，一个要素类表示湖泊，另一个要素类表示陆地，它们是相互独立的类，显然它们应该满足该规则。重叠的部分产生多边形错误";
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;
        }

        /// <summary>
        /// Every layer in the dataset must be a polygon layer. The first layer that is not a
        /// polygon layer is logged and fails validation.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            foreach (CheckClass item in this._checkDataset.CheckClassList)
            {
                if (item.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + item.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        public override bool Execute()
        {
            // The order matters: base Execute copies the data and opens the dataset, BuildTopology
            // creates the topology, and BeginCheck needs both.
            if (!base.Execute())
            {
                return false;
            }

            //开始建立拓扑
            if (!this.BuildTopology()) return false;

            // Assigned before BeginCheck, which is where the rule type is first read in this run.
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;

            //开始拓扑检查
            return this.BeginCheck(this);
        }
    }

    /// <summary>
    /// 多边形的边界必须和线要素的线段重合
    /// </summary>
    [Serializable]
    public class AreaBoundaryCoveredByLine : RelationLayerTopologyRuleBase
    {
        public AreaBoundaryCoveredByLine()
        {
            this.AliasName = "多边形的边界必须和线要素的线段重合";
            this.Name = "AreaBoundaryCoveredByLine";
            this.helpString = "多边形的边界必须和线要素的线段重合。例如，交通调查小区的边界必须和道路线要素类重合。违反规则的地方产生线错误，修正的方法可以是调整线段，也可调整多边形。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByLine;
        }

        /// <summary>
        /// Mirrors the line rule's validation with the layer types swapped: the origin must be
        /// polygons and the destination must be lines.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                AddLogMessage("待检数据集中参加拓扑的源图层：" + this.OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }

            if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是线图层，无法进行检查！");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Unlike the line rule, no attribute stage follows; only the topology errors are
            // collected.
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByLine;

            //开始建立拓扑
            if (!this.BuildTopology()) return false;

            TopologyHelper pTopology = new TopologyHelper();
            string strFlag = this.GetRuleFlag();
            pTopology.GetTopoErrorFeature(this.currentTopology, this.topologyRuleType, this, strFlag, ref this.results);

            return true;
        }
    }
}
