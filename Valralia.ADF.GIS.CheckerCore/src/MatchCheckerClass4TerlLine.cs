/*
 * Checks whether features of two adjoining feature classes meet along shared boundary lines, and
 * reports features that find no partner or find one whose attributes differ. A caller sets the two
 * classes, the rule item, the elevation field name, and optionally where clauses and projection
 * flags, then calls BeginCheck, which validates the inputs with CheckBeforeCheck and runs
 * MatchEdgeBothSideCheck_Ex2. For each boundary, features near the line are queried from each
 * class and paired by one of two matching routines, chosen by comparing the contour intervals of
 * the two sides. GetErrorMatchRecords then turns the pairing outputs into error records. Results
 * accumulate in one list read through GetCheckResults, while progress and log messages go out
 * through the two events using shared argument objects.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesFile;
using System.Collections;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Display;
using Valralia.ADF.GIS.Utility;
using System.IO;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Controls;
using Valralia.ADF.MIS.Utility.Progress;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.GIS.CheckerCore.Controls;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 接边检查实现类
    /// </summary>
    public class MatchCheckerClass4TerlLine : IMatchChecker, IMatchEdgeNotifyEvents, IMatchEdge4TerlLinePara
    {
        #region 成员变量

        //////////////////////////////////////////////////////////////////////////
        // 接边图层
        private IFeatureClass _checkFeatureClass1;
        /// <summary>
        /// Second class of the pair. Features queried from it are the candidates matched against
        /// first-class features, and its spatial reference becomes the projection target when
        /// _referFirst is false.
        /// </summary>
        private IFeatureClass _checkFeatureClass2;

        /// <summary>
        /// Created once in the constructor and never cleared in this class, so records from
        /// repeated BeginCheck calls on one instance pile up in the same list.
        /// </summary>
        private List<IErrorMatchRecord> _checkResults;  // 检查结果结构
        private string _checkResultDescription;         // 检查结果简要描述

        // 缓冲检查配置参数
        private IRuleItem _checkItem;                   // 规则参数
        /// <summary>
        /// Copied from the rule item at the start of each run and used as the buffer distance
        /// around each boundary line, negated for the first class.
        /// </summary>
        private double _toleranceValue;                 // 接边容限
        /// <summary>
        /// Field indexes taken from the rule item and passed, together with the join tolerance, to
        /// every CanMatch2Features2 call.
        /// </summary>
        private List<int> _fieldIndexList = null;  // 特征索引值

        // 地图文/要素类
        private IFeatureLayer _inFeatureLayer;          // 左图层对象
        private IFeatureLayer _outFeatureLayer;         // 右图层对象
        private IMapElementControl _mapElementControl;  // 包含检查地图控件

        /// <summary>
        /// Overwritten for each boundary with the number of first-class features found near it, so
        /// after a run it holds the count for the last boundary whose two queries both returned
        /// lists.
        /// </summary>
        private int _inFeatureCount;
        /// <summary>
        /// One args object is reused for every progress event: BeginCheck fills its Message and
        /// InvokeProgessInfo overwrites Count and CurrentValue, so handlers always receive the same
        /// instance.
        /// </summary>
        private ProgressEventArgs _proArgs;                               //进度处理
        /// <summary>
        /// Likewise reused and overwritten for each log message.
        /// </summary>
        private LogEventEventArgs _logArgs;
        /// <summary>
        /// When true, CheckBeforeCheck accepts differing spatial references, and both matchers
        /// project one side's geometry before each comparison.
        /// </summary>
        private bool _isNeedProject;

        /// <summary>
        /// An empty string puts no attribute condition on the spatial query of the first class. The
        /// next field plays the same role for the second class.
        /// </summary>
        private string _inWhereClause = string.Empty;
        private string _outWhereClause = string.Empty;
        /// <summary>
        /// Looked up in the first class and passed to the CommonUtil helpers that compute a contour
        /// interval and the elevation list used by the Revease matcher.
        /// </summary>
        private string _elevationFieldName;

        /// <summary>
        /// Only read when _isNeedProject is set. True projects second-class features into the first
        /// class's reference; false projects first-class features into the second class's
        /// reference.
        /// </summary>
        private bool _referFirst = true;//是否投影为图幅1

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public MatchCheckerClass4TerlLine()
        {
            // The args objects and the result list are created here once and kept for the object's
            // lifetime; no method in this class replaces them.
            _proArgs = new ProgressEventArgs();
            _logArgs = new LogEventEventArgs();
            _checkResults = new List<IErrorMatchRecord>();
        }
        #endregion

        #region IMatchChecker接口实现
        /// <summary>
        /// 接边补丁检查规则对象
        /// </summary>
        public IRuleItem CheckRuleItem
        {
            // Must be set before BeginCheck. CheckBeforeCheck fails when it is null, and a run
            // reads Boundary, Tolerance, FieldIndexs and Tolerance4JoinValue from it.
            set
            {
                _checkItem = value;
            }
            get
            {
                return _checkItem;

            }
        }

        #endregion

        #region IMatchEdgeBuffer接口实现
      
        /// <summary>
        /// 开始检查
        /// </summary>
        /// <returns></returns>
        public bool BeginCheck()
        {
            //进度提示
            _proArgs.Message = string.Format("正在检查图层:{0}的接边", _checkFeatureClass1.AliasName);
            // The progress message is stored before validation, so it is in place for progress
            // events raised later. A failed validation has already logged its reason, so false is
            // returned without running the check.
            if (false == CheckBeforeCheck(_checkFeatureClass1,_checkFeatureClass2))
            {
                return false;
            }
            // Returns true once every boundary has been visited, even if some produced no records.
            // It returns false only when an interval cannot be obtained, the boundary list is
            // missing, or an exception is caught.
            return MatchEdgeBothSideCheck_Ex2();
        }
       
        /// <summary>
        /// 开始检查
        /// </summary>
        /// <param name="InFeatureClass">内图层</param>
        /// <param name="OutFeatureClass">外图层</param>
        /// <returns>bool</returns>
        public bool BeginCheck(IFeatureClass InFeatureClass, IFeatureClass OutFeatureClass)
        {
            // Stores the pair in the same fields the InFeatureClass and OutFeatureClass properties
            // use, so the classes stay set for later calls of the parameterless overload.
            _checkFeatureClass1 = InFeatureClass;
            _checkFeatureClass2 = OutFeatureClass;

            return BeginCheck();
        }

        /// <summary>
        /// 左侧图层
        /// </summary>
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

        /// <summary>
        /// 右侧图层
        /// </summary>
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

        /// <summary>
        /// 左侧图层
        /// </summary>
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

        /// <summary>
        /// 右侧图层
        /// </summary>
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

        /// <summary>
        /// 返回检查结果
        /// </summary>
        /// <returns></returns>
        public List<IErrorMatchRecord> GetCheckResults()
        {
            // Returns the live list rather than a copy, so records from earlier runs on this
            // instance are still in it.
            return _checkResults;
        }

        /// <summary>
        /// 检查结果简要描述
        /// </summary>
        public string CheckResultDescription
        {
            get
            {
                return _checkResultDescription;
            }
        }

        /// <summary>
        /// 包含检查地图控件
        /// </summary>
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

        /// <summary>
        /// 左侧图层参与接边的要素数
        /// </summary>
        public int InFeatureCount
        {
            get
            {
                return _inFeatureCount;
            }
        }

        /// <summary>
        /// 左侧图层非接边对象的Where子句
        /// </summary>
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

        /// <summary>
        /// 右侧图层非接边对象的Where子句
        /// </summary>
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

        /// <summary>
        /// 设置坐标系是否需要投影；referceFirst:是否是以第一个图层坐标系作为参考坐标系
        /// </summary>
        /// <param name="isNeedProject">是否重新投影</param>
        /// <param name="referceFirst">是否投影为图幅1</param>
        public void SetIsNeedProject(bool isNeedProject, bool referceFirst)
        {
            // Both flags take effect at the next BeginCheck, in CheckBeforeCheck and in both
            // matchers.
            _isNeedProject = isNeedProject;
            _referFirst = referceFirst;
        }

        #endregion

        #region  私有函数

        /// <summary>
        /// 接边检查前的数据有效性校验
        /// </summary>
        /// <param name="pFeatureClass1">图层1</param>
        /// <param name="pFeatureClass2">图层2</param>
        /// <returns>检查是否出错，有误则为false，否则为true</returns>
        private bool CheckBeforeCheck(IFeatureClass pFeatureClass1, IFeatureClass pFeatureClass2)
        {
            //检查要素类不能为空

            string message = null;
            // The checks run in order and stop at the first failure, so only one reason is logged
            // per run.
            if (pFeatureClass1 == null || pFeatureClass2== null)
            {
                message = "检查要素类不能为空！";
                this.InvokeLogMessage(message, true);
                return false;
            }

            //检查要素类的空间参考是否一致
            ISpatialReference pSpatialRef1 = ((IGeoDataset)pFeatureClass1).SpatialReference;
            ISpatialReference pSpatialRef2 = ((IGeoDataset)pFeatureClass2).SpatialReference;
            // Equal spatial references are demanded only when projection was not requested; with
            // projection on, the matchers project geometries before comparing them instead.
            if (!_isNeedProject && !CommonUtility.ObjectIsEqual(pSpatialRef1, pSpatialRef2))
            {
                message = "检查要素类的空间参考不一致！分别为：" + pSpatialRef1.Name + "和" + pSpatialRef2.Name;
                this.InvokeLogMessage(message, true);
                return false;
            }

            //检查要素类的要素类型是否符合
            if (pFeatureClass1.ShapeType != pFeatureClass2.ShapeType)
            {
                message = "检查要素类的几何类型不一致！";
                this.InvokeLogMessage(message, true);
                return false;
            }

            // 属性
            // 属性字段类型是否一致
            if (false == SameFieldCheck(pFeatureClass1.Fields, pFeatureClass2.Fields))
            {
                // SameFieldCheck also returns false when it throws, so an exception while reading
                // fields is reported with this type-mismatch message.
                message = "检查要素类的属性字段类型不一致！";
                this.InvokeLogMessage(message, true);
                return false;
            }

            // The rule item is checked last, after all checks on the classes themselves have
            // passed.
            if (_checkItem == null)
            {
                message = "接边检查参数对象未设置";
                this.InvokeLogMessage(message, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 属性字段类型是否一致
        /// </summary>
        /// <param name="fields1"></param>
        /// <param name="fields2"></param>
        /// <returns></returns>
        private bool SameFieldCheck(IFields fields1, IFields fields2)
        {
            // Only fields whose names appear in both collections are compared, so a field present
            // in just one class never causes a failure.
            try
            {
                int iFCnt1 = fields1.FieldCount;
                int iFCnt2 = fields2.FieldCount;

                // With equal field counts, fields2 is treated as the larger side; the shared names
                // visited are the same either way.
                bool isMore1 = iFCnt1 > iFCnt2;

                IFields fieldsMore = null;
                IFields fieldsLess = null;

                if (isMore1)
                {
                    fieldsMore = fields1;
                    fieldsLess = fields2;
                }
                else
                {
                    fieldsLess = fields1;
                    fieldsMore = fields2;
                }

                for (int j = 0; j < fieldsLess.FieldCount; j++)
                {
                    IField fieldLess = fieldsLess.get_Field(j);
                    // FindField gives -1 for a name the other class lacks, and the next test skips
                    // that field.
                    int index = fieldsMore.FindField(fieldLess.Name);
                    if (-1 < index)
                    {
                        // Example: a field typed double in one class and integer in the other
                        // returns false at once, without looking at the remaining fields.
                        if (fieldsMore.get_Field(index).Type != fieldLess.Type)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the false below.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }

            return false;
        }

        /// <summary>
        /// 向外抛出日志消息
        /// </summary>
        /// <param name="message">消息内容</param>
        /// <param name="isException">是否为异常</param>
        private void InvokeLogMessage(string message, bool isException)
        {
            // The shared _logArgs is updated before the subscriber check, so it holds the latest
            // message even when no handler is attached.
            _logArgs.Message = message;
            _logArgs.IsException = isException;
            if (this.LogInfoNotify != null)
            {
                LogInfoNotify(_logArgs);
            }
        }

        /// <summary>
        /// 进度消息
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="currentValue"></param>
        /// <param name="message"></param>
        private void InvokeProgessInfo(int totalCount, int currentValue, string message)
        {
            // Only Count and CurrentValue change here; Message keeps the text set in BeginCheck.
            _proArgs.Count = totalCount;
            _proArgs.CurrentValue = currentValue;
            if (this.ProgessInfoNotify != null)
            {
                ProgessInfoNotify(_proArgs);
            }
        }

        /// <summary>
        /// 接边线两侧检查
        /// </summary>
        /// <returns></returns>
        private bool MatchEdgeBothSideCheck_Ex2()
        {
            IDataset pD1 = _checkFeatureClass1 as IDataset;
            IDataset pD2 = _checkFeatureClass2 as IDataset;
            // The workspace path, without directory or extension, keys the preset contour-interval
            // table and appears as the sheet name in error descriptions.
            string dsFile1 = Path.GetFileNameWithoutExtension(pD1.Workspace.PathName);
            string dsFile2 = Path.GetFileNameWithoutExtension(pD2.Workspace.PathName);

            try
            {
                double d1 = 0, d2 = 0; //等高距
                int fieldIndex = _checkFeatureClass1.FindField(_elevationFieldName);
                // Preset intervals are looked up by dataset file name before any interval is
                // computed from the data.
                Dictionary<string, double> evComDict = CommonUtility.GetElvateDist();
                string message;
                // A preset interval for the dataset file takes precedence. Otherwise the interval
                // is computed from the elevation field, and a failure aborts the whole run before
                // any boundary is processed.
                if (evComDict.ContainsKey(dsFile1))
                {
                    evComDict.TryGetValue(dsFile1, out d1);
                }
                else if (!CommonUtil.GetElevDist(_checkFeatureClass1, _elevationFieldName, ref d1))
                {
                    message = string.Format("自动计算图层{0}的等高距失败!", _checkFeatureClass1.AliasName);
                    this.InvokeLogMessage(message, true);
                    return false;
                }
                
                // The same lookup, then computation, for the second class.
                if (evComDict.ContainsKey(dsFile2))
                {
                    evComDict.TryGetValue(dsFile2, out d2);
                }
                else if (!CommonUtil.GetElevDist(_checkFeatureClass2, _elevationFieldName, ref d2))
                {
                    message = string.Format("自动计算图层{0}的等高距失败!", _checkFeatureClass2.AliasName);
                    this.InvokeLogMessage(message, true);
                    return false;
                }
                //
                //提取参数
                //

                // 接边线、接边要素类范围
                List<MatchBoundaryObject> boundaryArray = this._checkItem.Boundary;
                // Tolerance and field indexes are reread from the rule item on every run, so
                // changes made to it between runs take effect.
                _toleranceValue = this._checkItem.Tolerance;
                _fieldIndexList = this._checkItem.FieldIndexs;
                // Only a null list aborts the run. An empty list visits no boundary and still
                // returns true.
                if (boundaryArray == null)
                {
                    message = "未设置接边线对象";
                    this.InvokeLogMessage(message, true);
                    return false;
                }

                List<IFeature> nonBoundaryInFeatures = new List<IFeature>();
                List<IFeature> nonBoundaryOutFeatures = new List<IFeature>();

                enumJoinDirection eDir = enumJoinDirection.Unknow;

                foreach (MatchBoundaryObject pObject in boundaryArray)
                {
                    // Reset for each boundary so a direction set while handling the previous
                    // boundary is not carried over. The direction only affects the wording of
                    // error descriptions.
                    eDir = enumJoinDirection.Unknow;
                    ISegment pBoundaryLine = CommonUtility.GetMatchLine(_checkFeatureClass1, _checkFeatureClass2, pObject, ref eDir); // line
                    

                    // A boundary for which GetMatchLine yields no segment is skipped without a log
                    // message.
                    if (pBoundaryLine != null)
                    {
                        // Each class is searched in its own buffer: the first uses the tolerance
                        // negated, the second the tolerance as is. Each buffer takes its class's
                        // spatial reference before querying.
                        IPolygon inBuffer = CommonUtility.LineBuffer(pBoundaryLine, -1 * _toleranceValue);   // in buffer
                        IPolygon outBuffer = CommonUtility.LineBuffer(pBoundaryLine, _toleranceValue);  // out buffer
                        inBuffer.SpatialReference = ((IGeoDataset)_checkFeatureClass1).SpatialReference;
                        outBuffer.SpatialReference = ((IGeoDataset)_checkFeatureClass2).SpatialReference;
                        ////////////////////////////////////////////////////////////////
                        // 获取接边缓冲区内的要素
                        IList<IFeature> featuresBesideIn = GetFeatureBeside(_checkFeatureClass1, _inWhereClause, inBuffer, _checkFeatureClass1.ShapeFieldName, esriSpatialRelEnum.esriSpatialRelIntersects); 
                        // 获取接边缓冲区内的要素 
                        IList<IFeature> featuresBesideOut = GetFeatureBeside(_checkFeatureClass2, _outWhereClause, outBuffer, _checkFeatureClass2.ShapeFieldName, esriSpatialRelEnum.esriSpatialRelIntersects); 


                        // If either query returned null, the boundary is skipped. Empty lists
                        // still go through matching and simply yield no records.
                        if (featuresBesideIn != null && featuresBesideOut != null)
                        {
                            bool bFine2First = false;
                            // Example: intervals d1 = 10 and d2 = 5, or equal intervals, select
                            // the NoRevease matcher. d1 = 5 and d2 = 10 select the Revease
                            // matcher, which filters unmatched features by the second class's
                            // elevations.
                            if (d1 >= d2)
                            {
                                bFine2First = false;
                            }
                            else//精度低的转到精度高的上面来
                            {
                                bFine2First = true;
                            }
                            _inFeatureCount = featuresBesideIn.Count;

                            IList<IMatchRecord> matchFeatures = null;
                            IList<IFeature> unmatchFeaturesOut = null;
                            Dictionary<int, List<int>> dicUnMatchForAtt = null;

                            if (!bFine2First)
                            {
                                // A matcher returns false only when it caught an exception. That
                                // boundary then contributes no records and the loop moves on.
                                if (!GetFeatureMatchOrNot4TerlLineNoRevease(featuresBesideIn, featuresBesideOut,
                                    out matchFeatures, out unmatchFeaturesOut, out dicUnMatchForAtt))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (!GetFeatureMatchOrNot4TerlLineRevease(featuresBesideIn, featuresBesideOut,
                                    out matchFeatures, out unmatchFeaturesOut, out dicUnMatchForAtt))
                                {
                                    continue;
                                }
                            }

                            // Both outputs of the chosen matcher become records tagged with this
                            // boundary's direction, and those records are appended to the shared
                            // result list.
                            IList<IErrorMatchRecord> pUnmatchlst = GetErrorMatchRecords(unmatchFeaturesOut, dicUnMatchForAtt,eDir);

                            foreach (IErrorMatchRecord pRecode in pUnmatchlst)
                            {
                                _checkResults.Add(pRecode);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and false is returned, but records already added for
                // earlier boundaries stay in _checkResults.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }

            return false;
        }

        /// <summary>
        /// Pairs each first-class feature with the first remaining second-class candidate for which
        /// CanMatch2Features2 returns a value above zero. That candidate is removed from
        /// featuresOut so later features cannot claim it. A feature with no match but with results
        /// of -2 goes into dicUnMatchForAtt; a feature with neither is reported as unmatched only
        /// when its elevation occurs in the second class's elevation list. matchRecords is returned
        /// empty.
        /// </summary>
        private bool GetFeatureMatchOrNot4TerlLineRevease(
            IList<IFeature> featuresIn, 
            IList<IFeature> featuresOut,
            out IList<IMatchRecord> matchRecords, 
            out IList<IFeature> unmatchFeaturesOut,
            out Dictionary<int, List<int>>  dicUnMatchForAtt)
        {
            int nRet = -1;
            matchRecords = null;    // 匹配记录
            unmatchFeaturesOut = null;  // 外部图层中未匹配的要素
            dicUnMatchForAtt = null;    // 不匹配记录的属性
            ISpatialReference spaRefIn = (_checkFeatureClass1 as IGeoDataset).SpatialReference;
            ISpatialReference spaRefOut = (_checkFeatureClass2 as IGeoDataset).SpatialReference;
            try
            {
                // The second class's elevations are loaded and the first class's elevation field
                // is located once per call, both for CanFindLineInSameElevation.
                List<double> evaltionList = CommonUtil.GetElevlst(_checkFeatureClass2, _elevationFieldName);
                int fieldIndex = _checkFeatureClass1.FindField(_elevationFieldName);
                matchRecords = new List<IMatchRecord>();
                unmatchFeaturesOut = new List<IFeature>();
                dicUnMatchForAtt = new Dictionary<int, List<int>>();

                List<int> notJoinOidLst = null;
                IFeature pFeaOut = null;
                int len = featuresIn.Count;
                int iStep = 0;

                List<IFeature> alreadyJoinFeaLst = new List<IFeature>();
                // OIDs of second-class features already claimed by a match. A later attribute
                // mismatch with one of them is kept out of notJoinOidLst.
                List<int> alreadyLHSFeaJoinRHSFeaOids = new List<int>();
                
                for (int i = 0; i < len; ++i)
                {
                    ++iStep;
                    // Progress counts positions within this boundary's first-class features, so it
                    // restarts at 1 for each boundary.
                    this.InvokeProgessInfo(len, iStep, "");
                    // pFeaOut holds the current feature from the first class.
                    pFeaOut = featuresIn[i];
                    if (pFeaOut != null)
                    {
                        // 位置和属性匹配的是否已存在
                        bool bExistItem = false;
                        // 是否存在属性不匹配的要素
                        bool bExistNotJoin = false;
                        notJoinOidLst = new List<int>();

                        // 搜索在图层一的位置，top，底部等:搜索是所有图层2中与图层1相匹配的要素
                        for (int j = 0; j <  featuresOut.Count; ++j)
                        {
                            IFeature featureOut = featuresOut[j];

                            if (featureOut != null)
                            {
                                //投影
                                if (_isNeedProject)
                                {
                                    // With projection on, one of two geometries is projected
                                    // before every comparison: either the second-class candidate
                                    // into the first class's reference, or the current first-class
                                    // feature into the second class's reference.
                                    if (_referFirst)
                                    {
                                        featureOut.Shape.Project(spaRefIn);
                                    }
                                    else
                                    {
                                        pFeaOut.Shape.Project(spaRefOut);
                                    }
                                }

                                // Called with the rule item's join tolerance. A positive result
                                // counts as a match and -2 as an attribute mismatch; other
                                // non-positive results are ignored.
                                nRet = CommonUtility.CanMatch2Features2(pFeaOut, featureOut, _checkItem.Tolerance4JoinValue,
                                    this._fieldIndexList);
                                if (nRet > 0)
                                {
                                    // 相同的不必多次检查，只作为其他要素的参考使用
                                    alreadyLHSFeaJoinRHSFeaOids.Add(featureOut.OID);
                                    // The loop breaks right after this removal, so the shifted
                                    // indexes are never read. The removal also shrinks the list
                                    // the caller passed in, so later first-class features see
                                    // fewer candidates.
                                    featuresOut.Remove(featureOut);
                                    alreadyJoinFeaLst.Add(featureOut);
                                    bExistItem = true;
                                    break;
                                }
                                else
                                {
                                    // 属性不匹配
                                    if (nRet == -2)
                                    {
                                        // A mismatch with an already-claimed feature is left out
                                        // of the list, though it still sets bExistNotJoin below.
                                        if (!alreadyLHSFeaJoinRHSFeaOids.Contains(featureOut.OID))
                                        {
                                            notJoinOidLst.Add(featureOut.OID);
                                        }
                                        
                                        // 标志是否存在属性不匹配的要素
                                        bExistNotJoin = true;
                                    }
                                }
                            }
                        }
                        // DoEvents lets the Windows Forms message loop run between features, so
                        // the UI and progress display keep updating during long loops.
                        Application.DoEvents();
                        // 属性不匹配的判断
                        if (bExistItem == false && bExistNotJoin != false)
                        {
                            // Attribute mismatches are recorded only when no match was found. A
                            // repeated OID key merges its list into the existing entry.
                            if (dicUnMatchForAtt.ContainsKey(pFeaOut.OID))
                            {
                                dicUnMatchForAtt[pFeaOut.OID].AddRange(notJoinOidLst);
                            }
                            else
                            {
                                dicUnMatchForAtt.Add(pFeaOut.OID, notJoinOidLst);
                            }
                        }
                        else if (!bExistItem && !bExistNotJoin 
                            && CanFindLineInSameElevation(pFeaOut, evaltionList, fieldIndex))
                        {
                            // Example: if the elevation list holds 100 and 110 but not 105, a
                            // first-class feature at 105 with no partner is not reported, while
                            // one at 110 is.
                            unmatchFeaturesOut.Add(pFeaOut);
                        }
                    }
                }
                // Returns true even when nothing matched; the out parameters carry the outcome.
                return true;
            }
            catch (Exception ex)
            {
                // Whatever the out parameters hold at this point is ignored, because the caller
                // skips the boundary on false.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false; 
            }
        }

        /// <summary>
        /// Runs the same pairing loop as the Revease variant, without the elevation filter. A
        /// first-class feature that finds no partner among the remaining candidates is retried
        /// against candidates already claimed by earlier features, so several first-class features
        /// may match one second-class feature. A feature is reported as unmatched only when both
        /// passes fail and neither finds an attribute mismatch.
        /// </summary>
        private bool GetFeatureMatchOrNot4TerlLineNoRevease(
            IList<IFeature> featuresIn,
            IList<IFeature> featuresOut,
            out IList<IMatchRecord> matchRecords,
            out IList<IFeature> unmatchFeaturesOut,
            out Dictionary<int, List<int>> dicUnMatchForAtt)
        {
            int nRet = -1;
            matchRecords = null;    // 匹配记录
            unmatchFeaturesOut = null;  // 外部图层中未匹配的要素
            dicUnMatchForAtt = null;    // 不匹配记录的属性
            ISpatialReference spaRefIn = (_checkFeatureClass1 as IGeoDataset).SpatialReference;
            ISpatialReference spaRefOut = (_checkFeatureClass2 as IGeoDataset).SpatialReference;
            try
            {
                matchRecords = new List<IMatchRecord>();
                unmatchFeaturesOut = new List<IFeature>();
                dicUnMatchForAtt = new Dictionary<int, List<int>>();

                List<int> notJoinOidLst = null;
                IFeature pFeaOut = null;
                int len = featuresIn.Count;
                int iStep = 0;

                

                // Collects second-class features removed after a match, for the second pass in
                // GetFeatureIsMatchInRemoveFeatures.
                List<IFeature> alreadyJoinFeaLst = new List<IFeature>();
                for (int i = 0; i < len; ++i)
                {
                    ++iStep;
                    this.InvokeProgessInfo(len, iStep, "");
                    pFeaOut = featuresIn[i];
                    if (pFeaOut != null)
                    {
                        // 位置和属性匹配的是否已存在
                        bool bExistItem = false;
                        // 是否存在属性不匹配的要素
                        bool bExistNotJoin = false;
                        notJoinOidLst = new List<int>();

                        // 搜索在图层一的位置，top，底部等:搜索是所有图层2中与图层1相匹配的要素
                        for (int j = 0; j <  featuresOut.Count; ++j)
                        {
                            IFeature featureOut = featuresOut[j];

                            if (featureOut != null)
                            {
                                //投影
                                if (_isNeedProject)
                                {
                                    if (_referFirst)
                                    {
                                        featureOut.Shape.Project(spaRefIn);
                                    }
                                    else
                                    {
                                        pFeaOut.Shape.Project(spaRefOut);
                                    }
                                }

                                nRet = CommonUtility.CanMatch2Features2(pFeaOut, featureOut, _checkItem.Tolerance4JoinValue,
                                    this._fieldIndexList);
                                if (nRet > 0)
                                {
                                    featuresOut.Remove(featureOut);
                                    alreadyJoinFeaLst.Add(featureOut);
                                    bExistItem = true;
                                    break;
                                }
                                else
                                {
                                    // 属性不匹配
                                    if (nRet == -2)
                                    {
                                        // Every mismatching candidate is listed here; claimed
                                        // candidates are no longer in featuresOut.
                                        notJoinOidLst.Add(featureOut.OID);
                                        // 标志是否存在属性不匹配的要素
                                        bExistNotJoin = true;
                                    }
                                }
                            }
                        }
                        Application.DoEvents();

                        // enumCanMatch is the default, so a feature matched in the first pass
                        // skips both branches below, and any mismatches collected before that
                        // match are dropped.
                        enumMatchCheckResult enumRet = enumMatchCheckResult.enumCanMatch;
                        if (!bExistItem)
                        {
                            // The second pass may itself add an entry to dicUnMatchForAtt for
                            // mismatches with claimed features, in which case it returns
                            // enumAttDiff.
                            enumRet = GetFeatureIsMatchInRemoveFeatures(pFeaOut, alreadyJoinFeaLst, ref dicUnMatchForAtt);
                        }
                        // 属性不匹配的判断
                        if (bExistNotJoin && enumRet != enumMatchCheckResult.enumCanMatch)
                        {
                            // Example: mismatches in both passes give enumAttDiff with
                            // bExistNotJoin true, so both lists are merged under one key.
                            // Mismatches only among claimed features are recorded by the helper
                            // alone. A match in the second pass suppresses the first-pass
                            // mismatches.
                            if (dicUnMatchForAtt.ContainsKey(pFeaOut.OID))
                            {
                                dicUnMatchForAtt[pFeaOut.OID].AddRange(notJoinOidLst);
                            }
                            else
                            {
                                dicUnMatchForAtt.Add(pFeaOut.OID, notJoinOidLst);
                            }
                        }
                        else if (!bExistNotJoin && enumRet == enumMatchCheckResult.enumUnMatch)
                        {
                            // The feature is reported as unmatched only when neither pass found a
                            // match or any attribute mismatch.
                            unmatchFeaturesOut.Add(pFeaOut);
                        }
                        
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }
        /// <summary>
        /// Checks a first-class feature against second-class features already claimed by earlier
        /// matches. The first positive CanMatch2Features2 result returns enumCanMatch at once and
        /// drops mismatches seen before it. Otherwise any -2 results are merged into
        /// dicUnMatchForAtt under the feature's OID and enumAttDiff is returned. With no mismatch,
        /// enumUnMatch is returned, which is also the result for an empty list or a caught
        /// exception.
        /// </summary>
        private enumMatchCheckResult GetFeatureIsMatchInRemoveFeatures(IFeature featureIn, IList<IFeature> removeOutfeatures, 
            ref Dictionary<int, List<int>> dicUnMatchForAtt)
        {
            try
            {
                bool bExistNotJoin = false;
                List<int> notJoinOidLst = new List<int>();
                int nRet = 0;
                foreach (IFeature pRemovedFeature in removeOutfeatures)
                {
                    nRet = CommonUtility.CanMatch2Features2(featureIn, pRemovedFeature, 
                        _checkItem.Tolerance4JoinValue, this._fieldIndexList);
                    if (nRet > 0)
                    {
                        return enumMatchCheckResult.enumCanMatch;
                    }
                    else if (nRet == - 2)
                    {
                        notJoinOidLst.Add(pRemovedFeature.OID);
                        bExistNotJoin = true;
                    }
                }

                if (bExistNotJoin)
                {
                    if (dicUnMatchForAtt.ContainsKey(featureIn.OID))
                    {
                        dicUnMatchForAtt[featureIn.OID].AddRange(notJoinOidLst);
                    }
                    else
                    {
                        dicUnMatchForAtt.Add(featureIn.OID, notJoinOidLst);
                    }

                    return enumMatchCheckResult.enumAttDiff;
                }
                
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return enumMatchCheckResult.enumUnMatch;
            }

            return enumMatchCheckResult.enumUnMatch;
        }

        private bool CanFindLineInSameElevation(IFeature featureIn, List<double> evaltionLst, int fldIndex)
        {
            try
            {
                double val = Convert.ToDouble(featureIn.get_Value(fldIndex));
                if (evaltionLst.Contains(val))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 获取图层要素类中所有在shape的缓冲区里的要素
        /// </summary>
        /// <param name="featureClass">要素类</param>
        /// <param name="whereClause">对要素类中的满足查询条件的要素进行判断</param>
        /// <param name="shape">几何体</param>
        /// <param name="geometryField">查询要素类的几何字段</param>
        /// <param name="spatialRel">查询范围与要查询的几何的空间关系</param>
        /// <returns></returns>
        private IList<IFeature> GetFeatureBeside(IFeatureClass featureClass, string whereClause, IGeometry shape, string geometryField, esriSpatialRelEnum spatialRel)
        {
            try
            {
                // A null class gives null, which the caller treats as a reason to skip the
                // boundary.
                if (featureClass == null)
                {
                    return null;
                }
                // 构造范围查询的查询接口
                ISpatialFilter inSpaFilter = new SpatialFilterClass();
                inSpaFilter.Geometry = shape;
                inSpaFilter.GeometryField = geometryField;
                inSpaFilter.SpatialRel = spatialRel;
                // The spatial and attribute conditions apply together, so only features meeting
                // both are returned.
                inSpaFilter.WhereClause = whereClause;

                IQueryFilter queryFilter = inSpaFilter;

                // 按范围获取
                IFeatureCursor featureCusor = featureClass.Search(queryFilter, false);
                IFeature feature = featureCusor.NextFeature();

                // 将查询到的要素存储到数组liInerFeatures中
                IList<IFeature> liInerFeatures = new List<IFeature>();
                // The cursor was opened as non-recycling, so each NextFeature returns a separate
                // object that can be kept in the list after the cursor moves on.
                while (feature != null)
                {
                    liInerFeatures.Add(feature);
                    feature = featureCusor.NextFeature();
                }
                // Releasing the cursor once all rows are read frees its COM resources, while the
                // collected features stay in the list.
                ComReleaser.ReleaseCOMObject(featureCusor);
                return liInerFeatures;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return null;
        }

        /// <summary>
        /// Turns one boundary's matcher outputs into error records: one enumNoFeature record per
        /// unmatched first-class feature, and one enumInToleranceDiffAtt record per pair of
        /// first-class key and second-class OID in the mismatch dictionary. Either input may be
        /// null.
        /// </summary>
        private IList<IErrorMatchRecord> GetErrorMatchRecords(
            IList<IFeature> unmatchFeatures, 
            Dictionary<int, List<int>> unmatchAttFeatures,
            enumJoinDirection direct)
        {
            IList<IErrorMatchRecord> lstErrorRecords = new List<IErrorMatchRecord>();
            IErrorMatchRecord pErrorMacRecord = null;
            string dirText = string.Empty;
            // The direction only supplies a one-character side word for the descriptions; Unknow
            // leaves it empty.
            switch (direct)
            {
                    case enumJoinDirection.Left:
                    dirText = "左";
                    break;
                    case enumJoinDirection.Top:
                    dirText = "上";
                    break;
                    case enumJoinDirection.Right:
                    dirText = "右";
                    break;
                    case enumJoinDirection.Bottom:
                    dirText = "下";
                    break;
                    default:
                    break;
            }
            int iID = -1;
            // Class names and sheet file names are computed once per call and shared by every
            // record.
            string inFeaClsName = (_checkFeatureClass1 as IDataset).Name;
            string outFeaClsName = (_checkFeatureClass2 as IDataset).Name;
            string lhsDatasetFile = Path.GetFileNameWithoutExtension((_checkFeatureClass1 as IDataset).Workspace.PathName);
            string rhsDatasetFile = Path.GetFileNameWithoutExtension((_checkFeatureClass2 as IDataset).Workspace.PathName);
            if (unmatchFeatures != null)
            {
                foreach (IFeature item in unmatchFeatures)
                {
                    pErrorMacRecord = new ErrorMatchRecord();
                    iID = CommonUtility.GetFeatureOID(item);
                    // Features for which CommonUtility.GetFeatureOID returns -1 produce no record.
                    if ( iID != -1)
                    {
                        pErrorMacRecord.OID1 = iID;
                        pErrorMacRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                        // The description names the first sheet, layer and OID, the side word, the
                        // second sheet, and the rule item's join tolerance rather than the buffer
                        // tolerance.
                        pErrorMacRecord.ErrorDescription = string.Format("图幅{0}中图层{1}的要素{2}与", lhsDatasetFile, _checkFeatureClass1.AliasName, iID) +
                            string.Format("{0} 接边图幅{1}在接边容差范围：[{2}] 内未找到可以匹配的接边要素", dirText, 
                            rhsDatasetFile, _checkItem.Tolerance4JoinValue);
                        pErrorMacRecord.InFeatureClassName = inFeaClsName;
                        pErrorMacRecord.OutFeatureClassName = outFeaClsName;

                        lstErrorRecords.Add(pErrorMacRecord);
                    }
                }
            }

            if (unmatchAttFeatures != null)
            {
                List<int> tempList = null;
                // Example: an entry {12: [40, 41]} yields two records, both with OID1 = 12; the
                // second-class OIDs 40 and 41 appear only in the descriptions. A key with an empty
                // list adds nothing.
                foreach (int key in unmatchAttFeatures.Keys)
                {
                    tempList = unmatchAttFeatures[key];
                    foreach (int item in tempList)
                    {
                        pErrorMacRecord = new ErrorMatchRecord();
                        pErrorMacRecord.OID1 = key;
                        pErrorMacRecord.InFeatureClassName = inFeaClsName;
                        pErrorMacRecord.OutFeatureClassName = outFeaClsName;
                        pErrorMacRecord.ErrorType = enumMatchErrorType.enumInToleranceDiffAtt;
                        pErrorMacRecord.ErrorDescription = string.Format("图幅{0}中图层{1}:要素{2}", lhsDatasetFile,
                            _checkFeatureClass1.AliasName, key) + "和" +
                            string.Format(dirText + "图幅{0}中图层{1}:要素{2}", rhsDatasetFile,
                            _checkFeatureClass2.AliasName, item) + "在接边范围内但属性不相同";
                        lstErrorRecords.Add(pErrorMacRecord);
                    }
                }
                
            }


            // A new list is built on every call, and the caller appends its items to
            // _checkResults.
            return lstErrorRecords;
        }

        #endregion

        #region IMatchEdgeNotifyEvents 接口实现
        // 定义接口和事件
        /// <summary>
        /// 进度消息
        /// </summary>
        public event ProgressInfoNotifyEventHandler ProgessInfoNotify;
        /// <summary>
        /// 日志消息
        /// </summary>
        public event LogInfoNotifyEventHandler LogInfoNotify;

        #endregion

        #region IMatchEdge4TerlLinePara 接口实现
        /// <summary>
        /// 等高线检查要素的等高线字段
        /// </summary>
        public string ElevationFieldName
        {
            // Must be set before BeginCheck. It is read by MatchEdgeBothSideCheck_Ex2 and by the
            // Revease matcher.
            set { _elevationFieldName = value; }
            get { return _elevationFieldName; }
        }
        #endregion
    }
}
