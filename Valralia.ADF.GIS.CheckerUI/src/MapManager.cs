/*
 * Wraps one ArcGIS map control with helpers for navigation, refreshing, clearing graphics and
 * selection, removing layers, and loading data the user picks. The control is held in m_MapControl
 * and is set through SetMapControl or the MapControl property. The navigation, refresh and layer
 * methods read that field directly rather than the property, so a control must be assigned before
 * they are called. Navigation tools and commands are created once, cached in fields, and bound
 * again to the current control on every call. MapAddData drives loading: OpenFiles shows a data
 * dialog and fills two lists with opened datasets, which MapAddData then wraps in layers and adds
 * to the map.
 */
using System;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using System.Windows.Forms;
using System.Collections;
using ESRI.ArcGIS.esriSystem;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.MIS.Core.Public.interfaces;
using System.Globalization;
using ESRI.ArcGIS.DataSourcesRaster;

namespace Valralia.ADF.GIS.CheckerUI
{
    public class MapManager
    {
        #region 属性
        System.Globalization.NumberFormatInfo nfi4 = Valralia.ADF.MIS.Utility.Core.ConvertUtil.GetNumFormatInfo(4);

        /// <summary>
        /// Backing field for the map control; only the MapControl getter creates a control when
        /// this is null, the other methods use the field as it stands.
        /// </summary>
        AxMapControl m_MapControl = null;
        /// <summary>
        /// 地图控件
        /// </summary>
        public AxMapControl MapControl
        {
            set { m_MapControl = value; }
            // Reading the property when no control was set creates a new, empty AxMapControl and
            // keeps it, so later reads return that same instance.
            get
            {
                if (m_MapControl == null)
                {
                    m_MapControl = new AxMapControl();
                }
                return m_MapControl;
            }
        }

        //查看工具栏
        ICommand pControlsMapFullExtentCommand;
        ICommand pControlsMapPanTool;
        ICommand pControlsMapZoomInTool;
        ICommand pControlsMapZoomOutTool;
        ICommand pControlsMapPreViewCommand;
        ICommand pControlsMapNextViewCommand;

        public Valralia.ADF.MIS.Core.Public.interfaces.ISimpleCallBack simAxisCallBack;
        public Valralia.ADF.MIS.Core.Public.interfaces.ISimpleCallBack simSelCallBack;

        /// <summary>
        /// 设置地图控件
        /// </summary>
        /// <param name="pMapCtl">地图控件</param>
        public void SetMapControl(AxMapControl pMapCtl)
        {
            try
            {
                // Replacing the control does not reset the cached tools, because each tool and
                // command method calls OnCreate again with the current control's Object before
                // using them.
                m_MapControl = pMapCtl;
            }
            catch
            {
            }
        }
        /// <summary>
        /// 地图默认工具
        /// </summary>
        internal void MapDefaultTool()
        {
            // With CurrentTool cleared, none of the cached tools receives mouse input from the
            // map.
            m_MapControl.CurrentTool = null;
        }
        /// <summary>
        /// 地图平移工具
        /// </summary>
        public void MapPanTool()
        {
            // The tool is built once and cached; OnCreate still runs on every call so it binds to
            // whichever control m_MapControl holds now. The zoom tools below follow the same
            // pattern.
            if (pControlsMapPanTool == null)
            {
                pControlsMapPanTool = new ControlsMapPanToolClass();
            }
            pControlsMapPanTool.OnCreate(m_MapControl.Object);
            // A tool stays active until CurrentTool is changed, unlike the commands below, which
            // act once through OnClick.
            m_MapControl.CurrentTool = (ITool)pControlsMapPanTool;
        }
        /// <summary>
        /// 地图缩小工具
        /// </summary>
        public void MapZoomOutTool()
        {
            if (pControlsMapZoomOutTool == null)
            {
                pControlsMapZoomOutTool = new ControlsMapZoomOutToolClass();
            }
            pControlsMapZoomOutTool.OnCreate(m_MapControl.Object);
            m_MapControl.CurrentTool = (ITool)pControlsMapZoomOutTool;
        }
        /// <summary>
        /// 地图放大工具
        /// </summary>
        public void MapZoomInTool()
        {
            if (pControlsMapZoomInTool == null)
            {
                pControlsMapZoomInTool = new ControlsMapZoomInToolClass();
            }
            pControlsMapZoomInTool.OnCreate(m_MapControl.Object);
            m_MapControl.CurrentTool = (ITool)pControlsMapZoomInTool;
        }
        /// <summary>
        /// 地图全图命令
        /// </summary>
        public void MapFullExtentCommand()
        {
            // Commands are cached like the tools but run at once: OnClick zooms the view to the
            // full extent of the map.
            if (pControlsMapFullExtentCommand == null)
            {
                pControlsMapFullExtentCommand = new ControlsMapFullExtentCommandClass();
            }
            pControlsMapFullExtentCommand.OnCreate(m_MapControl.Object);
            pControlsMapFullExtentCommand.OnClick();
        }

