/*
 * Reports line features that intersect themselves, using a topology that this rule's base class
 * builds. Execute collects the topology errors of every check class in the dataset into results
 * and then deletes the topology dataset. GetErrorDescription turns an error into a message built
 * from the feature's BSM value and its layer names.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility;
using System.Windows.Forms;
using ESRI.ArcGIS.Geoprocessor;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 线要素不允许自相交的拓扑检查规则类
    /// </summary>
    [Serializable]
    public class LineNoSelfIntersect : SingleLayerTopologyRuleBase
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public LineNoSelfIntersect()
        {
            this.Name = "LineSelfintersectCheck";
            this.AliasName = "线自相交检查";
            this.helpString = "线要素不允许产生自身相交的错误。";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoSelfIntersect;
        }
        #endregion

        #region Irule 成员
        public override bool CheckParaValid()
        {
            // checkFD is tested before the base validation, so an unset line layer gets this
            // specific message.
            if (this.checkFD == null)
            {
                base.AddLogMessage("未设置线图层，请核实！");
                return false;
            }

            if (!base.CheckParaValid()) return false;

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // The rule type is assigned again before BuildTopology, so the topology is built with
            // the self-intersection rule.
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoSelfIntersect;
            if (!this.BuildTopology())
            {
                return false;
            }

            TopologyHelper helper = new TopologyHelper();
            // errorLst is created once and never cleared between classes. Whatever it holds after
            // each helper call is added to results.
            List<CheckError> errorLst = new List<CheckError>();
            foreach (CheckClass ccls in this.CheckDataset.CheckClassList)
            {
                helper.GetTopoErrorFeature(ccls, currentTopology, this.topologyRuleType, this, ccls.Name, ref errorLst);
                if (errorLst.Count > 0)
                {
                    this.results.AddRange(errorLst);
                }
            }
            if (!this.DeleteTopoDataset())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any failure while fetching the feature or formatting is swallowed, and an empty string
        /// is returned. In the message, {1} and {2} are the alias and dataset name and {0} is the
        /// BSM.
        /// </summary>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string errorDes = string.Empty;
            try
            {
                IFeature pFeature = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                int errorBSM = this.GetErrorBSMValue(pFeature);
                errorDes = string.Format("{1}（{2}）图层中，标识码（BSM）为{0}的要素自相交", errorBSM, oraiginFeatureClass.AliasName, ((IDataset)oraiginFeatureClass).Name);
            }
            catch
            {
            }
            return errorDes;
        }

        /// <summary>
        /// Returns -1 when the feature has no BSM field or reading it throws. Otherwise
        /// Convert.ToInt32 converts the value, so a null or non-numeric BSM throws here, and
        /// GetErrorDescription catches that and returns an empty string.
        /// </summary>
        private int GetErrorBSMValue(IFeature feature)
        {
            Object objBSM = -1;
            int iIndex = feature.Fields.FindField("BSM");
            if (iIndex < 0)
            {
                objBSM = -1;
            }
            else
            {
                try
                {
                    objBSM = feature.get_Value(iIndex);
                }
                catch
                {
                    objBSM = -1;
                }
            }
            return Convert.ToInt32(objBSM);
        }
        #endregion
    }
}
