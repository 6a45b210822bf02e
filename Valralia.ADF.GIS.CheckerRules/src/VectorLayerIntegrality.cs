/*
 * Compares the layers a check model expects against the feature classes actually found in the
 * current task's data workspace. It reports required layers that are missing, layers with no
 * features, and layers whose geometry type differs from the model's layer type. Execute gathers
 * the model list and the workspace's feature classes, sets the progress total, and hands both to
 * ComparerFCS, which adds errors to the rule's results. Names on both sides are upper-cased, and
 * owner prefixes are stripped from workspace names before matching. GetHtmlContent separately
 * renders the model's required layers as an HTML table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerRules.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 附件图层完整性
    /// </summary>   

    [Serializable]
    public class VectorLayerIntegrality : VectorStructRuleBase
    {
         /// <summary>
         /// Not serialized, so after deserialization this is null until Execute creates a fresh
         /// instance, which happens before any progress is reported.
         /// </summary>
         [NonSerialized]
        private ProgressEventArgs progressArgs = new ProgressEventArgs();
        /// <summary>
        /// Progress total set by Execute: the number of model layers plus the number of feature
        /// classes found in the workspace.
        /// </summary>
        private  int allCount = 0;
        /// <summary>
        /// Running progress position, incremented by both ComparerFCS and ComparerTable. Execute
        /// does not set it back to 0 before comparing.
        /// </summary>
        private  int iCount = 0;

        public VectorLayerIntegrality()
        {
            name = "VectorLayerIntegrality";
            aliasName = "必选图层是否齐备，是否满足《调整版》的要求";
            helpString = "必选图层是否齐备，是否满足《调整版》的要求";
        }

        /// <summary>
        /// Adds no checks of its own; the result is whatever the base class check returns.
        /// </summary>
        public override bool CheckParaValid()
        {
            //父类参数检查
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the base Execute fails. Otherwise it returns true after comparing,
        /// however many errors were found.
        /// </summary>
        public override bool Execute()
        {
            //父类检查
            if (!base.Execute())
            {
                return false;
            }
            
            IList<CheckClass> ltCheckFCS = this.GetModelCheckClassList();
            IList<CheckTable> ltCheckTBS = this.GetModelCheckTableList();

            // The workspace comes from the running task's current check object, not from a rule
            // parameter. It is cast to IFeatureWorkspace so its feature classes can be enumerated.
            IWorkspace ws = ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;

            IFeatureWorkspace ipWs = (IFeatureWorkspace)ws;

            ArrayList arrayFC = new ArrayList();
            List<ITable> arrayTB = new List<ITable>();

            // Fills arrayFC with every feature class in the workspace, including those inside
            // feature datasets.
            GetFeatureClass(ipWs, ref arrayFC);

            progressArgs = new ProgressEventArgs();
            // For example, 12 model layers and 10 found feature classes give a total of 22. The
            // position itself is advanced only by the model-layer loop in ComparerFCS.
            allCount = ltCheckFCS.Count + arrayFC.Count;

            progressArgs.Count = this.allCount;

            // The same total is also exposed through the base class TotalCount.
            TotalCount = allCount;

            //比较图层结构
            ComparerFCS(ltCheckFCS, arrayFC, this.results);
            return true;
        }

        #region 比较图层结构和属性表结构
        /// <summary>
        /// For each model entry it first tests presence by name. Only a present layer goes on to
        /// the empty and geometry-type tests, so one layer can produce both an empty error and a
        /// type error.
        /// </summary>
        private void ComparerFCS(IList<CheckClass> oriFCS, ArrayList desFCS,
            List<CheckError> errors)
        {
            string strOriFCSName = "";
            CheckError error;
            // Workspace names, upper-cased and stripped of any owner prefix. The upper-cased model
            // names are matched against this list.
            ArrayList arrayDesFC = AssemblyNameListFormFC(desFCS);
            //获取规则对比图层名
            ArrayList arrayRuleFCS = AssemblyNameListFormCheckFC(oriFCS);

            for (int i = 0; i < oriFCS.Count; i++)
            {

                // The counter advances before the null and skip tests. Entries skipped by continue
                // bypass the progress call at the end of the loop.
                iCount++;
                if (oriFCS[i] == null)
                {
                    continue;
                }
                strOriFCSName = oriFCS[i].Name.ToUpper();
                // These four layer names are never checked by this rule, whether present or not.
                if (strOriFCSName.ToUpper() == "XZQGJ" || strOriFCSName.ToUpper() == "DLTB"
                    || strOriFCSName.ToUpper() == "XZQ" || strOriFCSName.ToUpper() == "GHJBNTTZ")
                {
                    continue;
                }

                if (!arrayDesFC.Contains(strOriFCSName))
                {
                    // A missing layer is reported only when the model marks it as required;
                    // missing optional layers are passed over without an error.
                    if (oriFCS[i].NoMust == false)
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriFCSName;
                        error.ErrorDescription = string.Format("{0}({1})图层缺失", this.TranslateLayerName(strOriFCSName), strOriFCSName);
                        // OIDs of -1 mark a layer-level error that is not tied to any feature.
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;

                        //设置错误级别
                        ProcessErrorLevel(enumFeatureLevel.Normal);

                        errors.Add(error);
                    }
                }
                else
                {
                    CheckClass checkFC = oriFCS[i];
                    // The feature class is opened through the model entry rather than taken from
                    // the workspace list; the name match above only establishes that the layer is
                    // present.
                    IFeatureClass ipDesFC = checkFC.GetSourceFeatureClass();

                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = "";
                    // An empty WhereClause counts every feature, so a count of zero means the
                    // layer exists but holds no features.
                    if (ipDesFC.FeatureCount(queryFilter) == 0)
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriFCSName;
                        error.ErrorDescription = string.Format("{0}({1})图层为空", this.TranslateLayerName(strOriFCSName), strOriFCSName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;

                        //设置错误级别
                        ProcessErrorLevel(enumFeatureLevel.Normal);

                        errors.Add(error);
                    }

                    // Each model layer type is compared against one ESRI geometry type: point
                    // against Point, line against Polyline, and polygon against Polygon.
                    if (checkFC.FeatureLayerType == enumFeatureLayerType.FTPoint)
                    {
                        if (ipDesFC.ShapeType != esriGeometryType.esriGeometryPoint)
                        {
                            GetGeometryTypeDesc(ipDesFC.ShapeType);

                            error = new CheckError();
                            error.Rule = this;
                            error.LayerName = strOriFCSName;
                            error.ErrorDescription = string.Format("{0}({1})图层应该为点层", this.TranslateLayerName(strOriFCSName), strOriFCSName);
                            error.ErrorOldOID = -1;
                            error.ErrorFeatureOID = -1;

                            //设置错误级别
                            ProcessErrorLevel(enumFeatureLevel.Normal);

                            errors.Add(error);
                        }
                    }

                    if (checkFC.FeatureLayerType == enumFeatureLayerType.FTLine)
                    {
                        if (ipDesFC.ShapeType != esriGeometryType.esriGeometryPolyline)
                        {
                            GetGeometryTypeDesc(ipDesFC.ShapeType);

                            error = new CheckError();
                            error.Rule = this;
                            error.LayerName = strOriFCSName;
                            error.ErrorDescription = string.Format("{0}({1})图层应该为线层", this.TranslateLayerName(strOriFCSName), strOriFCSName);
                            error.ErrorOldOID = -1;
                            error.ErrorFeatureOID = -1;

                            //设置错误级别
                            ProcessErrorLevel(enumFeatureLevel.Normal);

                            errors.Add(error);
                        }
                    }

                    if (checkFC.FeatureLayerType == enumFeatureLayerType.FTPolygon)
                    {
                        if (ipDesFC.ShapeType != esriGeometryType.esriGeometryPolygon)
                        {
                            GetGeometryTypeDesc(ipDesFC.ShapeType);

                            error = new CheckError();
                            error.Rule = this;
                            error.LayerName = strOriFCSName;
                            error.ErrorDescription = string.Format("{0}({1})图层应该为面层", this.TranslateLayerName(strOriFCSName), strOriFCSName);
                            error.ErrorOldOID = -1;
                            error.ErrorFeatureOID = -1;

                            //设置错误级别
                            ProcessErrorLevel(enumFeatureLevel.Normal);

                            errors.Add(error);
                        }
                    }

                    // Annotation layers are expected to report a Polygon shape type, the same as
                    // polygon layers.
                    if (checkFC.FeatureLayerType == enumFeatureLayerType.FTAnnotation)
                    {
                        if (ipDesFC.ShapeType != esriGeometryType.esriGeometryPolygon)
                        {
                            GetGeometryTypeDesc(ipDesFC.ShapeType);

                            error = new CheckError();
                            error.Rule = this;
                            error.LayerName = strOriFCSName;
                            error.ErrorDescription = string.Format("{0}({1})图层应该为注记层", this.TranslateLayerName(strOriFCSName), strOriFCSName);
                            error.ErrorOldOID = -1;
                            error.ErrorFeatureOID = -1;

                            //设置错误级别
                            ProcessErrorLevel(enumFeatureLevel.Normal);

                            errors.Add(error);
                        }
                    }
                }

                // Reports progress after all the tests for this model entry have run.
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }
        }

        /// <summary>
        /// 比较表结构
        /// </summary>
        /// <param name="oriTBS"></param>
        /// <param name="desTBS"></param>
        private void ComparerTable(IList<CheckTable> oriTBS, List<ITable> desTBS)
        {
            CheckError error = null;
            string strOriTBSName = "";

            // arrayRuleTBS collects the model table names as given. arrayDesTB collects the
            // workspace table names with any owner prefix removed, the same way
            // AssemblyNameListFormFC does.
            List<string> arrayRuleTBS = new List<string>();
            List<string> arrayDesTB = new List<string>();

            for (int i = 0; i < oriTBS.Count; i++)
            {
                CheckTable checkFC = oriTBS[i];
                if (checkFC != null)
                {
                    arrayRuleTBS.Add(checkFC.Name);
                }
            }


            for (int i = 0; i < desTBS.Count; i++)
            {
                ITable desTBSItem = desTBS[i];
                if (desTBSItem != null)
                {
                    string desTBName = ((IDataset)desTBSItem).Name;
                    if (desTBName.Contains("."))
                    {
                        desTBName = desTBName.Substring(desTBName.LastIndexOf('.') + 1);
                    }
                    arrayDesTB.Add(desTBName);

                }
            }

            for (int i = 0; i < oriTBS.Count; i++)
            {
                iCount++;
                if (oriTBS[i] == null)
                {
                    continue;
                }
                strOriTBSName = oriTBS[i].Name.ToUpper();

                // Looks up the upper-cased model name among the workspace names as they were
                // stored, without upper-casing those.
                if (!arrayDesTB.Contains(strOriTBSName))
                {
                    if (oriTBS[i].NoMust == false)
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriTBSName;
                        error.ErrorDescription = string.Format("{0}({1})表缺失", this.TranslateLayerName(strOriTBSName), strOriTBSName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;

                        //设置错误级别
                        ProcessErrorLevel(enumFeatureLevel.Normal);

                        results.Add(error);
                    }
                }
                else
                {
                    CheckTable checkFC = oriTBS[i];
                    ITable ipDesFC = checkFC.GetSourceTableClass();
                    IQueryFilter queryFilter = new QueryFilterClass();
                    queryFilter.WhereClause = "";
                    // RowCount with an empty WhereClause counts every row, so a count of zero
                    // means the table exists but is empty.
                    if (ipDesFC.RowCount(queryFilter) == 0)
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriTBSName;
                        error.ErrorDescription = string.Format("{0}({1})表为空", this.TranslateLayerName(strOriTBSName), strOriTBSName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;

                        //设置错误级别
                        ProcessErrorLevel(enumFeatureLevel.Normal);

                        results.Add(error);
                    }
                }

                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }
        }

        /// <summary>
        /// 获取图层类型描述
        /// </summary>
        /// <param name="geoType"></param>
        /// <returns></returns>
        private string GetGeometryTypeDesc(esriGeometryType geoType)
        {
            // Maps point, polyline, polygon and multipoint to a description; any other geometry
            // type gets the annotation text.
            if (geoType == esriGeometryType.esriGeometryPoint)
            {
                return "该源图层为点层。";
            }
            if (geoType == esriGeometryType.esriGeometryPolyline)
            {
                return "该源图层为线层。";
            }
            if (geoType == esriGeometryType.esriGeometryPolygon)
            {
                return "该源图层为面层。";
            }
            if (geoType == esriGeometryType.esriGeometryMultipoint)
            {
                return "该源图层为多点要素层。";
            }
            return "该源图层为注记层。";
        }

        /// <summary>
        /// 获取arcFC的图层名集合
        /// </summary>
        /// <param name="lstFCS"></param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormFC(ArrayList lstFCS)
        {
            // Casts every entry to IFeatureClass, so the list must hold only feature classes, as
            // GetFeatureClass produces.
            ArrayList arrayFCS = new ArrayList();
            for (int i = 0; i < lstFCS.Count; i++)
            {
                IFeatureClass ipDesFC = (IFeatureClass)lstFCS[i];

                string desFCName = ((IDataset)ipDesFC).Name;
                
                // Qualified names such as "OWNER.NAME" keep only the part after the last dot,
                // so "A.B.C" gives "C".
                if (desFCName.Contains("."))
                {
                    desFCName = desFCName.Substring(desFCName.LastIndexOf('.') + 1);
                }
                arrayFCS.Add(desFCName.ToUpper());
            }
            return arrayFCS;
        }

        /// <summary>
        /// 获取checkFC的更新的图层集合
        /// </summary>
        /// <param name="lstCheckFCS"></param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormCheckFC(IList<CheckClass> lstCheckFCS)
        {
            // Upper-cases the model layer names and leaves out null entries, so the result can be
            // shorter than the input list.
            ArrayList arrayUpdateFCS = new ArrayList();
            for (int i = 0; i < lstCheckFCS.Count; i++)
            {
                CheckClass ip = lstCheckFCS[i];
                if (ip != null)
                {
                    arrayUpdateFCS.Add(ip.Name.ToUpper());
                }
            }
            return arrayUpdateFCS;
        }

        /// <summary>
        /// 获取checkTB的更新的图层集合
        /// </summary>
        /// <param name="lstCheckTB"></param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormCheckTB(IList<CheckTable> lstCheckTB)
        {
            // Same as AssemblyNameListFormCheckFC, but for model tables.
            ArrayList ipArrayCheckTB = new ArrayList();
            for (int i = 0; i < lstCheckTB.Count; i++)
            {
                CheckTable ip = lstCheckTB[i];
                if (ip != null)
                {
                    ipArrayCheckTB.Add(ip.Name.ToUpper());
                }
            }
            return ipArrayCheckTB;
        }

        /// <summary>
        /// 获取 FeatureClass
        /// </summary>
        /// <param name="ipWs"></param>
        /// <param name="arrayFC"></param>
        private void GetFeatureClass(IFeatureWorkspace ipWs, ref ArrayList arrayFC)
        {
            // Appends to the caller's list without clearing it first. A null workspace leaves the
            // list unchanged.
            if (ipWs == null)
            {
                return;
            }
            IWorkspace ipWorkSpace = (IWorkspace)ipWs;
            // esriDTAny enumerates the top-level datasets. Feature classes inside feature datasets
            // are reached only through the feature-dataset branch below.
            IEnumDataset ipEnumDataset = ipWorkSpace.get_Datasets(esriDatasetType.esriDTAny);
            IDataset ipDataset = ipEnumDataset.Next();
            IFeatureClass ipFeatureClass = null;
            IEnumFeatureClass ipEnumFeatureClass = null;
            IFeatureDataset ipFeatureDataset = null;
            IFeatureClassContainer ipFeatureClassContainer = null;
            esriDatasetType datasetType;

            while (ipDataset != null)
            {
                datasetType = ipDataset.Type;
                if (datasetType == esriDatasetType.esriDTFeatureClass)
                {
                    ipFeatureClass = (IFeatureClass)ipDataset;
                    arrayFC.Add(ipFeatureClass);

                    // Every branch advances the enumerator itself; a branch that did not would
                    // loop forever on the same dataset.
                    ipDataset = ipEnumDataset.Next();
                }
                else if (datasetType == esriDatasetType.esriDTFeatureDataset)
                {
                    ipFeatureDataset = (IFeatureDataset)ipDataset;
                    ipFeatureClassContainer = (IFeatureClassContainer)ipFeatureDataset;
                    // Expands the feature dataset one level, appending each contained class in
                    // enumeration order.
                    ipEnumFeatureClass = ipFeatureClassContainer.Classes;
                    ipFeatureClass = ipEnumFeatureClass.Next();
                    while (ipFeatureClass != null)
                    {
                        arrayFC.Add(ipFeatureClass);
                        ipFeatureClass = ipEnumFeatureClass.Next();
                    }
                    ipDataset = ipEnumDataset.Next();
                }
                else
                {
                    ipDataset = ipEnumDataset.Next();
                }
            }
        }

        /// <summary>
        /// 获取 Table
        /// </summary>
        /// <param name="ipWs"></param>
        /// <param name="arrayTB"></param>
        private void GetEsriTable(IFeatureWorkspace ipWs, ref List<ITable> arrayTB)
        {
            // Unlike GetFeatureClass, the list is cleared first, so it holds only the tables found
            // by this call; a null workspace leaves it empty.
            arrayTB.Clear();
            if (ipWs == null)
            {
                return;
            }
            IWorkspace ipWorkSpace = (IWorkspace)ipWs;
            IEnumDataset ipEnumDataset = ipWorkSpace.get_Datasets(esriDatasetType.esriDTTable);
            IDataset ipDataset = ipEnumDataset.Next();
            while (ipDataset != null)
            {
                // Only datasets that implement ITable are kept.
                if (ipDataset is ITable)
                {
                    arrayTB.Add(ipDataset as ITable);
                }
                ipDataset = ipEnumDataset.Next();
            }
        }
        #endregion

        public override string GetHtmlContent()
        {
            // Runs the base parameter check before the model layer list is read. The method
            // returns an empty string when that list is null or empty.
            base.CheckParaValid();

            IList<CheckClass> ltCheckFCS = this.GetModelCheckClassList();

            if (ltCheckFCS == null || ltCheckFCS.Count == 0)
            {
                return string.Empty;
            }

            //generate HTML
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            try
            {
                DataTable dtLayerInfo = new DataTable();
                DataRow drLayerInfo = null;

                //增加表头
                dtLayerInfo.Columns.Add("序号", Type.GetType("System.String"));
                dtLayerInfo.Columns.Add("层要素", Type.GetType("System.String"));
                dtLayerInfo.Columns.Add("属性表名", Type.GetType("System.String"));

                int iIndex = 1;
                for (int iCheckFC = 0; iCheckFC < ltCheckFCS.Count; iCheckFC++)
                {
                    // Only non-null required layers get a row, numbered from 1 without gaps. For
                    // example, if the second of three layers is optional, the rows are numbered 1
                    // and 2.
                    if (ltCheckFCS[iCheckFC] != null&&ltCheckFCS[iCheckFC].NoMust==false)
                    {
                        drLayerInfo = dtLayerInfo.NewRow();
                        drLayerInfo["序号"] = iIndex;
                        drLayerInfo["层要素"] = ltCheckFCS[iCheckFC].Name;
                        // The 属性表名 column shows the layer's AliasName.
                        drLayerInfo["属性表名"] = ltCheckFCS[iCheckFC].AliasName;

                       dtLayerInfo.Rows.Add(drLayerInfo);

                        iIndex++;
                    }
                }

                sb.Append(DataTableToHtmlTable(dtLayerInfo)); 
            }
            catch (Exception ex)
            {
                // An exception is logged, and whatever was appended so far is returned; that is an
                // empty string if the table conversion did not complete.
                LogHelper.Error.Append(ex);
            }

            return sb.ToString();
        }
    }
}
