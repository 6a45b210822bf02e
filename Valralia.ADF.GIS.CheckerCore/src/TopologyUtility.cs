/*
 * Holds a lazily built, static catalogue of topology rule descriptions, plus helpers for working
 * with topologies. InitialTopoRules fills the shared list m_TopoRuleTypeDes with one
 * TopoRuleTypeDes per rule type. GetTopoRuleDes builds the list on first use and searches it by
 * rule type, and the alias overload of ShowTopoRuleTypeDes searches it by alias text. All three
 * ShowTopoRuleTypeDes overloads reuse one cached FormTopoRuleDes and show it modally. The other
 * methods look up a topology in a feature dataset, add a topology and optionally its feature
 * classes to a map, and derive a topology name from a rule's Name.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Carto;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class TopologyUtility
    {
        /// <summary>
        /// When true, which is the initial value, AddTopology2Map adds the topology's feature
        /// classes without asking; when false it shows a yes/no prompt and adds them only on Yes.
        /// </summary>
        public static bool IsAddRelatedFC2Map = true;
        /// <summary>
        /// Shared rule catalogue, null until InitialTopoRules runs; GetTopoRuleDes triggers that on
        /// its first call. Each call to InitialTopoRules replaces the list with a new one, so code
        /// still holding an older list keeps the old entries.
        /// </summary>
        public static ArrayList m_TopoRuleTypeDes = null;
        /// <summary>
        /// A single form instance, created on first display and reused by all three
        /// ShowTopoRuleTypeDes overloads; each call overwrites its TopoRuleTypeDes before showing
        /// it.
        /// </summary>
        private static FormTopoRuleDes frmTopoRuleDes = null;
        
        /// <summary>
        /// 初始化拓扑规则文字说明
        /// </summary>
        public static void InitialTopoRules()
        {
            // A new list is built on every call, so calling this twice still leaves 25 entries,
            // not 50.
            m_TopoRuleTypeDes = new ArrayList();
            // Each entry gets its own TopoRuleTypeDes object, because the list stores references;
            // reusing one object would leave every slot holding the last rule's values.
            TopoRuleTypeDes ruleDes = new TopoRuleTypeDes();
            #region 面图层间
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            // This rule involves only the one polygon layer, so its related shape type is
            // esriGeometryAny.
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "面面之间没有间隙";
            // strImgKey repeats the rule type's member name, here and in every entry below.
            ruleDes.strImgKey = "esriTRTAreaNoGaps";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaNoGaps;
            ruleDes.Description = "同一层中的两个面要素之间不存在间隙";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "面面之间不相互压盖";
            ruleDes.strImgKey = "esriTRTAreaNoOverlap";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaNoOverlap;
            ruleDes.Description = "同一层中两个面要素不相互压盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "面必须被另外一个面层覆盖";
            ruleDes.strImgKey = "esriTRTAreaCoveredByAreaClass";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaCoveredByAreaClass;
            ruleDes.Description = "一个层中的面要素必须被另一个面层中的要素覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "面必须与另外一个面层相互覆盖";
            ruleDes.strImgKey = "esriTRTAreaAreaCoverEachOther";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaAreaCoverEachOther;
            ruleDes.Description = "两个面层中的要素必须相互覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            // This alias is the same string as the one on the AreaCoveredByAreaClass entry.
            // Lookups by rule type still tell the two apart, but the alias overload of
            // ShowTopoRuleTypeDes stops at the first match and so always shows the
            // AreaCoveredByAreaClass entry for this text.
            ruleDes.AliasName = "面必须被另外一个面层覆盖";
            ruleDes.strImgKey = "esriTRTAreaCoveredByArea";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaCoveredByArea;
            ruleDes.Description = "一个层中的面要素必须被另一层的面要素所覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "面与另一面层不相互压盖";
            ruleDes.strImgKey = "esriTRTAreaNoOverlapArea";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaNoOverlapArea;
            ruleDes.Description = "一个面层中的要素不能与另一面层中的要素相互压盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "线必须被另外一个面层的边界所覆盖";
            ruleDes.strImgKey = "esriTRTLineCoveredByAreaBoundary";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;
            ruleDes.Description = "一个线层中的要素必须被另一面层中的要素边界所覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPoint;
            ruleDes.AliasName = "面必须包含点";
            ruleDes.strImgKey = "esriTRTAreaContainPoint";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaContainPoint;
            ruleDes.Description = "一个面层中每个面要素至少包含另一点层中的一个点要素";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.AliasName = "面的边界必须被线所覆盖";
            ruleDes.strImgKey = "esriTRTAreaBoundaryCoveredByLine";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByLine;
            ruleDes.Description = "一个层中的面要素边界必须被另一层中的线要素所覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "面的边界必须被面的边线所覆盖";
            ruleDes.strImgKey = "esriTRTAreaBoundaryCoveredByAreaBoundary";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTAreaBoundaryCoveredByAreaBoundary;
            ruleDes.Description = "一个层中的面要素边界必须被另一层中的面要素边界所覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            #endregion
            #region 线图层间
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "同层线之间不能相互叠置";
            ruleDes.strImgKey = "esriTRTLineNoOverlap";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoOverlap;
            ruleDes.Description = "同一层中的两个线要素不能相互重叠";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "同层线之间不能相互相交";
            ruleDes.strImgKey = "esriTRTLineNoIntersection";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoIntersection;
            ruleDes.Description = "同一层中的两个线要素不能相交";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "线不存在悬挂节点";
            ruleDes.strImgKey = "esriTRTLineNoDangles";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoDangles;
            ruleDes.Description = "一个线图层中的要素不能存在悬挂节点";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "线不存在伪节点";
            ruleDes.strImgKey = "esriTRTLineNoPseudos";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoPseudos;
            ruleDes.Description = "一个线图层中的要素不能存在伪节点";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.AliasName = "线必须覆盖另外一个线层";
            ruleDes.strImgKey = "esriTRTLineCoveredByLineClass";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineCoveredByLineClass;
            ruleDes.Description = "一个层中的线要素必须被另一层中的线要素所覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "不能与另一线层重叠";
            ruleDes.strImgKey = "esriTRTLineNoOverlapLine";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoOverlapLine;
            ruleDes.Description = "一个层中的线要素不能与另一层中的线要素重叠";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "线不自相重叠";
            ruleDes.strImgKey = "esriTRTLineNoSelfOverlap";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoSelfOverlap;
            ruleDes.Description = "一个层中的线要素不能自重叠";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "线不自相交";
            ruleDes.strImgKey = "esriTRTLineNoSelfIntersect";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoSelfIntersect;
            ruleDes.Description = "一个层中的线要素不能自相交";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "线不自相交且不重叠";
            ruleDes.strImgKey = "esriTRTLineNoIntersectOrInteriorTouch";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoIntersectOrInteriorTouch;
            ruleDes.Description = "一个层中的线要素不能自相交和重叠";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPoint;
            ruleDes.AliasName = "线端点必须被点所覆盖";
            ruleDes.strImgKey = "esriTRTLineEndpointCoveredByPoint";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineEndpointCoveredByPoint;
            ruleDes.Description = "一个层中的线要素端点必须被另一个层中的点要素所覆盖";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryAny;
            ruleDes.AliasName = "线必须为简单线";
            ruleDes.strImgKey = "esriTRTLineNoMultipart";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTLineNoMultipart;
            ruleDes.Description = "一个层中的线要素必须为简单线(不能由多个部分组成)";
            m_TopoRuleTypeDes.Add(ruleDes);
            #endregion
            #region 点图层间
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPoint;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "点必须被另外一个面层的边界所覆盖";
            ruleDes.strImgKey = "esriTRTPointCoveredByAreaBoundary";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTPointCoveredByAreaBoundary;
            ruleDes.Description = "一个层中的点要素必须落在另一层中面要素的边界上";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPoint;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolygon;
            ruleDes.AliasName = "点必须被另外一个面层包含";
            ruleDes.strImgKey = "esriTRTPointProperlyInsideArea";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTPointProperlyInsideArea;
            ruleDes.Description = "一个层中的点要素必须落在另一层中面要素的边界内";
            m_TopoRuleTypeDes.Add(ruleDes);
            // The alias here is the same string the PointCoveredByLine rule class assigns to its
            // AliasName.
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPoint;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.AliasName = "点必须被线覆盖";
            ruleDes.strImgKey = "esriTRTPointCoveredByLine";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTPointCoveredByLine;
            ruleDes.Description = "一个层中的点要素必须落在另一层中线要素的线上";
            m_TopoRuleTypeDes.Add(ruleDes);
            ruleDes = new TopoRuleTypeDes();
            ruleDes.SourceShapeType = esriGeometryType.esriGeometryPoint;
            ruleDes.RelateShapeType = esriGeometryType.esriGeometryPolyline;
            ruleDes.AliasName = "点必须被线端点所覆盖";
            ruleDes.strImgKey = "esriTRTPointCoveredByLineEndpoint";
            ruleDes.TopoType = esriTopologyRuleType.esriTRTPointCoveredByLineEndpoint;
            ruleDes.Description = "一个层中的点要素必须落在另一层中线要素的端点上";
            m_TopoRuleTypeDes.Add(ruleDes);
            #endregion
        }
        public static TopoRuleTypeDes GetTopoRuleDes(esriTopologyRuleType pTopoRuleType)
        {
            // Lazy initialisation: the first lookup builds the catalogue, so callers need not call
            // InitialTopoRules themselves.
            if (m_TopoRuleTypeDes == null)
            {
                InitialTopoRules();
            }
            // A linear scan that returns the first entry whose TopoType equals the argument. Each
            // of the 25 rule types appears once, so at most one entry matches. A rule type not
            // added in InitialTopoRules yields null.
            foreach (TopoRuleTypeDes ruleDes in m_TopoRuleTypeDes)
            {
                if (ruleDes.TopoType == pTopoRuleType)
                {
                    return ruleDes;
                }
            }
            return null;
        }
        /// <summary>
        /// Looks up the description by rule type, building the catalogue if needed, and shows it;
        /// any exception is logged rather than thrown.
        /// </summary>
        public static void ShowTopoRuleTypeDes(esriTopologyRuleType pTopoRuleType)
        {
            try
            {
                TopoRuleTypeDes ruleDes = TopologyUtility.GetTopoRuleDes(pTopoRuleType);
                // An unknown rule type shows nothing and raises no error.
                if (ruleDes == null)
                { return; }
                // Created once and kept in the static field; later calls, from any overload, reuse
                // the same window.
                if (frmTopoRuleDes == null)
                {
                    frmTopoRuleDes = new FormTopoRuleDes();
                }
                frmTopoRuleDes.TopoRuleTypeDes = ruleDes;
                // ShowDialog is modal, so this call blocks until the user closes the form.
                frmTopoRuleDes.ShowDialog();
            }
            catch (Exception ex)
            { LogHelper.Error.Append(ex); }
        }
        public static void ShowTopoRuleTypeDes(string strTopoRuleAliasName)
        {
            try
            {
                TopoRuleTypeDes ruleDesFind=null;
                TopoRuleTypeDes ruleDes=null;
                // Unlike the rule-type overload, this one does not build the catalogue, so
                // GetTopoRuleDes or InitialTopoRules must have run first. Otherwise reading Count
                // on the null list throws, and the catch below only logs it.
                for(int i=0;i<m_TopoRuleTypeDes.Count;i++)
                {
                    ruleDes = m_TopoRuleTypeDes[i] as TopoRuleTypeDes;
                    // This is an exact, case-sensitive comparison, and the loop breaks on the
                    // first match, so of two entries with the same alias the earlier one wins.
                    if (ruleDes.AliasName == strTopoRuleAliasName)
                    {
                        ruleDesFind = ruleDes;
                        break;
                    }
                }
                // No matching alias shows nothing.
                if (ruleDesFind == null)
                { return; }
                if (frmTopoRuleDes == null)
                {
                    frmTopoRuleDes = new FormTopoRuleDes();
                }
                frmTopoRuleDes.TopoRuleTypeDes = ruleDesFind;
                frmTopoRuleDes.ShowDialog();
            }
            catch (Exception ex)
            { LogHelper.Error.Append(ex); }
        }
        public static void ShowTopoRuleTypeDes(TopoRuleTypeDes vTopoRuleTypeDes)
        {
            try
            {
                // A null description shows nothing; the argument need not come from the catalogue.
                if (vTopoRuleTypeDes == null)
                { return; }
                if (frmTopoRuleDes == null)
                {
                    frmTopoRuleDes = new FormTopoRuleDes();
                }
                frmTopoRuleDes.TopoRuleTypeDes = vTopoRuleTypeDes;
                frmTopoRuleDes.ShowDialog();
            }
            catch (Exception ex)
            { LogHelper.Error.Append(ex); }
        }
        /// <summary>
        /// 根据拓扑名称,获取一个拓扑对象
        /// </summary>
        /// <param name="pFeatureDataset">一个数据集(可以为空)</param>
        /// <param name="strTopoName">拓扑的名称</param>
        /// <returns>取到的拓扑</returns>
        public static ITopology GetTopologyByName(IFeatureDataset pFeatureDataset, string strTopoName)
        {
            try
            {
                ITopology pTopology = null;
                //取得要素数据集中所有的拓扑
                ITopologyContainer pTopologyContainer = pFeatureDataset as ITopologyContainer;
                // The dataset was cast with as, so a null dataset, or one that is not an
                // ITopologyContainer, gives a null container. This call then throws, and the catch
                // turns that into a logged null result.
                pTopology = pTopologyContainer.get_TopologyByName(strTopoName);
                return pTopology;
            }
            catch (Exception ex)
            {
                // Any failure, including one from get_TopologyByName, is logged and reported as
                // null, so callers must check the result.
                LogHelper.Error.Append(ex);
                return null;
            }
        }
 
        /// <summary>
        /// 把拓扑对象添加到地图文档
        /// </summary>
        /// <param name="pMap">地图文档</param>
        /// <param name="pTopology">拓扑对象</param>
        public static void AddTopology2Map(IMap pMap, ITopology pTopology)
        {
            try
            {

                if (pMap == null && pTopology == null)
                { return; }
                //获取拓扑图层
                ITopologyLayer pTopologyLayer = new TopologyLayerClass();
                // The topology layer is added to the map before the feature-class step, so it
                // stays in the map even if adding the classes later fails.
                pTopologyLayer.Topology = pTopology;

                ILayer pLayer = pTopologyLayer as ILayer;
                IDataset pDataset = pTopology as IDataset;
                //update topology name,remove '.'
                string pDatasetName = pDataset.Name;
                // Keeps only the text after the last dot; for example, "db.owner.Topology_X"
                // becomes "Topology_X", and a name without a dot is used as is.
                if (pDatasetName.Contains("."))
                {
                    pDatasetName = pDatasetName.Substring(pDatasetName.LastIndexOf('.') + 1);
                }
                pLayer.Name = pDatasetName;
                pMap.AddLayer(pLayer);

                // The || short-circuits: while IsAddRelatedFC2Map is true the message box is never
                // shown and the classes are always added. Only when it is false is the user asked,
                // and the classes are added only on Yes.
                if (TopologyUtility.IsAddRelatedFC2Map || MessageBox.Show("是否同时加载与该拓扑关联的要素类到当前地图?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //强制转化为IFeatureClassContainer
                    //*********************************此接口可同时面向数据库中/GDB文件中/个人GDB中的拓扑*****************//
                    try
                    {
                        // The topology is cast directly to IFeatureClassContainer, so a topology
                        // that does not implement it throws here. The inner catch logs that and
                        // leaves the already added topology layer in place.
                        IFeatureClassContainer pFeatureClassContainer = (IFeatureClassContainer)pTopology;
                        IFeatureClass pFeatureClass = null;
                        IFeatureLayer pFeatureLayer = null;
                        // Adds one new feature layer per class in the topology, in container index
                        // order. Layer names use the full dataset name, without the dot-stripping
                        // applied to the topology layer above.
                        for (int i = 0; i < pFeatureClassContainer.ClassCount; i++)
                        {
                            pFeatureClass = pFeatureClassContainer.get_Class(i);
                            pFeatureLayer = new FeatureLayerClass();
                            pFeatureLayer.FeatureClass = pFeatureClass;
                            pDataset = pFeatureClass as IDataset;
                            pFeatureLayer.Name = pDataset.Name;
                            pMap.AddLayer(pFeatureLayer);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised before or while adding the topology layer end here; nothing is
                // rethrown.
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        ///  获得处理的Topology名称
        /// </summary>
        /// <param name="pRule"></param>
        /// <returns></returns>
        public static string GetTopologyName(Rules.IRule pRule)
        {
            // For example, a rule named "PointCoveredByLine" gives "Topology_PointCoveredByLine".
            string strTopoName = "Topology_" + pRule.Name;
            // The character class covers the range from space (0x20) to '/' (0x2F), which is space
            // and !"#$%&'()*+,-./, and removes every such character. For example, a rule named
            // "Line No-Overlap.2" gives "Topology_LineNoOverlap2". Underscores, letters and digits
            // are outside that range, so the "Topology_" prefix survives.
            strTopoName = Regex.Replace(strTopoName, @"[\ -\/]", "");//解决数据集非法字符问题

            return strTopoName;
        }
        /// <summary>
        /// 获得图层范围
        /// </summary>
        /// <returns></returns>
        public static string GetTopLayerExtend()
        {
            // Returns String.Empty on every call; no layer is read.
            string strExtend=String.Empty;
            return strExtend;
        }
    }
}
