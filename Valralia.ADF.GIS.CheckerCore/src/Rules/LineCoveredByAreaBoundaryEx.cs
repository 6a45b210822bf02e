/*
 * Checks whether lines lie on polygon boundaries by means of a geodatabase topology.
 * CheckParaValid must run before Execute, because it gathers the source feature classes of the
 * selected polygon layers and Execute reads that list. Execute copies the line layer into the
 * topology workspace and merges the shapes of all polygon layers into one AreaUnion class. It then
 * builds a topology that holds the LineCoveredByAreaBoundary rule between the two, validates it
 * and collects the rule errors into results. When IsInBoundaryofPolygon is false the result is
 * inverted, so the lines that do lie on a boundary become the reported errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;

using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using System.Data;
using Valralia.Data.ArcGIS.Model;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class LineCoveredByAreaBoundaryEx : TopologyRuleBase
    {
         
        private CheckClass _lineClass = null;
        /// <summary>
        /// Its CheckClassList supplies the polygon layers; CheckParaValid drops any entry that is
        /// not a polygon layer or has no source feature class.
        /// </summary>
        private CheckDataset _lstPolygonDataset = null;
        /// <summary>
        /// 线是否在面的边界上
        /// </summary>
        private bool _isInBoundaryofPolygon = false;

        /// <summary>
        /// Semicolon-terminated list of the polygon layer names merged into the union layer, for
        /// example "A;B;". CopyFeature2UionLayer rebuilds it, and each inverted error receives it
        /// as RelatedLayerName.
        /// </summary>
        string _relLayer = string.Empty;

        /// <summary>
        /// Filled by CheckParaValid and read by CreateLayer and CopyFeature2UionLayer. It is not
        /// serialized, so it is null after deserialization until CheckParaValid runs again.
        /// </summary>
        [NonSerialized]
        private List<IFeatureClass> _polyFclsContainer = null;
        /// <summary>
        /// Set in Execute, then used both to add the rule and to read back that rule's errors.
        /// </summary>
        [NonSerialized]
        protected esriTopologyRuleType topologyRuleType;


        public LineCoveredByAreaBoundaryEx()
        {
            this.name = "LineCoveredByAreaBoundaryEx";
            this.category = "拓扑检查规则";
            this.aliasName = "线是否在面的边界上(或)";
        }

        #region properties 
        /// <summary>
        /// 线图层
        /// </summary>
        [DescriptionAttribute("输入线图层")]
        [DisplayName("线图层")]
        [CategoryAttribute("参数")]
        public CheckClass LineClass
        {
            get { return _lineClass; }
            set { _lineClass = value; }
        }

        /// <summary>
        /// 面图层集合
        /// </summary>
        [DescriptionAttribute("输入面图层集合")]
        [DisplayName("面图层集合")]
        [CategoryAttribute("参数")]
        public CheckDataset LstPolygonDataset
        {
            get { return _lstPolygonDataset; }
            set { _lstPolygonDataset = value; }
        }

        /// <summary>
        /// 线是否在面的边界上
        /// </summary>
        [DisplayName("线是否在面的边界上")]
        [CategoryAttribute("参数")]
        [DescriptionAttribute("线是否在面的边界上")]
        public bool IsInBoundaryofPolygon
        {
            get 
            { 
                return this._isInBoundaryofPolygon;
            }
            set
            {
                this._isInBoundaryofPolygon = value;
            }
        }
        #endregion
        /// <summary>
        /// Logs a reason and returns false when the base check fails, the line layer is missing or
        /// is not a line layer, the polygon dataset is empty, or no polygon layer yields a source
        /// feature class. Non-polygon entries are only logged and skipped.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            if (_lineClass == null)
            {
                AddLogMessage("请选择图层");
                return false;
            }
            if (_lineClass.FeatureLayerType != enumFeatureLayerType.FTLine)
            {
                AddLogMessage("待检查图层不是线图层，停止检查!");
                return false;
            }

            if (null == this._lstPolygonDataset ||
                this._lstPolygonDataset.CheckClassList.Count <= 0)
            {
                AddLogMessage("请选择面图层");
                return false;
            }

            // Recreated on every call so that validating more than once does not add the same
            // classes twice.
            _polyFclsContainer = new List<IFeatureClass>();

            IFeatureClass pFeatCls = null;
            CheckClass aPolyCheckCls = null;
            for (int i = 0; i < _lstPolygonDataset.CheckClassList.Count; i++)
            {
                aPolyCheckCls = _lstPolygonDataset.CheckClassList[i];
                // 非面图层则跳过
                if (aPolyCheckCls.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    this.AddLogMessage("图层[" + aPolyCheckCls.Name + "]不是面图层，将不会检查!");
                    continue;
                }

                // A null source feature class is skipped without a log message.
                pFeatCls = aPolyCheckCls.GetSourceFeatureClass();
                if (pFeatCls != null)
                {
                    this._polyFclsContainer.Add(pFeatCls);
                }
            }

            // 若没有有效的面图层，则结束检查
            if (_polyFclsContainer.Count == 0)
            {
                AddLogMessage("没有有效的面图层，停止检查!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }
            // ****步骤一：拷贝待检查图层到拓扑库
            if (InitTopologyData() == false)
            {
                AddLogMessage("拷贝数据到拓扑图层失败");
                return false;
            }
            // ****步骤二：创建面图层的联合图层********************/
            IFeatureDataset pTopDataset = null;
            IFeatureClass unionLayer = null;
            // Besides the union layer, this returns through pTopDataset the feature dataset that
            // the topology is created in, so it has to run before CreateTopology.
            if (!CopyFeature2UionLayer(ref pTopDataset, ref unionLayer))
            {
                AddLogMessage("合并面图层到临时图层失败");
                return false;
            }
            // ****步骤三：创建拓扑规则****************/
            topologyRuleType = esriTopologyRuleType.esriTRTLineCoveredByAreaBoundary;

            TopologyHelper topoHelper = new TopologyHelper();
            // 线程安全修改
            this.TopologyName = TopologyUtility.GetTopologyName(this);

            ITopology topology = topoHelper.CreateTopology(pTopDataset,
                this.TopologyName, this.topologyTolerance);
            if (null == topology)
            {
                AddLogMessage("创建拓扑失败!");
                return false;
            }

            // Uses the copy of the line layer that InitTopologyData made in the topology
            // workspace, so that both topology layers sit in the same feature dataset, as a
            // topology requires.
            IFeatureClass lineLayer = this._lineClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            if (topoHelper.AddTopoLayer(lineLayer, topology) == false)
            {
                this.AddLogMessage("添加拓扑图层失败!");
                return false;
            }

            if (topoHelper.AddTopoLayer(unionLayer, topology) == false)
            {
                this.AddLogMessage("添加拓扑图层失败!");
                return false;
            }

            if (false == topoHelper.AddTopoRule(topology, lineLayer, unionLayer, topologyRuleType, -1, -1))
            {
                this.AddLogMessage("添加拓扑规则失败!");
                return false;
            }

            // ****步骤五：拓扑检查
            if (null == topoHelper.ValidateTopology(topology))
            {
                this.AddLogMessage("验证拓扑失败!");
                return false;
            }

            // ****步骤六：获取错误要素
            string origLayerName = _lineClass.Name + TopologyUtility.GetTopLayerExtend() + ((IDataset)unionLayer).Name;
            topoHelper.GetTopoErrorFeature(topology, topologyRuleType, this, origLayerName, ref results);

            // Inverted mode. The topology errors are the lines that are not covered by a boundary,
            // so they are replaced by all remaining lines, which are the covered ones. Example:
            // for line features 1, 2 and 3 with an error only for 2, results ends up holding new
            // errors for 1 and 3.
            if (_isInBoundaryofPolygon == false)
            {
                List<CheckError> tempList = new List<CheckError>();
                tempList.AddRange(this.results);
                results.Clear();
                List<int> lstRightOID = new List<int>();
                // lineLayer is the topology-workspace copy, so these OIDs belong to the copy and
                // not to the source layer.
                GetRightLineIDList(tempList, lineLayer, ref lstRightOID);

                CheckError info = null;

                // This is -1 when the copy has no OldOID field; FindOIDFromTopLayer then reports
                // 0.
                int oldIdIndex = lineLayer.FindField("OldOID");
                IFeature pFeature = null;
                int oldOID = 0;

                foreach (int iTemp in lstRightOID)
                {
                    info = new CheckError();

                    // ErrorFeatureOID keeps the copy's OID, while ErrorOldOID carries the source
                    // OID read from the OldOID field.
                    info.ErrorFeatureOID = iTemp;
                    pFeature = lineLayer.GetFeature(iTemp);
                    // 经过分析只有临时拓扑图层是按照OldOID排序的
                    // 同名要素时，OldOID不一致
                    oldOID = this.FindOIDFromTopLayer(iTemp, pFeature, oldIdIndex);
                    info.ErrorOldOID = oldOID;

                    info.LayerName = this._lineClass.Name;
                    info.RelatedLayerName = this._relLayer;
                    info.ErrorDescription = "图层[" + this._lineClass.Name + "]的要素OID为"
                        + oldOID.ToString() + "的要素与面中的图形有重合边界";
                    info.Rule = this;
                    info.IsTopoRule = 1;                   

                    results.Add(info);
                }
            }

            return true;
        }

        /// <summary>
        /// Copies only the line layer from the DLG source workspace into the topology dataset,
        /// filtered by the rule's where clauses, and stores the number of copied features in
        /// TotalCount.
        /// </summary>
        private bool InitTopologyData()
        {
            TopologyDataProvider dataProvider = new TopologyDataProvider();
            List<CheckClass> ltCheckClass = new List<CheckClass>();
            ltCheckClass.Add(_lineClass);
            dataProvider.CheckClassList = ltCheckClass;
            dataProvider.SourceWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            dataProvider.TargetWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
            dataProvider.TargetFeatureDatasetName = this.TopologyDatasetName;
            dataProvider.WhereClauses = base.WhereClauses;          
            int count = 0;
            bool bSuccess = dataProvider.CopyData(this, ref count);
            TotalCount = count;
            return bSuccess;
        }

        /// <summary>
        /// 创建面图层的联合图层
        /// </summary>
        /// <param name="pFeatureDataset"></param>
        private IFeatureClass CreateLayer(ref IFeatureDataset pFeatureDataset)
        {
            // Returns the topology dataset through the ref parameter and creates in it an
            // AreaUnion class that takes the fields and shape field of the first polygon class. On
            // any exception it logs the message and returns null.
            IFeatureWorkspace pFeatureWks = null;
            IFeatureClass unionFeatureClass = null;

            try
            {
                pFeatureWks = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;
                pFeatureDataset = pFeatureWks.OpenFeatureDataset(this.TopologyDatasetName);
            }
            catch (Exception ex)
            {
                AddLogMessage(ex.Message);
                return null;
            }

            try
            {
                // Requires _polyFclsContainer to be filled and non-empty, which CheckParaValid
                // ensures whenever it returns true.
                IFeatureClass pLayer = _polyFclsContainer[0];
                
                IObjectClassDescription objectClassDescription = new FeatureClassDescriptionClass();

                unionFeatureClass = pFeatureDataset.CreateFeatureClass("AreaUnion", pLayer.Fields, objectClassDescription.InstanceCLSID,
                    objectClassDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pLayer.ShapeFieldName, null);
            }
            catch (Exception ex)
            {
                AddLogMessage(ex.Message);
                return null;
            }

            return unionFeatureClass;
        }

        /// <summary>
        /// 拷贝面图层到联合图层
        /// </summary>
        /// <param name="pTopDataset"></param>
        /// <param name="unionLayer"></param>
        /// <returns></returns>
        private bool CopyFeature2UionLayer(ref IFeatureDataset pTopDataset, ref IFeatureClass unionLayer)
        {
            // Any exception, including one from the copy loop, returns false without a log entry;
            // Execute then logs a general merge failure.
            try
            {
                unionLayer = CreateLayer(ref pTopDataset);
                if (unionLayer == null)
                {
                    return false;
                }

                string aLayerName = "";
                // Cleared first so the name list does not grow across repeated runs.
                this._relLayer = "";

                foreach (IFeatureClass aFeatureClass in _polyFclsContainer)
                {

                    aLayerName = ((IDataset)aFeatureClass).Name;
                    IQueryFilter pQueryFilter = null;
                    string sWhereClause = base.GetWhereClause(this,aLayerName);
                    if (!String.IsNullOrEmpty(sWhereClause))
                    {
                        pQueryFilter = new QueryFilterClass();
                        pQueryFilter.WhereClause = sWhereClause;
                    }


                    // A recycling cursor reuses one feature object, so ShapeCopy is taken instead
                    // of keeping the shape reference. Only geometries reach the union class; no
                    // attribute values are copied.
                    IFeatureCursor pFeatCursor = aFeatureClass.Search(pQueryFilter, true);
                    IFeature pFeature = null;

                    while ((pFeature = pFeatCursor.NextFeature()) != null)
                    {
                        IFeature feature = unionLayer.CreateFeature();
                        feature.Shape = pFeature.ShapeCopy;
                        feature.Store();
                    }

                    this._relLayer = this._relLayer + aLayerName + ";";
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatCursor);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 查询合规的线图层中的OID号列表(先从新图层中查询所有要素，然后去除已经出错的要素OID即为所有合规的要素OID)
        /// </summary>
        /// <param name="resultLst"></param>
        /// <param name="oriFeatCls"></param>
        /// <param name="lineIdLst"></param>
        /// <returns></returns>
        private void GetRightLineIDList(List<CheckError> resultLst,IFeatureClass oriFeatCls, ref List<int> lineIdLst)
        {
            // Fills lineIdLst with every line feature that matches the layer's where clause and
            // whose OID is not in resultLst. On an exception it only logs, so the list keeps
            // whatever OIDs were gathered up to that point.
            try
            {
                lineIdLst.Clear();
                
                List<int> tempExceptLst = new List<int>();
                foreach (CheckError info in resultLst)
                {
                    tempExceptLst.Add(info.ErrorFeatureOID);
                }

                
                IQueryFilter pQueryFilt = null;

                string sWhereClause = base.GetWhereClause(this,((IDataset)oriFeatCls).Name);
                if (!String.IsNullOrEmpty(sWhereClause))
                {
                    pQueryFilt = new QueryFilterClass();
                    pQueryFilt.WhereClause = sWhereClause;
                }


                // 在线图层中查找所有要素
                IFeatureCursor pFeatCursor = oriFeatCls.Search(pQueryFilt, true);
                IFeature pFeature = pFeatCursor.NextFeature();

                while (pFeature != null)
                {
                    if (!tempExceptLst.Contains(pFeature.OID))
                    {
                        lineIdLst.Add(pFeature.OID);
                    }

                    pFeature = pFeatCursor.NextFeature();
                }
                
                // 释放游标，不然删不掉Temp库
                CommonUtil.ReleaseComObject(pFeatCursor);

                return;
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
                return;
            }
        }

        /// <summary>
        /// 通过线的OID号索引到临时拓扑图层，查找OldOID的目标要素的OID号(类推到其他图层)
        /// </summary>
        /// <param name="Oid"></param>
        /// <param name="pTopFeature"></param>
        /// <param name="oldIdIndex"></param>
        private int FindOIDFromTopLayer(int Oid, IFeature pTopFeature, int oldIdIndex)
        {
            // Returns the feature's OldOID value as an integer, for example 57 when the field
            // holds 57, or 0 when oldIdIndex is -1.
            int nFindOldOid = 0;
            if(oldIdIndex != -1)
            {
            nFindOldOid = int.Parse(pTopFeature.get_Value(oldIdIndex).ToString());
            }
           
            return nFindOldOid;
        }

    }
}
