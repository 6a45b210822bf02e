/*
 * Checks line layers for intersecting or overlapping features through a geodatabase topology that
 * uses the line-no-intersection rule. CheckParaValid runs base validation first and then requires
 * at least one line class in checkFD, only warning about the other classes. Execute runs the base
 * setup, builds the topology, asks TopologyHelper for the errors of each check class and appends
 * them to results, then deletes the topology dataset. GetErrorDescription turns an error into a
 * message that names the BSM values of both features involved.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerRules
{
    [Serializable]
    public class LineTopChecker : SingleLayerTopologyRuleBase
    {
        public LineTopChecker()
        {
            this.Name = "LineTopChecker";
            this.AliasName = "线层内要素是否重叠或自重叠、相交或自相交";
            this.helpString  = "此规则用于验证线图层的拓扑是否正确";
            this.category = "空间数据基本检查";
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoIntersection;
        }

        /// <summary>
        /// Non-line classes only produce a warning, so false is returned only when base validation
        /// fails or when no class is a line layer.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            int iCount = 0;
            string noFeatureClass = "";

            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTLine)//CheckerCore中定义的图层类型判断，GIS规则照搬
                {
                    if (noFeatureClass == "")
                    {
                        noFeatureClass = checkClass.Name;
                    }
                    else
                    {
                        noFeatureClass = noFeatureClass + "," + checkClass.Name;
                    }

                    continue;
                }

                //继续选择图层
                iCount++;               
            }//end foreach

            if (iCount == 0)//在检查数据集内未发现线状图层就返回
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD + "均不是线图层，将不会进行检查！");
                return false;
            }

            if (noFeatureClass != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + noFeatureClass + "不是线图层，将不会进行检查！");
            }

            return true;
      
        }

        /// <summary>
        /// Nothing here catches exceptions, so a failure in the topology steps reaches the caller.
        /// </summary>
        public override bool Execute()
        {
            //执行基类的Execute
            if (!base.Execute())
                return false;

            //执行基类没有的
            this.topologyRuleType = esriTopologyRuleType.esriTRTLineNoIntersection;

            #region 拓扑规则等
            if (!BuildTopology())
                return false;

            TopologyHelper aTopologyHelper = new TopologyHelper();
            List<CheckError> layerErrResultSet = new List<CheckError>();
            //处理待检数据集中所有的检查图层
            foreach (CheckClass aCheckClass in checkFD.CheckClassList)
            {
                // For each check class, the errors found under that class's name go into
                // layerErrResultSet, whose contents are then appended to results.
                aTopologyHelper.GetTopoErrorFeature(aCheckClass, currentTopology, this.topologyRuleType, this, aCheckClass.Name, ref layerErrResultSet);
                if (layerErrResultSet.Count > 0)
                {
                    results.AddRange(layerErrResultSet);
                }
            }
            // Deleting the topology is the last step; if it returns false, Execute fails even
            // though errors have already been added to results.
            if (!DeleteTopoDataset())
                return false;
            #endregion
            return true;
        }
        /// <summary>
        /// Both feature IDs are looked up in the origin class. A point or polyline error geometry
        /// gives the same message, any other geometry type gives an empty string, and any exception
        /// also gives an empty string.
        /// </summary>
        public override string GetErrorDescription(
            IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error)
        {
            string sError = string.Empty;
            try
            {
                IFeature oriFeatture = oraiginFeatureClass.GetFeature(oraiginFeatureID);
                IFeature targetFeature = oraiginFeatureClass.GetFeature(targetFeatureID);
                int iOraiginBsmValue = GetErrorBSMValue(oriFeatture);
                int iTargetBsmValue = GetErrorBSMValue(targetFeature);
                IGeometry oGeo = error.ErrorLocateInfo.Element.Geometry;
                string layerName = oraiginFeatureClass.AliasName + "（" + ((IDataset)oraiginFeatureClass).Name + "）";
                if (oGeo is IPoint)
                {
                    sError = string.Format("{2}图层中，标识码（BSM）为{0}的要素与标识码（BSM）为{1}的要素相交", iOraiginBsmValue, iTargetBsmValue, layerName);
                }
                else if (oGeo is IPolyline)
                {
                    sError = string.Format("{2}图层中，标识码（BSM）为{0}的要素与标识码（BSM）为{1}的要素相交", iOraiginBsmValue, iTargetBsmValue, layerName);
                }
               
            }
            catch
            {
            }
            return sError;
        }

        /// <summary>
        /// Returns the BSM field as an int, or -1 when the field is absent or reading it throws. A
        /// DBNull or non-numeric value makes Convert.ToInt32 throw, and GetErrorDescription's catch
        /// absorbs it.
        /// </summary>
        private int GetErrorBSMValue(IFeature feature)
        {
            object objValue;
            int bsmIndex = feature.Fields.FindField("BSM");
            if (bsmIndex < 0)
                objValue = -1;
            else
                try
                {
                    objValue = feature.get_Value(bsmIndex);
                }
                catch
                {
                    objValue = -1;
                }

            return Convert.ToInt32(objValue);
        }
    }
}
