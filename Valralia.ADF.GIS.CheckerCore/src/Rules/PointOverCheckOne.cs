/*
 * Finds coincident points within each point layer of the check dataset and records each
 * overlapping pair as a check error. Execute walks the point check classes, stores the current
 * class and its source feature class in fields, and passes the topology-workspace copy to
 * PointOverCheck. That method runs the Intersect tool twice in the topology workspace, reads the
 * resulting feature pairs, and maps them back to source OIDs through the OldOID field. It can also
 * require configured attribute fields to match before reporting a pair. Pairs already recorded and
 * features outside the rule's where-clause filter are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geoprocessor;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public class PointOverCheckOne : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// 点重叠检查(单一图层)
        /// </summary>
        public PointOverCheckOne()
        {
            this.Name = "PointOverCheckOne";
            this.AliasName = "点重叠检查(单一图层)";
            this.helpString = "单一图层中不存在点重叠。例如，界址点不存在重叠现象，若发生重叠则两点要素均为点重叠错误。";
        }

        /// <summary>
        /// Set by Execute before each PointOverCheck call; used to build the OID filter for the
        /// class being checked.
        /// </summary>
        private CheckClass _curCheckClass;
        /// <summary>
        /// When null, CheckPointFldValEqual treats every geometric overlap as an error without
        /// comparing attributes.
        /// </summary>
        protected CheckFields _checkFields;
        /// <summary>
        /// 检查字段
        /// </summary>
        [System.ComponentModel.DisplayName("检查字段"), System.ComponentModel.Description("设置可判断点是否重复的字段"),
        System.ComponentModel.Category("基本设置")]
        public CheckFields CheckFields
        {
            get { return _checkFields; }
            set { _checkFields = value; }
        }

        /// <summary>
        /// Rebuilt for each checked class; an empty list means no filtering is applied.
        /// </summary>
        [NonSerialized]
        private List<int> _filterOids = null;
        /// <summary>
        /// Source feature class of the current check class; OldOID values from the intersect output
        /// are looked up in it when comparing attributes.
        /// </summary>
        [NonSerialized]
        private IFeatureClass _curFeatureClass;

        /// <summary>
        /// Passes if at least one check class is a point layer; non-point layers are only logged
        /// here and are skipped later by Execute rather than failing validation.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (base.CheckParaValid() == false)
            {
                return false;
            }
            int pointCheckClassCount = 0;
            string nosupport = "";
            foreach (CheckClass checkClass in this.checkFD.CheckClassList)
            {
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    if (nosupport == "")
                        nosupport = checkClass.Name;
                    else
                        nosupport += "," + checkClass.Name;
                }
                else
                {
                    pointCheckClassCount++;  
                }
            }
            if (pointCheckClassCount == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + this.checkFD.ToString() + "均不是点图层，将不会进行检查！");
                return false;
            }
            if (nosupport != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + nosupport + "不是点图层，将不会进行检查！");
            }

            return true;
        }

        public override bool Execute()
        {
            if (base.Execute() == false)
            {
                return false;
            }

            IFeatureClass curFeatureClass;
            foreach (CheckClass checkClass in this.checkFD.CheckClassList)
            {  
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPoint)
                {
                    continue;
                }
                // Both fields must be set before PointOverCheck runs, since it reads them for
                // filtering and attribute comparison.
                this._curCheckClass = checkClass;
                this._curFeatureClass = checkClass.GetSourceFeatureClass();
                
                // Geoprocessing runs on this copy in the topology workspace, while attribute
                // comparison uses the source class fetched on the line above.
                curFeatureClass = checkClass.GetSrcFeatClassFromTopoWks(ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace);
                if (curFeatureClass != null)
                {
                    this.PointOverCheck(curFeatureClass);
                }
            }


            // Returns true once all point classes are processed; a geoprocessing failure instead
            // surfaces as an exception from PointOverCheck.
            return true;
        }
        

        /// <summary>
        /// Builds an overlap table by intersecting the layer with itself and then with that result,
        /// and turns each row pairing two different features into at most one CheckError. Throws
        /// when the tool reports an error.
        /// </summary>
        private void PointOverCheck(IFeatureClass featClass)
        {
            string orgName = ((IDataset)featClass).Name;
            IWorkspace tempWks = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
            Geoprocessor processor = new Geoprocessor();
            // The output names are fixed, so overwriting lets each point class in Execute reuse
            // them.
            processor.OverwriteOutput = true;
            // Setting the workspace lets the bare dataset names below resolve inside the topology
            // workspace.
            processor.SetEnvironmentValue("workspace", tempWks.PathName);

            string strFeat, strOutline, strOutput;
            strFeat = orgName;

            strOutline = "PointOverCheck";
            strOutput = strOutline + "_1";

            //处理点
            ESRI.ArcGIS.AnalysisTools.Intersect pointIntersect = new ESRI.ArcGIS.AnalysisTools.Intersect();
            // The first pass uses a fixed 0.01 tolerance; the second pass below uses the rule's
            // topologyTolerance.
            pointIntersect.cluster_tolerance = 0.01;
            pointIntersect.in_features = strFeat;
            pointIntersect.out_feature_class = strOutline;
            pointIntersect.join_attributes = "ALL";
            pointIntersect.output_type = "INPUT";
            
            processor.Execute(pointIntersect, null);
            string message = "";
            bool error = false;
            // Any message containing "ERROR", in any letter case, marks the run as failed, and
            // that message becomes the exception text; a failed first pass skips the second.
            for (int i = 0; i < processor.MessageCount; i++)
            {
                message = processor.GetMessage(i);
                if (message.ToUpper().IndexOf("ERROR") >= 0)
                {
                    error = true;
                    break;
                }
            }
            
            if (error == false)
            {
                // The second pass intersects the original layer with the first result; its output
                // holds the "FID_<name>" and "FID_<name>_1" fields read below.
                pointIntersect.in_features = strFeat + ";" + strOutline;
                pointIntersect.out_feature_class = strOutput;
                pointIntersect.join_attributes = "ALL";
                pointIntersect.output_type = "INPUT";
                pointIntersect.cluster_tolerance = topologyTolerance;
                processor.Execute(pointIntersect, null);
                error = false;
                for (int i = 0; i < processor.MessageCount; i++)
                {
                    message = processor.GetMessage(i);
                    if (message.ToUpper().IndexOf("ERROR") >= 0)
                    {
                        error = true;
                        break;
                    }
                }
            }
            if (error)
            {
                throw new Exception(message);
            }
           
            
            if (error == false)
            {
                try
                {
                    ErrOIDMatchContainer errOidMatch = new ErrOIDMatchContainer();
                    errOidMatch.AllowRevertMatch = false;

                    _filterOids = GetFilterFeatureOIDs(this._curCheckClass);

                    IFeatureClass pFcls = ((IFeatureWorkspace)tempWks).OpenFeatureClass(strOutput);
                    int origFID = pFcls.Fields.FindField("FID_" + strFeat);
                    int currFID = pFcls.Fields.FindField("FID_" + strFeat + "_1");
                    // OldOID values read from the output are used as OIDs of the source feature
                    // class by the filter and the attribute comparison.
                    int origOld = pFcls.Fields.FindField("OldOID");

                    //排除自身情况
                    IQueryFilter query1 = new QueryFilterClass();
                    // Rows whose two FIDs are equal pair a feature with itself, which is not an
                    // overlap.
                    query1.WhereClause = "FID_" + strFeat + "<>" + "FID_" + strFeat + "_1";
                    IFeatureCursor errFeatCursor = pFcls.Search(query1, false);
                    IFeature errorFeat = errFeatCursor.NextFeature();
                    while (errorFeat != null)
                    {
                        int strOrgFID = Convert.ToInt32(errorFeat.get_Value(origFID));
                        int strCurrFID = Convert.ToInt32(errorFeat.get_Value(currFID));
                        int strOldOID = Convert.ToInt32(errorFeat.get_Value(origOld));
                        // Converts the second FID into an OldOID so both ends of the pair are in
                        // the source class's OID space.
                        int currOldSecOID = GetOldSecondOID(orgName, pFcls, strCurrFID);
                        // A pair already added through errOidMatch.Add below, checked directly and
                        // through ContainsRevertMatch, is not reported again.
                        if (errOidMatch.Contains(strOldOID, currOldSecOID) || errOidMatch.ContainsRevertMatch(strOldOID, currOldSecOID))
                        {
                            errorFeat = errFeatCursor.NextFeature();
                            continue;
                        }
                        // With a non-empty filter list, only features whose OldOID the where
                        // clause selected are reported; an empty list lets every pair through.
                        if (_filterOids.Count > 0 && !_filterOids.Contains(strOldOID))
                        {
                            errorFeat = errFeatCursor.NextFeature();
                            continue;
                        }
                        if (CheckPointFldValEqual(_curFeatureClass, strOldOID, currOldSecOID))
                        {
                            // ErrorFeatureOID holds the first feature and RelatedFeatures the
                            // second, both as source OIDs.
                            CheckError re = new CheckError();
                            re.ErrorFeatureOID = strOldOID;
                            re.ErrorOldOID = strOldOID;
                            re.ErrorDescription = string.Format("要素{0}与要素{1}存在重叠错误。", strOldOID.ToString(), currOldSecOID.ToString());

                            re.LayerName = GetOrgLayerName(orgName);
                            re.Rule = this;
                            re.RelatedFeatures = currOldSecOID.ToString();
                            this.results.Add(re);
                            errOidMatch.Add(strOldOID, currOldSecOID);
                        }

                        errorFeat = errFeatCursor.NextFeature();
                    }
                    // errorFeat is null here, since the loop only exits when NextFeature returns
                    // null.
                    ComReleaser.ReleaseCOMObject(errFeatCursor);
                    ComReleaser.ReleaseCOMObject(errorFeat);
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown, so Execute stops at the first failing
                    // class.
                    LogHelper.Error.Append(ex);
                    throw;
                }
            }

        }

        /// <summary>
        /// Returns the OldOID of the first row whose "FID_&lt;strLayer&gt;" equals secId, or -1
        /// when no row matches or the OldOID field is missing. For example, secId 12 finds a row
        /// with FID_&lt;strLayer&gt; = 12 and returns its OldOID.
        /// </summary>
        private int GetOldSecondOID(string strLayer,IFeatureClass pFcls, int secId)
        {
            int oldOID = -1;
            IQueryFilter query1 = new QueryFilterClass();
            query1.WhereClause = "FID_" + strLayer + "=" + secId;
            IFeatureCursor errFeatCursor = pFcls.Search(query1, true);
            IFeature feat = errFeatCursor.NextFeature();
            // The loop body runs at most once, because both of its paths end with break.
            while (feat != null)
            {
                int fldIdOld = feat.Fields.FindField("OldOID");
                if (fldIdOld == -1)
                {
                    break;
                }
                oldOID = Convert.ToInt32(feat.get_Value(fldIdOld));
                break;
            }
            ComReleaser.ReleaseCOMObject(errFeatCursor);
            ComReleaser.ReleaseCOMObject(feat);
            return oldOID;
        }

        /// <summary>
        /// Returns false only when a listed field differs between the two features. With no feature
        /// class, no check fields, or any exception, it returns true, so the pair is still
        /// reported.
        /// </summary>
        private bool CheckPointFldValEqual(IFeatureClass pFeatureClass, int firstId, int secondId)
        {
            if (pFeatureClass == null || this._checkFields == null)
            {
                return true;
            }
            try
            {
                IDataset ds = pFeatureClass as IDataset;
                List<string> fldList = GetLayerCheckFields(this._checkFields, ds.Name);
                IFeature pFeat = pFeatureClass.GetFeature(firstId);
                IFeature pFeat2 = pFeatureClass.GetFeature(secondId);
                foreach (string fldName in fldList)
                {
                    int idx = pFeatureClass.FindField(fldName);
                    string fValue = pFeat.get_Value(idx).ToString();
                    string fValue2 = pFeat2.get_Value(idx).ToString();
                    // Values are compared as trimmed strings, so " 12" and "12" count as equal.
                    if (fValue.Trim() != fValue2.Trim())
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
        /// Collects the source OIDs selected by the rule's where clause for this class. An empty
        /// where clause, or any exception while querying, yields an empty list, which
        /// PointOverCheck reads as no filter.
        /// </summary>
        private List<int> GetFilterFeatureOIDs(CheckClass checkClass)
        {
            List<int> filterOIDs = new List<int>();
            try
            {
                string whereClause = this.GetWhereClause(this, checkClass.Name);
                if (!string.IsNullOrEmpty(whereClause))
                {
                    IFeatureCursor featureCursor = null;
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = whereClause;
                    featureCursor = checkClass.GetSourceFeatureClass().Search(queryFilter, true); 
                    IFeature feature = featureCursor.NextFeature();
                    while (feature != null)
                    {
                        filterOIDs.Add(feature.OID);
                        feature = featureCursor.NextFeature();
                    }
                    ComReleaser.ReleaseCOMObject(featureCursor);
                }
                else
                {
                    return filterOIDs;
                }
            }
            catch (Exception)
            {
            }
            return filterOIDs;
        }
    }
}
