/*
 * Lets the user measure a plane position on the map by clicking two points. The first left click
 * starts a rubber-band line and stores its coordinates, mouse moves stretch the line, and the
 * second click ends it. Shift toggles snapping through SnappingToolHelper, whose last snapped
 * point and feature, set during mouse moves, replace the raw cursor position. On the second click
 * a subscriber to OnSelectedFeatureEvent may veto finishing. Otherwise the line is drawn as a red
 * graphic element, and OnDrawElemntFinishEvent receives the line, the first point and the snapped
 * feature's dot mark and coordinates; Escape cancels a line in progress.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    using System.Windows.Forms;
    using System.Drawing;

    using ESRI.ArcGIS.ADF;
    using ESRI.ArcGIS.ADF.BaseClasses;
    using ESRI.ArcGIS.ADF.CommonControls;

    using ESRI.ArcGIS.Controls;
    using ESRI.ArcGIS.DataSourcesGDB;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Display;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.DataSourcesRaster;

    using Valralia.ADF.GIS.DBEngine;
    using Valralia.ADF.MIS.Core;
    using Valralia.ADF.MIS.Utility;
    using Valralia.ADF.MIS.Utility.Log;
    using Valralia.ADF.GIS;
    using Valralia.ADF.GIS.Utility;
    using Valralia.ADF.GIS.Quality;
    
    using ESRI.ArcGIS.Carto;
    using ESRI.ArcGIS.esriSystem;

    using ESRI.ArcGIS.SystemUI;

    public class PlanePositionCheckTool : BaseTool, IGwDrawMessageEvents
    {
        #region 变量
        private IHookHelper _hookHelper = new HookHelperClass();
        private Color _shapeColor = Color.Red;//画图颜色
        /// <summary>
        /// Rubber-band line for the current measurement; created lazily on mouse down and set back
        /// to null when a line ends or is cancelled.
        /// </summary>
        private INewLineFeedback _lineFeedback;
        /// <summary>
        /// True between the first and second click, while a line is being drawn.
        /// </summary>
        private bool mouseFlag;
        /// <summary>
        /// Toggled by the Shift key; while true, click and move positions come from
        /// SnappingToolHelper.
        /// </summary>
        private bool isSnapping;
        /// <summary>
        /// Map coordinates of the first click, passed on as MapPoint when the line finishes.
        /// </summary>
        private PointInfo _mapPoint;
        List<IFeature> lstFeature = new List<IFeature>();
        #endregion

        public PlanePositionCheckTool()
        {
            m_name = "PlanePositionCheckTool";
            m_caption = "平面位置精度检查";
            m_message = "平面位置精度检查";
            m_toolTip = "平面位置精度检查";
        }
        #region 重载方法
        public override void OnCreate(object hook)
        {
            _hookHelper.Hook = hook;
        }

        public override void OnClick()
        {
            if (_lineFeedback != null)
            {
                // Activating the tool while a line exists redraws the feedback on the screen
                // display.
                _lineFeedback.Refresh(_hookHelper.ActiveView.ScreenDisplay.hDC);
                return;
            }
        }

        public override void OnDblClick()
        {
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            if (_lineFeedback == null)
            {
                _lineFeedback = new NewLineFeedbackClass();
                _lineFeedback.Display = _hookHelper.ActiveView.ScreenDisplay;
            }
            // Only the left button (value 1) places points; other buttons still leave the feedback
            // object created above.
            if (Button != 1)
                return;
            IPoint point = new PointClass();
            // The snapped point was found by StartSnap in the last OnMouseMove, so a click uses
            // the position shown while hovering.
            if (isSnapping && SnappingToolHelper.CurrentSnappedFeature != null)
            {
                point.X = SnappingToolHelper.SnappedPoint.X;
                point.Y = SnappingToolHelper.SnappedPoint.Y;
            }
            else
            {
                point = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
            }
            if (!mouseFlag)
            {
                _lineFeedback.Start(point);
                _mapPoint = new PointInfo() { X = point.X, Y = point.Y};
                mouseFlag = true;
                return;
            }
            else
            {
                PointInfo mapPoint = null;
                // A subscriber can veto the second click: when it returns false the method exits
                // with mouseFlag still true, so the line keeps following the mouse and a later
                // click retries.
                if (OnSelectedFeatureEvent != null)
                {
                    IFeature snappedFeature = isSnapping ? SnappingToolHelper.CurrentSnappedFeature : null;
                    if (snappedFeature != null)
                    {
                        // The callback gets an empty PointInfo when a feature is snapped and null
                        // otherwise.
                        mapPoint = new PointInfo();
                    }
                    bool blHasSelected = OnSelectedFeatureEvent(mapPoint, snappedFeature);
                    if (!blHasSelected)
                    {
                        return;
                    }
                }
            }
            // Reached on the second click when no subscriber vetoed it.
            mouseFlag = false;
            _lineFeedback.AddPoint(point);
            IGeometry geomery = _lineFeedback.Stop();
            if (geomery != null && !geomery.IsEmpty)
            {
                // Without a finish subscriber, nothing is drawn or reported.
                if (OnDrawElemntFinishEvent == null)
                {
                    return;
                }
                //画图元
                DrawElementOnActiveView(geomery);
                //获取细部点信息
                PointInfo refPoint = GetPointInfo(isSnapping ? SnappingToolHelper.CurrentSnappedFeature : null);

                DrawElementEventArgs e = new DrawElementEventArgs();
                e.Geometry = geomery;
                e.ReferencePoint = refPoint;
                e.MapPoint = _mapPoint;
                OnDrawElemntFinishEvent(e);
            }
            // Dropping the feedback makes the next mouse down start a fresh line.
            _lineFeedback = null;
            _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
        }

        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            //获取坐标
            IPoint point = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);

            if (isSnapping)
            {
                SnappingToolHelper.CurrentPoint = point;
                // Edit-mode snapping is switched off only while no line is in progress.
                if (!mouseFlag)
                {
                    SnappingToolHelper.IsUseInEdit = false;
                }
                SnappingToolHelper.StartSnap();
                if (SnappingToolHelper.HasSnapped)
                {
                    point = SnappingToolHelper.SnappedPoint;
                }
            }
            else
            {
                point.SpatialReference = _hookHelper.FocusMap.SpatialReference;
            }
            // Before the first click a move only updates snapping; the rubber band is not moved.
            if (!mouseFlag)
                return;
            _lineFeedback.MoveTo(point);
        }

        public override void OnMouseUp(int Button, int Shift, int X, int Y)
        {
        }

        public override void OnKeyUp(int keyCode, int Shift)
        {
            if (keyCode == Convert.ToInt32(Keys.Escape))
            {
                mouseFlag = false;
                if (_lineFeedback != null)
                {
                    _lineFeedback.Stop();
                    _lineFeedback = null;
                }
            }
            else if (keyCode == Convert.ToInt32(Keys.ShiftKey))
            {
                // Switching snapping on reinitialises the helper against the focus map, with
                // SnapLayers set to null, auto snapping on and the snapped point highlighted.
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

        public override bool Enabled
        {
            get
            {
                // The tool stays disabled until the hook supplies a focus map.
                if (_hookHelper.FocusMap == null)
                    return false;
                return true;
            }
        }
        #endregion
        
        #region 方法
        /// <summary>
        /// 画图元
        /// </summary>
        /// <param name="geom"></param>
        private void DrawElementOnActiveView(IGeometry geom)
        {
            try
            {
                if (geom.IsEmpty)
                {
                    return;
                }
                ISymbol pColor = ToolHelper.MakeNewSimpleLineSymbol(_shapeColor, 1, esriSimpleLineStyle.esriSLSSolid);
                // A line whose envelope has zero width and zero height adds no element; for
                // example, two clicks at the same map point (5,5) and (5,5) give a 0 by 0
                // envelope.
                if (geom != null && !geom.IsEmpty && (geom.Envelope.Width != 0 || geom.Envelope.Height != 0))
                {
                    IActiveView module = _hookHelper.ActiveView;
                    IElement pElement = ToolHelper.AddCreateElement2(geom, ref module, pColor);
                    IElementProperties pElEmentProp = pElement as IElementProperties;
                    // The element is named after the tool.
                    pElEmentProp.Name = this.Name;
                    _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, pElement, module.Extent);
                }
            }
            catch (Exception err)
            {
                // Errors are logged and not rethrown, so a drawing failure does not stop the
                // finish event from being raised.
                LogHelper.Error.Append(err);
            }
        }

        /// <summary>
        /// 获取细部点信息
        /// </summary>
        /// <returns></returns>
        private PointInfo GetPointInfo(IFeature feature)
        {
            PointInfo pointInfo = new PointInfo();
            // Without a snapped feature the caller gets an empty PointInfo.
            if (feature == null)
            {
                return pointInfo;
            }
            //点名
            string dotMark = string.Empty;
            int fieldIndex = feature.Fields.FindField(MemberConst.ATTR_DOTMARK);
            // If the layer has no dot mark field, DotMark stays an empty string.
            if (fieldIndex > -1)
            {
                dotMark = feature.get_Value(fieldIndex).ToString();
            }
            // Coordinates are read from the feature's shape taken as a point.
            IPoint point = feature.Shape as IPoint;
            pointInfo.DotMark = dotMark;
            pointInfo.X = point.X;
            pointInfo.Y = point.Y;

            return pointInfo;
        }
        #endregion
        #region 事件
        /// <summary>
        /// 描述添加、修改要素信息事件
        /// </summary>
        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent;

        /// <summary>
        /// 选中要素事件
        /// </summary>
        public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent;
        #endregion
    }
}
