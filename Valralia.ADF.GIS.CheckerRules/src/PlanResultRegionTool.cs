/*
 * Map tool for placing picture-marker points on the map with the left mouse button, grouped under
 * a result type key. Each key has its own element collection and marker symbol, registered in the
 * constructor. PlanResultType selects which key new clicks go to and which collection is redrawn.
 * Each click converts the screen position to map coordinates, reprojects it when a check
 * projection is set, and stores a marker element. The map graphics are then rebuilt from that
 * key's collection alone. getElements returns the dictionary itself, so callers see and can change
 * the stored points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerRules
{
    public class PlanResultRegionTool : BaseTool
    {
        private IMapControl2 pMapcontrol;
        /// <summary>
        /// Keyed by result type. OnMouseDown indexes both this dictionary and errLocations with the
        /// same key, so every key must be registered in both.
        /// </summary>
        private Dictionary<string, IElementCollection2> _IElementCollection = new Dictionary<string, IElementCollection2>();

        private Dictionary<string, IPictureMarkerSymbol> errLocations = new Dictionary<string, IPictureMarkerSymbol>();

        private IHookHelper phookHelper = new HookHelperClass();
        /// <summary>
        /// Starts empty, which matches no registered key. Until PlanResultType is set to 基本农田分布图,
        /// the dictionary lookup in OnMouseDown throws and the catch swallows it, so no point is
        /// added.
        /// </summary>
        private string _PlanResultType = "";

        public PlanResultRegionTool()
        {
            try
            {
                //set cursor
                this.m_cursor = System.Windows.Forms.Cursors.Cross;
            }
            catch (Exception)
            {
            }

            // The key also serves as the bitmap file name that getSimpleMarkerSymbol loads.
            _IElementCollection.Add("基本农田分布图", new ElementCollectionClass());
            errLocations.Add("基本农田分布图", getSimpleMarkerSymbol("基本农田分布图"));
        }

        /// <summary>
        /// 按当前成果类型重新显示地图上的标绘点
        /// </summary>
        public void SetCurentErrorVisable(string obj)
        {
            RefreashMapByPlanResultType(_PlanResultType);
        }

        

        /// <summary>
        /// 在改工具的构造函数基础之后执行的
        /// </summary>
        /// <param name="hook"></param>
        public override void OnCreate(object hook)
        {
            // pMapcontrol and the hook helper's active view are set only here, so OnCreate must
            // run before any click or redraw. A hook that is not an IMapControl2 leaves
            // pMapcontrol null.
            this.phookHelper.Hook = hook;
            this.pMapcontrol = hook as IMapControl2;
        }


        /// <summary>
        /// 鼠标按下事件，在这里记录标绘的点
        /// </summary>
        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            try
            {
                // Button 1 is the left button; any other button adds nothing.
                if (Button != 1)
                {
                    return;
                }
                
                IPoint pPointScreen = new PointClass();
                pPointScreen.PutCoords(X, Y);
                IPoint pPointMap = this.GetMapCoordinatesFromScreenCoordinates(pPointScreen, this.phookHelper.ActiveView);

                // When a check projection is configured, the point is projected into it, so stored
                // markers are kept in that reference.
                if (ApplicationUtility.CheckPrjInfo != null)
                {
                    pPointMap.Project(ApplicationUtility.CheckPrjInfo);
                }
                IPictureMarkerSymbol pSimpleMarkerSymbol = errLocations[_PlanResultType];
                IMarkerElement pMarkerElement = new MarkerElementClass();
                (pMarkerElement as IElement).Geometry = pPointMap;
                pMarkerElement.Symbol = pSimpleMarkerSymbol;
                // Appended to the current type's collection, which is the store
                // RefreashMapByPlanResultType rebuilds the map graphics from.
                _IElementCollection[_PlanResultType].Add(pMarkerElement as IElement,0,0,esriAnnotationStatus.esriAnnoStatusUnplaced);
                RefreashMapByPlanResultType(_PlanResultType);
                pMapcontrol.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
            catch (Exception e0)
            {
                e0.Message.ToString();
            }
        }

        /// <summary>
        /// 清空地图图形后重新添加指定成果类型的标绘点
        /// </summary>
        public void RefreashMapByPlanResultType(string PlanResultType)
        {
            // Clears every graphic in the map, including ones this tool did not create, then
            // re-adds the key's elements in collection order. An unknown key leaves the graphics
            // untouched, but the view is still refreshed.
            IElementCollection2 _elementCollection = null;
            if (_IElementCollection.TryGetValue(PlanResultType, out _elementCollection))
            {
                (pMapcontrol.Map as IGraphicsContainer).DeleteAllElements();
                for (int i = 0; i < _elementCollection.Count; i++)
                {
                    IElement _element = null;
                    int groupIndex = 0;
                    int type = 0;
                    esriAnnotationStatus status = esriAnnotationStatus.esriAnnoStatusPlaced;
                    _elementCollection.QueryItem(i, out _element, out groupIndex, out type, out status);
                    if (_element != null)
                    {
                        (pMapcontrol.Map as IGraphicsContainer).AddElement(_element, 0);
                    }
                }
            }
            pMapcontrol.ActiveView.Refresh();
        }

        //通过屏幕坐标 得到地图的实际坐标
        public IPoint GetMapCoordinatesFromScreenCoordinates(IPoint screenPoint, IActiveView activeView)
        {
            // Returns null for missing input. Screen coordinates are truncated to whole pixels
            // before conversion, so 10.7 becomes 10.
            if (screenPoint == null || screenPoint.IsEmpty || activeView == null)
            {
                return null;
            }
            IScreenDisplay screenDisplay = activeView.ScreenDisplay;
            IDisplayTransformation displayTransformation = screenDisplay.DisplayTransformation;
            return displayTransformation.ToMapPoint((int)screenPoint.X, (int)screenPoint.Y);
        }

        public string PlanResultType
        {
            get
            {
                return _PlanResultType;
            }
            set
            {
                _PlanResultType = value;
            }
        }


        public Dictionary<string, IElementCollection2> getElements()
        {
            return _IElementCollection;
        }


        /// <summary>
        /// 创建RGB 颜色对象  RGB色
        /// </summary>
        private IRgbColor CreateRGBColor(byte myRed, byte myGreen, byte myBlue)
        {
            IRgbColor color = new RgbColorClass();
            color.Red = myRed;
            color.Green = myGreen;
            color.Blue = myBlue;
            color.UseWindowsDithering = true; //采用Windows的颜色绘制
            return color;
        }

        /// <summary>
        /// 按图片名称创建图片标记符号
        /// </summary>
        /// <returns>返回图片标记符号</returns>
        private IPictureMarkerSymbol getSimpleMarkerSymbol(string picturename)
        {
            IPictureMarkerSymbol _pSimpleMarkerSymbol = new PictureMarkerSymbolClass();
            
            // White pixels in the bitmap are drawn transparent.
            IRgbColor ct = new RgbColorClass();
            ct.Red = 255;
            ct.Green = 255;
            ct.Blue = 255;
            _pSimpleMarkerSymbol.BitmapTransparencyColor = ct;
            // The bitmap is read from Img\PlanResultRegionTool\<name>.bmp under the application
            // base directory. If the file is absent, the symbol is returned without a picture,
            // size or offsets.
            string path1 = AppDomain.CurrentDomain.BaseDirectory + @"Img\PlanResultRegionTool\" + picturename + ".bmp";
            if (File.Exists(path1))
            {
                _pSimpleMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureBitmap, 
                    path1);
                _pSimpleMarkerSymbol.Angle = 0;
                _pSimpleMarkerSymbol.Size = 16;
                _pSimpleMarkerSymbol.XOffset = 0;
                _pSimpleMarkerSymbol.YOffset = 0;
            }

            return _pSimpleMarkerSymbol;
        }
    }


}
