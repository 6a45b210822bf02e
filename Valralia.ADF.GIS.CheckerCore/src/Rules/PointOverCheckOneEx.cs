/*
 * Finds coincident points within each point layer using two ArcGIS Intersect runs in the task's
 * topology workspace, then an SQL query on the second output. CheckParaValid requires at least one
 * point class in checkFD.CheckClassList. Execute then calls PointOverCheck for each point class
 * that exists in the topology workspace. Every result row whose two FID columns differ becomes a
 * CheckError for the first point. When check fields are set, the row must also differ on at least
 * one of those fields, and when the rule has a where clause the first point must match it.
 * _curCheckClass and _filterOids are set for each class before that class is queried, and both
 * output classes are overwritten on every run.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Xml.Serialization;
using System.Data.SqlClient;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility.PubInfoObj;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using System.Data;
using System.ComponentModel;
using ESRI.ArcGIS.AnalysisTools;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    ///点重叠检查--单图层方法
    /// </summary>
    [Serializable]
    public class PointOverCheckOneEx : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// Set by Execute just before PointOverCheck, which reads it to get the rule's where clause
        /// for the current layer.
        /// </summary>
        private CheckClass _curCheckClass;
        protected CheckFields _checkFields;
        /// <summary>
        /// Not serialized; GetFilterFeatureOIDs rebuilds it for each layer during a check.
        /// </summary>
        [NonSerialized]
        private List<int> _filterOids;
        [NonSerialized]
        private IFeatureClass _curFeatureClass;

        public PointOverCheckOneEx()
        {
            Name = "PointOverCheckOneEx";
            AliasName = "点重叠检查(单一图层SQL方式)";
            helpString = "单一图层中不存在点重叠。例如，界址点不存在重叠现象，若发生重叠则两点要素均为点重叠错误。";
        }

        [Description("设置可判断点是否重复的字段")]
        [DisplayName("检查字段")]
        [Category("基本设置")]
        public CheckFields CheckFields
        {
            get { return _checkFields; }
            set { _checkFields = value; }
        }

        /// <summary>
        /// Fails only when no class is a point layer; non-point classes are reported in the log,
        /// and the check still goes ahead for the point classes.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            int pointClsCount = 0;
            string noPointClsList = "";
            // Collects non-point class names separated by commas; with non-point classes A and B
            // the log text reads "A,B".
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    if (noPointClsList == "")
                    {
                        noPointClsList = checkClass.Name;
                    }
                    else
                    {
                        noPointClsList = noPointClsList + "," + checkClass.Name;
                    }
                }
                else
                {
                    pointClsCount++;
                }
            }
            if (pointClsCount == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是点图层，将不会进行检查！");
                return false;
            }
            if (noPointClsList != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + noPointClsList + "不是点图层，将不会进行检查！");
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns>是否检查成功Execute</returns>
        public override bool Execute()
        {
            // The base class must succeed first; otherwise no layer is checked.
            if (!base.Execute())
            {
                return false;
            }
            foreach (CheckClass checkClass in checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    continue;
                }
                _curCheckClass = checkClass;
                _curFeatureClass = checkClass.GetSourceFeatureClass();
                // The check runs on the copy of the class in the topology workspace; classes with
                // no copy there are skipped without a message.
                IFeatureClass curFeatureClass = checkClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                if (curFeatureClass != null)
                {
                    PointOverCheck(curFeatureClass);
                }
            }

            return true;
        }

        /// <summary>
        /// 点是否重复的检查逻辑
        /// </summary>
        /// <param name="featClass">检查图层</param>
        private void PointOverCheck(IFeatureClass featClass)
        {
            // The dataset name serves as the geoprocessing input and is resolved against the
            // workspace environment set two lines below.
            string sourceClsName = ((IDataset)featClass).Name;
            IWorkspace uWs = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
            Geoprocessor gp = new Geoprocessor();
            // Lets later runs replace PointOverCheck and PointOverCheck_1 from earlier layers or
            // checks.
            gp.OverwriteOutput = true;
            gp.SetEnvironmentValue("workspace", uWs.PathName);

            //创建相交提取工具
            Intersect intTool = new Intersect();
            // The first pass gives Intersect this single class with a fixed 0.01 cluster
            // tolerance, so it works on the class's features against each other. The result is
            // written to PointOverCheck.
            intTool.cluster_tolerance = 0.01;

            object inFeatures = sourceClsName;
            object outFeatureClass = "PointOverCheck";
            intTool.in_features = inFeatures;
            intTool.out_feature_class = outFeatureClass;
            // ALL keeps every attribute, and INPUT keeps the output as points, matching the input
            // geometry type.
            intTool.join_attributes = "ALL";
            intTool.output_type = "INPUT";

            gp.Execute(intTool, null);

            string Message = "";
            bool hasError = false;
            // hasError becomes true when any message contains "ERROR" in any letter case. True
            // stops all later steps and the check fails with that message.
            for (int i = 0; i < gp.MessageCount; i++)
            {
                Message = gp.GetMessage(i);
                if (Message.ToUpper().IndexOf("ERROR") >= 0)
                {
                    hasError = true;
                    break;                    
                }
            }

            if (!hasError)
            {
                // The second pass intersects the source class with the first output, using the
                // rule's topologyTolerance, and writes PointOverCheck_1. The query below expects
                // that result to have columns named FID_<name> and FID_<name>_1.
                intTool.in_features = inFeatures + ";" + outFeatureClass;
                intTool.out_feature_class = outFeatureClass + "_1";
                intTool.join_attributes = "ALL";
                intTool.output_type = "INPUT";
                intTool.cluster_tolerance = topologyTolerance;
                gp.Execute(intTool, null);

                // Rescans only the second run's messages; without an error, Message simply holds
                // the last message read.
                hasError = false;
                for (int i = 0; i < gp.MessageCount; i++)
                {
                    Message = gp.GetMessage(i);
                    if (Message.ToUpper().IndexOf("ERROR") >= 0)
                    {
                        hasError = true;
                        break;
                    }
                }
            }
            if (hasError)
            {
                // Neither PointOverCheck nor Execute catches this, so a geoprocessing error ends
                // the whole check with that message text.
                throw new Exception(Message);
            }


            if (!hasError)
            {
                try
                {

                    // Built before the query so each result row can be tested against the layer's
                    // where clause.
                    _filterOids = GetFilterFeatureOIDs(_curCheckClass);

                    IFeatureClass resultFeatCls;
                    IFeatureWorkspace pFWs = (IFeatureWorkspace)uWs;
                    resultFeatCls = pFWs.OpenFeatureClass(outFeatureClass + "_1");

                    //自己和自己相交后自动添加一个自己的副本 +_1
                    string strQLEX = "FID_" + sourceClsName + "<>FID_" + sourceClsName + "_1";

                    string ftName = ((IDataset)resultFeatCls as IDataset).Name;
                    String checkedFieldsStr = GetCheckFieldsDiffSql();

                    // For a source named JZD with check fields A, B and C, the text becomes:
                    // Select * From PointOverCheck_1 where (FID_JZD<>FID_JZD_1) AND (A<>A_1 OR
                    // B<>B_1).
                    String sql = "Select * From " + ftName + " where (" + strQLEX + ")";
                    if (!string.IsNullOrEmpty(checkedFieldsStr))
                    {
                        sql = sql + " AND " + checkedFieldsStr;
                    }
                    DataTable dt;

                    // The helper is pointed at the topology workspace for this query and closed
                    // afterwards, on the success path and in the catch.
                    DBWorkspaceHelper.WorkSpace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                    dt = DBWorkspaceHelper.ExcuteQurey(sql);

                    foreach (DataRow row in dt.Rows)
                    {
                        // Both FIDs are read as text; the first becomes the error feature and the
                        // second is stored in RelatedFeatures.
                        String fidVal = row["FID_" + sourceClsName].ToString();
                        String fid1Val = row["FID_" + sourceClsName + "_1"].ToString();
                        // An empty filter list means no where clause for the layer. Otherwise a
                        // pair is reported only when the clause selects its first point.
                        if (_filterOids.Count > 0 && !_filterOids.Contains(Convert.ToInt32(fidVal)))
                        {
                            continue;
                        }

                        CheckError err = new CheckError();
                        // Both OID fields take the FID value from the intersect result.
                        err.ErrorFeatureOID = Convert.ToInt32(fidVal);
                        err.ErrorOldOID = Convert.ToInt32(fidVal);
                        err.ErrorDescription = string.Format("要素{0}与要素{1}存在重叠错误。", fidVal, fid1Val);

                        // The error is reported under the name GetOrgLayerName returns for the
                        // topology copy's name.
                        err.LayerName = GetOrgLayerName(sourceClsName);

                        err.Rule = this;

                        err.RelatedFeatures = fid1Val;

                        results.Add(err);
                    }

                    // On failure the catch logs and closes. Errors added before the failure stay
                    // in results, and the check still counts as run.
                    DBWorkspaceHelper.CloseDatabasae();
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                    DBWorkspaceHelper.CloseDatabasae();
                }

            }

        }

        /// <summary>
        /// Builds a clause of the form (F&lt;&gt;F_1 OR G&lt;&gt;G_1) with duplicate terms dropped.
        /// It returns an empty string when _checkFields is null or yields no terms, and the caller
        /// then adds no field condition. Exceptions are logged and whatever text has been built so
        /// far is returned.
        /// </summary>
        private String GetCheckFieldsDiffSql()
        {
            String sql = string.Empty;
            List<string> lstFields = new List<string>();
            try
            {
                if (_checkFields != null)
                {
                    // The loop stops at Count - 1. With fields A, B and C only indices 0 and 1
                    // become terms, and with a single field no term is produced.
                    for (int i = 0; i < _checkFields.Fields.Count - 1; i++)
                    {
                        CheckField checkField = _checkFields[i];
                        string temp = checkField.Name + "<>" + checkField.Name + "_1";
                        if (!lstFields.Contains(temp))
                        {
                            lstFields.Add(temp);
                        }
                    }

                }

                for (int i = 0; i < lstFields.Count; i++)
                {
                    string outStr = lstFields[i];
                    if (i == 0)
                    {
                        sql = sql + "(" + outStr;
                    }
                    else
                    {
                        sql = sql + " OR " + outStr;
                    }
                    // Closes the bracket only after the last term, so one term gives (A<>A_1).
                    if (i == lstFields.Count - 1)
                    {
                        sql += ")";
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return sql;
        }

        /// <summary>
        /// 获取原OID
        /// </summary>
        /// <param name="strLayer"></param>
        /// <param name="pFcls"></param>
        /// <param name="secId"></param>
        /// <returns></returns>
        private int GetOldSecondOID(String strLayer, IFeatureClass pFcls, int secId)
        {
            // Returns -1 when no row has FID_<layer> equal to secId or when the class has no
            // OldOID field. Otherwise it returns OldOID from the first matching row only, because
            // both paths leave the loop at once.
            int oldSecOID = -1;
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = "FID_" + strLayer + "=" + secId;
            IFeatureCursor pCursor = pFcls.Search(queryFilter, true);
            IFeature secFeat = pCursor.NextFeature();
            while (secFeat != null)
            {
                int indexOldOID = secFeat.Fields.FindField("OldOID");
                if (indexOldOID == -1)
                {
                    break;
                }
                oldSecOID = Convert.ToInt32(secFeat.get_Value(indexOldOID));
                break;
            }

            // Releases the recycling cursor and the feature read from it.
            ComReleaser.ReleaseCOMObject(pCursor);
            ComReleaser.ReleaseCOMObject(secFeat);

            return oldSecOID;
        }

        /// <summary>
        /// 点的检查字段的值是否相等
        /// </summary>
        /// <param name="pFeatureClass">检查图层</param>
        /// <param name="firstId">点一的OID</param>
        /// <param name="secondId">点二的OID</param>
        /// <returns>true：字段值相等；false：字段值不相等</returns>
        private bool CheckPointFldValEqual(IFeatureClass pFeatureClass, int firstId, int secondId)
        {
            // Counts the points as equal when there is no class or no check fields, and also,
            // through the catch, when any read fails. Values are compared as trimmed strings, so "
            // 12" and "12 " match, and the first field that differs returns false.
            if (pFeatureClass == null || _checkFields == null)
            {
                return true;
            }

            try
            {
                IDataset pDateset = pFeatureClass as IDataset;
                List<string> lstFldName = GetLayerCheckFields(_checkFields, pDateset.Name);
                IFeature pointFirstFeat = pFeatureClass.GetFeature(firstId);
                IFeature pointSecondFeat = pFeatureClass.GetFeature(secondId);
                int fldIndex;
                string firstFtAttributeVal, secondFtAttributeVal;
                foreach (string fldName in lstFldName)
                {
                    fldIndex = pFeatureClass.FindField(fldName);
                    firstFtAttributeVal = pointFirstFeat.get_Value(fldIndex).ToString();
                    secondFtAttributeVal = pointSecondFeat.get_Value(fldIndex).ToString();
                    if (firstFtAttributeVal.Trim() != secondFtAttributeVal.Trim())
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return true;
            }
        }

        /// <summary>
        /// 获取检查Featureclass中通过SQL语句过滤后点要素OID集合
        /// </summary>
        /// <param name="checkClass">检查图层</param>
        /// <returns>点要素OID集合</returns>
        private List<int> GetFilterFeatureOIDs(CheckClass checkClass)
        {
            // Returns an empty list when the rule has no where clause for this layer;
            // PointOverCheck reads that as no filter. If an exception occurs, it is swallowed and
            // the OIDs gathered so far are returned.
            List<int> lstRefIDs = new List<int>();
            try
            {

                string whereClause = GetWhereClause(this, checkClass.Name);
                if (!string.IsNullOrEmpty(whereClause))
                {

                    IFeatureCursor pCursor = null;
                    IQueryFilter pCheckFilter = new QueryFilterClass();
                    pCheckFilter.WhereClause = whereClause;
                    // Queries the source feature class, not its topology copy, so the OIDs it
                    // yields are compared against the FID values in the intersect result.
                    pCursor = checkClass.GetSourceFeatureClass().Search(pCheckFilter, true);
                    IFeature pFeature = pCursor.NextFeature();
                    while (pFeature != null)
                    {
                        lstRefIDs.Add(pFeature.OID);
                        pFeature = pCursor.NextFeature();
                    }
                    ComReleaser.ReleaseCOMObject(pCursor);
                }
                else
                {
                    return lstRefIDs;
                }



            }
            catch (Exception)
            {
            }

            return lstRefIDs;
        }
    }
}
