/*
 * Map tool that lets the user draw a polygon with clicks and then selects the map features inside
 * it, expecting exactly two point features. Mouse-down starts or extends the rubber-band polygon
 * held in _polyFeed, and mouse-move drags its loose vertex. Double-click closes the polygon, runs
 * the selection and, when the two points are found, raises the draw-finished event. The Shift key
 * and the shared GwSelEnvironment settings decide whether the new selection replaces, adds to or
 * toggles the existing one. _useFlag marks a polygon in progress, and Escape abandons it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.Core;


namespace Valralia.ADF.GIS.CheckerCore
{
    public class SelectFeaturesByPolygon : BaseTool, IGwDrawMessageEvents
    {
        private IMap _map;                            // 内存地图
        private IActiveView _activeView;              // 激活视图
        private INewPolygonFeedback _polyFeed;        // 多边形反馈
        private bool _addFlag;                        // 是否叠加标志
        private bool _useFlag;                        // 是否可用标志
        private bool _isShift;                        // 是否shift
        private IPoint _point;                        // 点
        private MapElementControlClass _mapElementControl;   // 辅助图形
        /// <summary>
        /// Sets the captions and cursor and creates the element helper. The helper receives its
        /// view only in OnCreate, so OnCreate must run before any drawing.
        /// </summary>
        public SelectFeaturesByPolygon()
        {
            m_caption = "多边形选择";
            m_category = "选择工具";
            m_message = "多边形选择";
            m_name = "SelectFeaturesByPolygon";
            m_toolTip = "多边形选择";
            m_cursor = ResourceBagUtil.CursorPolySel;
            _mapElementControl = new MapElementControlClass();
        }
        public override void OnCreate(object hook)
        {
            // Fills _map and _activeView from the hook; every mouse and double-click handler reads
            // them.
            HookUtil.GetMapAndView(hook, ref _map, ref _activeView);
            _mapElementControl.SetActiveView(ref _activeView);
            _polyFeed = new NewPolygonFeedbackClass();
        }
        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // The right button is ignored: it neither starts nor extends a polygon.
            if (button == 2)   // 右键返回
            {
                return;
            }
            // A shift value of 1 turns on XOR mode, which overrides add or new in OnDblClick.
            // Without Shift, add mode follows the shared setting.
            if (shift == 1) //shift键
            {
                _isShift = true;
                _addFlag = true;
            }
            else
            {
                _isShift = false;
                if (GwSelEnvironment.ValueOfCombinationMethodBeSet)//logic_or，就是添加
                {
                    _addFlag = true;
                }
                else
                {
                    _addFlag = false;
                }
            }
            IPoint point = _activeView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            // The first click starts the polygon at the point and binds it to the screen; later
            // clicks add vertices. The feedback is recreated here because Escape or an invalid
            // polygon sets it to null.
            if (!_useFlag)
            {
                _useFlag = true;
                if (_polyFeed == null)
                {
                    _polyFeed = new NewPolygonFeedbackClass();
                }
                _polyFeed.Start(point);
                _polyFeed.Display = _activeView.ScreenDisplay;
            }
            else
            {
                _polyFeed.AddPoint(point);
            }
        }
        public override void OnMouseMove(int button, int shift, int x, int y)
        {
            if (_useFlag)
            {
                // Keeps the latest cursor point so that the feedback draws its trailing edge to
                // it.
                _point = _activeView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
                _polyFeed.MoveTo(_point);
            }
        }

        public override void OnDblClick()
        {
            ISelectionEnvironment selenv = GwSelEnvironment.SelEnv;
            // The combination method is set on this copy rather than on GwSelEnvironment.SelEnv.
            ISelectionEnvironment selEnvTemp = new SelectionEnvironmentClass();
            selEnvTemp = GwSelEnvironment.CloneSelEnv(selenv, selEnvTemp);
            // In replace mode, the old selection is cleared, with a redraw of the selection phase
            // before and after the clear.
            if (!_addFlag)
            {
                _activeView.PartialRefresh( (esriViewDrawPhase.esriViewGeoSelection), null, null);
                _map.ClearSelection();
                _activeView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
            }
            if (_addFlag)//addFlag,为true则新选择结果与原选择结果进行或运算
            {
                selEnvTemp.CombinationMethod = esriSelectionResultEnum.esriSelectionResultAdd;
            }
            else//addFlag,为false则替换原始选择结果
            {
                selEnvTemp.CombinationMethod = esriSelectionResultEnum.esriSelectionResultNew;
            }
            // Shift takes precedence: with Shift held, _addFlag is true and Add is set first, then
            // replaced by XOR.
            if (_isShift)//加shift键则选择结果异或
            {
                selEnvTemp.CombinationMethod = esriSelectionResultEnum.esriSelectionResultXOR;
            }
            if (_useFlag)
            {
                IPolygon polygon = _polyFeed.Stop();
                _useFlag = false;
                // The polygon is rejected if it is null, empty or its envelope has zero width, for
                // example when every vertex lies on one vertical line. The feedback is dropped so
                // the next click starts afresh.
                if (polygon == null || polygon.IsEmpty || polygon.Envelope.Width == 0)
                {
                    DevMessageUtil.ShowMessageDialog("多边形无效！");
                    _polyFeed = null;
                }
                else
                {
                    try
                    {
                        if (polygon is ITopologicalOperator)
                        {
                            ITopologicalOperator topo = (ITopologicalOperator)polygon;
                            // Simplify makes the polygon topologically correct before it is used
                            // as the selection shape.
                            topo.Simplify();
                        }
                        _map.SelectByShape(polygon, selEnvTemp, false);

                        // SelectionCount counts selected features across all layers, including
                        // ones kept by Add or XOR mode, and it must be exactly 2; a count of 3,
                        // for example, shows the prompt.
                        if (_map.SelectionCount != 2)
                        {
                            DevMessageUtil.ShowMessageDialog("请选择参考点和图上点！");
                            _polyFeed = null;
                        }
                        else
                        {
                            List<IFeature> features = ToolHelper.GetFeatures(_map.FeatureSelection, esriGeometryType.esriGeometryPoint);
                            // Both selected features must be points. If not, the method returns
                            // here and skips the refresh, the outline drawing and the reset of the
                            // shared combination method below.
                            if (features.Count != 2)
                            {
                                DevMessageUtil.ShowMessageDialog("选择的要素不是参考点或图上点！");
                                return;
                            }
                            if (drawFinishEvent != null)
                            {
                                // The event arguments carry no data, so handlers must read the
                                // selection from the map.
                                DrawElementEventArgs eventArgs = new DrawElementEventArgs();
                                drawFinishEvent(eventArgs);
                            }
                        }
                        _activeView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
                        ((ISelectionEvents)_map).SelectionChanged();
                        // A ClearGraph value of 0 replaces earlier outlines with this polygon, and
                        // 1 adds it to them; any other value draws no outline. This runs whether
                        // or not two features were selected.
                        if (GwSelEnvironment.ClearGraph == 0)
                        {
                            _mapElementControl.ClearAllElements();
                            _mapElementControl.SetSymbol(DisplayUtil.AreaSelectSymbol);
                            _mapElementControl.AddElementToMap(polygon);
                        }
                        else if (GwSelEnvironment.ClearGraph == 1)
                        {
                            _mapElementControl.SetSymbol(DisplayUtil.AreaSelectSymbol);
                            _mapElementControl.AddElementToMap(polygon);
                        }
                        _activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                    }
                    catch (Exception er)
                    {
                        LogHelper.Error.Append(er);
                    }
                }

            }
            // Puts the shared combination method back to Add or New according to the shared
            // setting.
            if (GwSelEnvironment.ValueOfCombinationMethodBeSet)
            {
                GwSelEnvironment.SelEnv.CombinationMethod = esriSelectionResultEnum.esriSelectionResultAdd;
            }
            else
            {
                GwSelEnvironment.SelEnv.CombinationMethod = esriSelectionResultEnum.esriSelectionResultNew;
            }
        }


        public override void OnKeyUp(int keyCode, int shift)
        {
            // Escape abandons the polygon in progress; the next click starts a new one.
            if (keyCode == (int)System.Windows.Forms.Keys.Escape)
            {
                _polyFeed = null;
                _useFlag = false;
                _activeView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
            }
        }

        /// <summary>
        /// Always allows switching away. The drawing state is not reset here, so _useFlag can stay
        /// set.
        /// </summary>
        public override bool Deactivate()
        {
            return true;
        }


        #region IGwDrawMessageEvents 成员
        /// <summary>
        /// Backing delegate for the draw-finished event, invoked only from OnDblClick after two
        /// point features are selected; it is null when no handler is attached.
        /// </summary>
        private OnDrawElementFinishEventHandler drawFinishEvent = null;
        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent
        {
            add
            {
                drawFinishEvent += value;
            }
            remove
            {
                drawFinishEvent -= value;
            }
        }

        private OnSelectedFeatureEventHandler selectFeatureEvent = null;
        public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent
        {
            add
            {
                selectFeatureEvent += value;
            }
            remove
            {
                selectFeatureEvent -= value;
            }
        }


        #endregion
    }
}
