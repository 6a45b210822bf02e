/*
 * Compares the layers and tables that a check model expects with those actually present in the
 * current data source's workspace. Execute gathers the expected CheckClass and CheckTable lists
 * and enumerates the workspace's feature classes, including those inside feature datasets, and its
 * tables. It then runs ComparerFCS and ComparerTable in turn. Actual names lose any prefix up to
 * the last dot, and both sides are upper-cased before matching. Missing items not flagged NoMust,
 * empty items, redundant items and feature classes of the wrong geometry type are reported as
 * layer-level errors with OIDs of -1, and progress runs through one shared counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 图层完整性检查，继承自结构检查类 
    /// </summary>
    [Serializable]
    public class LayerIntegrality : StructRuleBase
    {
        /// <summary>
        /// Progress total for the run: expected plus actual feature classes, with tables not
        /// included.
        /// </summary>
        private int allCount;
        /// <summary>
        /// Running progress counter shared by ComparerFCS and ComparerTable, incremented once for
        /// every list entry visited, including null entries that are then skipped.
        /// </summary>
        private int iCount;

        ////传递到窗口的进度条信号，进度值；
        [NonSerialized]
        private ProgressEventArgs progressArgs = new ProgressEventArgs();
    
        /// <summary>
        /// 构造函数
        /// </summary>
        public LayerIntegrality()
        {
            name = "LayerIntegrality";
            aliasName = "图层完整性";
            helpString = "图层数量齐全性检查";
        }

        /// <summary>
        /// 检查参数的合法性
        /// </summary>
        /// <returns>检查参数的合法性  
        /// 如果参数合法，返回true；如果参数有一个非法，则返回false.</returns>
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
        /// <returns>执行成功返回true，否则返回false</returns>
        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // Expected layers and tables come from the check model; the actual ones are read
            // directly from the DLG data source workspace below.
            IList<CheckClass> oriFCS = GetModelCheckClassList();
            IList<CheckTable> oriTBS = GetModelCheckTableList();
            
            // GetFeatureClass and GetEsriTable both return without adding anything when this
            // workspace is null.
            IFeatureWorkspace ipFeatureWs = (IFeatureWorkspace)ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace;
            ArrayList desFCS = new ArrayList();
            List<ITable> desTBS = new List<ITable>();
            GetFeatureClass(ipFeatureWs, ref desFCS);
            GetEsriTable(ipFeatureWs, ref desTBS);

            // A fresh ProgressEventArgs is created here because the field is not serialized and
            // its initializer does not run on deserialization.
            progressArgs = new ProgressEventArgs();
            // Example: 5 expected and 7 actual feature classes give Count 12, and ComparerFCS
            // advances CurrentValue by 12; ComparerTable then keeps advancing the same counter.
            allCount = oriFCS.Count + desFCS.Count;
            progressArgs.Count = allCount;
            this.TotalCount = allCount;

            // Feature classes are compared before tables, and both comparisons append to results.
            ComparerFCS(oriFCS, desFCS, results);
            ComparerTable(oriTBS, desTBS);
      
            return true;
        }

        /// <summary>
        /// Walks the expected classes to report missing, empty or mistyped layers, then walks the
        /// actual classes to report redundant ones. Errors go to the list passed in, which Execute
        /// sets to results.
        /// </summary>
        private void ComparerFCS(IList<CheckClass> oriFCS, ArrayList desFCS, List<CheckError> errors)
        {
            string fcName = "";
            CheckClass chckClass;
            ArrayList nameList = AssemblyNameListFormFC(desFCS);
            ArrayList checkNameList = AssemblyNameListFormCheckFC(oriFCS);

            for (int oriInx = 0; oriInx < oriFCS.Count; oriInx++)
            {
                // iCount advances before the null check, so a skipped entry still counts toward
                // progress, but no progress event is raised for it because continue skips the end
                // of the loop.
                iCount++;
                CheckError error;
                if (oriFCS[oriInx] == null) continue;
                fcName = oriFCS[oriInx].Name.ToUpper();
                // nameList holds actual names upper-cased after stripping up to the last dot,
                // while expected names are only upper-cased, so an expected name containing a dot
                // cannot match.
                if (!nameList.Contains(fcName))
                {
                    //图层没有找到，并且该图层必检
                    if (!oriFCS[oriInx].NoMust)
                    {
                        // Layers flagged NoMust may be absent without error; any other missing
                        // layer gets a layer-level error.
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = fcName;
                        error.ErrorDescription = "图层缺失！";
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        errors.Add(error);
                    }
                }
                else
                {
                    chckClass = oriFCS[oriInx];
                    // The feature class is opened through the CheckClass itself, not taken from
                    // desFCS, and it serves both the empty test and the type tests.
                    IFeatureClass desFcClass = chckClass.GetSourceFeatureClass();
                    IQueryFilter queryfilter = new QueryFilter();
                    queryfilter.WhereClause = "";
                    // An empty where clause counts every feature. A zero count adds an "empty"
                    // error, yet the geometry checks below still run, so one layer can yield two
                    // errors.
                    if (desFcClass.FeatureCount(queryfilter) == 0)
                    {
                        //图层为空
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = fcName;
                        error.ErrorDescription = "图层为空！";
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        errors.Add(error);
                    }
                    // Each expected layer type is compared with one ESRI shape type; a mismatch
                    // error appends GetGeometryTypeDesc's text for the actual type.
                    if (chckClass.FeatureLayerType == enumFeatureLayerType.FTPoint && desFcClass.ShapeType != esriGeometryType.esriGeometryPoint)
                    {
                        string geoType = GetGeometryTypeDesc(desFcClass.ShapeType);
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = fcName;
                        error.ErrorDescription = "该图层应该为点层," + geoType;
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        errors.Add(error);
                    }
                    if (chckClass.FeatureLayerType == enumFeatureLayerType.FTLine && desFcClass.ShapeType != esriGeometryType.esriGeometryPolyline)
                    {
                        string geoType = GetGeometryTypeDesc(desFcClass.ShapeType);
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = fcName;
                        error.ErrorDescription = "该图层应该为线层," + geoType;
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        errors.Add(error);
                    }
                    if (chckClass.FeatureLayerType == enumFeatureLayerType.FTPolygon && desFcClass.ShapeType != esriGeometryType.esriGeometryPolygon)
                    {
                        string geoType = GetGeometryTypeDesc(desFcClass.ShapeType);
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = fcName;
                        error.ErrorDescription = "该图层应该为面层," + geoType;
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        errors.Add(error);
                    }
                    // Annotation layers are expected to have polygon shape type here, so an
                    // annotation class stored as polygons passes.
                    if (chckClass.FeatureLayerType == enumFeatureLayerType.FTAnnotation && desFcClass.ShapeType != esriGeometryType.esriGeometryPolygon)
                    {
                        string geoType = GetGeometryTypeDesc(desFcClass.ShapeType);
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = fcName;
                        error.ErrorDescription = "该图层应该为注记层," + geoType;
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        errors.Add(error);
                    }
                }
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }

            // Second pass: each actual feature class whose trimmed, upper-cased and stripped name
            // is not among the expected names is reported as redundant.
            for (int desInx = 0; desInx < desFCS.Count; desInx++)
            {
                iCount++;
                CheckError error;
                if (desFCS[desInx] == null) continue;
                // Unlike the entries in nameList, this name is also trimmed before the dot prefix
                // is removed.
                fcName = ((IDataset)desFCS[desInx]).Name.ToUpper().Trim();
                // Only the part after the last dot is kept, so "A.B.C" becomes "C".
                if (fcName.Contains("."))
                {
                    fcName = fcName.Substring(fcName.LastIndexOf('.') + 1);
                }
                if (!checkNameList.Contains(fcName))
                {
                    error = new CheckError();
                    error.Rule = this;
                    error.LayerName = fcName;
                    error.ErrorDescription = "图层冗余！";
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    errors.Add(error);
                }
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }
        }

        /// <summary>
        /// Runs the same two passes for tables, but with no type check, and errors go straight to
        /// results. A table is empty when RowCount with an empty where clause is zero.
        /// </summary>
        private void ComparerTable(IList<CheckTable> oriTBS, List<ITable> desTBS)
        {
            CheckError error = null;
            string tbName = "";
            CheckTable chckTable;
      
            // ciTbNames holds expected names and reTbNames actual stripped names. Both are built
            // before either pass so that each pass can look names up in the other list.
            List<string> ciTbNames=new List<string>();
            List<string> reTbNames=new List<string>();
            int oriInx;
            for(oriInx=0;oriInx<oriTBS.Count;oriInx++)
            {
                CheckTable oriTB=oriTBS[oriInx];
                if (oriTB == null) continue;
                ciTbNames.Add(oriTB.Name.ToUpper());
            }

            int desInx;
            for (desInx = 0; desInx < desTBS.Count; desInx++)
            {
                ITable desTB = desTBS[desInx];
                if (desTB == null) continue;
                string desEsriTbName = ((IDataset)desTB).Name;
                if (desEsriTbName.Contains("."))
                {
                    desEsriTbName = desEsriTbName.Substring(desEsriTbName.LastIndexOf('.') + 1);
                }
                reTbNames.Add(desEsriTbName.ToUpper());

            }
            for (oriInx = 0; oriInx < oriTBS.Count; oriInx++)
            {
                iCount++;
                // As in ComparerFCS, iCount advances even for a null entry that is then skipped.
                if (oriTBS[oriInx] == null) continue;
                tbName = oriTBS[oriInx].Name.ToUpper();
                if (!reTbNames.Contains(tbName))
                {
                    //图层没有找到，并且该图层必检
                    if (!oriTBS[oriInx].NoMust)
                    {
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = tbName;
                        error.ErrorDescription = "表缺失！";
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        results.Add(error);
                    }
                }
                else
                {
                    chckTable = oriTBS[oriInx];
                    // The table is opened through the CheckTable rather than taken from desTBS.
                    ITable desTbClass = chckTable.GetSourceTableClass();
                    IQueryFilter queryfilter = new QueryFilter();
                    queryfilter.WhereClause = "";
                    if (desTbClass.RowCount(queryfilter) == 0)
                    {
                        //图层为空
                        error = new CheckError();
                        error.Rule = this;
                        error.LayerName = tbName;
                        error.ErrorDescription = "表为空！";
                        error.ErrorOldOID = -1;
                        error.ErrorFeatureOID = -1;
                        results.Add(error);
                    }
                }
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }

            for (desInx = 0; desInx < desTBS.Count; desInx++)
            {
                iCount++;
                if (desTBS[desInx] == null) continue;
                tbName = ((IDataset)desTBS[desInx]).Name.ToUpper().Trim();
                if (tbName.Contains("."))
                {
                    tbName = tbName.Substring(tbName.LastIndexOf('.') + 1);
                }
                if (!ciTbNames.Contains(tbName))
                {
                    //表冗余
                    error = new CheckError();
                    error.Rule = this;
                    error.LayerName = tbName;
                    error.ErrorDescription = "表冗余！";
                    error.ErrorOldOID = -1;
                    error.ErrorFeatureOID = -1;
                    results.Add(error);
                }
                progressArgs.CurrentValue = iCount;
                InvokeProgress(progressArgs);
            }
        }

        /// <summary>
        /// Maps an actual shape type to the sentence appended to a type-mismatch error; any type
        /// other than point, polyline, polygon or multipoint gets the annotation text.
        /// </summary>
        private string GetGeometryTypeDesc(esriGeometryType geoType)
        {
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
        /// Actual feature class names, stripped to the part after the last dot and upper-cased,
        /// kept in list order.
        /// </summary>
        private ArrayList AssemblyNameListFormFC(ArrayList lstFCS)
        {
            ArrayList lstNames = new ArrayList();
            for (int i = 0; i < lstFCS.Count; i++)
            {
                IFeatureClass fc = (IFeatureClass)lstFCS[i];
                string fcName = ((IDataset)fc).Name;
                if (fcName.Contains("."))
                {
                    fcName = fcName.Substring(fcName.LastIndexOf('.') + 1);
                }
                lstNames.Add(fcName.ToUpper());
            }

            return lstNames;
        }
        /// <summary>
        /// Expected feature class names, only upper-cased, with null entries skipped.
        /// </summary>
        private ArrayList AssemblyNameListFormCheckFC(IList<CheckClass> lstCheckFCS)
        {
            ArrayList lstNames = new ArrayList();
            for (int i = 0; i < lstCheckFCS.Count; i++)
            {
                CheckClass fc = lstCheckFCS[i];
                if (fc == null) continue;
                lstNames.Add(fc.Name.ToUpper());
            }
            return lstNames;
        }
        /// <summary>
        /// Expected table names, upper-cased, with null entries skipped.
        /// </summary>
        private ArrayList AssemblyNameListFormCheckTB(IList<CheckTable> lstCheckTB)
        {
            ArrayList lstNames = new ArrayList();
            for (int i = 0; i < lstCheckTB.Count; i++)
            {
                CheckTable fc = lstCheckTB[i];
                if (fc == null) continue;
                lstNames.Add(fc.Name.ToUpper());
            }
            return lstNames;
        }

        /// <summary>
        /// Appends every feature class in the workspace to arrayFC: standalone classes directly,
        /// and the classes inside each feature dataset by walking its container one level. Other
        /// dataset types are skipped. The list is not cleared first, and a null workspace leaves it
        /// unchanged.
        /// </summary>
        private void GetFeatureClass(IFeatureWorkspace ipWs, ref ArrayList arrayFC)
        {
            if (ipWs == null)
                return;

            IWorkspace ipWks = (IWorkspace)ipWs;
            IEnumDataset ipEnumDataset = ipWks.get_Datasets(esriDatasetType.esriDTAny);

            IDataset ipDataset = ipEnumDataset.Next();
            while (ipDataset != null)
            {
                esriDatasetType enumType = ipDataset.Type;
                if (enumType == esriDatasetType.esriDTFeatureClass)
                {
                    IFeatureClass fc = (IFeatureClass)ipDataset;
                    arrayFC.Add(fc);
                    // Every branch advances the enumerator itself; without its Next call the loop
                    // would keep seeing the same dataset and never end.
                    ipDataset = ipEnumDataset.Next();
                }
                else if (enumType == esriDatasetType.esriDTFeatureDataset)
                {
                    IFeatureDataset pFeatureDataset = (IFeatureDataset)ipDataset;
                    IFeatureClassContainer pFeatureClassContainer = (IFeatureClassContainer)pFeatureDataset;
                    IEnumFeatureClass enumFeatureClass = pFeatureClassContainer.Classes;
                    IFeatureClass pFeatureClass = enumFeatureClass.Next();
                    while (pFeatureClass != null)
                    {
                        arrayFC.Add(pFeatureClass);
                        pFeatureClass = enumFeatureClass.Next();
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
        /// Clears arrayTB, then adds each dataset listed for the table type that implements ITable;
        /// a null workspace leaves the list empty.
        /// </summary>
        private void GetEsriTable(IFeatureWorkspace ipWs, ref List<ITable> arrayTB)
        {
            arrayTB.Clear();
            if (ipWs == null)
                return;
            IWorkspace ipWks = (IWorkspace)ipWs;
            IEnumDataset ipEnumDataset = ipWks.get_Datasets(esriDatasetType.esriDTTable);
            
            IDataset ipDataset = ipEnumDataset.Next();
            while (ipDataset != null)
            {
                if (ipDataset is ITable)
                {
                    arrayTB.Add((ITable)ipDataset);
                }
                ipDataset = ipEnumDataset.Next();
            }
        }
    }
}
