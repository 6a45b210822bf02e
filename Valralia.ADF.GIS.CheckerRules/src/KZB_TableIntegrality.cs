/*
 * Verifies that required extension tables exist in the check workspace and hold records, reporting
 * each problem as a CheckError. Execute reads the model's check classes and tables and lists the
 * workspace's tables through GetEsriTable. It then sets the progress total and calls
 * ComparerTable. ComparerTable matches model names against workspace names after dropping any dot
 * qualifier and uppercasing both sides. ComparerFCS does the same matching for feature classes and
 * also compares geometry types. The iCount field and progressArgs are shared by Execute and both
 * comparison methods for progress reporting. GetHtmlContent lists the mandatory tables for the
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.Collections;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.Data;
using Valralia.ADF.GIS.CheckerCore.Results;
using Valralia.ADF.GIS.AeControls;
using Valralia.ADF.GIS.Utility;
namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 规则名称：必选扩展表是否齐备。
    /// </summary>
    [Serializable]
    public class KZB_TableIntegrality : VectorStructRuleBase
    {
        /// <summary>
        /// allCount is the progress total set in Execute. iCount is the running position, advanced
        /// once per model entry by both comparison methods. It is zeroed only here, so a second
        /// Execute on the same instance continues from the value the first one left.
        /// </summary>
        private int allCount = 0;
        private int iCount = 0;
        /// <summary>
        /// Marked NonSerialized, so the progress arguments are not carried with a serialized rule.
        /// Execute creates a fresh instance before using it.
        /// </summary>
        [NonSerialized]
        private ProgressEventArgs progressArgs = new ProgressEventArgs();
        public KZB_TableIntegrality()
        {
            name = "KZB_TableIntegrality";
            aliasName = "必选扩展表是否齐备，是否满足《调整版》的要求";
            category = "表格数据检查"; 
            helpString = "检查必须汇交的扩展表是否齐全";
        }
        public override bool CheckParaValid()
        {
            // No rule-specific validation is added beyond the base checks.
            if (!base.CheckParaValid()) { return false; }
            return true;
        }
        public override bool Execute()
        {
            try
            {
                if (!base.Execute())
                {
                    return false;
                }
                //图层
                IList<CheckClass> lstCheckFCS = GetModelCheckClassList();
                //表格
                IList<CheckTable> lstCheckTable = GetModelCheckTableList();

                //获取工作空间
                IFeatureWorkspace ipWs = (IFeatureWorkspace)(ApplicationUtility.CurrentRuntime.CurrentTask.CurrentCheckObject.DataSourceLink.DLGDataSource.Workspace);
                //获取所有要素集合
                ArrayList arrayFC = new ArrayList();
                //获取所有表格集合
                List<ITable> arrayTB = new List<ITable>();
                // The workspace comes from the current task's DLG data source. If it is not an
                // IFeatureWorkspace, the cast above throws into the catch. GetEsriTable clears
                // arrayTB first, so the list ends up holding only this workspace's tables.
                GetEsriTable(ipWs, ref arrayTB);

                progressArgs = new ProgressEventArgs();
                //进度条初始化
                allCount = lstCheckFCS.Count + arrayFC.Count;
                // arrayFC is never filled before this point, so allCount equals the number of
                // model check classes.
                progressArgs.Count = allCount;
                this.TotalCount = allCount;

                //对比两个集合
                ComparerTable(lstCheckTable, arrayTB);
            }
            catch (Exception ex)
            {
                // Any exception, including a failed workspace cast, is logged and the rule reports
                // false. Errors already added to results stay there.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
            return true;
        }

        public override string GetHtmlContent()
        {
            // Tables come from the second entry of the task's DataObjectLst. The as cast passes
            // null when that entry's CheckObject is not a CheckDataStruct.
            IList<CheckTable> lstCheckTB = GetCheckTableList(ApplicationUtility.CurrentRuntime.CurrentTask.DataObjectLst[1].CheckObject as CheckDataStruct);

            if (lstCheckTB == null || lstCheckTB.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            try
            {
                DataTable dt = new DataTable();

                DataRow dr = null;

                dt.Columns.Add("序号", System.Type.GetType("System.String"));//1
                dt.Columns.Add("扩展表名称", System.Type.GetType("System.String"));
                dt.Columns.Add("属性表名", System.Type.GetType("System.String"));//2

                int index = 1;
                // Null and NoMust entries are skipped, and index advances only for rows written,
                // so the numbering has no gaps. For entries required A, optional B and required C,
                // the rows are 1 A and 2 C.
                for (int i = 0; i < lstCheckTB.Count; i++)
                {
                    //找到必选的
                    if (lstCheckTB[i] != null && !lstCheckTB[i].NoMust)
                    {
                        dr = dt.NewRow();

                        dr["序号"] = index;
                        dr["扩展表名称"] = lstCheckTB[i].Name;
                        dr["属性表名"] = lstCheckTB[i].AliasName;

                        dt.Rows.Add(dr);

                        index++;
                    }
                }

                sb.Append(DataTableToHtmlTable(dt));
            }
            catch (Exception ex)
            {
                // The builder is appended to only at the end of the try, so an exception anywhere
                // in the block returns an empty string.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }

            return sb.ToString();
        }

        private void ComparerFCS(IList<CheckClass> oriFCS, ArrayList desFCS, List<CheckError> errors)
        {
            string strOriginName = "";

            //desFCS全部转化为图层名称，便于查找
            ArrayList desNameList = AssemblyNameListFormFC(desFCS);
            ArrayList lstCheckFCS = AssemblyNameListFormCheckFC(oriFCS);

            // The loop runs over the model classes, not the workspace classes, so extra classes in
            // the workspace raise no error.
            for (int i = 0; i < oriFCS.Count; i++)
            {
                // iCount advances before the null test. A null entry still moves the position but
                // reports no progress, because continue skips the update at the end.
                iCount++;

                if (oriFCS[i] == null)
                {
                    continue;
                }
                // Matching uses uppercased names: a workspace class COU_BO.XZQ is listed as XZQ
                // and matches a check class named xzq.
                strOriginName = oriFCS[i].Name.ToUpper();
                //判断是否存在检测的图层
                if (!desNameList.Contains(strOriginName))
                {
                    // A missing class is an error only when it is mandatory. Absent optional
                    // classes are passed over without an error.
                    if (!oriFCS[i].NoMust)
                    {
                        CheckError error = new CheckError();

                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("扩展表{0}({1})缺失", TranslateLayerName(strOriginName), strOriginName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        errors.Add(error);
                    }
                }
                else
                {
                    CheckClass ck = oriFCS[i];

                    // Records and geometry are checked on the feature class the CheckClass
                    // resolves itself, not on the matched workspace object.
                    IFeatureClass featrueClass = ck.GetSourceFeatureClass();

                    //检查要素
                    IQueryFilter ipQueryFilter = new QueryFilterClass();
                    ipQueryFilter.WhereClause = "";
                    // A zero count adds the records-empty error. The geometry tests below still
                    // run, so one class can produce several errors.
                    if (featrueClass.FeatureCount(ipQueryFilter) == 0)
                    {
                        CheckError error = new CheckError();

                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("扩展表{0}({1})记录为空", TranslateLayerName(strOriginName), strOriginName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        errors.Add(error);
                    }

                    //检查图层几何类型
                    if (ck.FeatureLayerType == enumFeatureLayerType.FTPoint &&
                        featrueClass.ShapeType != ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint)
                    {
                        //获取图层类型描述
                        string geoTypeDesc = GetGeometryTypeDesc(featrueClass.ShapeType);

                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("{0}({1})图层应该为点层：{2}", TranslateLayerName(strOriginName), strOriginName, geoTypeDesc);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        errors.Add(error);
                    }

                    if (ck.FeatureLayerType == enumFeatureLayerType.FTLine &&
                        featrueClass.ShapeType != ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline)
                    {
                        string geoTypeDesc = GetGeometryTypeDesc(featrueClass.ShapeType);

                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("{0}({1})图层应该为线层：{2}", TranslateLayerName(strOriginName), strOriginName, geoTypeDesc);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        errors.Add(error);
                    }

                    if (ck.FeatureLayerType == enumFeatureLayerType.FTPolygon &&
                        featrueClass.ShapeType != ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
                    {
                        string geoTypeDesc = GetGeometryTypeDesc(featrueClass.ShapeType);

                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("{0}({1})图层应该为面层：{2}", TranslateLayerName(strOriginName), strOriginName, geoTypeDesc);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        errors.Add(error);
                    }

                    // Annotation layers are expected to have a polygon shape type here.
                    if (ck.FeatureLayerType == enumFeatureLayerType.FTAnnotation &&
                        featrueClass.ShapeType != ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
                    {
                        string geoTypeDesc = GetGeometryTypeDesc(featrueClass.ShapeType);

                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("{0}({1})图层应该为注记层：{2}", TranslateLayerName(strOriginName), strOriginName, geoTypeDesc);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        errors.Add(error);
                    }
                }

                // Progress is reported once for each non-null entry, after its checks.
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }
        }

        /// <summary>
        /// Builds uppercased names without qualifiers from the workspace tables, then walks the
        /// model tables in order. Each entry advances iCount, but only the JBNTBHPKZR entry is
        /// tested for presence and rows. Errors go straight into the shared results list.
        /// </summary>
        private void ComparerTable(IList<CheckTable> oriTBS, List<ITable> desTBS)
        {
            CheckError error = null;
            string strOriginName = "";
            //存弹窗图层名称
            List<string> tanchuangList = new List<string>();
            //存当前图层名称
            List<string> touChuLayerList = new List<string>();

            for (int j = 0; j < oriTBS.Count; j++)
            {
                CheckTable dd = oriTBS[j];
                if (dd != null)
                {
                    tanchuangList.Add(dd.Name);
                }
            }
            for (int j = 0; j < desTBS.Count; j++)
            {
                ITable dd = desTBS[j];
                if (dd != null)
                {
                    string layerName = ((IDataset)dd).Name;
                    // A qualified name keeps only the part after the last dot. For example, A.B
                    // becomes B and A.B.C becomes C.
                    if (layerName.Contains("."))
                    {
                        layerName = layerName.Substring(layerName.LastIndexOf('.') + 1);
                    }
                    // Names are uppercased so that the Contains test below compares against the
                    // uppercased model names regardless of case.
                    touChuLayerList.Add(layerName.ToUpper());
                }
            }

            // The loop runs over the model tables, so workspace tables that have no model entry
            // raise no error.
            for (int i = 0; i < oriTBS.Count; i++)
            {
                //统计取消
                iCount++;

                // iCount has already advanced, so null entries and entries skipped by the name
                // filter below still count toward the position, though they report no progress.
                if (oriTBS[i] == null)
                {
                    continue;
                }
                strOriginName = oriTBS[i].Name.ToUpper();

                // Only the model table named JBNTBHPKZR, in any letter case, is checked. Every
                // other table entry is skipped.
                if (strOriginName.ToUpper() != "JBNTBHPKZR")
                {
                    continue;
                }

                //判断是否存在检测的图层
                if (!touChuLayerList.Contains(strOriginName.ToUpper()))
                {
                    // A missing table is an error only when it is not marked NoMust.
                    if (!oriTBS[i].NoMust)
                    {
                        error = new CheckError();

                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("扩展表{0}({1})缺失", TranslateLayerName(strOriginName), strOriginName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        results.Add(error);
                    }
                }
                else
                {
                    CheckTable ck = oriTBS[i];

                    // Rows are counted on the table the CheckTable resolves through
                    // GetSourceTableClass, not on the ITable found in the workspace.
                    ITable featrueClass = ck.GetSourceTableClass();

                    //检查要素
                    IQueryFilter ipQueryFilter = new QueryFilterClass();
                    ipQueryFilter.WhereClause = "";
                    // A present table with zero rows adds the records-empty error.
                    if (featrueClass.RowCount(ipQueryFilter) == 0)
                    {
                        error = new CheckError();

                        error.Rule = this;
                        error.LayerName = strOriginName;
                        error.ErrorDescription = string.Format("扩展表{0}({1})记录为空", TranslateLayerName(strOriginName), strOriginName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.VIP);
                        results.Add(error);
                    }
                }

                // This is reached only for non-null JBNTBHPKZR entries, so progress is reported
                // once per such entry.
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }
        }

        private string GetGeometryTypeDesc(ESRI.ArcGIS.Geometry.esriGeometryType geoType)
        {
            // Four shape types get their own description. Every other type, such as a multipatch,
            // falls through to the annotation text.
            if (geoType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint)
            {
                return "该源图层为点层。";
            }
            else if (geoType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline)
            {
                return "该源图层为线层。";
            }
            else if (geoType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
            {
                return "该源图层为面层。";
            }
            else if (geoType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryMultipoint)
            {
                return "该源图层为多点要素层。";
            }
            else
            {
                return "该源图层为注记层。";
            }
        }

        /// <summary>
        /// 把所有要素层名称统一处理，如 COU_BO.XXCC => XXCC
        /// </summary>
        /// <param name="lstFCS"></param>
        private ArrayList AssemblyNameListFormFC(ArrayList lstFCS)
        {
            // Each entry is cast to IFeatureClass, so the list must hold only feature classes. The
            // name keeps the part after the last dot and is uppercased.
            ArrayList newNameList = new ArrayList();
            for (int i = 0; i < lstFCS.Count; i++)
            {
                IFeatureClass ifc = (IFeatureClass)lstFCS[i];
                string strFCName = ((IDataset)ifc).Name;
                if (strFCName.Contains("."))
                {
                    strFCName = strFCName.Substring(strFCName.LastIndexOf('.') + 1);
                }
                newNameList.Add(strFCName.ToUpper());
            }

            return newNameList;
        }

        /// <summary>
        /// 把所有检测图层名称统一转为大写
        /// </summary>
        /// <param name="lstCheckFCS"></param>
        private ArrayList AssemblyNameListFormCheckFC(IList<CheckClass> lstCheckFCS)
        {
            // Null entries are skipped, so the result can be shorter than the input and its
            // positions need not line up with lstCheckFCS.
            ArrayList newNameList = new ArrayList();
            for (int i = 0; i < lstCheckFCS.Count; i++)
            {
                CheckClass ifc = lstCheckFCS[i];
                if (ifc != null)
                {
                    newNameList.Add(ifc.Name.ToUpper());
                }
            }

            return newNameList;
        }

        /// <summary>
        /// 把所有检测表名称统一转为大写
        /// </summary>
        /// <param name="lstCheckTB"></param>
        private ArrayList AssemblyNameListFormCheckTB(IList<CheckTable> lstCheckTB)
        {
            // As with the class list, null entries are dropped and names are uppercased for
            // comparison.
            ArrayList newNameList = new ArrayList();
            for (int i = 0; i < lstCheckTB.Count; i++)
            {
                CheckTable ifc = lstCheckTB[i];
                if (ifc != null)
                {
                    newNameList.Add(ifc.Name.ToUpper());
                }
            }

            return newNameList;
        }

        /// <summary>
        /// 获取工作空间中的所有要素类
        /// </summary>
        /// <param name="ipWs">工作空间</param>
        /// <param name="arrayFC">要素类集合</param>
        private void GetFeatureClass(IFeatureWorkspace ipWs, ref ArrayList arrayFC)
        {
            // The list is not cleared here, so a null workspace leaves arrayFC as it was, and
            // other calls append to whatever it already holds.
            if (ipWs == null) { return; }
            IWorkspace iWs = (IWorkspace)ipWs;
            //遍历根目录下所有文件
            IEnumDataset ipEnumDataset = iWs.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTAny);
            IDataset ipDataset = ipEnumDataset.Next();

            // Stand-alone feature classes are added directly, and feature datasets are expanded
            // one level through their class container. Other dataset types are skipped. Every
            // branch advances the enumerator, which is what ends the loop.
            while (ipDataset != null)
            {
                ESRI.ArcGIS.Geodatabase.esriDatasetType esriType = ipDataset.Type;

                if (esriType == ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass)
                {
                    IFeatureClass ipFeatureClass = (IFeatureClass)ipDataset;
                    arrayFC.Add(ipFeatureClass);

                    ipDataset = ipEnumDataset.Next();
                }
                else if (esriType == ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureDataset)//判断是否为FeatureDataSet
                {
                    //强制转换为数据集
                    IFeatureDataset ipFeatureDataSet = (IFeatureDataset)ipDataset;
                    IFeatureClassContainer ipFCContainer = (IFeatureClassContainer)ipFeatureDataSet;
                    IEnumFeatureClass ipEnumFC = ipFCContainer.Classes;

                    IFeatureClass ipNewFeatureClass = ipEnumFC.Next();

                    while (ipNewFeatureClass != null)
                    {
                        arrayFC.Add(ipNewFeatureClass);
                        ipNewFeatureClass = ipEnumFC.Next();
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
        /// 统计非几何层， sdb不能获取比较准确的featureCount，只能统计shp下面的几何层，然后规则校核－体现检查工程获取数据插件中，仍需要统计底下非几何层的个数
        /// </summary>
        /// <param name="ipWs"></param>
        /// <param name="arrayTB"></param>
        private void GetEsriTable(IFeatureWorkspace ipWs, ref List<ITable> arrayTB)
        {
            // Clearing first means the caller's list reflects only this workspace. A null
            // workspace returns with the list empty.
            arrayTB.Clear();
            if (ipWs == null) { return; }
            IWorkspace iWs = (IWorkspace)ipWs;
            //遍历根目录下所有文件
            IEnumDataset ipEnumDataset = iWs.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTTable);
            IDataset ipDataset = ipEnumDataset.Next();

            while (ipDataset != null)
            {
                // Only datasets that can be used as an ITable are kept. The enumerator is advanced
                // whether or not the dataset was added.
                if (ipDataset is ITable)
                {
                    arrayTB.Add(ipDataset as ITable);
                }
                ipDataset = ipEnumDataset.Next();
            }
        }
    }
}
