/*
 * Checks that each polygon in the origin layer lies inside a single polygon of the destination
 * layer. It intersects the two layers with the ArcGIS Intersect tool and compares each origin
 * feature's area with the area of its intersect piece, matched by BSM. Execute writes the
 * intersect output into temp.mdb in the application folder, which it first empties and compacts,
 * and reads each BSM's area back through an Access SQL query. ExecuteEx writes the output beside
 * the origin class and reads it with an ArcObjects cursor. Both start with base.Execute and stop
 * if it fails, and both record a CheckError for every origin row whose BSM has no piece or whose
 * area differs from that piece by more than 0.1. Both expect numeric BSM values, a Shape_Area
 * field and a JBNTTBBH field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.AnalysisTools;
using System.Data;

using System.Windows.Forms;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// OriginClass is the layer being checked and DestinationClass is the layer that must cover it;
    /// both come from the base class.
    /// </summary>
    [Serializable]
    public class AreaCoveredByArea : RelationLayerTopologyRuleBase
    {
        /// <summary>
        /// Sets the rule's display alias, name and help text, and selects the ArcGIS
        /// area-covered-by-area topology rule type.
        /// </summary>
        public AreaCoveredByArea()
        {
            AliasName = "基本农田保护图斑与基本农田保护片块空间范围一致性检查0";
            Name = "AreaCoveredByArea";
            helpString = "每个多边形要素都要被另一个要素类中的单个多边形覆盖。例如，建筑物多边形必须在宗地多边形内，不能出现跨越。不满足规则的地方产生多边形错误，修正的方法是调整第一类多边形，使它们不要和第二类有交叉，或者扩大第二个要素类中的某些多边形，使它们能覆盖第一类中的错误多边形。";//规则帮助描述
            topologyRuleType = esriTopologyRuleType.esriTRTAreaCoveredByArea;
        }
        /// <summary>
        /// Both layers must be polygon layers. Each failure logs which layer is wrong and returns
        /// false before the base validation runs, so the base checks only ever see two polygon
        /// layers.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (OriginClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的源图层：" + OriginClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            if (DestinationClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
            {
                this.AddLogMessage("待检数据集中参加拓扑的参照图层：" + DestinationClass.Name + "不是面图层，无法进行检查！");
                return false;
            }
            //调用父类验证
            if (!base.CheckParaValid()) return false;
            return true;
        }

        /// <summary>
        /// Variant of Execute that writes the intersect output into the origin class's own
        /// workspace (and its feature dataset, if it has one) and does not delete it afterwards.
        /// Returns false when base.Execute or the intersect fails, or when any step throws, for
        /// example when int.Parse meets a non-numeric BSM.
        /// </summary>
        public bool ExecuteEx()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                ProgressEventArgs pro = new ProgressEventArgs();
                // The origin class is both an intersect input and the table scanned row by row
                // below.
                IFeatureClass orignFeatureClass = this.originClass.GetSourceFeatureClass();
                IFeatureClass destinationFeatureClass = this.destinationClass.GetSourceFeatureClass();
                // A null outName makes GPIntersect use its default output name; 0 is passed as the
                // cluster tolerance.
                IFeatureClass intesectBySoft = GPIntersect(orignFeatureClass, destinationFeatureClass, null, 0);
                if (intesectBySoft == null)
                {
                    this.AddLogMessage("拓扑验证失败");
                    return false;
                }
                DisAreaFeatures(intesectBySoft, 0.1);
                // Maps each BSM to the Shape_Area of whichever intersect row the cursor returns
                // first; later rows with the same BSM are ignored. A feature split across two
                // covering polygons therefore keeps only one piece's area and fails the
                // comparison: a 500 feature cut into 300 and 200 records 300, and |500 − 300| =
                // 200 > 0.1.
                Dictionary<int, double> checkfeatures = new Dictionary<int, double>();
                ITable interTable = intesectBySoft as ITable;
                ICursor interCursor = interTable.Search(null, false);
                IRow interrow = null;
                while ((interrow = interCursor.NextRow()) != null)
                {
                    string oldbsm_qs = interrow.get_Value(interrow.Fields.FindField("BSM")).ToString();
                    double farea = 0;
                    // An unparsable Shape_Area leaves farea at 0, so any feature larger than 0.1
                    // is then reported as a mismatch.
                    double.TryParse(interrow.get_Value(interrow.Fields.FindField("Shape_Area")).ToString(), out farea);
                    // int.Parse throws on an empty or non-numeric BSM, which ends the whole check
                    // in the catch.
                    if (!checkfeatures.ContainsKey(int.Parse(oldbsm_qs)))
                    {
                        checkfeatures.Add(int.Parse(oldbsm_qs), farea);
                    }
                }
                ITable table = orignFeatureClass as ITable;
                ICursor cursor = table.Search(null, false);
                int registerOID = 0;
                pro.CurrentValue = registerOID;
                // Count is the total number of origin rows; CurrentValue advances by one for each
                // row visited.
                pro.Count = table.RowCount(null);
                IRow row = null;
                while ((row = cursor.NextRow()) != null)
                {
                    string errorDescription = "";
                    string oldbsm = row.get_Value(row.Fields.FindField("BSM")).ToString();
                    int iOldbsm = int.Parse(oldbsm);
                    int fidjbnttbbh = row.Fields.FindField("JBNTTBBH");
                    string fieldValue = row.get_Value(fidjbnttbbh).ToString();
                    // The "空" placeholder for an empty JBNTTBBH only affects this early
                    // description, because the text is rebuilt from the re-fetched feature before
                    // the error is stored.
                    if (string.IsNullOrEmpty(fieldValue))
                    {
                        fieldValue = "空";
                    }
                    // A BSM with no intersect piece means the feature does not overlap the
                    // destination layer at all.
                    if (!checkfeatures.ContainsKey(iOldbsm))
                    {
                        errorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                    }
                    else
                    {
                        double area = double.Parse(row.get_Value(row.Fields.FindField("Shape_Area")).ToString());
                        double farea = checkfeatures[iOldbsm];
                        // A feature counts as covered when its piece keeps its area to within 0.1.
                        // For example, 500.00 against 499.95 passes, while 500.00 against 499.80
                        // fails.
                        if (Math.Abs(area - farea) > 0.1)
                        {
                            errorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                        }
                        // Several origin rows can share one BSM, and the recorded piece cannot be
                        // tied to a particular row. The error is therefore cleared if any row with
                        // that BSM has an area within 0.1 of the recorded piece.
                        if (!string.IsNullOrEmpty(errorDescription))
                        {
                            List<IRow> lstRow = GetRepeatRows(table, oldbsm);
                            if (lstRow.Count > 1)
                            {
                                foreach (IRow rtmp in lstRow)
                                {
                                    double area_new = double.Parse(rtmp.get_Value(rtmp.Fields.FindField("Shape_Area")).ToString());
                                    double farea_old = checkfeatures[iOldbsm];
                                    //比较面积只要存在相等，则满足规则
                                    if (Math.Abs(area_new - farea_old) <= 0.1)
                                    {
                                        errorDescription = "";
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(errorDescription))
                    {
                        // The feature is fetched again by BSM. With duplicate BSMs, the JBNTTBBH,
                        // location, extent and error level come from the first matching feature,
                        // while both OIDs come from the current row.
                        IFeature tempFeature = GetFeatByBSM(orignFeatureClass, oldbsm);
                        fieldValue = tempFeature.get_Value(fidjbnttbbh).ToString();
                        errorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                        CheckError cError = new CheckError();
                        cError.ErrorFeatureBSM = oldbsm;
                        cError.ErrorDescription = errorDescription;
                        cError.ErrorFeatureOID = row.OID;
                        cError.ErrorOldOID = row.OID;
                        // LayerName and RelatedLayerName hold the dataset names of the checked
                        // class and the covering class.
                        cError.LayerName = (orignFeatureClass as IDataset).Name;
                        cError.RelatedLayerName = (destinationFeatureClass as IDataset).Name;
                        cError.Rule = this;
                        cError.ErrorLocateInfo = GetLoacation(tempFeature);
                        SetErrorExtentKeyValue(ref cError, tempFeature);
                        ProcessErrorLevel(originClass, tempFeature, ref cError);
                        this.results.Add(cError);
                    }
                    registerOID++;
                    pro.CurrentValue = registerOID;
                    InvokeProgress(pro);
                }
                // Only the origin cursor is released, and ClearTopology runs only when the loop
                // finishes without an exception.
                CommonUtil.ReleaseComObject(cursor);
                ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns every row whose BSM equals the value. The value is quoted only when the BSM
        /// field is a string. Returns null if the query throws.
        /// </summary>
        private List<IRow> GetRepeatRows(ITable pTable, string bsm)
        {
            try
            {
                List<IRow> lstRow = new List<IRow>();
                IQueryFilter pqueryfilter = new QueryFilterClass();
                IField field = pTable.Fields.get_Field(pTable.Fields.FindField("BSM"));
                if (field.Type == esriFieldType.esriFieldTypeString)
                {
                    pqueryfilter.WhereClause = string.Format("\"BSM\"='{0}'", bsm);
                }
                else
                {
                    pqueryfilter.WhereClause = string.Format("\"BSM\"={0}", bsm);
                }
                // The non-recycling cursor gives a separate IRow object per result, so every entry
                // in the list stays valid after the loop.
                ICursor pCursor = pTable.Search(pqueryfilter, false);
                IRow pRow = null;
                while ((pRow = pCursor.NextRow()) != null)
                {
                    lstRow.Add(pRow);
                }
                return lstRow;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }

        public override string GetHtmlContent()
        {
            return base.GetHtmlContent();
        }

        /// <summary>
        /// Rebuilds the error text from the JBNTTBBH of the origin feature whose ObjectID equals
        /// oraiginFeatureID; the target class, target ID and error arguments are not read. Returns
        /// an empty string when no feature matches or the query throws.
        /// </summary>
        public override string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, Valralia.ADF.GIS.CheckerCore.ICheckError error)
        {
            //基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内
            string desString = "";
            try
            {
                IFeatureClass pSourceFeatClass = OriginClass.GetSourceFeatureClass();
                IQueryFilter pQueryFilter = new QueryFilterClass();
                // The filter names the field ObjectID literally rather than reading the class's
                // OID field name.
                pQueryFilter.WhereClause = string.Format("\"ObjectID\"={0}", oraiginFeatureID);
                IFeatureCursor pSourceFeatureCursor = pSourceFeatClass.Search(pQueryFilter, false);
                IFeature pSourceFeat = pSourceFeatureCursor.NextFeature();
                if (pSourceFeat != null)
                {
                    int fidjbnttbbh = pSourceFeat.Fields.FindField("JBNTTBBH");
                    string fieldValue = pSourceFeat.get_Value(fidjbnttbbh).ToString();
                    desString = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return "";
            }
            return desString;
        }

        /// <summary>
        /// Runs the Identity tool with identityFeatureClass as the overlay and writes the result
        /// into the input's workspace, or into its feature dataset if it has one. Without outName,
        /// the output name is the input object's string form plus "_Identity". Returns the output
        /// reopened by name, or null if the tool or the reopen throws.
        /// </summary>
        private IFeatureClass GPIdentity(IFeatureClass inputFeatureClass, IFeatureClass identityFeatureClass, string outName, double tolerance)
        {
            IFeatureClass pOutFeatureClass = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                // OverwriteOutput lets a rerun replace an existing output of the same name instead
                // of failing.
                gp.OverwriteOutput = true;
                Identity pIdentity = new Identity();
                IDataset pDataset = inputFeatureClass as IDataset;
                string pPath = pDataset.Workspace.PathName;
                string pOutName = inputFeatureClass + "_Identity";
                if (inputFeatureClass.FeatureDataset != null)
                {
                    pPath = pPath + "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                if (!string.IsNullOrEmpty(outName))
                {
                    pOutName = outName;
                }
                pPath = pPath + "\\" + pOutName;
                pIdentity.in_features = inputFeatureClass;
                pIdentity.identity_features = identityFeatureClass;
                pIdentity.cluster_tolerance = tolerance;
                pIdentity.out_feature_class = pPath;
                gp.Execute(pIdentity, null);
                // The output is reopened from the workspace rather than the feature dataset; a
                // bare feature class name still resolves there because names are unique within a
                // geodatabase workspace.
                pOutFeatureClass = (pDataset.Workspace as IFeatureWorkspace).OpenFeatureClass(pOutName);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return pOutFeatureClass;
        }

        /// <summary>
        /// Intersects the two classes and writes the result beside the input class, using the
        /// input's dataset name plus "_Intersect" unless outName is given; an input named JBNTBHTB
        /// yields JBNTBHTB_Intersect. Returns the output reopened by name, or null when the tool or
        /// the reopen throws.
        /// </summary>
        private IFeatureClass GPIntersect(IFeatureClass inputFeatureClass, IFeatureClass intersectFeatureClass, string outName, double tolerance)
        {
            IFeatureClass pOutFeatureClass = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                Intersect pIntersect = new Intersect();
                IDataset pDataset = inputFeatureClass as IDataset;
                string pPath = pDataset.Workspace.PathName;
                string pOutName = (inputFeatureClass as IDataset).Name + "_Intersect";
                if (inputFeatureClass.FeatureDataset != null)
                {
                    pPath = pPath + "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                if (!string.IsNullOrEmpty(outName))
                {
                    pOutName = outName;
                }
                pPath = pPath + "\\" + pOutName;
                // Each input is passed as a full catalog path made of workspace path, optional
                // feature dataset and class name.
                string inputPath = (inputFeatureClass as IDataset).Workspace.PathName;
                if (inputFeatureClass.FeatureDataset != null)
                {
                    inputPath = inputPath + "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                inputPath = inputPath + "\\" + (inputFeatureClass as IDataset).Name;
                string intersectPath = (intersectFeatureClass as IDataset).Workspace.PathName;
                if (intersectFeatureClass.FeatureDataset != null)
                {
                    intersectPath = intersectPath + "\\" + intersectFeatureClass.FeatureDataset.Name;
                }
                intersectPath = intersectPath + "\\" + (intersectFeatureClass as IDataset).Name;
                // Both paths go into one multivalue string separated by ';', for example
                // "<ws>\DS\JBNTBHTB;<ws2>\JBNTBHPK", so the two inputs may live in different
                // workspaces.
                pIntersect.in_features = inputPath + ";" + intersectPath;
                pIntersect.out_feature_class = pPath;
                pIntersect.cluster_tolerance = tolerance;
                gp.Execute(pIntersect, null);
                pOutFeatureClass = (pDataset.Workspace as IFeatureWorkspace).OpenFeatureClass(pOutName);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return pOutFeatureClass;
        }

        /// <summary>
        /// Returns the first feature whose BSM equals value_bsm, quoting the value only for a
        /// string BSM field. Returns null when nothing matches or the query throws.
        /// </summary>
        private IFeature GetFeatByBSM(IFeatureClass featClass, string value_bsm)
        {
            try
            {
                IQueryFilter pqueryfilter = new QueryFilterClass();
                IField field = featClass.Fields.get_Field(featClass.Fields.FindField("BSM"));
                if (field.Type == esriFieldType.esriFieldTypeString)
                {
                    pqueryfilter.WhereClause = string.Format("\"BSM\"='{0}'", value_bsm);
                }
                else
                {
                    pqueryfilter.WhereClause = string.Format("\"BSM\"={0}", value_bsm);
                }
                IFeatureCursor pfeatcursor = featClass.Search(pqueryfilter, false);
                return pfeatcursor.NextFeature();
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// Main entry point for the check. The intersect output goes into temp.mdb in the startup
        /// folder under the origin class's own name, is read back through AccessDBHelper, and is
        /// deleted after the pass. Returns false when base.Execute or the intersect fails, or when
        /// any step throws, for example on a missing temp.mdb or a non-numeric BSM in the origin
        /// layer.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                ProgressEventArgs pro = new ProgressEventArgs();
                IFeatureClass orignFeatureClass = this.originClass.GetSourceFeatureClass();
                IFeatureClass destinationFeatureClass = this.destinationClass.GetSourceFeatureClass();
                // temp.mdb must already exist in the startup folder; it is not created here.
                string pName = Application.StartupPath + "\\temp.mdb";
                // The intersect output reuses the origin class name, so the SQL query and the
                // final delete both address the output by that name.
                string outFCName = (orignFeatureClass as IDataset).Name;
                // If the file cannot be opened, OpenPGDBWork returns null; DelectAllDataset then
                // throws and the catch returns false.
                IWorkspace ws = OpenPGDBWork(pName);
                //删除掉temp库中所有的数据
                DelectAllDataset(ws);
                //压缩temp库
                this.CompactMdb(ws);
                // Emptying temp.mdb beforehand frees the origin class's name for the output. The
                // returned class only serves as a success check here, because the output is read
                // back through SQL below.
                IFeatureClass intesectBySoft = GPIntersectEx(orignFeatureClass, destinationFeatureClass, outFCName, 0);
                if (intesectBySoft == null)
                {
                    this.AddLogMessage("拓扑验证失败");
                    return false;
                }
                Dictionary<int, double> checkfeatures = new Dictionary<int, double>();
                // The output table is read over a separate Access connection to the same file.
                // DataTable column lookup falls back to a case-insensitive match, so "BSM" finds
                // the bsm column named in the query.
                Valralia.ADF.MIS.DB.Public.Interface.IDBHelper db = new AccessDBHelper();
                db.DBPath = pName;
                db.connect();
                string sqlQSXZQ = "select bsm,Shape_Area from " + $"{outFCName}";
                DataTable dtTable = db.DoQueryEx(sqlQSXZQ);
                for (int i = 0; i < dtTable.Rows.Count; i++)
                {
                    string oldbsm_qs = dtTable.Rows[i]["BSM"].ToString();
                    string area_qs = dtTable.Rows[i]["Shape_Area"].ToString();
                    int ioldbsm_qs = 0;
                    // Unlike ExecuteEx, parse failures do not throw here: a non-numeric BSM
                    // becomes key 0 and an unreadable area becomes 0.
                    int.TryParse(oldbsm_qs, out ioldbsm_qs);
                    double farea_qs = 0;
                    double.TryParse(area_qs, out farea_qs);
                    if (!checkfeatures.ContainsKey(ioldbsm_qs))
                    {
                        checkfeatures.Add(ioldbsm_qs, farea_qs);
                    }
                }
                ITable table = orignFeatureClass as ITable;
                ICursor cursor = table.Search(null, false);
                int registerOID = 0;
                pro.CurrentValue = registerOID;
                pro.Count = table.RowCount(null);
                // Progress is reported once at 0 before the loop and then after every origin row.
                InvokeProgress(pro);
                IRow row = null;
                while ((row = cursor.NextRow()) != null)
                {
                    string errorDescription = "";
                    string oldbsm = row.get_Value(row.Fields.FindField("BSM")).ToString();
                    // The origin BSM is still parsed strictly, so an empty or non-numeric value
                    // ends the check in the catch.
                    int iOldbsm = int.Parse(oldbsm);
                    int fidjbnttbbh = row.Fields.FindField("JBNTTBBH");
                    string fieldValue = row.get_Value(fidjbnttbbh).ToString();
                    if (!checkfeatures.ContainsKey(iOldbsm))
                    {
                        errorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                    }
                    else
                    {
                        double area = double.Parse(row.get_Value(row.Fields.FindField("Shape_Area")).ToString());
                        double farea = checkfeatures[iOldbsm];
                        if (Math.Abs(area - farea) > 0.1)
                        {
                            errorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                        }
                        if (!string.IsNullOrEmpty(errorDescription))
                        {
                            List<IRow> lstRow = GetRepeatRows(table, oldbsm);
                            if (lstRow.Count > 1)
                            {
                                foreach (IRow rtmp in lstRow)
                                {
                                    double area_new = double.Parse(rtmp.get_Value(rtmp.Fields.FindField("Shape_Area")).ToString());
                                    double farea_old = checkfeatures[iOldbsm];
                                    //比较面积只要存在相等，则满足规则
                                    if (Math.Abs(area_new - farea_old) <= 0.1)
                                    {
                                        errorDescription = "";
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(errorDescription))
                    {
                        // As in ExecuteEx, the error details come from the first feature with this
                        // BSM, while the OIDs come from the current row.
                        IFeature tempFeature = GetFeatByBSM(orignFeatureClass, oldbsm);
                        fieldValue = tempFeature.get_Value(fidjbnttbbh).ToString();
                        errorDescription = string.Format("基本农田保护图斑(JBNTBHTB)中基本农田保护图斑编号(JBNTTBBH)为{0}的要素，不位于基本农田保护片块(JBNTBHPK)图层范围内", fieldValue);
                        CheckError cError = new CheckError();
                        cError.ErrorFeatureBSM = oldbsm;
                        cError.ErrorDescription = errorDescription;
                        cError.ErrorFeatureOID = row.OID;
                        cError.ErrorOldOID = row.OID;
                        cError.LayerName = (orignFeatureClass as IDataset).Name;
                        cError.RelatedLayerName = (destinationFeatureClass as IDataset).Name;
                        cError.Rule = this;
                        cError.ErrorLocateInfo = GetLoacation(tempFeature);
                        SetErrorExtentKeyValue(ref cError, tempFeature);
                        ProcessErrorLevel(originClass, tempFeature, ref cError);
                        this.results.Add(cError);
                    }
                    registerOID++;
                    pro.CurrentValue = registerOID;
                    InvokeProgress(pro);
                }
                // The temporary intersect output in temp.mdb is deleted after checking whenever
                // its workspace allows it.
                IDataset tempOutDataset = (ws as IFeatureWorkspace).OpenFeatureClass(outFCName) as IDataset;
                if (tempOutDataset.CanDelete())
                {
                    tempOutDataset.Delete();
                }
                CommonUtil.ReleaseComObject(cursor);
                ApplicationUtility.CurrentRuntime.CurrentTask.ClearTopology();
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the feature classes inside each feature dataset, then the standalone feature
        /// classes; the feature datasets themselves and plain tables are left in place. An
        /// exception in the first pass reaches the caller, while one in the second pass is logged
        /// and stops the remaining deletions.
        /// </summary>
        public void DelectAllDataset(IWorkspace pResWS)
        {
            IFeatureWorkspace pResFWS = pResWS as IFeatureWorkspace;
            IFeatureWorkspaceManage pFeatWsMng = pResFWS as IFeatureWorkspaceManage;
            IEnumDatasetName pDsNames = pResWS.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName pDsName = pDsNames.Next();
            while (pDsName != null)
            {
                IEnumDatasetName pEnumDsName = pDsName.SubsetNames;
                IDatasetName pChildDsName = pEnumDsName.Next();
                while (pChildDsName != null)
                {
                    if (pChildDsName.Type == esriDatasetType.esriDTFeatureClass)
                    {
                        pFeatWsMng.DeleteByName(pChildDsName);
                    }
                    pChildDsName = pEnumDsName.Next();
                }
                pDsName = pDsNames.Next();
            }
            IEnumDatasetName pTableNames = pResWS.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
            pDsName = pTableNames.Next();
            try
            {
                while (pDsName != null)
                {
                    pFeatWsMng.DeleteByName(pDsName);
                    pDsName = pTableNames.Next();
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Opens a personal geodatabase (.mdb) with the Access workspace factory; the 0 is the
        /// parent window handle. Logs the error and returns null on any failure.
        /// </summary>
        public IWorkspace OpenPGDBWork(string mdbfile)
        {
            try
            {
                IWorkspaceFactory pFact = new AccessWorkspaceFactoryClass();
                return pFact.OpenFromFile(mdbfile, 0);
            }
            catch (Exception ex) { Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex); return null; }
        }

        /// <summary>
        /// Compacts only when the workspace implements IDatabaseCompact and reports that it can. A
        /// failure is logged and swallowed, so Execute continues with an uncompacted file.
        /// </summary>
        public void CompactMdb(IWorkspace pws)
        {
            try
            {
                var DBcompact = pws as IDatabaseCompact;
                if (DBcompact != null && DBcompact.CanCompact())
                {
                    DBcompact.Compact();
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Takes the same inputs as GPIntersect, but writes the output at the root of temp.mdb in
        /// the startup folder instead of beside the input. The returned class is opened from the
        /// input class's workspace; Execute uses it only to detect failure.
        /// </summary>
        private IFeatureClass GPIntersectEx(IFeatureClass inputFeatureClass, IFeatureClass intersectFeatureClass, string outName, double tolerance)
        {
            IFeatureClass pOutFeatureClass = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                Intersect pIntersect = new Intersect();
                IDataset pDataset = inputFeatureClass as IDataset;
                string pPath = Application.StartupPath + "\\temp.mdb";
                string pOutName = (inputFeatureClass as IDataset).Name + "_Intersect";
                if (!string.IsNullOrEmpty(outName))
                {
                    pOutName = outName;
                }
                pPath = pPath + "\\" + pOutName;
                string inputPath = (inputFeatureClass as IDataset).Workspace.PathName;
                if (inputFeatureClass.FeatureDataset != null)
                {
                    inputPath = inputPath + "\\" + inputFeatureClass.FeatureDataset.Name;
                }
                inputPath = inputPath + "\\" + (inputFeatureClass as IDataset).Name;
                string intersectPath = (intersectFeatureClass as IDataset).Workspace.PathName;
                if (intersectFeatureClass.FeatureDataset != null)
                {
                    intersectPath = intersectPath + "\\" + intersectFeatureClass.FeatureDataset.Name;
                }
                intersectPath = intersectPath + "\\" + (intersectFeatureClass as IDataset).Name;
                pIntersect.in_features = inputPath + ";" + intersectPath;
                pIntersect.out_feature_class = pPath;
                pIntersect.cluster_tolerance = tolerance;
                gp.Execute(pIntersect, null);
                pOutFeatureClass = (pDataset.Workspace as IFeatureWorkspace).OpenFeatureClass(pOutName);
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
            return pOutFeatureClass;
        }
    }
}
