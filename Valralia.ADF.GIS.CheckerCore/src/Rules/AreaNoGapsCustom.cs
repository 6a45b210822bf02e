/*
 * Defines an abstract no-gaps polygon topology rule that, before the topology is built, appends
 * the shapes of extra "copy" feature classes into every layer taking part in the topology, so the
 * validated data holds both. CheckParaValid must run before Execute. It confirms that the checked
 * set has at least one polygon layer, then resolves the copy set into lstCopyFeatureClass from the
 * DLG data source workspace, and Execute reads that list. Execute copies features through
 * CopyFeatureClassList and CopyFeatureClass, builds the topology with the no-gaps rule type, and
 * gathers its errors for each checked class into results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable]
    public abstract class AreaNoGapsCustom : SingleLayerTopologyRuleBase
    {
        /// <summary>
        /// Copy set assigned through CopyDataset; it is serialized with the rule, unlike the
        /// resolved list below.
        /// </summary>
        protected CheckDataset copyFD;
        /// <summary>
        /// Null after construction or deserialization until CheckParaValid fills it, so Execute
        /// needs CheckParaValid to have run first.
        /// </summary>
        [NonSerialized]
        protected List<IFeatureClass> lstCopyFeatureClass;


        public AreaNoGapsCustom()
        {
            this.AliasName = "多边形之间不能有空隙";
            this.Name = "AreaNoGapsCustom";
            this.helpString = "多边形之间不能有空隙。比如，规定表示土壤类型的多边形之间不能有空隙。不满足规则的地方将产生线错误，表示空隙多边形，修正的方法是调整原来的边界，或添加新的多边形";
            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoGaps;
        }
        [Description("需要拷贝至检查图层的图层集合")]
        [DisplayName("拷贝图层集合")]
        [Category("参数")]
        [Browsable(false)]
        public CheckDataset CopyDataset
        {
            get
            {
                return copyFD ;
            }
            set
            {
                copyFD = value;
            }
        }

        /// <summary>
        /// Non-polygon checked layers are only reported, not rejected; the rule fails only when no
        /// checked layer is a polygon layer.
        /// </summary>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false; 
            int numPolygonLayer = 0;
            string unusefulLayerInfo = "";
            foreach (CheckClass c in checkFD.CheckClassList)
            {
                if (c.FeatureLayerType != enumFeatureLayerType.FTPolygon)
                {
                    // Builds a comma-separated name list, e.g. layers "A" then "B" give "A,B".
                    if (unusefulLayerInfo == "")
                        unusefulLayerInfo = c.Name;
                    else
                        unusefulLayerInfo = unusefulLayerInfo + "," + c.Name;
                }
                else
                    numPolygonLayer++;
            }
            if (numPolygonLayer == 0)
            {
                AddLogMessage("待检数据集中参加拓扑的图层：" + checkFD.ToString() + "均不是面图层，将不会进行检查！");
                return false;
            }
            if (unusefulLayerInfo != "")
                AddLogMessage("待检数据集中参加拓扑的图层：" + unusefulLayerInfo + "不是面图层，将不会进行检查！");
            {
                IFeatureClass fc = null;
                lstCopyFeatureClass = new List<IFeatureClass>();
                // Reads copyFD unconditionally, so CopyDataset must be set; each copy class that
                // cannot be opened is logged and skipped.
                for (int i = 0; i < copyFD.CheckClassList.Count; i++)
                {
                    fc = copyFD.CheckClassList[i].GetSourceFeatureClass(ApplicationUtility.CurrentRuntime.CurrentTask.DataSource.DLGDataSource.Workspace);
                    if (fc == null)
                    {
                        AddLogMessage("待拷贝数据集中需要拷贝的图层:" + copyFD.CheckClassList[i].Name + "不存在或为空，将不会进行拷贝！");
                        continue;
                    }
                    else
                        lstCopyFeatureClass.Add(fc);
                }
                // Having nothing to copy is not an error: the method still returns true, and
                // Execute then copies nothing.
                if (lstCopyFeatureClass.Count == 0)
                {
                    AddLogMessage("待拷贝数据集中需要拷贝的图层：" + checkFD.ToString() + "均不存在，将不会进行拷贝！");
                }
                return true;
            }
          
        }

        public override bool Execute()
        {
            if (!base.Execute())
                return false;
            // Copying comes before BuildTopology so the inserted shapes are part of the validated
            // data; the boolean result is not consulted.
            CopyFeatureClassList(topoLayerList, lstCopyFeatureClass);

            this.topologyRuleType = esriTopologyRuleType.esriTRTAreaNoGaps;
            if (!BuildTopology())
                return false;
            TopologyHelper th = new TopologyHelper();
            List<CheckError> lstFindTopoErrors = new List<CheckError>();
            foreach (CheckClass pCkClass in checkFD.CheckClassList)
            {
                // The same list is passed by reference for every checked class, and its contents
                // after each call are appended to results.
                th.GetTopoErrorFeature(pCkClass, currentTopology, this.topologyRuleType, this, pCkClass.Name, ref lstFindTopoErrors);
                if (lstFindTopoErrors.Count > 0)
                    results.AddRange(lstFindTopoErrors);
            }

            return true;
        }

        /// <summary>
        /// Opens one edit session per target layer and copies every copy class into it, so 2
        /// targets and 3 copy classes give 6 copy passes; always returns true.
        /// </summary>
        protected bool CopyFeatureClassList(List<IFeatureClass> lstTrgFC, List<IFeatureClass> lstCopyFC)
        {
            {
                IFeatureClass trgFC;
                IDataset pDataset;
                IWorkspace pWorkspace;
                IWorkspaceEdit pWorkspaceEdit;
                for (int i = 0; i < lstTrgFC.Count; i++)
                {
                    trgFC = lstTrgFC[i];
                    pDataset = trgFC as IDataset;
                    pWorkspace = pDataset.Workspace;
                    pWorkspaceEdit = pWorkspace as IWorkspaceEdit;
                    // StartEditing(true) enables undo/redo, and StopEditing(true) saves the edits
                    // once all copy classes are inserted into this target.
                    pWorkspaceEdit.StartEditing(true);
                    pWorkspaceEdit.StartEditOperation();
                    for (int j = 0; j < lstCopyFC.Count; j++)
                    {
                        CopyFeatureClass(trgFC, lstCopyFC[j]);
                    }
                    pWorkspaceEdit.StopEditOperation();
                    pWorkspaceEdit.StopEditing(true);
                }
            }
            return true;
        }

        /// <summary>
        /// Copies only geometry: each target row gets the source ShapeCopy and all other fields
        /// keep their defaults; any exception is logged and reported as false.
        /// </summary>
        private bool CopyFeatureClass(IFeatureClass trgFC, IFeatureClass copyFC)
        {
            try
            {
                IFeatureCursor pFCursor = copyFC.Search(null, false);
                IFeature pFeat = pFCursor.NextFeature();
                // Insert(true) requests a buffered insert cursor, reused for all rows of this copy
                // class.
                IFeatureCursor pInsertCursor = trgFC.Insert(true);
                IFeatureBuffer pFeatureBuffer = null;
                while (pFeat != null)
                {
                    pFeatureBuffer = trgFC.CreateFeatureBuffer();
                    pFeatureBuffer.Shape = pFeat.ShapeCopy;
                    pInsertCursor.InsertFeature(pFeatureBuffer);
                    pFeat = pFCursor.NextFeature();
                }
                // Releases the insert cursor's COM object once every row has been inserted.
                if (System.Runtime.InteropServices.Marshal.IsComObject(pInsertCursor)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pInsertCursor);
                return true;

            }
            catch (Exception ExceptionObj)
            {
                LogHelper.Error.Append(ExceptionObj);
                return false;
            }
        }
    }
}
