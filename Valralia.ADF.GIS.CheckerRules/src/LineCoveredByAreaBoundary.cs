/*
 * Checks that each line feature lies on a polygon boundary by building a geodatabase topology with
 * this rule, reading its errors into results and then deleting the topology dataset. When both
 * comparison fields are set, an extra attribute pass runs on the lines that had no topology error.
 * It first intersects the line and polygon classes with the Intersect tool to pair each line with
 * one polygon. Each pair whose two field values differ as text becomes another error. Execute
 * keeps the order base.Execute, BuildTopology, reading topology errors, the attribute pass and
 * DeleteTopoDataset, and its exception path also deletes the topology dataset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesGDB;

using Valralia.ADF.MIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 线要素必须被多边形要素的边界覆盖
    /// </summary>
    [Serializable]
    public class LineCoveredByAreaBoundary : RelationLayerTopologyRuleBase
    {
        #region 属性字段变量
        /// <summary>
        /// Field on the line layer that is compared with _targetCheckField on the polygon layer;
        /// the attribute pass runs only when both are non-null.
        /// </summary>
        private CheckField _sourceCheckField;
        private CheckField _targetCheckField;
        #endregion

        #region 属性
        /// <summary>
        /// 设置图层进行属性比较对象
        /// </summary>
        [Category("参数")]
        [Description("需要进行属性比较的源图层字段")]
        [DisplayName("源检查图层的属性比较字段")]
        public CheckField SourceCheckField
        {
            get
            {
                return _sourceCheckField;
            }
            set
            {
                _sourceCheckField = value;
            }
        }

        /// <summary>
        /// 设置图层进行属性比较对象
        /// </summary>
        [Description("需要进行属性比较的参照图形字段")]
        [DisplayName("参照检查图层的属性比较字段")]
        [Category("参数")]
        public CheckField TargetCheckField
        {
            get
            {
                return _targetCheckField;
            }
            set
            {
                _targetCheckField = value;
            }
        }
        #endregion

        #region 构造函数
        public LineCoveredByAreaBoundary()
        {
            this.AliasName = "线要素必须被多边形要素的边界覆盖";
            this.Name = "LineCoveredByAreaBoundary";
            this.helpString = "线要素必须被多边形要素的边界覆盖。例如，城市的内部道路至少一侧有地块多边形边界。违反规则的地方产生线错误，修正的方法是删除错误的线，或编辑多边形。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;
        }
        #endregion

        #region IRule 成员函数
        /// <summary>
        /// 功能：检查参数合法性
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            // An exception while reading OriginClass or DestinationClass, such as when either is
            // not set, is reported as missing parameters and returns false.
            try
            {
                if (!base.CheckParaValid()) return false;

                //检查OriginClass是否为线图层
                if (this.OriginClass.FeatureLayerType != enumFeatureLayerType.FTLine)
                {
                    AddLogMessage("待检数据集中参加拓扑的源图层：" + this.OriginClass.Name + "不是线图层，无法进行检查！");
                    return false;
                }
                //检查DestinationClass是否为面图层
                if (this.DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    AddLogMessage("待检数据集中参加拓扑的参照图层：" + this.DestinationClass.Name + "不是面图层，无法进行检查！");
                    return false;
                }
            }
            catch (Exception)
            {
                AddLogMessage("未设置检查参数");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 功能：执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }

                // The rule type is assigned again just before BuildTopology, so the topology uses
                // this rule even if the field changed after construction.
                this.topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;
                if (!this.BuildTopology())
                {
                    return false;
                }

                TopologyHelper helper = new TopologyHelper();
                string esriRuleType = GetRuleFlag();
                // results is passed by reference, so the helper can fill it with this rule's
                // topology errors before any attribute errors are appended.
                helper.GetTopoErrorFeature(currentTopology, this.topologyRuleType, this, esriRuleType, ref this.results);

                // At this point results holds only topology errors, so the lines handed to
                // ProcessAttrMatch are those the topology did not flag.
                if (_sourceCheckField != null && _targetCheckField != null)
                {
                    List<int> lineIdLst = new List<int>();
                    GetRightLineIDList(this.results, ref lineIdLst);
                    ProcessAttrMatch(lineIdLst, ref this.results);
                }

                if (!this.DeleteTopoDataset())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The failure path also deletes the topology dataset and returns false, including
                // when the Intersect step in ProcessAttrMatch throws.
                LogHelper.Error.Append(ex);
                AddLogMessage("未设置检查参数");
                DeleteTopoDataset();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the OIDs of origin features in the topology workspace, filtered by
        /// GetWhereClause, whose OID is not an ErrorFeatureOID in resultLst. For example, features
        /// 1 to 4 with errors on 2 and 4 give 1 and 3. Exceptions are logged and swallowed, which
        /// leaves lineIdLst holding whatever was gathered so far.
        /// </summary>
        private void GetRightLineIDList(List<CheckError> resultLst, ref List<int> lineIdLst)
        {
            try
            {
                List<int> wrongLineIdLst = new List<int>();
                foreach (CheckError error in resultLst)
                {
                    wrongLineIdLst.Add(error.ErrorFeatureOID);
                }

                IFeatureClass pFeatCls = this.OriginClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                IQueryFilter pFilter = null;
                string whereClause = null;
                if (!string.IsNullOrEmpty(whereClause = this.GetWhereClause(this, this.OriginClass.Name)))
                {
                    pFilter = new QueryFilterClass();
                    pFilter.WhereClause = whereClause;
                }
                // The cursor is recycling, so the feature object is reused on each NextFeature;
                // only its OID is copied out.
                IFeatureCursor pCursor = pFeatCls.Search(pFilter, true);
                IFeature feature = pCursor.NextFeature();
                while (feature != null)
                {
                    if (!wrongLineIdLst.Contains(feature.OID))
                    {
                        lineIdLst.Add(feature.OID);
                    }
                    feature = pCursor.NextFeature();
                }

                CommonUtil.ReleaseComObject(pCursor);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Adds an error for each passed line whose compare-field value differs from that of the
        /// polygon it intersects. If either field is missing from its class, both problems are
        /// logged and nothing is added. The Intersect output "AreaBoundary" in the topology
        /// workspace supplies the line-to-polygon pairs through its FID_ columns.
        /// </summary>
        private void ProcessAttrMatch(List<int> lineIdLst, ref List<CheckError> resultLst)
        {
            Hashtable lineAreaIdTable = new Hashtable();
            IFeatureClass pLineFeatCls = this.OriginClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            IFeatureClass pAreaFeatCls = this.DestinationClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            int lineCheckFieldIndex = pLineFeatCls.FindField(_sourceCheckField.Name);
            int areaCheckFieldIndex = pAreaFeatCls.FindField(_targetCheckField.Name);
            string lineMsg;
            if (lineCheckFieldIndex == -1)
            {
                lineMsg = string.Format("图层{0} 中的待检字段：{1}不存在", _sourceCheckField.CheckClassName, _sourceCheckField.Name);
                AddLogMessage(lineMsg);
            }
            string areaMsg;
            if (areaCheckFieldIndex == -1)
            {
                areaMsg = string.Format("图层{0} 中的待检字段：{1}不存在", _targetCheckField.CheckClassName, _targetCheckField.Name);
                AddLogMessage(areaMsg);
            }
            if (lineCheckFieldIndex == -1 || areaCheckFieldIndex == -1)
            {
                return;
            }

            // These dataset names serve as the Intersect inputs and also form the FID_<name>
            // columns read from its output.
            string lineCls = ((IDataset)pLineFeatCls).Name;
            string areaCls = ((IDataset)pAreaFeatCls).Name;
            IWorkspace pWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
            //求相交
            Geoprocessor geoprocessor = new Geoprocessor();
            geoprocessor.OverwriteOutput = true;
            // Setting the workspace lets the bare class names and the output name resolve inside
            // the topology workspace. OverwriteOutput replaces an "AreaBoundary" left by an
            // earlier run.
            geoprocessor.SetEnvironmentValue("workspace", pWorkspace.PathName);

            Intersect intersectArg = new Intersect();
            // Using the topology tolerance as the cluster tolerance makes geometry within that
            // distance count as intersecting.
            intersectArg.cluster_tolerance = this.topologyTolerance;
            string strInFeatures = lineCls + ";" + areaCls;
            string outputFeatureclass = "AreaBoundary";
            intersectArg.in_features = strInFeatures;
            intersectArg.out_feature_class = outputFeatureclass;
            intersectArg.join_attributes = "ALL";
            // LINE output keeps only linear overlaps between lines and polygons, so a line that
            // merely touches a polygon at a point is not paired with it.
            intersectArg.output_type = "LINE";
            geoprocessor.Execute(intersectArg, null);
            string strMsg = "";
            bool succeeded = true;
            // Failure is detected by any message containing "ERROR", in any case. The check then
            // fails with that message.
            for (int i = 0; i < geoprocessor.MessageCount; i++)
            {
                strMsg = geoprocessor.GetMessage(i);
                if (strMsg.ToUpper().IndexOf("ERROR") >= 0)
                {
                    succeeded = false;
                    break;
                }
            }
            if (!succeeded)
            {
                // The exception carries the first error message found and propagates to Execute's
                // catch block.
                throw new Exception(strMsg);
            }

            if (succeeded)
            {
                //产生线FID和面FID对应的表
                IFeatureClass pFeatCls = (pWorkspace as IFeatureWorkspace).OpenFeatureClass(outputFeatureclass);
                // join_attributes "ALL" makes Intersect add FID_ columns holding the source OIDs
                // of each line and polygon.
                int orginFieldIndex = pFeatCls.Fields.FindField("FID_" + lineCls);
                int targetFeatureIndex = pFeatCls.Fields.FindField("FID_" + areaCls);
                IQueryFilter pFilter = null;
                string whereClause = null;
                if (!string.IsNullOrEmpty(whereClause = this.GetWhereClause(this, (pFeatCls as IDataset).Name)))
                {
                    pFilter = new QueryFilterClass();
                    pFilter.WhereClause = whereClause;
                }
                IFeatureCursor pCursor = pFeatCls.Search(pFilter, true);
                IFeature feature = pCursor.NextFeature();
                while (feature != null)
                {
                    int lineCalsID = Convert.ToInt32(feature.get_Value(orginFieldIndex));
                    int areaClsID = Convert.ToInt32(feature.get_Value(targetFeatureIndex));
                    if (!lineAreaIdTable.ContainsKey(lineCalsID))
                    {
                        lineAreaIdTable.Add(lineCalsID, areaClsID);
                    }
                    feature = pCursor.NextFeature();
                }
            }
            // 根据属性比较条件过滤错误要素
            int checkAreaId = 0;
            IFeature pLineFeature = null;
            IFeature pAreaFeature = null;
            // Read by FindOIDFromTopLayer to report the line's original OID instead of its OID in
            // the topology workspace.
            int oldOIDIndex = pLineFeatCls.FindField("OldOID");
            foreach (int lineId in lineIdLst)
            {
                // Lines with no Intersect row are skipped, so they produce no attribute error.
                if (lineAreaIdTable.ContainsKey(lineId))
                {
                    checkAreaId = int.Parse(lineAreaIdTable[lineId].ToString());

                    pLineFeature = pLineFeatCls.GetFeature(lineId);
                    pAreaFeature = pAreaFeatCls.GetFeature(checkAreaId);
                    // The values are compared as strings, so "1" and "01" count as a mismatch. A
                    // null value converts to an empty string, so two nulls match.
                    if (
                        string.Compare(pLineFeature.get_Value(lineCheckFieldIndex).ToString(),
                        pAreaFeature.get_Value(areaCheckFieldIndex).ToString()) != 0)
                    {
                        CheckError newError = new CheckError();
                        newError.ErrorFeatureOID = lineId;
                        newError.ErrorOldOID = FindOIDFromTopLayer(lineId, pLineFeature, oldOIDIndex);
                        string str1 = string.Format("图层{0}的要素：{1} 字段{2}的值与图层{3} 中要素：{4}的字段{5} 的要素属性不匹配。",
                            _sourceCheckField.CheckClassName, lineId, _sourceCheckField.Name,
                            _targetCheckField.CheckClassName, checkAreaId, _targetCheckField.Name);
                        ///验证图层，是否有标识码字段
                        int fieldIndex_firstLayer = pLineFeature.Fields.FindField("BSM");
                        // When both features have a BSM field, the message is rewritten around the
                        // two BSM values and the line's BSM is stored on the error.
                        int fieldIndex_targetLayer = pAreaFeature.Fields.FindField("BSM");
                        if (fieldIndex_firstLayer >= 0 && fieldIndex_targetLayer >= 0)
                        {
                            string fieldValue_first = pLineFeature.get_Value(fieldIndex_firstLayer).ToString();
                            string fieldValue_target = pAreaFeature.get_Value(fieldIndex_targetLayer).ToString();
                            str1 = string.Format("{0}({1})中标识码(BSM)为{2}的要素与{3}中标识码为{4}的要素边界不重合", TranslateLayerName(_sourceCheckField.CheckClassName), _sourceCheckField.CheckClassName, fieldValue_first, TranslateLayerName(_targetCheckField.CheckClassName), fieldValue_target);
                            newError.ErrorFeatureBSM = fieldValue_first;
                        }
                        //把这个错误要素放入
                        newError.ErrorDescription = str1;
                        newError.LayerName = _sourceCheckField.CheckClassName;
                        newError.RelatedLayerName = _targetCheckField.CheckClassName;
                        newError.Rule = this;
                        //更新错误范围
                        SetErrorExtentKeyValue(ref newError, pLineFeature);
                        resultLst.Add(newError);
                    }
                }
            }
        }
        /// <summary>
        /// 从拓扑图层要素中读取原始OID
        /// </summary>
        /// <param name="Oid"></param>
        /// <param name="pTopFeature"></param>
        /// <param name="oldIdIndex"></param>
        /// <returns></returns>
        private int FindOIDFromTopLayer(int Oid, IFeature pTopFeature, int oldIdIndex)
        {
            int oldOID = 0;
            oldOID = int.Parse(pTopFeature.get_Value(oldIdIndex).ToString());
            return oldOID;
        }
        #endregion
    }
}