        /// <summary>
        /// 地图上一视图命令
        /// </summary>
        public void MapPreViewCommand()
        {
            if (pControlsMapPreViewCommand == null)
            {
                // Steps back through the control's extent history; MapNextViewCommand steps
                // forward through the same history.
                pControlsMapPreViewCommand = new ControlsMapZoomToLastExtentBackCommandClass();
            }
            pControlsMapPreViewCommand.OnCreate(m_MapControl.Object);
            pControlsMapPreViewCommand.OnClick();
        }
        /// <summary>
        /// 地图下一视图命令
        /// </summary>
        public void MapNextViewCommand()
        {
            if (pControlsMapNextViewCommand == null)
            {
                pControlsMapNextViewCommand = new ControlsMapZoomToLastExtentForwardCommandClass();
            }
            pControlsMapNextViewCommand.OnCreate(m_MapControl.Object);
            pControlsMapNextViewCommand.OnClick();
        }
        /// <summary>
        /// 地图刷新
        /// </summary>
        public void MapRefresh()
        {
            try
            {
                if (m_MapControl != null)
                {
                    // Redraws the whole active view; errors go to the error log and are not
                    // rethrown, so callers carry on after a failed refresh.
                    this.m_MapControl.ActiveView.Refresh();
                }
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }
        /// <summary>
        /// 地图清除图形
        /// </summary>
        public void MapClearGraphics()
        {
            try
            {
                if (m_MapControl != null)
                {
                    // Removes all graphic elements from the map's active graphics layer; the
                    // layers in the map are left in place.
                    IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)(this.m_MapControl.Map.ActiveGraphicsLayer);
                    pGraphicsContainer.DeleteAllElements();
                    this.m_MapControl.ActiveView.Refresh();
                }
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }
        /// <summary>
        /// 地图移除某一图层
        /// </summary>
        /// <param name="pLyr"></param>
        public void MapRemoveLayer(ILayer pLyr)
        {
            try
            {
                if (m_MapControl != null && pLyr != null)
                {
                    // Removes only the given layer and refreshes; nothing happens when either the
                    // control or the layer is null.
                    m_MapControl.Map.DeleteLayer(pLyr);
                    MapRefresh();
                }
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }
        /// <summary>
        /// 移除所有图层
        /// </summary>
        public void MapRemoveAllLayer()
        {
            if (m_MapControl != null)
            {
                // ClearLayers removes every layer from the map in one call before the view is
                // redrawn.
                m_MapControl.ClearLayers();
                MapRefresh();
            }
        }

        /// <summary>
        /// 清除地图选择
        /// </summary>
        public void MapClearSelection()
        {
            try
            {
                if (m_MapControl != null)
                {
                    // The selection phase is redrawn once while the old selection still exists and
                    // once after clearing it; null data and null envelope make each call cover the
                    // whole selection phase.
                    this.m_MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null); // 部分屏幕重绘
                    this.m_MapControl.Map.ClearSelection();
                    this.m_MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null); // 部分屏幕重绘
                }
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }
        public void MapZoomToLayer(ILayer pLyr)
        {
            try
            {
                // AreaOfInterest gives the layer's extent for zooming, so the view is fitted to
                // that layer and only the geography phase is redrawn; a null layer throws and is
                // logged.
                IEnvelope pEnvelope = pLyr.AreaOfInterest;
                m_MapControl.ActiveView.Extent = pEnvelope;
                m_MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (System.Exception e)
            {
                LogHelper.Error.Append(e);
            }
        }
        public void SetMapScale(System.Int64 scale)
        {
            // The long is converted to the double MapScale holds; for example 50000 makes the map
            // draw at 1:50000 before the view is redrawn.
            this.m_MapControl.Map.MapScale = scale;
            this.MapRefresh();
        }
        #endregion

        #region open dataset ,open raster dataset
        public void MapAddData()
        {
            try
            {
                // OpenFiles clears and refills both lists from the dialog; DoEvents then lets the
                // window repaint once the dialog has closed.
                OpenFiles();
                Application.DoEvents();
                IFeatureClass pFeaClass = null;
                IFeatureLayer pFeaLayer = null;
                IRasterDataset pRasterDataset = null;
                IRasterLayer pRasterLayer = null;
                IDataset pDataset = null;
                // Both lists are empty when the dialog was cancelled or nothing could be opened,
                // so no layers are added and the view is not refreshed.
                if (m_lstFeatureClass.Count < 1 && m_lstRasterDataset.Count < 1)
                {
                    return;
                }
                // Each feature class becomes a new feature layer named after its alias name, with
                // a progress message shown around its AddLayer call.
                for (int i = 0; i < m_lstFeatureClass.Count; i++)
                {
                    Application.DoEvents();
                    pFeaClass = (IFeatureClass)m_lstFeatureClass[i];
                    pFeaLayer = new FeatureLayerClass();
                    pFeaLayer.FeatureClass = pFeaClass;
                    pFeaLayer.Name = pFeaClass.AliasName;
                    ProgressBarUtil.StartProgressBar("正在加载数据:" + pFeaLayer.Name);
                    m_MapControl.AddLayer(pFeaLayer);
                    Application.DoEvents();
                    ProgressBarUtil.StopProgressBar();
                }
                // Raster datasets are added after all feature classes, each through a raster layer
                // created from the dataset and labelled in the progress message by its dataset
                // name.
                for (int i = 0; i < m_lstRasterDataset.Count; i++)
                {
                    Application.DoEvents();
                    pRasterDataset = (IRasterDataset)m_lstRasterDataset[i];
                    pDataset = (IDataset)pRasterDataset;

                    ProgressBarUtil.StartProgressBar("正在加载数据:" + pDataset.Name);
                    pRasterLayer = new RasterLayerClass();
                    pRasterLayer.CreateFromDataset(pRasterDataset);
                    m_MapControl.AddLayer(pRasterLayer);
                    Application.DoEvents();
                    ProgressBarUtil.StopProgressBar();
                }
                MapRefresh();
                ProgressBarUtil.StopProgressBar();
            }
            catch (System.Exception e)
            {
                // Stopping the progress bar here and after the loops closes it even when an
                // AddLayer call throws between a start and its stop.
                ProgressBarUtil.StopProgressBar();
                LogHelper.Error.Append(e);
            }
        }

        /// <summary>
        /// Filled by OpenFiles and read by MapAddData; one holds opened IFeatureClass objects and
        /// the other IRasterDataset objects, and both are cleared at the start of every OpenFiles
        /// call.
        /// </summary>
        ArrayList m_lstFeatureClass = new ArrayList();
        ArrayList m_lstRasterDataset = new ArrayList();
        private void OpenFiles()
        {
            try
            {
                // Clearing first means a cancelled or empty selection leaves both lists empty,
                // which MapAddData treats as nothing to add.
                m_lstRasterDataset.Clear();
                m_lstFeatureClass.Clear();
                Valralia.ADF.GIS.OpenDataDialog.GwOpenDataDialog pGwOpenDataDialog = new Valralia.ADF.GIS.OpenDataDialog.GwOpenDataDialog();
                // Only DGN, DWG and shapefile filters are offered, and several items may be chosen
                // at once.
                pGwOpenDataDialog.AddFilter(Valralia.ADF.GIS.OpenDataDialog.enumFilter.ALL_DGN);
                pGwOpenDataDialog.AddFilter(Valralia.ADF.GIS.OpenDataDialog.enumFilter.ALL_DWG);
                pGwOpenDataDialog.AddFilter(Valralia.ADF.GIS.OpenDataDialog.enumFilter.ALL_SHP);
                pGwOpenDataDialog.Title = "选择数据";
                pGwOpenDataDialog.AllowMultiSelect = true;
                pGwOpenDataDialog.RestoreLocation = true;
                Valralia.ADF.GIS.OpenDataDialog.IGWObjectArray pGwObjectAry = null;

                if (pGwOpenDataDialog.ShowDialog() == DialogResult.OK)
                {
                    pGwObjectAry = pGwOpenDataDialog.Selection;
                }
                // Selection is read only when the user confirms with OK, so Cancel leaves the
                // array null and the method returns here.
                if (pGwObjectAry == null || pGwObjectAry.Count == 0)
                {
                    return;
                }

                Valralia.ADF.GIS.OpenDataDialog.IGWObject pObj = null;
                IName pName = null;
                IDatasetName pDsName = null;
                IFeatureClass pFeaCls = null;
                
                IRasterDataset pRasterDataset = null;

                for (int i = 0; i < pGwObjectAry.Count; i++)
                {
                    pObj = pGwObjectAry[i];
                    // Feature classes are opened from their dataset names; selected items of any
                    // type other than feature class or raster dataset are skipped.
                    if (pObj.DatasetType == ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass)
                    {
                        pDsName = pObj.DatasetName;
                        pName = (IName)pDsName;
                        pFeaCls = (IFeatureClass)pName.Open();
                        this.m_lstFeatureClass.Add(pFeaCls);
                    }
                    else if (pObj.DatasetType == ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTRasterDataset)
                    {
                        pDsName = pObj.DatasetName;
                        pName = (IName)pDsName;
                        pRasterDataset = (IRasterDataset)pName.Open();
                        if (pRasterDataset == null)
                        {
                            // When opening through the name yields null, the raster is opened
                            // again from its file path.
                            pRasterDataset = OpenRasterDataset(pObj.FullName);
                        }
                        if (pRasterDataset == null)
                        {
                            // When both attempts give null the method returns at once, so later
                            // selections are not processed, while datasets already added stay in
                            // the lists.
                            return;
                        }
                        this.m_lstRasterDataset.Add(pRasterDataset);
                    }
                }
                
            }
            catch (System.Exception e)
            {
                // An exception while opening is logged, and the lists keep whatever was added
                // before it.
                LogHelper.Error.Append(e);
            }
        }
        /// <summary>
        /// 根据文件路径打开栅格数据集
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static IRasterDataset OpenRasterDataset(string filepath)
        {
            try
            {
                // The path is split into folder and file name, e.g. D:\maps\dem.tif gives folder
                // D:\maps and name dem.tif; the folder is opened as a raster workspace and the
                // file as a dataset inside it.
                string folder = System.IO.Path.GetDirectoryName(filepath);
                string filename = System.IO.Path.GetFileName(filepath);
                IWorkspaceFactory pWorkspaceFactory = new RasterWorkspaceFactoryClass();
                IRasterWorkspace pRasterWorkspace = (IRasterWorkspace)pWorkspaceFactory.OpenFromFile(folder, 0);
                IRasterDataset pRasterDataset = pRasterWorkspace.OpenRasterDataset(filename);
                return pRasterDataset;
            }
            catch (System.Exception e)
            {
                // On failure the message is shown to the user and null is returned, which
                // OpenFiles treats as a failed open.
                MessageBox.Show(e.Message);
                return null;
            }
        }
        #endregion open dataset ,open raster dataset

        #region 其他工具
        System.Windows.Forms.Form parentForm;
        /// <summary>
        /// 设置工具的所有者
        /// </summary>
        /// <param name="owner"></param>
        public void SetToolOwnerForm(System.Windows.Forms.Form owner)
        {
            this.parentForm = owner;
        }
        #endregion
    }
}
