/*
 * Checks edge matching between two feature classes along boundary lines and records the features
 * that fail to join across each boundary. BeginCheck first validates the pair: both classes must
 * be non-null, share a spatial reference unless projection is enabled, share a shape type and give
 * shared field names the same types, and the rule item must be set. It then takes each boundary
 * from the rule item, buffers the boundary segment on both sides and queries each class inside its
 * buffer. It pairs the features it finds through MatchHelper. Features left unmatched, or matched
 * but with differing attributes, become IErrorMatchRecord entries in a results list that persists
 * across calls, while progress and log messages go out through two events that reuse one argument
 * object each.
 */
#region using...
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;

#endregion

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Holds the state of one edge check: the two classes, the rule item, the options and the
    /// accumulated results. The private steps read these fields rather than taking them as
    /// arguments.
    /// </summary>
    public class MatchCheckerClass2 : IMatchChecker, IMatchEdgeNotifyEvents
    {
        #region Fields

        /// <summary>
        /// The first, or in, class: its features are queried in the first buffer, its spatial
        /// reference is the default projection target, and its dataset name labels most error
        /// records.
        /// </summary>
        private IFeatureClass _checkFeatureClass1;
        /// <summary>
        /// The second, or out, class, whose features are searched for partners of the in features.
        /// </summary>
        private IFeatureClass _checkFeatureClass2;
        /// <summary>
        /// Created once in the constructor and only appended to, so records from successive
        /// BeginCheck calls accumulate here.
        /// </summary>
        private List<IErrorMatchRecord> _checkResults;
        private IRuleItem _checkItem;
        /// <summary>
        /// Buffer width copied from the rule item for each check; it bounds the query area, while
        /// matching itself uses the rule item's Tolerance4JoinValue.
        /// </summary>
        private double _toleranceValue;
        /// <summary>
        /// Field indexes copied from the rule item and handed to the match helpers and to attribute
        /// comparison.
        /// </summary>
        private List<int> _fieldIndexList;
        private IFeatureLayer _inFeatureLayer;
        private IFeatureLayer _outFeatureLayer;
        private IMapElementControl _mapElementControl;
        /// <summary>
        /// Count of in features found along a boundary; each boundary overwrites it, so after a run
        /// it holds the count from the last boundary that reached the analysis.
        /// </summary>
        private int _inFeatureCount;
        /// <summary>
        /// Reused for every progress notification: BeginCheck sets its message and
        /// InvokeProgessInfo only updates the counts, so handlers receive the same object each
        /// time.
        /// </summary>
        private ProgressEventArgs _proArgs;
        /// <summary>
        /// Reused for every log notification, so a handler that keeps the object sees later
        /// messages overwrite it.
        /// </summary>
        private LogEventEventArgs _logArgs;
        /// <summary>
        /// When true, differing spatial references pass validation and feature shapes are projected
        /// pair by pair during matching.
        /// </summary>
        private bool _isNeedProject;
        private string _checkResultDescription = string.Empty;
        private string _inWhereClause = string.Empty;
        private string _outWhereClause = string.Empty;
        /// <summary>
        /// Chooses the projection target: true uses the in class's spatial reference, false the out
        /// class's.
        /// </summary>
        private bool _referFirst = true;

        #endregion

        #region Construct

        /// <summary>
        /// 构造函数。
        /// </summary>
        public MatchCheckerClass2()
        {
            // The argument objects and the result list are created only here and are reused by
            // every later check.
            _proArgs = new ProgressEventArgs();
            _logArgs = new LogEventEventArgs();
            _checkResults = new List<IErrorMatchRecord>();
        }

        #endregion

        #region IMatchChecker 成员

        /// <summary>
        /// Supplies boundaries, tolerances and field indexes; BeginCheck logs a message and returns
        /// false if this is still null.
        /// </summary>
        public IRuleItem CheckRuleItem
        {
            get
            {
                return _checkItem;
            }
            set
            {
                _checkItem = value;
            }
        }

        /// <summary>
        /// 开始检查
        /// </summary>
        public bool BeginCheck()
        {
            // Set once per check; progress notifications during matching carry this message with
            // updated counts.
            _proArgs.Message = string.Format("正在检查图层:{0}的接边", _checkFeatureClass1.AliasName);
            // Validation failures are reported through LogInfoNotify before returning false, and
            // no results are added.
            if (!CheckBeforeCheck(_checkFeatureClass1, _checkFeatureClass2))
            {
                return false;
            }

            //返回检查结果
            return MatchEdgeBothSideCheck_Ex2();
        }

        /// <summary>
        /// 开始检查
        /// <param name="InFeatureClass">输入要素</param>
        /// <param name="OutFeatureClass">输出要素</param>
        /// </summary>
        public bool BeginCheck(IFeatureClass InFeatureClass, IFeatureClass OutFeatureClass)
        {
            // The pair is stored before delegating, so the InFeatureClass and OutFeatureClass
            // properties reflect the last checked classes.
            _checkFeatureClass1 = InFeatureClass;
            _checkFeatureClass2 = OutFeatureClass;

            return BeginCheck();
        }

        public IFeatureClass InFeatureClass
        {
            get
            {
                return _checkFeatureClass1;
            }
            set
            {
                _checkFeatureClass1 = value;
            }
        }

        public IFeatureClass OutFeatureClass
        {
            get
            {
                return _checkFeatureClass2;
            }
            set
            {
                _checkFeatureClass2 = value;
            }
        }

        public IFeatureLayer InFeatureLayer
        {
            get
            {
                return _inFeatureLayer;
            }
            set
            {
                _inFeatureLayer = value;
            }
        }

        public IFeatureLayer OutFeatureLayer
        {
            get
            {
                return _outFeatureLayer;
            }
            set
            {
                _outFeatureLayer = value;
            }
        }

        public List<IErrorMatchRecord> GetCheckResults()
        {
            // Returns the live list rather than a copy, so callers see records added by later
            // checks.
            return _checkResults;
        }

        public string CheckResultDescription
        {
            get
            {
                return _checkResultDescription;
            }
        }

        public IMapElementControl MapElementControl
        {
            get
            {
                return _mapElementControl;
            }
            set
            {
                _mapElementControl = value;
            }
        }

        public int InFeatureCount
        {
            get
            {
                return _inFeatureCount;
            }
        }

        public string InWhereClause
        {
            get
            {
                return _inWhereClause;
            }
            set
            {
                _inWhereClause = value;
            }
        }

        public string OutWhereClause
        {
            get
            {
                return _outWhereClause;
            }
            set
            {
                _outWhereClause = value;
            }
        }

        //是否进行投影变换
        public void SetIsNeedProject(bool isNeedProject, bool referceFirst)
        {
            // Must be called before BeginCheck, because validation and the matching loop both read
            // these flags.
            _isNeedProject = isNeedProject;
            _referFirst = referceFirst;
        }

        #endregion

        #region 事件定义

        public event ProgressInfoNotifyEventHandler ProgessInfoNotify;
        public event LogInfoNotifyEventHandler LogInfoNotify;
        #endregion

        #region 检查前的预处理函数

        ///<summary>
        /// 接边前参数检查
        ///</summary>
        private bool CheckBeforeCheck(IFeatureClass pFeatureClass1, IFeatureClass pFeatureClass2)
        {
            string message;
            // Null classes are rejected before any cast, because every later step dereferences
            // both.
            if (pFeatureClass1 == null || pFeatureClass2 == null)
            {
                message = "检查要素类不能为空！";
                InvokeLogMessage(message, true);
                return false;
            }

            //0.检测空间参考一致性
            ISpatialReference sr1 = (pFeatureClass1 as IGeoDataset).SpatialReference;
            ISpatialReference sr2 = (pFeatureClass2 as IGeoDataset).SpatialReference;
            // The equality test is skipped entirely when projection is enabled, because shapes are
            // then projected into one reference during matching.
            if (!_isNeedProject && !CommonUtility.ObjectIsEqual(sr1, sr2))
            {
                string strMessage = "检查要素类的空间参考不一致！分别为：" + sr1.Name + "和" + sr2.Name;
                InvokeLogMessage(strMessage, true);
                return false;
            }

            //1.检测要素类几何类型一致性
            if (pFeatureClass1.ShapeType != pFeatureClass2.ShapeType)
            {
                string strMessage = "检查要素类的几何类型不一致！";
                InvokeLogMessage(strMessage, true);
                return false;
            }

            //2.检测属性字段的类型一致性
            if (!SameFieldCheck(pFeatureClass1.Fields, pFeatureClass2.Fields))
            {
                string strMessage = "检查要素类的属性字段类型不一致！";
                InvokeLogMessage(strMessage, true);
                return false;
            }

            //4.检查接边参数
            if (_checkItem == null)
            {
                string strMessage = "接边检查参数对象未设置";
                InvokeLogMessage(strMessage, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查字段类型是否一致
        /// </summary>
        private bool SameFieldCheck(IFields fields1, IFields fields2)
        {
            try
            {
                // Only field names present in both sets are compared. Each field of the smaller
                // set is looked up by name in the larger one, a name missing from the larger set
                // is ignored, and the first type mismatch returns false. With equal counts the
                // first set is treated as the smaller. Example: {OBJECTID:OID, NAME:String}
                // against {OBJECTID:OID, NAME:Integer, CODE:String} fails on NAME, while CODE is
                // never checked.
                int fieldcount1 = fields1.FieldCount;
                int fieldcount2 = fields2.FieldCount;
                bool isFirstMore = fieldcount1 > fieldcount2;
                IFields pMoreFields = null;
                IFields pLessFields = null;
                if (isFirstMore)
                {
                    pMoreFields = fields1;
                    pLessFields = fields2;
                }
                else
                {
                    pLessFields = fields1;
                    pMoreFields = fields2;
                }
                for (int i = 0; i < pLessFields.FieldCount; i++)
                {
                    IField field1 = pLessFields.get_Field(i);

                    //在较多字段的要素类中找对应字段，类型不同则返回false
                    int fieldIndex = pMoreFields.FindField(field1.Name);
                    if (fieldIndex > -1 && pMoreFields.get_Field(fieldIndex).Type != field1.Type)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ce)
            {
                // Any exception while reading the fields is logged and makes the check fail.
                LogHelper.Error.Append(ce);
            }
            return false;
        }

        private void InvokeLogMessage(string message, bool isException)
        {
            // The event is raised only when a handler is attached; otherwise the message is
            // dropped.
            _logArgs.Message = message;
            _logArgs.IsException = isException;
            if (LogInfoNotify != null)
            {
                LogInfoNotify(_logArgs);
            }
        }

        private void InvokeProgessInfo(int totalCount, int currentValue, string message)
        {
            // Only the counts change here; the message shown is the one set in BeginCheck.
            _proArgs.Count = totalCount;
            _proArgs.CurrentValue = currentValue;
            if (ProgessInfoNotify != null)
            {
                ProgessInfoNotify(_proArgs);
            }
        }
        #endregion

        /// <summary>
        /// 接边检查
        /// </summary>
        private bool MatchEdgeBothSideCheck_Ex2()
        {
            // Runs the matching once per boundary object and appends errors to _checkResults.
            // Returns true once all boundaries are processed. Returns false when the boundary list
            // is missing, when a boundary has no in features but some out features, or when an
            // exception is logged.
            IDataset pDataSet1 = _checkFeatureClass1 as IDataset;
            IDataset pDataSet2 = _checkFeatureClass2 as IDataset;

            ISpatialReference spatialRefIn = (_checkFeatureClass1 as IGeoDataset).SpatialReference;
            ISpatialReference spatialRefOut = (_checkFeatureClass2 as IGeoDataset).SpatialReference;

            // The workspace file name without directory or extension serves as the sheet name in
            // messages; a workspace path ending in A1.gdb gives A1.
            string dataSetName1 = System.IO.Path.GetFileNameWithoutExtension(pDataSet1.Workspace.PathName);
            string dataSetName2 = System.IO.Path.GetFileNameWithoutExtension(pDataSet2.Workspace.PathName);
            try
            {
                //接边参数检测
                List<MatchBoundaryObject> CheckBoundaryS = _checkItem.Boundary;
                // Both values are copied from the rule item at the start of each check, so changes
                // to the rule item take effect on the next BeginCheck.
                _toleranceValue = _checkItem.Tolerance;
                _fieldIndexList = _checkItem.FieldIndexs;
                if (CheckBoundaryS == null)
                {
                    string strMsg = "未设置接边线对象";
                    this.InvokeLogMessage(strMsg, true);
                    return false;
                }

                foreach (MatchBoundaryObject checkBoundary in CheckBoundaryS)
                {
                    enumJoinDirection direction = enumJoinDirection.Unknow;

                    #region 根据检查边界线对象从待检查图层和待接边图层中获取接边线对象
                    // GetMatchLine derives the shared segment for this boundary and sets
                    // direction; a null segment skips the boundary without any record.
                    ISegment pSegment = CommonUtility.GetMatchLine(_checkFeatureClass1, _checkFeatureClass2, checkBoundary,
                    ref direction);
                    #endregion

                    if (pSegment != null)
                    {
                        //投影到第一个图层的空间参考下
                        if (spatialRefIn.Name != "Unknown")
                        {
                            // The segment is left in its own reference when the in class's
                            // reference is named Unknown.
                            pSegment.Project(spatialRefIn);
                        }
                        // The in-side buffer receives the tolerance negated and the out-side
                        // buffer receives it unchanged, so the two queries use buffers built with
                        // opposite signs around the same segment.
                        IPolygon leftBuffer = CommonUtility.LineBuffer(pSegment, (-1 * _toleranceValue));
                        //判断空间参考是否相同，不同则投影
                        if (!spatialRefIn.Equals(spatialRefOut))
                        {
                            // From here the segment is in the out class's reference whenever the
                            // two references differ; GetFeatureMatchOrNot later reprojects it to
                            // the chosen target.
                            pSegment.Project(spatialRefOut);
                        }
                        // After this buffer is built, each buffer is projected into the reference
                        // of the class it will query.
                        IPolygon rightBuffer = CommonUtility.LineBuffer(pSegment, _toleranceValue);
                        //投影到对应的空间参考下
                        leftBuffer.Project(spatialRefIn);
                        rightBuffer.Project(spatialRefOut);

                        #region 查询两个图层中的特征集合
                        // Each class is searched with its own where clause and buffer. Both lists
                        // hold live features that later steps compare, and the out list shrinks as
                        // features match.
                        IList<IFeature> featuresInOld = GetFeatureBeside(_checkFeatureClass1, this._inWhereClause, leftBuffer, _checkFeatureClass1.ShapeFieldName, esriSpatialRelEnum.esriSpatialRelIntersects);
                        IList<IFeature> featuresOutOld = GetFeatureBeside(_checkFeatureClass2, this._outWhereClause, rightBuffer, _checkFeatureClass2.ShapeFieldName, esriSpatialRelEnum.esriSpatialRelIntersects);
                        #endregion

                        // A null list means the class was null or the query logged an exception;
                        // the boundary is then skipped without a record.
                        if (featuresInOld != null && featuresOutOld != null)
                        {
                            // An empty in side facing a non-empty out side ends the whole check at
                            // once: one enumNoFeature record with OID1 of -1 is added and the
                            // remaining boundaries are never examined. When both sides are empty
                            // the check falls through and produces no records.
                            if (featuresInOld.Count == 0 && featuresOutOld.Count > 0)
                            {
                                //添加错误日志（未找到接边要素）
                                string message = string.Format("图幅{0}中图层{1}在接边容差范围内未找到可接边要素", dataSetName1, _checkFeatureClass1.AliasName);
                                this.InvokeLogMessage(message, true);

                                IErrorMatchRecord pRecord = new ErrorMatchRecord();
                                pRecord.OID1 = -1;
                                pRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                                pRecord.ErrorDescription = message;
                                pRecord.InFeatureClassName = pDataSet1.Name;
                                pRecord.OutFeatureClassName = pDataSet2.Name;
                                this._checkResults.Add(pRecord);
                                return false;
                            }

                            //记录当前边的总数
                            _inFeatureCount = featuresInOld.Count;

                            #region 接边分析
                            //接边分析
                            IList<IMatchRecord> pMatchRecords = null;
                            IList<IFeature> unmatchFeaturesInOld = null;
                            Dictionary<int, List<int>> dicUnMatchRecords = null;
                            List<IFeature> tmpnoMatchOutFeatures = null;
                            // featuresOutOld is changed by this call: out features that fully
                            // match are removed from it. tmpnoMatchOutFeatures receives the out
                            // features that neither matched nor were flagged for differing
                            // attributes.
                            bool isDataIntegerity = GetFeatureMatchOrNot(featuresInOld, featuresOutOld, pSegment,
                                out pMatchRecords, out unmatchFeaturesInOld, out dicUnMatchRecords, ref tmpnoMatchOutFeatures);

                            #endregion
                            // A false result means the shape type is neither polyline nor polygon,
                            // or an exception was logged; no records are then produced for this
                            // boundary.
                            if (isDataIntegerity)
                            {
                                List<int> notMatchOIDs = null;
                                // Leftover out features are tested again, on geometry only,
                                // against all in features, and those still without a partner are
                                // reported from the out side.
                                GetNotMatchFeatureOIDsInAnotherData(featuresInOld, tmpnoMatchOutFeatures, pSegment, ref notMatchOIDs);
                                IList<IErrorMatchRecord> pMatchErrRecords = GetErrorMatchRecords(unmatchFeaturesInOld, dicUnMatchRecords, direction);
                                List<IErrorMatchRecord> pOtherRecords = GetOtherErrRecord(notMatchOIDs, direction);
                                foreach (IErrorMatchRecord matchErrRecord in pMatchErrRecords)
                                {
                                    _checkResults.Add(matchErrRecord);
                                }
                                _checkResults.AddRange(pOtherRecords);
                            }
                        }
                    }
                }
                // Reached only after every boundary. The result is true even when records were
                // added, so it reports that the check ran, not that the data passed.
                return true;
            }
            catch (Exception ce)
            {
                LogHelper.Error.Append(ce);
            }
            return false;
        }

        /// <summary>
        /// 判断是否可以匹配，并返回匹配记录
        /// </summary>
        /// <param name="featuresIn"></param>
        /// <param name="featuresOut"></param>
        /// <param name="pSegment"></param>
        /// <param name="matchRecords">匹配记录</param>
        /// <param name="unmatchFeaturesOut">不能匹配的图层1中的要素集合</param>
        /// <param name="dicUnMatchForAtt">接边范围内但属性不同的要素集合</param>
        /// <param name="noMatchOutFeatures">未匹配的图层2中的要素集合</param>
        private bool GetFeatureMatchOrNot(IList<IFeature> featuresIn, IList<IFeature> featuresOut,
            ISegment pSegment,
            out IList<IMatchRecord> matchRecords, out IList<IFeature> unmatchFeaturesOut,
            out Dictionary<int, List<int>> dicUnMatchForAtt,
            ref List<IFeature> noMatchOutFeatures)
        {
            // All outputs are reset first. On the early return for other shape types, the three
            // out parameters stay null while noMatchOutFeatures already lists every out feature.
            matchRecords = null;
            unmatchFeaturesOut = null;
            dicUnMatchForAtt = null;
            // Starts as a copy of every out feature. Features are removed as they match or show
            // differing attributes, leaving the ones with no partner.
            noMatchOutFeatures = new List<IFeature>();
            foreach (IFeature feat in featuresOut)
            {
                noMatchOutFeatures.Add(feat);
            }
            // Matching uses Tolerance4JoinValue, which is separate from the buffer tolerance used
            // for the queries.
            double toleranceValue = _checkItem.Tolerance4JoinValue;
            ISpatialReference spatialReferenceIn = (_checkFeatureClass1 as IGeoDataset).SpatialReference;
            ISpatialReference spatialReferenceOut = (_checkFeatureClass2 as IGeoDataset).SpatialReference;
            // The segment is brought into the target reference chosen by _referFirst, so distances
            // are measured in the same system as the shapes.
            if (_referFirst && CommonUtil.IsNeedProject(spatialReferenceIn, pSegment.SpatialReference))
            {
                pSegment.Project(spatialReferenceIn);
            }
            else if (!_referFirst && CommonUtil.IsNeedProject(spatialReferenceOut, pSegment.SpatialReference))
            {
                pSegment.Project(spatialReferenceOut);
            }
            esriGeometryType pType = this._checkFeatureClass1.ShapeType;
            if (pType != esriGeometryType.esriGeometryPolyline && pType != esriGeometryType.esriGeometryPolygon)
            {
                //不是线也不是面没有匹配
                return false;
            }
            try
            {
                matchRecords = new List<IMatchRecord>();
                unmatchFeaturesOut = new List<IFeature>();
                dicUnMatchForAtt = new Dictionary<int, List<int>>();
                List<int> matchOids = null;
                IFeature inFeature = null;
                IFeature outFeature = null;
                int totalCount = featuresIn.Count;
                int currentValue = 0;
                // Collects out features already matched to an earlier in feature. They are removed
                // from featuresOut but stay available for the second-chance tests below.
                List<IFeature> delIn = new List<IFeature>();
                //遍历层中相关要素
                for (int i = 0; i < totalCount; i++)
                {
                    currentValue++;
                    // Progress is reported once per in feature; for example, 3 of 10 after the
                    // third.
                    InvokeProgessInfo(totalCount, currentValue, "");

                    inFeature = featuresIn[i];
                    if (inFeature == null)
                    {
                        continue;
                    }
                    bool isMatched = false;
                    bool isNameNotmatch = false;//名称不匹配
                    matchOids = new List<int>();
                    //遍历模型中的要素，与这个要素进行匹配
                    for (int j = 0; j < featuresOut.Count; j++)
                    {
                        outFeature = featuresOut[j];
                        if (outFeature == null)
                        {
                            continue;
                        }
                        // With projection enabled, the shape of whichever feature is not in the
                        // target reference is projected for every pair.
                        if (_isNeedProject)
                        {
                            if (_referFirst)
                            {
                                outFeature.Shape.Project(spatialReferenceIn);
                            }
                            else
                            {
                                inFeature.Shape.Project(spatialReferenceOut);
                            }
                        }
                        // Only enumCanMatch and enumAttDiff are acted on; any other result leaves
                        // the pair unrecorded. The field index list is passed for the attribute
                        // part of the test.
                        enumMatchCheckResult matchResult = MatchHelper.CanMatch2Features(inFeature, outFeature, pSegment,
                            toleranceValue, this._fieldIndexList);
                        if (matchResult == enumMatchCheckResult.enumCanMatch)
                        {
                            // A full match consumes the out feature: it leaves featuresOut so
                            // later in features cannot claim it first, moves to delIn, and the
                            // inner loop stops. The removal is followed at once by break, so the
                            // shifted indexes are never read.
                            featuresOut.Remove(outFeature);
                            delIn.Add(outFeature);
                            noMatchOutFeatures.Remove(outFeature);
                            isMatched = true;
                            
                            break;
                        }
                        else if (matchResult == enumMatchCheckResult.enumAttDiff)
                        {
                            // An attribute difference keeps the out feature in featuresOut for
                            // other in features but marks it as seen, and the search goes on in
                            // case a full match follows.
                            noMatchOutFeatures.Remove(outFeature);
                            matchOids.Add(outFeature.OID);
                            isNameNotmatch = true;
                        }
                    }
                    // Lets the Windows Forms message loop run between in features, so the
                    // interface stays responsive during long checks.
                    System.Windows.Forms.Application.DoEvents();
                    // flag stays enumCanMatch when a direct match was found, which keeps such
                    // features out of both error branches.
                    enumMatchCheckResult flag = enumMatchCheckResult.enumCanMatch;
                    //几何匹配但是属性匹配失败，继续循环
                    if (!isMatched )
                    {
                        // Second chance against out features already consumed, since one out
                        // feature may join two in features. Example: in A matches out X, and X is
                        // removed. In B then fails against the rest but matches X here, so flag
                        // becomes enumCanMatch and B is not reported.
                        flag = GetMatchResultInRemoveFeatures(inFeature, delIn, pSegment, ref dicUnMatchForAtt);
                        // For an unmatched polygon, the boundary buffer is intersected with its
                        // shape. More than one resulting part means the polygon reaches the
                        // boundary in several places, and a vertex-based test across all out
                        // features is then tried.
                        if (flag == enumMatchCheckResult.enumUnMatch && inFeature.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                        {
                            IPolygon pLeftBuffer = CommonUtility.LineBuffer(pSegment, _checkItem.Tolerance4JoinValue);
                            IGeometry pGeometry1 = inFeature.Shape;
                            IGeometry pIntersectGeometry = (pLeftBuffer as ITopologicalOperator).Intersect(pGeometry1, esriGeometryDimension.esriGeometry2Dimension);
                            IGeometryCollection pGeoCollection = pIntersectGeometry as IGeometryCollection;
                            if (pGeoCollection.GeometryCount > 1)
                            {
                                IFeature pInFeaure = null;
                                flag = GetMatchResultAllFeatures(inFeature, featuresOut, delIn, pSegment, out pInFeaure);
                                // Only the first out feature with differing attributes is recorded
                                // from the vertex-based test.
                                if (flag == enumMatchCheckResult.enumAttDiff && pInFeaure != null)
                                {
                                    noMatchOutFeatures.Remove(pInFeaure);

                                    matchOids.Add(pInFeaure.OID);
                                    isNameNotmatch = true;
                                }
                            }
                        }
                    }
                    //几何匹配且属性匹配
                    if (isMatched)
                    {
                    }
                    else if (isNameNotmatch && flag != enumMatchCheckResult.enumCanMatch)
                    {
                        // Attribute differences are merged under the in OID, because
                        // GetMatchResultInRemoveFeatures may already have created that entry; the
                        // same out OID can then appear more than once.
                        if (dicUnMatchForAtt.ContainsKey(inFeature.OID))
                        {
                            dicUnMatchForAtt[inFeature.OID].AddRange(matchOids);
                        }
                        else
                        {
                            dicUnMatchForAtt.Add(inFeature.OID, matchOids);
                        }
                    }
                    else if (!isNameNotmatch && flag == enumMatchCheckResult.enumUnMatch)
                    {
                        // Only in features with no attribute difference anywhere and no match by
                        // any test are reported as lacking a partner. A feature whose
                        // second-chance result was enumAttDiff is already in the dictionary and is
                        // not added here.
                        unmatchFeaturesOut.Add(inFeature);
                    }
                }
                // True means the analysis finished; the errors found are carried in the out
                // parameters.
                return true;
            }
            catch (Exception ce)
            {
                LogHelper.Error.Append(ce);
            }
            return false;
        }

        /// <summary>
        /// 从另一个数据中匹配
        /// </summary>
        /// <param name="unMatchOutFeatures"></param>
        /// <param name="notMatchOIDs"></param>
        private void GetNotMatchFeatureOIDsInAnotherData(IList<IFeature> featuresIn, List<IFeature> unMatchOutFeatures, ISegment pSegment, 
            ref List<int> notMatchOids)
        {
            // Each leftover out feature is tried against every in feature with the geometry-only
            // test. The first success stops the search, and an out feature with no success has its
            // OID appended. On an exception the list holds the OIDs gathered so far.
            try
            {
                // The list is created when null, so callers may pass an unset one; an existing
                // list is appended to.
                if (notMatchOids == null)
                {
                    notMatchOids = new List<int>();
                }

                double toleranceValue = _checkItem.Tolerance4JoinValue;
                enumMatchCheckResult matchResult = enumMatchCheckResult.enumUnMatch;
                bool isFound = false;
                foreach (IFeature inFeature in unMatchOutFeatures)
                {
                    isFound = false;
                    foreach (IFeature feature in featuresIn)
                    {
                        matchResult = MatchHelper.CanMatch2FeaturesInGraphic(inFeature, feature,
                            pSegment, toleranceValue);
                        if (matchResult == enumMatchCheckResult.enumCanMatch)
                        {
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                    {
                        notMatchOids.Add(inFeature.OID);
                    }
                }
            }
            catch (Exception ce)
            {
                LogHelper.Error.Append(ce);
            }
        }

        /// <summary>
        /// 相对图层1的另一个相关边，两边有可能匹配，有一边不能匹配情况
        /// </summary>
        /// <param name="featureIn"></param>
        /// <param name="removeOutfeatures"></param>
        /// <param name="pSegment"></param>
        /// <param name="dicUnMatchForAtt"></param>
        /// <returns></returns>
        private enumMatchCheckResult GetMatchResultInRemoveFeatures(IFeature featureIn, IList<IFeature> removeOutfeatures, ISegment pSegment,
            ref Dictionary<int, List<int>> dicUnMatchForAtt)
        {
            // Compares the in feature with each already-consumed out feature. The first full match
            // returns enumCanMatch at once without touching the dictionary. Otherwise out OIDs
            // with differing attributes are merged under the in OID and enumAttDiff is returned.
            // With none of either, or with an empty list, the result is enumUnMatch.
            try
            {
                bool isNameNotmatch = false;
                List<int> matchOids = new List<int>();
                foreach (IFeature outFeature in removeOutfeatures)
                {
                    enumMatchCheckResult matchResult = MatchHelper.CanMatch2Features(featureIn, outFeature,
                       pSegment, this._checkItem.Tolerance4JoinValue, this._fieldIndexList);
                    if (matchResult == enumMatchCheckResult.enumCanMatch)
                    {
                        return enumMatchCheckResult.enumCanMatch;
                    }
                    else if (matchResult == enumMatchCheckResult.enumAttDiff)
                    {
                        matchOids.Add(outFeature.OID);
                        isNameNotmatch = true;
                    }
                }
                if (isNameNotmatch)
                {
                    if (dicUnMatchForAtt.ContainsKey(featureIn.OID))
                    {
                        dicUnMatchForAtt[featureIn.OID].AddRange(matchOids);
                    }
                    else
                    {
                        dicUnMatchForAtt.Add(featureIn.OID, matchOids);
                    }
                    return enumMatchCheckResult.enumAttDiff;
                }
            }
            catch (Exception ce)
            {
                // Errors are logged and treated as no match.
                LogHelper.Error.Append(ce);
                return enumMatchCheckResult.enumUnMatch;
            }
            return enumMatchCheckResult.enumUnMatch;
        }

        private enumMatchCheckResult GetMatchResultAllFeatures(IFeature featureIn, IList<IFeature> outfeatures, IList<IFeature> removeOutfeatures, ISegment pSegment, out IFeature notMatchFeat)
        {
            // Vertex-based fallback for polygons that reach the boundary in several places, run
            // over the remaining and the consumed out features together. A pair where either shape
            // is not a polygon is skipped, and a shape that is not a point collection ends the
            // test with enumUnMatch.
            try
            {
                notMatchFeat = null;
                double threshold = _checkItem.Tolerance4JoinValue;
                List<IFeature> lstAllFeatures = new List<IFeature>();
                List<IFeature> cloneFeatures = new List<IFeature>();
                if (outfeatures != null)
                {
                    lstAllFeatures.AddRange(outfeatures);
                }
                if (removeOutfeatures != null)
                {
                    lstAllFeatures.AddRange(removeOutfeatures);
                }
                // count and allInPointCount are reset for each out feature, while matchCount sums
                // across all of them. The final comparison therefore uses allInPointCount from the
                // last polygon pair examined.
                int count = 0;
                int allInPointCount = 0;
                int matchCount = 0;
                foreach (IFeature outFeature in lstAllFeatures)
                {
                    if (outFeature.Shape.GeometryType == esriGeometryType.esriGeometryPolygon && featureIn.Shape.GeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        IPointCollection inPointCollection = featureIn.ShapeCopy as IPointCollection;
                        IPointCollection outPointCollection = outFeature.ShapeCopy as IPointCollection;
                        if (inPointCollection == null || outPointCollection == null)
                        {
                            return enumMatchCheckResult.enumUnMatch;
                        }
                        IPoint inPoint = null;
                        IPoint outPoint = null;
                        IProximityOperator pIn2 = null;
                        IProximityOperator pOut2 = null;

                        double inDis = 0;
                        allInPointCount = 0;
                        count = 0;
                        double outDis = 0, dis = 0;
                        // Only in vertices within the threshold of the segment count. For each
                        // one, the out vertices also near the segment are scanned. Scanning ends
                        // at the first out vertex where the in vertex lies within the threshold of
                        // that vertex or of the whole out shape; that hit adds one to count.
                        for (int i = 0; i < inPointCollection.PointCount; i++)
                        {
                            inPoint = inPointCollection.get_Point(i);
                            pIn2 = inPoint as IProximityOperator;
                            outDis = pIn2.ReturnDistance(pSegment);
                            if (outDis > threshold) continue;
                            allInPointCount++;
                            for (int j = 0; j < outPointCollection.PointCount; j++)
                            {
                                outPoint = outPointCollection.get_Point(j);
                                pOut2 = outPoint as IProximityOperator;
                                dis = pOut2.ReturnDistance(pSegment);
                                if (dis > threshold) continue;
                                inDis = pIn2.ReturnDistance(outPoint);
                                if (inDis < threshold)
                                {
                                    count++;
                                    // An out feature joins cloneFeatures once two in vertices of
                                    // this pair have met it.
                                    if (count >= 2 && !cloneFeatures.Contains(outFeature))
                                    {
                                        cloneFeatures.Add(outFeature);
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }

                                }

                                inDis = pIn2.ReturnDistance(outFeature.ShapeCopy);
                                if (inDis < threshold)
                                {
                                    count++;
                                    if (count >= 2 && !cloneFeatures.Contains(outFeature))
                                    {
                                        cloneFeatures.Add(outFeature);
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            // Worked example with threshold 1: three in vertices near the segment
                            // each find a close out vertex. count goes 1, 2, 3, and matchCount
                            // adds 2 and then 3 to reach 5, which is at least the 3 near vertices.
                            if (count >= 2)
                            {
                                matchCount += count;
                            }
                        }
                    }
                }
                // With no polygon pairs both totals are 0 and the test passes, so the loop over an
                // empty cloneFeatures ends with enumCanMatch.
                if (matchCount >= allInPointCount)
                {
                    foreach (IFeature pTmpOutFeat in cloneFeatures)
                    {
                        // Attributes are compared on the configured field indexes, and the first
                        // out feature that differs is returned through notMatchFeat.
                        if (!CommonUtility.CompareAttribute(featureIn, pTmpOutFeat, this._fieldIndexList))
                        {
                            notMatchFeat = pTmpOutFeat;
                            return enumMatchCheckResult.enumAttDiff;
                        }
                    }
                    return enumMatchCheckResult.enumCanMatch;
                }
            }
            catch (Exception ce)
            {
                LogHelper.Error.Append(ce);
                notMatchFeat = null;
                return enumMatchCheckResult.enumUnMatch;
            }
            notMatchFeat = null;
            return enumMatchCheckResult.enumUnMatch;
        }

        /// <summary>
        /// 查询符合条件的要素集合
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="whereClause"></param>
        /// <param name="shape"></param>
        /// <param name="geometryField"></param>
        /// <param name="spatialRel"></param>
        /// <returns></returns>
        private IList<IFeature> GetFeatureBeside(IFeatureClass featureClass,string whereClause, IGeometry shape, string geometryField, esriSpatialRelEnum spatialRel)
        {
            // Returns every feature whose geometry field relates to shape as spatialRel and that
            // satisfies whereClause. It returns null for a null class or after a logged exception,
            // and the caller then skips the boundary.
            try
            {
                if (featureClass == null)
                {
                    return null;
                }
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.Geometry = shape;
                spatialFilter.GeometryField = geometryField;
                spatialFilter.SpatialRel = spatialRel;
                spatialFilter.WhereClause = whereClause;

                IQueryFilter queryFilter = spatialFilter as IQueryFilter;
                // A non-recycling cursor is needed because each returned feature is kept in the
                // list, while a recycling cursor would reuse one feature object.
                IFeatureCursor featureCursor = featureClass.Search(queryFilter, false);
                IFeature feature = featureCursor.NextFeature();
                IList<IFeature> features = new List<IFeature>();
                while (feature != null)
                {
                    features.Add(feature);
                    feature = featureCursor.NextFeature();
                }
                // Released explicitly, so the COM cursor does not hold its resources until garbage
                // collection.
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(featureCursor);
                return features;
            }
            catch (Exception ce)
            {
                LogHelper.Error.Append(ce);
            }
            return null;
        }

        /// <summary>
        /// 将未匹配的要素包装成检查记录
        /// </summary>
        /// <returns></returns>
        private IList<IErrorMatchRecord> GetErrorMatchRecords(IList<IFeature> unmatchFeatures,
            Dictionary<int, List<int>> unmatchAttFeatures, enumJoinDirection direct)
        {
            // Builds one enumNoFeature record per unmatched in feature and one
            // enumInToleranceDiffAtt record per pair of in OID and out OID in the dictionary.
            // Either input may be null, and a null input is skipped.
            IList<IErrorMatchRecord> pErrRecords = new List<IErrorMatchRecord>();
            IErrorMatchRecord pErrRecord = null;
            string dirString = string.Empty;
            // The direction becomes a one-character side label in the texts; Unknow leaves it
            // empty.
            switch (direct)
            {
                case enumJoinDirection.Left:
                    dirString = "左";
                    break;
                case enumJoinDirection.Top:
                    dirString = "上";
                    break;
                case enumJoinDirection.Right:
                    dirString = "右";
                    break;
                case enumJoinDirection.Bottom:
                    dirString = "下";
                    break;
                case enumJoinDirection.Unknow:
                break;
            }
            int oid = -1;
            // The name comes from the in class, while the alias it is compared with comes from the
            // out class. Example: dataset name ROAD with out alias Roads gives the label
            // ROAD[Roads], while className stays ROAD.
            string classLabel = (this._checkFeatureClass1 as IDataset).Name;
            string className = classLabel;
            // className, the plain dataset name, fills the record's class fields. classLabel may
            // carry an alias in brackets and appears only in the text.
            if (classLabel != this._checkFeatureClass2.AliasName)
            {
                classLabel = string.Format("{0}[{1}]", classLabel, this._checkFeatureClass2.AliasName);
            }
            string inDataSetName = System.IO.Path.GetFileNameWithoutExtension((this._checkFeatureClass1 as IDataset).
                Workspace.PathName);
            string outDataSetName = System.IO.Path.GetFileNameWithoutExtension((this._checkFeatureClass2 as IDataset).
                Workspace.PathName);

            //未找到匹配要素的错误记录
            if (unmatchFeatures !=null)
            {
                foreach (IFeature tmpFeati in unmatchFeatures)
                {
                    pErrRecord = new ErrorMatchRecord();
                    // A feature for which GetFeatureOID gives -1 produces no record.
                    oid = CommonUtility.GetFeatureOID(tmpFeati);
                    if (oid != -1)
                    {
                        pErrRecord.OID1 = oid;
                        pErrRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                        pErrRecord.ErrorDescription = string.Format("图幅{0}中图层{1}的要素{2}与", inDataSetName, classLabel, oid) +
                            string.Format("{0} 接边图幅{1}在接边容差范围：[{2}] 内未找到可以匹配的接边要素", dirString, outDataSetName, _checkItem.Tolerance4JoinValue);
                        pErrRecord.InFeatureClassName = className;
                        // Both class name fields hold the in class's dataset name.
                        pErrRecord.OutFeatureClassName = className;
                        pErrRecords.Add(pErrRecord);
                    }
                }
            }

            //接边范围内但属性不相同的错误记录
            if (unmatchAttFeatures != null)
            {
                foreach (int key in unmatchAttFeatures.Keys)
                {
                    List<int> errOids = unmatchAttFeatures[key];
                    // A dictionary entry listing three out OIDs yields three records with the same
                    // OID1.
                    foreach (int errOid in errOids)
                    {
                        pErrRecord = new ErrorMatchRecord();
                        pErrRecord.OID1 = key;
                        pErrRecord.InFeatureClassName = className;
                        pErrRecord.OutFeatureClassName = className;
                        pErrRecord.ErrorType = enumMatchErrorType.enumInToleranceDiffAtt;
                        pErrRecord.ErrorDescription = string.Format("图幅{0}中图层{1}:要素{2}", inDataSetName, classLabel, key)
                            + "和" + string.Format(dirString + "图幅{0}中图层{1}:要素{2}", outDataSetName, classLabel, errOid)
                            + "在接边范围内但属性不相同";
                        pErrRecords.Add(pErrRecord);
                    }
                }
            }
            return pErrRecords;
        }

        /// <summary>
        /// 将未匹配的要素包装成检查记录
        /// </summary>
        /// <returns></returns>
        private List<IErrorMatchRecord> GetOtherErrRecord(List<int> unMatchOutFeatureOids, enumJoinDirection direct)
        {
            // Wraps each leftover out OID in an enumNoFeature record. OID1 is -1 because the
            // missing partner is on the in side, and the out OID appears only in the description.
            List<IErrorMatchRecord> pErrRecords = new List<IErrorMatchRecord>();
            IErrorMatchRecord pErrRecord = null;

            // Unlike GetErrorMatchRecords, both the name and the alias come from the out class
            // here, and className fills both record fields.
            string classLabel = (this._checkFeatureClass2 as IDataset).Name;
            string className = classLabel;
            if (classLabel != this._checkFeatureClass2.AliasName)
            {
                classLabel = string.Format("{0}[{1}]", classLabel, this._checkFeatureClass2.AliasName);
            }
            string inDataSetName = System.IO.Path.GetFileNameWithoutExtension((this._checkFeatureClass1 as IDataset).
                Workspace.PathName);
            string outDataSetName = System.IO.Path.GetFileNameWithoutExtension((this._checkFeatureClass2 as IDataset).
                Workspace.PathName);
            string dirString = string.Empty;
            switch (direct)
            {
                case enumJoinDirection.Left:
                    dirString = "左";
                    break;
                case enumJoinDirection.Top:
                    dirString = "上";
                    break;
                case enumJoinDirection.Right:
                    dirString = "右";
                    break;
                case enumJoinDirection.Bottom:
                    dirString = "下";
                    break;
                case enumJoinDirection.Unknow:
                break;
            }

            //未找到匹配要素的错误记录
            foreach (int oid in unMatchOutFeatureOids)
            {
                // The list always comes from GetNotMatchFeatureOIDsInAnotherData, which creates it
                // when null, so every leftover out OID yields exactly one record.
                pErrRecord = new ErrorMatchRecord();
                
                pErrRecord.OID1 = -1;
                pErrRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                pErrRecord.ErrorDescription = string.Format("图幅{0}的图层{1}内未找到可以与{2}图幅{3}中的要素{4}可以接边的要素",
                    inDataSetName, classLabel, dirString, outDataSetName, oid);
                pErrRecord.InFeatureClassName = className;
                pErrRecord.OutFeatureClassName = className;
                pErrRecords.Add(pErrRecord);
            }

            return pErrRecords;
        }
    }
}
