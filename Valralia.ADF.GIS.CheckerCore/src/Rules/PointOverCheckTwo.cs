/*
 * Reports points in one layer that coincide with points in a second layer. Execute runs the base
 * setup, then runs the geoprocessing Intersect tool on both layers within the topology tolerance,
 * writing its output class into the current task's topology workspace. Each output point carries
 * the object IDs of the two input features it came from. For each pair, CheckPointFldValEqual
 * optionally compares configured attribute fields on the source database features, and only
 * matching pairs become CheckError entries against the origin layer. CheckParaValid requires both
 * the origin and the destination class to be point layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Checker;


namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 点重叠检查(两层之间)
    /// </summary>
    [Serializable]
    public class PointOverCheckTwo : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// Field names used to decide whether an overlapping pair counts as a duplicate; when
        /// either this or destinationCheckFields is null, every spatial overlap is reported.
        /// </summary>
        protected CheckFields originCheckFields;
        private CheckFields destinationCheckFields;

        public PointOverCheckTwo()
            : base()
        {
            AliasName = "点重叠检查(两层之间)";
            Name = "PointOverCheckTwo";
            helpString = "两个点层要素不存在重叠关系。不满足该规则的点要素被标记为错误。例如，界址点与高程点不存在重叠现象，若发生重叠则两点要素均为点重叠错误。";
        }

        /// <summary>
        /// 设置是否判断点的重叠需要自定义字段值
        /// </summary>
        [Description("设置可判断点是否重复的字段")]
        [DisplayName("源图层比较字段")]
        [Category("基本设置")]
        public CheckFields OriginCheckFields
        {
            get
            {
                return originCheckFields;
            }
            set
            {
                originCheckFields = value;
            }
        }

        /// <summary>
        /// 设置是否判断点的重叠需要自定义字段值
        /// </summary>
        [Description("设置可判断点是否重复的字段")]
        [DisplayName("参照检查图层比较字段")]
        [Category("基本设置")]
        public CheckFields DestinationCheckFields
        {
            get
            {
                return destinationCheckFields;
            }
            set
            {
                destinationCheckFields = value;
            }
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                this.AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是点图层，无法进行检查！");
                return false;
            }

            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是点图层，无法进行检查！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Intersect runs on the classes located through the topology workspace, while the
            // attribute comparison later reads the source database classes using the IDs taken
            // from the intersect output.
            IFeatureClass srcOrgFtCls =
                 this.OriginClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
            IFeatureClass srcDestFtCls =
                this.DestinationClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);

            IFeatureClass srcFtClsFrmDB = this.OriginClass.GetSourceFeatureClass();
            IFeatureClass srcFtClsFrmDBDest = this.DestinationClass.GetSourceFeatureClass();

            string layerFirstRealName = ((IDataset)srcOrgFtCls).Name;
            string layerSecRealName = ((IDataset)srcDestFtCls).Name;
            string layerOriginName = GetOrgLayerName(layerFirstRealName);
            string layerDestName = GetOrgLayerName(layerSecRealName);

            IWorkspace pInmemWorkspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;

            Geoprocessor geoprocessor = new Geoprocessor();
            // The output name is fixed, so overwriting lets a rerun replace the earlier
            // PointOverCheck class in the same workspace.
            geoprocessor.OverwriteOutput = true;
            geoprocessor.SetEnvironmentValue("workspace", pInmemWorkspace.PathName);

            Intersect pAnalysisOpts = new Intersect();
            pAnalysisOpts.cluster_tolerance = this.topologyTolerance;
            // Both inputs are passed by dataset name as a semicolon-separated list, resolved
            // against the workspace environment set above.
            string inFeatures = layerFirstRealName + ";" + layerSecRealName;
            string outFtClsName = "PointOverCheck";

            pAnalysisOpts.in_features = inFeatures;
            pAnalysisOpts.out_feature_class = outFtClsName;
            // ALL keeps each input's FID_ column, which the loop below reads; INPUT keeps the
            // lowest input geometry type, so two point inputs give point output.
            pAnalysisOpts.join_attributes = "ALL";
            pAnalysisOpts.output_type = "INPUT";
            geoprocessor.Execute(pAnalysisOpts, null);

            string strMsg = "";
            bool bError = false;
            // Any message containing "ERROR", in any case, counts as failure. Then the message is
            // logged and the method returns false.
            for (int i = 0; i < geoprocessor.MessageCount; i++)
            {
                strMsg = geoprocessor.GetMessage(i);
                if (strMsg.ToUpper().IndexOf("ERROR") >= 0)
                {
                    bError = true;
                    break;
                }

            }

            if (bError)
            {
                this.AddLogMessage(strMsg);
                return false;
            }

            if (!bError)
            {
                IFeatureClass pFeaCls = ((IFeatureWorkspace)pInmemWorkspace).OpenFeatureClass(outFtClsName);
                // Each of these fields holds the object ID of the contributing feature from one
                // input, named FID_ followed by that input's dataset name.
                int iFLDfirst = pFeaCls.Fields.FindField("FID_" + layerFirstRealName);
                int iFLDSec = pFeaCls.Fields.FindField("FID_" + layerSecRealName);
                IQueryFilter pQueryFilter = new QueryFilterClass();
                IFeatureCursor ipFeaCur = pFeaCls.Search(null, false);
                IFeature ipCurFeature = ipFeaCur.NextFeature();
                while (ipCurFeature != null)
                {
                    // Each output row is one origin–destination pair, so an origin point lying on
                    // two destination points produces two rows and can produce two errors.
                    int firstId = Convert.ToInt32(ipCurFeature.get_Value(iFLDfirst));//源点id
                    int secId = Convert.ToInt32(ipCurFeature.get_Value(iFLDSec));
                    //如果进行自定义字段的判断
                    if (CheckPointFldValEqual(srcFtClsFrmDB, srcFtClsFrmDBDest, firstId, secId))
                    {
                        // The error is recorded against the origin feature and layer; the
                        // destination ID appears only in the description text.
                        CheckError pCheckError = new CheckError();
                        pCheckError.ErrorFeatureOID = Convert.ToInt32(ipCurFeature.get_Value(iFLDfirst));
                        pCheckError.ErrorOldOID = Convert.ToInt32(ipCurFeature.get_Value(iFLDfirst));

                        pCheckError.ErrorDescription = string.Format("图层{0}要素{1}与图层{2}要素{3}存在重叠错误。", layerOriginName, firstId, layerDestName, secId);
                        pCheckError.LayerName = layerOriginName;
                        pCheckError.RelatedLayerName = layerDestName;
                        pCheckError.Rule = this;
                        results.Add(pCheckError);
                    }

                    ipCurFeature = ipFeaCur.NextFeature();
                }
            }


            return true;
        }


        /// <summary>
        /// 比较两个ID是否按点重叠章节来设置自定义比较规则的字段是否相等
        /// </summary>
        /// <param name="pFirstFeatureCls"></param>
        /// <param name="pSecFeatureCls"></param>
        /// <param name="firstId"></param>
        /// <param name="secondId"></param>
        /// <returns></returns>
        private bool CheckPointFldValEqual(IFeatureClass pFirstFeatureCls, IFeatureClass pSecFeatureCls, int firstId, int secondId)
        {
            // Without both field sets the attribute comparison is skipped, and every pair found by
            // Intersect counts as an overlap.
            if (originCheckFields == null || destinationCheckFields == null)
            {
                return true;
            }

            try
            {
                string layerFirstRealName = ((IDataset)pFirstFeatureCls).Name;
                string layerSecRealName = ((IDataset)pSecFeatureCls).Name;

                // Field names are looked up separately for each layer from its own configured set.
                List<string> lstOrgFlds = GetLayerCheckFields(originCheckFields, layerFirstRealName);
                List<string> lstDestFlds = GetLayerCheckFields(destinationCheckFields, layerSecRealName);
                //不考虑不同层就算是相同的字段也要和相应的字段值进行比较，不然实现起来不方便

                int count = lstOrgFlds.Count < lstDestFlds.Count ? lstOrgFlds.Count : lstDestFlds.Count;
                int iFirstFld = -1;
                int iSecFld = -1;
                string firstVal = "";
                string secVal = "";
                IFeature featFirst = null;
                IFeature featSec = null;
                // Fields are paired by position up to the shorter list. With origin fields [A, B,
                // C] and destination fields [X, Y], only A with X and B with Y are compared, and C
                // is ignored. If either list is empty, the loop does not run and the result is
                // true.
                for (int i = 0; i < count; i++)
                {
                    iFirstFld = pFirstFeatureCls.FindField(lstOrgFlds[i]);
                    iSecFld = pSecFeatureCls.FindField(lstDestFlds[i]);

                    // Both features are fetched again on every field iteration, using the IDs read
                    // from the intersect output.
                    featFirst = pFirstFeatureCls.GetFeature(firstId);
                    featSec = pSecFeatureCls.GetFeature(secondId);
                    firstVal = featFirst.get_Value(iFirstFld).ToString();
                    secVal = featSec.get_Value(iSecFld).ToString();
                    // Values are compared as trimmed strings, so "12 " and "12" match; the first
                    // mismatch ends the check with false.
                    if (firstVal.Trim() != secVal.Trim())
                    {
                        return false;
                    }
                }
                return true;
            }
            catch(Exception e)
            {
                // Any exception is logged and the pair is still treated as equal, so it is
                // reported as an overlap.
                LogHelper.Error.Append(e);
                return true;
            }
        }

    }
}
