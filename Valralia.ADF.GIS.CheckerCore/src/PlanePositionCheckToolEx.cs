/*
 * Implements a map tool that measures against a fixed ReferencePoint. On a left click it takes the
 * map position, snapped when snap mode is on and the snapping helper holds a feature. If that
 * position matches the reference point, it draws the point; otherwise it draws a dashed red line
 * from the reference point to the position. It then raises the draw-finish event with the geometry
 * and both points. Releasing Shift toggles snap mode and starts the shared SnappingToolHelper on
 * the focus map. OnCreate must run first so the hook helper has a view, and ReferencePoint must be
 * set before the first click.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using System.Drawing;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
        /// <summary>
    /// 平面位置精度检查工具。
    /// </summary>
    public class PlanePositionCheckToolEx : BaseTool, IGwDrawMessageEvents
    {

        /// <summary>
        /// Colour of the dashed line symbol that DrawElementOnActiveView builds for each drawn
        /// geometry.
        /// </summary>
        private Color _shapeColor = Color.Red;
        private List<IFeature> lstFeature = new List<IFeature>();
        private IHookHelper _hookHelper = new HookHelperClass();
        /// <summary>
        /// Starts false; only OnKeyUp changes it, and it decides whether clicks and mouse moves use
        /// snapping.
        /// </summary>
        private bool isSnapping;

        /// <summary>
        /// Read by OnMouseDown and GetPolyLine as the fixed start of every measurement.
        /// </summary>
        private PointInfo _referencePoint;

        public PointInfo ReferencePoint
        {
            get { return _referencePoint; }
            set { _referencePoint = value; }
        }

        public PlanePositionCheckToolEx()
        {
            m_name = "PlanePositionCheckToolEx";
            m_caption = "平面位置精度检查";
            m_message = "平面位置精度检查";
            m_toolTip = "平面位置精度检查";
        }
        public override void OnCreate(object hook)
        {
            // The hook supplies the ActiveView and FocusMap that every other handler reads through
            // _hookHelper.
            _hookHelper.Hook = hook;
        }
        public override void OnClick()
        {
        }
        public override void OnDblClick()
        {
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            // Only button 1 (the left button) is handled; other buttons neither draw nor refresh.
            if (Button != 1)
            {
                return;
            }

            IPoint pntMapXY = new PointClass();
            //捕捉模式
            if (isSnapping && SnappingToolHelper.CurrentSnappedFeature != null)
            {
                pntMapXY.X = SnappingToolHelper.SnappedPoint.X;
                pntMapXY.Y = SnappingToolHelper.SnappedPoint.Y;
            }
            else
            {
                // Without snapping, converts the screen pixel to map coordinates through the
                // view's display transformation.
                pntMapXY = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
            }

            PointInfo pnt = new PointInfo();
            pnt.X = pntMapXY.X;
            pnt.Y = pntMapXY.Y;

            IGeometry geomObject = null;

            // Rounds each absolute difference to six decimals before comparing it with zero. For
            // example, a difference of 0.0000004 rounds to 0 and counts as the same spot, so the
            // point is drawn. A difference of 0.0000006 rounds to 0.000001, so a line is drawn
            // instead.
            if (Math.Round(Math.Abs(pntMapXY.X - _referencePoint.X), 6) == 0 &&
                    Math.Round(Math.Abs(pntMapXY.Y - _referencePoint.Y), 6) == 0)
            {
                geomObject = pntMapXY;
            }
            else
            {
                geomObject = GetPolyLine(pntMapXY);
            }

            //绘制几何对象
            if (geomObject != null && !geomObject.IsEmpty)
            {

                // When nobody has subscribed to OnDrawElemntFinishEvent, the method returns here,
                // so nothing is drawn and the refresh below is skipped as well.
                if (this.da == null)
                {
                    return;
                }

                //几何对象绘制在地图上。
                DrawElementOnActiveView(geomObject);

                // Subscribers get the drawn geometry, the reference point and the clicked map
                // point, in map coordinates.
                DrawElementEventArgs args = new DrawElementEventArgs();
                args.Geometry = geomObject;
                args.ReferencePoint = _referencePoint;
                args.MapPoint = pnt;

                da(args);

            }

            // Redraws the graphics phase of the whole view; this also runs when the geometry was
            // empty and nothing was added.
            _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);

        }

        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            // In snap mode, passes every pointer position to SnappingToolHelper and runs a snap.
            // OnMouseDown later reads the helper's SnappedPoint, so that value comes from the last
            // mouse move.
            IPoint pntMapXY = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);

            //捕捉
            if (isSnapping)//捕捉模式
            {
                SnappingToolHelper.CurrentPoint = pntMapXY;
                SnappingToolHelper.IsUseInEdit = false;
                SnappingToolHelper.StartSnap();
                if (SnappingToolHelper.HasSnapped)//捕捉成功
                {
                    pntMapXY = SnappingToolHelper.SnappedPoint;
                }
            }
            else
            {
                pntMapXY.SpatialReference = _hookHelper.FocusMap.SpatialReference;
            }
        }

        public override void OnMouseUp(int Button, int Shift, int X, int Y)
        {
        }

        public override void OnKeyUp(int keyCode, int Shift)
        {
            // Acts on the release of Shift. Turning snap mode off only clears the flag. Turning it
            // on resets the helper to non-edit, highlighting and auto-snap with SnapLayers set to
            // null, then starts it on the focus map.
            if (keyCode == Convert.ToInt32(System.Windows.Forms.Keys.ShiftKey))//Shift按键
            {
                if (isSnapping)
                {
                    isSnapping = false;
                }
                else if (!isSnapping)
                {
                    isSnapping = true;
                    SnappingToolHelper.IsUseInEdit = false;
                    SnappingToolHelper.HighLightSnappedPoint = true;
                    SnappingToolHelper.IsAutoSnap = true;
                    SnappingToolHelper.SnapLayers = null;
                    SnappingToolHelper.InitSnap(_hookHelper.FocusMap);
                }
            }

            base.OnKeyUp(keyCode, Shift);

        }



        /// <summary>
        /// The tool is enabled only while the hook gives a focus map.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (_hookHelper.FocusMap == null)
                {
                    return false;
                }
                return true;

            }
        }

        #region //公共方法+++++++++++++



        /// <summary>
        /// 为几何对象符号化
        /// </summary>
        /// <param name="geom"></param>
        private void DrawElementOnActiveView(IGeometry geom)
        {
            // Any failure while building or adding the element is logged and swallowed, so a click
            // never throws from here.
            try
            {
                if (geom.IsEmpty)
                {
                    return;
                }

                // Uses a dashed line symbol of width 1 in _shapeColor, whether the geometry is a
                // line or a point.
                ISymbol symbol = ToolHelper.MakeNewSimpleLineSymbol(_shapeColor, 1, esriSimpleLineStyle.esriSLSDash);

                if (geom != null && !geom.IsEmpty && geom.Envelope.Width >= 0)
                {
                    IActiveView activeview = _hookHelper.ActiveView;
                    IElement element = ToolHelper.AddCreateElement2(geom, ref activeview, symbol);
                    IElementProperties elementProp = element as IElementProperties;
                    // Gives the element the tool's Name, which marks the graphics this tool added.
                    elementProp.Name = this.Name;
                    _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, element, activeview.Extent);//刷新地图上绘制的几何对象
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }


        }

        /// <summary>
        /// 建立从传入的点到定点之间的路线
        /// </summary>
        /// <param name="toPoint">目标点</param>
        /// <returns></returns>
        private IPolyline GetPolyLine(IPoint toPoint)
        {
            // Creates the polyline before the try block, so if setting its ends fails it comes
            // back empty and OnMouseDown skips drawing it.
            IPolyline polyline = new PolylineClass();
            try
            {
                IPoint fromPoint = new PointClass();
                // Only X and Y are taken from the PointInfo reference point to build the start
                // vertex.
                fromPoint.X = _referencePoint.X;
                fromPoint.Y = _referencePoint.Y;
                polyline.FromPoint = fromPoint;
                polyline.ToPoint = toPoint;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }

            return polyline;
        }


        #endregion

        #region IGwMeauEvents 成员

        /// <summary>
        /// 如果是菜单处理则传送一个当前绘制两个点的值到事件处理函数
        /// </summary>
        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent
        {
            // Handlers are kept in the private delegate da, which OnMouseDown invokes directly
            // after drawing.
            add { da += value; }
            remove { da -= value; }
        }

        public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent
        {
            // Handlers for this event are kept in the private delegate dc.
            add { dc += value; }
            remove { dc -= value; }
        }


        private OnDrawElementFinishEventHandler da;
        private OnSelectedFeatureEventHandler dc;
        #endregion
    }

}
