/*
 * Checks how lines of the same layer meet where they cross. CheckParaValid keeps only the line
 * classes of the checked dataset and opens each from the current task's topology workspace into
 * non-serialized lists that Execute walks. For each feature, Execute searches the same layer for
 * intersecting lines, computes the crossing points and tests, on both lines, whether a vertex lies
 * at each point. InteractType decides which outcome is an error: with false, a crossing that is a
 * vertex of both lines is reported; with true, a crossing that misses a vertex on either line is
 * reported. Each pair of features is compared from one side only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.GIS.CheckerCore.Utility;
//线的虚实交检查
namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable()]
    public class RealNodeCheck : SingleLayerTopologyRuleBase
    {
       
        #region private fields
        /// <summary>
        /// Defaults to false, so a rule that never sets InteractType reports crossings that sit on
        /// vertices of both lines.
        /// </summary>
        private bool _interactType = false;   //检查的类型，true表示虚交检查，false表示实交检查

        /// <summary>
        /// Filled by CheckParaValid and not serialized, so they are empty on a deserialized rule
        /// until CheckParaValid runs again; lstCheckClass maps each opened class back to its
        /// CheckClass.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstFeatureClass;

        [NonSerialized]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;
        #endregion

        public RealNodeCheck()
        {
            name = this.GetType().Name;
            aliasName = "线虚交或实交检查";
            category = "拓扑检查规则";
            helpString = "线实交:同一图层的两条线相交，相交处必须有顶点；线虚交：同一图层的两条线相交，相交处不能有顶点";
        }

        #region 参数

        /// <summary>
        /// 检查的类型，true表示虚交检查，false表示实交检查
        /// </summary>
        [DisplayName("检查类型"),Description("true：不允许虚交；false：不允许实交"),Category("参数")]
        public bool InteractType
        {
            get { return _interactType; }
            set { _interactType = value; }
        }
        #endregion
        /// <summary>
        /// check参数合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // featrueUseCount counts line classes before they are opened, so it stays above zero
            // even when every line class fails to open; in that case the method returns true with
            // an empty list and Execute checks nothing.
            int featrueUseCount = 0;
            string errCheckClass = string.Empty;
            IFeatureClass tempFeatClass = null;
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                // Non-line classes are collected into a comma list for one warning and skipped;
                // they make the rule invalid only when no line class remains.
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    if (string.IsNullOrEmpty(errCheckClass))
                    {
                        errCheckClass = checkClass.Name;
                    }
                    else
                    {
                        errCheckClass = errCheckClass + "," + checkClass.Name;
                    }
                    continue;
                }
                featrueUseCount++;
                tempFeatClass = checkClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                if (tempFeatClass == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:" + checkClass.Name + "不存在或为空，将不会进行检查！");
                    continue;
                }
                lstFeatureClass.Add(tempFeatClass);
                lstCheckClass.Add(tempFeatClass, checkClass);
            }
            if (featrueUseCount == 0)  //没有可用来检查的图层
            {
                AddLogMessage("待检数据集中参加检查的图层：" + checkFD.ToString() + "均不是线图层，将不会进行检查！");
                return false;
            }
            // Reached only when at least one line class exists; the warning about the other
            // classes does not fail validation.
            if (errCheckClass != "")  //存在不满足检查要求的图层
            {
                AddLogMessage("待检数据集中参加检查的图层：" + errCheckClass + "不是线图层，将不会进行检查！");
            }
            return true;
        }

        /// <summary>
        /// 检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // An exception anywhere in the layer loop is logged and ends the whole check with
            // false, skipping any remaining layers.
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                IFeatureClass pFeatClass = null;
                int fieldIndex = -1;
                string lyName = string.Empty;
                int nOID = 0;
                int nOIDInt = 0;
                for (int i = 0; i < lstFeatureClass.Count; i++)
                {
                    pFeatClass = lstFeatureClass[i];

                    // FindField returns -1 when the layer has no OldOID field; GetReportedOID and
                    // the ID code below then fall back to the feature's own OID.
                    fieldIndex = pFeatClass.Fields.FindField("OldOID");

                    // Holds the reported ID of every feature whose neighbours have been compared
                    // so far. A fresh list is started for each layer.
                    IList<int> bigOIDs = new List<int>();   //存放被压盖的大OID，每次检查前都要清空
                    //获取过滤条件
                    IQueryFilter pQueryFilter = null;
                    string whereclause = null;
                    lyName = pFeatClass.AliasName;
                    // lyName is the alias name; it is used both to look up where clauses and as
                    // the layer name on each error.
                    if (!string.IsNullOrEmpty(whereclause = this.GetWhereClause(this, lyName)))
                    {
                        pQueryFilter = new QueryFilterClass();
                        pQueryFilter.WhereClause = whereclause;
                    }

                    ProgressEventArgs tmpArgs = new ProgressEventArgs();
                    tmpArgs.Count = pFeatClass.FeatureCount(pQueryFilter);
                    // Reset for each layer, so after the loop TotalCount holds the last layer's
                    // count.
                    TotalCount = tmpArgs.Count;
                    int currentNum = 0;
                    IFeatureCursor _featureCursor = pFeatClass.Search(pQueryFilter, false);
                    IFeature feature = _featureCursor.NextFeature();
                    while (feature != null)
                    {
                        currentNum++;
                        ISpatialFilter sF = new SpatialFilterClass();
                        sF.Geometry = feature.Shape;
                        sF.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        string spWhereClause = null;
                        // The same where clause is put on the neighbour search, so a feature is
                        // compared only with lines that also pass the layer's filter.
                        if (!string.IsNullOrEmpty(spWhereClause = this.WhereClauses.GetWhereClause(this, lyName)))
                        {
                            sF.WhereClause = spWhereClause;
                        }
                        IFeatureCursor featCursor1 = pFeatClass.Search(sF, false);
                        IFeature tmpFeature = featCursor1.NextFeature();

                        while (tmpFeature!=null)
                        {
                            if (tmpFeature.OID == feature.OID || bigOIDs.Contains(GetReportedOID(tmpFeature, fieldIndex)))   //如果存在说明已经被压盖过了，压盖的线不用再检查
                            {
                                tmpFeature = featCursor1.NextFeature();
                                continue;
                            }
                            // A zero-dimension Intersect gives the crossing points; two lines that
                            // meet at three places give three points, each tested and reported on
                            // its own.
                            IPointCollection pointCollection = (feature.Shape as ITopologicalOperator).Intersect(tmpFeature.Shape, esriGeometryDimension.esriGeometry0Dimension
                                ) as IPointCollection;//获取压盖的节点

                            for (int j = 0; j < pointCollection.PointCount; j++)
                            {
                                //判断被压盖的节点是否在顶点上
                                IPoint ptBuff = new PointClass();
                                // A part index above -1 after HitTest is taken to mean that a
                                // vertex of the current line lies within the 0.01 search distance
                                // of the crossing point.
                                double dist = 0;
                                int nGroupIdx = -1;
                                int nPartIdx = -1;
                                bool bRightSide = false;
                                (feature.Shape as IHitTest).HitTest(pointCollection.get_Point(j), 0.01, esriGeometryHitPartType.esriGeometryPartVertex,
                                    ptBuff, ref dist, ref nGroupIdx, ref nPartIdx, ref bRightSide);
                                //判断点是否在压盖的线的顶点上
                                IPoint ptBuff2 = new PointClass();
                                // The neighbour is tested the same way with the smaller 0.001
                                // distance, so a vertex can count on the current line and still
                                // not count on the neighbour.
                                double dist2 = 0;
                                int nGroupIdx2 = -1;
                                int nPartIdx2 = -1;
                                bool bRightSide2 = false;

                                (tmpFeature.Shape as IHitTest).HitTest(pointCollection.get_Point(j), 0.001, esriGeometryHitPartType.esriGeometryPartVertex,
                                    ptBuff2, ref dist2, ref nGroupIdx2, ref nPartIdx2, ref bRightSide2);

                                //确定要素的OID
                                if (fieldIndex > -1)
                                {
                                    // The reported IDs follow the same rule as GetReportedOID: the
                                    // OldOID value with null read as 0, or the feature OID when
                                    // the field is absent.
                                    nOID = feature.get_Value(fieldIndex) == DBNull.Value ? 0 : Convert.ToInt32(feature.get_Value(fieldIndex));
                                    nOIDInt = tmpFeature.get_Value(fieldIndex) == DBNull.Value ? 0 : Convert.ToInt32(tmpFeature.get_Value(fieldIndex));
                                }
                                else
                                {
                                    nOID = feature.OID;
                                    nOIDInt = tmpFeature.OID;
                                }
                                // The point counts as a real crossing only when both lines have a
                                // vertex there; if either line lacks one, the point falls to the
                                // else branch.
                                if (nPartIdx > -1 && nPartIdx2 > -1)
                                {
                                    // With InteractType false, a crossing that is a vertex on both
                                    // lines is an error; with true, such a crossing is accepted.
                                    if (!_interactType)  //实交检查
                                    {
                                        CheckError checkError = new CheckError();
                                        checkError.ErrorFeatureOID = nOID;
                                        checkError.ErrorOldOID = nOID;
                                        IPoint point = pointCollection.get_Point(j);
                                        // The location is the crossing point itself, while the
                                        // error extent comes from the visited feature.
                                        checkError.ErrLocation = GetErrorLocation(point);
                                        checkError.RelatedFeatures = nOIDInt.ToString();
                                        checkError.ErrorDescription = string.Format("ID为{0}的要素和ID{1}的要素实交", nOID, nOIDInt);
                                        checkError.LayerName = lyName;
                                        checkError.Rule = this;
                                        this.SetErrorExtentKeyValue(ref checkError, feature);
                                        results.Add(checkError);
                                    }
                                }
                                else if (_interactType)     //虚交检查，不是顶点
                                {
                                    // Reached when at least one line has no vertex at the point
                                    // and InteractType is true; with false, such a crossing is
                                    // accepted.
                                    CheckError checkError = new CheckError();
                                    checkError.ErrorFeatureOID = nOID;
                                    checkError.ErrorOldOID = nOID;
                                    IPoint point = pointCollection.get_Point(j);
                                    checkError.ErrLocation = GetErrorLocation(point);
                                    checkError.RelatedFeatures = nOIDInt.ToString();
                                    checkError.ErrorDescription = string.Format("ID为{0}的要素和ID{1}的要素虚交", nOID, nOIDInt);
                                    checkError.LayerName = lyName;
                                    checkError.Rule = this;
                                    this.SetErrorExtentKeyValue(ref checkError, feature);
                                    results.Add(checkError);
                                }
                            }
                            tmpFeature = featCursor1.NextFeature();
                        }
                        // The feature is recorded only after every neighbour has been examined.
                        bigOIDs.Add(GetReportedOID(feature, fieldIndex));
                        // The neighbour cursor is released for each visited feature before the
                        // next feature is read.
                        if (Marshal.IsComObject(featCursor1)) Marshal.ReleaseComObject(featCursor1);
                        feature = _featureCursor.NextFeature();
                        tmpArgs.CurrentValue = currentNum;
                        InvokeProgress(tmpArgs);
                    }
                    if (Marshal.IsComObject(_featureCursor)) Marshal.ReleaseComObject(_featureCursor);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Wraps one point as a single "X,Y" location string, for example "100.5,20".
        /// </summary>
        private ErrorLocation GetErrorLocation(IPoint pt)
        {
            ErrorLocation loc = new ErrorLocation();
            loc.LocationPoints = new List<string>();
            loc.LocationPoints.Add(string.Format("{0},{1}", pt.X, pt.Y));
            return loc;
        }

        /// <summary>
        /// Reads the ID used in errors and in bigOIDs: the OldOID value when fieldIndex points at
        /// that field, with a null value read as 0, otherwise the geodatabase OID.
        /// </summary>
        private int GetReportedOID(IFeature f, int fieldIndex)
        {
            if (fieldIndex > -1)
            {
                return f.get_Value(fieldIndex) == DBNull.Value ? 0 : Convert.ToInt32(f.get_Value(fieldIndex));
            }
            return f.OID;
        }
    }
}
