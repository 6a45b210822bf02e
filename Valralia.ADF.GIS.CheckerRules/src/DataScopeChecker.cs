/*
 * Checks that the features of each chosen layer lie inside a reference polygon layer by clipping
 * them against it and comparing what is left. Execute empties and compacts a scratch Access
 * geodatabase beside the executable, passes the reference class through GPBuffer into it, and then
 * runs the Clip tool for each check layer, writing the output into that scratch database under the
 * layer's own name. The clipped rows are read back with SQL into a map from BSM to measure, and
 * every row of the original layer is looked up there. A missing BSM, or for lines and polygons a
 * length or area differing by more than Tolerence, becomes a CheckError in results. GetRepeatRows
 * and GetFeatByBSM query the original layer by BSM, to drop reports among duplicate BSMs and to
 * locate the reported feature.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessor;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// A rule whose parameters are the layers to check, a polygon reference layer and a tolerance;
    /// CheckParaValid gates a run and Execute adds one CheckError per offending row to results.
    /// </summary>
    [Serializable]
    public class DataScopeChecker : RuleBase
    {
        private CheckDataset _checkDataset;
        /// <summary>
        /// Must resolve to a polygon feature class; CheckParaValid rejects any other shape.
        /// </summary>
        private CheckClass _refClass;
        /// <summary>
        /// Default 0.01; see Tolerence for its two uses.
        /// </summary>
        private double _tolerence = 0.01;

        public DataScopeChecker()
        {
            // Identity strings for the rule framework; the alias and help text are the same
            // sentence.
            this.name = "DataScopeChecker";
            this.aliasName = "除境界与行政区以外的图层要素是否超出行政区范围 ";
            this.helpString = "除境界与行政区以外的图层要素是否超出行政区范围 ";
            this.Category = "空间数据基本检查";
        }

        /// <summary>
        /// 检查数据集
        /// </summary>
        [Category("参数")]
        [DisplayName("检查图层集")]
        [Description("设置需要检查的点对象图层，支持多个点线面图层的选择")]
        public CheckDataset CheckDataset
        {
            get { return _checkDataset; }
            set { _checkDataset = value; }
        }

        /// <summary>
        /// 参考图层
        /// </summary>
        [Description("此参数用户可设置，参考面图层为XZQ图层")]
        [Category("参数")]
        [DisplayName("参考图层")]
        public CheckClass RefClass
        {
            get { return _refClass; }
            set { _refClass = value; }
        }

        /// <summary>
        /// 拓扑容差
        /// </summary>
        [Category("参数")]
        [Description("拓扑容差，单位：m")]
        [DisplayName("拓扑容差")]
        public double Tolerence
        {
            // Read by Execute twice: passed to GPBuffer when the reference class is prepared, and
            // used as the largest allowed absolute difference between an original and a clipped
            // Shape_Area or Shape_Length, in the units of those fields.
            get { return _tolerence; }
            set { _tolerence = value; }
        }

        /// <summary>
        /// Checks run in order and the first failure logs a message and returns false: the base
        /// rules, a named reference class, an openable source feature class for it, a polygon shape
        /// type, and at least one layer to check.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            // An empty Name counts the same as no reference class.
            if (_refClass == null || _refClass.Name == "")
            {
                this.AddLogMessage("未设置待查的字段,将跳过此项检查！");
                return false;
            }
            IFeatureClass pTemProcessFeatClass = _refClass.GetSourceFeatureClass();
            if (pTemProcessFeatClass == null)
            {
                this.AddLogMessage(String.Format("检查数据集中不存在图层行政区,将跳过此项检查！"));
                return false;
            }
            if (pTemProcessFeatClass.ShapeType != ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
            {
                this.AddLogMessage("参考面图层必须为线图层！");
                return false;
            }
            if (_checkDataset == null || _checkDataset.CheckClassList == null || _checkDataset.CheckClassList.Count <= 0)
            {
                this.AddLogMessage("检查数据集中检查图层未设置，将跳过此项检查");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false when base.Execute fails, when the reference class has no features, or when
        /// an exception escapes the per-layer loop; an error inside one layer is logged and the
        /// loop moves on. Findings go only into results, not into the return value.
        /// </summary>
        public override bool Execute()
        {
            try
            {
                #region 参数检查

                if (!base.Execute())
                {
                    return false;
                }
                // Progress counts layers, so Count is the number of check classes and CurrentValue
                // advances once per layer finished by either the try block or the catch.
                ProgressEventArgs proArgs = new ProgressEventArgs();
                proArgs.Count = _checkDataset.CheckClassList.Count;
                proArgs.Message = "开始检查....";
                proArgs.CurrentValue = 0;
                int index = 0;
                this.InvokeProgress(proArgs);

                IFeatureClass pSrcFeatureClass = _refClass.GetSourceFeatureClass();
                int iCount = pSrcFeatureClass.FeatureCount(null);
                // An empty reference layer stops the run before the scratch database is opened or
                // emptied.
                if (iCount <= 0)
                {
                    this.AddLogMessage("外部行政区数据未导入或者行政区图层要素为空！");
                    return false;
                }
                IFeatureClass pEmptyFeatClass = null;
                // Scratch personal geodatabase next to the executable. It is opened, stripped of
                // feature classes and compacted before each run, so outputs left by an earlier run
                // are not read as this run's clip results. A failed open yields null, and
                // DelectAllDataset then throws into the outer catch.
                string strTempPath = Application.StartupPath + "\\temp.mdb";
                IWorkspace pTempWs = OpenPGDBWork(strTempPath);
                DelectAllDataset(pTempWs);
                CompactMdb(pTempWs);
                // pSrcFeatureClass is rebound to GPBuffer's output in the scratch workspace. From
                // here on, clipping, RelatedLayerName and the final delete all refer to that
                // output, not to the user's reference class.
                pSrcFeatureClass = GPBuffer(pSrcFeatureClass, pTempWs,"",_tolerence);
                #endregion

                #region 检查逻辑

                //检查图层的属性是否与行政区重复，且几何要素(点，线，面)超出行政区范围
                foreach (CheckClass pCheckClass in _checkDataset.CheckClassList)
                {
                    //1.相交
                    //2.取克隆对象
                    //3.对比属性是否重合---差异
                    try
                    {
                        IFeatureClass pCheckFeatClass = pCheckClass.GetSourceFeatureClass();
                        // A check class whose source cannot be opened produces no findings but is
                        // still counted in progress.
                        if (pCheckFeatClass != null)
                        {
                            //1.相交
                            string strReturn = GetClipFeatClass(pCheckFeatClass, pSrcFeatureClass,"",0d,strTempPath);

                            // The five-argument GetClipFeatClass writes the clip into the scratch
                            // database under the layer's own dataset name and returns the
                            // geoprocessor messages. Success is recognised only by the text
                            // "successfully." in them. A null return from a failed call throws
                            // here and is handled by the per-layer catch.
                            if (strReturn.ToLower().Contains("successfully.") == false)
                            {
                                this.AddLogMessage(String.Format("图层{0}异常", pCheckClass.Name));
                                // continue skips the progress update at the end of the try block.
                                continue;
                            }

                            //建立哈希表
                            IDataset pCheckDataset = pCheckFeatClass as IDataset;
                            // Maps BSM to the clipped feature's measure: area for polygons, length
                            // for polylines and 0 for other shapes. Only the first clipped row per
                            // BSM is kept, and a BSM or measure that fails to parse is stored as
                            // 0.
                            Dictionary<int, double> pDic = new Dictionary<int, double>();
                            // The SQL below reads the scratch .mdb directly, where the clip output
                            // has the same table name as the original layer, so pCheckDataset.Name
                            // addresses the clipped copy.
                            IDBHelper pDbHelper = new AccessDBHelper();
                            pDbHelper.DBPath = strTempPath;
                           
                            if(pCheckFeatClass.ShapeType == esriGeometryType.esriGeometryPolygon)
                            {
                                //2.克隆对象
                                string strSql = string.Format("select bsm,Shape_Area from {0}", pCheckDataset.Name);
                                DataTable pDt = pDbHelper.DoQueryEx(strSql);
                                // A null table means the clipped copy could not be read; the layer
                                // is skipped without findings.
                                if (pDt == null)
                                {
                                    continue;
                                }
                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    string strBSM = pDt.Rows[i]["BSM"].ToString();
                                    string strArea = pDt.Rows[i]["Shape_Area"].ToString();
                                    int iBSM = 0;
                                    int.TryParse(strBSM, out iBSM);
                                    double iArea = 0;
                                    double.TryParse(strArea, out iArea);
                                    if (!pDic.ContainsKey(iBSM))
                                    {
                                        pDic.Add(iBSM, iArea);
                                    }
                                }
                            }
                            else
                            {
                                //2.克隆对象
                                string strSql = string.Format("Select bsm,{1} as Shape_Area from {0}", pCheckDataset.Name, pCheckFeatClass.ShapeType == esriGeometryType.esriGeometryPolyline ? "Shape_Length" : "0");
                                // For non-polygon layers the query aliases Shape_Length, or the
                                // literal 0 for other shapes, as Shape_Area, so the same row loop
                                // fills the map.
                                pDbHelper.connect();
                                DataTable pDt = pDbHelper.DoQueryEx(strSql);

                                if (pDt == null)
                                {
                                    continue;
                                }
                                for (int i = 0; i < pDt.Rows.Count; i++)
                                {
                                    string strBSM = pDt.Rows[i]["BSM"].ToString();
                                    string strArea = pDt.Rows[i]["Shape_Area"].ToString();
                                    int iBSM = 0;
                                    int.TryParse(strBSM, out iBSM);
                                    double iArea = 0;
                                    double.TryParse(strArea, out iArea);
                                    if (!pDic.ContainsKey(iBSM))
                                    {
                                        pDic.Add(iBSM, iArea);
                                    }
                                }
                            }

                            // pCheckTable is the original check layer, not the clipped copy.
                            // Its rows are walked and looked up in pDic, so a BSM
                            // missing from the clipped copy means the clip dropped that feature
                            // entirely.
                            ITable pCheckTable = pCheckFeatClass as ITable;
                            int iCurrentCount = pCheckTable.RowCount(null);
                            int iCurrentIndex = 0;
                            ICursor pCursor = pCheckTable.Search(null, false);
                            IRow pRow = null;
                            string messageLog = "";
                            // messageLog is reset for each row; if it is non-empty when the row is
                            // finished, an error is raised.
                            while ((pRow = pCursor.NextRow()) != null)
                            {
                                messageLog = "";
                                //3.根据要素的BSM,查找行政区是否存在此BSM
                                string strBSM = pRow.get_Value(pRow.Fields.FindField("BSM")).ToString();
                                // int.Parse throws on a non-integer or empty BSM, which ends this
                                // layer's scan through the per-layer catch.
                                int iBSM = int.Parse(strBSM);
                                // For point layers this presence test is the only check, because
                                // the measure comparison below is skipped for them.
                                if (!pDic.ContainsKey(iBSM))
                                {
                                    messageLog = string.Format("{0}({1})图层存在标识码(BSM){2}的要素超出行政区范围", pCheckClass.AliasName, pCheckClass.Name, strBSM);
                                }
                                else if (pCheckFeatClass.ShapeType != esriGeometryType.esriGeometryPoint)
                                {
                                    //获取线，面的图形属性，并判断是否对的上
                                    string strMeasureField = pCheckFeatClass.ShapeType == esriGeometryType.esriGeometryPolyline ? "Shape_Length" : "Shape_Area";
                                    double pArea = double.Parse(pRow.get_Value(pRow.Fields.FindField(strMeasureField)).ToString());
                                    double pXZQArea = pDic[int.Parse(strBSM)];
                                    // The original area is compared with the clipped area for the
                                    // same BSM. For example, 100.000 against 99.985 gives 0.015,
                                    // which exceeds the default 0.01 and is reported. For
                                    // polyline layers both values are Shape_Length instead.
                                    if (Math.Abs(pArea - pXZQArea) > Tolerence)
                                    {
                                        messageLog = string.Format("{0}({1})图层存在标识码(BSM){2}的要素超出行政区范围", pCheckClass.AliasName, pCheckClass.Name, strBSM);
                                    }
                                    if (!string.IsNullOrEmpty(messageLog))
                                    {
                                        //查询BSM值在克隆表中是否为多行
                                        List<IRow> featList = GetRepeatRows(pCheckTable, strBSM);

                                        if (featList.Count > 1)
                                        {
                                            foreach (IRow row in featList)
                                            {
                                                double pArea1 = double.Parse(row.get_Value(row.Fields.FindField(strMeasureField)).ToString());
                                                double pXZQArea1 = pDic[int.Parse(strBSM)];
                                                if (Math.Abs(pArea1 - pXZQArea1) <= Tolerence)
                                                {
                                                    messageLog = "";
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(messageLog))
                                {
                                    // The location and extent come from the first feature
                                    // GetFeatByBSM finds for this BSM, while both OIDs come from
                                    // the current row; they are the same feature only when the BSM
                                    // is unique.
                                    IFeature pFeat = GetFeatByBSM(pCheckFeatClass, strBSM);
                                    //4.生成error
                                    CheckError pError = new CheckError();
                                    pError.Rule = this;
                                    pError.ErrorFeatureBSM = strBSM;
                                    pError.ErrorOldOID = pRow.OID;
                                    pError.ErrorFeatureOID = pRow.OID;
                                    pError.FieldName = "BSM";
                                    pError.ErrorDescription = messageLog;
                                    pError.LayerName = (pCheckFeatClass as IDataset).Name;
                                    // Names the GPBuffer output, which is deleted after the loop.
                                    pError.RelatedLayerName = (pSrcFeatureClass as IDataset).Name;
                                    pError.ErrorLocateInfo = this.GetLoacation(pFeat);
                                    SetErrorExtentKeyValue(ref pError, pFeat);
                                    base.ProcessErrorLevel(pCheckClass, pFeat, ref pError);
                                    results.Add(pError);
                                }
                                iCurrentIndex++;
                            }
                            // Releases this layer's cursor and closes the scratch database
                            // connection before the next layer.
                            CommonUtil.ReleaseComObject(pCursor);
                            pDbHelper.DisConnect();
                        }

                        index++;
                        proArgs.CurrentValue = index;
                        proArgs.Message = String.Format("正在检查第{0}/{1}个图层：{2}", index, _checkDataset.CheckClassList.Count, pCheckClass.AliasName);
                        this.InvokeProgress(proArgs);
                    }
                    catch (Exception e)
                    {
                        // The catch repeats the progress step, so a failing layer still advances
                        // CurrentValue. It logs the exception instead of stopping the remaining
                        // layers.
                        index++;
                        proArgs.CurrentValue = index;
                        proArgs.Message = String.Format("正在检查第{0}/{1}个图层：{2}", index, _checkDataset.CheckClassList.Count, pCheckClass.AliasName);
                        this.InvokeProgress(proArgs);
                        LogHelper.Error.Append(e);
                        if (pEmptyFeatClass != null && (pEmptyFeatClass as IDataset).CanDelete())
                        {
                            (pEmptyFeatClass as IDataset).Delete();
                        }
                    }
                }
                #endregion

                // Deletes the GPBuffer result from the scratch database; the user's reference
                // class is untouched because pSrcFeatureClass was rebound earlier. The clipped
                // layer copies stay until the next run empties the database.
                if ((pSrcFeatureClass as IDataset).CanDelete())
                {
                    (pSrcFeatureClass as IDataset).Delete();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开mdb数据库
        /// </summary>
        /// <param name="mdbfile"></param>
        /// <returns></returns>
        public IWorkspace OpenPGDBWork(string mdbfile)
        {
            // Opens the given .mdb through the Access workspace factory; any failure is logged and
            // null is returned, so callers must handle a null workspace.
            try
            {
                IWorkspaceFactory pWsf = new AccessWorkspaceFactoryClass();
                return pWsf.OpenFromFile(mdbfile, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// 压缩数据库
        /// </summary>
        /// <param name="pws"></param>
        public void CompactMdb(IWorkspace pws)
        {
            try
            {
                // Compacts only when the workspace supports IDatabaseCompact and reports that it
                // can compact; other workspaces are left alone, and errors are logged and
                // swallowed.
                IDatabaseCompact pDataComp = pws as IDatabaseCompact;
                if (pDataComp != null && pDataComp.CanCompact())
                {
                    pDataComp.Compact();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 删除数据库中的数据
        /// </summary>
        /// <param name="pResWS"></param>
        public void DelectAllDataset(IWorkspace pResWS)
        {
            // Removes feature classes in two passes: first those inside each feature dataset, then
            // the standalone ones. The feature datasets themselves, and other dataset kinds such
            // as tables, remain. Only the second pass is guarded, so a failure in the first
            // propagates to the caller.
            IFeatureWorkspace pFeatWS = pResWS as IFeatureWorkspace;
            IFeatureWorkspaceManage pFeatWSMgr = pFeatWS as IFeatureWorkspaceManage;
            IEnumDatasetName pEnumDatasetNameFeatDataset = pResWS.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
            IDatasetName pDatasetName = pEnumDatasetNameFeatDataset.Next();
            IEnumDatasetName pEnumDatasetNameFeatCls;
            while (pDatasetName != null)
            {
                pEnumDatasetNameFeatCls = pDatasetName.SubsetNames;
                IDatasetName pDatasetNameFeatCls = pEnumDatasetNameFeatCls.Next();
                while (pDatasetNameFeatCls != null)
                {
                    // Subset names can include other dataset kinds, so only feature classes are
                    // deleted.
                    if (pDatasetNameFeatCls.Type == esriDatasetType.esriDTFeatureClass)
                        pFeatWSMgr.DeleteByName(pDatasetNameFeatCls);
                    pDatasetNameFeatCls = pEnumDatasetNameFeatCls.Next();
                }
                pDatasetName = pEnumDatasetNameFeatDataset.Next();
            }
            IEnumDatasetName pEnumDatasetNameFeatCls1 = pResWS.get_DatasetNames(esriDatasetType.esriDTFeatureClass);

            pDatasetName = pEnumDatasetNameFeatCls1.Next();
            try
            {
                while (pDatasetName != null)
                {

                    // An exception here stops the remaining deletions and is only logged.
                    pFeatWSMgr.DeleteByName(pDatasetName);
                    pDatasetName = pEnumDatasetNameFeatCls1.Next();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// /根据BSM值获取FEATURE
        /// </summary>
        /// <param name="featClass">图层</param>
        /// <param name="value_bsm">BSM值</param>
        /// <returns></returns>
        private IFeature GetFeatByBSM(IFeatureClass featClass, string value_bsm)
        {
            try
            {
                // Builds a where clause that suits the BSM field's type: quoted for string fields,
                // bare otherwise. Returns the first matching feature, null when none matches, and
                // null after logging when the lookup or query fails.
                IQueryFilter pQueryFilter = new QueryFilterClass();
                IField pField = featClass.Fields.get_Field(featClass.Fields.FindField("BSM"));
                if (pField.Type == esriFieldType.esriFieldTypeString)
                {
                    pQueryFilter.WhereClause = string.Format("\"BSM\"='{0}'", value_bsm );
                }
                else
                {
                    pQueryFilter.WhereClause = string.Format("\"BSM\"={0}", value_bsm);
                }

                IFeatureCursor pFeatCur = featClass.Search(pQueryFilter, false);
                return pFeatCur.NextFeature();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// GP操作
        /// </summary>
        /// <param name="srcFeatClass"></param>
        /// <param name="trgFeatClass"></param>
        /// <param name="name"></param>
        /// <param name="tolreance"></param>
        protected IFeatureClass GetClipFeatClass(IFeatureClass srcFeatClass, IFeatureClass trgFeatClass, string name, double tolreance)
        {
            // Runs the Clip tool with OverwriteOutput set and writes beside the source: into its
            // workspace, or inside its feature dataset when it has one. The output is named after
            // the source plus _Clip unless name is given. The result is reopened by name from the
            // source workspace and returned; any failure is logged and gives null.
            IFeatureClass pClipFeatCls = null;
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                IDataset pDataset = srcFeatClass as IDataset;
                string newname = pDataset.Name + "_Clip";
                if (!string.IsNullOrEmpty(name))
                {
                    newname = name;
                }
                string path = pDataset.Workspace.PathName;
                if (srcFeatClass.FeatureDataset != null)
                {
                    path = System.IO.Path.Combine(path, srcFeatClass.FeatureDataset.Name);
                }
                string outputFile = path + @"\" + newname;

                ESRI.ArcGIS.AnalysisTools.Clip process = new ESRI.ArcGIS.AnalysisTools.Clip();
                process.in_features = srcFeatClass;
                process.clip_features = trgFeatClass;
                process.cluster_tolerance = tolreance;
                process.out_feature_class = outputFile;

                gp.Execute(process, null);
                pClipFeatCls = (pDataset.Workspace as IFeatureWorkspace).OpenFeatureClass(newname);
                return pClipFeatCls;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// The same Clip run, but the output goes into strTmpPath, the scratch .mdb, under the
        /// source's own dataset name unless name is given. Instead of opening the result, it joins
        /// every geoprocessor message with CRLF and returns that text, which Execute scans for
        /// success. An exception is logged and gives null.
        /// </summary>
        protected string GetClipFeatClass(IFeatureClass srcFeatClass, IFeatureClass trgFeatClass, string name, double tolreance, string strTmpPath)
        {
            try
            {
                Geoprocessor gp = new Geoprocessor();
                gp.OverwriteOutput = true;
                IDataset pDataset = srcFeatClass as IDataset;
                string newname = pDataset.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    newname = name;
                }
                string path = pDataset.Workspace.PathName;
                if (srcFeatClass.FeatureDataset != null)
                {
                    path = Path.Combine(path, srcFeatClass.FeatureDataset.Name);
                }
                string outputFile = strTmpPath + @"\" + newname;

                ESRI.ArcGIS.AnalysisTools.Clip process = new ESRI.ArcGIS.AnalysisTools.Clip();
                process.in_features = srcFeatClass;
                process.clip_features = trgFeatClass;
                process.cluster_tolerance = tolreance;
                process.out_feature_class = outputFile;

                gp.Execute(process, null);
                string message = "";
                for (int i = 0; i < gp.MessageCount; i++)
                {
                    message += gp.GetMessage(i) + "\r\n";
                }
                return message;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        //BSM查询后获取
        private List<IRow> GetRepeatRows(ITable pTable, string bsm)
        {
            try
            {
                // Collects every row of pTable whose BSM equals the value, reading the cursor to
                // the end. The value is written unquoted, unlike GetFeatByBSM, which quotes it for
                // string fields. A failure is logged and returns null.
                List<IRow> pList = new List<IRow>();
                IQueryFilter pQueryFilter = new QueryFilterClass();
                
                pQueryFilter.WhereClause = string.Format("\"BSM\"={0}", bsm);
                
                ICursor pCursor = pTable.Search(pQueryFilter, false);
                IRow pRow = null;
                while ((pRow = pCursor.NextRow()) != null)
                {
                    pList.Add(pRow);
                }
                return pList;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }
    }

}
