/*
 * Checks that every mandatory table named in the check model exists in the current data source's
 * workspace and holds at least one row. Each missing or empty table is recorded as a CheckError in
 * the inherited results. Execute reads the configured table list and collects the workspace tables
 * through GetEsriTable. It then hands both lists to ComparerTable, which matches names
 * case-insensitively after stripping any owner prefix and reports progress through the shared
 * progressArgs and iCount fields. GetHtmlContent renders the mandatory list as an HTML table, and
 * a parallel set of feature-class helpers compares configured layers against workspace feature
 * classes by name, emptiness and geometry type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查必选表格是否齐备
    /// </summary>
    [Serializable]
    public class TableIntegrality: VectorStructRuleBase
    {
        /// <summary>
        /// Total set into progressArgs.Count and TotalCount by Execute, computed as the configured
        /// feature-class count plus arrayFC.Count.
        /// </summary>
        private int allCount;
        /// <summary>
        /// Running progress counter, advanced once per configured entry in ComparerTable and
        /// ComparerFCS and published as progressArgs.CurrentValue; nothing in this class resets it.
        /// </summary>
        private int iCount;

        /// <summary>
        /// Because the field is excluded from serialization, a deserialized rule holds null here;
        /// Execute assigns a fresh instance before any comparison reports progress.
        /// </summary>
        [NonSerialized]
        private ProgressEventArgs progressArgs = new ProgressEventArgs();

        public TableIntegrality()
        {
            //记录检查规则的名称
            name = "TableIntegrality";

            //检查规则的别名
            aliasName = "必选表格是否齐备，是否满足《调整版》的要求";
            category = "表格数据检查";

            //记录检查规则的描述
            helpString = "检查必须汇交的表格是否齐全";
        }

        /// <summary>
        /// 检查参数
        /// </summary>
        public override bool CheckParaValid()
        {
            // The rule adds no parameters of its own, so validity is exactly the base result.
            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        public override bool Execute()
        {
            try
            {
                // A failed base setup stops the check before the workspace is touched, returning
                // false without logging.
                if (!base.Execute())
                {
                    return false;
                }

                IList<CheckClass> lstCheckFCS = GetModelCheckClassList();
                IList<CheckTable> lstCheckTB = GetModelCheckTableList();

                // Every property in this chain must be non-null; a null link or a failed cast
                // throws into the catch below, and Execute returns false.
                ESRI.ArcGIS.Geodatabase.IFeatureWorkspace ipDestWorkspace = (ESRI.ArcGIS.Geodatabase.IFeatureWorkspace)ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace;

                // arrayFC is not filled in this method, so it adds 0 to allCount.
                ArrayList arrayFC = new ArrayList();

                List<ITable> arrayTB = new List<ITable>();
                // 获取当前工作空间下所有表格数据（空间表）
                GetEsriTable(ipDestWorkspace, ref arrayTB);

                // Reassigned on every run so that progress reporting also works after
                // deserialization.
                progressArgs = new ProgressEventArgs();
                // Example: 12 configured classes and an empty arrayFC give allCount 12.
                allCount = lstCheckFCS.Count + arrayFC.Count;

                progressArgs.Count = allCount;
                TotalCount = allCount;

                //比较汇交表是否缺失、空，检查表是否缺失、空
                ComparerTable(lstCheckTB, arrayTB);
            }
            catch (Exception ex)
            {
                // Any exception, including COM failures from the geodatabase, is logged and turns
                // the whole check into a false result; errors already added to results stay there.
                LogHelper.Error.Append(ex);
                return false;
            }

            // True means the check ran to the end, not that the data passed; the findings are in
            // results.
            return true;
        }


        /// <summary>
        /// 获取必选表格列表
        /// </summary>
        /// <returns>数据表（HTML格式）</returns>
        public override string GetHtmlContent()
        {
            // Reads the check structure from the second data object (index 1); the as-cast gives
            // null when that object is not a CheckDataStruct.
            IList<CheckTable> chkTableLst = GetCheckTableList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);
            // A null or empty list produces an empty string rather than an HTML table with no
            // rows.
            if (chkTableLst == null || chkTableLst.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                DataTable dt = new DataTable();
                DataRow drruleName = null;

                //先设置规则的列
                dt.Columns.Add("序号", Type.GetType("System.String"));
                dt.Columns.Add("要素名称", Type.GetType("System.String"));
                dt.Columns.Add("属性表名", Type.GetType("System.String"));

                // iRow counts only emitted rows, so excluded entries leave no gap: entries A
                // (mandatory), B (optional), C (mandatory) are numbered A=1, C=2.
                int iRow = 1;
                for (int i = 0; i < chkTableLst.Count; i++)
                {
                    if (chkTableLst[i] != null && chkTableLst[i].NoMust==false)
                    {
                        // ComparerTable skips this same name, so the report never lists a table
                        // that the check ignores.
                        if (chkTableLst[i].Name == "JBNTBHPKZR")
                        { continue; }

                        drruleName = dt.NewRow();
                        drruleName["序号"] = iRow;
                        drruleName["要素名称"] = chkTableLst[i].Name;
                        drruleName["属性表名"] = chkTableLst[i].AliasName;
                        dt.Rows.Add(drruleName);

                        iRow++;
                    }
                }

                sb.Append(DataTableToHtmlTable(dt));
            }
            catch (Exception ex)
            {
                // On failure the builder is still empty, because the append is the last step, so
                // an empty string is returned.
                LogHelper.Error.Append(ex);
            }

            return sb.ToString();
        }

       

        /// <summary>
        /// 与标准文件进行比对
        /// </summary>
        /// <param name="oriFCS"></param>
        /// <param name="desFCS"></param>
        /// <param name="errors"></param>
        private void ComparerFCS(IList<CheckClass> oriFCS, ArrayList desFCS, List<CheckError> errors)
        {
            string FCName = "";
            CheckClass oriClass;

            // Workspace class names with any owner prefix removed and upper-cased, so SDE.DLTB
            // becomes DLTB.
            ArrayList fcLst = AssemblyNameListFormFC(desFCS);
            AssemblyNameListFormCheckFC(oriFCS);
            CheckError chkErr = null;

            // Every configured entry advances iCount, null ones included, but only non-null
            // entries fire a progress event.
            for (int i = 0; i < oriFCS.Count; i++)
            {
                iCount++;

                if (oriFCS[i] != null)
                {
                    FCName = oriFCS[i].Name.ToUpper();
                    // ArrayList.Contains uses ordinal string equality, which is why both sides are
                    // upper-cased before comparing.
                    if (!fcLst.Contains(FCName))
                    {//选中状态的图层不存在
                        // A missing optional (NoMust) layer produces no error.
                        if (!oriFCS[i].NoMust)
                        {
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = FCName;
                            chkErr.ErrorDescription = string.Format("{0}({1})图层缺失", TranslateLayerName(FCName), FCName);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            errors.Add(chkErr);
                        }
                    }
                    else
                    {//选中状态的图层存在
                        oriClass = oriFCS[i];

                        // The empty WhereClause selects all features, so FeatureCount returns the
                        // total number of rows in the class.
                        IFeatureClass ipFC = oriClass.GetSourceFeatureClass();
                        IQueryFilter queryFilter = new QueryFilterClass();
                        queryFilter.WhereClause = "";
                        // An empty layer is still checked for geometry type below, so one layer
                        // can yield two errors.
                        if (ipFC.FeatureCount(queryFilter) == 0)
                        {//空层
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = FCName;
                            chkErr.ErrorDescription = string.Format("{0}({1})图层为空", TranslateLayerName(FCName), FCName);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            errors.Add(chkErr);
                        }

                        // At most one of the four type tests can match, because each tests a
                        // different FeatureLayerType value.
                        if ((oriClass.FeatureLayerType == enumFeatureLayerType.FTPoint) && (ipFC.ShapeType != esriGeometryType.esriGeometryPoint))
                        {//实体类型错误
                            string geoType = GetGeometryTypeDesc(ipFC.ShapeType);
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = FCName;
                            chkErr.ErrorDescription = string.Format("{0}({1})图层应该为点层：{2}", TranslateLayerName(FCName), FCName, geoType);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            errors.Add(chkErr);
                        }
                        if ((oriClass.FeatureLayerType == enumFeatureLayerType.FTLine) && (ipFC.ShapeType != esriGeometryType.esriGeometryPolyline))
                        {//实体类型错误
                            string geoType = GetGeometryTypeDesc(ipFC.ShapeType);
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = FCName;
                            chkErr.ErrorDescription = string.Format("{0}({1})图层应该为线层：{2}", TranslateLayerName(FCName), FCName, geoType);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            errors.Add(chkErr);
                        }
                        if ((oriClass.FeatureLayerType == enumFeatureLayerType.FTPolygon) && (ipFC.ShapeType != esriGeometryType.esriGeometryPolygon))
                        {//实体类型错误
                            string geoType = GetGeometryTypeDesc(ipFC.ShapeType);
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = FCName;
                            chkErr.ErrorDescription = string.Format("{0}({1})图层应该为面层：{2}", TranslateLayerName(FCName), FCName, geoType);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            errors.Add(chkErr);
                        }
                        // Annotation layers are expected to report a polygon shape type; any other
                        // shape type is reported with its description.
                        if ((oriClass.FeatureLayerType == enumFeatureLayerType.FTAnnotation) && (ipFC.ShapeType != esriGeometryType.esriGeometryPolygon))
                        {//实体类型错误
                            string geoType = GetGeometryTypeDesc(ipFC.ShapeType);
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = FCName;
                            chkErr.ErrorDescription = string.Format("{0}({1})图层应该为注记层：{2}", TranslateLayerName(FCName), FCName, geoType);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            errors.Add(chkErr);
                        }
                    }
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }
            }
        }

        /// <summary>
        /// Compares the configured tables with the workspace tables. Mandatory tables missing by
        /// name, and matched tables with zero rows, are written into the inherited results.
        /// </summary>
        void ComparerTable(IList<CheckTable> oriTBS, List<ITable> DesTBNames)
        {
            CheckError chkErr = null;
            string tbName = "";
            CheckTable oriTable;
            List<string> oriNames = new List<string>();
            List<string> DesNames = new List<string>();

            for (int i = 0; i < oriTBS.Count; i++)
            {
                CheckTable checkTable = oriTBS[i];
                if (checkTable != null)
                {
                    oriNames.Add(checkTable.Name);
                }
            }

            // Builds the upper-cased bare names of the workspace tables; null entries are skipped.
            for (int i = 0; i < DesTBNames.Count; i++)
            {
                ITable table = DesTBNames[i];
                if (table != null)
                {
                    string tbDesName = ((IDataset)table).Name;
                    if (tbDesName.Contains("."))
                    {
                        // Only the last dot-separated part is kept, so a qualified name such as
                        // OWNER.TABLE becomes TABLE and can match the plain names in the check
                        // list.
                        tbDesName = tbDesName.Substring(tbDesName.LastIndexOf('.') + 1);
                    }
                    // Upper-casing here and in tbName makes the match case-insensitive, so a
                    // workspace table sde.Xzqh matches a configured XZQH.
                    DesNames.Add(tbDesName.ToUpper());
                }
            }

            for (int i = 0; i < oriTBS.Count; i++)
            {
                // iCount advances before the null and name checks, so those entries take up a
                // progress step without firing an event.
                iCount++;

                if (oriTBS[i] != null)
                {
                    tbName = oriTBS[i].Name.ToUpper();
                    // This entry is skipped entirely: it is never reported as missing or empty,
                    // and no progress event fires for it.
                    if (tbName.ToUpper()== "JBNTBHPKZR")
                    {
                        continue;
                    }

                    if (!DesNames.Contains(tbName.ToUpper()))
                    {
                        // A missing optional table is accepted without an error.
                        if (!oriTBS[i].NoMust)
                        {
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = tbName;
                            chkErr.ErrorDescription = string.Format("{0}({1})缺失", TranslateLayerName(tbName), tbName);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            // Findings go to the inherited results list, not to a list passed in
                            // as in ComparerFCS.
                            results.Add(chkErr);
                        }

                    }
                    else
                    {
                        // A present table is checked for rows whatever its NoMust flag, so an
                        // optional table that exists but is empty is still reported.
                        oriTable = oriTBS[i];

                        // Emptiness is judged on the table returned by GetSourceTableClass, not on
                        // the workspace ITable that matched by name.
                        ITable pTable = oriTable.GetSourceTableClass();
                        IQueryFilter queryFilter = new QueryFilterClass();
                        queryFilter.WhereClause = "";
                        if (pTable.RowCount(queryFilter) == 0)
                        {
                            chkErr = new CheckError();
                            chkErr.Rule = this;
                            chkErr.LayerName = tbName;
                            chkErr.ErrorDescription = string.Format("{0}({1})表为空", TranslateLayerName(tbName), tbName);
                            chkErr.ErrorOldOID = -1;
                            chkErr.ErrorFeatureOID = -1;
                            ProcessErrorLevel(enumFeatureLevel.Normal);
                            results.Add(chkErr);
                        }
                    }
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }
            }
        }

        //几何类型转描述文字
        private string GetGeometryTypeDesc(esriGeometryType geoType)
        {
            // Only point, polyline, polygon and multipoint are recognised; any other geometry type
            // falls through to the annotation description.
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
        /// 组合要素类的LayerName列表
        /// </summary>
        /// <param name="lstFCS"></param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormFC(ArrayList lstFCS)
        {
            // Each element is cast to IFeatureClass, so a non-feature-class object throws
            // InvalidCastException and a null element throws when its Name is read.
            ArrayList layerNames = new ArrayList();
            for (int i = 0; i < lstFCS.Count; i++)
            {
                IFeatureClass featureClass = (IFeatureClass)lstFCS[i];
                string name = ((IDataset)featureClass).Name;
                if (name.Contains("."))
                {
                    // LastIndexOf keeps only the final segment, so DB.OWNER.LCXZ becomes LCXZ.
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }
                layerNames.Add(name.ToUpper());
            }

            return layerNames;
        }

        /// <summary>
        /// 组合要素类的LayerName列表
        /// </summary>
        /// <param name="lstCheckFCS"></param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormCheckFC(IList<CheckClass> lstCheckFCS)
        {
            // Unlike AssemblyNameListFormFC, no prefix is stripped here; null entries are skipped
            // and names are upper-cased.
            ArrayList layerNames = new ArrayList();
            for (int i = 0; i < lstCheckFCS.Count; i++)
            {
                CheckClass checkClass = lstCheckFCS[i];
                if (checkClass != null)
                {
                    layerNames.Add(checkClass.Name.ToUpper());
                }
            }

            return layerNames;
        }

        /// <summary>
        /// 组合表的LayerName列表
        /// </summary>
        /// <param name="lstCheckTB"></param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormCheckTB(IList<CheckTable> lstCheckTB)
        {
            // Same shape as the feature-class version: configured table names upper-cased, null
            // entries skipped.
            ArrayList layerNames = new ArrayList();
            for (int i = 0; i < lstCheckTB.Count; i++)
            {
                CheckTable checkTable = lstCheckTB[i];
                if (checkTable != null)
                {
                    layerNames.Add(checkTable.Name.ToUpper());
                }
            }

            return layerNames;
        }

        //func: 获取工作空间下的要素类
        private void GetFeatureClass(IFeatureWorkspace ipWs, ref ArrayList arrayFC)
        {
            // A null workspace leaves the caller's list unchanged, whereas GetEsriTable clears its
            // list first.
            if (null == ipWs)
                return;

            IWorkspace ipWorkspace = (IWorkspace)ipWs;
            // esriDTAny returns standalone feature classes and feature datasets together in one
            // enumeration.
            IEnumDataset ipED = ipWorkspace.get_Datasets(esriDatasetType.esriDTAny);  //  获取所有要素集和要素类
            IDataset ipDataset = ipED.Next();
            while (null != ipDataset)
            {
                esriDatasetType dstype = ipDataset.Type;
                if (esriDatasetType.esriDTFeatureClass == dstype)  //  要素类
                {
                    IFeatureClass ipFC = (IFeatureClass)ipDataset;
                    arrayFC.Add(ipFC);

                    ipDataset = ipED.Next();
                }
                else if (esriDatasetType.esriDTFeatureDataset == dstype)   //  要素集
                {
                    // Classes inside a feature dataset are read through its container, so nested
                    // classes end up in the same flat list as standalone ones.
                    IFeatureDataset ipFeatDataset = (IFeatureDataset)ipDataset;
                    IFeatureClassContainer ipFCContainer = (IFeatureClassContainer)ipFeatDataset;
                    IEnumFeatureClass pIEnumFC = ipFCContainer.Classes;  // 获取要素列集下的要素类
                    IFeatureClass pTmpFeatureClass = pIEnumFC.Next();
                    while (pTmpFeatureClass != null)
                    {
                        arrayFC.Add(pTmpFeatureClass);
                        pTmpFeatureClass = pIEnumFC.Next();
                    }

                    ipDataset = ipED.Next();
                }
                else
                {
                    // Other dataset types are ignored, but the cursor must still advance; each
                    // branch calls Next so the loop ends.
                    ipDataset = ipED.Next();
                }
            }
        }

        //获取工作空间下的表
        private void GetEsriTable(IFeatureWorkspace ipWs, ref List<ITable> arrayTB)
        {
            // Clearing first means the ref list holds only this workspace's tables afterwards, and
            // stays empty for a null workspace.
            arrayTB.Clear();
            if (null == ipWs)
                return;
            IWorkspace ipWorkspace = (IWorkspace)ipWs;
            IEnumDataset ipED = ipWorkspace.get_Datasets(esriDatasetType.esriDTTable);  // 获取所有表
            IDataset ipDataset = ipED.Next();
            while (null != ipDataset)
            {
                // Only entries that implement ITable are kept.
                if (ipDataset is ITable)
                {
                    arrayTB.Add(ipDataset as ITable);
                }

                ipDataset = ipED.Next();
            }
        }
    }
}
