/*
 * Finds every feature class in the current task's original workspace and reports each one whose
 * base name is absent from the model's check classes as a redundant layer. Execute collects the
 * classes through GetFeatureClass, sets the progress total and passes them to ComparerFCS, which
 * turns each workspace class and model class into an upper-case name and adds one CheckError to
 * the inherited results for each unmatched name. ComparerTable applies the same matching to
 * tables. The counter iCount and progressArgs are shared by both comparers and drive progress
 * reporting.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Configure;
using Valralia.ADF.GIS.CheckerCore.Utility;

using System.Collections;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 名称：EmplyLayerNameCheck
    /// 功能：图层名称是否符合《调整版》的要求
    /// 详细描述：图层实体名称是否符合《调整版》的要求
    /// </summary>
    [Serializable]

    public class EmplyLayerNameCheck : VectorStructRuleBase
    {
        /// <summary>
        /// Progress total, set in Execute to the number of model classes plus the number of
        /// workspace feature classes.
        /// </summary>
        int allCount;
        /// <summary>
        /// Running position, incremented once for each name examined in ComparerFCS or
        /// ComparerTable, null entries included, and copied into progressArgs.CurrentValue.
        /// </summary>
        int iCount;

        /// <summary>
        /// Excluded from serialization of this [Serializable] rule, so a deserialized instance
        /// holds null here until Execute assigns a new instance.
        /// </summary>
        [NonSerialized] private ProgressEventArgs progressArgs = new ProgressEventArgs();

        /// <summary>
        /// 构造函数
        /// </summary>
        public EmplyLayerNameCheck()
        {
            name = "EmplyLayerNameCheck";
            category = "空间属性数据标准符合性检查";
            aliasName = "图层名称是否符合《调整版》的要求";
            helpString = "检查图层名称是否符合《调整版》的要求";
        }

        /// <summary>
        /// Adds no checks of its own and returns whatever the base validation returns.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns>是否执行成功</returns>
        public override bool Execute()
        {
            // When the base step fails, the method returns before reading the model lists or the
            // workspace.
            if (!base.Execute())
            {
                return false;
            }

            //依据模型检查目标图层
            IList<CheckClass> listCheckFCS = GetModelCheckClassList();
            //依据模型检查目标表
            IList<CheckTable> listCheckTB = GetModelCheckTableList();
            // The explicit cast throws InvalidCastException if the workspace does not implement
            // IFeatureWorkspace, while a null workspace passes the cast and leaves the feature
            // class list empty.
            IFeatureWorkspace pingyaoWS = (IFeatureWorkspace)ApplicationUtility.CurrentRuntime.CurrentTask.OriginalWorkspace;

            ArrayList pingyaoFCS = new ArrayList();
            List<ITable> pingyaoTBS = new List<ITable>();


            //获取该工作空间下的所有要素类 
            GetFeatureClass(pingyaoWS, ref pingyaoFCS);

            progressArgs = new ProgressEventArgs();
            // For example, 30 model classes and 25 workspace classes give a total of 55.
            allCount = listCheckFCS.Count + pingyaoFCS.Count;
            progressArgs.Count = allCount;
            this.TotalCount = allCount;

            //进行要素比较，检查是否有冗余情况
            ComparerFCS(listCheckFCS, pingyaoFCS, results);

            // Errors accumulate in the inherited results list, so true means the check ran, not
            // that no errors were found.
            return true;
        }


        /// <summary>
        /// 获取检查结果的html表达方式，如果报告为html格式时，会自动加入到报告中
        /// </summary>
        public override string GetHtmlContent()
        {
            // The report table comes entirely from the base class.
            return base.GetAllLayerHtmlTable();
        }

        /// <summary>
        /// 对检查模型与当前任务要素进行比较，得到冗余错误的结果
        /// </summary>
        /// <param name="oriFCS">检查模型图层类</param>
        /// <param name="desFCS">待检查的图层中图层名称集合</param>
        /// <param name="errors">待检文件中图层名称集合与检查模型中图层名称集合结果比对得到的错误集</param>
        private void ComparerFCS(IList<CheckClass> oriFCS, ArrayList desFCS, List<CheckError> errors)
        {
            string layerName = "";
            // Workspace names have the owner part and the task's region-and-year text removed and
            // are upper-cased, while model names are only upper-cased, so matching is exact on
            // upper-case strings.
            ArrayList desFCSName = AssemblyNameListFormFCEx(desFCS);
            ArrayList oriFCSName = AssemblyNameListFormCheckFC(oriFCS);

            //图层数与检查项比较
            for (int i = 0; i < desFCSName.Count; i++)
            {
                // The counter advances before the null test, so a null entry moves the count
                // without raising a progress event.
                iCount++;
                if (desFCSName[i] != null)
                {
                    // Trim and the dot stripping here act on the already stripped name, so they
                    // matter only for names that still hold spaces or dots.
                    layerName = desFCSName[i].ToString().ToUpper().Trim();
                    if (layerName.Contains("."))
                    {
                        // Only the text after the last dot is kept. For example,
                        // "OWNER.PARCEL" gives "PARCEL", and "A.B.C" gives "C".
                        layerName = layerName.Substring(layerName.LastIndexOf('.') + 1);

                    }
                    // ArrayList.Contains compares strings by value, so workspace "SDE.DLTB" and
                    // model "dltb" both become "DLTB" and match.
                    if (!oriFCSName.Contains(layerName))
                    {
                        CheckError error = new CheckError();
                        error.Rule = this;
                        error.LayerName = layerName;
                        error.ErrorDescription = String.Format("{0}图层冗余", layerName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        // Called once for every error, each time with the Normal level.
                        ProcessErrorLevel(enumFeatureLevel.Normal);
                        errors.Add(error);

                    }
                    // Progress is raised once for each non-null name, whether or not it produced
                    // an error.
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }
            }
        }

        /// <summary>
        /// 对检查模型与当前任务属性表进行比较，得到冗余错误的结果
        /// </summary>
        /// <param name="oriTBS">检查模型属性表</param>
        /// <param name="desTBS">待检查的属性表集合</param>
        private void ComparerTable(IList<CheckTable> oriTBS, List<ITable> desTBS)
        {
            CheckError error = null;
            string tableName = "";
            // Model table names are stored with their case unchanged, while workspace names below
            // are upper-cased, so a match needs the model name stored in upper case.
            List<string> oriTBSName = new List<string>();

            for (int i = 0; i < oriTBS.Count; i++)
            {
                CheckTable tb = oriTBS[i];
                if (tb != null)
                {
                    oriTBSName.Add(tb.Name);
                }
            }

            //属性表与检查项比较
            for (int i = 0; i < desTBS.Count; i++)
            {
                iCount++;
                if (desTBS[i] != null)
                {
                    // The table is cast to IDataset to read its name, which is then upper-cased,
                    // trimmed and cut to the text after its last dot.
                    tableName = ((IDataset)(desTBS[i])).Name.ToUpper().Trim();
                    if (tableName.Contains("."))
                    {
                        tableName = tableName.Substring(tableName.LastIndexOf('.') + 1);
                    }
                    if (!oriTBSName.Contains(tableName))
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = tableName;
                        error.ErrorDescription = String.Format("表{0}冗余", tableName);
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        ProcessErrorLevel(enumFeatureLevel.Normal);
                        // Errors go straight into the inherited results field, because this method
                        // takes no error list parameter.
                        results.Add(error);
                    }
                    progressArgs.CurrentValue = iCount;
                    InvokeProgress(progressArgs);
                }
            }
        }

        /// <summary>
        /// 根据几何类型返回相应的描述
        /// </summary>
        /// <param name="geoType">要素类型，点、线、面、注记</param>
        /// <returns></returns>
        private string GetGeometryTypeDesc(esriGeometryType geoType)
        {
            // Only four geometry types are tested, so any other value, such as esriGeometryNull or
            // esriGeometryMultiPatch, falls into the final branch.
            if (geoType == esriGeometryType.esriGeometryPoint)
            {
                return "该源图层为点层。";
            }
            else if (geoType == esriGeometryType.esriGeometryPolyline)
            {
                return "该源图层为线层。";
            }
            else if (geoType == esriGeometryType.esriGeometryPolygon)
            {
                return "该源图层为面层。";
            }
            else if (geoType == esriGeometryType.esriGeometryMultipoint)
            {
                return "该源图层为多点要素层。";
            }
            else
            {
                return "该源图层为注记层。";
            }
        }

        /// <summary>
        /// 要素类的名称的集合
        /// </summary>
        /// <param name="lstFCS">带检查的文件里的要素类的集合</param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormFC(ArrayList lstFCS)
        {
            // Produces the same stripped, upper-cased names as AssemblyNameListFormFCEx, except
            // that the task's region-and-year text is kept.
            ArrayList returnValue = new ArrayList();
            for (int i = 0; i < lstFCS.Count; i++)
            {
                IFeatureClass pFt = (IFeatureClass)lstFCS[i];
                string desc = ((IDataset)(pFt)).Name;
                //图层先取图层的全称
                if (desc.Contains("."))
                {
                    desc = desc.Substring(desc.LastIndexOf('.') + 1);
                }
                returnValue.Add(desc.ToUpper());

            }
            return returnValue;
        }


        /// <summary>
        /// 要素类的名称的集合
        /// </summary>
        /// <param name="lstFCS">带检查的文件里的要素类的集合</param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormFCEx(ArrayList lstFCS)
        {
            ArrayList returnValue = new ArrayList();
            for (int i = 0; i < lstFCS.Count; i++)
            {
                IFeatureClass pFt = (IFeatureClass)lstFCS[i];
                string desc = ((IDataset)(pFt)).Name;
                //图层先取图层的全称
                if (desc.Contains("."))
                {
                    desc = desc.Substring(desc.LastIndexOf('.') + 1);
                }

                // The search text is the task's Xzqdm followed by its DataYear, so if that gives
                // "AB12", then "AB12DLTB" becomes "DLTB".
                string strName = ApplicationUtility.CurrentRuntime.CurrentTask.Xzqdm + ApplicationUtility.CurrentRuntime.CurrentTask.DataYear;
                // Replace removes every occurrence anywhere in the name, not just a leading one,
                // and runs before upper-casing, so it is case-sensitive against the stored name.
                desc = desc.Replace(strName, "");
                returnValue.Add(desc.ToUpper());

            }
            return returnValue;
        }

        /// <summary>
        /// 要素类的名称的集合
        /// </summary>
        /// <param name="lstCheckFCS">带检查的文件里的要素类的集合</param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormCheckFC(IList<CheckClass> lstCheckFCS)
        {
            ArrayList returnValue = new ArrayList();
            for (int i = 0; i < lstCheckFCS.Count; i++)
            {
                CheckClass pFt = lstCheckFCS[i];
                if (pFt != null)
                {
                    // Null model entries are skipped, and a non-null entry whose Name is null
                    // would throw on ToUpper.
                    returnValue.Add(pFt.Name.ToUpper());
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 表的名称的集合
        /// </summary>
        /// <param name="lstCheckTB">带检查的文件里的表的集合</param>
        /// <returns></returns>
        private ArrayList AssemblyNameListFormCheckTB(IList<CheckTable> lstCheckTB)
        {
            ArrayList returnValue = new ArrayList();
            for (int i = 0; i < lstCheckTB.Count; i++)
            {
                CheckTable tb = lstCheckTB[i];
                if (tb != null)
                {
                    // Mirrors AssemblyNameListFormCheckFC, giving upper-cased model table names
                    // with null entries skipped.
                    returnValue.Add(tb.Name.ToUpper());
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 获取矢量要素类集合
        /// </summary>
        /// <param name="ipWs">IFeatureWorkspace，矢量要素类所在的工作空间</param>
        /// <param name="arrayFC">矢量要素类集合</param>
        private void GetFeatureClass(IFeatureWorkspace ipWs, ref ArrayList arrayFC)
        {
            // With no workspace, the caller's list is returned unchanged.
            if (ipWs == null)
            {
                return;
            }
            IWorkspace ipW = ipWs as IWorkspace;
            // esriDTAny lists only top-level datasets, so feature classes inside feature datasets
            // are reached through the container branch below.
            IEnumDataset ipSetClass = ipW.get_Datasets(esriDatasetType.esriDTAny);
            IDataset ipSetSubClass;
            ipSetClass.Reset();
            ipSetSubClass = ipSetClass.Next();
            while (ipSetSubClass != null)
            {
                esriDatasetType t = ipSetSubClass.Type;
                // Every branch must call Next on the outer enumerator, since a branch that skipped
                // it would loop forever on the same dataset.
                if (t == esriDatasetType.esriDTFeatureClass)
                {
                    IFeatureClass ipFc = ipSetSubClass as IFeatureClass;
                    arrayFC.Add(ipFc);
                    ipSetSubClass = ipSetClass.Next();
                }
                else if (t == esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureDataset ipFd = ipSetSubClass as IFeatureDataset;
                    // The nested classes are appended in the container's enumeration order after
                    // any classes already added.
                    IFeatureClassContainer ipFcc = ipFd as IFeatureClassContainer;
                    IEnumFeatureClass ipsubsetClass = ipFcc.Classes;
                    IFeatureClass ipTempFc = ipsubsetClass.Next();
                    while (ipTempFc != null)
                    {
                        arrayFC.Add(ipTempFc);
                        ipTempFc = ipsubsetClass.Next();
                    }
                    ipSetSubClass = ipSetClass.Next();
                }
                else
                    ipSetSubClass = ipSetClass.Next();
            }
        }

        /// <summary>
        /// 获取矢量属性表集合
        /// </summary>
        /// <param name="ipWs">IFeatureWorkspace，矢量要素类所在的工作空间</param>
        /// <param name="arrayTB">矢量属性表集合</param>
        private void GetEsriTable(IFeatureWorkspace ipWs, ref List<ITable> arrayTB)
        {
            // Unlike GetFeatureClass, which appends, this clears the caller's list first, so
            // earlier contents are discarded.
            arrayTB.Clear();
            if (ipWs == null)
            {
                return;
            }
            IWorkspace ipW = ipWs as IWorkspace;
            IEnumDataset ipSetClass = ipW.get_Datasets(esriDatasetType.esriDTTable);
            IDataset ipSetSubClass;
            ipSetClass.Reset();
            while ((ipSetSubClass = ipSetClass.Next()) != null)
            {
                // Datasets that do not implement ITable are skipped even though only table
                // datasets were requested.
                if (ipSetSubClass is ITable)
                {
                    arrayTB.Add(ipSetSubClass as ITable);
                }
            }
        }

    }
}
