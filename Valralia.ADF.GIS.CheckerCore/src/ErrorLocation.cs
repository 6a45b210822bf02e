/*
 * Defines three pieces of the checker: a serializable holder for the string lists that locate an
 * error on points, lines, polygons and points taken along polygons; a provider that copies each
 * configured check layer from a source workspace into a target feature dataset before topology
 * checks run; and a property-grid editor that picks an .mdb file. The provider is configured
 * through its constructor or properties and then CopyData is called once per rule. CopyData raises
 * the layer events itself and relays the row progress events of a DataTransfer instance to its own
 * subscribers. StartEdit and StopEdit are meant to be called as a pair around edits to one feature
 * class.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore.Objects;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 错误位置类。
    /// </summary>
    [Serializable]
    public class ErrorLocation
    {
        /// <summary>
        /// All four lists stay null until a caller assigns them, because the constructor creates
        /// none of them.
        /// </summary>
        private List<string> _locationPoints;
        private List<string> _locationLine;
        private List<string> _locationEnv;
        private List<string> _locationPoint4Polygon;

        public ErrorLocation()
        {
        }

        /// <summary>
        /// 点错误位置
        /// </summary>
        public List<string> LocationPoints
        {
            get { return _locationPoints; }
            set{_locationPoints=value;}
        }

        /// <summary>
        /// 线错误位置
        /// </summary>
        public List<string> LocationLine
        {
            get { return _locationLine; }
            set {_locationLine=value;}
        }

        /// <summary>
        /// 面错误位置
        /// </summary>
        public List<string> LocationEnv
        {
            get { return _locationEnv; }
            set { _locationEnv = value; }
        }

        /// <summary>
        /// 沿面上出错获取的点位置
        /// </summary>
        public List<string> LocationPoint4Polygon
        {
            get { return _locationPoint4Polygon; }
            set { _locationPoint4Polygon = value; }
        }
    }


    /// <summary>
    /// 拓扑检查数据提供者。
    /// </summary>
    public class TopologyDataProvider
    {

        /// <summary>
        /// 进度事件的委托
        /// </summary>
        /// <param name="iValue"></param>
        public delegate void ProgressEventHandler(int iValue);
        /// <summary>
        /// Layer events carry a status text together with a count or a zero-based layer index.
        /// </summary>
        public delegate void LayerProgressEventHandler(string message, int iValue);
        /// <summary>
        /// Position and count events are not raised here directly; they are relayed from
        /// DataTransfer by the transfer_ handlers during CopyData.
        /// </summary>
        public event ProgressEventHandler OnProgressPositionChange;
        public event ProgressEventHandler OnProgressCountChange;
        public event LayerProgressEventHandler OnLayerChange;
        public event LayerProgressEventHandler OnLayerCountChange;

        /// <summary>
        /// 缺省构造函数
        /// </summary>
        public TopologyDataProvider()
        {
        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="checkClassList">图层搜索结果</param>
        /// <param name="whereClauses">查询条件</param>
        /// <param name="sourceWorkspace">原始工作空间</param>
        /// <param name="targetFeatureDatasetName">目标要素集名（不含扩展名）</param>
        /// <param name="targetWorkspace">目标工作空间</param>
        public TopologyDataProvider(List<CheckClass> checkClassList, WhereClauses whereClauses, ESRI.ArcGIS.Geodatabase.IWorkspace sourceWorkspace, string targetFeatureDatasetName, ESRI.ArcGIS.Geodatabase.IWorkspace targetWorkspace)
        {
            _whereClauses = whereClauses;
            _checkClassList = checkClassList;
            _sourceWorkspace = sourceWorkspace;
            _targetFeatureDatasetName = targetFeatureDatasetName;
            _targetWorkspace = targetWorkspace;
        }


        /// <summary>
        /// CopyData reads this workspace and returns false without copying anything if it is null.
        /// </summary>
        private ESRI.ArcGIS.Geodatabase.IWorkspace _sourceWorkspace;
        /// <summary>
        /// 原始工作空间
        /// </summary>
        public ESRI.ArcGIS.Geodatabase.IWorkspace SourceWorkspace
        {
            get { return _sourceWorkspace; }
            set { _sourceWorkspace = value; }
        }

        private ESRI.ArcGIS.Geodatabase.IWorkspace _targetWorkspace;
        /// <summary>
        /// 目标工作空间
        /// </summary>
        public ESRI.ArcGIS.Geodatabase.IWorkspace TargetWorkspace
        {
            get { return _targetWorkspace; }
            set { _targetWorkspace = value; }
        }

        /// <summary>
        /// CopyData returns false if this is null or empty.
        /// </summary>
        private string _targetFeatureDatasetName;
        /// <summary>
        /// 目标要素集名（不包括扩展名）。
        /// </summary>
        public string TargetFeatureDatasetName
        {
            get { return _targetFeatureDatasetName; }
            set { _targetFeatureDatasetName = value; }
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        private WhereClauses _whereClauses;
        public WhereClauses WhereClauses
        {
            get { return _whereClauses; }
            set { _whereClauses = value; }
        }

        /// <summary>
        /// 图层搜索结果
        /// </summary>
        List<CheckClass> _checkClassList;
        /// <summary>
        /// CopyData iterates this list, and an empty list makes CopyData return true at once with a
        /// total of zero.
        /// </summary>
        public List<CheckClass> CheckClassList
        {
            get { return _checkClassList; }
            set { _checkClassList = value; }
        }

        /// <summary>
        /// 增加老的OID字段。
        /// </summary>
        [Obsolete()]
        private void AddOldOIDField(ref ESRI.ArcGIS.Geodatabase.IFeatureClass featClass)
        {
            /*实质是个单精度浮点类型的字段*/
            ESRI.ArcGIS.Geodatabase.IFields fields = featClass.Fields;
            // The new field is added to the class's Fields collection through IFieldsEdit rather
            // than through a schema-changing call on the class itself.
            ESRI.ArcGIS.Geodatabase.IFieldsEdit fieldsEdit = fields as ESRI.ArcGIS.Geodatabase.IFieldsEdit;
            ESRI.ArcGIS.Geodatabase.IField field;
            ESRI.ArcGIS.Geodatabase.IFieldEdit fieldEdit;
            field = new ESRI.ArcGIS.Geodatabase.FieldClass();/*创建空的FIELD*/
            fieldEdit = field as ESRI.ArcGIS.Geodatabase.IFieldEdit;
            fieldEdit.Name = ("OldOID");/*设置名称*/
            fieldEdit.AliasName = ("OldOID");/*设置别名*/
            fieldEdit.Type = ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSingle;/*类型*/
            // The field type is Single, and this length value is set alongside it.
            fieldEdit.Length = 8;/*长度*/
            fieldsEdit.AddField(fieldEdit); /*添加*/
        }

        /// <summary>
        /// 开始编辑。
        /// </summary>
        /// <param name="trgFC"></param>
        /// <returns></returns>
        private bool StartEdit(ESRI.ArcGIS.Geodatabase.IFeatureClass trgFC)
        {
            #region 作用：开始编辑
            /*获取IWorkspaceEdit接口，其StartEdting和StopEditting方法可以用来开始和停止编辑*/
            ESRI.ArcGIS.Geodatabase.IDataset pDataset;
            pDataset = (ESRI.ArcGIS.Geodatabase.IDataset)trgFC;

            ESRI.ArcGIS.Geodatabase.IWorkspace pWk = pDataset.Workspace;

            // An exclusive schema lock is requested on the dataset before any edit session is
            // opened.
            ESRI.ArcGIS.Geodatabase.ISchemaLock schemaLock = (ESRI.ArcGIS.Geodatabase.ISchemaLock)pDataset;
            schemaLock.ChangeSchemaLock(ESRI.ArcGIS.Geodatabase.esriSchemaLock.esriExclusiveSchemaLock);
            if (null == pWk) return false;    /*设置空间数据接口*/
            ESRI.ArcGIS.Geodatabase.IFeatureWorkspace pFeatWork;
            pFeatWork = pWk as ESRI.ArcGIS.Geodatabase.IFeatureWorkspace;
            ESRI.ArcGIS.Geodatabase.IWorkspaceEdit pWorkspaceEdit;/*工作空间编辑接口*/
            pWorkspaceEdit = pFeatWork as ESRI.ArcGIS.Geodatabase.IWorkspaceEdit;
            // A session that is already open is reused, so only a new edit operation is started in
            // that case.
            if (pWorkspaceEdit.IsBeingEdited() == false)
            {
                ESRI.ArcGIS.Geodatabase.IVersionedObject versionedObject = pDataset as ESRI.ArcGIS.Geodatabase.IVersionedObject;
                // A dataset that is not registered as versioned first tries a versioned multiuser
                // session when the workspace supports one. Any other case opens a plain session
                // without undo and redo.
                if (null == versionedObject || !versionedObject.IsRegisteredAsVersioned)
                {
                    ESRI.ArcGIS.Geodatabase.IMultiuserWorkspaceEdit mlpWE = pFeatWork as ESRI.ArcGIS.Geodatabase.IMultiuserWorkspaceEdit;
                    if (null != mlpWE)
                    {
                        if (mlpWE.SupportsMultiuserEditSessionMode(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMVersioned))
                        {
                            try
                            {
                                mlpWE.StartMultiuserEditing(ESRI.ArcGIS.Geodatabase.esriMultiuserEditSessionMode.esriMESMVersioned);
                            }
                            catch (System.Exception ex)
                            {
                                // If the versioned multiuser session throws, editing falls back to
                                // a plain session without undo and redo.
                                pWorkspaceEdit.StartEditing(false);
                            }
                        }
                        else
                        {
                            pWorkspaceEdit.StartEditing(false);
                        }
                    }
                    else
                    {
                        pWorkspaceEdit.StartEditing(false);

                    }
                }
                else
                    pWorkspaceEdit.StartEditing(false);
                // False means no session could be opened, so no edit operation is started and the
                // caller must not edit.
                if (pWorkspaceEdit.IsBeingEdited() == false)
                    return false;
            }
            /*开始编辑编辑,需先开启编辑状态，编辑内容才能保存到数据库*/
            pWorkspaceEdit.StartEditOperation();
            return true;
            #endregion
        }

        /// <summary>
        /// 停止编辑。
        /// </summary>
        /// <param name="trgFC"></param>
        /// <param name="isSave"></param>
        private void StopEdit(ESRI.ArcGIS.Geodatabase.IFeatureClass trgFC, bool isSave)
        {
            #region 作用：停止编辑
            ESRI.ArcGIS.Geodatabase.IDataset pDataset;
            pDataset = (ESRI.ArcGIS.Geodatabase.IDataset)trgFC;

            ESRI.ArcGIS.Geodatabase.IWorkspace pWk = pDataset.Workspace;
            if (null == pWk) return;
            ESRI.ArcGIS.Geodatabase.IWorkspaceEdit pWorkspaceEdit = null;
            ESRI.ArcGIS.Geodatabase.IFeatureWorkspace pFeatWork = pWk as ESRI.ArcGIS.Geodatabase.IFeatureWorkspace;
            pWorkspaceEdit = pFeatWork as ESRI.ArcGIS.Geodatabase.IWorkspaceEdit;
            // The edit operation is closed before the session ends, and isSave decides whether the
            // edits are kept. If no session is open, nothing happens.
            if (pWorkspaceEdit.IsBeingEdited())
            {
                pWorkspaceEdit.StopEditOperation();
                pWorkspaceEdit.StopEditing(isSave);
            }
            #endregion
        }

        /// <summary>
        /// 获取规则中所有的拓扑检查图层
        /// </summary>
        /// <param name="pRule"></param>
        /// <returns></returns>
        private List<CheckClass> getAllTopoCheckClass(Rules.IRule pRule)
        {
            // A single-layer rule contributes every class of its check dataset. A relation rule
            // contributes its origin class and then its destination class, each only if it is
            // non-null, so the same class can appear twice. Any other rule yields an empty list.
            List<CheckClass> pCheckClass = new List<CheckClass>();
            Rules.SingleLayerTopologyRuleBase pSTopoRule = null;
            Rules.RelationLayerTopologyRuleBase pRTopoRule = null;

            if (pRule is Rules.SingleLayerTopologyRuleBase)
            {
                pSTopoRule = pRule as Rules.SingleLayerTopologyRuleBase;
                if (pSTopoRule.CheckDataset != null && pSTopoRule.CheckDataset.CheckClassList != null)
                    pCheckClass.AddRange(pSTopoRule.CheckDataset.CheckClassList);
            }
            else if (pRule is Rules.RelationLayerTopologyRuleBase)
            {
                pRTopoRule = pRule as Rules.RelationLayerTopologyRuleBase;
                if (pRTopoRule.OriginClass != null)
                    pCheckClass.Add(pRTopoRule.OriginClass);
                if (pRTopoRule.DestinationClass != null)
                    pCheckClass.Add(pRTopoRule.DestinationClass);
            }

            return pCheckClass;
        }

        private ESRI.ArcGIS.Geodatabase.ISpatialFilter getSpatialFilter(string whereClause)
        {
            // Only the attribute where clause and the intersects relation are set. No geometry is
            // assigned, so the where clause alone limits the rows.
            ESRI.ArcGIS.Geodatabase.ISpatialFilter spatialFilter = new ESRI.ArcGIS.Geodatabase.SpatialFilterClass();
            spatialFilter.WhereClause = whereClause;
            spatialFilter.SpatialRel = ESRI.ArcGIS.Geodatabase.esriSpatialRelEnum.esriSpatialRelIntersects;
            return spatialFilter;
        }


        /// <summary>
        /// 拷贝数据。(用于数据检查)
        /// </summary>
        /// <param name="pRule">当前规则</param>
        /// <param name="totalFeatureCount">总共拷贝要素总数</param>
        /// <returns>操作成功返回true；否则返回false。</returns>
        public bool CopyData(Valralia.ADF.GIS.CheckerCore.Rules.IRule pRule, ref int totalFeatureCount)
        {
            // Returns false only when a workspace or the dataset name is missing. Layers that fail
            // and exceptions inside the loop are logged, and the method still returns true.
            totalFeatureCount = 0;
            string searchWhere = "";
            string fcName = "";
            // This suffix is appended to each class name to name its copy. For example, class
            // "ROAD" becomes "ROAD" followed by the suffix.
            string pTopLayerExtend = TopologyUtility.GetTopLayerExtend();

            if (this.SourceWorkspace == null || this.TargetWorkspace == null || String.IsNullOrEmpty(this.TargetFeatureDatasetName))
            {
                return false;
            }
            ESRI.ArcGIS.Geodatabase.IFeatureWorkspace tarWorkspace = this.TargetWorkspace as ESRI.ArcGIS.Geodatabase.IFeatureWorkspace;

            List<CheckClass> checkClssList = _checkClassList;
            if (checkClssList.Count == 0)
            {
                return true;
            }
            CheckClass curClass = null;
            ESRI.ArcGIS.Geodatabase.IFeatureClass pSrcFC = null, pTarFC = null;
            DataTransfer dataTransfer = new DataTransfer();
            dataTransfer.IsModifyError = false;
            dataTransfer.OnProgressCountChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressCountChange);
            dataTransfer.OnProgressPositionChange += new DataTransfer.ProgressEventHandler(transfer_OnProgressPositionChange);
            Valralia.ADF.GIS.CheckerCore.TransferResult transferResult = null;

            if (this.OnLayerCountChange != null)
            {
                // The layer count is announced once before the loop, and OnLayerChange then
                // reports each zero-based index.
                this.OnLayerCountChange("正在初始化检查数据...", checkClssList.Count);
            }

            try
            {
                ESRI.ArcGIS.Geodatabase.ISpatialFilter spatialFilter = null;
                for (int iCheckClass = 0; iCheckClass < checkClssList.Count; iCheckClass++)
                {
                    curClass = checkClssList[iCheckClass];
                    if (this.OnLayerChange != null)
                    {
                        this.OnLayerChange("正在初始化:" + curClass.Name, iCheckClass);
                    }
                    // If the source class cannot be read or the target class cannot be created, an
                    // error is logged and only that layer is skipped.
                    pSrcFC = curClass.GetSourceFeatureClass(this.SourceWorkspace);
                    if (pSrcFC == null)
                    {
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append("初始化拓扑检查数据时拷贝要素图层：" + curClass.Name + "失败！原因：读取源数据失败！");
                        continue;
                    }
                    fcName = curClass.Name + pTopLayerExtend;
                    // searchWhere is always empty here, so row filtering happens only in the
                    // CopyFeatures call below.
                    pTarFC = DataTransferManger.CreateFeatureClass(ref pSrcFC, ref tarWorkspace, this.TargetFeatureDatasetName, fcName, searchWhere);
                    if (pTarFC == null)
                    {
                        Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append("初始化拓扑检查数据时拷贝要素图层：" + curClass.Name + "失败！原因：创建图层失败！");
                        continue;
                    }

                    string strwhere = "";
                    // Row filters come from the global current check item's where clauses for this
                    // rule and class name, not from the WhereClauses property of this provider.
                    if (Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses != null)
                        strwhere = Valralia.ADF.GIS.CheckerCore.Utility.ApplicationUtility.CurCheckItem.WhereClauses.GetWhereClause(pRule as Rules.RuleBase, curClass.Name);
                    // One filter object is reused across layers. For example, with layer A
                    // filtered by "X=1" and layer B unfiltered, A gets a new filter and B gets the
                    // same object with its clause cleared. A layer before any filtered one gets a
                    // null filter.
                    if (!string.IsNullOrEmpty(strwhere))
                    {
                        spatialFilter = getSpatialFilter(strwhere);
                    }
                    else if (spatialFilter != null)
                    {
                        spatialFilter.WhereClause = "";
                    }
                    dataTransfer.CopyFeatures(pSrcFC, pTarFC, spatialFilter, false, out transferResult);
                    // completeFCount from each layer's result is summed into the caller's total.
                    totalFeatureCount += transferResult.completeFCount;
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(transferResult.ToString());
                    // DoEvents lets the Windows Forms UI process pending messages, such as
                    // progress redraws, between layers.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
            return true;
        }
        private void transfer_OnProgressPositionChange(int iValue)
        {
            if (this.OnProgressPositionChange != null)
            {
                this.OnProgressPositionChange(iValue);
            }
        }
        /// <summary>
        /// 当总共需要拷贝要素个数改变
        /// </summary>
        /// <param name="iValue"></param>
        private void transfer_OnProgressCountChange(int iValue)
        {
            if (this.OnProgressCountChange != null)
            {
                this.OnProgressCountChange(iValue);
            }
        }
    }

    /// <summary>
    /// 文件打开窗口
    /// </summary>
    public class OpenFileDlgUITypeEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// Modal makes the property grid show an ellipsis button that calls EditValue.
        /// </summary>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            /*创建文件打开对话框*/
            OpenFileDlg dlg = new OpenFileDlg();

            // A separate OpenFileDialog does the actual browsing, and the OpenFileDlg object only
            // carries the chosen path back.
            System.Windows.Forms.OpenFileDialog openfile = new System.Windows.Forms.OpenFileDialog();

            /*设置文件打开对话框标题*/
            openfile.Title = "选择文件";

            /*设置文件打开对话框过滤器*/
            openfile.Filter = "字典文件(*.mdb)|*.mdb";

            if (openfile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strFileName = System.IO.Path.GetFileName(openfile.FileName);
                // The chosen database is copied into the Scheme folder under the application
                // startup path, overwriting any file of the same name. The returned path points to
                // that copy, not to the original file.
                string strNewFile = System.Windows.Forms.Application.StartupPath + "\\Scheme\\" + strFileName;
                System.IO.File.Copy(openfile.FileName, strNewFile, true);
                dlg.FileName = strNewFile;
            }

            // A new OpenFileDlg is always returned, so on cancel the incoming value is replaced by
            // one whose FileName was never set.
            return dlg;
        }

    }

}
