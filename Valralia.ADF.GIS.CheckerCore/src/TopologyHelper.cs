/*
 * Builds and validates geodatabase topologies in a feature dataset and turns the topology errors
 * they report into CheckError records for a checking rule. Callers create a topology, which first
 * deletes the existing topologies it can, then add classes and rules, validate, and call one of
 * the error collectors. Each collector selects topology rules by type, most also by a layer-name
 * key, enumerates their errors over the topology extent and fetches the involved features by OID
 * to fill BSM values, extent keys, layer names, a locating element and a description. No state is
 * kept between calls, and most failures are logged through LogHelper and become null, false or
 * fewer results.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 拓扑规则检查辅助类
    /// </summary>
    public class TopologyHelper
    {
        /// <summary>
        /// 构造TopologyHelper
        /// </summary>
        public TopologyHelper()
        {
            
        } 
        /// <summary>
        /// 创建拓扑检查
        /// </summary>
        /// <param name="featureWorkspace">要素工作空间——数据源</param>
        /// <param name="featureDatasetName">要素集名称</param>
        /// <param name="topologyName">拓扑名称——随意</param>
        /// <param name="clusterTolerance">集群容限——可以为0</param>
        /// <returns>创建的拓扑对象</returns>
        public ESRI.ArcGIS.Geodatabase.ITopology CreateTopology(ESRI.ArcGIS.Geodatabase.IFeatureWorkspace featureWorkspace, string featureDatasetName, string topologyName, double clusterTolerance)
        {
            try
            {
                // Opens the named dataset from the workspace and hands it to the dataset overload.
                // An unknown name or any other failure while opening is logged here and the method
                // returns null instead of throwing; failures inside the dataset overload are
                // caught and logged there.
                ESRI.ArcGIS.Geodatabase.IFeatureDataset fDataset = featureWorkspace.OpenFeatureDataset(featureDatasetName);
                return CreateTopology(fDataset, topologyName, clusterTolerance);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
        }

        /// <summary>
        /// 创建拓扑检查
        /// </summary>
        /// <param name="featureDataset">要素集</param>
        /// <param name="topologyName">拓扑名称——随意</param>
        /// <param name="clusterTolerance">集群容限——可以为0</param>
        /// <returns>创建的拓扑对象</returns>
        public ESRI.ArcGIS.Geodatabase.ITopology CreateTopology(ESRI.ArcGIS.Geodatabase.IFeatureDataset featureDataset, string topologyName, double clusterTolerance)
        {
            try
            {
                //删除要素集中已存在的拓扑
                ESRI.ArcGIS.Geodatabase.ITopology topo = null;
                ESRI.ArcGIS.Geodatabase.IDataset dataset = null;
                // The schema lock and the topology container both come from the same dataset
                // object. The direct cast throws for a dataset without ISchemaLock, while the 'as'
                // cast yields null and the first use of the container throws. Either exception is
                // logged below and null is returned.
                ESRI.ArcGIS.Geodatabase.ISchemaLock schemaLock = (ESRI.ArcGIS.Geodatabase.ISchemaLock)featureDataset;
                ESRI.ArcGIS.Geodatabase.ITopologyContainer2 topologyContainer = featureDataset as ESRI.ArcGIS.Geodatabase.ITopologyContainer2;
                // Walks from the last index down to 0 so that deleting a topology does not shift
                // the indices still to be visited. An exclusive schema lock is requested before
                // each delete, and a topology whose CanDelete is false is simply left in place
                // while creation still goes ahead.
                for (int index = topologyContainer.TopologyCount - 1; index >= 0; index--)
                {
                    topo = topologyContainer.get_Topology(index);
                    dataset = (ESRI.ArcGIS.Geodatabase.IDataset)topo;
                    schemaLock.ChangeSchemaLock(ESRI.ArcGIS.Geodatabase.esriSchemaLock.esriExclusiveSchemaLock);
                    if (dataset.CanDelete())
                    {
                        dataset.Delete();
                    }
                }

                // The arguments are the topology name, the cluster tolerance, the maximum
                // generated error count (passed as -1) and an empty configuration keyword. The new
                // topology holds no classes or rules yet; AddTopoLayer and AddTopoRule fill it
                // before ValidateTopology is useful.
                topo = topologyContainer.CreateTopology(topologyName, clusterTolerance, -1, "");

                return topo;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
        }

        /// <summary>
        /// 添加要素类到拓扑中
        /// </summary>
        /// <param name="featureDataset">要素集</param>
        /// <param name="topology">拓扑</param>
        /// <param name="featureClassName">要素类名称</param>
        /// <returns>成功返回True</returns>
        public bool AddTopoLayer(ESRI.ArcGIS.Geodatabase.IFeatureDataset featureDataset, ESRI.ArcGIS.Geodatabase.ITopology topology, string featureClassName)
        {
            try
            {
                // Looks the class up by name in the dataset's own class container. If the
                // container cast yields null or the name lookup or AddClass fails, the exception
                // is logged and false is returned, so a false result does not say which step
                // failed.
                ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = featureDataset as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;
                ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass = fcContainer.get_ClassByName(featureClassName);
                // AddClass receives the class, a weight of 5, XY and Z ranks of 1 and no event
                // notification on validate. Both AddTopoLayer overloads pass these same values, so
                // every class added through this helper carries equal ranks.
                topology.AddClass(featureClass, 5, 1, 1, false);
                return true;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return false;
            }
        }

        /// <summary>
        /// 添加要素类到拓扑中
        /// </summary>
        /// <param name="featureClass">要素类</param>
        /// <param name="topology">拓扑</param>
        /// <returns>成功返回True</returns>
        public bool AddTopoLayer(ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass, ESRI.ArcGIS.Geodatabase.ITopology topology)
        {
            try
            {
                // Checks the topology's own class list first, by the class's dataset name, so a
                // class that is already a member is not added again and the call still reports
                // true. The inner catch absorbs a failed lookup for an absent name, leaving fc
                // null so the class is added; calling this overload twice for one class adds it
                // once.
                ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;
                ESRI.ArcGIS.Geodatabase.IFeatureClass fc = null;
                try
                {
                    fc = fcContainer.get_ClassByName(((ESRI.ArcGIS.Geodatabase.IDataset)featureClass).Name);
                }
                catch
                {
                }
                if (fc == null)
                {
                    topology.AddClass(featureClass, 5, 1, 1, false);
                }
                return true;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return false;
            }
        }

        /// <summary>
        /// 添加拓扑规则
        /// </summary>
        /// <param name="topology">拓扑</param>
        /// <param name="featureClass">要素类</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="subtype">子类型编码</param>
        /// <returns>成功返回True</returns>
        public bool AddTopoRule(ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, int subtype)
        {
            try
            {
                ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
                // A fresh rule object is built on every call. Only the origin class is set, with
                // no destination class, so the rule describes a check within a single class.
                ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();

                topoRule.TopologyRuleType = topoRuleType;
                topoRule.OriginClassID = featureClass.ObjectClassID;
                // A subtype of -1 selects every origin subtype; any other value restricts the rule
                // to that subtype code, e.g. 2 gives AllOriginSubtypes false and OriginSubtype 2.
                if (subtype == -1)
                {
                    topoRule.AllOriginSubtypes = true;
                }
                else
                {
                    topoRule.AllOriginSubtypes = false;
                    topoRule.OriginSubtype = subtype;
                }
                //规则名称
                topoRule.Name = topoRuleType.ToString();

                // The rule's Name is the enum member name text, e.g. esriTRTAreaNoOverlap. The
                // container is asked first, so a rule it will not accept returns false without an
                // exception, while an exception is logged and also gives false. The collectors
                // below find rules by type and class names, never by this Name.
                if (trContainer.get_CanAddRule(topoRule))
                {
                    trContainer.AddRule(topoRule);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return false;
            }
        }

        /// <summary>
        /// 添加拓扑规则
        /// </summary>
        /// <param name="topology">拓扑</param>
        /// <param name="OriginClass">起始要素类</param>
        /// <param name="DestinationClass">目标要素类</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="oriSubtype">起始要素类子类型编码</param>
        /// <param name="desSubtype">目标要素类子类型编码</param>
        /// <returns>成功返回True</returns>
        public bool AddTopoRule(ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass, ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, int oriSubtype, int desSubtype)
        {
            try
            {
                ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
                // Builds a two-class rule from the origin and destination class IDs; both classes
                // are expected to be members of the topology, since the collectors later resolve
                // these IDs through the topology's class container.
                ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
                topoRule.OriginClassID = OriginClass.ObjectClassID;
                // AllOriginSubtypes is set true here and then decided again by oriSubtype just
                // below, so the later branch is the one that counts.
                topoRule.AllOriginSubtypes = true;
                topoRule.DestinationClassID = DestinationClass.ObjectClassID;
                //添加层名称及层子类名称，例如：地块_图层/设定_类别
                if (oriSubtype == -1)
                {
                    topoRule.AllOriginSubtypes = true;
                }
                else
                {
                    topoRule.AllOriginSubtypes = false;
                    topoRule.OriginSubtype = oriSubtype;
                }
                // Each side follows the same -1 convention on its own: oriSubtype 3 with
                // desSubtype -1 restricts the origin to subtype 3 while matching every destination
                // subtype.
                if (desSubtype == -1)
                {
                    topoRule.AllDestinationSubtypes = true;
                }
                else
                {
                    topoRule.AllDestinationSubtypes = false;
                    topoRule.DestinationSubtype = desSubtype;
                }
                topoRule.Name = topoRuleType.ToString();
                // The collectors later find this rule by its type plus a key made from the class
                // names: origin DLTB and destination XZQ give the key DLTBXZQ, which must equal
                // the ruleFlag they are given.
                if (trContainer.get_CanAddRule(topoRule))
                {
                    trContainer.AddRule(topoRule);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            // Reached only after an exception, since both the accept and the reject paths return
            // inside the try.
            return false;
        }

        /// <summary>
        /// 创建拓扑验证范围
        /// </summary>
        /// <param name="topology">拓扑</param>
        /// <returns>返回创建的拓扑验证范围</returns>
        public ESRI.ArcGIS.Geometry.IEnvelope ValidateTopology(ESRI.ArcGIS.Geodatabase.ITopology topology)
        {
            // The result falls back in stages: the envelope returned by validation when there is
            // one, otherwise the envelope of the dirty area, otherwise null when both steps
            // failed.
            ESRI.ArcGIS.Geometry.IEnvelope TopoEnvelope = null;
            ESRI.ArcGIS.Geometry.IEnvelope TopoDirtyEnvelope = null;
            try
            {
                // The dirty area is requested inside a polygon covering the whole topology extent,
                // built through ISegmentCollection.SetRectangle, so get_DirtyArea returns the part
                // of that extent still awaiting validation.
                ESRI.ArcGIS.Geometry.ISegmentCollection DirtyArea = new ESRI.ArcGIS.Geometry.PolygonClass();
                ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
                DirtyArea.SetRectangle(geoDataset.Extent);
                ESRI.ArcGIS.Geometry.IPolygon DirtyArea2 = DirtyArea as ESRI.ArcGIS.Geometry.IPolygon;

                ESRI.ArcGIS.Geometry.IPolygon polygon = topology.get_DirtyArea(DirtyArea2);
                // Only the envelope of the dirty area is kept, so validation runs over that
                // rectangle, which can cover more ground than the dirty polygon itself. A null
                // dirty polygon throws here and is logged.
                TopoDirtyEnvelope = polygon.Envelope;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            try
            {
                // Validation has its own try so it is still attempted after the dirty-area step
                // failed; in that case TopoDirtyEnvelope is still null and that null is what
                // ValidateTopology receives.
                TopoEnvelope = topology.ValidateTopology(TopoDirtyEnvelope);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            if (TopoEnvelope != null)
            {
                return TopoEnvelope;
            }
            else
            {
                return TopoDirtyEnvelope;
            }
        }

        /// <summary>
        /// 获取拓扑错误要素（自相交或重叠）
        /// </summary>
        /// <param name="chkCls">检查类</param>
        /// <param name="topology">拓扑</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="rule">业务规则</param>
        /// <param name="ruleFlag">业务规则标识</param>
        /// <param name="results">检查结果差错集合</param>
        public void GetTopoErrorFeature(CheckClass chkCls, ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, IRule rule, string ruleFlag, ref List<CheckError> results)
        {
            // Clearing first makes the list hold only this call's errors and leaves it empty on
            // every early return below.
            results.Clear();

            // For rules derived from RelationLayerTopologyRuleBase the caller's ruleFlag is
            // replaced by the key CommonUtil builds from the rule, and the rule match below
            // compares against that value.
            if (rule is RelationLayerTopologyRuleBase)
            {
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            // The topology is used through several interfaces: IGeoDataset for the extent and
            // spatial reference of the query, IFeatureClassContainer for class lookups by ID,
            // ITopologyRuleContainer for its rules.
            ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
            ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;

            ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
            ESRI.ArcGIS.Geodatabase.IEnumRule enumRule = trContainer.Rules;
            enumRule.Reset();

            //不进行图层和错误类型过滤
            ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
            // With no rules in the topology, a bare rule carrying only the requested type is
            // passed on to the error query instead of ending the method.
            if (topoRule == null)
            {
                topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
            }
            else
            {
                //根据图层和错误类型过滤
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassOffset = null;
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassBase = null;
                string origClassName = "";
                string destClassName = "";
                string origDestClassName = "";
                // The key for a rule is the origin class name alone when origin and destination
                // names are equal, else the two names concatenated: origin DLTB with destination
                // XZQ gives DLTBXZQ, and a rule whose IDs both resolve to DLTB gives DLTB. The
                // first rule of the requested type whose key equals ruleFlag is used; if none
                // matches, the loop ends with topoRule null and the method returns with an empty
                // list.
                while (topoRule != null)
                {
                    //先过滤错误类型
                    if (topoRule.TopologyRuleType == topoRuleType)
                    {
                        //再过滤图层
                        ClassOffset = fcContainer.get_ClassByID(topoRule.OriginClassID);
                        ClassBase = fcContainer.get_ClassByID(topoRule.DestinationClassID);
                        if (ClassOffset != null)
                        {
                            origClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassOffset).Name;
                        }
                        if (ClassBase != null)
                        {
                            destClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassBase).Name;
                        }
                        if (origClassName == destClassName)
                        {
                            origDestClassName = origClassName;
                        }
                        else
                        {
                            origDestClassName = origClassName + destClassName;
                        }
                        //图层和错误类型都符合，进行拓扑错误查询
                        if (origDestClassName == ruleFlag)
                        {
                            break;
                        }
                    }
                    topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                }
            }


            if (topoRule == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer errFeatContainer = topology as ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer;
            ESRI.ArcGIS.Geodatabase.IEnumTopologyErrorFeature enumTopoErrFeat;

            try
            {
                // Asks for errors only, not exceptions (the true and false arguments), for the
                // chosen rule over the whole topology extent in the topology's spatial reference.
                // A failing query is logged and leaves the list empty.
                enumTopoErrFeat = errFeatContainer.get_ErrorFeatures(geoDataset.SpatialReference, topoRule, geoDataset.Extent, true, false);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return;
            }

            ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature topoErrFeat;
            topoErrFeat = enumTopoErrFeat.Next();
            // An empty error set returns before any class lookup is made.
            if (topoErrFeat == null)
            {
                return;
            }
            // The rule's origin and destination classes are resolved once. Their names serve as
            // fallback layer names, and their BSM field indices, -1 when the field is absent, are
            // reused for every error in the loop.
            ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass = fcContainer.get_ClassByID(topoRule.OriginClassID);
            ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass = fcContainer.get_ClassByID(topoRule.DestinationClassID);

            string origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
            string destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;

            CheckError err = null;
            string errorDescription = "";
            ErrorLoactionInfo errElementInfo = null;
            int srcFieldIndex = OriginClass.Fields.FindField("BSM");
            int relFieldIndex = DestinationClass.Fields.FindField("BSM");

            ESRI.ArcGIS.Geodatabase.IFeature m_feature = null;
            ESRI.ArcGIS.Geodatabase.IFeature relFeature = null;
            int[] minIDs = null;
            // One GeoDatabaseHelper serves every feature fetch in the loop; each fetch passes a
            // one-element OID array.
            ESRI.ArcGIS.Geodatabase.IGeoDatabaseBridge pGeoDB = new ESRI.ArcGIS.Geodatabase.GeoDatabaseHelperClass();
            while (topoErrFeat != null)
            {
                ESRI.ArcGIS.Geodatabase.IFeatureCursor resultCursor = null;
                ESRI.ArcGIS.Geodatabase.IFeatureCursor relCursor = null;
                err = new CheckError();
                // The origin OID is recorded before anything that can fail, so every record that
                // reaches the list carries it.
                err.ErrorFeatureOID = topoErrFeat.OriginOID;
                try
                {
                    minIDs = new int[1];
                    minIDs[0] = topoErrFeat.OriginOID;
                    // The one-element OID array fetches only this error's origin feature, and
                    // NextFeature is called once. true requests a recycling cursor.
                    // A failed fetch leaves no feature rather than the previous error's.
                    m_feature = null;
                    resultCursor = pGeoDB.GetFeatures(OriginClass, ref minIDs, true);
                    m_feature = resultCursor.NextFeature();
                    if (m_feature != null)
                    {
                        // The rule decides the error level from the origin feature, and is called
                        // only when a feature was found.
                        rule.ProcessErrorLevel(chkCls, m_feature, ref err);
                    }

                    // A BSM of 1052 gives ErrorOldOID 1052 and a null BSM gives -1. Any exception
                    // in this block is logged below, and the record is still added with whatever
                    // fields were set before the failure.
                    if (srcFieldIndex != -1)
                    {
                        object bsmvalue = m_feature.get_Value(srcFieldIndex);
                        err.ErrorOldOID = bsmvalue == System.DBNull.Value ? -1 : System.Convert.ToInt32(bsmvalue);
                    }

                    SetErrorExtentKeyValue(ref err, m_feature);
                    // The locating element is built from the topology error feature's own shape,
                    // not from the origin feature's shape.
                    errElementInfo = GetErrorLocationInfoByTopError(topoErrFeat);
                    if (errElementInfo != null)
                    {
                        err.ErrorLocateInfo = errElementInfo;
                    }
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }

                // LayerName defaults to the rule's origin class name and is replaced by the class
                // the error reports when that lookup succeeds. OriginClass is reassigned here, and
                // the next iteration fetches its origin feature from this class.
                err.Rule = rule;
                err.LayerName = origClassName0;
                try
                {
                    OriginClass = fcContainer.get_ClassByID(topoErrFeat.OriginClassID);
                    origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                    err.LayerName = origClassName0;
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }
                try
                {
                    // RelatedLayerName is set from the destination class, and RelatedFeatures gets
                    // the destination feature's BSM as text only when the class has a BSM field
                    // and the feature is found. Any failure here is swallowed and leaves the
                    // remaining fields unset.
                    if (DestinationClass != null)
                    {
                        destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;
                        err.RelatedLayerName = destClassName0;

                        if (relFieldIndex > -1)
                        {
                            minIDs = new int[1];
                            minIDs[0] = topoErrFeat.DestinationOID;
                            relCursor = pGeoDB.GetFeatures(DestinationClass, ref minIDs, true);
                            relFeature = relCursor.NextFeature();
                            if (relFeature != null)
                            {
                                err.RelatedFeatures = relFeature.get_Value(relFieldIndex).ToString();
                            }
                        }
                    }
                }
                catch
                {
                }

                // Tag receives the origin feature even when it is null, while ExtendedAttribute is
                // assigned only a non-null feature.
                err.Tag = m_feature;
                if (m_feature != null)
                {
                    err.ExtendedAttribute = m_feature;
                }
                //自相交拓扑错误(源类ID和目标类ID都为0)
                if (topoErrFeat.OriginClassID == 0)
                {
                    // The self-intersection text names the destination class and uses
                    // RelatedFeatures; with destination DLTB and BSM 34 it reads
                    // "地类图斑（DLTB）图层内，标识码（BSM）为34的要素自相交".
                    errorDescription = string.Format("{0}（{1}）图层内，标识码（BSM）为{2}的要素自相交", TranslateLayerName(destClassName0), destClassName0, err.RelatedFeatures);
                }
                else
                {
                    // The overlap text pairs the origin BSM with the destination BSM: origin DLTB
                    // with BSM 12 and 34 gives "地类图斑（DLTB）图层内，标识码（BSM）为12的要素和标识码（BSM）为34的要素重叠".
                    // TranslateLayerName returns the raw name for layers it does not know.
                    errorDescription = string.Format("{0}（{1}）图层内，标识码（BSM）为{2}的要素和标识码（BSM）为{3}的要素重叠", TranslateLayerName(origClassName0), origClassName0, err.ErrorOldOID, err.RelatedFeatures);
                }
                // Copies the origin feature's BSM into ErrorFeatureBSM; a null feature or a
                // missing or null BSM leaves that property unset.
                SetErrorBSMValue(m_feature, ref err);
                err.ErrorDescription = errorDescription;
                results.Add(err);
                // The next error is taken before this pass's cursors are released. Both cursors
                // are declared inside the loop, so each pass starts with null and releases only
                // the cursors it opened.
                topoErrFeat = enumTopoErrFeat.Next();

                if (resultCursor != null)
                {
                    if (Marshal.IsComObject(resultCursor)) Marshal.ReleaseComObject(resultCursor);
                }
                resultCursor = null;
                if (relCursor != null)
                {
                    if (Marshal.IsComObject(relCursor)) Marshal.ReleaseComObject(relCursor);
                }
                relCursor = null;
            }
        }

        /// <summary>
        /// 获取拓扑错误要素
        /// </summary>
        /// <param name="chkCls">检查类</param>
        /// <param name="topology">拓扑</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="rule">业务规则</param>
        /// <param name="ruleFlag">业务规则标识</param>
        /// <param name="destinationClassName">目标类名</param>
        /// <param name="results">检查结果差错集合</param>
        public void GetTopoErrorFeatureEx(CheckClass chkCls, ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, IRule rule, string ruleFlag, string destinationClassName, ref List<CheckError> results)
        {
            // Rule selection, the error query and the per-error fetches match the
            // GetTopoErrorFeature overload taking a CheckClass. This variant differs in its
            // description, built from the caller's destinationClassName and the rule's AliasName,
            // and it sets neither RelatedLayerName nor ErrorFeatureBSM.
            results.Clear();

            if (rule is RelationLayerTopologyRuleBase)
            {
                // As in the other collectors, relation-layer rules supply their own key and the
                // caller's ruleFlag is replaced.
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
            ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;

            ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
            ESRI.ArcGIS.Geodatabase.IEnumRule enumRule = trContainer.Rules;
            enumRule.Reset();

            //不进行图层和错误类型过滤
            ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
            // An empty rule set again sends a bare rule of the requested type to the error query.
            if (topoRule == null)
            {
                topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
            }
            else
            {
                //根据图层和错误类型过滤
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassOffset = null;
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassBase = null;
                string origClassName = "";
                string destClassName = "";
                string origDestClassName = "";
                // Same key as elsewhere: origin name alone when both names are equal, otherwise
                // origin plus destination, compared with ruleFlag; no match leaves topoRule null
                // and the method returns with an empty list.
                while (topoRule != null)
                {
                    //先过滤错误类型
                    if (topoRule.TopologyRuleType == topoRuleType)
                    {
                        //再过滤图层
                        ClassOffset = fcContainer.get_ClassByID(topoRule.OriginClassID);
                        ClassBase = fcContainer.get_ClassByID(topoRule.DestinationClassID);
                        if (ClassOffset != null)
                        {
                            origClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassOffset).Name;
                        }
                        if (ClassBase != null)
                        {
                            destClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassBase).Name;
                        }
                        if (origClassName == destClassName)
                        {
                            origDestClassName = origClassName;
                        }
                        else
                        {
                            origDestClassName = origClassName + destClassName;
                        }
                        //图层和错误类型都符合，进行拓扑错误查询
                        if (origDestClassName == ruleFlag)
                        {
                            break;
                        }
                    }
                    topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                }
            }


            if (topoRule == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer errFeatContainer = topology as ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer;
            ESRI.ArcGIS.Geodatabase.IEnumTopologyErrorFeature enumTopoErrFeat;

            try
            {
                // Errors only, no exceptions, over the full topology extent; a failing query is
                // logged and the list stays empty.
                enumTopoErrFeat = errFeatContainer.get_ErrorFeatures(geoDataset.SpatialReference, topoRule, geoDataset.Extent, true, false);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return;
            }

            ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature topoErrFeat;
            topoErrFeat = enumTopoErrFeat.Next();
            if (topoErrFeat == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass = fcContainer.get_ClassByID(topoRule.OriginClassID);
            ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass = fcContainer.get_ClassByID(topoRule.DestinationClassID);

            // Only the origin class name is kept, since the reference layer named in the text
            // comes from the caller.
            string origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;

            CheckError err = null;
            string errorDescription = "";
            ErrorLoactionInfo errElementInfo = null;
            int srcFieldIndex = OriginClass.Fields.FindField("BSM");
            int relFieldIndex = DestinationClass.Fields.FindField("BSM");

            ESRI.ArcGIS.Geodatabase.IFeature m_feature = null;
            ESRI.ArcGIS.Geodatabase.IFeature relFeature = null;
            int[] minIDs = null;
            ESRI.ArcGIS.Geodatabase.IGeoDatabaseBridge pGeoDB = new ESRI.ArcGIS.Geodatabase.GeoDatabaseHelperClass();
            while (topoErrFeat != null)
            {
                ESRI.ArcGIS.Geodatabase.IFeatureCursor resultCursor = null;
                ESRI.ArcGIS.Geodatabase.IFeatureCursor relCursor = null;
                err = new CheckError();
                // Recorded first, so even a record whose fetches fail carries the origin OID.
                err.ErrorFeatureOID = topoErrFeat.OriginOID;
                try
                {
                    minIDs = new int[1];
                    minIDs[0] = topoErrFeat.OriginOID;
                    // Only this error's origin feature is fetched, through a one-element OID array
                    // and a recycling cursor.
                    // A failed fetch leaves no feature rather than the previous error's.
                    m_feature = null;
                    resultCursor = pGeoDB.GetFeatures(OriginClass, ref minIDs, true);
                    m_feature = resultCursor.NextFeature();
                    if (m_feature != null)
                    {
                        rule.ProcessErrorLevel(chkCls,m_feature, ref err);
                    }

                    if (srcFieldIndex != -1)
                    {
                        object bsmvalue = m_feature.get_Value(srcFieldIndex);
                        // A null BSM gives -1; a failure anywhere in this block is logged and the
                        // record is still added.
                        err.ErrorOldOID = bsmvalue == System.DBNull.Value ? -1 : Convert.ToInt32(bsmvalue);
                    }

                    SetErrorExtentKeyValue(ref err, m_feature);

                    errElementInfo = GetErrorLocationInfoByTopError(topoErrFeat);
                    if (errElementInfo != null)
                    {
                        err.ErrorLocateInfo = errElementInfo;
                    }
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }

                err.Rule = rule;
                err.LayerName = origClassName0;
                try
                {
                    // OriginClass is reassigned from the error's own class ID and is the class the
                    // next pass fetches from.
                    OriginClass = fcContainer.get_ClassByID(topoErrFeat.OriginClassID);
                    origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                    err.LayerName = origClassName0;
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }
                try
                {
                    // Only the destination BSM text is recorded here; the destination class name
                    // does not go onto the record in this variant.
                    if (DestinationClass != null)
                    {
                        if (relFieldIndex > -1)
                        {
                            minIDs = new int[1];
                            minIDs[0] = topoErrFeat.DestinationOID;
                            relCursor = pGeoDB.GetFeatures(DestinationClass, ref minIDs, true);
                            relFeature = relCursor.NextFeature();
                            if (relFeature != null)
                            {
                                err.RelatedFeatures = relFeature.get_Value(relFieldIndex).ToString();
                            }
                        }
                    }
                }
                catch
                {
                }

                err.Tag = m_feature;
                if (m_feature != null)
                {
                    err.ExtendedAttribute = m_feature;
                }

                //自相交拓扑错误(源类ID和目标类ID都为0)
                if (topoErrFeat.OriginClassID == 0)
                {
                    // Self-intersection text: destinationClassName DLTB, RelatedFeatures 34 and
                    // alias A give "图层[DLTB]的要素标识码为[34]存在图形拓扑错误：A".
                    errorDescription = "图层[" + destinationClassName + "]的要素标识码为[" + err.RelatedFeatures + "]存在图形拓扑错误：" + rule.AliasName;
                }
                else
                {
                    // Otherwise the text names the origin class reported by the error and the
                    // origin BSM held in ErrorOldOID, with the caller's destinationClassName as
                    // the reference layer and the rule's AliasName as the error kind.
                    errorDescription = "待检图层[" + origClassName0 + "]（参照检查图层[" + destinationClassName + "]）]的源要素标识码为[" + err.ErrorOldOID + "]存在图形拓扑错误：" + rule.AliasName;
                }
                err.ErrorDescription = errorDescription;
                results.Add(err);
                topoErrFeat = enumTopoErrFeat.Next();

                if (resultCursor != null)
                {
                    if (Marshal.IsComObject(resultCursor)) Marshal.ReleaseComObject(resultCursor);
                }
                resultCursor = null;
                if (relCursor != null)
                {
                    if (Marshal.IsComObject(relCursor)) Marshal.ReleaseComObject(relCursor);
                }
                relCursor = null;

            }
        }

        /// <summary>
        /// 获取拓扑错误要素
        /// </summary>
        /// <param name="chkCls">检查类</param>
        /// <param name="topology">拓扑</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="rule">业务规则</param>
        /// <param name="ruleFlag">业务规则标识</param>
        /// <param name="tolerance">判定范围（此范围以外的错误不返回）</param>
        /// <param name="destinationClassName">目标类名</param>
        /// <param name="results">检查结果差错集合</param>
        public void GetTopoErrorFeatureCustom(CheckClass chkCls, ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, IRule rule, string ruleFlag, double tolerance, string destinationClassName, ref List<CheckError> results)
        {
            // Works like GetTopoErrorFeatureEx except that each error must pass IsErrorFeature
            // with the given tolerance and must have an origin feature that can be fetched; an
            // error failing either test is skipped and never reaches the list.
            results.Clear();

            if (rule is RelationLayerTopologyRuleBase)
            {
                // Relation-layer rules replace ruleFlag with the key CommonUtil builds from them.
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
            ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;

            ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
            ESRI.ArcGIS.Geodatabase.IEnumRule enumRule = trContainer.Rules;
            enumRule.Reset();

            //不进行图层和错误类型过滤
            ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
            // An empty rule set sends a bare rule of the requested type to the error query.
            if (topoRule == null)
            {
                topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
            }
            else
            {
                //根据图层和错误类型过滤
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassOffset = null;
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassBase = null;
                string origClassName = "";
                string destClassName = "";
                string origDestClassName = "";
                // The first rule of the requested type whose class-name key equals ruleFlag is
                // chosen; no match ends the method with an empty list.
                while (topoRule != null)
                {
                    //先过滤错误类型
                    if (topoRule.TopologyRuleType == topoRuleType)
                    {
                        //再过滤图层
                        ClassOffset = fcContainer.get_ClassByID(topoRule.OriginClassID);
                        ClassBase = fcContainer.get_ClassByID(topoRule.DestinationClassID);
                        if (ClassOffset != null)
                        {
                            origClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassOffset).Name;
                        }
                        if (ClassBase != null)
                        {
                            destClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassBase).Name;
                        }
                        if (origClassName == destClassName)
                        {
                            origDestClassName = origClassName;
                        }
                        else
                        {
                            origDestClassName = origClassName + destClassName;
                        }
                        //图层和错误类型都符合，进行拓扑错误查询
                        if (origDestClassName == ruleFlag)
                        {
                            break;
                        }
                    }
                    topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                }
            }


            if (topoRule == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer errFeatContainer = topology as ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer;
            ESRI.ArcGIS.Geodatabase.IEnumTopologyErrorFeature enumTopoErrFeat;

            try
            {
                // Errors only, no exceptions, over the full topology extent.
                enumTopoErrFeat = errFeatContainer.get_ErrorFeatures(geoDataset.SpatialReference, topoRule, geoDataset.Extent, true, false);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return;
            }

            ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature topoErrFeat;
            topoErrFeat = enumTopoErrFeat.Next();
            if (topoErrFeat == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass = fcContainer.get_ClassByID(topoRule.OriginClassID);
            ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass = fcContainer.get_ClassByID(topoRule.DestinationClassID);

            string origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;

            CheckError err = null;
            string errorDescription = "";
            ErrorLoactionInfo errElementInfo = null;
            int srcFieldIndex = OriginClass.Fields.FindField("BSM");
            int relFieldIndex = DestinationClass.Fields.FindField("BSM");

            ESRI.ArcGIS.Geodatabase.IFeature m_feature = null;
            ESRI.ArcGIS.Geodatabase.IFeature relFeature = null;


            int[] minIDs = null;
            ESRI.ArcGIS.Geodatabase.IGeoDatabaseBridge pGeoDB = new ESRI.ArcGIS.Geodatabase.GeoDatabaseHelperClass();
            while (topoErrFeat != null)
            {
                ESRI.ArcGIS.Geodatabase.IFeatureCursor resultCursor = null;
                ESRI.ArcGIS.Geodatabase.IFeatureCursor relCursor = null;
                err = new CheckError();
                err.ErrorFeatureOID = topoErrFeat.OriginOID;
                try
                {
                    //检查是否在误差范围内，如果是返回，如果不是继续
                    if (IsErrorFeature(topoErrFeat, OriginClass, tolerance) == false)
                    {
                        // A rejected error advances the enumerator and continues before any
                        // location or description work, so the CheckError built for it is
                        // discarded. The check uses OriginClass, which may have been reassigned
                        // from the previous error's class.
                        topoErrFeat = enumTopoErrFeat.Next();
                        continue;
                    }
                    minIDs = new int[1];
                    minIDs[0] = topoErrFeat.OriginOID;
                    // A failed fetch leaves no feature rather than the previous error's.
                    m_feature = null;
                    resultCursor = pGeoDB.GetFeatures(OriginClass, ref minIDs, true);
                    m_feature = resultCursor.NextFeature();
                    if (m_feature == null)
                    {
                        // An origin feature that cannot be fetched drops the error as well,
                        // whereas the other collectors still add a record without a feature.
                        topoErrFeat = enumTopoErrFeat.Next();
                        continue;
                    }
                    // Since the feature is known to exist here, ProcessErrorLevel runs for every
                    // error that is kept.
                    rule.ProcessErrorLevel(chkCls,m_feature, ref err);
                    if (srcFieldIndex != -1)
                    {
                        object bsmvalue = m_feature.get_Value(srcFieldIndex);
                        err.ErrorOldOID = bsmvalue == System.DBNull.Value ? -1 : Convert.ToInt32(bsmvalue);
                    }

                    SetErrorExtentKeyValue(ref err, m_feature);

                    errElementInfo = GetErrorLocationInfoByTopError(topoErrFeat);
                    if (errElementInfo != null)
                    {
                        err.ErrorLocateInfo = errElementInfo;
                    }
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }

                err.Rule = rule;
                err.LayerName = origClassName0;
                try
                {
                    // OriginClass follows the class reported by each error and is what the next
                    // pass tests and fetches from.
                    OriginClass = fcContainer.get_ClassByID(topoErrFeat.OriginClassID);
                    origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                    err.LayerName = origClassName0;
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }
                try
                {
                    // Only the destination BSM text is recorded; the destination class name does
                    // not go onto the record.
                    if (DestinationClass != null)
                    {
                        if (relFieldIndex > -1)
                        {
                            minIDs = new int[1];
                            minIDs[0] = topoErrFeat.DestinationOID;
                            relCursor = pGeoDB.GetFeatures(DestinationClass, ref minIDs, true);
                            relFeature = relCursor.NextFeature();
                            if (relFeature != null)
                            {
                                err.RelatedFeatures = relFeature.get_Value(relFieldIndex).ToString();

                            }
                        }
                    }
                }
                catch
                {
                }

                err.Tag = m_feature;
                if (m_feature != null)
                {
                    err.ExtendedAttribute = m_feature;
                }

                //自相交拓扑错误(源类ID和目标类ID都为0)
                if (topoErrFeat.OriginClassID == 0)
                {
                    // Self-intersection text names the caller's destinationClassName and the
                    // destination BSM with the rule's AliasName.
                    errorDescription = "图层[" + destinationClassName + "]的要素标识码为[" + err.RelatedFeatures + "]存在图形拓扑错误：" + rule.AliasName;
                }
                else
                {
                    // The other case names the origin class and the origin BSM, with the caller's
                    // destinationClassName as the reference layer.
                    errorDescription = "待检图层[" + origClassName0 + "]（参照检查图层[" + destinationClassName + "]）]的源要素标识码为[" + err.ErrorOldOID + "]存在图形拓扑错误：" + rule.AliasName;
                }
                err.ErrorDescription = errorDescription;
                results.Add(err);
                // Kept errors release their cursors here after the next error has been taken.
                topoErrFeat = enumTopoErrFeat.Next();

                if (resultCursor != null)
                {
                    if (Marshal.IsComObject(resultCursor)) Marshal.ReleaseComObject(resultCursor);
                }
                resultCursor = null;
                if (relCursor != null)
                {
                    if (Marshal.IsComObject(relCursor)) Marshal.ReleaseComObject(relCursor);
                }
                relCursor = null;

            }
        }

        /// <summary>
        /// 获取拓扑错误要素(使用错误提示信息)
        /// </summary>
        /// <param name="chkCls">检查类</param>
        /// <param name="chkClsLayerType">检查类图层类型</param>
        /// <param name="errorDescriptNew">新错误提示信息</param>
        /// <param name="topology">拓扑</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="rule">业务规则</param>
        /// <param name="ruleFlag">业务规则标识</param>
        /// <param name="results">检查结果差错集合</param>
        public void GetTopoErrorFeatureNewDescription(CheckClass chkCls, enumFeatureLayerType chkClsLayerType, string errorDescriptNew, ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, IRule rule, string ruleFlag, ref List<CheckError> results)
        {
            // Rule selection matches the GetTopoErrorFeature overload taking a CheckClass. The
            // record instead keeps the topology error feature itself in Tag and ExtendedAttribute,
            // stores the destination OID rather than its BSM in RelatedFeatures, and builds its
            // text from the layer type and errorDescriptNew.
            results.Clear();

            if (rule is RelationLayerTopologyRuleBase)
            {
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
            ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;
            ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
            ESRI.ArcGIS.Geodatabase.IEnumRule enumRule = trContainer.Rules;
            enumRule.Reset();

            //不进行图层和错误类型过滤
            ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
            // With no rules in the topology, a bare rule of the requested type is used for the
            // error query.
            if (topoRule == null)
            {
                topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
            }
            else
            {
                //根据图层和错误类型过滤
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassOffset = null;
                ESRI.ArcGIS.Geodatabase.IFeatureClass ClassBase = null;
                string origClassName = "";
                string destClassName = "";
                string origDestClassName = "";
                // The first rule of the requested type whose class-name key equals ruleFlag is
                // chosen; no match ends the method with an empty list.
                while (topoRule != null)
                {
                    //先过滤错误类型
                    if (topoRule.TopologyRuleType == topoRuleType)
                    {
                        //再过滤图层
                        ClassOffset = fcContainer.get_ClassByID(topoRule.OriginClassID);
                        ClassBase = fcContainer.get_ClassByID(topoRule.DestinationClassID);
                        if (ClassOffset != null)
                        {
                            origClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassOffset).Name;
                        }
                        if (ClassBase != null)
                        {
                            destClassName = ((ESRI.ArcGIS.Geodatabase.IDataset)ClassBase).Name;
                        }
                        if (origClassName == destClassName)
                        {
                            origDestClassName = origClassName;
                        }
                        else
                        {
                            origDestClassName = origClassName + destClassName;
                        }
                        //图层和错误类型都符合，进行拓扑错误查询
                        if (origDestClassName == ruleFlag)
                        {
                            break;
                        }
                    }
                    topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                }
            }


            if (topoRule == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer errFeatContainer = topology as ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer;
            ESRI.ArcGIS.Geodatabase.IEnumTopologyErrorFeature enumTopoErrFeat;

            try
            {
                enumTopoErrFeat = errFeatContainer.get_ErrorFeatures(geoDataset.SpatialReference, topoRule, geoDataset.Extent, true, false);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return;
            }

            ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature topoErrFeat;
            topoErrFeat = enumTopoErrFeat.Next();
            if (topoErrFeat == null)
            {
                return;
            }

            ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass = fcContainer.get_ClassByID(topoRule.OriginClassID);
            ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass = fcContainer.get_ClassByID(topoRule.DestinationClassID);

            string origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
            string destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;

            // Only the origin BSM index is needed, since the destination side is recorded by OID.
            int srcFieldIndex = OriginClass.Fields.FindField("BSM");

            CheckError err = null;
            string errorDescription = "";

            ESRI.ArcGIS.Geodatabase.IFeature m_feature = null;

            ESRI.ArcGIS.Geodatabase.IGeoDatabaseBridge pGeoDB = new ESRI.ArcGIS.Geodatabase.GeoDatabaseHelperClass();
            int[] minIDs = null;
            ErrorLoactionInfo errElementInfo = null;
            while (topoErrFeat != null)
            {
                ESRI.ArcGIS.Geodatabase.IFeatureCursor resultCursor = null;
                err = new CheckError();
                // The origin OID is recorded before any fetch, so it is on every record added.
                err.ErrorFeatureOID = topoErrFeat.OriginOID;
                try
                {
                    minIDs = new int[1];
                    minIDs[0] = topoErrFeat.OriginOID;
                    resultCursor = pGeoDB.GetFeatures(OriginClass, ref minIDs, true);
                    m_feature = resultCursor.NextFeature();
                    if (m_feature != null)
                    {
                        rule.ProcessErrorLevel(chkCls,m_feature, ref err);
                    }

                    if (srcFieldIndex != -1)
                    {
                        object bsmvalue = m_feature.get_Value(srcFieldIndex);
                        // A null BSM gives ErrorOldOID -1; a failure in this block is logged and
                        // the record is still added.
                        err.ErrorOldOID = bsmvalue == System.DBNull.Value ? -1 : System.Convert.ToInt32(bsmvalue);
                    }

                    SetErrorExtentKeyValue(ref err, m_feature);

                    errElementInfo = GetErrorLocationInfoByTopError(topoErrFeat);
                    if (errElementInfo != null)
                    {
                        err.ErrorLocateInfo = errElementInfo;
                    }
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }

                err.Rule = rule;
                err.LayerName = origClassName0;
                try
                {
                    // OriginClass is reassigned from the error's own class ID and is used by the
                    // next pass's fetch.
                    OriginClass = fcContainer.get_ClassByID(topoErrFeat.OriginClassID);
                    origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                    err.LayerName = origClassName0;
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }
                try
                {
                    destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;
                    err.RelatedLayerName = destClassName0;
                    // RelatedFeatures holds the destination OID as text, e.g. OID 7 becomes "7",
                    // and RelatedLayerName the destination class name; failures here are
                    // swallowed.
                    err.RelatedFeatures = topoErrFeat.DestinationOID.ToString();
                }
                catch
                {
                }

                // The topology error feature, not the origin feature, is handed on, so consumers
                // of Tag and ExtendedAttribute see the error geometry.
                err.Tag = topoErrFeat;
                err.ExtendedAttribute = topoErrFeat;

                //自相交拓扑错误(源类ID和目标类ID都为0)
                if (topoErrFeat.OriginClassID == 0)
                {
                    // Self-intersection text depends on the layer type: a polygon layer with
                    // destination DLTB, OID 7 and errorDescriptNew X gives
                    // "地类图斑（DLTB）图层标识码（BSM）为7的面要素存在X错误", while the line case uses fixed text for
                    // the XZQJX layer and ignores errorDescriptNew.
                    switch (chkClsLayerType)
                    {
                        case enumFeatureLayerType.FTPoint:
                            errorDescription = string.Format("{0}（{1}）图层标识码（BSM）为{2}的点要素存在{3}错误", TranslateLayerName(destClassName0), destClassName0, err.RelatedFeatures, errorDescriptNew);
                            break;
                        case enumFeatureLayerType.FTLine:
                            errorDescription = string.Format("行政区界线（XZQJX）图层内，标识码（BSM）为{0}的要素自相交", err.RelatedFeatures);
                            break;
                        case enumFeatureLayerType.FTPolygon:
                            errorDescription = string.Format("{0}（{1}）图层标识码（BSM）为{2}的面要素存在{3}错误", TranslateLayerName(destClassName0), destClassName0, err.RelatedFeatures, errorDescriptNew);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Otherwise the text names the origin class and the origin BSM from
                    // ErrorOldOID, calling the feature a point, line or polygon feature according
                    // to chkClsLayerType, followed by errorDescriptNew.
                    switch (chkClsLayerType)
                    {
                        case enumFeatureLayerType.FTPoint:
                            errorDescription = string.Format("{0}（{1}）图层内标识码为{2}的点要素存在{3}错误", TranslateLayerName(origClassName0), origClassName0, err.ErrorOldOID, errorDescriptNew);
                            break;
                        case enumFeatureLayerType.FTLine:
                            errorDescription = string.Format("{0}（{1}）图层内标识码为{2}的线要素存在{3}错误", TranslateLayerName(origClassName0), origClassName0, err.ErrorOldOID, errorDescriptNew);
                            break;
                        case enumFeatureLayerType.FTPolygon:
                            errorDescription = string.Format("{0}（{1}）图层内标识码为{2}的面要素存在{3}错误", TranslateLayerName(origClassName0), origClassName0, err.ErrorOldOID, errorDescriptNew);
                            break;
                        default:
                            break;
                    }
                }
                err.ErrorDescription = errorDescription;
                results.Add(err);
                topoErrFeat = enumTopoErrFeat.Next();
                if (resultCursor != null)
                {
                    if (Marshal.IsComObject(resultCursor)) Marshal.ReleaseComObject(resultCursor);
                }
                resultCursor = null;
            }
            // Cursors were released on each pass; after the loop the last origin feature fetched
            // is released as well.
            if (m_feature != null)
            {
                if (Marshal.IsComObject(m_feature)) Marshal.ReleaseComObject(m_feature);
            }
            m_feature = null;
        }
        /// <summary>
        /// 获取拓扑错误要素
        /// </summary>
        /// <param name="topology">拓扑</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="rule">业务规则</param>
        /// <param name="ruleFlag">业务规则标识</param>
        /// <param name="results">检查结果差错集合</param>
        public void GetTopoErrorFeature(ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, IRule rule, string ruleFlag, ref List<CheckError> results)
        {
            // Unlike the other collectors, this one gathers errors from every rule of the
            // requested type rather than one matching rule, and it never compares rule class names
            // with ruleFlag.
            results.Clear();

            if (rule is RelationLayerTopologyRuleBase)
            {
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
            ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;

            ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
            ESRI.ArcGIS.Geodatabase.IEnumRule enumRule = trContainer.Rules;
            enumRule.Reset();
            ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
            // When the topology has no rules, the bare rule is created but only the else branch
            // queries errors, so the method ends with an empty list.
            if (topoRule == null)
            {
                topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
            }
            else
            {
                while (topoRule != null)
                {
                    if (topoRule.TopologyRuleType == topoRuleType)
                    {
                        ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer errFeatContainer = topology as ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer;
                        ESRI.ArcGIS.Geodatabase.IEnumTopologyErrorFeature enumTopoErrFeat;

                        try
                        {
                            enumTopoErrFeat = errFeatContainer.get_ErrorFeatures(geoDataset.SpatialReference, topoRule, geoDataset.Extent, true, false);
                        }
                        catch (System.Exception e)
                        {
                            Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                            // A failed query ends the whole method, keeping any errors already
                            // collected from earlier rules.
                            return;
                        }

                        ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature topoErrFeat;
                        topoErrFeat = enumTopoErrFeat.Next();
                        // A rule with no errors moves straight on to the next rule.
                        if (topoErrFeat == null)
                        {
                            topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                            continue;
                        }
                        // Classes, names and the helper are set up afresh for each rule, so
                        // records from different rules carry their own class names.
                        ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass = fcContainer.get_ClassByID(topoRule.OriginClassID);
                        ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass = fcContainer.get_ClassByID(topoRule.DestinationClassID);

                        string origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                        string destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;

                        CheckError err = null;
                        string errorDescription = "";
                        ErrorLoactionInfo errElementInfo = null;
                        // In this variant ErrorOldOID comes from an OldOID field rather than BSM,
                        // and the index is looked up again on each fetched feature.
                        int srcFieldIndex = OriginClass.Fields.FindField("OldOID");

                        ESRI.ArcGIS.Geodatabase.IFeature m_feature = null;

                        int[] minIDs = null;
                        ESRI.ArcGIS.Geodatabase.IGeoDatabaseBridge pGeoDB = new ESRI.ArcGIS.Geodatabase.GeoDatabaseHelperClass();
                        while (topoErrFeat != null)
                        {
                            ESRI.ArcGIS.Geodatabase.IFeatureCursor resultCursor = null;
                            err = new CheckError();
                            err.ErrorFeatureOID = topoErrFeat.OriginOID;
                            try
                            {
                                minIDs = new int[1];
                                minIDs[0] = topoErrFeat.OriginOID;
                                // A failed fetch leaves no feature rather than the previous error's.
                                m_feature = null;
                                resultCursor = pGeoDB.GetFeatures(OriginClass, ref minIDs, true);
                                m_feature = resultCursor.NextFeature();

                                // Any failure in this block, including a missing origin feature,
                                // is logged and the record is still added with the fields set so
                                // far.
                                srcFieldIndex = m_feature.Fields.FindField("OldOID");
                                if (srcFieldIndex != -1)
                                {
                                    err.ErrorOldOID = System.Convert.ToInt32(m_feature.get_Value(srcFieldIndex));
                                }

                                SetErrorExtentKeyValue(ref err, m_feature);

                                // The topology's spatial reference is handed to the location info
                                // directly, instead of the shape's reference or the
                                // application-wide setting.
                                errElementInfo = GetErrorLocationInfoByTopError(topoErrFeat,geoDataset.SpatialReference);
                                if (errElementInfo != null)
                                {
                                    err.ErrorLocateInfo = errElementInfo;
                                }
                            }
                            catch (System.Exception e)
                            {
                                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                            }

                            err.Rule = rule;
                            err.LayerName = origClassName0;
                            try
                            {
                                OriginClass = fcContainer.get_ClassByID(topoErrFeat.OriginClassID);
                                origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                                err.LayerName = origClassName0;
                            }
                            catch (System.Exception e)
                            {
                                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                            }
                            try
                            {
                                destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;
                                err.RelatedLayerName = destClassName0;
                                // RelatedFeatures holds the destination OID as text, and failures
                                // here are swallowed.
                                err.RelatedFeatures = topoErrFeat.DestinationOID.ToString();
                            }
                            catch
                            {
                            }

                            err.Tag = topoErrFeat;
                            err.ExtendedAttribute = topoErrFeat;

                            // ErrorFeatureBSM is still filled from the BSM field, even though
                            // ErrorOldOID came from OldOID.
                            SetErrorBSMValue(m_feature, ref err);
                            // The description comes from the rule itself, which receives both
                            // classes, both OIDs and the record built so far.
                            errorDescription = rule.GetErrorDescription(OriginClass, topoErrFeat.OriginOID, DestinationClass, topoErrFeat.DestinationOID, err);
                            err.ErrorDescription = errorDescription;
                            results.Add(err);

                            topoErrFeat = enumTopoErrFeat.Next();
                            if (resultCursor != null)
                            {
                                if (Marshal.IsComObject(resultCursor)) Marshal.ReleaseComObject(resultCursor);
                            }
                            resultCursor = null;
                        }
                    }
                    topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                }
            }
        }

        public void SetErrorBSMValue(ESRI.ArcGIS.Geodatabase.IFeature feature, ref CheckError error)
        {
            // -1 stands for "no value". A missing feature (a gap has none), a missing BSM field,
            // a failed read or a null BSM leaves ErrorFeatureBSM unchanged, and a stored BSM of -1
            // is treated the same way. A BSM of 1052 is stored as "1052".
            object value = -1;

            int index = feature == null ? -1 : feature.Fields.FindField("BSM");
            if (index < 0)
            {
                value = -1;
            }
            else
            {
                try
                {
                    value = feature.get_Value(index);
                }
                catch
                {
                    value = -1;
                }
            }
            // The DBNull test runs first, so Convert.ToInt32 is never asked to convert a null
            // field value.
            if (value == System.DBNull.Value || Convert.ToInt32(value)==-1)
            {
                return;
            }
            error.ErrorFeatureBSM = value.ToString();
        }



        /// <summary>
        /// 获取拓扑错误要素几何信息
        /// </summary>
        /// <param name="pTopErrFeature">topoErrFeat中的ITopologyErrorFeature</param>
        /// <returns>错误定位对象</returns>
        private ErrorLocation GetErrorLocationByTopError(ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature pTopErrFeature)
        {
            try
            {
                ErrorLocation errorLoc = null;
                // Turns the error shape into coordinate strings or an envelope list: a point gives
                // one "x,y" entry, e.g. (500.5, 3000) gives "500.5,3000", and a multipoint gives
                // one entry per point in collection order.
                if (pTopErrFeature.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint)
                {
                    errorLoc = new ErrorLocation();
                    errorLoc.LocationPoints = new List<string>();
                    ESRI.ArcGIS.Geometry.IPoint point = (((ESRI.ArcGIS.Geodatabase.IFeature)pTopErrFeature).Shape as ESRI.ArcGIS.Geometry.IPoint);
                    errorLoc.LocationPoints.Add(string.Format("{0},{1}", point.X, point.Y));
                }
                else if (pTopErrFeature.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryMultipoint)
                {
                    errorLoc = new ErrorLocation();
                    errorLoc.LocationPoints = new List<string>();
                    ESRI.ArcGIS.Geometry.IPointCollection pointCollection = (((ESRI.ArcGIS.Geodatabase.IFeature)pTopErrFeature).Shape as ESRI.ArcGIS.Geometry.IPointCollection);
                    ESRI.ArcGIS.Geometry.IPoint point = null;
                    for (int i = 0; i < pointCollection.PointCount; i++)
                    {
                        point = pointCollection.get_Point(i);
                        errorLoc.LocationPoints.Add(string.Format("{0},{1}", point.X, point.Y));
                    }
                }
                else if (pTopErrFeature.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline)
                {
                    errorLoc = new ErrorLocation();
                    ESRI.ArcGIS.Geometry.IPolyline polyline = (((ESRI.ArcGIS.Geodatabase.IFeature)pTopErrFeature).Shape as ESRI.ArcGIS.Geometry.IPolyline);
                    //判断是不是点
                    if (polyline.Length < 0.01)
                    {
                        // A line shorter than 0.01 is buffered by twice its length and that
                        // buffer's envelope is used, so a line of length 0.004 is widened by 0.008
                        // on each side, giving a box larger than the line's own nearly flat
                        // envelope.
                        ESRI.ArcGIS.Geometry.ITopologicalOperator topOperator = polyline as ESRI.ArcGIS.Geometry.ITopologicalOperator;
                        ESRI.ArcGIS.Geometry.IGeometry ageo = topOperator.Buffer(polyline.Length * 2);
                        errorLoc.LocationEnv = CommonUtil.ConvertEnvelopeToLst(ageo.Envelope);
                    }
                    else
                    {
                        errorLoc.LocationEnv = CommonUtil.ConvertEnvelopeToLst(polyline.Envelope);
                    }
                }
                else if (pTopErrFeature.ShapeType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
                {
                    errorLoc = new ErrorLocation();
                    // Polygon vertices go into LocationPoint4Polygon in the order the point
                    // collection returns them, one "x,y" string each.
                    errorLoc.LocationPoint4Polygon = new List<string>();
                    ESRI.ArcGIS.Geometry.IPointCollection pointCollection = (((ESRI.ArcGIS.Geodatabase.IFeature)pTopErrFeature).Shape as ESRI.ArcGIS.Geometry.IPointCollection);
                    ESRI.ArcGIS.Geometry.IPoint point = null;
                    for (int i = 0; i < pointCollection.PointCount; i++)
                    {
                        point = pointCollection.get_Point(i);
                        errorLoc.LocationPoint4Polygon.Add(string.Format("{0},{1}", point.X, point.Y));
                    }
                }
                else
                {
                    // Any other geometry type falls back to the feature's extent; if the error
                    // object is not an IFeature, null is returned.
                    ESRI.ArcGIS.Geodatabase.IFeature feat = pTopErrFeature as ESRI.ArcGIS.Geodatabase.IFeature;
                    if (feat != null)
                    {
                        errorLoc = new ErrorLocation();
                        errorLoc.LocationEnv = CommonUtil.ConvertEnvelopeToLst(feat.Extent);
                    }
                }
                return errorLoc;

            }
            catch (System.Exception e)
            {
                // Any exception while reading the shape or building the strings is logged and null
                // is returned.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
        }
        /// <summary>
        /// 获取拓扑错误要素几何信息
        /// </summary>
        /// <param name="pTopErrFeature">topoErrFeat中的ITopologyErrorFeature</param>
        /// <returns>错误定位信息</returns>
        private ErrorLoactionInfo GetErrorLocationInfoByTopError(ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature pTopErrFeature)
        {
            try
            {
                // The info object is created before the shape check, so a geometry other than
                // point, polygon or polyline still returns an info with a null Element and
                // ElementType at its default.
                ErrorLoactionInfo errorLoc = new ErrorLoactionInfo();
                ESRI.ArcGIS.Carto.IElement pElement = null;
                ESRI.ArcGIS.Geodatabase.IFeature feat = pTopErrFeature as ESRI.ArcGIS.Geodatabase.IFeature;
                // A null argument or an object that is not an IFeature leaves feat null; the
                // resulting exception is logged and null is returned.
                switch (feat.Shape.GeometryType)
                {
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint:
                        pElement = new ESRI.ArcGIS.Carto.MarkerElementClass();
                        pElement.Geometry = feat.Shape;
                        errorLoc.ElementType = enumElementType.MarkerElement;
                        break;
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                        pElement = new ESRI.ArcGIS.Carto.PolygonElementClass();
                        pElement.Geometry = feat.Shape;
                        errorLoc.ElementType = enumElementType.PolygonElement;
                        break;
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                        pElement = new ESRI.ArcGIS.Carto.LineElementClass();
                        pElement.Geometry = feat.Shape;
                        errorLoc.ElementType = enumElementType.LineElement;
                        break;
                    default:
                        break;
                }
                // The spatial reference is the application-wide CheckPrjInfo when one is set,
                // otherwise the error shape's own reference.
                if (Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CheckPrjInfo == null)
                {
                    errorLoc.SpatialReference = feat.Shape.SpatialReference;
                }
                else
                {
                    errorLoc.SpatialReference = Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CheckPrjInfo;
                }
                errorLoc.Element = pElement;
                return errorLoc;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
        }
        /// <summary>
        /// 获取拓扑错误要素几何信息
        /// </summary>
        /// <param name="pTopErrFeature">topoErrFeat中的ITopologyErrorFeature</param>
        /// <returns>错误定位信息</returns>
        private ErrorLoactionInfo GetErrorLocationInfoByTopError(ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature pTopErrFeature, ESRI.ArcGIS.Geometry.ISpatialReference spatialRef)
        {
            try
            {
                ErrorLoactionInfo errorLoc = new ErrorLoactionInfo();
                ESRI.ArcGIS.Carto.IElement pElement = null;
                ESRI.ArcGIS.Geodatabase.IFeature feat = pTopErrFeature as ESRI.ArcGIS.Geodatabase.IFeature;
                switch (feat.Shape.GeometryType)
                {
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint:
                        pElement = new ESRI.ArcGIS.Carto.MarkerElementClass();
                        pElement.Geometry = feat.Shape;
                        errorLoc.ElementType = enumElementType.MarkerElement;
                        break;
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon:
                        pElement = new ESRI.ArcGIS.Carto.PolygonElementClass();
                        pElement.Geometry = feat.Shape;
                        errorLoc.ElementType = enumElementType.PolygonElement;
                        break;
                    case ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline:
                        pElement = new ESRI.ArcGIS.Carto.LineElementClass();
                        pElement.Geometry = feat.Shape;
                        errorLoc.ElementType = enumElementType.LineElement;
                        break;
                    default:
                        break;
                }
                errorLoc.Element = pElement;
                // This overload always uses the caller's reference and ignores CheckPrjInfo.
                errorLoc.SpatialReference = spatialRef;
                return errorLoc;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
        }
        /// <summary>
        /// 获取拓扑错误要素
        /// </summary>
        /// <param name="topology">拓扑</param>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <param name="rule">业务规则</param>
        /// <param name="ruleFlag">业务规则标识</param>
        /// <param name="results">检查结果差错集合</param>
        public void GetTopoErrorFeature2(ESRI.ArcGIS.Geodatabase.ITopology topology, ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType, IRule rule, string ruleFlag, ref List<CheckError> results)
        {

            // ruleFlag is recomputed for both relation rule bases, but the selection below matches
            // the rule type only and takes the first rule of that type.
            if (rule is RelationLayerTopologyRuleBase)
            {
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            if (rule is Rules.RelationLayerTopologyRuleBase2)
            {
                ruleFlag = CommonUtil.GetRelationClassName((RuleBase)rule);
            }
            // Unlike the other collectors, results is not cleared here, so errors are appended to
            // whatever the list already holds.
            ESRI.ArcGIS.Geodatabase.IGeoDataset geoDataset = topology as ESRI.ArcGIS.Geodatabase.IGeoDataset;
            ESRI.ArcGIS.Geodatabase.IFeatureClassContainer fcContainer = topology as ESRI.ArcGIS.Geodatabase.IFeatureClassContainer;

            ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer trContainer = topology as ESRI.ArcGIS.Geodatabase.ITopologyRuleContainer;
            ESRI.ArcGIS.Geodatabase.IEnumRule enumRule = trContainer.Rules;
            enumRule.Reset();
            ESRI.ArcGIS.Geodatabase.ITopologyRule topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
            // With no rules in the topology, a bare rule of the requested type is used for the
            // error query.
            if (topoRule == null)
            {
                topoRule = new ESRI.ArcGIS.Geodatabase.TopologyRuleClass();
                topoRule.TopologyRuleType = topoRuleType;
            }
            else
            {
                while (topoRule != null)
                {
                    if (topoRule.TopologyRuleType == topoRuleType)
                    {
                        break;
                    }
                    topoRule = (enumRule.Next() as ESRI.ArcGIS.Geodatabase.ITopologyRule);
                }
            }


            if (topoRule == null)
            {
                return;
            }
            ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer errFeatContainer = topology as ESRI.ArcGIS.Geodatabase.IErrorFeatureContainer;
            ESRI.ArcGIS.Geodatabase.IEnumTopologyErrorFeature enumTopoErrFeat;

            try
            {
                // Errors only, no exceptions, over the full extent; a failing query is logged and
                // nothing is appended.
                enumTopoErrFeat = errFeatContainer.get_ErrorFeatures(geoDataset.SpatialReference, topoRule, geoDataset.Extent, true, false);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return;
            }

            ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature topoErrFeat;
            topoErrFeat = enumTopoErrFeat.Next();
            if (topoErrFeat == null)
            {

                return;
            }
            ESRI.ArcGIS.Geodatabase.IFeatureClass OriginClass = fcContainer.get_ClassByID(topoRule.OriginClassID);
            ESRI.ArcGIS.Geodatabase.IFeatureClass DestinationClass = fcContainer.get_ClassByID(topoRule.DestinationClassID);

            string origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
            string destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;

            CheckError err = null;
            string errorDescription = "";

            ESRI.ArcGIS.Geodatabase.IGeoDatabaseBridge pGeoDB = new ESRI.ArcGIS.Geodatabase.GeoDatabaseHelperClass();
            int[] minIDs = null;
            while (topoErrFeat != null)
            {
                ESRI.ArcGIS.Geodatabase.IFeatureCursor resultCursor = null;
                err = new CheckError();
                err.ErrorFeatureOID = topoErrFeat.OriginOID;
                try
                {
                    minIDs = new int[1];
                    minIDs[0] = topoErrFeat.OriginOID;
                    resultCursor = pGeoDB.GetFeatures(OriginClass, ref minIDs, true);
                    ESRI.ArcGIS.Geodatabase.IFeature m_feature = resultCursor.NextFeature();

                    // The BSM index is looked up on each fetched feature; a null BSM gives
                    // ErrorOldOID -1. A missing feature throws, is logged and leaves ErrorOldOID
                    // unset, and the cursor is released inside this try.
                    int oidIndex = m_feature.Fields.FindField("BSM");

                    if (oidIndex != -1)
                    {
                        object bsmvalue = m_feature.get_Value(oidIndex);
                        err.ErrorOldOID = bsmvalue == System.DBNull.Value ? -1 : Convert.ToInt32(bsmvalue);
                    }


                    SetErrorExtentKeyValue(ref err, m_feature);
                    Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.ReleaseComObject(resultCursor);
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }

                err.Rule = rule;
                err.LayerName = origClassName0;
                try
                {
                    // OriginClass follows the class each error reports and is used by the next
                    // pass's fetch.
                    OriginClass = fcContainer.get_ClassByID(topoErrFeat.OriginClassID);
                    origClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)OriginClass).Name;
                    err.LayerName = origClassName0;
                }
                catch (System.Exception e)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                }
                try
                {
                    // The destination side records the class name and the destination feature's
                    // BSM text through CommonUtil.GetStringValue, reusing the resultCursor
                    // variable for this second fetch. Any failure here is swallowed and leaves the
                    // remaining fields unset.
                    destClassName0 = ((ESRI.ArcGIS.Geodatabase.IDataset)DestinationClass).Name;
                    err.RelatedLayerName = destClassName0;

                    minIDs = new int[1];
                    minIDs[0] = topoErrFeat.DestinationOID;
                    resultCursor = pGeoDB.GetFeatures(DestinationClass, ref minIDs, true);
                    ESRI.ArcGIS.Geodatabase.IFeature m_feature = resultCursor.NextFeature();

                    int bsmindex = m_feature.Fields.FindField("BSM");
                    if (bsmindex != -1)
                    {
                        err.RelatedFeatures = Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.GetStringValue(m_feature.get_Value(bsmindex));
                    }
                    Valralia.ADF.GIS.CheckerCore.Utility.CommonUtil.ReleaseComObject(resultCursor);
                }
                catch
                {
                }

                if (topoErrFeat != null)
                {
                    // The location info is built after both fetches and outside their try blocks,
                    // from the error feature's own shape.
                    err.ErrorLocateInfo = GetErrorLocationInfoByTopError(topoErrFeat);
                }
                err.Tag = topoErrFeat;
                err.ExtendedAttribute = topoErrFeat;
                if (topoErrFeat.OriginClassID == 0)
                {
                    // Both texts use the destination class name resolved from the topology, unlike
                    // the Ex and Custom variants, which take it from the caller.
                    errorDescription = "图层[" + destClassName0 + "]的要素标识码为[" + err.RelatedFeatures + "]存在图形拓扑错误：" + rule.AliasName;
                }
                else
                {
                    errorDescription = "待检图层[" + origClassName0 + "]（参照检查图层[" + destClassName0 + "]）]的源要素标识码为[" + err.ErrorOldOID + "]存在图形拓扑错误：" + rule.AliasName;
                }

                err.ErrorDescription = errorDescription;
                results.Add(err);

                topoErrFeat = enumTopoErrFeat.Next();
            }
        }

        /// <summary>
        /// 拓扑规则检查类型转换成中文文本 
        /// </summary>
        /// <param name="topoRuleType">拓扑规则类型</param>
        /// <returns>检查类型中文描述</returns>
        private string getTopologyRuleString(ESRI.ArcGIS.Geodatabase.esriTopologyRuleType topoRuleType)
        {
            // Returns the alias held by TopologyUtility for the rule type, or an empty string when
            // it has no description for that type.
            TopoRuleTypeDes tmpTopoDes = TopologyUtility.GetTopoRuleDes(topoRuleType);

            if (tmpTopoDes != null)
            {
                return tmpTopoDes.AliasName;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 设置拓扑错误扩展属性
        /// </summary>
        /// <param name="errObj">差错记录</param>
        /// <param name="feat">参照要素</param>
        public void SetErrorExtentKeyValue(ref CheckError errObj, ESRI.ArcGIS.Geodatabase.IFeature feat)
        {
            // Copies the GB field into ExtentKey and the NAME field into ExtentValue: GB 110000
            // gives ExtentKey "110000", a null value gives "", a missing field leaves the property
            // unchanged, and a null feature or record does nothing. Exceptions are logged.
            string key = "GB";
            string value = "NAME";

            try
            {
                if (feat != null && errObj != null)
                {
                    int keyField = feat.Fields.FindField(key);
                    int valueField = feat.Fields.FindField(value);
                    if (keyField != -1)
                    {
                        object vTemp = feat.get_Value(keyField);
                        errObj.ExtentKey = (vTemp == System.DBNull.Value) ? "" : Convert.ToString(vTemp);
                    }

                    if (valueField != -1)
                    {
                        object vTemp = feat.get_Value(valueField);
                        errObj.ExtentValue = (vTemp == System.DBNull.Value) ? "" : Convert.ToString(vTemp);
                    }
                }
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
        }

        /// <summary>
        /// 指定的拓扑是否错误要素
        /// </summary>
        /// <param name="feature">拓扑错误要素</param>
        /// <param name="featureClass">拓扑检查图层</param>
        /// <param name="tolerance">错误范围</param>
        /// <returns>值为True时为错误要素，False时为无效错误要素</returns>
        private bool IsErrorFeature(ESRI.ArcGIS.Geodatabase.ITopologyErrorFeature feature, ESRI.ArcGIS.Geodatabase.IFeatureClass featureClass, double tolerance)
        {
            // false is also the answer after any exception, so a check that fails makes
            // GetTopoErrorFeatureCustom drop the error.
            bool ok = false;
            try
            {
                ESRI.ArcGIS.Geometry.ITopologicalOperator topoOp = (feature as ESRI.ArcGIS.Geodatabase.IFeature).Shape as ESRI.ArcGIS.Geometry.ITopologicalOperator;
                // The error shape grows by the tolerance in every direction; a tolerance of 0.5
                // turns a point error into a disc of radius 0.5.
                ESRI.ArcGIS.Geometry.IGeometry geo = topoOp.Buffer(tolerance);

                //空间查询相交要素
                ESRI.ArcGIS.Geodatabase.ISpatialFilter spatialFilter = new ESRI.ArcGIS.Geodatabase.SpatialFilterClass();
                spatialFilter.Geometry = geo;
                spatialFilter.GeometryField = featureClass.ShapeFieldName;
                // Every class feature intersecting the buffer is visited through a recycling
                // cursor on the class's shape field.
                spatialFilter.SpatialRel = ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum.esriSpatialRelIntersects;
                ESRI.ArcGIS.Geodatabase.IFeatureCursor cursor = featureClass.Search(spatialFilter, true);
                ESRI.ArcGIS.Geodatabase.IFeature tempFeature = cursor.NextFeature();
                while (tempFeature != null)
                {
                    //与自身要素不比较相交情况 
                    if (feature.OriginOID == tempFeature.OID)
                    {
                        // The error's own origin feature is skipped; the first other feature found
                        // makes it a real error: origin OID 15 with hits 15 and 22 returns true,
                        // while hit 15 alone returns false.
                        tempFeature = cursor.NextFeature();
                        continue;
                    }
                    //获取不为自身要素的相交区域
                    ok = true;
                    break;
                }
                // The cursor and the feature last read are released through CommonUtil before
                // returning.
                CommonUtil.ReleaseComObject(tempFeature);
                CommonUtil.ReleaseComObject(cursor);
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            return ok;
        }

        /// <summary>
        /// 移除拓扑
        /// </summary>
        /// <param name="topology">拓扑类</param>
        /// <returns>成功返回True</returns>
        public bool DeleteTopology(ESRI.ArcGIS.Geodatabase.ITopology topology)
        {
            try
            {
                // false covers an object that is not an IDataset, a topology whose CanDelete is
                // false, and a failed Delete, which is logged. No schema lock is requested here,
                // unlike in CreateTopology.
                ESRI.ArcGIS.Geodatabase.IDataset topoDataset = topology as ESRI.ArcGIS.Geodatabase.IDataset;
                if (topoDataset != null && topoDataset.CanDelete())
                {
                    topoDataset.Delete();
                    return true;
                }
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }

            return false;
        }

        /// <summary>
        /// 判断数据库中是否创建拓扑
        /// </summary>
        /// <param name="pFeatureDataset">要素类目</param>
        /// <returns>存在拓扑返回True</returns>
        public bool IsTopologyExists(ESRI.ArcGIS.Geodatabase.IFeatureDataset pFeatureDataset)
        {
            // true when the dataset holds at least one topology; a dataset that is not a topology
            // container, or one with none, gives false. There is no try here, so exceptions reach
            // the caller.
            ESRI.ArcGIS.Geodatabase.ITopologyContainer pTopoCon = pFeatureDataset as ESRI.ArcGIS.Geodatabase.ITopologyContainer;
            if (pTopoCon == null)
            {
                return false;
            }
            if (pTopoCon.TopologyCount <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 获取图层上存在的拓扑
        /// </summary>
        /// <param name="pFeatureDataset">要素类目</param>
        /// <param name="strTopoName">拓扑名称</param>
        /// <returns>返回获取的拓扑</returns>
        public ESRI.ArcGIS.Geodatabase.ITopology getExistTopology(ESRI.ArcGIS.Geodatabase.IFeatureDataset pFeatureDataset, string strTopoName)
        {
            try
            {
                ESRI.ArcGIS.Geodatabase.ITopology pTopo = null;
                ESRI.ArcGIS.Geodatabase.ITopologyContainer pTopoCon = pFeatureDataset as ESRI.ArcGIS.Geodatabase.ITopologyContainer;
                // Any failure of the lookup, including a dataset that is not a topology container,
                // is logged and gives null.
                pTopo = pTopoCon.get_TopologyByName(strTopoName);
                return pTopo;
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }

        }

        /// <summary>
        /// 删除分区数据库中所有拓扑
        /// </summary>
        /// <param name="pFeatDataset">要素类目</param>
        public void DeleteAllTopologies(ESRI.ArcGIS.Geodatabase.IFeatureDataset pFeatDataset)
        {
            ESRI.ArcGIS.Geodatabase.ITopologyContainer pTopoCon = pFeatDataset as ESRI.ArcGIS.Geodatabase.ITopologyContainer;
            // Nothing is done for a dataset without topologies.
            int ntopoIndex = pTopoCon.TopologyCount;
            if (ntopoIndex == 0)
            {
                return;
            }

            ESRI.ArcGIS.Geodatabase.ITopology pTopo = null;
            // Deletes from the last index down so the indices still to visit stay valid; a failed
            // delete is logged inside DeleteTopology, the loop goes on, and the caller gets no
            // result telling whether every topology went.
            for (int i = ntopoIndex - 1; i >= 0; --i)
            {
                pTopo = pTopoCon.get_Topology(i);
                DeleteTopology(pTopo);
            }
        }

        /// <summary>
        /// 图层名转为中文名
        /// </summary>
        /// <param name="key">图层名称</param>
        /// <returns>中文名称</returns>
        protected string TranslateLayerName(string key)
        {
            string name = key;
            // The dictionary is rebuilt on every call. Keys must stay distinct, since
            // Dictionary.Add throws on a duplicate and every call would then fail; several codes
            // share one name, such as XZQ and XZQGJ, or DLTB and DLTBGJ.
            Dictionary<string, string> wordDic = new Dictionary<string, string>();

            wordDic.Add("XZQ", "行政区");
            wordDic.Add("XZQJX", "行政区界线");
            wordDic.Add("XZZJ", "行政注记");
            wordDic.Add("JBNTBHQ", "基本农田保护区");
            wordDic.Add("JBNTBHPK", "基本农田保护片块");
            wordDic.Add("JBNTBHTB", "基本农田保护图斑");
            wordDic.Add("JBNTZJ", "基本农田注记");
            wordDic.Add("JZ", "界桩");
            wordDic.Add("BHJX", "保护界线");
            wordDic.Add("BHJXZJ", "保护界线注记");
            wordDic.Add("JBNTBZP", "基本农田标志牌");
            wordDic.Add("JBNTBZPZJ", "基本农田标志牌注记");
            wordDic.Add("JBNTBHPKZR", "基本农田保护片块责任扩展表");
            wordDic.Add("JBNTBHTBZL", "基本农田保护图斑质量扩展表");
            wordDic.Add("JBNTBHTBZR", "基本农田保护图斑责任扩展表");
            wordDic.Add("JBNTXZDJB", "基本农田现状登记表");
            wordDic.Add("JBNTHRHC", "基本农田划入划出");
            wordDic.Add("JBNTHRHCZJ", "基本农田划入划出注记");
            wordDic.Add("DLTB", "地类图斑");
            wordDic.Add("GHJBNTTZ", "规划基本农田调整");
            wordDic.Add("XZQGJ", "行政区");

            //增量库图层中英文对照
            wordDic.Add("DLTBGJ", "地类图斑");
            wordDic.Add("DGX", "等高线");
            wordDic.Add("GCZJD", "高程注记点");
            wordDic.Add("XZDW", "线状地物");
            wordDic.Add("LXDW", "零星地物");
            wordDic.Add("TDLYYSZJ", "土地利用要素注记");

            // Matching upper-cases both sides, so "dltb" gives "地类图斑", and an unknown code such as
            // "ABC" comes back unchanged.
            foreach (string vKey in wordDic.Keys)
            {
                if (vKey.ToUpper().Equals(key.ToUpper()))
                {
                    name = wordDic[vKey];
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// 字段名字转化为中文
        /// </summary>
        /// <param name="key">字段名词</param>
        /// <returns>中文名词</returns>
        protected string TranslateFieldName(string key)
        {
            string name = key;
            try
            {
                // Aliases are read from Template\Tasks.mdb under the application's startup folder,
                // through a new Access connection on each call.
                IDBHelper dbHelper = new AccessDBHelper();
                dbHelper.DBPath = Application.StartupPath + "\\Template\\Tasks.mdb";
                dbHelper.connect();
                // Takes the first Field_alias whose Field_name equals the key. Single quotes are
                // doubled so a key such as O'X becomes O''X inside the literal, and a null key
                // searches for an empty name.
                string sql = string.Format("Select top 1 Field_alias from DICLAYERFIELD where Field_name='{0}'", (key ?? string.Empty).Replace("'", "''"));

                // Any failure while connecting, querying or converting the result is logged and
                // the key is returned unchanged.
                name = dbHelper.QueryScalar(sql).ToString();
            }
            catch (System.Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return key;
            }

            return name;
        }



    }
}
