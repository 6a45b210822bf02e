/*
 * Checks polygon layers for self-intersecting features by running the ArcGIS Check Geometry
 * geoprocessing tool, then turning its result rows into check errors. CheckParaValid sorts the
 * configured layers and fills lstFeatureClass, which Execute reads, so validation has to run
 * first. Execute joins the class names into one tool input and writes the tool's table into the
 * task's topology workspace. It then reads back only the self-intersection rows and maps each one
 * to its source feature through GetFeatureByOID. Each error is recorded with the feature's BSM
 * value, and GetHtmlContent renders the configured layers as an HTML table.
 */
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.CheckerCore.Utility;
using System.ComponentModel;
using System.Text;
using System.Data;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// 检查面层内部要素自相交情况
    /// </summary>
    [Serializable()]
    public class AreaNotSelfIntersectCheckEx : RuleBase
    {
        /// <summary>
        /// The layer selection that CheckParaValid, GetHtmlContent and GetFeatureByOID all read
        /// through its CheckClassList.
        /// </summary>
        private CheckDataset _checkDataset;
        [NonSerialized()]
        protected List<IFeatureClass> lstFeatureClass;
        [NonSerialized()]
        protected Dictionary<IFeatureClass, CheckClass> lstCheckClass;

        /// <summary>
        /// Defaults to 0.01.
        /// </summary>
        private double _tolerence = 0.01;

        public AreaNotSelfIntersectCheckEx()
            : base()
        {
            AliasName = "面层内要素自相交检查";
            this.Name = "AreaNotSelfIntersectCheckEx";
            this.Category = "空间图形数据检查";
            this.HelpString = "面层内要素自相交检查(扩展)";
        }

        [Description("设置需要检查的面对象所在的图层，通过过滤条件设置具体的检查地物类，允许选择多个图层")]
        [Category("参数")]
        [DisplayName("面图层")]
        public CheckDataset CheckDataset
        {
            get { return _checkDataset; }
            set { _checkDataset = value; }
        }

        [Description("注记之间的实地距离，单位：m")]
        [Category("参数")]
        [DisplayName("拓扑容差")]
        public double Tolerence
        {
            get { return _tolerence; }
            set { _tolerence = value; }
        }

        #region IRule 成员
        /// <summary>
        /// Checks run in a fixed order: first for any valid class at all, then for at least one
        /// polygon-typed entry, and last the base checks. The first failure returns false.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (this.GetValidCheckClassCount() == 0)
            {
                AddLogMessage("没有导入任何图层，执行失败");
                return false;
            }

            int numPolygonLayers = 0;
            string strNonePolygonLayers = string.Empty;
            IFeatureClass pEachClass = null;

            // Both collections are recreated on each call, so validating again does not add
            // entries a second time.
            lstFeatureClass = new List<IFeatureClass>();
            lstCheckClass = new Dictionary<IFeatureClass, CheckClass>();
            foreach (CheckClass checkClass in _checkDataset.CheckClassList)
            {
                // Non-polygon entries are collected into a comma list such as "A,B". They are
                // skipped, and they do not count as polygon layers.
                if (checkClass.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    if (string.IsNullOrEmpty(strNonePolygonLayers))
                    {
                        strNonePolygonLayers = checkClass.Name;
                    }
                    else
                    {
                        strNonePolygonLayers += "," + checkClass.Name;
                    }
                    continue;
                }

                // The count is taken before the source is resolved, so a polygon entry with a
                // missing source still counts. If every polygon source is missing, validation can
                // pass with an empty lstFeatureClass.
                numPolygonLayers++;
                pEachClass = checkClass.GetSourceFeatureClass();
                if (pEachClass == null)
                {
                    AddLogMessage("待检数据集中参加检查的图层:"+checkClass.Name+"不存在或为空，将不会进行检查！");
                    continue;
                }

                lstFeatureClass.Add(pEachClass);
                lstCheckClass.Add(pEachClass, checkClass);
            }

            if (numPolygonLayers == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + this.CheckDataset.ToString() + "均不是面图层，将不会进行检查！");
                return false;
            }

            // Non-polygon layers produce only a warning here; they do not fail validation.
            if (strNonePolygonLayers != "")
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + strNonePolygonLayers + "不是面图层，将不会进行检查！");
            }

            if (!base.CheckParaValid())
            {
                return false;
            }

            return true;
        }

        public override bool Execute()
        {
            if (!base.Execute())
            {
                return false;
            }

            // An existing results list is kept, so new errors are appended to it.
            if (results == null)
            {
                results = new List<CheckError>();
            }

            // These are declared outside the try block so that the finally block can release
            // whatever was last assigned.
            ICursor qPtCursor = null;
            IRow rowErrorPt = null;

            try
            {
                IFeatureClass pFeatureClass;
                string strPaths = string.Empty;
                for (int k = 0; k < lstFeatureClass.Count; k++)            //待检数据集中参加检查的图层并不在同一个GDB中，将原来代码for循环方式，改为strPaths的累加
                {
                    pFeatureClass = lstFeatureClass[k];
                    // Only the dataset name is used. For example, DLTB and XZQ give "DLTB;XZQ;",
                    // and the trim below turns it into "DLTB;XZQ". The tool resolves these names
                    // against the workspace environment set below.
                    strPaths = strPaths + ((IDataset)pFeatureClass).Name + ";";
                }
                    
                strPaths = strPaths.TrimEnd(';');     //去除最后一个“；”
              
                string outputPath = string.Empty;
                // The output table name is fixed. OverwriteOutput lets repeated runs replace it
                // instead of failing.
                outputPath = "IntersectCheck_Result";

                IWorkspace workspace = ApplicationUtility.CurrentRuntime.CurrentTask.TopoWorkspace;
                ESRI.ArcGIS.Geoprocessor.Geoprocessor geo = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();
                geo.OverwriteOutput = true;
                // Relative input names and the output table name are resolved inside the task's
                // topology workspace.
                geo.SetEnvironmentValue("workspace", workspace.PathName);
                ESRI.ArcGIS.DataManagementTools.CheckGeometry check = new ESRI.ArcGIS.DataManagementTools.CheckGeometry();
                string inputFiles = strPaths;
                string output = outputPath;

                check.in_features = inputFiles;
                check.out_table = output;
                geo.Execute(check, null);
                string msg = "";
                bool hasError = false;
                // A tool failure is detected only by a message containing "ERROR" in any case.
                // Then no rows are read, the message is logged, and Execute returns false.
                for (int i = 0; i < geo.MessageCount; i++)
                {
                    msg = geo.GetMessage(i);
                    if (msg.ToUpper().IndexOf("ERROR") >= 0)
                    {
                        hasError = true;
                        break;
                    }

                }
                if (hasError)
                {
                    AddLogMessage(msg);
                    return false;
                }
                if (!hasError)
                {
                    // The result table is opened by the same fixed name from the same workspace
                    // the tool wrote to.
                    ITable tempTable = ((IFeatureWorkspace)workspace).OpenTable(outputPath);
                    IQueryFilter queryFilter = new QueryFilterClass();
                    // Rows for any other problem type in the tool output are ignored.
                    queryFilter.WhereClause = string.Format("PROBLEM='self intersections'");
                    qPtCursor = tempTable.Search(queryFilter, false);
                    rowErrorPt = null;
                    while ((rowErrorPt = qPtCursor.NextRow()) != null)
                    {
                        // Class holds the input's path. GetFileName below keeps only its last
                        // segment, so for example "...\\a.gdb\\DLTB" becomes "DLTB", which is then
                        // matched against the configured class names.
                        int fieldIndex = rowErrorPt.Fields.FindField("Class");
                        string path = rowErrorPt.get_Value(fieldIndex).ToString();

                        int oidIndex = rowErrorPt.Fields.FindField("Feature_id");
                        string oid = rowErrorPt.get_Value(oidIndex).ToString();

                        string layerName = System.IO.Path.GetFileName(path);
                        // A null result means the row's layer or OID could not be matched, and
                        // that row is skipped silently.
                        IFeature feature = GetFeatureByOID(layerName, oid);
                        if (feature != null)
                        {
                            int bsmIndex = feature.Fields.FindField("BSM");
                            // A missing BSM field stops the whole run with false. Errors already
                            // added to results stay in the list.
                            if (bsmIndex < 0)
                            {
                                AddLogMessage("未找到字段BSM");
                                return false;
                            }
                            string bsm = feature.get_Value(bsmIndex).ToString();
                            CheckError errorItem = new CheckError(); //add error class;
                            // The OID is stored both as the error feature and as the old OID.
                            errorItem.ErrorFeatureOID = feature.OID;
                            errorItem.Rule = this;
                            errorItem.ErrorOldOID = feature.OID;

                            errorItem.ErrorDescription = string.Format("{0}({1})图层标识码为{2}的要素存在自相交错误", TranslateLayerName(layerName), layerName, bsm);
                            errorItem.LayerName = layerName;
                            errorItem.RelatedLayerName = layerName;
                            errorItem.ErrorFeatureBSM = bsm;
                            errorItem.ErrorLocateInfo = GetLoacation(feature);

                            // Extent keys are added to errorItem in place; the ref argument lets
                            // the helper write them.
                            SetErrorExtentKeyValue(ref errorItem, feature);

                            results.Add(errorItem);
                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
                // Any COM or geoprocessing exception is logged, and the run reports failure.
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                // The cursor and the last row are released on every exit, including the early
                // returns inside the try block.
                CommonUtil.ReleaseComObject(qPtCursor);
                CommonUtil.ReleaseComObject(rowErrorPt);
            }

            return true;
        }



        /// <summary>
        /// Returns an empty string when there are no configured layers. Otherwise it numbers the
        /// layers from 1, and the type column always holds the fixed polygon label.
        /// </summary>
        public override string GetHtmlContent()
        {
            if (_checkDataset == null || _checkDataset.CheckClassList == null || _checkDataset.CheckClassList.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            DataTable tableCompLayer = new DataTable();
            DataRow datarow = null;
            tableCompLayer.Columns.Add("序号", System.Type.GetType("System.String"));
            tableCompLayer.Columns.Add("图层名称", System.Type.GetType("System.String"));
            tableCompLayer.Columns.Add("图层代码", System.Type.GetType("System.String"));
            tableCompLayer.Columns.Add("图层类型", System.Type.GetType("System.String"));
            for (int i = 0; i < _checkDataset.CheckClassList.Count; i++)
            {
                datarow = tableCompLayer.NewRow();
                datarow["序号"] = i + 1;
                datarow["图层名称"] = _checkDataset.CheckClassList[i].AliasName;
                datarow["图层代码"] = _checkDataset.CheckClassList[i].Name;
                datarow["图层类型"] = "面状";
                tableCompLayer.Rows.Add(datarow);
            }
            sb.Append(DataTableToHtmlTable(tableCompLayer));

            return sb.ToString();
        }

        #endregion


        /// <summary>
        /// Finds the first configured class whose name matches case-insensitively. It returns null
        /// when no class matches, when the class's source is missing, when the OID text is not an
        /// integer, when no row is found, or when an exception occurs.
        /// </summary>
        private IFeature GetFeatureByOID(string layerName,string oid)
        {
            IFeatureClass pFeaCls = null;
            IFeatureCursor pFeaCur = null;
            try
            {
                
                foreach (CheckClass cls in _checkDataset.CheckClassList)
                {
                    if (cls.Name.ToUpper().Equals(layerName.ToUpper()))
                    {
                        pFeaCls = cls.GetSourceFeatureClass();
                        break;
                    }
                }

                if (pFeaCls == null)
                {
                    return null;
                }
                else
                {
                    int oidValue;
                    if (!int.TryParse(oid, out oidValue))
                    {
                        return null;
                    }
                    IQueryFilter pQF = new QueryFilterClass();
                    // The OID field name is written literally as OBJECTID instead of being read
                    // from the class.
                    pQF.WhereClause=string.Format("OBJECTID={0}", oidValue);
                    pFeaCur = pFeaCls.Search(pQF, false);
                    // NextFeature is evaluated before the finally block releases the cursor, so
                    // the returned feature is obtained first.
                    return pFeaCur.NextFeature();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            finally
            {
                CommonUtil.ReleaseComObject(pFeaCur);
            }

            return null;
        }
       
    }
}
