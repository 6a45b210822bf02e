/*
 * Checks that the polygons of several layers together leave no gaps, by merging them into one
 * scratch feature class inside a topology feature dataset and validating a no-gaps topology rule
 * on it. Execute drives the sequence. CreateOrClearLayer opens or creates the dataset named
 * TopologyDatasetName, stores it in pTopoFeatureDs and creates the scratch class from the first
 * checked layer's schema. CopyFeature copies the filtered shapes of each checked layer and records
 * their names in _relLayers. GetTopoErrors builds and validates the topology in pTopoFeatureDs and
 * turns each error feature into a CheckError. Both fields therefore only hold meaningful values in
 * that order, within one Execute call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 多边形之间不能有空隙
    /// </summary>
    [Serializable]
    public class AreaNoGapsCustomEx : TopologyRuleBase
    {
        [NonSerialized] private const string OldOID = "OldOID";
        [NonSerialized] private const string OldLayer = "OldLayer";
        /// <summary>
        /// Set by CreateOrClearLayer and read by GetTopoErrors to hold the topology; null if the
        /// dataset could not be opened or created.
        /// </summary>
        [NonSerialized] private IFeatureDataset pTopoFeatureDs;
        /// <summary>
        /// Names of the layers actually copied, each followed by ";", e.g. "A;B;"; attached to
        /// every error record.
        /// </summary>
        [NonSerialized] private string _relLayers = "";

        #region 构造函数

        public AreaNoGapsCustomEx()
        {
            AliasName = "多边形之间不能有空隙";
            Name = "AreaNoGapsCustomEx";
            base.helpString = "多边形之间不能有空隙。比如，规定表示土壤类型的多边形之间不能有空隙。不满足规则的地方将产生线错误，表示空隙多边形，修正的方法是调整原来的边界，或添加新的多边形";
        }

        #endregion

        #region 属性

        private CheckDataset _checkDataSet = null;

        /// <summary>
        /// 待检查图层集合
        /// </summary>
        [DisplayName("待检查图层集合")]
        [Description("待检查图层的图层集合，必须为多边形图层集合")]
        [Category("参数")]
        public CheckDataset CheckDataSet
        {
            get
            {
                return _checkDataSet;
            }
            // A set containing any non-polygon layer is rejected as a whole with an exception,
            // leaving the previous value in place.
            set
            {
                //检查必须为多边形图层集合
                foreach (CheckClass checkClass in value.CheckClassList)
                {
                    if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                    {
                        throw new Exception("待检查图层集合必须为多边形图层集合");
                    }
                }

                _checkDataSet = value;
            }
        }

        #endregion

        #region 重写

        /// <summary>
        /// Fails when no checked set is assigned or it is empty, because Execute takes its first
        /// layer as the reference.
        /// </summary>
        public override bool CheckParaValid()
        {
            //检查参数的有效性
            if (!base.CheckParaValid())
            {
                return false;
            }

            //检查参数是否为空
            if (_checkDataSet == null || _checkDataSet.CheckClassList.Count == 0)
            {
                AddLogMessage("为设置检查面图层，将不会进行检查");
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Failures in any step end here, including a null scratch layer from
            // CreateOrClearLayer, which makes CopyFeature throw; they are logged and Execute
            // returns false.
            try
            {
                // The scratch dataset, layer and topology are all created in the task's topology
                // workspace, not in the source data.
                IFeatureWorkspace pFeatureWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace as IFeatureWorkspace;

                //取第一个检查图层作为参考图层
                IFeatureClass pClipFc = _checkDataSet.CheckClassList[0].GetSourceFeatureClass();

                //创建或清空拓扑图层
                IFeatureClass editLayer = CreateOrClearLayer(pFeatureWorkspace, pClipFc);

                //要素
                CopyFeature(editLayer);

                //获取拓扑错误
                List<CheckError> results = GetTopoErrors(editLayer, esriTopologyRuleType.esriTRTAreaNoGaps);

                //添加结果集
                this.results.AddRange(results);
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
                AddLogMessage(e.Message);
                return false;
            }

            return true;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 创建或清空图层
        /// </summary>
        /// <param name="pFeatureWorkspace">工作空间</param>
        /// <param name="pFcls">参考图层</param>
        /// <returns></returns>
        private IFeatureClass CreateOrClearLayer(IFeatureWorkspace pFeatureWorkspace, IFeatureClass pFcls)
        {
            // Errors are logged rather than thrown; if the dataset cannot be obtained, the class
            // creation below fails too and null is returned.
            IFeatureClass editLayer = null;
            IFeatureDataset featureDataset = null;

            try
            {
                bool isExist = false;

                ISpatialReference spatialRef = (pFcls as IGeoDataset).SpatialReference;

                // Feature dataset names are scanned first so an existing topology dataset is
                // reopened instead of being created again under the same name.
                IEnumDatasetName enumDatasetName = (pFeatureWorkspace as IWorkspace).get_DatasetNames(esriDatasetType.esriDTFeatureDataset);

                IDatasetName datasetName = enumDatasetName.Next();

                while (datasetName != null)
                {
                    if (datasetName.Name == this.TopologyDatasetName)
                    {
                        isExist = true;
                        break;
                    }

                    datasetName = enumDatasetName.Next();
                }

                if (isExist)
                {
                    featureDataset = pFeatureWorkspace.OpenFeatureDataset(this.TopologyDatasetName);
                }
                else
                {
                    // A new dataset takes the reference layer's spatial reference; an existing one
                    // keeps its own.
                    featureDataset = pFeatureWorkspace.CreateFeatureDataset(this.TopologyDatasetName, spatialRef);
                }
            }
            catch (Exception ex)
            {
                AddLogMessage(ex.Message);
            }

            // Stored even when null, so GetTopoErrors works against whatever this call obtained.
            pTopoFeatureDs = featureDataset;

            try
            {
                DataTransferManger.ClearTopolgyDataset(this.TopologyDatasetName, pFeatureWorkspace);

                IObjectClassDescription classDescription = new FeatureClassDescriptionClass();

                // The scratch class always has the fixed name "AreaNoGapsCustomEx" and reuses the
                // reference layer's fields and shape field name.
                editLayer = featureDataset.CreateFeatureClass("AreaNoGapsCustomEx", pFcls.Fields, classDescription.InstanceCLSID, classDescription.ClassExtensionCLSID, esriFeatureType.esriFTSimple, pFcls.ShapeFieldName, null);
            }
            catch (Exception ex)
            {
                AddLogMessage(ex.Message);
            }

            return editLayer;
        }

        /// <summary>
        /// 要素拷贝
        /// </summary>
        /// <param name="layer"></param>
        private void CopyFeature(IFeatureClass layer)
        {
            // Reset on each call so the related-layer list reflects only this run.
            _relLayers = string.Empty;
            foreach (CheckClass c in _checkDataSet.CheckClassList)
            {
                IQueryFilter queryFilter = null;
                // An empty where clause leaves the filter null, so every feature of the layer is
                // copied.
                string where = GetWhereClause(this, c.Name);
                IFeatureClass sourceFeatureClass = c.GetSourceFeatureClass();
                if (sourceFeatureClass == null)
                {
                    AddLogMessage("图层：" + c.Name + "不存在，不进行检查!");
                    continue;
                }

                if (!string.IsNullOrEmpty(where))
                {
                    queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = where;
                }

                // A recycling cursor reuses one feature object, so ShapeCopy below gives each new
                // row its own geometry.
                IFeatureCursor pFC = sourceFeatureClass.Search(queryFilter, true);
                IFeature feat = null;
                while ((feat = pFC.NextFeature()) != null)
                {
                    // Rows are created and stored one at a time; only the shape is set, and the
                    // other fields keep their defaults.
                    IFeature pF = layer.CreateFeature();
                    pF.Shape = feat.ShapeCopy;
                    pF.Store();
                }

                // Only layers that were opened and copied are recorded; skipped layers never
                // appear in RelatedLayerName.
                _relLayers += c.Name + ";";
                ComReleaser.ReleaseCOMObject(pFC);
            }
        }

        /// <summary>
        /// 获取拓扑错误
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="rule"></param>
        /// <returns></returns>
        private List<CheckError> GetTopoErrors(IFeatureClass layer, esriTopologyRuleType rule)
        {
            //创建拓扑
            TopologyHelper topologyHelper = new TopologyHelper();
            TopologyName = TopologyUtility.GetTopologyName(this);


            // An existing topology with this name is reused; otherwise one is created with the
            // rule's tolerance in pTopoFeatureDs.
            ITopology pTopology = topologyHelper.getExistTopology(pTopoFeatureDs, TopologyName);
            if (pTopology == null)
                pTopology = topologyHelper.CreateTopology(pTopoFeatureDs, this.TopologyName, this.topologyTolerance);

            // Validation runs only after both the scratch layer and the rule have been added
            // successfully.
            if (pTopology != null)
            {
                if (topologyHelper.AddTopoLayer(layer, pTopology))
                {
                    if (topologyHelper.AddTopoRule(pTopology, layer, rule, -1))
                        topologyHelper.ValidateTopology(pTopology);
                }
            }

            List<CheckError> arry = new List<CheckError>();
            topologyHelper.GetTopoErrorFeature(pTopology, rule, this,"" ,ref arry);

            // Needs a non-null topology; otherwise the rule lookup below throws, and Execute
            // catches the exception.
            IErrorFeatureContainer pErrorFeatrueContainer = (IErrorFeatureContainer)pTopology;
            ITopologyRuleContainer pTopoRuleContainer = pTopology as ITopologyRuleContainer;
            IEnumRule pEnumRule = pTopoRuleContainer.Rules;
            pEnumRule.Reset();
            ITopologyRule pRule = null, resultRule = null;
            // Takes the first rule of the requested type; if none matches, resultRule stays null.
            while ((pRule = pEnumRule.Next() as ITopologyRule) != null)
            {
                if (pRule.TopologyRuleType == rule)
                {
                    resultRule = pRule;
                    break;
                }
            }
            IGeoDataset ds = layer as IGeoDataset;
            // Requests errors but not exceptions, limited to the scratch layer's extent and
            // reported in its spatial reference.
            IEnumTopologyErrorFeature pEnumError = pErrorFeatrueContainer.get_ErrorFeatures(ds.SpatialReference, resultRule, ds.Extent, true, false);
            ITopologyErrorFeature pErrorFeature = null;

            while ((pErrorFeature = pEnumError.Next()) != null)
            {
                CheckError pError = new CheckError();
                // No single source feature is named: both OIDs are -1 and LayerName is empty, so
                // the record points at the layers only through RelatedLayerName.
                pError.ErrorFeatureOID = -1;
                pError.ErrorOldOID = -1;
                pError.ErrorDescription = "存在缝隙";
                pError.LayerName = "";
                pError.RelatedLayerName = _relLayers;
                IFeature errorFeature = pErrorFeature as IFeature;
                IEnvelope extent = errorFeature.Shape.Envelope;
                // Location is the error envelope as "xmin,ymin,xmax,ymax", e.g. an envelope from
                // (10,20) to (30,40) gives "10,20,30,40".
                string location = extent.XMin.ToString() + "," + extent.YMin.ToString() + "," + extent.XMax.ToString() + "," + extent.YMax.ToString();
                List<string> shapeLocation = new List<string>();
                shapeLocation.Add(location);
                ErrorLocation eLocation = new ErrorLocation();
                eLocation.LocationEnv = shapeLocation;
                pError.ErrLocation = eLocation;
                pError.Rule = this;
                // Each gap record is added directly to the rule's own results.
                results.Add(pError);
            }

            // The gap records are already in the results above, so Execute receives an empty
            // list to append.
            return new List<CheckError>();
        }

        #endregion
    }
}
