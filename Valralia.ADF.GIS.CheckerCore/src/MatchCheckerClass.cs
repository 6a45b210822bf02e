/*
 * Checks whether features of an inside and an outside feature class continue across the boundaries
 * of a rule item. It collects IErrorMatchRecord entries for inside features that find no partner,
 * or whose partner lies beyond the join tolerance or differs in attributes. Each check reads
 * boundaries, buffer tolerance and field indexes from CheckRuleItem and builds a buffer on each
 * side of a boundary segment or match line. It then selects candidates from each class inside its
 * buffer and pairs them through CommonUtility.CanMatch2Features. Results accumulate in a shared
 * list that GetCheckResults returns, and progress is reported through the IMatchEdgeEvents events.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Controls;
using Valralia.ADF.MIS.Utility.Progress;
using Valralia.ADF.MIS.Utility.Common;
using Valralia.ADF.MIS.Utility.General;



namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Every method works on the fields below. Each check method reassigns the boundary list,
    /// tolerance and working lists when it starts, but checkResults carries over between checks. An
    /// instance therefore holds the state of one run at a time, and events raised during a run go
    /// to whatever handlers were attached through the IMatchEdgeEvents accessors.
    /// </summary>
    public class MatchCheckerClass: IMatchChecker,IMatchEdgeEvents
    {
        /// <summary>
        /// Inside feature class; its selected features are the ones reported as errors.
        /// InFeatureClass sets it together with SpatialReference and FCGeometryType.
        /// BeginCheck(FeatureClass1, FeatureClass2) sets it alone, so those two fields keep
        /// whatever the property last assigned.
        /// </summary>
        private IFeatureClass checkFeatureClass1 = null;
        /// <summary>
        /// Outside feature class that supplies join partners. Its extent fills the workspace
        /// spatial cache before per-feature searches, and its workspace path name gives the sheet
        /// name shown in attribute-mismatch messages.
        /// </summary>
        private IFeatureClass checkFeatureClass2 = null;
        /// <summary>
        /// Result list created only in the constructor and never cleared in this class, so records
        /// from successive BeginCheck calls on one instance accumulate. GetCheckResults hands out
        /// this same list.
        /// </summary>
        private List<IErrorMatchRecord> checkResults = null;
        /// <summary>
        /// Text explaining why a check returned false. It is assigned only on failure paths, plus
        /// the field-count note that CheckBeforeCheck writes without failing, and it is never
        /// reset. After a successful run it may therefore still hold an earlier message.
        /// </summary>
        private string checkResultDescription = null;
        /// <summary>
        /// Rule item that every check method needs, since it supplies Boundary, Tolerance,
        /// FieldIndexs and Tolerance4JoinValue. When it is null, the check methods set the
        /// description and return false before touching any feature class.
        /// </summary>
        private IRuleItem checkItem = null;
        /// <summary>
        /// Copied from checkItem.Boundary at the start of each check. Each MatchBoundaryObject in
        /// it counts as one progress step.
        /// </summary>
        private List<MatchBoundaryObject> boundaryGeometry = null;
        /// <summary>
        /// Buffer distance taken from checkItem.Tolerance. It sizes the buffers on both sides of a
        /// match line and around each inside feature, and it is handed to every PolylineMatchRecord
        /// and PolygonMatchRecord. It also caps the buffer width in OptimizeMatchRecord.
        /// </summary>
        private double toleranceValue = 0;
        /// <summary>
        /// Field indexes from checkItem.FieldIndexs. They are passed unchanged to every
        /// CommonUtility.CanMatch2Features call, so the attribute comparison uses the same fields
        /// throughout a run.
        /// </summary>
        private List<int> fieldIndexList = null;
        /// <summary>
        /// The two layers and mapElementControl are only stored and returned by their properties;
        /// no checking code in this class reads them.
        /// </summary>
        private IFeatureLayer inFeatureLayer = null;
        private IFeatureLayer outFeatureLayer = null;
        private IMapElementControl mapElementControl = null;
        /// <summary>
        /// Spatial reference of the inside class, set only by the InFeatureClass setter. It is
        /// stamped on every buffer polygon before selection, and its XY tolerance drives
        /// OptimizeMatchRecord. A null value there raises an exception that the method's catch
        /// absorbs, leaving the record unchanged.
        /// </summary>
        private ISpatialReference SpatialReference = null;
        /// <summary>
        /// Geometry type of the inside class; it stays polygon until InFeatureClass sets it.
        /// GetRightFeatureIds passes it to GetMatchRecordsInOut to choose between polyline and
        /// polygon records, and OptimizeMatchRecord refines candidates only when it is polygon.
        /// </summary>
        private esriGeometryType FCGeometryType = esriGeometryType.esriGeometryPolygon;
        /// <summary>
        /// Inside features counted as errors during a run, recreated at the start of each check.
        /// MatchEdgeBothSideCheck fills it with every candidate and later removes matched and
        /// duplicate entries. The _Ex variant adds each boundary's candidates that remain after
        /// right OIDs are removed. The _Ex2 variant adds the errorFeatures returned by
        /// GetErrorMatchRecords.
        /// </summary>
        private List<IFeature> InErrFeatures = null;
        private List<IFeature> OutErrFeatures = null;
        /// <summary>
        /// OIDs of inside features that found at least one partner on any segment of any boundary
        /// in the current run, kept without duplicates. RemoveRightFeature reads it, so it must be
        /// filled before that call. A feature matched on one segment is therefore not reported for
        /// another segment.
        /// </summary>
        private List<int> RightFeatureIDs = null;

        /// <summary>
        /// Attribute filters for the inside and outside queries in MatchEdgeBothSideCheck_Ex2. The
        /// other variants select features spatially only.
        /// </summary>
        private string _inWhereClause = string.Empty;
        private string _outWhereClause = string.Empty;
        /// <summary>
        /// Number of inside candidates found along the match line. It is overwritten for every
        /// boundary whose match line was found, so InFeatureCount reports the last such boundary.
        /// </summary>
        private int _inFeatureCount = 0;

        public MatchCheckerClass()
        {
            checkResults = new List<IErrorMatchRecord>();
        }
        #region 公共接口
        public IRuleItem CheckRuleItem
        {
            get
            {
                return checkItem;
            }
            set
            {
                checkItem = value;
            }
        }
        /// <summary>
        /// Runs the check on the classes already assigned through InFeatureClass and
        /// OutFeatureClass, so those and CheckRuleItem must be set first. After validation it runs
        /// MatchEdgeBothSideCheck_Ex2, which finds one match line per boundary through
        /// CommonUtility.GetMatchLine and applies InWhereClause and OutWhereClause.
        /// </summary>
        public bool BeginCheck()
        {
            //连续性检查
            if (!CheckBeforeCheck(checkFeatureClass1, checkFeatureClass2))
            {
                // CheckBeforeCheck has already written the reason into checkResultDescription.
                return false;
            }
            //按边相接的方式进行连续性检查
            return MatchEdgeBothSideCheck_Ex2();
        }
        /// <summary>
        /// Validates the passed classes before storing them, so a failed validation leaves the
        /// previously assigned classes in place. This overload then runs MatchEdgeBothSideCheck,
        /// which tests every segment of each boundary instead of a single match line. It does not
        /// refresh SpatialReference or FCGeometryType.
        /// </summary>
        public bool BeginCheck(IFeatureClass FeatureClass1, IFeatureClass FeatureClass2)
        { 
            //连续性检查
            if(!CheckBeforeCheck(FeatureClass1,FeatureClass2))
            {
                return false;
            }
            checkFeatureClass1=FeatureClass1;
            checkFeatureClass2=FeatureClass2;
            //按边相接的方式进行连续性检查
            return MatchEdgeBothSideCheck();
        }
        #region 按线段连接方式进行接边检查
        /// <summary>
        /// Segment-by-segment variant. For every segment of every boundary it selects candidates
        /// from both classes near that segment and marks inside features that have a partner as
        /// right. After all boundaries, it reports each remaining inside feature once as
        /// enumNoFeature. Nothing is written to checkResults until the loop ends, so an early
        /// return of false adds no records from this run.
        /// </summary>
        private bool MatchEdgeBothSideCheck()
        {


            //检查参数设置
            if (checkItem == null)
            {
                checkResultDescription="检查条件未设置";
                return false;
            }
            // Parameters are re-read on every call, so a change to the rule item between checks
            // takes effect on the next run.
            boundaryGeometry = checkItem.Boundary;
            toleranceValue = checkItem.Tolerance;
            fieldIndexList = checkItem.FieldIndexs;
            //进行连续性检查
            if (boundaryGeometry == null)
            {
                // A rule item without boundaries ends the check with false and leaves
                // checkResultDescription untouched.
                return false;
            }



            // Listeners receive the boundary count as the progress total, followed by one
            // MatchBoundary event per boundary.
            InvokeProgressCount(boundaryGeometry.Count);
            // The working lists are recreated here so that IDs and error features from an earlier
            // run do not leak into this one.
            InErrFeatures = new List<IFeature>();
            OutErrFeatures = new List<IFeature>();
            RightFeatureIDs = new List<int>();

            //对边界内各个要素进行检查
            foreach (MatchBoundaryObject boundary in boundaryGeometry)
            {
                // Raised before any geometry work, so a listener sees the boundary even if the
                // method then returns false on it.
                InvokeMatchBoundary(boundary);
                IGeometry BoundGeo = boundary.Boundary;
                ITopologicalOperator BoundTopo = BoundGeo as ITopologicalOperator;
                // A boundary geometry that does not expose ITopologicalOperator ends the whole
                // check with false, including the boundaries not yet visited.
                if (BoundTopo == null)
                {
                    return false;
                }
                // ITopologicalOperator.Boundary expects a simple geometry, so a non-simple
                // boundary is simplified first.
                if (!BoundTopo.IsSimple)
                {
                    BoundTopo.Simplify();
                }
                // For a polygon the topological boundary is a polyline. For a polyline it is a
                // multipoint, so the cast yields null and the check returns false.
                IPolyline PolylineBounds = BoundTopo.Boundary as IPolyline;
                if (PolylineBounds == null)
                {
                    return false;
                }
                // The polyline is read as a segment collection so each piece between two vertices
                // can be buffered on its own.
                ISegmentCollection BoundSC = PolylineBounds as ISegmentCollection;
                // Every segment gets its own pair of selections. A rectangular frame with four
                // segments therefore runs eight feature-class selections per boundary.
                for (int i = 0; i < BoundSC.SegmentCount; i++)
                {
                    ISegment SegmentTemp = BoundSC.get_Segment(i);
                    // LineBuffer is called with the tolerance and with its negation. The sign
                    // alone decides which of the two polygons the code names inside and outside,
                    // so both calls must keep the same segment and magnitude.
                    IPolygon InsideSegmentBuffer = CommonUtility.LineBuffer(SegmentTemp, toleranceValue);
                    IPolygon OutsideSegmentBuffer = CommonUtility.LineBuffer(SegmentTemp, -1*toleranceValue);
                    //判断图层内各个要素是否与buffer一侧相邻
                    InsideSegmentBuffer.SpatialReference=SpatialReference;
                    // Both buffers get the inside class's spatial reference, so the spatial
                    // filters compare them with feature geometry in the same coordinate system.
                    OutsideSegmentBuffer.SpatialReference = SpatialReference;
                    // The outside class is searched with the polygon named InsideSegmentBuffer,
                    // and the inside class with OutsideSegmentBuffer. MatchEdgeBothSideCheck_Ex
                    // and MatchEdgeBothSideCheck_Ex2 use the same crossing, so a change here
                    // should keep the three variants consistent.
                    ISpatialFilter pSpatialFilterOut = new SpatialFilterClass();
                    pSpatialFilterOut.Geometry = InsideSegmentBuffer;
                    pSpatialFilterOut.GeometryField=checkFeatureClass2.ShapeFieldName ;
                    pSpatialFilterOut.SpatialRel=esriSpatialRelEnum.esriSpatialRelIntersects;
                    // A snapshot selection set holds the rows selected at query time.
                    // CommonUtility.GetFeatures then fills the feature lists passed to it by ref
                    // from these sets.
                    ISelectionSet FeaturesSetOut = checkFeatureClass2.Select(pSpatialFilterOut, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, null);
                    ISpatialFilter pSpatialFilterIn = new SpatialFilterClass();
                    pSpatialFilterIn.Geometry = OutsideSegmentBuffer;
                    pSpatialFilterIn.GeometryField = checkFeatureClass1.ShapeFieldName;
                    pSpatialFilterIn.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;            
                    ISelectionSet FeaturesSetInside = checkFeatureClass1.Select(pSpatialFilterIn, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, null);
                    List<IFeature> _FeaturesIn = new List<IFeature>();
                    List<IFeature> _FeaturesOut = new List<IFeature>();
                    // The single | evaluates both GetFeatures calls even when the first returns
                    // true, so both lists are filled before either result is tested. With || the
                    // outside list would stay empty whenever the inside call succeeds.
                    if (CommonUtility.GetFeatures(FeaturesSetInside, ref _FeaturesIn, 0, BoundGeo) |
                        CommonUtility.GetFeatures(FeaturesSetOut, ref _FeaturesOut, 1, BoundGeo))
                    {
                        // Every inside candidate is first treated as an error. Those whose OIDs
                        // end up in RightFeatureIDs are removed after the loop, which is why this
                        // add comes before the match test.
                        InErrFeatures.AddRange(_FeaturesIn);
                        InvokeProcessInfo("正在检查.....");
                        // Pairs this segment's candidates and returns the OIDs of inside features
                        // that have at least one partner.
                        List<int> RightFeatureIdsTemp =GetRightFeatureIds(_FeaturesIn, _FeaturesOut, SegmentTemp);
                        foreach(int thId in RightFeatureIdsTemp )
                        {
                            // The Contains test keeps RightFeatureIDs free of duplicates when a
                            // feature is matched along several segments.
                            if(!RightFeatureIDs.Contains(thId))
                            {
                                RightFeatureIDs.Add(thId);
                            }
                        }
                    }
                }
            }
            // RemoveRightFeature drops every entry whose OID was matched anywhere, and
            // RemoveRepeatObject then keeps one entry per OID. Example: OID 7, selected near
            // segments 0 and 1 and matched on segment 1, loses both entries. OID 9, selected twice
            // and never matched, ends with one entry and one record.
            RemoveRightFeature(ref InErrFeatures);
            RemoveRepeatObject(ref InErrFeatures);
            IErrorMatchRecord errorMatchRecord = null;
            foreach (IFeature pFeatIn in InErrFeatures)
            {
                // One enumNoFeature record per remaining inside feature, with both classes named
                // by their alias names.
                errorMatchRecord = new ErrorMatchRecord();
                errorMatchRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                errorMatchRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                errorMatchRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + "未找到可以接边的要素";
                errorMatchRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                errorMatchRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                checkResults.Add(errorMatchRecord);
            }
            // Returns true also when no boundary produced candidates; the run then adds no
            // records.
            return true;
        }

        /// <summary>
        /// 按个进行接边检查
        /// </summary>
        private bool MatchEdgeBothSideCheck_Ex()
        {
            //检查参数设置
            if (checkItem == null)
            {
                checkResultDescription = "检查条件未设置";
                return false;
            }
            // Variant that tests only one edge of each boundary. The edge is chosen by comparing
            // the outside class's workspace path with the join paths held by BetweenJoinHelper.
            // Records are produced per boundary through the selection-set overload of
            // GetErrorMatchRecordsInOut2, rather than after the loop.
            boundaryGeometry = checkItem.Boundary;
            toleranceValue = checkItem.Tolerance;
            fieldIndexList = checkItem.FieldIndexs;
            //进行连续性检查
            if (boundaryGeometry == null)
            {
                return false;
            }
            InvokeProgressCount(boundaryGeometry.Count);
            InErrFeatures = new List<IFeature>();
            OutErrFeatures = new List<IFeature>();
            RightFeatureIDs = new List<int>();
            //对边界内各个要素进行检查
            foreach (MatchBoundaryObject boundary in boundaryGeometry)
            {
                InvokeMatchBoundary(boundary);
                IGeometry BoundGeo = boundary.Boundary;
                ITopologicalOperator BoundTopo = BoundGeo as ITopologicalOperator;
                if (BoundTopo == null)
                {
                    return false;
                }
                if (!BoundTopo.IsSimple)
                {
                    BoundTopo.Simplify();
                }
                IPolyline PolylineBounds = BoundTopo.Boundary as IPolyline;
                if (PolylineBounds == null)
                {
                    return false;
                }
                ISegmentCollection BoundSC = PolylineBounds as ISegmentCollection;
                // -1 marks that no join direction matched yet; if it stays -1 the method returns
                // false below.
                int SegIndex = -1;
                //1.确认接边线段
                ISegment MatchSegment = null;
                try
                {
                    // A new helper is created for each boundary. InitDLGObject is called only when
                    // the boundary has a GeometryName, and the join paths the helper exposes are
                    // compared with the outside workspace path.
                    BetweenJoinHelper _joinHelper = new BetweenJoinHelper();
                    if (boundary.GeometryName != "")
                    {
                        _joinHelper.InitDLGObject(boundary.GeometryName);
                    }
                    IDataset ds1 = checkFeatureClass1 as IDataset;

                    string insideWorkspacePath = ds1.Workspace.PathName;
                    string outsideWorkspacePath = "";
                    IDataset ds2 = checkFeatureClass2 as IDataset;
                    // Only the outside workspace path takes part in the direction test below.
                    outsideWorkspacePath = ds2.Workspace.PathName;
                    int index1 = 0;
                    int index2 = 0;
                    int index3 = 0;
                    int index4 = 0;
                    // The first four segments are read, so the boundary is expected to be a
                    // four-sided frame.
                    ISegment edge1 = BoundSC.get_Segment(0);
                    ISegment edge2 = BoundSC.get_Segment(1);
                    ISegment edge3 = BoundSC.get_Segment(2);
                    ISegment edge4 = BoundSC.get_Segment(3);
                    // An edge counts as horizontal when its envelope is wider than tall, and as
                    // vertical otherwise. An edge whose envelope is exactly as wide as tall counts
                    // as vertical.
                    bool isWidthGreater1 = (edge1.Envelope.Width > edge1.Envelope.Height);
                    bool isWidthGreater2 = (edge2.Envelope.Width > edge2.Envelope.Height);
                    bool isWidthGreater3 = (edge3.Envelope.Width > edge3.Envelope.Height);
                    bool isWidthGreater4 = (edge4.Envelope.Width > edge4.Envelope.Height);
                    IList<bool> isWidths = new List<bool>();
                    isWidths.Add(isWidthGreater1);
                    isWidths.Add(isWidthGreater2);
                    isWidths.Add(isWidthGreater3);
                    isWidths.Add(isWidthGreater4);
                    // For each edge i, the inner loop finds the first other edge with the same
                    // orientation and stops there. Of two horizontal edges, the one with the
                    // higher YMax goes to index3 and the other to index1. Of two vertical edges,
                    // the higher XMax goes to index4 and the other to index2. Example: segments
                    // left, top, right, bottom in that order give index2 = 0, index3 = 1, index4 =
                    // 2 and index1 = 3.
                    for (int i = 0; i < isWidths.Count; i++)
                    {
                        bool isTrue1 = isWidths[i];
                        for (int j = 0; j < isWidths.Count; j++)
                        {
                            if (j != i)
                            {
                                bool isTrue2 = isWidths[j];
                                if (isTrue2 == true)
                                {


                                    if (isTrue1 == true)
                                    {
                                        // Equal YMax values fall into the else branch, so both
                                        // edges of a tied pair are written to index1 and index3
                                        // keeps 0.
                                        if (BoundSC.get_Segment(i).Envelope.YMax > BoundSC.get_Segment(j).Envelope.YMax)
                                        {
                                            index3 = i;
                                            break;
                                        }
                                        else
                                        {
                                            index1 = i;
                                            break;

                                        }
                                    }



                                }
                                if (isTrue2 == false)
                                {
                                    if (isTrue1 == false)
                                    {
                                        if (BoundSC.get_Segment(i).Envelope.XMax > BoundSC.get_Segment(j).Envelope.XMax)
                                        {
                                            index4 = i;
                                            break;
                                        }
                                        else
                                        {
                                            index2 = i;
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    // The outside workspace path decides which side is joined: right uses index4,
                    // bottom index1, left index2 and top index3.
                    if (outsideWorkspacePath == _joinHelper.RightJoinDataPath)
                    {
                        SegIndex = index4;
                    }
                    else if (outsideWorkspacePath == _joinHelper.BottomJoinDataPath)
                    {
                        SegIndex = index1;
                    }
                    else if (outsideWorkspacePath == _joinHelper.LeftJoinDataPath)
                    {
                        SegIndex = index2;
                        return true;
                    }
                    else if (outsideWorkspacePath == _joinHelper.TopJoinDataPath)
                    {
                        SegIndex = index3;

                        return true;
                    }
                    // When the path matches none of the four join paths, the whole check returns
                    // false. Records added for earlier boundaries stay in checkResults.
                    if (SegIndex != -1)
                    {
                        MatchSegment = BoundSC.get_Segment(SegIndex);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception while choosing the edge is logged and ends the check with
                    // false.
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                    return false;
                }
                    if (MatchSegment == null)
                    {
                        MatchSegment = boundary.MatchLine as ISegment;
                    }
                    // Same buffer pairing as in MatchEdgeBothSideCheck, built around the single
                    // chosen edge.
                    IPolygon InsideSegmentBuffer = CommonUtility.LineBuffer(MatchSegment, toleranceValue);
                    IPolygon OutsideSegmentBuffer = CommonUtility.LineBuffer(MatchSegment, -1 * toleranceValue);
                    //判断图层内各个要素是否与buffer一侧相邻
                    InsideSegmentBuffer.SpatialReference = SpatialReference;
                    OutsideSegmentBuffer.SpatialReference = SpatialReference;

                    //依据设置内外Buffer，对内外两方要素的分别设置
                    ISpatialFilter pSpatialFilterOut = new SpatialFilterClass();
                    pSpatialFilterOut.Geometry =InsideSegmentBuffer;
                    pSpatialFilterOut.GeometryField = checkFeatureClass2.ShapeFieldName;
                    pSpatialFilterOut.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    ISelectionSet FeaturesSetOut = checkFeatureClass2.Select(pSpatialFilterOut, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, null);
                    ISpatialFilter pSpatialFilterIn = new SpatialFilterClass();
                    pSpatialFilterIn.Geometry = OutsideSegmentBuffer;
                    pSpatialFilterIn.GeometryField = checkFeatureClass1.ShapeFieldName;
                    pSpatialFilterIn.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    ISelectionSet FeaturesSetInside = checkFeatureClass1.Select(pSpatialFilterIn, esriSelectionType.esriSelectionTypeSnapshot, esriSelectionOption.esriSelectionOptionNormal, null);

                    List<IFeature> _FeaturesIn = new List<IFeature>();
                    List<IFeature> _FeaturesOut = new List<IFeature>();
                    bool isLogThief = (checkFeatureClass1.AliasName == "TEVL");
                    // The single & evaluates both GetFeatures calls, so both lists are filled. The
                    // branch is taken only when both calls return false.
                    if (!CommonUtility.GetFeatures(FeaturesSetInside, ref _FeaturesIn, 0, BoundGeo) &
                        !CommonUtility.GetFeatures(FeaturesSetOut, ref _FeaturesOut, 1, BoundGeo))
                    {
                        return true;
                    }
                    InvokeProcessInfo("正在检查.....");
                    // Right OIDs accumulate across boundaries. Removing them from this boundary's
                    // list before reporting keeps matched features out of the records.
                    List<int> RightFeatureIdsTemp = GetRightFeatureIds(_FeaturesIn, _FeaturesOut, MatchSegment);

                    foreach (int thId in RightFeatureIdsTemp)
                    {
                        if (!RightFeatureIDs.Contains(thId))
                        {
                            RightFeatureIDs.Add(thId);
                        }
                    }
                    RemoveRightFeature(ref _FeaturesIn);
                    InErrFeatures.AddRange(_FeaturesIn);
                    // The selection-set overload searches FeaturesSetOut again around each
                    // remaining inside feature. It also removes entries from _FeaturesIn and
                    // _FeaturesOut, which does not affect InErrFeatures because AddRange has
                    // already copied the references.
                    IList<IErrorMatchRecord> ErrorMatchRecords = GetErrorMatchRecordsInOut2(_FeaturesIn, FeaturesSetOut, _FeaturesOut);
                    foreach (IErrorMatchRecord ErrorMatchRecord in ErrorMatchRecords)
                    {
                        checkResults.Add(ErrorMatchRecord);
                    }
            }
            return true;
        }
        /// <summary>
        /// 修改查询接边对象后使用 必要时可替换现有方法
        /// 可选择使用
        /// </summary>
        /// <returns></returns>
        private bool MatchEdgeBothSideCheck_Ex2()
        {
            //检查参数设置
            if (checkItem == null)
            {
                checkResultDescription = "检查条件未设置";
                return false;
            }
            // A sheet name is the workspace path's file name without extension; for example, a
            // path ending in A.gdb gives A.
            IDataset ds1 = checkFeatureClass1 as IDataset;

            string insideSheetName = System.IO.Path.GetFileNameWithoutExtension(ds1.Workspace.PathName);
            string outsideSheetName = "";
            IDataset ds2 = checkFeatureClass2 as IDataset;
            outsideSheetName = System.IO.Path.GetFileNameWithoutExtension(ds2.Workspace.PathName);

            // One try block covers the whole run. An exception is logged and the method returns
            // false, while records already added for earlier boundaries stay in checkResults.
            try
            {
                // Unlike the other variants, this one asks CommonUtility.GetMatchLine for the
                // segment to test and filters both selections with the where clauses. It reports
                // only the unmatched inside features and the attribute mismatches found by
                // GetFeatureMatchOrNot.
                boundaryGeometry = checkItem.Boundary;
                toleranceValue = checkItem.Tolerance;
                fieldIndexList = checkItem.FieldIndexs;
                //进行连续性检查
                if (boundaryGeometry == null)
                {
                    return false;
                }
                InvokeProgressCount(boundaryGeometry.Count);
                InErrFeatures = new List<IFeature>();
                OutErrFeatures = new List<IFeature>();
                RightFeatureIDs = new List<int>();

                //对边界内各个要素进行检查
                foreach (MatchBoundaryObject boundary in boundaryGeometry)
                {
                    // The boundary event fires before GetMatchLine, so listeners also see
                    // boundaries that are skipped below.
                    InvokeMatchBoundary(boundary);
                    bool isTrueMatch = false;
                    // GetMatchLine also sets isTrueMatch. The flag is passed unchanged as the
                    // isVertix argument of GetFeatureMatchOrNot and from there to
                    // CanMatch2Features.
                    ISegment MatchSegment = CommonUtility.GetMatchLine(checkFeatureClass1, checkFeatureClass2, boundary, ref isTrueMatch);
                    // A boundary without a match line is skipped instead of ending the run, unlike
                    // the early returns in the other variants.
                    if (MatchSegment == null)
                    {
                     
                        continue;
                    }

                    // The buffers, and the crossed assignment of buffers to classes below, follow
                    // the same pattern as in MatchEdgeBothSideCheck.
                    IPolygon InsideSegmentBuffer = CommonUtility.LineBuffer(MatchSegment, toleranceValue);
                    IPolygon OutsideSegmentBuffer = CommonUtility.LineBuffer(MatchSegment, -1 * toleranceValue);
                    //判断图层内各个要素是否与buffer一侧相邻
                    InsideSegmentBuffer.SpatialReference = SpatialReference;
                    OutsideSegmentBuffer.SpatialReference = SpatialReference;

                    //依据设置内外Buffer，对内外两方要素的分别设置
                    IList<IFeature> featureInSegment = GetFeatureBeside(checkFeatureClass1, _inWhereClause, OutsideSegmentBuffer, checkFeatureClass1.ShapeFieldName, esriSpatialRelEnum.esriSpatialRelIntersects);
                    IList<IFeature> featureOutSegment = GetFeatureBeside(checkFeatureClass2, _outWhereClause, InsideSegmentBuffer, checkFeatureClass2.ShapeFieldName, esriSpatialRelEnum.esriSpatialRelIntersects);
                    _inFeatureCount = featureInSegment.Count;
                    IList<IMatchRecord> featureMatches = null;
                    IList<IFeature> unMatchFeatures = null;
                    Dictionary<IFeature, IFeature> dicUnMatchForAtt = null;
                    // With no inside candidates there is nothing to report for this boundary, so
                    // it is skipped.
                    if (featureInSegment == null || featureInSegment.Count == 0)
                        continue;
                    // A false result, for example for a point class or a null outside list, skips
                    // the boundary. Only unMatchFeatures and dicUnMatchForAtt feed the records
                    // built next.
                    if(!GetFeatureMatchOrNot(featureInSegment,featureOutSegment,MatchSegment,OutsideSegmentBuffer.Envelope,isTrueMatch,out featureMatches,out unMatchFeatures,out dicUnMatchForAtt))
                        continue;
                    IList<IFeature> errorFeatures = null;
                    // errorFeatures receives every unmatched feature and every attribute-mismatch
                    // key. This includes unmatched features whose OID is -1, which get no record.
                    IList<IErrorMatchRecord> errMatchRecords = GetErrorMatchRecords(unMatchFeatures, dicUnMatchForAtt, out errorFeatures);
                    InErrFeatures.AddRange(errorFeatures);
                    foreach (IErrorMatchRecord ErrorMatchRecord in errMatchRecords)
                    {
                        checkResults.Add(ErrorMatchRecord);
                    }
                }
                // Returns true once all boundaries have been visited, even when every one was
                // skipped.
                return true;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return false;
        }






        /// <summary>
        /// Returns every feature of featureClass that meets both the spatial relation with shape
        /// and the where clause. Null signals a null class or a failed query, and callers must tell
        /// that apart from an empty list.
        /// </summary>
        private IList<IFeature> GetFeatureBeside(IFeatureClass featureClass, string whereClause,IGeometry shape, string geometryField, esriSpatialRelEnum spatialRel)
        {
            try
            {
                if (featureClass == null)
                    return null;
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.Geometry = shape;
                spatialFilter.GeometryField = geometryField;
                spatialFilter.SpatialRel = spatialRel;
                spatialFilter.WhereClause = whereClause;
                IQueryFilter queryFilter = spatialFilter;
                // A non-recycling cursor gives each NextFeature call its own feature object, so
                // the features stay valid in the list after the cursor moves on.
                IFeatureCursor featureCursor = featureClass.Search(queryFilter, false);
                IFeature feature = featureCursor.NextFeature();
                IList<IFeature> features = new List<IFeature>();
                while (feature != null)
                {
                    features.Add(feature);
                    feature = featureCursor.NextFeature();
                }
                // The cursor is released as soon as the list is complete.
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(featureCursor);
                return features;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return null;
        }
        #endregion
        #region 属性
        /// <summary>
        /// Keeps the first feature for each OID and drops later ones, in the original order. It
        /// copies the list aside and re-adds only features whose OID is not yet present, so the
        /// cost grows with the square of the count. Example: OIDs 3, 5, 3, 8 become 3, 5, 8. A
        /// swallowed exception leaves only the features re-added so far.
        /// </summary>
        private void RemoveRepeatObject(ref List<IFeature> FeaturesList) 
        {
            try
            {
                List<IFeature> pNewFeatList = new List<IFeature>();
                pNewFeatList.AddRange(FeaturesList);
                FeaturesList.Clear();
                foreach (IFeature P_Feat in pNewFeatList)
                {
                    bool isChuff = true;
                    foreach (IFeature P_FeatureInList in FeaturesList)
                    {
                        if (CommonUtility.GetFeatureOID(P_Feat) == CommonUtility.GetFeatureOID(P_FeatureInList))
                        {
                            isChuff = false;
                            break;
                        }
                    }
                    if (isChuff) FeaturesList.Add(P_Feat);
                }
                pNewFeatList.Clear();
                pNewFeatList = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes every feature whose OID is in RightFeatureIDs. It scans forward and steps i back
        /// after each removal, so the element that slides into slot i is not skipped. Example: OIDs
        /// 4, 6, 7 with right IDs 4 and 6 remove index 0, recheck index 0 (now 6), remove it, and
        /// leave 7.
        /// </summary>
        private void RemoveRightFeature(ref List<IFeature> FeaturesList)
        {
            try
            {
                for (int i = 0; i < FeaturesList.Count; i++)
                {
                    IFeature pFeat = FeaturesList[i];
                    int featOID = CommonUtility.GetFeatureOID(pFeat);
                    if (RightFeatureIDs.Contains(featOID))
                    {
                        FeaturesList.Remove(pFeat);
                        i--;
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 内侧要素类
        /// </summary>
        public IFeatureClass InFeatureClass
        {
            get
            {
                return checkFeatureClass1;
            }
            set
            {
                // Assigning the class also caches its geometry type and spatial reference for the
                // buffers and for OptimizeMatchRecord. With a null class the property read throws,
                // the empty catch swallows the exception, and both cached values keep their
                // previous state.
                checkFeatureClass1 =value;
                try
                {
                    FCGeometryType = checkFeatureClass1.ShapeType;
                    SpatialReference = (checkFeatureClass1 as IGeoDataset).SpatialReference;
                }
                catch 
                {
                }
            }
        }         
        /// <summary>
        /// 外侧要素类
        /// </summary>
        public IFeatureClass OutFeatureClass
        {
            get
            {
                return checkFeatureClass2;
            }
            set
            {
                // Unlike InFeatureClass, this setter caches no geometry type or spatial reference
                // from the outside class.
                checkFeatureClass2 = value;
            }
        }

        /// <summary>
        /// 获取检查结果
        /// </summary>
        /// <returns></returns>

        public List<IErrorMatchRecord> GetCheckResults()
        {
            // Returns the live result list, not a copy. A caller that clears or edits it changes
            // the list that later checks append to.
            return checkResults;
        }
        /// <summary>
        /// 检查结果描述
        /// </summary>
        public string CheckResultDescription
        {
            get
            {
                return checkResultDescription;
            }
        }
        /// <summary>
        /// 内侧要素类图层
        /// </summary>
        public IFeatureLayer InFeatureLayer
        {
            get
            {
                return inFeatureLayer;
            }
            set
            {
                inFeatureLayer = value;
            }
        }
        /// <summary>
        /// 外侧要素类图层
        /// </summary>
        public IFeatureLayer OutFeatureLayer
        {
            get
            {
                return outFeatureLayer;
            }
            set
            {
                outFeatureLayer = value;
            }
        }
        /// <summary>
        /// 用于显示边界范围的MapControl
        /// </summary>
        public IMapElementControl MapElementControl
        {
            get
            {
                return mapElementControl;
            }
            set
            {
                mapElementControl = value;
            }
        }
        #region 辅助方法
        /// <summary>
        /// 检查图层是否满足检查等条件
        /// </summary>
        /// <param name="FeatureClass1">图层1</param>
        /// <param name="FeatureClass2">图层2</param>
        /// <returns></returns>
        private bool CheckBeforeCheck(IFeatureClass FeatureClass1, IFeatureClass FeatureClass2)
        {
            // The checks run in this order, and the first failure writes its reason and returns
            // false: null class, spatial references that differ by CommonUtility.ObjectIsEqual,
            // differing shape types, then same-named fields with differing types.
            if (FeatureClass1 == null || FeatureClass2 == null)
            {
                checkResultDescription = "检查要素类不能为空！";
                return false;
            }
            // Feature classes implement IGeoDataset, which provides the spatial reference. Its
            // names go into the failure message.
            ISpatialReference SR1 = (FeatureClass1 as IGeoDataset).SpatialReference;
            ISpatialReference SR2 = (FeatureClass2 as IGeoDataset).SpatialReference;
            if (!CommonUtility.ObjectIsEqual(SR1, SR2))
            {
                checkResultDescription = "检查要素类的空间参考不一致！分别为：" + SR1.Name + "和" + SR2.Name;
                return false;
            }
            if (!FeatureClass1.ShapeType.Equals(FeatureClass2.ShapeType))
            {
                checkResultDescription = "检查要素类的几何类型不一致！";
                return false;
            }

            if (!SameFieldCheck(FeatureClass1.Fields, FeatureClass2.Fields))
            {
                checkResultDescription = "检查要素类的属性字段类型不一致！";
                return false;
            }
            // A differing field count only writes a message and the method still returns true.
            // Classes with extra fields are therefore accepted as long as their shared field names
            // have matching types.
            if (FeatureClass1.Fields.FieldCount != FeatureClass2.Fields.FieldCount)
            {
                checkResultDescription = "检查要素类的属性字段个数不一致！";
            }
            return true;
        }
        /// <summary>
        /// 找到两个要素中字段类型匹配的，并且类型一致的标识。
        /// </summary>
        /// <param name="fields1">要素1</param>
        /// <param name="fields2">要素2</param>
        /// <returns></returns>
        private bool SameFieldCheck(IFields fields1, IFields fields2)
        {
            try
            {
                // Takes the class with fewer fields as the base and looks up each of its field
                // names in the other. Names absent from the larger set are ignored, and the first
                // shared name whose types differ returns false. Example: {OBJECTID, Shape, NAME}
                // against {OBJECTID, Shape, NAME, CODE} compares three fields and ignores CODE.
                // With equal counts, fields1 is the base.
                int fieldCount1 = fields1.FieldCount;
                int fieldCount2 = fields2.FieldCount;
                bool isBigger = fieldCount1 > fieldCount2;
                IFields fieldsBig = null;
                IFields fieldsSmall = null;
                if (isBigger)
                {
                    fieldsBig = fields1;
                    fieldsSmall = fields2;
                }
                else
                {
                    fieldsSmall = fields1;
                    fieldsBig = fields2;
                }
                //以少者为基准
                for (int i = 0; i < fieldsSmall.FieldCount; i++)
                {
                    IField pFieldSmall = fieldsSmall.get_Field(i);
                    int fieldIndex = fieldsBig.FindField(pFieldSmall.Name);
                    if (fieldIndex > -1)
                    {
                        IField pFieldBig = fieldsBig.get_Field(fieldIndex);
                        if (pFieldBig.Type != pFieldSmall.Type)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (System.Exception ex)
            {
                // An exception is logged and counted as a mismatch, so CheckBeforeCheck fails with
                // the field-type message.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return false;             
        }


        /// <summary>
        /// Each Invoke helper raises its event only when a handler is attached, because an event
        /// field with no subscribers is null.
        /// </summary>
        private void InvokeProcessInfo(string info)
        {
            if (progressInfoNotify != null)
            {
                progressInfoNotify (info);
            }
        }

        private void InvokeProgressPosition(int position)
        {
            if (positionNotify != null)
            {
                positionNotify (position);
            }
        }

        private void InvokeProgressCount(int count)
        {
            if (countNotify != null)
            {
                countNotify (count);
            }
        }
        /// <summary>
        /// Passes the current boundary to MatchBoundary listeners; all three check variants call it
        /// first for each boundary.
        /// </summary>
        private void InvokeMatchBoundary(MatchBoundaryObject MatchBoundary)
        {
            if (matchBoundary != null)
            {
                matchBoundary(MatchBoundary);
            }
        }
        private void InvokeMatchLogsChange(string logInfo)
        {
            if (matchLogdChange != null)
            {
                matchLogdChange(logInfo);
            }
        }
        /// <summary>
        /// Private backing events. The public event declarations below forward add and remove to
        /// them, and the Invoke helpers raise them.
        /// </summary>
        private event ProgressInfo progressInfoNotify = null;
        private event ProgressCount countNotify = null;
        private event ProgressPosition positionNotify = null;
        private event MatchBoundaryDelegate matchBoundary = null;
        #endregion
        #endregion
        #region 实现IMatchEdgeEvents接口
        /// <summary>
        /// The custom accessors forward each subscription to the private countNotify field, and the
        /// events below follow the same pattern.
        /// </summary>
        public event ProgressCount ProgressCount
        {
            add
            {
                countNotify += value;
            }
            remove
            {
                countNotify -= value;
            }
       
        }
        public event ProgressPosition ProgressPosition
        {
            add
            {
                positionNotify += value;
            }
            remove
            {
                positionNotify -= value;
            }
           
        }
        public event ProgressInfo ProgressInfo
        {
            add
            {
                progressInfoNotify += value;
            }
            remove
            {
                progressInfoNotify -= value;
            }
           
        }

        public event MatchBoundaryDelegate MatchBoundary
        {
            add
            {
                matchBoundary += value;
            }
            remove
            {
                matchBoundary -= value;
            }
        }


        #endregion
        #region 日志记录

        /// <summary>
        /// Log event that uses the same forwarding pattern; its private field is raised only
        /// through InvokeMatchLogsChange.
        /// </summary>
        private event MatchLogsChange matchLogdChange = null;
        public event MatchLogsChange MatchLogdChange
        {
            add
            {
                matchLogdChange += value;
            }
            remove
            {
                matchLogdChange -= value;
            }

        }
        #endregion
        #region 检查接边方法
        /// <summary>
        /// 获取检查边界两侧的要素的记录，包括匹配要素，无匹配要素，和属性不相同的要素。
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="featuresIn"></param>
        /// <param name="featuresOut"></param>
        /// <param name="segment"></param>
        /// <param name="segRange"></param>
        /// <param name="geoType"></param>
        /// <param name="matchRecords"></param>
        /// <param name="unmatchFeatures"></param>
        /// <param name="dicUnMatchForAtt"></param>
        /// <returns></returns>
        private bool GetFeatureMatchOrNot(string temp, IList<IFeature> featuresIn, IList<IFeature> featuresOut, ISegment segment,
            IEnvelope segRange, esriGeometryType geoType,out IList<IMatchRecord> matchRecords, out IList<IFeature> unmatchFeatures,
            out Dictionary<IFeature, IFeature> dicUnMatchForAtt)
        {
            // This overload takes the geometry type as an argument. Instead of pairing with the
            // featuresOut list, it searches the whole outside class within a tolerance buffer
            // around each inside feature. CanMatch2Features returns an int here: a positive value
            // adds the partner to the record, -2 marks an attribute mismatch, and any other value
            // is ignored.
            int matchId = -1;
            matchRecords = null;
            unmatchFeatures = null;
            dicUnMatchForAtt = null;
            // Only polyline and polygon classes can be matched; other types return false with all
            // outputs null.
            if (!(geoType == esriGeometryType.esriGeometryPolyline || geoType == esriGeometryType.esriGeometryPolygon))
            {
                return false;
            }
            if (featuresIn == null || featuresOut == null || segment == null)
            {
                return false;
            }
            try
            {
                // The outside workspace's spatial cache is filled for the class extent before the
                // per-feature searches, so the repeated searches can be served from the cache. The
                // cache is emptied after the loop.
                IWorkspace pWS = (checkFeatureClass2 as IDataset).Workspace;
                ISpatialCacheManager pSCM = pWS as ISpatialCacheManager;

                if (!pSCM.CacheIsFull)
                {
                    pSCM.FillCache((checkFeatureClass2 as IGeoDataset).Extent);
                }
                matchRecords = new List<IMatchRecord>();
                unmatchFeatures = new List<IFeature>();
                dicUnMatchForAtt = new Dictionary<IFeature, IFeature>();
                int noLen = featuresIn.Count;
                for (int i = 0; i < noLen; i++)
                {
                    IFeature thFeatureIn = featuresIn[i];
                    IMatchRecord matchrecord = null;
                    if (geoType == esriGeometryType.esriGeometryPolyline)
                    {
                        matchrecord = new Valralia.ADF.GIS.CheckerCore.PolylineMatchRecord(toleranceValue);
                    }
                    else
                    {
                        matchrecord = new Valralia.ADF.GIS.CheckerCore.PolygonMatchRecord(toleranceValue);
                    }
                    matchrecord.InsideFeature = thFeatureIn;
                    matchrecord.MatchSegment = segment;
                    // ShapeCopy is simplified so the buffer is computed on valid geometry without
                    // changing the feature's stored shape.
                    ITopologicalOperator2 pTopo2 = thFeatureIn.ShapeCopy as ITopologicalOperator2;
                    pTopo2.Simplify();
                    // When Buffer returns null, the feature is skipped and ends up in neither
                    // matchRecords nor unmatchFeatures.
                    IGeometry pBuffer = pTopo2.Buffer(toleranceValue);
                    if (pBuffer != null)
                    {
                        ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                        pSpatialFilter.Geometry = pBuffer;
                        pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                        pSpatialFilter.GeometryField = checkFeatureClass2.ShapeFieldName;
                        IFeatureCursor pFeatCursor = checkFeatureClass2.Search(pSpatialFilter, false);
                        IFeature pFeatIn = pFeatCursor.NextFeature();
                        while (pFeatIn != null)
                        {
                            IFeature pFeatOut = pFeatIn;
                            if ((thFeatureIn !=null )
                             && (pFeatOut !=null))
                            {                                                     
                                // segRange and the join tolerance Tolerance4JoinValue go to
                                // CanMatch2Features. The join tolerance is separate from
                                // toleranceValue, which only sized the search buffer.
                                matchId = CommonUtility.CanMatch2Features(thFeatureIn, pFeatOut, segRange, checkItem.Tolerance4JoinValue, fieldIndexList);

                                if (matchId > 0)
                                {
                                    // The reference test keeps the inside feature out of its own
                                    // candidate list.
                                    if (thFeatureIn != pFeatOut )
                                    {
                                        matchrecord.CanMatchFeatures.Add(pFeatOut);
                                    }
                                }

                                else if (matchId == -2)
                                {
                                    // Only the first attribute-mismatch partner per inside feature
                                    // is kept. A -2 from one partner stays in the dictionary even
                                    // if another partner matches, so such a feature can appear
                                    // both in matchRecords and in dicUnMatchForAtt.
                                    if (!dicUnMatchForAtt.ContainsKey(thFeatureIn))
                                    {
                                        dicUnMatchForAtt.Add(thFeatureIn, pFeatOut);
                                    }
                                }
                            }
                            pFeatIn = pFeatCursor.NextFeature();
                        }
                        // The cursor is released before the next inside feature so that cursors do
                        // not pile up over the loop.
                        if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatCursor);
                        // DoEvents lets the message loop run between inside features, so the UI
                        // stays responsive and can process input while the check is running.
                        Application.DoEvents();
                        if (matchrecord.CanMatchFeatures.Count > 0)
                        {
                            matchRecords.Add(matchrecord);
                        }
                        else
                        {
                            // A feature that has an attribute-mismatch partner is reported only
                            // through dicUnMatchForAtt, not as unmatched.
                            if (!dicUnMatchForAtt.ContainsKey(thFeatureIn))
                            {
                                unmatchFeatures.Add(thFeatureIn);
                            }
                        }
                    }
                }
             
                 pSCM.EmptyCache();
                 return true;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);

                return false;

            }
        }
        /// <summary>
        /// 获取检查边界两侧的要素的记录，包括匹配要素，无匹配要素，和属性不相同的要素。
        /// </summary>
        /// <param name="featuresIn"></param>
        /// <param name="featuresOut"></param>
        /// <param name="segment"></param>
        /// <param name="segRange"></param>
        /// <param name="isVertix"></param>
        /// <param name="matchRecords"></param>
        /// <param name="unmatchFeaturesout"></param>
        /// <param name="dicUnMatchForAtt"></param>
        /// <returns></returns>
        private bool GetFeatureMatchOrNot(IList<IFeature> featuresIn, IList<IFeature> featuresOut, ISegment segment,
            IEnvelope segRange, bool isVertix,out IList<IMatchRecord> matchRecords, out IList<IFeature> unmatchFeaturesout,
            out Dictionary<IFeature, IFeature> dicUnMatchForAtt)
        {
            // This overload pairs each inside feature with the given featuresOut list and takes
            // the geometry type from the inside class itself. After the first new partner with a
            // positive result it stops scanning, so each record holds at most one partner: the
            // earliest matching feature in featuresOut order. Example: outside features A, B, C,
            // where B and C both match, give CanMatchFeatures = [B].
            int matchId=-1;
            matchRecords = null;
            unmatchFeaturesout  = null;
            dicUnMatchForAtt = null;
            esriGeometryType geoType = checkFeatureClass1.ShapeType;
            if (!(geoType == esriGeometryType.esriGeometryPolyline || geoType == esriGeometryType.esriGeometryPolygon))
            {
                return false;
            }
            if (featuresIn == null || featuresOut == null || segment == null)
            {
                return false;
            }
            try
            {
                matchRecords = new List<IMatchRecord>();
                unmatchFeaturesout = new List<IFeature>();
                dicUnMatchForAtt = new Dictionary<IFeature, IFeature>();
                IFeature thFeatureIn = null;
                IMatchRecord matchrecord = null;
                int noLen = featuresIn.Count;
                for (int i = 0; i < noLen; i++)
                {
                    thFeatureIn = featuresIn[i];
                    if (geoType == esriGeometryType.esriGeometryPolyline)
                    {
                        matchrecord = new Valralia.ADF.GIS.CheckerCore.PolylineMatchRecord(toleranceValue);
                    }
                    else
                    {
                        matchrecord = new Valralia.ADF.GIS.CheckerCore.PolygonMatchRecord(toleranceValue);
                    }
                    matchrecord.InsideFeature = thFeatureIn;
                    matchrecord.MatchSegment = segment;
                    int outLen = featuresOut.Count;
                    for (int k = 0; k < outLen; k++)
                    {
                        IFeature pFeatOut = featuresOut[k];
                        if ((thFeatureIn != null)
                            && (pFeatOut != null))
                        {
                            // This CanMatch2Features overload receives the match segment and the
                            // isVertix flag instead of an envelope. A positive result means a
                            // match and -2 an attribute mismatch.
                            matchId = CommonUtility.CanMatch2Features(thFeatureIn, pFeatOut, segment, isVertix, checkItem.Tolerance4JoinValue, fieldIndexList);
                            if (matchId > 0)
                            {
                                // A partner that equals the inside feature or is already listed is
                                // passed over, and scanning moves on to the next outside feature.
                                if (thFeatureIn == pFeatOut || matchrecord.CanMatchFeatures.Contains(pFeatOut))
                                {
                                    continue;
                                }
                                else
                                {
                                    matchrecord.CanMatchFeatures.Add(pFeatOut);
                                    break;
                                }
                            }
                            else if (matchId == -2)
                            {
                                // As in the other overload, only the first -2 partner is kept. One
                                // found before a later match stays recorded.
                                if(!dicUnMatchForAtt.ContainsKey(thFeatureIn) )
                                {
                                   dicUnMatchForAtt.Add(thFeatureIn, pFeatOut);
                                }
                            }
                        }
                    }
                    // Pumps the UI message loop once per inside feature.
                    Application.DoEvents();
                    if (matchrecord.CanMatchFeatures.Count > 0)
                    {
                        matchRecords.Add(matchrecord);
                    }
                    else 
                    {
                        // A feature that has an attribute-mismatch partner is reported only
                        // through dicUnMatchForAtt, not as unmatched.
                        if (!dicUnMatchForAtt.ContainsKey(thFeatureIn))
                        {
                            unmatchFeaturesout.Add(thFeatureIn);
                        }

                    }
                }
                                  
                
                return true;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);

                return false;
            }
        }
        /// <summary>
        /// 获取内外要素间能够接边的要素的OID
        /// </summary>
        /// <param name="InFeatures"></param>
        /// <param name="OutFeatures"></param>
        /// <param name="pSegment"></param>
        /// <returns></returns>
        private List<int> GetRightFeatureIds(List<IFeature> InFeatures,List<IFeature> OutFeatures,ISegment pSegment)
        {
            // Builds match records for this segment with the bool CanMatch2Features test, thins
            // polygon records through OptimizeMatchRecords, and returns the distinct OIDs of their
            // inside features. An OID is returned for every record, whatever candidates
            // OptimizeMatchRecords leaves in it.
            List<IErrorMatchRecord> Records = new List<IErrorMatchRecord>();
            List<int> RightIds = new List<int>();
            // Unless InFeatureClass has been assigned, FCGeometryType still holds its polygon
            // default here, so polygon records are built.
            List<IMatchRecord> MatchRecords = GetMatchRecordsInOut(InFeatures,
                OutFeatures, FCGeometryType, enumMatchStyle.enumAuto,pSegment);
            OptimizeMatchRecords(ref MatchRecords);
            IFeature pFeatureIn = null;
            int thInId;
             foreach (IMatchRecord Record in MatchRecords)
             {
                 pFeatureIn = Record.InsideFeature;
                 thInId = CommonUtility.GetFeatureOID(pFeatureIn);
                 if (!RightIds.Contains(thInId))
                 {
                     RightIds.Add(CommonUtility.GetFeatureOID(pFeatureIn));
                 }
             }
             return RightIds;
        }
        /// <summary>
        /// 获取错误信息集（匹配要素，无匹配要素，属性不相同的要素）
        /// </summary>
        /// <param name="InFeatures"></param>
        /// <param name="OutFeatures"></param>
        /// <returns></returns>
        private List<IErrorMatchRecord> GetErrorMatchRecordsInOut(List<IFeature> InFeatures, List<IFeature> OutFeatures)
        {
            // Works in three passes and removes entries from both argument lists as it goes.
            // First, each inside feature is tested against every outside one. A feature is settled
            // if some pair matches, or if a failing pair reports enumNone or
            // enumPolygonIntersectOnePoint; otherwise it gets an enumNoFeature record. Matched
            // features and unmatched inside features are then removed, an empty side causes the
            // other to be drained, and what remains is paired again to report specific errors.
            List<IFeature> RightIn = new List<IFeature>();
            List<IFeature> RightOut = new List<IFeature>();
            List<IFeature> FeatNoMatch = new List<IFeature>();
            List<IErrorMatchRecord> Records = new List<IErrorMatchRecord>();
            IErrorMatchRecord errorRecord = null;
            for(int i=0;i<InFeatures.Count;i++)
            {
                IFeature pFeatIn = InFeatures[i];
                bool isRight = false;
                 for(int j=0;j<OutFeatures.Count;j++)
                 {
                     IFeature pFeatOut = OutFeatures[j];
                     enumMatchErrorType ErrorType=enumMatchErrorType.enumNone;
                     if (CommonUtility.CanMatch2Features(pFeatIn, pFeatOut, checkItem.Tolerance4JoinValue,fieldIndexList,ref ErrorType))
                     {
                         isRight = true;
                         RightIn.Add(pFeatIn);
                         RightOut.Add(pFeatOut);
                     }
                     else
                     {
                         // A failing pair whose error is enumNone or a single intersection point
                         // does not make the inside feature unmatched. Such features skip the
                         // first report and are handled in the pairwise pass.
                         if (ErrorType == enumMatchErrorType.enumNone || ErrorType == enumMatchErrorType.enumPolygonIntersectOnePoint)
                         {
                             isRight = true;
                         }
                     }
                 }
                 if (!isRight)
                 {
                     FeatNoMatch.Add(pFeatIn);
                     errorRecord = new ErrorMatchRecord();
                     errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                     errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                     errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + "未找到可以接边的要素";
                     errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                     errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                     Records.Add(errorRecord);
                 }
             }
            //剔除匹配简单要素
            foreach(IFeature pFeat in RightIn)
            {
                // Removing matched features leaves the inside features settled only by the
                // enumNone or single-point rule, together with the outside features that matched
                // nothing.
                if(InFeatures.Contains(pFeat))
                {
                    InFeatures.Remove(pFeat);
                }
            }
            foreach (IFeature pFeat in RightOut)
            {
                if (OutFeatures.Contains(pFeat))
                {
                    OutFeatures.Remove(pFeat);
                }
            }
            //剔除无匹配要素
            foreach (IFeature pFeat in FeatNoMatch)
            {
                if (InFeatures.Contains(pFeat))
                {
                    InFeatures.Remove(pFeat);
                }
            }
            //如果图层1有余则剩余的要素确定无匹配要素
            //如果图层2有余则剩余的要素确定无匹配要素
            if (InFeatures.Count == 0)
            {
                // The i--, i++ pair leaves i at 0, and the body removes the element at index 0
                // each time. The loop therefore drains the list front to back and ends when it is
                // empty. Example: three outside features give three records in list order. These
                // records carry OID1 -1 and name the outside feature only in the description.
                for (int i = 0; i < OutFeatures.Count; i--, i++)
                {
                    IFeature pFeatOut = OutFeatures[i];
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = -1;
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatOut) + "未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                    OutFeatures.Remove(pFeatOut);
                }

            }
            // This runs after the block above, so when both lists are empty neither loop does
            // anything. When only the outside list is empty, each remaining inside feature is
            // reported and removed in the same way.
            if (OutFeatures.Count == 0)
            {
                for (int i = 0; i < InFeatures.Count; i--, i++)
                {
                    IFeature pFeatIn = InFeatures[i];
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + "未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                    InFeatures.Remove(pFeatIn);
                }

            }
            //剩余的要素两两配对，获取非接边要素
            for (int i = 0; i < InFeatures.Count; i++)
            {
                // Each remaining inside feature gets one record for every failing pair of type
                // enumBeyondTolerance, enumDifferAttributes or enumPolygonIntersectOnePoint, and
                // any of these marks it settled. Other failure types and successful pairs add
                // nothing. Example: inside 4 is beyond tolerance of outside 10 and fails with
                // enumNone against 11, which gives one enumBeyondTolerance record.
                IFeature pFeatIn = InFeatures[i];
                bool isRight = false;
                for (int j = 0; j < OutFeatures.Count; j++)
                {
                    IFeature pFeatOut = OutFeatures[j];
                    enumMatchErrorType ErrorType = enumMatchErrorType.enumNone;
                    if (!CommonUtility.CanMatch2Features(pFeatIn, pFeatOut, checkItem.Tolerance4JoinValue, fieldIndexList, ref ErrorType))
                    {
                        switch (ErrorType)
                        {
                            case enumMatchErrorType.enumBeyondTolerance:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumBeyondTolerance;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) +
                                    "之间的距离大于容差:" + checkItem.Tolerance4JoinValue.ToString() ;
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;
                            case enumMatchErrorType.enumDifferAttributes:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumDifferAttributes;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) + "的属性不一致";
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;
                            case enumMatchErrorType.enumPolygonIntersectOnePoint:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumPolygonIntersectOnePoint;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) +"只有一个交点，且交点相邻两点到另一个面的距离大于容差";
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;

                            default:
                                break;
                        }
                    }
                }
                // No remaining inside feature leaves this pass without a record: one with no
                // reportable pair is listed as having no partner.
                if (!isRight)
                {
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + "未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                }
            }
            return Records;
        }
            #endregion
        /// <summary>
        /// 获取错误信息集（匹配要素，无匹配要素，属性不相同的要素）修改后
        /// </summary>
        /// <param name="InFeatures"></param>
        /// <param name="OutFeatures"></param>
        /// <returns></returns>

        private List<IErrorMatchRecord> GetErrorMatchRecordsInOut2(List<IFeature> InFeatures, List<IFeature> OutFeatures)
        {
            // Uses the same three passes as GetErrorMatchRecordsInOut. The no-partner messages
            // quote the buffer tolerance checkItem.Tolerance, and the attribute message names a
            // field. It also removes entries from both argument lists.
            List<IFeature> RightIn = new List<IFeature>();
            List<IFeature> RightOut = new List<IFeature>();
            List<IFeature> FeatNoMatch = new List<IFeature>();
            List<IErrorMatchRecord> Records = new List<IErrorMatchRecord>();
            IErrorMatchRecord errorRecord = null;
            for (int i = 0; i < InFeatures.Count; i++)
            {
                IFeature pFeatIn = InFeatures[i];
                bool isRight = false;
                for (int j = 0; j < OutFeatures.Count; j++)
                {
                    IFeature pFeatOut = OutFeatures[j];
                    enumMatchErrorType ErrorType = enumMatchErrorType.enumNone;
                    if (CommonUtility.CanMatch2Features(pFeatIn, pFeatOut, checkItem.Tolerance4JoinValue, fieldIndexList, ref ErrorType))
                    {
                        isRight = true;
                        RightIn.Add(pFeatIn);
                        RightOut.Add(pFeatOut);
                    }
                    else
                    {
                        if (ErrorType == enumMatchErrorType.enumNone || ErrorType == enumMatchErrorType.enumPolygonIntersectOnePoint)
                        {
                            isRight = true;
                        }
                    }
                }
                if (!isRight)
                {
                    FeatNoMatch.Add(pFeatIn);
                    errorRecord = new ErrorMatchRecord();
                    CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + " 在要素容差范围：["+checkItem.Tolerance+"] 内未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                }
            }
            //剔除匹配简单要素
            foreach (IFeature pFeat in RightIn)
            {
                if (InFeatures.Contains(pFeat))
                {
                    InFeatures.Remove(pFeat);
                }
            }
            foreach (IFeature pFeat in RightOut)
            {
                if (OutFeatures.Contains(pFeat))
                {
                    OutFeatures.Remove(pFeat);
                }
            }
            //剔除无匹配要素
            foreach (IFeature pFeat in FeatNoMatch)
            {
                if (InFeatures.Contains(pFeat))
                {
                    InFeatures.Remove(pFeat);
                }
            }
           //如果图层1有余则剩余的要素确定无匹配要素
            //如果图层2有余则剩余的要素确定无匹配要素
            if (InFeatures.Count == 0)
            {
                // Drains the outside list in the same way. These records carry the outside
                // feature's OID and swap the class names, since the feature belongs to the outside
                // class.
                for (int i = 0; i < OutFeatures.Count; i--, i++)
                {
                    IFeature pFeatOut = OutFeatures[i];
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatOut);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatOut) + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass2.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass1.AliasName;
                    OutFeatures.Remove(pFeatOut);
                }

            }
            if (OutFeatures.Count == 0)
            {
                for (int i = 0; i < InFeatures.Count; i--, i++)
                {
                    IFeature pFeatIn = InFeatures[i];
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                    InFeatures.Remove(pFeatIn);
                }

            }
            //剩余的要素两两配对，获取非接边要素
            for (int i = 0; i < InFeatures.Count; i++)
            {
                IFeature pFeatIn = InFeatures[i];
                bool isRight = false;
                for (int j = 0; j < OutFeatures.Count; j++)
                {
                    IFeature pFeatOut = OutFeatures[j];
                    enumMatchErrorType ErrorType = enumMatchErrorType.enumNone;
                    if (!CommonUtility.CanMatch2Features(pFeatIn, pFeatOut, checkItem.Tolerance4JoinValue, fieldIndexList, ref ErrorType))
                    {
                        switch (ErrorType)
                        {
                            case enumMatchErrorType.enumBeyondTolerance:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumBeyondTolerance;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) +
                                    "之间的距离大于容差:" + checkItem.Tolerance4JoinValue.ToString();
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;
                            case enumMatchErrorType.enumDifferAttributes:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumDifferAttributes;
                                // The field named in the message is the alias at the first
                                // configured field index. A value of -1 there falls back to a
                                // message without a field name.
                                int fieldIndex = checkItem.FieldIndexs[0];
                                string fieldName = "";
                                if (fieldIndex != -1)
                                {
                                    fieldName = pFeatIn.Fields.get_Field(fieldIndex).AliasName;
                                    string fieldName2 = pFeatOut.Fields.get_Field(fieldIndex).AliasName;
                                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                        "的属性：" + fieldName +
                                        "和要素" + CommonUtility.GetFeatureOID(pFeatOut) + "的属性：" + fieldName + "不一致";
                                }
                                else
                                {
                                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                        "和要素" + CommonUtility.GetFeatureOID(pFeatOut) + "的属性不一致";
                                }
                                
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;
                            case enumMatchErrorType.enumPolygonIntersectOnePoint:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumPolygonIntersectOnePoint;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) + "只有一个交点，且交点相邻两点到另一个面的距离大于容差";
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;

                            default:
                                break;
                        }
                    }
                }
                if (!isRight)
                {
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + "未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                }
            }
            return Records;
        }
        /// <summary>
        /// 获取错误信息集（匹配要素，无匹配要素，属性不相同的要素）修改后
        /// </summary>
        /// <param name="InFeatures"></param>
        /// <param name="OutFeaturesSet"></param>
        /// <param name="OutFeatures"></param>
        /// <returns></returns>
        private List<IErrorMatchRecord> GetErrorMatchRecordsInOut2(List<IFeature> InFeatures, ISelectionSet OutFeaturesSet, List<IFeature> OutFeatures)
        {
            // Variant of GetErrorMatchRecordsInOut2 whose first pass does not pair with the whole
            // OutFeatures list. For each inside feature it searches OutFeaturesSet within
            // toleranceValue of that feature, so only nearby outside features are tested. The
            // later passes use the OutFeatures list as before, and entries are removed from both
            // argument lists.
            List<IFeature> RightIn = new List<IFeature>();
            List<IFeature> RightOut = new List<IFeature>();
            List<IFeature> FeatNoMatch = new List<IFeature>();
            List<IErrorMatchRecord> Records = new List<IErrorMatchRecord>();
            IErrorMatchRecord errorRecord = null;

            // Fills the spatial cache for the outside class extent before the per-feature
            // searches.
            IWorkspace pWS = (checkFeatureClass2 as IDataset).Workspace;
            ISpatialCacheManager pSCM = pWS as ISpatialCacheManager;
            if (!pSCM.CacheIsFull)
            {
                pSCM.FillCache((checkFeatureClass2 as IGeoDataset).Extent);
            }

            for (int i = 0; i < InFeatures.Count; i++)
            {
                try
                {
                    IFeature pFeatIn = InFeatures[i];
                    bool isRight = false;
                    ICursor pCursor = null;
                    // Buffer on the feature's Shape returns a new polygon, so the stored shape is
                    // not altered.
                    ITopologicalOperator pTopo = pFeatIn.Shape as ITopologicalOperator;
                    IGeometry pGeo = pTopo.Buffer(toleranceValue);
                    ISpatialFilter pSpatialFilter = new SpatialFilterClass();
                    pSpatialFilter.Geometry = pGeo;
                    pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    // ISelectionSet.Search applies the spatial filter only to the selected rows,
                    // and the non-recycling cursor yields separate feature objects.
                    OutFeaturesSet.Search(pSpatialFilter, false, out pCursor);
                    IFeatureCursor pFeatCursor = null;
                    pFeatCursor = pCursor as IFeatureCursor;
                    IFeature pFeatOut = pFeatCursor.NextFeature();

                    while (pFeatOut != null)
                    {
                        enumMatchErrorType ErrorType = enumMatchErrorType.enumNone;

                        if (CommonUtility.CanMatch2Features(pFeatIn, pFeatOut, checkItem.Tolerance4JoinValue, fieldIndexList, ref ErrorType))
                        {
                            isRight = true;
                            RightIn.Add(pFeatIn);
                            RightOut.Add(pFeatOut);
                        }
                        else
                        {
                            // The first enumNone or single-point failure settles the feature and
                            // stops the scan. A successful match does not stop it, so matches keep
                            // accumulating in RightOut until the cursor ends or such a failure
                            // breaks the loop.
                            if (ErrorType == enumMatchErrorType.enumNone || ErrorType == enumMatchErrorType.enumPolygonIntersectOnePoint)
                            {
                                isRight = true;
                                break;
                            }
                        }
                        pFeatOut = pFeatCursor.NextFeature();
                    }
                    if (!isRight)
                    {
                        FeatNoMatch.Add(pFeatIn);
                        errorRecord = new ErrorMatchRecord();
                        CommonUtility.GetFeatureOID(pFeatIn);
                        errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                        errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                        errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                        errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                        errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                        Records.Add(errorRecord);
                    }
                    if (System.Runtime.InteropServices.Marshal.IsComObject(pFeatCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pFeatCursor);
                }
                catch (System.Exception ex)
                {
                    // A failure for one inside feature is logged, and the loop continues with the
                    // next inside feature.
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                }
            }
            // The cache is emptied after the first pass, which is the only pass that searches the
            // outside class.
            pSCM.EmptyCache();
            //剔除匹配简单要素
            foreach (IFeature pFeat in RightIn)
            {
                if (InFeatures.Contains(pFeat))
                {
                    InFeatures.Remove(pFeat);
                }
            }
            foreach (IFeature pFeat in RightOut)
            {
                if (OutFeatures.Contains(pFeat))
                {
                    OutFeatures.Remove(pFeat);
                }
            }
            //剔除无匹配要素
            foreach (IFeature pFeat in FeatNoMatch)
            {
                if (InFeatures.Contains(pFeat))
                {
                    InFeatures.Remove(pFeat);
                }
            }
            //如果图层1有余则剩余的要素确定无匹配要素
            //如果图层2有余则剩余的要素确定无匹配要素
            if (InFeatures.Count == 0)
            {
                // Same draining loop as above, producing records with the outside OID and swapped
                // class names.
                for (int i = 0; i < OutFeatures.Count; i--, i++)
                {
                    IFeature pFeatOut = OutFeatures[i];
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatOut);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatOut) + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass2.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass1.AliasName;
                    OutFeatures.Remove(pFeatOut);
                }

            }
            if (OutFeatures.Count == 0)
            {
                for (int i = 0; i < InFeatures.Count; i--, i++)
                {
                    IFeature pFeatIn = InFeatures[i];
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                    InFeatures.Remove(pFeatIn);
                }

            }
            //剩余的要素两两配对，获取非接边要素
            for (int i = 0; i < InFeatures.Count; i++)
            {
                // The pairwise pass matches GetErrorMatchRecordsInOut, including the enumNoFeature
                // record for an inside feature with no reportable pair.
                IFeature pFeatIn = InFeatures[i];
                bool isRight = false;
                for (int j = 0; j < OutFeatures.Count; j++)
                {
                    IFeature pFeatOut = OutFeatures[j];
                    enumMatchErrorType ErrorType = enumMatchErrorType.enumNone;
                    if (!CommonUtility.CanMatch2Features(pFeatIn, pFeatOut, checkItem.Tolerance4JoinValue, fieldIndexList, ref ErrorType))
                    {
                        switch (ErrorType)
                        {
                            case enumMatchErrorType.enumBeyondTolerance:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumBeyondTolerance;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) +
                                    "之间的距离大于容差:" + checkItem.Tolerance4JoinValue.ToString();
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;
                            case enumMatchErrorType.enumDifferAttributes:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumDifferAttributes;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) + "的属性不一致";
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;
                            case enumMatchErrorType.enumPolygonIntersectOnePoint:
                                errorRecord = new ErrorMatchRecord();
                                errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                                errorRecord.ErrorType = enumMatchErrorType.enumPolygonIntersectOnePoint;
                                errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) +
                                    "和要素" + CommonUtility.GetFeatureOID(pFeatOut) + "只有一个交点，且交点相邻两点到另一个面的距离大于容差";
                                errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                Records.Add(errorRecord);
                                isRight = true;
                                break;

                            default:
                                break;
                        }
                    }
                }
                if (!isRight)
                {
                    errorRecord = new ErrorMatchRecord();
                    errorRecord.OID1 = CommonUtility.GetFeatureOID(pFeatIn);
                    errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                    errorRecord.ErrorDescription = "要素" + CommonUtility.GetFeatureOID(pFeatIn) + "未找到可以接边的要素";
                    errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                    errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                    Records.Add(errorRecord);
                }
            }
            return Records;
        }
        
            /// <summary>
            /// 属性不相符的错误记录输出
            /// </summary>
        private IList<IErrorMatchRecord> GetErrorMatchRecords(IList<IFeature> unmatchFeatures, Dictionary<IFeature, IFeature> unmatchAttFeatures, out IList<IFeature> errorFeatures)
        {
            // Turns the results of GetFeatureMatchOrNot into records. First it builds one
            // enumNoFeature record per unmatched feature, then one enumInToleranceDiffAtt record
            // per dictionary key. Unlike the other builders it names the classes by dataset Name.
            // Every input feature goes into errorFeatures whether or not it yields a record.
            IList<IErrorMatchRecord> Records = new List<IErrorMatchRecord>();
            IErrorMatchRecord errorRecord = null;
            errorFeatures = new List<IFeature>();
            int FeatureiD = -1;
            string CFName1 = (checkFeatureClass1 as IDataset).Name;
            string CFName2 = (checkFeatureClass2 as IDataset).Name;
            // Sheet names are workspace path file names without extension, and they appear only in
            // the attribute-mismatch text.
            string CFName1DDP = System.IO.Path.GetFileNameWithoutExtension((checkFeatureClass1 as IDataset).Workspace.PathName);
            string CFName2DNP = System.IO.Path.GetFileNameWithoutExtension((checkFeatureClass2 as IDataset).Workspace.PathName);
            //1.无匹配要素
            if (unmatchFeatures != null)
            {
                foreach(IFeature unMatchFeature in unmatchFeatures )
                {
                    errorFeatures.Add(unMatchFeature);
                    errorRecord = new ErrorMatchRecord();
                    FeatureiD = CommonUtility.GetFeatureOID(unMatchFeature);
                    // An OID of -1 from GetFeatureOID suppresses the record, although the feature
                    // was already added to errorFeatures.
                    if (FeatureiD != -1)
                    {
                        errorRecord.OID1 = FeatureiD;
                        errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                        errorRecord.ErrorDescription = "要素" + FeatureiD + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                        errorRecord.InFeatureClassName = CFName1;
                        errorRecord.OutFeatureClassName = CFName2;
                        Records.Add(errorRecord);
                    }

                }
            }
            //2.属性不满足要求的匹配要素
            if (unmatchAttFeatures != null)
            {
               foreach(IFeature inFeature in unmatchAttFeatures.Keys )
               {
                   errorFeatures.Add(inFeature);
                   errorRecord = new ErrorMatchRecord();
                   // Here the OID is read directly from IFeature.OID, and the partner's OID comes
                   // from the dictionary value. Each message therefore names both sides with their
                   // sheet and alias.
                   errorRecord.OID1 = inFeature.OID;
                   errorRecord.InFeatureClassName = CFName1;
                   errorRecord.OutFeatureClassName = CFName2;
                   errorRecord.ErrorType = enumMatchErrorType.enumInToleranceDiffAtt;
                   errorRecord.ErrorDescription = string.Format("图幅{0}中图层{1}:要素{2}", CFName1DDP, checkFeatureClass1.AliasName, inFeature.OID)
                      + "和" + string.Format("图幅{0}中图层{1}:要素{2}", CFName2DNP, checkFeatureClass2.AliasName, unmatchAttFeatures[inFeature].OID) + "在接边范围内但属性不相同";
                   Records.Add(errorRecord);
               }


            }
            return Records;
        }
        /// <summary>
        /// 无匹配要素、匹配要素、属性不同要素的错误记录。
        /// </summary>
        /// <param name="matchRecords"></param>
        /// <param name="unmatchFeatures"></param>
        /// <param name="errorFeatures"></param>
        private IList<IErrorMatchRecord> GetErrorMatchRecords(IList<IMatchRecord> matchRecords, IList<IFeature> unmatchFeatures, out IList<IFeature> errorFeatures)
        {
            // Tests every pair already in the match records again with the ErrorType overload of
            // CanMatch2Features and records each failing pair. It then reports the unmatched
            // features as enumNoFeature. Inside features whose OID is -1 are skipped in the first
            // part, but in the second part they still go into errorFeatures without a record.
            IList<IErrorMatchRecord> Records = new List<IErrorMatchRecord>();
            errorFeatures = new List<IFeature>();
            IErrorMatchRecord errorRecord = null;

            int temFeatureiD = -1;
            int ToleranceiD = -1;

            //1.匹配要素记录
            if (matchRecords != null)
            {
                foreach (IMatchRecord MatchRecord in matchRecords)
                 {
                     IFeature tempfeature = MatchRecord.InsideFeature;
                     temFeatureiD = CommonUtility.GetFeatureOID(tempfeature);
                     if (temFeatureiD != -1)
                     {
                         if (MatchRecord.CanMatchFeatures != null && MatchRecord.CanMatchFeatures.Count > 0)
                         {
                             IList<IFeature> pMatchFeatusres = MatchRecord.CanMatchFeatures;
                             int lenMore = pMatchFeatusres.Count;
                             foreach(IFeature pFeatOut in pMatchFeatusres)
                             {
                                 ToleranceiD = CommonUtility.GetFeatureOID(pFeatOut);

                                 if (ToleranceiD != -1)
                                 {
                                     enumMatchErrorType ErrorType = enumMatchErrorType.enumNone;
                                     if (!CommonUtility.CanMatch2Features(tempfeature, pFeatOut, checkItem.Tolerance4JoinValue, fieldIndexList, ref ErrorType))
                                     {
                                         errorFeatures.Add(tempfeature);
                                         errorRecord = new ErrorMatchRecord();
                                         errorRecord.OID1 = temFeatureiD;
                                         errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                                         errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;
                                         errorRecord.ErrorType = ErrorType;
                                         // The switch only sets the description, because ErrorType
                                         // was already copied into the record. A failure type
                                         // outside the three cases still adds a record, with no
                                         // description set by this method.
                                         switch (ErrorType)
                                         {
                                             case enumMatchErrorType.enumBeyondTolerance:
                                                 errorRecord.ErrorDescription = "要素" + temFeatureiD + "和要素" + ToleranceiD +
                                                     "之间的距离大于容差:" + checkItem.Tolerance4JoinValue.ToString();
                                                 break;
                                             case enumMatchErrorType.enumDifferAttributes:
                                                 errorRecord.ErrorType = enumMatchErrorType.enumDifferAttributes;
                                                 errorRecord.ErrorDescription = "要素" + temFeatureiD + "和要素" + ToleranceiD + "的属性不一致";
                                                 break;
                                             case enumMatchErrorType.enumPolygonIntersectOnePoint:
                                                 errorRecord.ErrorDescription = "要素" + temFeatureiD + "和要素" + ToleranceiD +
                                                     "只有一个交点，且交点相邻两点到另一个面的距离大于容差";
                                                 break;
                                             default:
                                                 break;
                                         }
                                         Records.Add(errorRecord);
                                     }
                                 }
                             }
                         }
                     }
                 }
            }

            //2.无匹配要素
            if (unmatchFeatures != null)
            {
                foreach (IFeature unMatchFeature in unmatchFeatures)
                {

                    temFeatureiD = CommonUtility.GetFeatureOID(unMatchFeature);
                    errorFeatures.Add(unMatchFeature);
                    if (temFeatureiD != -1)
                    {
                        errorRecord = new ErrorMatchRecord();
                        errorRecord.OID1 = temFeatureiD;
                        errorRecord.ErrorType = enumMatchErrorType.enumNoFeature;
                        errorRecord.ErrorDescription = "要素" + temFeatureiD + " 在要素容差范围：[" + checkItem.Tolerance + "] 内未找到可以接边的要素";
                        errorRecord.InFeatureClassName = checkFeatureClass1.AliasName;
                        errorRecord.OutFeatureClassName = checkFeatureClass2.AliasName;

                        Records.Add(errorRecord);
                    }

                }
            }

            return Records;
        }
        #endregion
        /// <summary>
        /// 获得匹配记录的集合
        /// </summary>
        /// <param name="arrayInsideFeatures">内侧要素类要素集合</param>
        /// <param name="arrayOutsideFeatures">外侧要素类要素集合</param>
        /// <param name="pGeoType">要素类几何类型</param>
        /// <param name="MatchStyle">匹配方式</param>
        /// <param name="MatchSegment">匹配线</param>
        /// <returns></returns>
        public   List<IMatchRecord> GetMatchRecordsInOut(List<IFeature> arrayInsideFeatures, List<IFeature> arrayOutsideFeatures, esriGeometryType pGeoType, enumMatchStyle MatchStyle,ISegment MatchSegment)
        {
            // Returns one record for each inside feature that has at least one partner by the bool
            // CanMatch2Features test with the join tolerance and field indexes. Every outside
            // feature is tested, so a record may hold several partners for OptimizeMatchRecord to
            // thin. Point and other non-linear types give an empty list.
            List<IMatchRecord> arrayMatchRecords = new List<IMatchRecord>();
            //简单类型的要素类不需要计算
            if (!(pGeoType == esriGeometryType.esriGeometryPolyline
                || pGeoType == esriGeometryType.esriGeometryPolygon
                ))
            {
                return arrayMatchRecords;
            }
                for (int i = 0; i < arrayInsideFeatures.Count; i++)
                {
                    IFeature ppInsideFeature = arrayInsideFeatures[i];
                    IMatchRecord pMatchRecord=null;
                    if (pGeoType == esriGeometryType.esriGeometryPolyline )
                    {
                        pMatchRecord = new Valralia.ADF.GIS.CheckerCore.PolylineMatchRecord(toleranceValue);
                    }
                    else
                    {
                        pMatchRecord = new Valralia.ADF.GIS.CheckerCore.PolygonMatchRecord(toleranceValue);
                    }
                    pMatchRecord.MatchSegment = MatchSegment;
                    for (int j = 0; j < arrayOutsideFeatures.Count; j++)
                    {
                        IFeature ppOutsideFeature = arrayOutsideFeatures[j];
                        if ((ppInsideFeature != null)
                            && (ppOutsideFeature != null))
                        {
                            if (CommonUtility.CanMatch2Features(ppInsideFeature, ppOutsideFeature, checkItem.Tolerance4JoinValue,fieldIndexList ))
                            {
                                if (ppInsideFeature != ppOutsideFeature )
                                {
                                    pMatchRecord.CanMatchFeatures.Add(ppOutsideFeature);
                                    // InsideFeature is set only when a partner is found. Records
                                    // without partners are dropped below, so each returned record
                                    // has it set.
                                    pMatchRecord.InsideFeature = ppInsideFeature;
                                }
                            }
                        }
                    }
                    // Pumps the UI message loop once per inside feature.
                    Application.DoEvents();
                    if (pMatchRecord.CanMatchFeatures.Count > 0)
                    {
                        arrayMatchRecords.Add(pMatchRecord);
                    }
                }
            return arrayMatchRecords;
        }
        /// <summary>
        /// 进一步优化要素的匹配记录
        /// </summary>
        /// <param name="pMatchRecords">要素匹配记录</param>

        private void OptimizeMatchRecords(ref List<IMatchRecord> pMatchRecords)
        {
            // Records are reference objects, so refining each one through OptimizeMatchRecord
            // changes the records in the list itself; the list keeps its length.
            IMatchRecord pMatchRecord = null;
            for (int k = 0; k < pMatchRecords.Count; k++)
            {
                pMatchRecord = pMatchRecords[k];
                OptimizeMatchRecord(ref pMatchRecord);
            }

        }
        /// <summary>
        /// 逐个优化要素的匹配记录
        /// </summary>
        /// <param name="Record">要素匹配记录</param>
        private void OptimizeMatchRecord(ref IMatchRecord Record)
        {
            try
            {
                // Applies only to polygon classes with more than one candidate. It takes the part
                // of the inside shape along the match segment from CommonUtility.GetIntersectLine.
                // For each segment of that part, it keeps the candidate with the largest area
                // inside a buffer around that segment. The candidate list is then replaced by
                // these winners, at most one per segment and without duplicates.
                int intermatchcount = Record.CanMatchFeatures.Count;
                if (intermatchcount > 1)
                {
                    if (FCGeometryType == esriGeometryType.esriGeometryPolygon)
                    {
                        // The XY tolerance of SpatialReference serves both as the intersection
                        // tolerance and as padding for the buffer width.
                        ISpatialReferenceTolerance pSpaTol = this.SpatialReference as ISpatialReferenceTolerance;
                        ISegmentCollection pSegColl = CommonUtility.GetIntersectLine(Record.InsideFeature.ShapeCopy,
                            Record.MatchSegment, pSpaTol.XYTolerance);
                        // When there is no intersection line, the record keeps all its candidates.
                        if (pSegColl == null)
                        {
                            return;
                        }
                        List<IFeature> pNewFeatureCollect = new List<IFeature>();
                        for (int i = 0; i < pSegColl.SegmentCount; i++)
                        {
                            ISegment pSegment = pSegColl.get_Segment(i);


                            //获取要素匹配最大的一个要素
                            if (pSegment != null)
                            {
                                ISegmentCollection temp_Lines = new PolylineClass();
                                object o = Type.Missing;
                                object o1 = Type.Missing;
                                temp_Lines.AddSegment(pSegment, ref o, ref o1);
                                IPolyline pTemp_MatchLine = temp_Lines as IPolyline;
                                double mostDistance = 0.0;
                                IProximityOperator pProOp = pTemp_MatchLine as IProximityOperator;
                                foreach (IFeature pFeat in Record.CanMatchFeatures)
                                {
                                    double temDistance = pProOp.ReturnDistance(pFeat.ShapeCopy);
                                    if (mostDistance < temDistance)
                                    {
                                        mostDistance = temDistance;
                                    }

                                }
                                // The buffer width is the largest distance from the segment to any
                                // candidate plus three XY tolerances, capped at toleranceValue.
                                // Example: distances 0.2 and 0.5 with an XY tolerance of 0.001
                                // give 0.503; with toleranceValue 0.4 the width becomes 0.4. If
                                // every candidate touches the segment, the width is just three XY
                                // tolerances.
                                mostDistance = mostDistance + 3 * pSpaTol.XYTolerance;
                                if (mostDistance > toleranceValue)
                                {
                                    mostDistance = toleranceValue;
                                }
                                IPolygon pBuffers = CommonUtility.LineBuffer(pSegment, mostDistance);
                                pBuffers.SpatialReference = SpatialReference;
                                //找到匹配线段得到缓冲区

                                ITopologicalOperator pTopo = pBuffers as ITopologicalOperator;
                                #region 做法一是得到缓冲区交集最大的一个要素---以面要素类为例

                                //找到该覆盖区域与被覆盖要素的覆盖率最大的那一个
                                pTopo.Simplify();
                                // Holds one area per candidate in CanMatchFeatures order, so the
                                // index found below maps straight back to that list. An empty
                                // intersection scores 0.
                                double[] distances = new double[intermatchcount];
                                int Num = 0;
                                foreach (IFeature pFeat in Record.CanMatchFeatures)
                                {
                                    IGeometry tempGeo = pTopo.Intersect(pFeat.ShapeCopy, esriGeometryDimension.esriGeometry2Dimension);
                                    if (!tempGeo.IsEmpty)
                                    {
                                        IArea pTemArea = tempGeo as IArea;
                                        distances[Num] = pTemArea.Area;
                                    }
                                    else
                                    {
                                        distances[Num] = 0.00;
                                    }
                                    Num++;
                                }
                                int position = 0;
                                // GetMaxValue writes into position the index of the largest area,
                                // which then picks the candidate. Example: areas 0, 12.5 and 3
                                // select the second candidate.
                                CommonUtility.GetMaxValue(distances, ref position);
                                IFeature pFeature = Record.CanMatchFeatures[position];
                                // A candidate that wins on several segments is kept only once.
                                if (!pNewFeatureCollect.Contains(pFeature))
                                {
                                    pNewFeatureCollect.Add(pFeature);
                                }
                            #endregion

                            }
                        }
                        // Clear and AddRange run only after all segments are done, so an exception
                        // earlier in the loop leaves the original candidates in place.
                        Record.CanMatchFeatures.Clear();
                        Record.CanMatchFeatures.AddRange(pNewFeatureCollect);

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 找到可能匹配的要素
        /// </summary>
        /// <param name="pFeatBase">主要素</param>
        /// <param name="pFeatCol">被匹配要素集合</param>
        /// <param name="pFC">对象所属要素类</param>
        /// <param name="fieldCol">要检查的属性字段名称</param>
        /// <param name="pRect">用于接边检查的图廓边界</param>
        /// <param name="Tol">接边容差</param>
        /// <returns></returns>
        private IList<string> JointPolygonCheck_final(IFeature pFeatBase, IList<IFeature> pFeatCol, IFeatureClass pFC, string fieldCol, IPolygon pRect, double Tol)
        {
            return new List<string>();
        }
        /// <summary>
        /// 内侧要素个数
        /// </summary>
        public int InFeatureCount
        {
            get
            {
                return this._inFeatureCount;
            }
        }
        /// <summary>
        /// 内侧要素集合查询条件
        /// </summary>
        public string InWhereClause
        {
            get
            {
                // Applied to the inside class query only in MatchEdgeBothSideCheck_Ex2. It
                // therefore affects BeginCheck() but not BeginCheck(FeatureClass1, FeatureClass2).
                return this._inWhereClause;
            }
            set
            {
                this._inWhereClause = value;
            }
        }
        /// <summary>
        /// 外侧要素集合查询条件
        /// </summary>
        public string OutWhereClause
        {
            get
            {
                // Applied to the outside class query, under the same conditions as InWhereClause.
                return this._outWhereClause;
            }
            set
            {
                this._outWhereClause = value;
            }
        }



        public void SetIsNeedProject(bool isNeedProject, bool referceFirst)
        {
        }
    }
}
