/*
 * Finds check-error features and error markers on an ArcGIS map and moves the view to them. Public
 * entry points take a CheckError or location args and resolve the layer by data file name plus
 * layer name through GetExistLayerByName. They then select the error and related features with a
 * zoom, and finally draw a symbolised marker element and zoom to it. Static fields carry state
 * across calls: the active view used by the flash dialog handlers, the last marker that the
 * MapControl path deletes before drawing a new one, and lazily built symbols that InitSymbol hands
 * to SymbolElement through m_Symbol. Most entry points log exceptions and return, LocateFeature
 * shows them in a dialog, and LocateArtiCheckError rethrows them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using ESRI.ArcGIS.Controls;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// The fields are static, so every caller shares one active view, one error marker and one
    /// symbol set, and each locate call overwrites what the previous one left behind.
    /// </summary>
    public class LocationHelper
    {
        #region 私有字段

        /// <summary>
        /// Created on first use by LocateByErrorLocations and reused until the form reports it is
        /// no longer created; its two events are wired to the handlers further down.
        /// </summary>
        private static FlashIdSel fashIdSelDlg;//闪烁定位窗体

        /// <summary>
        /// Set by both LocateAutoCheckError overloads; the flash dialog handlers draw into and zoom
        /// this view, so they depend on one of those calls having run first.
        /// </summary>
        private static IActiveView m_ActiveView = null;//被检查地图的视图

        /// <summary>
        /// Marker last added by a LocateByErrLocation overload; the MapControl overload of
        /// LocateAutoCheckError deletes it through ClearElement before a new one replaces it.
        /// </summary>
        private static IElement errorElement = null;//当前错误定位元素

        /// <summary>
        /// 点选中符号
        /// </summary>
        private static ESRI.ArcGIS.Display.ISimpleMarkerSymbol MarkerSelectSymbol = null;

        /// <summary>
        /// 线选中符号
        /// </summary>
        private static ESRI.ArcGIS.Display.ISimpleLineSymbol LineSelectSymbol = null;

        /// <summary>
        /// 面选中符号
        /// </summary>
        private static ESRI.ArcGIS.Display.ISimpleFillSymbol AreaSelectSymbol = null;

        /// <summary>
        /// 标记选中符合
        /// </summary>
        private static ESRI.ArcGIS.Display.ISymbol m_Symbol = null;


        #endregion 私有字段

        #region 公有方法

        /// <summary>
        /// 接口方法--单个要素选中定位
        /// </summary>
        /// <param name="pMap">定位的地图</param>
        /// <param name="Oid">要素OID</param>
        /// <param name="layerName">图层名称</param>
        /// <param name="dataFileName">数据文件名称</param>
        public static void LocateFeature(IMap pMap,int Oid, string layerName, string dataFileName)
        {
            // Any failure in the lookup or the selection is shown to the user as a dialog with the
            // exception message, not logged.
            try
            {
                // The layer must already be in the map; unlike LocateArtiCheckError, this path
                // never loads it.
                ILayer existLayer= GetExistLayerByName(pMap, layerName, dataFileName);
                if (existLayer != null)
                {
                    // Turns the layer on so that the selection and zoom that follow can be seen.
                    existLayer.Visible = true;
                }
                else
                {
                    DevMessageUtil.ShowMessageDialog(string.Format("请加载对应的图层[{0}]!", layerName));
                    return;
                }
                if (existLayer is IFeatureLayer)
                {
                    IFeatureLayer pLayer = existLayer as IFeatureLayer;
                    // Clears the layer's previous selection, selects the feature with this OID and
                    // zooms to it.
                    Add2FeatureSelection(pLayer, Oid, pMap);
                }         
            }
            catch(Exception ex)
            {
                DevMessageUtil.ShowMessageDialog(ex.Message);
            }
        }

        /// <summary>
        /// 接口方法-根据CheckError定位不合法的数据集合可视化
        /// </summary>
        public static void LocateAutoCheckError(CheckError currentError, IMap pMap, CheckTask task)
        {
            // Order matters: the error feature is selected and zoomed first, then the related
            // features, then the marker. Each step sets the extent again, so the view ends on the
            // last step that ran.
            try
            {
                string dataFileName = currentError.CheckObjectFile;
                IFeatureLayer errorFeatureLayer = null;
                IActiveView pActiveView = pMap as IActiveView;
                // Saved for the flash dialog event handlers, which receive no map argument.
                m_ActiveView = pActiveView;
                //定位元素图层
                ILayer orgLyr = GetExistLayerByName(pMap, currentError.LayerName, dataFileName);
                if (orgLyr != null)
                {
                    orgLyr.Visible = true;
                }
                // Null when the layer was not found; Add2FeatureSelection then returns at once and
                // the later steps still run.
                errorFeatureLayer = orgLyr as IFeatureLayer;
                //关系图层
                ILayer relLyr = GetExistLayerByName(pMap, currentError.RelatedLayerName, dataFileName);
                //添加定位元素、相关元素至选择集，进行定位
                Add2FeatureSelection(errorFeatureLayer, currentError.ErrorOldOID, pMap);
                // This call adds to the selection without clearing it, so when both names resolve
                // to the same layer, the error feature and the related features stay selected
                // together.
                AddRelFeature2Selection(relLyr as IFeatureLayer, currentError, pMap);
                if (currentError.ErrorLocateInfo != null)
                {
                    //定位到错误位置
                    ISpatialReference referSpatialData = null;
                    // The marker is projected into the error layer's spatial reference, falling
                    // back to the related layer's; the reference stays null when neither layer was
                    // found.
                    if (errorFeatureLayer != null)
                    {
                        referSpatialData = (errorFeatureLayer.FeatureClass as IGeoDataset).SpatialReference;
                    }
                    else if (relLyr != null)
                    {
                        IFeatureLayer relFeatLayer = relLyr as IFeatureLayer;
                        referSpatialData = (relFeatLayer.FeatureClass as IGeoDataset).SpatialReference;
                    }
                    LocateByErrLocation(referSpatialData, currentError, pMap);
                }
                pActiveView.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 获得不合格要素
        /// </summary>
        /// <param name="currentError"></param>
        /// <param name="mapControl"></param>
        public static IFeature GetLocateFeature(CheckError currentError, MapControl mapControl)
        {
            // Reads the feature by ErrorFeatureOID, while the locate methods select by
            // ErrorOldOID.
            IFeature locateFeature = null;
            try
            {
                //获取中心点显示下的要素
                IMap pMap = mapControl.Map;
                string dataFileName = currentError.CheckObjectFile;
                ILayer orgLyr = GetExistLayerByName(pMap, currentError.LayerName, dataFileName);
                if (orgLyr != null)
                {
                    orgLyr.Visible = true;
                }
                // When the layer is missing, this cast gives null and the call throws; the catch
                // logs it and the method returns null.
                locateFeature = (orgLyr as IFeatureLayer).FeatureClass.GetFeature(currentError.ErrorFeatureOID);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return locateFeature;
        }

        /// <summary>
        /// 获得不合格要素
        /// </summary>
        /// <param name="currentError"></param>
        /// <param name="mapControl"></param>
        public static IFeature GetLocateFeatureByBSM(CheckError currentError, MapControl mapControl)
        {
            IFeature locateFeature = null;
            try
            {
                //获取中心点显示下的要素
                IMap pMap = mapControl.Map;
                string dataFileName = currentError.CheckObjectFile;
                ILayer orgLyr = GetExistLayerByName(pMap, currentError.LayerName, dataFileName);
                if (orgLyr != null)
                {
                    orgLyr.Visible = true;
                }
                IFeatureClass pFeatureCls = (orgLyr as IFeatureLayer).FeatureClass;
                IQueryFilter pTempQueryFilter = new QueryFilterClass();
                // The field name is quoted and the value inserted unquoted, so the value is
                // compared as a number; for ErrorFeatureBSM 1024 the clause reads "BSM"=1024.
                pTempQueryFilter.WhereClause = string.Format("\"BSM\"={0}", currentError.ErrorFeatureBSM);
                IFeatureCursor pFeatCur = pFeatureCls.Search(pTempQueryFilter, false);
                // Only the first matching row is returned; if none matches, NextFeature gives null
                // and so does the method.
                locateFeature = pFeatCur.NextFeature();
                // Releases the cursor right away; the feature already read is still returned.
                ComReleaser.ReleaseCOMObject(pFeatCur);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
            return locateFeature;
        }


        /// <summary>
        /// 接口方法-根据CheckError定位不合法的数据集合可视化
        /// </summary>
        public static void LocateAutoCheckError(CheckError currentError, MapControl mapControl, CheckTask task)
        {
            // Unlike the IMap overload, this one clears the map selection and the previous marker
            // first. It then builds a symbolised marker from the locate info and clears the
            // selection again at the end, so only the marker stays highlighted.
            try
            {
                IMap pMap = mapControl.Map;
                string dataFileName = currentError.CheckObjectFile;
                IFeatureLayer errorFeatureLayer = null;
                IActiveView pActiveView = pMap as IActiveView;
                m_ActiveView = pActiveView;
                //定位元素图层
                ILayer orgLyr = GetExistLayerByName(pMap, currentError.LayerName, dataFileName);
                if (orgLyr != null)
                {
                    orgLyr.Visible = true;
                }
                errorFeatureLayer = orgLyr as IFeatureLayer;
                //关系图层
                ILayer relLyr = GetExistLayerByName(pMap, currentError.RelatedLayerName, dataFileName);
                if (relLyr != null)
                {
                    relLyr.Visible = true;
                }
                //清除选择集
                pMap.ClearSelection();
                //加载错误图标触发的目标要素
                IGraphicsContainer graContainer = mapControl.ActiveView as IGraphicsContainer;
                // ClearElement must run before LocateByErrLocation assigns a new errorElement;
                // afterwards the old marker could no longer be reached to delete it.
                if (errorElement != null)
                {
                    ClearElement(mapControl.Map);
                }
                // Redraws so that the removed marker disappears before the zoom steps below.
                mapControl.ActiveView.Refresh();
                //添加定位元素、相关元素至选择集，进行定位
                Add2FeatureSelection(errorFeatureLayer, currentError.ErrorOldOID, pMap);
                // The related features are selected and zoomed here; like the error feature, this
                // selection serves only to set the extent and is cleared at the end.
                IFeatureLayer relFeatLayer = relLyr as IFeatureLayer;
                AddRelFeature2Selection(relFeatLayer, currentError, pMap);
                if (currentError.ErrorLocateInfo != null)
                {
                    //定位到错误位置
                    ISpatialReference referSpatialData = null;
                    if (errorFeatureLayer != null)
                    {
                        // Same fallback as the IMap overload: the error layer's reference first,
                        // then the related layer's, otherwise null.
                        referSpatialData = (errorFeatureLayer.FeatureClass as IGeoDataset).SpatialReference;
                    }
                    else if (relLyr != null)
                    {
                        relFeatLayer = relLyr as IFeatureLayer;
                        referSpatialData = (relFeatLayer.FeatureClass as IGeoDataset).SpatialReference;
                    }
                    // This overload assigns the marker's spatial reference rather than projecting
                    // it, and applies the final zoom or centring.
                    LocateByErrLocation(referSpatialData, currentError, mapControl);
                }
                // Drops the selections made above; the extent they set is kept unless the marker
                // step replaced it.
                pMap.ClearSelection();
                pActiveView.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 接口方法--定位日志检查结果异常信息（人工检查属性）
        /// </summary>
        /// <param name="args"></param>
        /// <param name="pMap"></param>
        public static void LocateArtiCheckError(CheckerUI.RunTime.ElementLocationArgs args, IMap pMap)
        {
            // Unlike the other locate paths, errors are rethrown, so the caller must handle them,
            // including the exception raised when no layer can be found.
            try
            {
                IActiveView pActiveView = pMap as IActiveView;
                string layerName = args.LocateInfo.LayerName;
                string dataFileName = args.LocateInfo.DataName;
                // If the layer is not in the map, it is opened by name from the current task's
                // DLGDataSource workspace and added as a new feature layer named after the class
                // alias.
                ILayer errorLayer = GetExistLayerByName(pMap, layerName, dataFileName);
                bool isBegined = false;
                if (errorLayer != null)
                {
                    errorLayer.Visible = true;
                    isBegined = true;
                }
                else
                {
                    CheckTask curTask = ApplicationUtility.CurrentRuntime.CurrentTask;
                    IWorkspace curWorkSpace = curTask.DataSource.DLGDataSource.Workspace;
                    IFeatureWorkspace curFeatureWs = null;
                    if (curWorkSpace != null)
                    {
                        // curFeatureWs stays null when there is no workspace; getErrorFeatureClass
                        // then returns null and the user sees the not-found message.
                        curFeatureWs = curWorkSpace as IFeatureWorkspace;

                    }
                    // An empty layer name skips loading, leaves isBegined false and leads to the
                    // exception below.
                    if (!string.IsNullOrEmpty(layerName))
                    {
                        IFeatureClass errorFeatureClass = getErrorFeatureClass(curFeatureWs, layerName);
                        if (errorFeatureClass == null)
                        {
                            DevMessageUtil.ShowMessageDialog(String.Format("没有找到错误图层[{0}]", layerName));
                            return;
                        }
                        else
                        {
                            IFeatureLayer pLyr = new FeatureLayerClass();
                            pLyr.FeatureClass = errorFeatureClass;
                            pLyr.Name = errorFeatureClass.AliasName;
                            errorLayer = pLyr;
                            pMap.AddLayer(errorLayer);
                            isBegined = true;
                        }
                    }

                }
                // isBegined is false here only when the layer was not in the map and the layer
                // name was empty.
                if (!isBegined)
                {
                    string message = string.Format("没有找到错误图层[{0}]", layerName);
                    throw new Exception(message);
                }
                if (args != null && pMap != null)
                {
                    CheckerCore.LoactionInfo locInfo = args.LocateInfo;
                    IGraphicsContainer pGraphicCon = pActiveView as IGraphicsContainer;
                    IElement ele = null;
                    ISpatialReference pSpatialSource = null;
                    ISpatialReference pSpatialReference = pMap.SpatialReference;
                    bool isNeedPro = false;
                    // For a collection, every element is added to the graphics container. Only the
                    // first element's spatial reference decides whether all of them are projected
                    // into the map's reference.
                    if (locInfo.ElementType == enumElementType.ElementCollection)
                    {
                        int type = 0;
                        for (int i = 0; i < locInfo.EleCollection.Count; i++)
                        {
                            locInfo.EleCollection.QueryItem(i, out ele, out type);
                            pGraphicCon.AddElement(ele, 0);
                            //对比地图空间参考和元素空间参考是否一致，如果不一致，对当前几何投影
                            if (i == 0)
                            {
                                pSpatialSource = ele.Geometry.SpatialReference;
                                // The flag computed for the first element is reused for every
                                // later element in the loop.
                                isNeedPro = CommonUtil.IsNeedProject(pSpatialSource, pSpatialReference);
                            }
                            if (isNeedPro)
                            {
                                ele.Geometry.Project(pSpatialReference);
                            }
                        }
                    }
                    else
                    {
                        // A single element is projected before it is added to the graphics
                        // container.
                        ele = locInfo.Element;
                        //用于定位的环境空间参考
                        pSpatialSource = ele.Geometry.SpatialReference;
                        isNeedPro = CommonUtil.IsNeedProject(pSpatialSource, pSpatialReference);
                        if (isNeedPro)
                        {
                            ele.Geometry.Project(pSpatialReference);
                        }
                        pGraphicCon.AddElement(ele, 0);
                    }
                    //定位坐标范围信息
                    IEnvelope pLocEnv = new EnvelopeClass();
                    // The locate extent's coordinates are in the elements' source reference, so
                    // the envelope is tagged with that reference and projected under the same
                    // flag. With an empty collection, pSpatialSource stays null and no projection
                    // happens.
                    pLocEnv.SpatialReference = pSpatialSource;
                    pLocEnv.PutCoords(locInfo.XMin, locInfo.YMin, locInfo.XMax, locInfo.YMax);
                    if (isNeedPro)
                    {
                        pLocEnv.Project(pSpatialReference);
                    }
                    // Zooms exactly to the stored extent with no margin, unlike the other locate
                    // paths.
                    pActiveView.Extent = pLocEnv;
                    pActiveView.Refresh();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取现有的图层
        /// </summary>
        /// <param name="pMap"></param>
        /// <param name="layerName"></param>
        /// <param name="dataFileName"></param>
        /// <returns></returns>
        public static ILayer GetExistLayerByName(IMap pMap, string layerName, string dataFileName)
        {
            try
            {
                ILayer tempLayer = null;
                IFeatureLayer tempFeatureLayer = null;
                IFeatureClass tempFeatureClass = null;
                IDataset dataset = null;
                // Only the file name without its extension is compared, so a data file city.mdb
                // matches any workspace whose path ends in CITY.mdb or city.gdb, whatever the
                // folder or letter case.
                string filename = Path.GetFileNameWithoutExtension(dataFileName);
                // Walks the map's top-level layers as returned by get_Layer and returns the first
                // layer that matches.
                for (int i = 0; i < pMap.LayerCount; i++)
                {
                    tempLayer = pMap.get_Layer(i);
                    if (tempLayer is IFeatureLayer)
                    {
                        tempFeatureLayer = tempLayer as IFeatureLayer;
                    }
                    if (tempFeatureLayer != null && tempFeatureLayer.FeatureClass != null)
                    {
                        tempFeatureClass = tempFeatureLayer.FeatureClass;
                        dataset = tempFeatureClass as IDataset;
                        if (Path.GetFileNameWithoutExtension(dataset.Workspace.PathName).ToUpper() == filename.ToUpper())
                        {
                            // Once the workspace matches, layerName may equal either the dataset
                            // name or the alias, ignoring case; for example, ROADS matches a class
                            // named roads.
                            if (dataset.Name.ToUpper() == layerName.ToUpper() ||
                                tempFeatureClass.AliasName.ToUpper() == layerName.ToUpper())
                            {
                                return tempLayer;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null name, is logged, and the method then
                // returns null as it does for no match.
                LogHelper.Error.Append(ex);
            }
            return null;
        }

        /// <summary>
        /// 按键盘上下左右键控制地图的移动
        /// </summary>
        /// <param name="pMap"></param>
        /// <param name="keyDirect"></param>
        public static void MoveMapEnvolpeByKey(IMap pMap, enumKeyDirection keyDirect)
        {
            try
            {
                // Does nothing when the map is missing or has no layers.
                if (pMap == null || pMap.LayerCount == 0)
                {
                    return;
                }
                IActiveView pActiveView = pMap as IActiveView;
                IEnvelope pEnv = pActiveView.Extent;
               // Pans by half the current height or width and keeps the scale; with an extent 1000
               // units tall, Up moves the view 500 units up.
               switch (keyDirect)
                {
                    case enumKeyDirection.Up://上箭头
                        pEnv.Offset(0, pEnv.Height * 0.5);
                        break;
                    case enumKeyDirection.Down://下箭头
                        pEnv.Offset(0, -pEnv.Height * 0.5);
                        break;
                    case enumKeyDirection.Left://左箭头
                        pEnv.Offset(-pEnv.Width * 0.5, 0);
                        break;
                    case enumKeyDirection.Right://右箭头
                        pEnv.Offset(pEnv.Width * 0.5, 0);
                        break;
                }
                // Assigning the extent back applies the shifted envelope to the view; a direction
                // not listed leaves the extent unchanged.
                pActiveView.Extent = pEnv;
                pActiveView.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 添加图层根据任务
        /// </summary>
        /// <param name="task"></param>
        public static void AddLayerByTask(CheckTask task)
        {
            try
            {
                // A null task returns without any work.
                if (task == null)
                {
                    return;
                }
                foreach (GwDataObject pGwDataObj in task.DataObjectLst)
                {
                    switch (pGwDataObj.CheckObjectType)
                    {
                        case EnumCheckObjectType.VectorType://数据源级
                            IWorkspace curWorkSpace = pGwDataObj.DataSourceLink.DLGDataSource.Workspace;
                            break;
                        case EnumCheckObjectType.RasterDOMType://要素类级
                            break;
                        case EnumCheckObjectType.TableType://属性表级
                            break;
                        case EnumCheckObjectType.RasterDEMType://记录级--入库检查结果表
                            break;
                        case EnumCheckObjectType.MetaDataTypeDLG://图层级
                            break;
                        case EnumCheckObjectType.MetaDataTypeDOM://表字段
                            break;
                        case EnumCheckObjectType.MetaDataTypeDEM://几何级
                            break;
                        case EnumCheckObjectType.MetaDataTypeDRG://属性
                            break;
                        case EnumCheckObjectType.CatalogType://检查工程所有数据源
                            break;
                        case EnumCheckObjectType.MateDataType://空间关系
                            break;
                        case EnumCheckObjectType.OtherDataType://记录之间的关系
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        private IRasterLayer GetRasterLayer()
        {
            return null;
        }

        #endregion 公有方法

        #region 私有方法

        /// <summary>
        /// 在工作空间中打开要素
        /// </summary>
        /// <param name="featureWorkspace"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        private static IFeatureClass getErrorFeatureClass(IFeatureWorkspace featureWorkspace, string layerName)
        {
            IFeatureClass errorFeatureClass = null;
            try
            {
                // Any failure to open the class, including a null workspace or an unknown name, is
                // swallowed and yields null, which the caller treats as not found.
                errorFeatureClass = featureWorkspace.OpenFeatureClass(layerName);
            }
            catch
            {
            }
            return errorFeatureClass;
        }


        /// <summary>
        /// 添加当前要素到选择集中
        /// </summary>
        /// <param name="pLayer"></param>
        /// <param name="featureOid"></param>
        /// <param name="pMap"></param>
        private static void Add2FeatureSelection(IFeatureLayer pLayer, int featureOid, IMap pMap)
        {
            try
            {
                // A null layer, as when the error layer is not in the map, leaves the selection
                // and the view untouched.
                if (pLayer == null)
                {
                    return;
                }
                IFeatureSelection pFeatSel = pLayer as IFeatureSelection;
                // Clears this layer's earlier selection so that only the error feature is
                // selected.
                pFeatSel.Clear();
                IFeature pFeat = pLayer.FeatureClass.GetFeature(featureOid);
                if (pFeat == null)
                {
                    return;
                }
                pFeatSel.Add(pFeat);
                IEnvelope env = pFeat.Shape.Envelope;
                // An empty shape is still selected but does not move the view.
                if (env.IsEmpty)
                {
                    return;
                }
                //将对面状、线状目标进行x，y方向分别扩大指定倍数，对点目标进行给定半径的缓冲区处理
                if (pFeat.Shape.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    // For a point, a 250-unit buffer gives a 500 by 500 envelope, re-centred on
                    // the point; a point at (1000, 2000) yields x 750 to 1250 and y 1750 to 2250.
                    IPoint aCenter = pFeat.Shape as IPoint;
                    ITopologicalOperator topoPointBuf = pFeat.Shape as ITopologicalOperator;
                    IGeometry bufferedGeometry = topoPointBuf.Buffer(250);
                    env = bufferedGeometry.Envelope;
                    env.CenterAt(aCenter);
                }
                else if (pFeat.Shape.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    IPolyline curLine = pFeat.ShapeCopy as IPolyline;
                    // A line shorter than 0.01 is framed by a buffer of twice its length: length
                    // 0.004 gives a buffer of 0.008, which widens its envelope by 0.008 on each
                    // side. Longer lines have their envelope doubled about its centre.
                    if (curLine.Length < 0.01)
                    {
                        ITopologicalOperator topoPointBuf = pFeat.ShapeCopy as ITopologicalOperator;
                        IGeometry bufferedGeometry = topoPointBuf.Buffer(2 * curLine.Length);
                        env = bufferedGeometry.Envelope;
                    }
                    else
                    {
                        env.Expand(2, 2, true);
                    }
                }
                else
                {
                    // Polygons and any other geometry type are doubled about the centre, so an
                    // envelope of 100 by 50 becomes 200 by 100.
                    env.Expand(2, 2, true);
                }
                // Then 0.0625 map units are added to each side, so an envelope 200 wide becomes
                // 200.125 wide.
                env.Expand(0.0625, 0.0625, false);
                IActiveView pActiveView = pMap as IActiveView;
                pActiveView.Extent = env;
                pActiveView.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 添加相关要素到选择集
        /// </summary>
        /// <param name="pLayer"></param>
        /// <param name="currentError"></param>
        /// <param name="pMap"></param>
        private static void AddRelFeature2Selection(IFeatureLayer pLayer, CheckError currentError, IMap pMap)
        {
            try
            {
                if (pLayer == null)
                {
                    return;
                }
                IFeatureSelection pFeatSel = pLayer as IFeatureSelection;
                string relatedFeatures = currentError.RelatedFeatures;
                if (string.IsNullOrEmpty(relatedFeatures))
                {
                    return;
                }
                // RelatedFeatures is a comma-separated list of OIDs; "12,0,45" selects 12 and 45
                // and skips 0 and any OID that has no feature. A non-numeric entry makes int.Parse
                // throw, the catch logs it, and features added before that entry stay selected.
                string[] featureOids = relatedFeatures.Split(new char[] { ',' });
                int oid = 0;
                // The features found are kept so that their shapes can be unioned for the zoom.
                List<IFeature> relEnvLst = new List<IFeature>();
                for (int i = 0; i < featureOids.Length; i++)
                {
                    oid = int.Parse(featureOids[i]);
                    if (oid != 0)
                    {
                        IFeature feat = pLayer.FeatureClass.GetFeature(oid);
                        if (feat != null)
                        {
                            pFeatSel.Add(feat);
                            relEnvLst.Add(feat);
                        }
                    }
                }
                IGeometry geo = null;
                ITopologicalOperator unionedPolygon = null;
                IFeature unitFeat = null;
                // Shapes are unioned one at a time into a single geometry, so that one extent
                // covers every related feature found.
                for (int i = 0; i < relEnvLst.Count; i++)
                {
                    unitFeat = relEnvLst[i];
                    if (i == 0)
                    {
                        geo = unitFeat.ShapeCopy;
                        unionedPolygon = geo as ITopologicalOperator;
                    }
                    else
                    {
                        geo = unionedPolygon.Union(unitFeat.ShapeCopy);
                        unionedPolygon = geo as ITopologicalOperator;
                    }
                }
                // If no listed feature was found, geo is still null, this line throws, and the
                // catch leaves the view where it was.
                IEnvelope env = geo.Envelope;
                if (env.IsEmpty)
                {
                    return;
                }
                // A point result gets a 200-unit buffer, which gives an envelope of 400 by 400
                // around it.
                if (geo.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    //选中要素为点b加200米的缓冲区
                    ITopologicalOperator topoPointBuf = geo as ITopologicalOperator;
                    IGeometry bufferedGeometry = topoPointBuf.Buffer(200);
                    env = bufferedGeometry.Envelope;
                }
                else
                {
                    // Other geometries have their envelope doubled in width and height about its
                    // centre.
                    env.Expand(2, 2, true);
                }
                IActiveView pActiveView = pMap as IActiveView;
                pActiveView.Extent = env;
                pActiveView.Refresh();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 根据检查结果的定位信息进行定位（不合格定位）
        /// </summary>
        /// <param name="pSrf"></param>
        /// <param name="currentError"></param>
        /// <param name="pMap"></param>
        private static void LocateByErrLocation(ISpatialReference pSrf, CheckError currentError, IMap pMap)
        {
            ISpatialReference smap = pMap.SpatialReference;
            IEnvelope pEnv = null;
            IMultipoint pMP = new MultipointClass();
            IActiveView pActiveView = pMap as IActiveView;
            if (currentError.ErrorLocateInfo != null)
            {
                // The locate element becomes the current marker; its geometry is projected into
                // pSrf, the layer's reference, and the element is added to the map's graphics.
                errorElement = currentError.ErrorLocateInfo.Element;
                errorElement.Geometry.Project(pSrf);
                AddElement(pMap, errorElement);
                pEnv = errorElement.Geometry.Envelope;
            }
            if (pEnv != null)
            {
                // Zooms exactly to the marker's envelope with no margin.
                pActiveView.Extent = pEnv;
                pActiveView.Refresh();
            }
        }

        /// <summary>
        /// 根据检查结果的定位信息进行定位（不合格定位）
        /// </summary>
        /// <param name="pSrf"></param>
        /// <param name="currentError"></param>
        /// <param name="mapControl"></param>
        private static void LocateByErrLocation(ISpatialReference pSrf, CheckError currentError, MapControl mapControl)
        {
            IMap pMap = mapControl.Map;
            ISpatialReference smap = pMap.SpatialReference;
            IEnvelope pEnv = null;
            IMultipoint pMP = new MultipointClass();
            IActiveView pActiveView = pMap as IActiveView;
            IPoint flashPt = new PointClass();
            if (currentError.ErrorLocateInfo != null)
            {
                IGeometry curGeometry = currentError.ErrorLocateInfo.Element.Geometry;
                // The geometry's spatial reference is assigned, not projected: the locate info's
                // own reference is used if it has one, otherwise the layer's reference pSrf is
                // assumed.
                if (currentError.ErrorLocateInfo.SpatialReference != null)
                {
                    curGeometry.SpatialReference = currentError.ErrorLocateInfo.SpatialReference;
                }
                else
                {
                    curGeometry.SpatialReference = pSrf;
                }
                // A new element of the matching kind wraps the geometry: a marker element for
                // points, a line element for polylines and a polygon element for polygons.
                if (curGeometry.GeometryType == esriGeometryType.esriGeometryPoint)
                {
                    errorElement = new MarkerElement();
                    errorElement.Geometry = curGeometry;
                }
                else if (curGeometry.GeometryType == esriGeometryType.esriGeometryPolyline)
                {
                    errorElement = new LineElement();
                    errorElement.Geometry = curGeometry;
                }
                else if (curGeometry.GeometryType == esriGeometryType.esriGeometryPolygon)
                {
                    errorElement = new PolygonElement();
                    errorElement.Geometry = curGeometry;
                }
                // InitSymbol must run first because it sets m_Symbol, which SymbolElement then
                // applies to the element.
                InitSymbol(errorElement.Geometry.GeometryType);
                SymbolElement(errorElement, m_Symbol);
                AddElement(pMap, errorElement);
                // A point is centred at the current scale and only the graphics phase is redrawn;
                // pEnv stays null and flashPt stays empty, so the block below does nothing more.
                if (errorElement.Geometry is IPoint)
                {
                    mapControl.CenterAt(errorElement.Geometry as IPoint);
                    mapControl.Refresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
                else
                {
                    // For lines and polygons, the envelope is kept for the zoom and its lower-left
                    // corner is kept as a fallback centre.
                    pEnv = errorElement.Geometry.Envelope;
                    flashPt.X = errorElement.Geometry.Envelope.XMin;
                    flashPt.Y = errorElement.Geometry.Envelope.YMin;
                }
            }
            // The height is rounded to six decimals. An envelope of 40 by 20 grows fourfold to 160
            // by 80 around its centre, while a flat one with height 0.0000004 rounds to 0 and the
            // view is centred on its lower-left corner instead.
            if (pEnv != null && Math.Round(pEnv.Height, 6) > 0)
            {
                pEnv.Expand(4, 4, true);
                pActiveView.Extent = pEnv;
                pActiveView.Refresh();
            }
            else if (!flashPt.IsEmpty)
            {
                mapControl.CenterAt(flashPt);
                pActiveView.Refresh();
            }
        }

        /// <summary>
        /// 定位元素的符号
        /// </summary>
        /// <param name="pType"></param>
        private static void InitSymbol(esriGeometryType pType)
        {
            // Each symbol is built once on first use and then reused, and m_Symbol points to the
            // one for the geometry family. Polygons and envelopes get a hollow fill outlined in
            // solid red of width 3; any type not listed leaves m_Symbol as the last symbol chosen.
            if (pType == esriGeometryType.esriGeometryPolygon || pType == esriGeometryType.esriGeometryEnvelope)
            {
                if (AreaSelectSymbol == null)
                {
                    AreaSelectSymbol = new ESRI.ArcGIS.Display.SimpleFillSymbolClass();
                    AreaSelectSymbol.Style = ESRI.ArcGIS.Display.esriSimpleFillStyle.esriSFSHollow;
                    AreaSelectSymbol.Color = SymbolUtil.GetColor(System.Drawing.Color.Yellow.R, System.Drawing.Color.Yellow.G, System.Drawing.Color.Yellow.B);
                    AreaSelectSymbol.Outline = MakeNewSimpleLineSymbol(System.Drawing.Color.Red, 3, ESRI.ArcGIS.Display.esriSimpleLineStyle.esriSLSSolid) as ESRI.ArcGIS.Display.ILineSymbol;
                }
                m_Symbol = AreaSelectSymbol as ESRI.ArcGIS.Display.ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryPolyline || pType == esriGeometryType.esriGeometryCircularArc)
            {
                // Polylines and circular arcs get a solid red line of width 10.
                if (LineSelectSymbol == null)
                {
                    LineSelectSymbol = new ESRI.ArcGIS.Display.SimpleLineSymbolClass();
                    LineSelectSymbol.Color = SymbolUtil.GetColor(System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    LineSelectSymbol.Width = 10;
                    LineSelectSymbol.Style = ESRI.ArcGIS.Display.esriSimpleLineStyle.esriSLSSolid;
                }
                m_Symbol = LineSelectSymbol as ESRI.ArcGIS.Display.ISymbol;
            }
            else if (pType == esriGeometryType.esriGeometryPoint || pType == esriGeometryType.esriGeometryMultipoint)
            {
                // Points and multipoints get a red X marker of size 10 with a red outline of width
                // 1.
                if (MarkerSelectSymbol == null)
                {
                    MarkerSelectSymbol = new ESRI.ArcGIS.Display.SimpleMarkerSymbolClass();
                    MarkerSelectSymbol.Color = SymbolUtil.GetColor(System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    MarkerSelectSymbol.Size = 10;
                    MarkerSelectSymbol.Outline = true;
                    MarkerSelectSymbol.OutlineSize = 1;
                    MarkerSelectSymbol.OutlineColor = SymbolUtil.GetColor(System.Drawing.Color.Red.R, System.Drawing.Color.Red.G, System.Drawing.Color.Red.B);
                    MarkerSelectSymbol.Style = ESRI.ArcGIS.Display.esriSimpleMarkerStyle.esriSMSX;
                }
                m_Symbol = MarkerSelectSymbol;
            }
        }

        /// <summary>
        /// Builds a simple line symbol from the RGB parts of a System.Drawing colour, a width and a
        /// style; here it serves as the outline of the polygon symbol.
        /// </summary>
        private static ESRI.ArcGIS.Display.ISymbol MakeNewSimpleLineSymbol(System.Drawing.Color color, int width, ESRI.ArcGIS.Display.esriSimpleLineStyle style)
        {
            ESRI.ArcGIS.Display.ISimpleLineSymbol pSimpleLineSym;
            pSimpleLineSym = new ESRI.ArcGIS.Display.SimpleLineSymbolClass();
            pSimpleLineSym.Width = width;
            pSimpleLineSym.Color = SymbolUtil.GetColor(color.R, color.G, color.B);
            pSimpleLineSym.Style = style;
            return pSimpleLineSym as ESRI.ArcGIS.Display.ISymbol;
        }

        /// <summary>
        /// Casts the element to the interface that matches its geometry and sets the symbol:
        /// envelopes and polygons take a fill symbol, polylines and circular arcs a line symbol,
        /// points and multipoints a marker symbol. Other geometry types are left without a symbol.
        /// </summary>
        private static void SymbolElement(IElement elem, ESRI.ArcGIS.Display.ISymbol sym)
        {
            ESRI.ArcGIS.Geometry.IGeometry geo = elem.Geometry;
            if (geo.GeometryType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryEnvelope)
            {
                IFillShapeElement fe = elem as IFillShapeElement;
                fe.Symbol = sym as ESRI.ArcGIS.Display.IFillSymbol;

            }
            else if (geo.GeometryType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolyline)
            {
                ILineElement le = elem as ILineElement;
                le.Symbol = sym as ESRI.ArcGIS.Display.ILineSymbol;

            }
            else if (geo.GeometryType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPolygon)
            {
                IFillShapeElement fe = elem as IFillShapeElement;
                fe.Symbol = sym as ESRI.ArcGIS.Display.IFillSymbol;
            }
            else if (geo.GeometryType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryCircularArc)
            {
                ILineElement le = elem as ILineElement;
                le.Symbol = sym as ESRI.ArcGIS.Display.ILineSymbol;
            }
            else if (geo.GeometryType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryMultipoint || geo.GeometryType == ESRI.ArcGIS.Geometry.esriGeometryType.esriGeometryPoint)
            {
                IMarkerElement me = elem as IMarkerElement;
                me.Symbol = sym as ESRI.ArcGIS.Display.IMarkerSymbol;
            }
        }

        /// <summary>
        /// 根据错误定位环境信息的Geometry信息进行闪烁定位
        /// </summary>
        /// <param name="pEnvelopLst"></param>
        private static void LocateByErrorLocations(List<IEnvelope> pEnvelopLst)
        {
            // A new dialog is created, and its events subscribed, only when none exists or the
            // previous one is no longer created, so the handlers are never attached twice to the
            // same form.
            if ((fashIdSelDlg == null) || !fashIdSelDlg.Created)
            {
                fashIdSelDlg = new FlashIdSel();

                fashIdSelDlg.SelFeatureOIDEvent += new OnSelFeatureOIDEventHandler(fashIdSelDlg_SelFeatureOIDEvent);
                fashIdSelDlg.SelErrorEnvelopeEvent += new OnSelErrorEnvelopeEventHandler(fashIdSelDlg_SelErrorEnvelopeEvent);
            }
            // Init receives the list on every call, so a reused dialog shows the new envelopes.
            fashIdSelDlg.Init(pEnvelopLst);
            fashIdSelDlg.Show();
        }

        /// <summary>
        /// 闪烁定位要素选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void fashIdSelDlg_SelErrorEnvelopeEvent(object sender, LocateEventArgs args)
        {
            try
            {
                // Draws the border of the chosen envelope into m_ActiveView, then doubles that
                // envelope about its centre and zooms to it. The envelope taken from args is
                // itself enlarged, and m_ActiveView must already have been set by
                // LocateAutoCheckError.
                IEnvelope pEnvelop = args.pEnvelope;
                if (pEnvelop != null)
                {
                    DrawElementHelper.DrawEnvelopBorder(pEnvelop, m_ActiveView, true, true);
                    pEnvelop.Expand(2, 2, true);
                    m_ActiveView.Extent = pEnvelop;
                    m_ActiveView.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 闪烁定位要素OID选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        static void fashIdSelDlg_SelFeatureOIDEvent(object sender, LocateEventArgs args)
        {
            try
            {
                IFeatureLayer pFeatLayer = args.FeatureLayer;
                IFeatureClass pFeatCls = args.FeatureLayer.FeatureClass;
                // Looks up the OID in the event's layer, draws a copy of its shape and zooms to
                // its envelope doubled about the centre; an OID with no feature does nothing.
                IFeature pFeat = pFeatCls.GetFeature(args.FeatureOID);
                if (pFeat != null)
                {
                    DrawElementHelper.AddGeometryToMap(pFeat.ShapeCopy, m_ActiveView, true, false, null);
                    IEnvelope pEnvelope = pFeat.Shape.Envelope;
                    pEnvelope.Expand(2, 2, true);
                    m_ActiveView.Extent = pEnvelope;
                    m_ActiveView.Refresh();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Gives the element a fixed name, adds it to the map's graphics container at z-order 0,
        /// and ignores any error raised by the add.
        /// </summary>
        private static void AddElement(IMap map, IElement element)
        {
            IGraphicsContainer gc = map as IGraphicsContainer;
            if (element != null && gc != null)
            {
                try
                {
                    IElementProperties ep = element as IElementProperties;
                    if (ep != null)
                    {
                        ep.Name = "errorElemet";
                    }
                    gc.AddElement(element, 0);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Deletes the stored marker from the map's graphics and ignores any error; the
        /// errorElement field itself keeps its value.
        /// </summary>
        private static void ClearElement(IMap map)
        {
            IGraphicsContainer gc = map as IGraphicsContainer;
            if ((errorElement != null) && (gc != null))
            {

                try
                {
                    gc.DeleteElement(errorElement);
                }
                catch
                {
                }
            }
        }

        #endregion 私有方法
    }
}
