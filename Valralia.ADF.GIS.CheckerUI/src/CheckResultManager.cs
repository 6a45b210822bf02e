/*
 * Holds the check errors produced by a run in ErrorRecords and turns them into other forms: a
 * DataTable whose schema InitErrorTable defines with the CONST_ column names, a reflection-built
 * table, or an XML file. InitErrorTag can then fill each table row's Tag cell with the matching
 * feature from a result database. The two LocateError overloads put an error on the ArcGIS map
 * control. They find or load the error layer and its related layers, then highlight, select or
 * zoom to the error. The first overload hands each rule type to a display helper or a flash
 * method, while the second selects the features and draws the error's ErrLocation geometry. When
 * an error has several locations, a shared FlashIdSel dialog lists them, and its events zoom the
 * map back through this class. Mapmanager must be set before any map method runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.MIS.Utility.CoreEx;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 检查结果管理器
    /// </summary>
    public class CheckResultManager
    {
        public const int CONST_EVENTID = 2010001;
        /// <summary>
        /// Column names of the table built by InitErrorTable and filled by ExportToDataTable.
        /// InitErrorTag reads cells back by these same names, so changing a constant changes the
        /// schema for the writer and every reader at once.
        /// </summary>
        public const string CONST_F_ID = "F_ID";
        public const string CONST_Rule = "Rule";
        public const string CONST_CheckItemCategory = "ItemCategory";
        public const string CONST_IsConfimed = "IsConfimed";
        public const string CONST_TaskDataFile = "TaskDataFile";
        public const string CONST_ErrorLevel = "ErrorLevel";
        public const string CONST_ErrorDescription = "ErrorDes";
        public const string CONST_LayerName = "LayerName";
        /// <summary>
        /// Holds the layer name derived in ExportToDataTable by dropping the last two
        /// underscore-separated segments of LayerName.
        /// </summary>
        public const string CONST_TopoLayerName = "TopoLayerName";

        public const string CONST_RelatedLayerName = "RelatedLayer";
        public const string CONST_FieldName = "FieldName";
        public const string CONST_ErrorFeatureOID = "ErrorOID";
        /// <summary>
        /// Holds the related feature IDs as one string. The readers split it on commas, except
        /// FashConnectivityCheck, which splits on semicolons.
        /// </summary>
        public const string CONST_RelatedFeatures = "RelFeatures";
        public const string CONST_Tag = "Tag";
        public const string CONST_ExtendedAttribute = "Extended";
        //错误对象
        public const string CONST_CheckError = "CheckError";
        //错误图片
        public const string CONST_ErrorImage = "ERRORQUICKVIEW";
        //原数据错误对象OID源数据
        public const string CONST_ErrorOldOID = "ErrorOldOID";

        //检查成果数据集
        private List<CheckError> errorRecords;
        /// <summary>
        /// Every locate, draw and zoom method reaches the map control through this field without a
        /// null check, so it has to be assigned through Mapmanager first.
        /// </summary>
        private MapManager mapmanager;
        /// <summary>
        /// These three display helpers are created on first use by their Display* methods, bound to
        /// the current map control, and reused for every later error of that kind.
        /// </summary>
        private LineInflectErrorDispaly lineInflectErrorDispaly;
        private PrecisionOfFrameErrorDisplay precisionOfFrameErrorDisplay;
        private BetweenJoinDisplay betweenJoinDisplay;

        /// <summary>
        /// Static, so one dialog is shared by every CheckResultManager. Its event handlers belong
        /// to the instance that created it, and a new dialog is made only after the old one is no
        /// longer Created.
        /// </summary>
        private static FlashIdSel fashIdSelDlg;

        

        /// <summary>
        /// 构造函数，创建检查成果对象
        /// </summary>
        public CheckResultManager()
        {
            // The list starts empty and callers fill it through ErrorRecords. Every export method
            // reads from it.
            this.errorRecords = new List<CheckError>();
        }

        /// <summary>
        /// 地图管理器
        /// </summary>
        public MapManager Mapmanager
        {
            get
            {
                return this.mapmanager;
            }

            set
            {
                this.mapmanager = value;
            }
        }

        /// <summary>
        /// Collects each distinct TaskDataFile seen by ExportToDataTable. Nothing here clears it,
        /// so values from earlier exports stay in the list.
        /// </summary>
        private List<string> fileNames = new List<string>();
        public List<string> FileNames
        {
            get
            {
                return fileNames;
            }
        }

        /// <summary>
        /// 检查成果数据集属性
        /// </summary>
        public List<CheckError> ErrorRecords
        {
            get
            {
                // Returns the live list, not a copy, so callers add and remove check errors
                // directly through this property.
                return  this.errorRecords;
            }
        }

        /// <summary>
        /// 导出到xml,包括地物对象信息
        /// </summary>
        /// <param name="xmlPath"></param>
        /// <returns></returns>
        public bool ExportToXML(String xmlPath)
        {
            // With no records nothing is written and no file is created; false tells the caller
            // there was nothing to export.
            if (this.errorRecords.Count == 0)
            {
                return false;
            }
            // XmlWriter.Create creates the file at xmlPath, or overwrites it if it exists.
            XmlWriter xw = XmlWriter.Create(xmlPath);
            // The property list is taken once from the runtime type of the first record and then
            // read from every record.
            PropertyInfo[] propInfos = this.errorRecords[0].GetType().GetProperties();
            // Layout: the root element 入库日志 holds one 编号 element per record. The text of each 编号
            // is the record's 1-based index, followed by one child element per property. The third
            // record, for example, starts with the text "3".
            xw.WriteStartElement("入库日志");
            for (int i = 0; i < this.errorRecords.Count; i++)
            {
                xw.WriteStartElement("编号");
                xw.WriteString((i + 1).ToString());
                foreach (PropertyInfo propInfo in propInfos)
                {
                    object o = propInfo.GetValue(this.errorRecords[i], null);
                    // A property whose value is null makes o.ToString() throw. The empty catch
                    // then skips that property, so its element is simply missing from that record.
                    try
                    {
                        xw.WriteElementString(propInfo.Name, o.ToString());
                    }
                    catch
                    {
                    }
                }
                // Closes the 编号 element opened for this record, so each record's property elements
                // stay nested inside it.
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
            // Close flushes the buffered output to the file. Before this call the file may be
            // incomplete.
            xw.Close();
            return true;
        }

        public bool ExportToDataTable(out DataTable table)
        {
            // The typed schema is built before the emptiness test, so an empty error list still
            // gives the caller an empty table with every column, along with false.
            table = new DataTable();
            this.InitErrorTable(ref table);
            if (this.errorRecords.Count == 0)
            {
                return false;
            }

            CheckError checkError = null;
            DataRow dataRow = null;
            for (int i = 0; i < this.errorRecords.Count; i++)
            {
                checkError = this.errorRecords[i];

                dataRow = table.NewRow();

                // Derives the layer name stored in the TopoLayerName column. A name with exactly
                // two underscore parts is kept whole. Otherwise the last two parts are dropped:
                // "a_b_c" gives "a" and "a_b_c_d" gives "a_b". A name without an underscore is
                // copied unchanged.
                string topoLayerName = string.Empty;
                //拓扑图层
                if (checkError.LayerName.Contains("_"))
                {
                    string[] sArr = checkError.LayerName.Split('_');
                    if (sArr.Length == 2)
                    {
                        topoLayerName = checkError.LayerName;
                    }
                    // The loop runs Length-2 times. For a two-part name it does not run, so the
                    // whole-name value set just above stays.
                    for (int k = 0; k < sArr.Length - 2; k++)
                    {
                        if (k == 0)
                        {
                            // The first kept segment is appended to an empty string. Each later
                            // segment is prefixed with an underscore, which rebuilds the original
                            // separators.
                            topoLayerName += sArr[k];
                        }
                        else
                        {
                            topoLayerName = topoLayerName + @"_" + sArr[k];
                        }
                    }
                }
                else
                {
                    topoLayerName = checkError.LayerName;
                }

                // F_ID is the 1-based position of the error in errorRecords, not an identifier
                // stored on the error itself.
                dataRow[CONST_F_ID] = i + 1;
                dataRow[CONST_Rule] = checkError.Rule.AliasName;
                dataRow[CONST_CheckItemCategory] = checkError.CheckItemCategory;
                dataRow[CONST_IsConfimed] = checkError.IsConfimed;
                dataRow[CONST_ErrorLevel] = checkError.ErrorLevel;
                dataRow[CONST_ErrorDescription] = checkError.ErrorDescription;
                dataRow[CONST_LayerName] = checkError.LayerName;//加亮业务图层
                dataRow[CONST_TopoLayerName] = topoLayerName;//加亮拓扑图
                dataRow[CONST_RelatedLayerName] = checkError.RelatedLayerName;
                dataRow[CONST_FieldName] = checkError.FieldName;
                dataRow[CONST_ErrorFeatureOID] = checkError.ErrorFeatureOID;
                dataRow[CONST_RelatedFeatures] = checkError.RelatedFeatures;
                dataRow[CONST_Tag] = checkError.Tag;
                dataRow[CONST_TaskDataFile] = checkError.TaskDataFile;
                dataRow[CONST_ExtendedAttribute] = checkError.ExtendedAttribute;
                // The CheckError object itself goes into an Object column, so code holding a table
                // row can get back to the full record.
                dataRow[CONST_CheckError] = checkError;

                dataRow[CONST_ErrorOldOID] = checkError.ErrorOldOID;

                // Each data file is added only once, so FileNames lists distinct task files no
                // matter how many errors point at the same file.
                if (!this.fileNames.Contains(checkError.TaskDataFile))
                {
                    this.fileNames.Add(checkError.TaskDataFile);
                }

                // The ErrorImage column defined in InitErrorTable is never set here and stays
                // DBNull on every row.
                table.Rows.Add(dataRow);
            }

            return true;
        }

 

        /// <summary>
        /// 如果成果数据库存在的先初始化成IFeature，存在dataTable的"Tag"中
        /// </summary>
        /// <param name="dtResult"></param>
        public void InitErrorTag(DataTable dtResult, string fileName)
        {
            // A null or empty table, or an empty fileName, returns before any workspace is opened.
            if (dtResult == null || dtResult.Rows.Count == 0)
            {
                return;
            }
            //判断检查成果的访问路径是否存在
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            //打开图层
            //根据数据文件的后缀关联相应的数据源
            AccessDataSource ads = new AccessDataSource();
            // The result database named by fileName is opened through AccessDataSource, and its
            // workspace is then used as a feature workspace to open layers by name.
            ads.DataFileName = fileName;
            IWorkspace pw = ads.Workspace;
            IFeatureWorkspace featureWorkspace = pw as IFeatureWorkspace;

            string layerName = string.Empty; 
            int errorOID=0;
            IFeatureClass fClass = null;
            IFeature feature = null;
            // Each row is handled separately. A failure on one row, such as a layer that does not
            // exist or an OID that is not an integer, is logged and the loop goes on to the next
            // row.
            foreach (DataRow dr in dtResult.Rows)
            {
                try
                {
                    layerName = dr[CONST_LayerName].ToString();
                    errorOID = Convert.ToInt32(dr[CONST_ErrorFeatureOID]);
                    // The feature class is opened again for every row, even when consecutive rows
                    // name the same layer.
                    fClass = featureWorkspace.OpenFeatureClass(layerName);
                    feature = fClass.GetFeature(errorOID);
                    // The Tag column is typed Object in InitErrorTable, so the IFeature can be
                    // stored in it directly.
                    dr[CONST_Tag] = feature;

                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                }
            }
            // AcceptChanges marks the Tag edits as committed, so the rows report an unchanged
            // state rather than modified.
            dtResult.AcceptChanges();
        }

        /// <summary>
        /// Builds the table by reflection over the first record's public properties instead of the
        /// fixed schema. There is one column per property, in the order GetProperties returns them.
        /// </summary>
        public bool ExportToDataTableEx(out System.Data.DataTable table)
        {
            table = new DataTable();
            if (this.errorRecords.Count == 0)
            {
                return false;
            }
            PropertyInfo[] propInfos = this.errorRecords[0].GetType().GetProperties();
            DataColumn dc = null;
            string strDisplayName = "";
            // The DisplayNameAttribute type is used below to look up a friendly caption for each
            // property.
            Type templatete = typeof(System.ComponentModel.DisplayNameAttribute);//实例化类型特性(用于将属性名进行重命名,暂时只有CheckError有此需求,如果需要扩展需要修改泛型参数)
            foreach (PropertyInfo pInfo in propInfos)
            {
                // 此处需要根据属性是否有DisplayName的特性
                object[] objCustomAttributes = pInfo.GetCustomAttributes(templatete, false);
                // A caption comes from DisplayName only when exactly one such attribute is
                // declared on the property itself, because inherit is false. In every other case
                // the property name is used.
                if (objCustomAttributes.Length == 1)
                {
                    System.ComponentModel.DisplayNameAttribute dna = objCustomAttributes[0] as System.ComponentModel.DisplayNameAttribute;
                    strDisplayName = dna.DisplayName;
                }
                else
                {
                    strDisplayName = pInfo.Name;
                }

                // Type.GetType with a name that is not assembly-qualified resolves only types it
                // can find by that name. Property types it cannot resolve, such as types from
                // other assemblies, get a string column instead.
                Type pType = Type.GetType(pInfo.PropertyType.ToString());
                if (pType == null)
                {
                    pType = typeof(string);
                }
                // The column name is always the property name, so code can look values up by
                // property name. DisplayName only changes the Caption.
                dc = table.Columns.Add(pInfo.Name, pType);
                dc.Caption = strDisplayName;
            }
            // Values are collected in the same property order used to create the columns, so value
            // j always lands in column j.
            for (int i = 0; i < this.errorRecords.Count; i++)
            {
                System.Collections.IList allValues = new System.Collections.ArrayList();
                foreach (PropertyInfo propInfo in propInfos)
                {
                    object o = propInfo.GetValue(this.errorRecords[i], null);
                    allValues.Add(o);
                }
                object[] rows = new object[propInfos.Length];
                for (int j = 0; j < allValues.Count; j++)
                    rows.SetValue(allValues[j], j);
                // The table has no primary key, so LoadDataRow appends a new row each time.
                // Passing true accepts the row at once, so it is not left in the Added state.
                table.LoadDataRow(rows, true);
            }
            return true;
        }


        public bool WriteLogToSystem(int SubSysID)
        {
            try
            {


                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces whatever table the caller passed with a new one. The order of the columns added
        /// below is the column order of the result.
        /// </summary>
        public void InitErrorTable(ref DataTable dtErrorInfos)
        {
            dtErrorInfos = new DataTable();
            DataColumn dc = new DataColumn();

            // F_ID, ErrorOldOID and ErrorOID are Int32 columns, so the values written into them
            // must convert to integers.
            dc.DataType = Type.GetType("System.Int32");
            dc.Caption = "错误记录ID号";
            dc.ColumnName = CONST_F_ID;
            dtErrorInfos.Columns.Add(dc);

            //源数据列
            dc = new DataColumn();

            dc.DataType = Type.GetType("System.Int32");
            dc.Caption = "源数据错误记录ID号";
            dc.ColumnName = CONST_ErrorOldOID;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();

            dc.DataType = Type.GetType("System.Int32");
            dc.Caption = "错误对象ID";
            dc.ColumnName = CONST_ErrorFeatureOID;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.Boolean");
            dc.Caption = "是否确认";
            dc.ColumnName = CONST_IsConfimed;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "检查数据文件";
            dc.ColumnName = CONST_TaskDataFile;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "检查图层";
            dc.ColumnName = CONST_LayerName;
            dtErrorInfos.Columns.Add(dc);

            // TopoLayerName shares the caption 检查图层 with LayerName, so a grid that shows captions
            // displays two columns with the same heading.
            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "检查图层";
            dc.ColumnName = CONST_TopoLayerName;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "检查项名称";
            dc.ColumnName = CONST_CheckItemCategory;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "错误描述";
            dc.ColumnName = CONST_ErrorDescription;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "检查规则";
            dc.ColumnName = CONST_Rule;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "错误等级";
            dc.ColumnName = CONST_ErrorLevel;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "关联图层";
            dc.ColumnName = CONST_RelatedLayerName;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "检查字段";
            dc.ColumnName = CONST_FieldName;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.String");
            dc.Caption = "关联的要素ID集合";
            dc.ColumnName = CONST_RelatedFeatures;
            dtErrorInfos.Columns.Add(dc);

            // These four columns are Object-typed because they hold live objects rather than text:
            // the feature that InitErrorTag stores in Tag, the extended attribute, the CheckError
            // itself, and an image.
            dc = new DataColumn();
            dc.DataType = Type.GetType("System.Object");
            dc.Caption = "扩展对象";
            dc.ColumnName = CONST_Tag;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.Object");
            dc.Caption = "扩展信息";
            dc.ColumnName = CONST_ExtendedAttribute;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.Object");
            dc.Caption = "错误对象";
            dc.ColumnName = CONST_CheckError;
            dtErrorInfos.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = Type.GetType("System.Object");
            dc.Caption = "错误图片";
            dc.ColumnName = CONST_ErrorImage;
            dtErrorInfos.Columns.Add(dc);
        }

        /// <summary>
        /// 加载拓扑相关的拓扑图层
        /// </summary>
        /// <param name="topoDatasetName"></param>
        /// <param name="topoName"></param>
        /// <param name="taskName"></param>
        public void AddTopologyToMap(string topoDatasetName,string topoName,string taskName,IFeatureWorkspace featureWorkspace)
        {
            // Adds a topology layer for topoName to the map at most once per task. Any exception,
            // including one from opening the dataset, is logged and the method returns without
            // adding a layer.
            try
            {
                // The layer is identified by the name "<topology>_<task>". getExistLayer also
                // matches a feature class alias, so a feature layer whose alias has this text also
                // counts as present.
                ILayer existLayer = getExistLayer(this.mapmanager.MapControl.Map, topoName + "_" + taskName);
                if(existLayer!=null)
                {
                    return;
                }

                if(featureWorkspace==null)
                {
                    return;
                }

                IFeatureDataset featureDataset = featureWorkspace.OpenFeatureDataset(topoDatasetName);
                if (featureDataset == null)
                {
                    return;
                }

                // Returns early if the dataset holds no topology with that name, so nothing is
                // added.
                ITopology topology = TopologyUtility.GetTopologyByName(featureDataset, topoName);
                if (topology == null)
                {
                    return;
                }

                ITopologyLayer topoLayer = new TopologyLayerClass();
                topoLayer.Topology = topology;
                ILayer pLayer = topoLayer as ILayer;
                // The same naming pattern as the lookup above, so a second call for the same
                // topology and task returns at the existence check.
                pLayer.Name = topoName + "_" + taskName;
                this.mapmanager.MapControl.AddLayer(pLayer);
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 加亮相关的图层
        /// </summary>
        /// <param name="currentError"></param>
        internal void LocateError(CheckError currentError)
        {
            // The first locate path. Layers are named "<layer>_<task>", and the error's rule type
            // decides how the error is shown. Any exception in the whole sequence is logged rather
            // than passed to the caller.
            try
            {
                //打开图层
                IFeatureClass featureClass = null;
                IFeatureClass relFeatureClass = null;

                IFeatureLayer featureLayer = null;
                IFeatureLayer relFeatureLayer = null;

                // The task is found from the error's own data file, so errors from different tasks
                // get layers with different name suffixes.
                CheckTask CurrentTask = ApplicationUtility.CurrentRuntime.GetCheckTask(currentError.TaskDataFile);
                if (CurrentTask == null)
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("打开{0}失败！", "任务"));
                    return;
                }

                // The error layer is looked up as "<LayerName>_<task name>", the same name given
                // to a new layer further down, so an error layer is loaded once per task.
                ILayer pLayer = getExistLayer(this.Mapmanager.MapControl.Map, 
                    currentError.LayerName + "_" + CurrentTask.Name);

                TopologyRuleBase topRule = null;
                if (currentError.Rule is TopologyRuleBase)
                {
                    topRule = currentError.Rule as TopologyRuleBase;
                }

                IWorkspace workSpace = null;
                IFeatureWorkspace featureWorkspace = null;
                
                // Topology rules read their layers from the task's topology workspace. Every other
                // rule uses the DLG data source workspace. If the workspace is not a feature
                // workspace, featureWorkspace stays null and getErrorFeatureClass returns null.
                if (currentError.Rule is TopologyRuleBase)
                {
                    workSpace = CurrentTask.TopoWorkspace;
                }
                else
                {
                    workSpace = CurrentTask.DataSource.DLGDataSource.Workspace;
                }
                

                if (workSpace != null)
                {
                    featureWorkspace = workSpace as IFeatureWorkspace;
                }

                bool existTopoLayer = false;

                //加载错误图层
                if (pLayer == null)
                {
                    // getErrorFeatureClass returns null rather than throwing, so a class that is
                    // missing yields a layer with no feature class.
                    featureClass = this.getErrorFeatureClass(featureWorkspace, currentError.LayerName);

                    featureLayer = new FeatureLayerClass();
                    featureLayer.FeatureClass = featureClass;
                    featureLayer.Name = currentError.LayerName + "_" + CurrentTask.Name;
                    pLayer = featureLayer;

                    if (topRule != null)
                    {
                        // For a topology rule, every map layer except the topology layer
                        // "<TopologyName>_<task>" is removed before the new error layer is added.
                        // existTopoLayer records whether that topology layer was already there.
                        DeleAllLayerExceptTopoLayer(this.mapmanager.MapControl.Map, topRule.TopologyName, CurrentTask.Name, out existTopoLayer);
                    }

                    this.mapmanager.MapControl.AddLayer(pLayer);
                }
                else
                {
                    featureLayer = pLayer as IFeatureLayer;
                }

                //加载拓扑图层         
                if (topRule != null && !existTopoLayer)
                {
                    // The topology layer is added only when DeleAllLayerExceptTopoLayer did not
                    // find it. It is opened from the topology workspace, which replaces whatever
                    // workspace was chosen above.
                    workSpace = CurrentTask.TopoWorkspace;
                    if (workSpace != null)
                    {
                        featureWorkspace = workSpace as IFeatureWorkspace;
                    }
                    this.AddTopologyToMap(topRule.TopologyDatasetName, topRule.TopologyName, CurrentTask.Name, featureWorkspace);
                }

                //添加相关图层（关联图层或者拓扑关系的图层）
                ILayer relpLayer = null;
                if (relpLayer == null && !string.IsNullOrEmpty(currentError.RelatedLayerName))
                {
                    // RelatedLayerName is a semicolon-separated list that may end with a
                    // semicolon: "a;b;" becomes ["a","b"]. Each name is loaded as "<name>_<task>"
                    // if it is not on the map, and made visible if it is. relpLayer ends up
                    // holding the last one.
                    string relLayerName = currentError.RelatedLayerName.TrimEnd(';');
                    string[] relLayers = relLayerName.Split(';');
                    string tLayerName = "";
                    for (int i = 0; i < relLayers.Length; i++)
                    {
                        tLayerName = relLayers[i];
                        relpLayer = this.getExistLayer(this.Mapmanager.MapControl.Map, tLayerName + "_" + CurrentTask.Name);
                        if (relpLayer == null)
                        {
                            relFeatureClass = this.getErrorFeatureClass(featureWorkspace, tLayerName);

                            relFeatureLayer = new FeatureLayerClass();
                            relFeatureLayer.FeatureClass = relFeatureClass;
                            relFeatureLayer.Name = tLayerName + "_" + CurrentTask.Name;
                            relpLayer = relFeatureLayer;
                            this.mapmanager.MapControl.AddLayer(relpLayer);
                        }
                        else if (relpLayer.Visible == false)
                        {
                            relpLayer.Visible = true;
                        }
                    }
                }

                // The first matching type test wins. Line inflection, map frame accuracy, pseudo
                // node and dangle errors all go through the line inflection display. Frame
                // precision and between-frame join errors have their own display helpers.
                if (currentError.Rule is LineInflect)
                {
                    this.DisplayLineInflectError(featureLayer, currentError);
                }
                else if (currentError.Rule is MapFrameAccuracy)
                {
                    this.DisplayLineInflectError(featureLayer, currentError);
                }
                else if (currentError.Rule is LinePseudosCheck || currentError.Rule is LineDanglesCheck)
                {
                    this.DisplayLineInflectError(featureLayer, currentError);
                }
                else if (currentError.Rule is PrecisionOfFrameAndLayer)
                {
                    this.DisplayPrecisionOfFrameError(featureLayer, currentError);
                }
                else if (currentError.Rule is FeatureJoinBetweenFrame)
                {
                    this.DisplayBetweenJoinError(featureLayer, currentError);
                    //高亮错误要素
                    this.FlashOrZoom2ErrorFeature(featureLayer, currentError);
                }
                else if (currentError.Rule is RelationLayerTopologyRuleBase)
                {
                    // A relation topology error with ErrorFeatureOID 0 is located through the
                    // related layer instead. That layer is added again under
                    // "<RelatedLayerName>_<task>", and the feature is found from RelatedFeatures.
                    if (currentError.ErrorFeatureOID == 0 && !string.IsNullOrEmpty(currentError.RelatedLayerName))
                    {
                        IFeatureClass tempFClass = this.getErrorFeatureClass(featureWorkspace, currentError.RelatedLayerName);
                        IFeatureLayer tempFLayer = new FeatureLayerClass();
                        tempFLayer.FeatureClass = tempFClass;
                        tempFLayer.Name = currentError.RelatedLayerName+"_" + CurrentTask.Name; ;
                        this.mapmanager.MapControl.AddLayer(tempFLayer);

                        this.FlashOrZoom2TopologyErrorRelationFeature(tempFLayer, currentError);
                    }
                    else
                    {
                        this.FlashOrZoom2ErrorFeature(featureLayer, currentError);
                    }
                }
                else if (currentError.Rule is SingleLayerTopologyRuleBase)
                {
                    // Single-layer topology errors go through the Ex variant, which uses a
                    // topology error feature stored in Tag before falling back to ErrorFeatureOID.
                    this.FlashOrZoom2ErrorFeatureEx(featureLayer, currentError);
                }
                else if (currentError.Rule is RiverFlowDirection)
                {
                    //加亮规则关联项
                    if (relpLayer != null)
                    {
                        // For river flow direction errors, the last related layer loaded above
                        // supplies the related features to highlight.
                        relFeatureLayer = relpLayer as IFeatureLayer;
                    }

                    this.FlashOrZoom2ErrorFeature(featureLayer, currentError);

                    this.FlashErrorRelFeature(relFeatureLayer, currentError);
                }
                else
                {
                    //默认处理情况,高亮错误要素
                    this.FlashOrZoom2ErrorFeature(featureLayer, currentError);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 加亮相关的图层
        /// </summary>
        /// <param name="currentError"></param>
        /// <param name="task"></param>
        internal void LocateError(CheckError currentError, CheckTask task)
        {
            // The second locate path. Layers are matched by workspace path and name rather than by
            // a task suffix, the features are selected instead of flashed, and the error's
            // ErrLocation geometry is drawn.
            try
            {
                string dataFileName = currentError.TaskDataFile;

                IMap map = this.Mapmanager.MapControl.Map;

                //打开图层
                IFeatureClass featureClass = null;
                IFeatureClass relFeatureClass = null;

                IFeatureLayer featureLayer = null;
                IFeatureLayer relFeatureLayer = null;

                CheckTask CurrentTask = task;

                if (CurrentTask == null)
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("打开{0}失败！", "任务"));
                    return;
                }

                // An existing layer counts only if its workspace path equals the error's data
                // file, so layers of the same name from another data file are not reused.
                ILayer pLayer = this.GetExistLayerByName(map,
                    currentError.LayerName, dataFileName);

                if (pLayer != null)
                {
                    //如果已经存在就直接设置可见
                    pLayer.Visible = true;
                }

                IWorkspace workSpace = null;
                // This overload always uses the DLG data source workspace, whatever the rule type.
                workSpace = CurrentTask.DataSource.DLGDataSource.Workspace;

                IFeatureWorkspace featureWorkspace = null;
                if (workSpace != null)
                {
                    featureWorkspace = workSpace as IFeatureWorkspace;
                }

                //加载错误图层
                if (pLayer == null)
                {
                    // With an empty LayerName no error layer is loaded. featureLayer stays null,
                    // and Add2FeatureSelection then returns at once.
                    if (!string.IsNullOrEmpty(currentError.LayerName))
                    {
                        featureClass = this.getErrorFeatureClass(featureWorkspace, currentError.LayerName);
                        featureLayer = new FeatureLayerClass();
                        featureLayer.FeatureClass = featureClass;
                        // A new layer is named by the class alias. GetExistLayerByName also
                        // matches aliases, so later calls find this layer instead of loading it
                        // again.
                        featureLayer.Name = featureClass.AliasName;

                        pLayer = featureLayer;
                        this.mapmanager.MapControl.AddLayer(pLayer);
                    }
                }
                else
                {
                    featureLayer = pLayer as IFeatureLayer;
                }

                //添加相关图层（关联图层或者拓扑关系的图层）
                ILayer relpLayer = null;
                if (relpLayer == null && !string.IsNullOrEmpty(currentError.RelatedLayerName))
                {
                    string relLayerName = currentError.RelatedLayerName.TrimEnd(';');
                    string[] relLayers = relLayerName.Split(';');
                    string tLayerName = "";
                    for (int i = 0; i < relLayers.Length; i++)
                    {
                        tLayerName = relLayers[i];
                        // Related layers are split the same way as in the first overload, "a;b;"
                        // giving ["a","b"]. relpLayer ends up holding the last one, and only that
                        // layer receives the related-feature selection.
                        relpLayer = this.GetExistLayerByName(map, tLayerName, dataFileName);
                        if (relpLayer == null)
                        {
                            relFeatureClass = this.getErrorFeatureClass(featureWorkspace, tLayerName);

                            if (relFeatureClass != null)
                            {
                                relFeatureLayer = new FeatureLayerClass();
                                relFeatureLayer.FeatureClass = relFeatureClass;
                                relFeatureLayer.Name = relFeatureClass.AliasName;

                                relpLayer = relFeatureLayer;
                                this.mapmanager.MapControl.AddLayer(relpLayer);
                            }
                        }
                        else if (!relpLayer.Visible)
                        {
                            relpLayer.Visible = true;
                        }
                    }
                }


                //必要的图层打开后,添加要素到要素集
                this.Add2FeatureSelection(featureLayer, currentError);
                //加亮关联图层
                this.AddRelFeature2Selection(relpLayer as IFeatureLayer, currentError);

                //依据错误体闪烁
                if (currentError.ErrLocation != null)
                {
                    // The selection steps above zoom first. LocateByErrLocation then runs and sets
                    // its own extent when it has one, so its extent is the one that stays.
                    // Coordinates are read in the error layer's spatial reference, or the related
                    // layer's when there is no error layer.
                    ISpatialReference pSrf = null;

                    if (featureLayer != null)
                    {
                        pSrf = (featureLayer.FeatureClass as IGeoDataset).SpatialReference;
                    }
                    else if (relpLayer != null)
                    {
                        IFeatureLayer tempFLayer = relpLayer as IFeatureLayer;
                        pSrf = (tempFLayer.FeatureClass as IGeoDataset).SpatialReference;
                    }

                    this.LocateByErrLocation(pSrf, currentError);
                }

                // A full refresh repaints the map after the selection and drawing steps.
                this.mapmanager.MapControl.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        //查询要素添加到地图
        private void Add2FeatureSelection(IFeatureLayer pLayer, CheckError currentError)
        {
            // Clears the layer's selection, selects the feature whose OID is ErrorOldOID, and
            // zooms to it. If the layer is null or the feature is missing, it returns without
            // zooming.
            try
            {
                if (pLayer == null)
                {
                    return;
                }

                // Clearing first leaves only this error's feature selected in the layer.
                IFeatureSelection pFeatureSelection = pLayer as IFeatureSelection;
                //让要素成为被选要素
                pFeatureSelection.Clear();

                IFeatureClass pFeatureClass = pLayer.FeatureClass;
                // ErrorOldOID is used because this selection targets the feature in the source
                // data layer.
                IFeature pFeature = pFeatureClass.GetFeature(currentError.ErrorOldOID);
                if (pFeature == null)
                {
                    return;
                }

                pFeatureSelection.Add(pFeature);

                //定位
                IEnvelope pEnv = pFeature.Shape.Envelope;
                // An empty envelope would make a zero-size extent, so the view is left unchanged.
                if (pEnv.IsEmpty)
                {
                    return;
                }

                //如果是点，则以此为中心，缓冲250个单位的范围
                if (pFeature.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    // A point has a zero-size envelope, so the extent becomes the envelope of a
                    // 250-unit buffer centered on the point. In map units that is about 500 by 500
                    // around it.
                    IPoint pPoint = pFeature.Shape as IPoint;
                    ITopologicalOperator pPointTopo = pFeature.Shape as ITopologicalOperator;
                    IGeometry pBufferGeo = pPointTopo.Buffer(250.0);
                    pEnv = pBufferGeo.Envelope;
                    pEnv.CenterAt(pPoint);
                }
                else if (pFeature.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    IPolyline pPolyline = pFeature.ShapeCopy as IPolyline;
                    // Very short lines are given a buffer twice their length rather than a doubled
                    // envelope. A line of length 0.005, for example, is buffered by 0.01.
                    if (pPolyline.Length < 0.01)
                    {
                        ITopologicalOperator pPolylineTopo = pFeature.ShapeCopy as ITopologicalOperator;
                        IGeometry pBufferGeo = pPolylineTopo.Buffer(2 * pPolyline.Length);
                        pEnv = pBufferGeo.Envelope;
                    }
                    else
                    {
                        // Expand with asRatio true scales the envelope about its center. A 10 by 4
                        // envelope becomes 20 by 8.
                        pEnv.Expand(2.0, 2.0, true);
                    }
                }
                else
                {
                    pEnv.Expand(2.0, 2.0, true);
                }


                // Setting Extent and refreshing the active view moves the map to the computed
                // envelope at once.
                IActiveView pActiveView = this.mapmanager.MapControl.ActiveView;
                pActiveView.Extent = pEnv;
                pActiveView.Refresh();
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        //查询要素添加到地图
        private void AddRelFeature2Selection(IFeatureLayer pLayer, CheckError currentError)
        {
            // Adds the features listed in RelatedFeatures to the layer's selection and zooms to
            // their combined extent. Unlike Add2FeatureSelection, it does not clear the existing
            // selection first.
            try
            {
                if (pLayer == null)
                {
                    return;
                }

                // Unlike Add2FeatureSelection, the selection is not cleared here, so related
                // features join whatever the layer already has selected.
                IFeatureSelection pFeatureSelection = pLayer as IFeatureSelection;
                // RelatedFeatures is comma-separated here, as in "12,15". A token that is not an
                // integer makes int.Parse throw, which the catch logs, so later IDs are not
                // processed.
                string strFIDLst = currentError.RelatedFeatures;
                if (string.IsNullOrEmpty(strFIDLst))
                {
                    return;
                }
                string[] tempFIDs = strFIDLst.Split(',');
                int tempFID = 0;
                IFeature tempFeature = null;
                List<IFeature> tempFeatureLst = new List<IFeature>();
                for (int i = 0; i < tempFIDs.Length; i++)
                {
                    tempFID = int.Parse(tempFIDs[i]);
                    // OIDs that resolve to null are skipped. The union and the zoom use only the
                    // features that were found.
                    tempFeature = pLayer.FeatureClass.GetFeature(tempFID);
                    if (tempFeature != null)
                    {
                        pFeatureSelection.Add(tempFeature);
                        tempFeatureLst.Add(tempFeature);
                    }
                }

                IGeometry pGeometry = null;
                ITopologicalOperator pTopoOp = null;
                IFeature pFeature = null;
                // The shapes are unioned one by one. Copies are used so the stored features are
                // not changed, and the result covers all related features for a single zoom.
                for (int i = 0; i < tempFeatureLst.Count; i++)
                {
                    pFeature = tempFeatureLst[i];

                    if (i == 0)
                    {
                        pGeometry = pFeature.ShapeCopy; ;
                        pTopoOp = pGeometry as ITopologicalOperator;
                    }
                    else
                    {
                        pGeometry = pTopoOp.Union(pFeature.ShapeCopy);
                        pTopoOp = pGeometry as ITopologicalOperator;
                    }
                }

                //定位
                IEnvelope pEnv = pGeometry.Envelope;
                if (pEnv.IsEmpty)
                {
                    return;
                }

                //如果是点，则缓冲200个单位的范围
                if (pGeometry.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    // A single related point becomes a 200-unit buffer, so the zoom has some area
                    // around it. Any other geometry has its envelope doubled in width and height.
                    pGeometry = (pGeometry as ITopologicalOperator).Buffer(200.0);
                    pEnv = pGeometry.Envelope;
                }
                else
                {
                    pEnv.Expand(2.0, 2.0, true);
                }

                // This zoom replaces the extent set by Add2FeatureSelection when both run in
                // LocateError.
                IActiveView pActiveView = this.mapmanager.MapControl.ActiveView;
                pActiveView.Extent = pEnv;
                pActiveView.Refresh();
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 加载检查过的拓扑图层
        /// </summary>
        /// <param name="task"></param>
        private void AddTop2Map(CheckTask task)
        {
            // For each topology in the task's topology dataset, shows or adds a topology layer
            // named "<topology>_<task>", then loads the feature classes that take part in it.
            // Errors are logged.
            try
            {
                IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)task.TopoWorkspace;

                IFeatureDataset featureDataset = featureWorkspace.OpenFeatureDataset(task.TopoDatasetName);
                if (featureDataset == null)
                {
                    return;
                }

                ITopologyContainer2 topologyContainer = featureDataset as ITopologyContainer2;
                ITopology topology = null;
                ITopologyLayer topoLayer = null;
                ILayer tempLayer = null;
                string tempTopoName = "";
                // TopologyCount and get_Topology enumerate every topology in the dataset, so all
                // of them are shown, not only the one named by a rule.
                for (int i = 0; i < topologyContainer.TopologyCount; i++)
                {
                    topology = topologyContainer.get_Topology(i);
                    if (topology != null)
                    {
                        // Uses the same "<topology>_<task>" pattern as AddTopologyToMap and
                        // DeleAllLayerExceptTopoLayer, so all three recognise each other's layers.
                        tempTopoName = (topology as IDataset).Name + "_" + task.Name;
                        tempLayer = this.GetExistTopLayer(this.mapmanager.MapControl.Map,
                            tempTopoName);
                        // An existing topology layer is only made visible again rather than added
                        // a second time.
                        if (tempLayer != null)
                        {
                            tempLayer.Visible = true;
                        }
                        else
                        {
                            topoLayer = new TopologyLayerClass();
                            topoLayer.Topology = topology;
                            tempLayer = topoLayer as ILayer;
                            tempLayer.Name = tempTopoName;
                            this.mapmanager.MapControl.AddLayer(tempLayer);
                        }

                        //加载相关拓扑图层
                        this.AddTopRelate2Map(this.mapmanager.MapControl.Map, topology);
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private void AddTopRelate2Map(IMap pMap, ITopology pTopology)
        {
            try
            {
                // Walks the feature classes that take part in the topology. Each one is made
                // visible if a layer with its dataset name or alias is already on the map, and
                // otherwise added as a new layer.
                IFeatureClassContainer featureClassContainer = pTopology as IFeatureClassContainer;
                IFeatureClass tempFeatureClass = null;
                IFeatureLayer featureLayer = null;
                ILayer pLayer = null;
                for (int i = 0; i < featureClassContainer.ClassCount; i++)
                {
                    tempFeatureClass = featureClassContainer.get_Class(i);
                    if(tempFeatureClass!=null)
                    {
                        pLayer = this.getExistLayer(pMap, 
                            (tempFeatureClass as IDataset).Name);
                        if (pLayer != null)
                        {
                            pLayer.Visible = true;
                        }
                        else
                        {
                            featureLayer = new FeatureLayerClass();
                            featureLayer.FeatureClass = tempFeatureClass;
                            featureLayer.Name = (tempFeatureClass as IDataset).Name;
                            // Added to the IMap directly with the plain dataset name, without the
                            // task suffix that other loaders use.
                            pMap.AddLayer(featureLayer);
                        }                        
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Draws the error's ErrLocation geometry, projected into the map's spatial reference when
        /// pSrf is known, and zooms to it where an envelope is computed. Only the first non-null
        /// kind is used, checked in this order: points, line, envelopes, polygon.
        /// </summary>
        private void LocateByErrLocation(ISpatialReference pSrf, CheckError currentError)
        {
            ISpatialReference pTgtSrf = this.mapmanager.MapControl.Map.SpatialReference;
 
            IEnvelope pEnvLocat = null;
            

            IPointCollection3 pPointColl = new MultipointClass();
            if (currentError.ErrLocation.LocationPoints != null)
            {
                foreach (string t in currentError.ErrLocation.LocationPoints)
                {
                    // Each entry is "x,y" with an optional trailing semicolon. "10.5,20;" gives
                    // x=10.5 and y=20.
                    string temp = t.TrimEnd(';');
                    string[] pair = temp.Split(',');
                    double pX = double.Parse(pair[0]);
                    double pY = double.Parse(pair[1]);

                    IPoint pPoint = new PointClass();
                    pPoint.X = pX;
                    pPoint.Y = pY;
                    // With a source spatial reference, the point is snapped to it and then
                    // projected into the map's. Without one, the raw coordinates are assumed to be
                    // in map units already.
                    if (pSrf != null)
                    {
                        pPoint.SpatialReference = pSrf;
                        pPoint.SnapToSpatialReference();
                        pPoint.Project(pTgtSrf);
                    }

                    object IDx = Type.Missing, IDy = Type.Missing;
                    // Passing Type.Missing for both before and after appends the point to the end
                    // of the collection.
                    pPointColl.AddPoint(pPoint, ref IDx, ref IDy);
                }

                // A single point is drawn but pEnvLocat stays null, so the map extent is not
                // changed for it.
                if (pPointColl.PointCount == 1)
                {
                    IPoint tempPoint = pPointColl.get_Point(0);
                    IGeometry pGeom = tempPoint as IGeometry;
                    DrawElementHelper.AddGeometryToMap(pGeom, this.mapmanager.MapControl.ActiveView, true, false, null);
                }
                else if(pPointColl.PointCount > 1)
                {
                    // With several points, all existing graphic elements are deleted first, and
                    // then each point is drawn passing false for the first flag.
                    DrawElementHelper.DeleteAllElements(this.mapmanager.MapControl.ActiveView);
                    for (int i = 0; i < pPointColl.PointCount; i++)
                    {
                        IPoint tempPoint = pPointColl.get_Point(i);
                        IGeometry pGeom = tempPoint as IGeometry;
                        DrawElementHelper.AddGeometryToMap(pGeom, this.mapmanager.MapControl.ActiveView, false, false, null);
                    }

                    //最后设置显示范围
                    IGeometry pGeom2 = pPointColl as IGeometry;
                    // The zoom envelope covers all the points and is doubled about its center.
                    // Points at (0,0) and (10,4) give an extent from -5,-2 to 15,6.
                    pEnvLocat = pGeom2.Envelope;
                    pEnvLocat.Expand(2.0, 2.0, true);
                }
            }
            else if (currentError.ErrLocation.LocationLine != null)
            {
                // The line vertices use the same "x,y;" format and projection as the points.
                IPolyline errPolyline = new PolylineClass();
                IPointCollection errPointColl = errPolyline as IPointCollection;
                foreach (string t in currentError.ErrLocation.LocationLine)
                {
                    string temp = t.TrimEnd(';');
                    string[] pair = temp.Split(',');
                    double pX = double.Parse(pair[0]);
                    double pY = double.Parse(pair[1]);

                    IPoint pPoint = new PointClass();
                    pPoint.X = pX;
                    pPoint.Y = pY;
                    if(pSrf!=null)
                    {
                        pPoint.SpatialReference = pSrf;
                        pPoint.SnapToSpatialReference();
                        pPoint.Project(pTgtSrf);
                    }
                    
                    object IDx = Type.Missing, IDy = Type.Missing;
                    errPointColl.AddPoint(pPoint, ref IDx, ref IDy);
                }

                // The line is drawn only with two or more vertices. This branch never sets
                // pEnvLocat, so the extent is not changed.
                if (errPointColl.PointCount > 1)
                {
                    DrawElementHelper.DrawErrorLine(errPolyline, this.mapmanager.MapControl.ActiveView, true, true);
                }
            }
            else if (currentError.ErrLocation.LocationEnv != null)
            {
                //绘制范围
                if (currentError.ErrLocation.LocationEnv.Count == 1)//如果只存在一个范围
                {
                    // A single envelope string is "xmin,ymin,xmax,ymax". Each loop pass parses the
                    // same four values, so the envelope built on the last pass is the one used.
                    string envLoc = currentError.ErrLocation.LocationEnv[0];
                    string[] str = envLoc.Split(',');
                    for (int i = 0; i < str.Length; i++)
                    {
                        double dXMin = double.Parse(str[0]);
                        double dYMin = double.Parse(str[1]);
                        double dXMax = double.Parse(str[2]);
                        double dYMax = double.Parse(str[3]);
                        pEnvLocat = new EnvelopeClass();
                        pEnvLocat.PutCoords(dXMin, dYMin, dXMax, dYMax);
                        if (pSrf != null)
                        {
                            pEnvLocat.SpatialReference = pSrf;
                            pEnvLocat.SnapToSpatialReference();
                            pEnvLocat.Project(pTgtSrf);
                        }
                       
                    }
                    // The border is drawn at the envelope's real size before the envelope is
                    // expanded for the zoom.
                    DrawElementHelper.DrawEnvelopBorder(pEnvLocat, this.mapmanager.MapControl.ActiveView,true,true);

                    // The zoom extent is doubled about its center. An envelope from 100,100 to
                    // 200,200 becomes 50,50 to 250,250.
                    pEnvLocat.Expand(2.0, 2.0, true);
                }
                else if (currentError.ErrLocation.LocationEnv.Count > 1)//存在多个范围
                {
                    // With several envelope strings, only entries with exactly four parts are
                    // parsed and projected. Other entries are ignored.
                    List<IEnvelope> envLst = new List<IEnvelope>();
                    string strEnv = string.Empty;
                    for (int i = 0; i < currentError.ErrLocation.LocationEnv.Count; i++)
                    {
                        strEnv = currentError.ErrLocation.LocationEnv[i];
                        string[] str = strEnv.Split(',');
                        if (str.Length == 4)
                        {
                            double dXMin = double.Parse(str[0]);
                            double dYMin = double.Parse(str[1]);
                            double dXMax = double.Parse(str[2]);
                            double dYMax = double.Parse(str[3]);
                            pEnvLocat = new EnvelopeClass();
                            pEnvLocat.PutCoords(dXMin, dYMin, dXMax, dYMax);
                            if (pSrf != null)
                            {
                                pEnvLocat.SpatialReference = pSrf;
                                pEnvLocat.SnapToSpatialReference();
                                pEnvLocat.Project(pTgtSrf);
                            }

                            envLst.Add(pEnvLocat);
                        }
                    }

                    // The selection dialog opens only for two or more valid envelopes. pEnvLocat
                    // still holds the last one parsed, so the map also zooms to that one, without
                    // expanding it.
                    if (envLst.Count > 1)
                    {
                        this.LocateByErrorLocations(envLst);
                    }

                }
            }
            else if (currentError.ErrLocation.LocationPoint4Polygon!=null)
            {
                //绘制出多边形
                DrawElementHelper.DrawPolygonBorder(currentError.ErrLocation.LocationPoint4Polygon,
                    pSrf,pTgtSrf, this.mapmanager.MapControl.ActiveView, true, true);
            }

            // Only the multi-point and envelope branches set pEnvLocat, so only those change the
            // map extent here.
            if (pEnvLocat != null)
            {
                this.mapmanager.MapControl.ActiveView.Extent = pEnvLocat;
                this.mapmanager.MapControl.ActiveView.Refresh();
            }
        }

        /// <summary>
        /// Adds the related layer as "&lt;name&gt;_&lt;task&gt;" when the name and workspace are
        /// present and the feature class opens. Unlike the locate paths, it does not check whether
        /// such a layer is already on the map.
        /// </summary>
        private void DispalyRelLayer(string relatedLayerName, IFeatureWorkspace featureWorkspace,CheckTask CurrentTask)
        {
            if (!string.IsNullOrEmpty(relatedLayerName) && featureWorkspace != null)
            {
                IFeatureClass featureClass = this.getErrorFeatureClass(featureWorkspace, relatedLayerName);
                if (featureClass != null)
                {
                    IFeatureLayer featureLayer = new FeatureLayerClass();
                    featureLayer.FeatureClass = featureClass;
                    featureLayer.Name = relatedLayerName + "_" + CurrentTask.Name;
                    ILayer pLayer = featureLayer;
                    this.mapmanager.MapControl.AddLayer(pLayer);
                }
            }
        }

        /// <summary>
        /// 显示拐点,杆状物和伪节点的错误
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="currentError"></param>
        private void DisplayLineInflectError(IFeatureLayer featureLayer, CheckError currentError)
        {
            // The helper is created on first use with the current map control and reused
            // afterwards. A map control assigned later is not picked up by an existing helper.
            if (this.lineInflectErrorDispaly == null)
            {
                this.lineInflectErrorDispaly = new LineInflectErrorDispaly(this.mapmanager.MapControl);
            }

            this.lineInflectErrorDispaly.Dispaly(featureLayer, currentError);
        }

        /// <summary>
        /// 显示精度不符的错误
        /// </summary>
        /// <param name="featureLayer"></param>
        /// <param name="currentError"></param>
        private void DisplayPrecisionOfFrameError(IFeatureLayer featureLayer, CheckError currentError)
        {
            if (this.precisionOfFrameErrorDisplay == null)
            {
                this.precisionOfFrameErrorDisplay = new PrecisionOfFrameErrorDisplay(this.mapmanager.MapControl);
            }

            this.precisionOfFrameErrorDisplay.Dispaly(featureLayer, currentError);
        }

        private void DisplayBetweenJoinError(IFeatureLayer featureLayer, CheckError currentError)
        {
            if (this.betweenJoinDisplay == null)
            {
                // Same lazy creation and reuse as the other display helpers.
                this.betweenJoinDisplay = new BetweenJoinDisplay(this.mapmanager.MapControl);
            }

            this.betweenJoinDisplay.Dispaly(featureLayer, currentError);
        }

        /// <summary>
        /// 清空图层
        /// </summary>
        /// <param name="map"></param>
        private void DeleAllLayerExceptTopoLayer(IMap map,string topoName,string taskName,out bool exist)
        {
            //遍历所有图层
            ILayer layer = null;
            // Removes every layer except the one named "<topology>_<task>", compared
            // case-insensitively, and reports through exist whether that layer was found.
            exist = false;
            string topoTemp = topoName + "_" + taskName;
            // Walks from the last index down, because DeleteLayer shifts the indices of later
            // layers. Walking forward would skip the layer after each deleted one.
            for (int i = map.LayerCount - 1; i >= 0; i--)
            {
                layer = map.get_Layer(i);
                if(layer.Name.ToLower() == topoTemp.ToLower())
                {
                    //存在的拓扑图层以及对应的工程号
                    exist = true;
                }
                else
                {
                    map.DeleteLayer(layer);
                }
            }
        }

        #region 错误要素闪烁
        /// <summary>
        /// Finds the error's feature by ErrorOldOID, draws it, and then centers on it, zooms to the
        /// layer or zooms to the feature depending on its geometry. A feature that cannot be found
        /// is reported in a message box.
        /// </summary>
        private void FlashOrZoom2ErrorFeature(IFeatureLayer featureLayer, CheckError currentError)
        {
            IFeatureClass featureClass = featureLayer.FeatureClass;
            
            //错误图层里只存储错误对象，不存储原对象,闪烁时先找到原对象，再效果更佳
            IFeature feature = null;
            try
            {
                // Any exception from GetFeature, such as an OID that does not exist, leaves
                // feature null, so the user gets the message instead of an error.
                feature = featureClass.GetFeature(currentError.ErrorOldOID);
            }
            catch { }
            if (feature == null)
            {
                DevMessageUtil.ShowMessageDialog("要素不存在，无法定位要素！");
                return;
            }

            DrawElementHelper.AddGeometryToMap(feature.ShapeCopy,
                this.mapmanager.MapControl.ActiveView, true, false, null);

            // For feature join rules, ExtendedAttribute may hold a geometry. If it does, that
            // geometry is drawn with the frame symbol alongside the feature.
            if (currentError.Rule is FeatureJoinRuleBase)
            {
                IGeometry pGeometry = currentError.ExtendedAttribute as IGeometry;
                if (pGeometry != null)
                {
                    DrawElementHelper.AddGeometryToMap(pGeometry, this.mapmanager.MapControl.ActiveView, false, true, DrawElementHelper.FrameGeometrySymbol);
                }
            }

            // A point is centered at the current scale, a multipoint zooms to the layer's area of
            // interest, and any other shape zooms to its own extent enlarged by half.
            if (feature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPoint)
            {
                IPoint pPoint = feature.ShapeCopy as IPoint;
                this.mapmanager.MapControl.CenterAt(pPoint);
                this.mapmanager.MapControl.Refresh();
            }
            else if (feature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryMultipoint)
            {
                this.ZoomToLayer(featureLayer);
            }
            else
            {
                this.ZoomToErrorFeature(feature);
            }
        }

        private void FlashOrZoom2ErrorFeatureEx(IFeatureLayer featureLayer, CheckError currentError)
        {
            // Same steps as FlashOrZoom2ErrorFeature, but the feature comes from the topology
            // error feature in Tag, or else from ErrorFeatureOID rather than ErrorOldOID.
            IFeatureClass featureClass = featureLayer.FeatureClass;

            //错误图层里只存储错误对象，不存储原对象,闪烁时先找到原对象，再效果更佳
            IFeature feature = null;
            try
            {
                //根据Tag取出IFeature
                if (currentError.Tag is ITopologyErrorFeature)
                {
                    // The topology error feature is used directly as an IFeature, so no lookup in
                    // featureClass is needed.
                    ITopologyErrorFeature featureTmp = currentError.Tag as ITopologyErrorFeature;
                    feature = featureTmp as IFeature;
                }
                else
                {
                    feature = featureClass.GetFeature(currentError.ErrorFeatureOID);
                }
            }
            catch { }
            if (feature == null)
            {
                DevMessageUtil.ShowMessageDialog("要素不存在，无法定位要素！");
                return;
            }

            DrawElementHelper.AddGeometryToMap(feature.ShapeCopy,
                this.mapmanager.MapControl.ActiveView, true, false, null);

            //单图层属性关联检查中要素之间可能没有关系（如编码超属性范围）
            if (currentError.Rule is FeatureJoinRuleBase)
            {
                IGeometry pGeometry = currentError.ExtendedAttribute as IGeometry;
                if (pGeometry != null)
                {
                    DrawElementHelper.AddGeometryToMap(pGeometry, this.mapmanager.MapControl.ActiveView, false, true, DrawElementHelper.FrameGeometrySymbol);
                }
            } 

            if (feature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPoint)
            {
                IPoint pPoint = feature.ShapeCopy as IPoint;
                this.mapmanager.MapControl.CenterAt(pPoint);
                this.mapmanager.MapControl.Refresh();
            }
            else if (feature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryMultipoint)
            {
                this.ZoomToLayer(featureLayer);
            }
            else
            {
                this.ZoomToErrorFeature(feature);
            }
        }

        private void FlashOrZoom2TopologyErrorRelationFeature(IFeatureLayer featureLayer, CheckError currentError)
        {
            IFeatureClass featureClass = featureLayer.FeatureClass;
            IFeature feature = null;
            try
            {
                // RelatedFeatures must hold a single integer here. A list such as "3,4" fails
                // Convert.ToInt32, which the catch turns into the not-found message.
                int relid = Convert.ToInt32(currentError.RelatedFeatures);
                feature = featureClass.GetFeature(relid);
            }
            catch { }
            if (feature == null)
            {
                DevMessageUtil.ShowMessageDialog("要素不存在，无法定位要素！");
                return;
            }

            DrawElementHelper.AddGeometryToMap(feature.ShapeCopy,
                this.mapmanager.MapControl.ActiveView, true, false, null);

            if (feature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryPoint)
            {
                IPoint pPoint = feature.ShapeCopy as IPoint;
                this.mapmanager.MapControl.CenterAt(pPoint);
                this.mapmanager.MapControl.Refresh();
            }
            else if (feature.ShapeCopy.GeometryType == esriGeometryType.esriGeometryMultipoint)
            {
                this.ZoomToLayer(featureLayer);
            }
            else
            {
                this.ZoomToErrorFeature(feature);
            }
        }
        #endregion 错误要素闪烁

        /// <summary>
        /// 加亮错误项涉及的相关要素（如河流方向检查后，相关的水涯线加亮）
        /// </summary>
        /// <param name="relFeatureLayer"></param>
        /// <param name="currentError"></param>
        private void FlashErrorRelFeature(IFeatureLayer relFeatureLayer, CheckError currentError)
        {
            try
            {
                // Draws each related feature listed in the comma-separated RelatedFeatures, using
                // a symbol chosen by GetRightSymbol for its geometry type. Nothing is drawn
                // without a layer or a related layer name.
                if (relFeatureLayer != null && !string.IsNullOrEmpty(currentError.RelatedLayerName))
                {
                    string relFeatureStr = currentError.RelatedFeatures; //OID集合
                    string[] relFeatures = relFeatureStr.Split(',');
                    int tempOID = 0;
                    IFeature relFeature = null;
                    for (int i = 0; i < relFeatures.Length; i++)
                    {
                        // A non-numeric ID makes Convert.ToInt32 throw. The catch logs it, and the
                        // remaining IDs are skipped.
                        tempOID = Convert.ToInt32(relFeatures[i]);
                        relFeature = relFeatureLayer.FeatureClass.GetFeature(tempOID);
                        if (relFeature != null)
                        {
                            DrawElementHelper.AddGeometryToMap(relFeature.ShapeCopy,
                                this.mapmanager.MapControl.ActiveView, false, true,
                                DrawElementHelper.GetRightSymbol(relFeature.Shape.GeometryType));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private void FashConnectivityCheck(IFeatureLayer featureLayer, CheckError currentError)
        {
            // Parses the semicolon-separated RelatedFeatures, for example "5;9;", which gives [5,
            // 9], and shows them in the shared selection dialog so the user can pick one to
            // locate.
            List<int> fIds = new List<int>();

            string strFIDLst = currentError.RelatedFeatures;
            if (string.IsNullOrEmpty(strFIDLst))
            {
                return;
            }

            strFIDLst = strFIDLst.TrimEnd(';');
            string[] tempFIDs = strFIDLst.Split(';');
            int tempFID = -1;
            for (int i = 0; i < tempFIDs.Length; i++)
            {
                tempFID = int.Parse(tempFIDs[i]);
                fIds.Add(tempFID);
            }

            // A new dialog is created and subscribed only when none exists or the old one is no
            // longer Created. This keeps the handlers from being attached twice to the same
            // dialog.
            if (fashIdSelDlg == null || !fashIdSelDlg.Created)
            {
                fashIdSelDlg = new FlashIdSel();
                fashIdSelDlg.SelFeatureOIDEvent += new OnSelFeatureOIDEventHandler(fashIdSelDlg_SelFeatureOIDEvent);
                fashIdSelDlg.SelErrorEnvelopeEvent += new OnSelErrorEnvelopeEventHandler(fashIdSelDlg_SelErrorEnvelopeEvent); 
            }
            // Init is called each time, so reopening the dialog replaces its list with the IDs of
            // the current error.
            fashIdSelDlg.Init(fIds, featureLayer);
            fashIdSelDlg.Show();
        }

        private void LocateByErrorLocations(List<IEnvelope> pEnvelopLst)
        {
            // Same create-once logic as FashConnectivityCheck, with the dialog filled with
            // envelopes instead of feature IDs.
            if (fashIdSelDlg == null || !fashIdSelDlg.Created)
            {
                fashIdSelDlg = new FlashIdSel();
                fashIdSelDlg.SelFeatureOIDEvent += new OnSelFeatureOIDEventHandler(fashIdSelDlg_SelFeatureOIDEvent);
                fashIdSelDlg.SelErrorEnvelopeEvent += new OnSelErrorEnvelopeEventHandler(fashIdSelDlg_SelErrorEnvelopeEvent);
            }
            fashIdSelDlg.Init(pEnvelopLst);
            fashIdSelDlg.Show();
        }

        void fashIdSelDlg_SelErrorEnvelopeEvent(object sender, LocateEventArgs args)
        {
            try
            {
                // Draws the border of the chosen envelope and then zooms to it doubled about its
                // center. Because Expand changes the envelope object itself, the border is drawn
                // before the expansion.
                IEnvelope pEnvlope = args.pEnvelope;
                if (pEnvlope != null)
                {
                    DrawElementHelper.DrawEnvelopBorder(pEnvlope, this.mapmanager.MapControl.ActiveView, true, true);
                    pEnvlope.Expand(2.0, 2.0, true);
                    this.mapmanager.MapControl.ActiveView.Extent = pEnvlope;
                    this.mapmanager.MapControl.ActiveView.Refresh();
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        void fashIdSelDlg_SelFeatureOIDEvent(object sender, LocateEventArgs args)
        {
            try
            {
                // Looks up the chosen OID in the layer carried by the event arguments. If the
                // feature is missing, nothing is drawn.
                IFeatureLayer pLayer = args.FeatureLayer;
                IFeatureClass pFeatureClass = args.FeatureLayer.FeatureClass;
                IFeature pFeature = pFeatureClass.GetFeature(args.FeatureOID);
                if (pFeature != null)
                {
                    IGeometry pGeom = pFeature.ShapeCopy;
                    DrawElementHelper.AddGeometryToMap(pGeom, this.mapmanager.MapControl.ActiveView, true, false, null);
                    // The zoom uses the feature's envelope doubled about its center. A 20 by 10
                    // feature gives a 40 by 20 view.
                    IEnvelope pEnvlope = pFeature.Shape.Envelope;
                    pEnvlope.Expand(2.0, 2.0, true);
                    this.mapmanager.MapControl.ActiveView.Extent = pEnvlope;
                    this.mapmanager.MapControl.ActiveView.Refresh();
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        #region 高亮显示图层和对象
        /// <summary>
        /// 缩放到图层
        /// </summary>
        /// <param name="featureLayer"></param>
        private void ZoomToLayer(IFeatureLayer featureLayer)
        {
            // Used for multipoint errors, where the whole layer's area of interest is shown rather
            // than one feature.
            IEnvelope pEnvelope = featureLayer.AreaOfInterest;
            this.mapmanager.MapControl.ActiveView.Extent = pEnvelope;
            this.mapmanager.MapControl.Refresh();
        }

        /// <summary>
        /// 缩放到错误要素
        /// </summary>
        /// <param name="pFeature"></param>
        private void ZoomToErrorFeature(IFeature pFeature)
        {
            // Enlarges the feature's extent by half about its center. A 100 by 40 extent becomes
            // 150 by 60.
            IEnvelope pEnvelope = pFeature.Extent;
            pEnvelope.Expand(1.5, 1.5, true);
            this.mapmanager.MapControl.ActiveView.Extent = pEnvelope;
            this.mapmanager.MapControl.Refresh();
        }

        #endregion 高亮显示图层和对象

        private ILayer GetExistLayerByName(IMap map, string layerName, string dataFileName)
        {
            // Returns the first feature layer whose workspace PathName equals dataFileName exactly
            // and whose dataset name or class alias equals layerName, ignoring case. Returns null
            // if none matches.
            ILayer pLayer = null;
            IFeatureLayer pFeatureLayer = null;
            IFeatureClass pFeatureClass = null;
            IDataset dataSet = null;
            for (int i = 0; i < map.LayerCount; i++)
            {
                pLayer = map.get_Layer(i);
                if (pLayer is IFeatureLayer)
                {
                    pFeatureLayer = pLayer as IFeatureLayer;
                }

                if (pFeatureLayer != null && pFeatureLayer.FeatureClass != null)
                {
                    pFeatureClass = pFeatureLayer.FeatureClass;
                    dataSet = pFeatureClass as IDataset;
                    // The workspace path comparison is an exact, case-sensitive string match, so
                    // the same file written with a different path string does not match.
                    if (dataSet.Workspace.PathName == dataFileName)
                    {
                        if (dataSet.Name.ToUpper() == layerName.ToUpper() || pFeatureClass.AliasName.ToUpper() == layerName.ToUpper())
                        {
                            return pLayer;
                        }
                    }
                }
            }
            return null;
        }

        private ILayer getExistLayer(IMap map, string layerName)
        {
            // Returns the first layer whose display name or feature class alias equals layerName,
            // ignoring case. Layers from any workspace match.
            ILayer pLayer = null;
            IFeatureLayer pFeatureLayer = null;
            for (int i = 0; i < map.LayerCount; i++)
            {
                pLayer = map.get_Layer(i);
                if (pLayer is IFeatureLayer)
                {
                    pFeatureLayer = pLayer as IFeatureLayer;
                }

                if (pLayer.Name.ToLower() == layerName.ToLower())
                {
                    return pLayer;
                }

                //检查要素类的别名
                if (pFeatureLayer != null && pFeatureLayer.FeatureClass != null)
                {
                    // The alias check lets a layer added under its alias be found by a name that
                    // matches that alias.
                    if (pFeatureLayer.FeatureClass.AliasName.Equals(layerName, StringComparison.OrdinalIgnoreCase))
                    {
                        return pLayer;
                    }
                }
            }
            return null;
        }

        private ILayer GetExistTopLayer(IMap pMap, string topLayerName)
        {
            // Returns the first topology layer whose trimmed name equals the trimmed topLayerName.
            // This comparison is case-sensitive, unlike getExistLayer.
            ILayer pLayer = null;
            int pLayerCount = pMap.LayerCount;
            for (int i = 0; i < pLayerCount; i++)
            {
                pLayer = pMap.get_Layer(i);
                if (pLayer is ITopologyLayer && pLayer.Name.Trim() == topLayerName.Trim())
                {
                    return pLayer;
                }
            }
            return null;
        }

        private IFeatureClass getErrorFeatureClass(IFeatureWorkspace featureWorkspace, string layerName)
        {
            // Any failure while opening, including a null workspace, is swallowed and gives null,
            // so callers must handle a null feature class.
            IFeatureClass featureClass = null;
            try
            {
                featureClass = featureWorkspace.OpenFeatureClass(layerName);
            }
            catch
            {

            }
            return featureClass;
        }

        #region 高亮显示图元（点、线、多边形）
        /// <summary>
        /// 将图形添加到地图显示
        /// </summary>
        /// <param name="pGeo"></param>
        /// <param name="delExist"></param>
        private void AddGeometryToMap(IGeometry pGeo, bool delExist)
        {
            // InitSymbol must run first, because it stores the symbol in the pSymbol field that
            // AddCreateElement reads. For geometry types InitSymbol does not handle, pSymbol keeps
            // the symbol from the previous call.
            this.InitSymbol(pGeo.GeometryType);
            this.AddCreateElement(pGeo, this.mapmanager.MapControl.ActiveView, pSymbol, delExist);
            this.mapmanager.MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        /// <summary>
        /// Each symbol is created once, on first use in InitSymbol, and then reused for every later
        /// geometry of that kind.
        /// </summary>
        private ISimpleMarkerSymbol MarkerSelectSymbol;
        private ISimpleLineSymbol LineSelectSymbol;
        private ISimpleFillSymbol AreaSelectSymbol;
        private ISymbol pSymbol;

        /// <summary>
        /// 初始化要素类型的显示符号
        /// </summary>
        /// <param name="pType"></param>
        private void InitSymbol(esriGeometryType pType)
        {
            // Envelopes and polygons get an unfilled red 1.5 outline, lines and rays a solid red
            // 1.5 line, and points and multipoints a red diamond marker of size 5.
            if (pType == esriGeometryType.esriGeometryEnvelope ||
                pType == esriGeometryType.esriGeometryPolygon)
            {
                if (AreaSelectSymbol == null)
                {
                    AreaSelectSymbol = new SimpleFillSymbolClass();
                    // The null fill style leaves the area transparent, so only the red outline
                    // shows over the map.
                    AreaSelectSymbol.Style = esriSimpleFillStyle.esriSFSNull;
                    AreaSelectSymbol.Color = GetColor(System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    AreaSelectSymbol.Outline = MakeNewSimpleLineSymbol(System.Drawing.Color.Red, 1.5,
                        esriSimpleLineStyle.esriSLSSolid) as ILineSymbol;
                }
                this.pSymbol = AreaSelectSymbol as ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryPolyline ||
                pType == esriGeometryType.esriGeometryRay)
            {
                if (LineSelectSymbol == null)
                {
                    LineSelectSymbol = new SimpleLineSymbolClass();
                    LineSelectSymbol.Color = GetColor(System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    LineSelectSymbol.Width = 1.5;
                    LineSelectSymbol.Style = esriSimpleLineStyle.esriSLSSolid;
                }
                this.pSymbol = LineSelectSymbol as ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryPoint || pType == esriGeometryType.esriGeometryMultipoint)
            {
                if (MarkerSelectSymbol == null)
                {
                    MarkerSelectSymbol = new SimpleMarkerSymbolClass();
                    MarkerSelectSymbol.Color = GetColor(System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    MarkerSelectSymbol.Size = 5.0;
                    MarkerSelectSymbol.Style = esriSimpleMarkerStyle.esriSMSDiamond;
                }
                this.pSymbol = MarkerSelectSymbol as ISymbol;
            }
        }
        /// <summary>
        /// Builds an RGB color from 0–255 components. The as-cast returns the concrete RgbColor
        /// class type that the symbol Color setters are given here.
        /// </summary>
        private static RgbColor GetColor(int r, int g, int b)
        {
            IRgbColor pRgb = new RgbColorClass();
            pRgb.Red = r;
            pRgb.Green = g;
            pRgb.Blue = b;
            return pRgb as RgbColor;
        }
        /// <summary>
        /// Creates a line symbol with the given width and style, used here as the outline of the
        /// area symbol.
        /// </summary>
        private static ISymbol MakeNewSimpleLineSymbol(System.Drawing.Color color, double width, esriSimpleLineStyle style)
        {
            ISimpleLineSymbol lineSym = new SimpleLineSymbolClass();
            lineSym.Width = width;
            lineSym.Color = GetColor(color.R, color.G, color.B);
            lineSym.Style = style;
            return lineSym as ISymbol;
        }

        /// <summary>
        /// 增加图形
        /// </summary>
        /// <param name="geom"></param>
        /// <param name="av"></param>
        /// <param name="sym"></param>
        /// <param name="delExist"></param>
        private void AddCreateElement(IGeometry geom, IActiveView av, ISymbol sym, bool delExist)
        {
            try
            {
                // If delExist is true, all graphics in the view are deleted first. Otherwise the
                // new element is added on top of the existing graphics.
                IGraphicsContainer pGraphics = av as IGraphicsContainer;
                if (delExist)
                    pGraphics.DeleteAllElements();
                if (geom.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    // An envelope is drawn as a rectangle element with the fill symbol. A symbol
                    // of the wrong kind becomes null through the as-cast.
                    IElement el = new RectangleElementClass();
                    el.Geometry = geom;
                    IFillShapeElement fse = el as IFillShapeElement;
                    fse.Symbol = sym as IFillSymbol;
                    pGraphics.AddElement(fse as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    IElement el = new LineElementClass();
                    el.Geometry = geom;
                    ILineElement le = el as ILineElement;
                    le.Symbol = sym as ILineSymbol;
                    pGraphics.AddElement(le as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryRay)
                {
                    // A ray is wrapped as the only segment of a new polyline, so it can be drawn
                    // as a line element.
                    IPolyline line = new PolylineClass();
                    ISegmentCollection lineseg = line as ISegmentCollection;
                    object none1 = Type.Missing, none2 = Type.Missing;
                    lineseg.AddSegment((ISegment)geom, ref none1, ref none2);
                    IElement el = new LineElementClass();
                    el.Geometry = line;
                    ILineElement le = el as ILineElement;
                    le.Symbol = sym as ILineSymbol;
                    pGraphics.AddElement(le as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    IElement el = new PolygonElementClass();
                    el.Geometry = geom;
                    IFillShapeElement fse = el as IFillShapeElement;
                    fse.Symbol = sym as IFillSymbol;

                    pGraphics.AddElement(fse as IElement, 1);
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryMultipoint)
                {
                    // A multipoint becomes one marker element per point, all with the same marker
                    // symbol. Geometry types not listed here add nothing, and exceptions are
                    // swallowed.
                    IPointCollection pPoints = geom as IPointCollection;
                    for (int i = 0; i < pPoints.PointCount; i++)
                    {
                        IElement el = new MarkerElementClass();
                        el.Geometry = pPoints.get_Point(i);
                        IMarkerElement me = el as IMarkerElement;
                        me.Symbol = sym as IMarkerSymbol;

                        pGraphics.AddElement(me as IElement, 1);
                    }
                }
                else if (geom.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    IElement el = new MarkerElementClass();
                    el.Geometry = geom;
                    IMarkerElement me = el as IMarkerElement;
                    me.Symbol = sym as IMarkerSymbol;

                    pGraphics.AddElement(me as IElement, 1);
                }

            }
            catch(Exception)
            {
            }
        }
        #endregion 高亮显示图元（点、线、多边形）
    }
}
