/*
 * Keeps named sub-layers inside the map's basic graphics layer, which is cast to a composite
 * graphics layer, and lets callers add elements to them, empty them or delete them by name.
 * FindOrCreateGraphicsSubLayer is the shared entry point, and adding and clearing both go through
 * it, so they create the sub-layer on first use. After adding or clearing, only the map's graphics
 * draw phase is redrawn.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 图形图层辅助类
    /// </summary>
    public static class GraphicLayerHelper
    {
        /// <summary>
        /// 添加图形要素到分图形图层上
        /// </summary>
        /// <param name="map">map</param>
        /// <param name="SubLayerName">图形图层名字</param>
        /// <param name="element">元素</param>
        public static void AddGraphicElementByGraphicsSubLayer(IMap map, string SubLayerName, IElement element)
        {
            IGraphicsLayer pGraphicLayer = FindOrCreateGraphicsSubLayer(map, SubLayerName);
            IGraphicsContainer pGraphicsContainer = pGraphicLayer as IGraphicsContainer;
            // The refresh that follows covers only the graphics phase, so feature layers are not
            // redrawn.
            pGraphicsContainer.AddElement(element, 0);
            (map as IActiveView).PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        /// <summary>
        /// 如果存在则返回指定名称的子图形图层
        /// 不存在则创建返回
        /// </summary>
        /// <param name="map"></param>
        /// <param name="SubLayerName"></param>
        /// <returns></returns>
        public static IGraphicsLayer FindOrCreateGraphicsSubLayer(IMap map, string SubLayerName)
        {
            //获得所有子图层容器
            ICompositeGraphicsLayer pComGraphicLayer =
                map.BasicGraphicsLayer as ICompositeGraphicsLayer;
            IGraphicsLayer pGraphicLayer = null;
            
            //查找,不存在新建
            try
            {
                // Any exception from FindLayer is taken to mean the name is absent, and a
                // sub-layer with that name is added instead.
                pGraphicLayer = pComGraphicLayer.FindLayer(SubLayerName);

            }
            catch
            {
                pGraphicLayer = pComGraphicLayer.AddLayer(SubLayerName, null);

            }
            return pGraphicLayer;
        }

        public static bool ClearSubGraphicsLayer(IMap map, string SubLayerName)
        {
            // A missing sub-layer is created here, so the result is always true.
            IGraphicsLayer pGraphicLayer = FindOrCreateGraphicsSubLayer(map, SubLayerName);
            (pGraphicLayer as IGraphicsContainer).DeleteAllElements();
            (map as IActiveView).PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            return true;
        }

        public static void RemoveSubGraphicsLayer(IMap map, IGraphicsLayer pGLayer)
        {
            //获得所有子图层容器
            ICompositeGraphicsLayer pComGraphicLayer =
                map.BasicGraphicsLayer as ICompositeGraphicsLayer;
            // The layer is deleted by name, so pGLayer must also implement ILayer.
            pComGraphicLayer.DeleteLayer((pGLayer as ILayer).Name);
        }

        public static void RemoveSubGraphicsLayer(IMap map, string pGLayerName)
        {
            //获得所有子图层容器
            ICompositeGraphicsLayer pComGraphicLayer =
                map.BasicGraphicsLayer as ICompositeGraphicsLayer;
            pComGraphicLayer.DeleteLayer(pGLayerName);
        }
    }
}
