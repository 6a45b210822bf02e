/*
 * A map tool that draws a straight dashed line from one click to a second click and adds it to the
 * active view's graphics. The mouse and key handlers all call DrawLine, whose mouseAction code
 * selects start, track or finish. The running INewLineFeedback in _lineFeedback marks a line in
 * progress, while _lastPoint and _endPoint hold the start and the latest cursor position. On
 * finish, DrawElementOnActiveView turns the feedback's polyline into a graphic element and
 * subscribers to OnDrawElemntFinishEvent receive it. OnCreate must run first, since every drawing
 * step reads the active view from the hook helper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using System.Drawing;
using ESRI.ArcGIS.ADF.BaseClasses;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class DrawLineByTwoPointTool : BaseTool, IGwDrawMessageEvents
    {
        /// <summary>
        /// Created at construction but empty until OnCreate sets Hook. ActiveView and FocusMap are
        /// read through it.
        /// </summary>
        private IHookHelper _hookHelper = new HookHelperClass(); //IHookHelper.Hook设置的值
        private Color _shapeColor = Color.Red;//绘制图形的颜色
        private Color _textColor = Color.Black;//绘制文本的颜色

        /// <summary>
        /// Map position of the last mouse move. The finish step ends the line here, not at the
        /// clicked position.
        /// </summary>
        private IPoint _endPoint;               //当前位置
        /// <summary>
        /// Running length in map units. It is reset when each line starts and grows when a vertex
        /// is added or the line is finished.
        /// </summary>
        private double _totallength;            //总长度
        /// <summary>
        /// Last fixed vertex, which is the start point until another vertex is added.
        /// </summary>
        private IPoint _lastPoint;
        /// <summary>
        /// Non-null only between a start and a finish or an Escape. Mouse down, Escape and finish
        /// all branch on it.
        /// </summary>
        private INewLineFeedback _lineFeedback;
        private bool _clearOnDeactivate;        //切换场景时是否清除绘制的要素
        private bool _clearAllElementsOnEnd;    //绘制要素完成后取消绘制动态时是否清除绘制的要素
        /// <summary>
        /// Built once, on the first drawn element, from the ShapeColor at that moment. Later colour
        /// changes do not affect it.
        /// </summary>
        private ISymbol _fillSymbol;                //绘制几何图形所用的符号
        private IElement _TextElement;              //绘制的文本元素
        /// <summary>
        /// Holds only the most recently drawn line, so ClearAllSelfElements removes that one and
        /// not earlier lines.
        /// </summary>
        private IElement _ShapeElement;             //绘制的图元元素

	    #region DrawElementFinish Event
        private OnDrawElementFinishEventHandler OnDrawElemntFinishEventEvent;
        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent
		{
			add
			{
                // Explicit accessors keep subscribers in the private delegate field, which
                // DrawLine invokes directly.
                OnDrawElemntFinishEventEvent = (OnDrawElementFinishEventHandler)Delegate.Combine(OnDrawElemntFinishEventEvent, value);
			}
			remove
			{
                OnDrawElemntFinishEventEvent = (OnDrawElementFinishEventHandler)Delegate.Remove(OnDrawElemntFinishEventEvent, value);
			}
		}
		#endregion

        #region OnSelectedFeature Event
        private OnSelectedFeatureEventHandler OnSelFeatureEvent;

        public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent
        {
            add
            {
                OnSelFeatureEvent = (OnSelectedFeatureEventHandler)Delegate.Combine(OnSelFeatureEvent, value);
            }
            remove
            {
                OnSelFeatureEvent = (OnSelectedFeatureEventHandler)Delegate.Remove(OnSelFeatureEvent, value);
            }
        }
        #endregion
        public DrawLineByTwoPointTool()
        {
            m_name = "DrawLineByTwoPointTool";       //唯一的标示符
            m_caption = "根据起始点绘制线";           //用于工具菜单
            m_message = "根据起始点绘制线";           //工作提示栏
            m_toolTip = "根据起始点绘制线";           //工具提示
        }

        #region Public Property Define
        public System.Drawing.Color ShapeColor
        {
            get { return _shapeColor; }
            set { _shapeColor = value; }
        }
        public System.Drawing.Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }
        public bool ClearOnDeactivate
        {
            get { return _clearOnDeactivate; }
            set { _clearOnDeactivate = value; }
        }
        public bool ClearAllElementsOnEnd
        {
            get { return _clearAllElementsOnEnd; }
            set { _clearAllElementsOnEnd = value; }
        }
        #endregion

        /// <summary>
        /// 初始鼠标事件
        /// </summary>
        /// <param name="hook"></param>
        public override void OnCreate(object hook)
        {
            _hookHelper.Hook = hook;
        }

        /// <summary>
        ///  事件处理
        /// </summary>
        public override void OnDblClick()
        {
            // The coordinates 0,0 only serve DrawLine's null check. The finish step uses the
            // stored _endPoint, so a double-click ends the line at the last mouse-move position.
            // With no line in progress, nothing happens.
            DrawLine(0, 0, 3);
        }
        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            switch (Button)
            {
                // Only button code 1 is handled. The first click starts a line and the next one
                // finishes it, so a line drawn this way has two points.
                case 1:
                    {
                        if (_lineFeedback == null)
                        {
                            DrawLine(X, Y, 1);

                        }
                        else //绘制完毕
                        {
                            DrawLine(X, Y, 3);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 移动事件处理
        /// </summary>
        /// <param name="Button"></param>
        /// <param name="Shift"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            // Runs on every move. With no line in progress, DrawLine only converts the position
            // and returns.
            DrawLine(X, Y, 2);
        }
        public override void OnMouseUp(int Button, int Shift, int X, int Y)
        {
        }
        public override void OnKeyDown(int keyCode, int Shift)
        {
            // Escape drops the line in progress without creating an element, so the next click
            // starts a new line.
            if (keyCode == Convert.ToInt32(Keys.Escape) && _lineFeedback != null)
            {
                _lineFeedback.Stop();
                _lineFeedback = null;
            }
            base.OnKeyDown(keyCode, Shift);
        }
        public override bool Enabled
        {
            get
            {
                // The tool stays disabled until the hook provides a focus map.
                if (_hookHelper.FocusMap == null)
                {
                    return false;
                }
                return true;
            }
        }

        #region 私有方法
        /// <summary>
        /// Converts the pixel position to a map point, then acts on mouseAction using the state in
        /// _lineFeedback. The temporary ILine measures segment lengths in map units.
        /// </summary>
        private void DrawLine(int x, int y, int mouseAction)
        {
            ILine line = new LineClass();
            double length = 0;
            // Despite its name, this point is in map coordinates, converted from device pixels by
            // the display transformation.
            IPoint curScreenPoint = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            if (curScreenPoint == null)
                return;

            // mouseAction is 1 for a mouse down, 2 for a move and 3 for a finish.
            if (mouseAction == 1 && _lineFeedback == null)
            {
                // Starting resets the total and sets both _lastPoint and _endPoint to the click
                // point. A finish with no move in between therefore gives a zero-length line,
                // which DrawElementOnActiveView skips, so no event is raised.
                _totallength = 0;
                _lineFeedback = new NewLineFeedbackClass();
                _lineFeedback.Display = _hookHelper.ActiveView.ScreenDisplay;
                _lineFeedback.Start(curScreenPoint);
                _lastPoint = curScreenPoint;
                _endPoint = curScreenPoint;
            }
            else
                if (_lineFeedback != null)
                {
                    switch (mouseAction)
                    {
                        case 1: //按下  
                            {
                                // Fixes a vertex: the segment from the last vertex is added to
                                // _totallength and the click becomes the new last vertex. For
                                // example, going from (0,0) to (3,4) adds 5.
                                line.PutCoords(_lastPoint, curScreenPoint);
                                length = line.Length;
                                _totallength += length;
                                _lineFeedback.AddPoint(curScreenPoint);
                                _lastPoint = curScreenPoint;
                            }
                            break;

                        case 2: //移动
                            {
                                line.PutCoords(_lastPoint, curScreenPoint);
                                length = line.Length;
                                // Only the rubber-band end moves here; _totallength is not changed
                                // while tracking.
                                _lineFeedback.MoveTo(curScreenPoint);
                                _endPoint = curScreenPoint;
                            }
                            break;
                        case 3: //双击
                            {
                                // Uses _endPoint, not the click point. With start (0,0) and last
                                // move (6,8), the segment is 10 long and _totallength grows by 10.
                                line.PutCoords(_lastPoint, _endPoint);
                                _totallength += line.Length;
                                _lineFeedback.AddPoint(_endPoint);
                                // Stop ends the rubber band and returns the polyline. The feedback
                                // object is dropped below whatever the outcome.
                                IPolyline resultLine = _lineFeedback.Stop();
                                IElement impElement = null;
                                //显示图元
                                DrawElementOnActiveView(resultLine, ref impElement);

                                // No element exists for an empty or zero-size geometry, or after a
                                // logged drawing error. In those cases no event is raised.
                                if (impElement != null)
                                {
                                    if (OnDrawElemntFinishEventEvent != null)
                                    {
                                        DrawElementEventArgs e = new DrawElementEventArgs();
                                        e.Element = impElement;
                                        // Geometry carries the end point, not the drawn polyline.
                                        e.Geometry = _endPoint;
                                        e.ElementType = enumElementType.LineElement;
                                        OnDrawElemntFinishEventEvent(e);
                                    }
                                }

                                _lineFeedback = null;
                                // Redraws the graphics phase of the whole view once the feedback
                                // is gone.
                                _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                            }
                            break;
                    }
                }
        }

        /// <summary>
        /// 创建外扩矩形所需的信息
        /// </summary>
        /// <returns></returns>
        private PlanePositionPrecision AddPointInfo()
        {
            // Builds a precision record for the segment from _lastPoint to _endPoint. The
            // reference is the last vertex, the map point is the end point, and each error is
            // reference minus map. With last (3,4) and end (0,0): ErrorX is 3, ErrorY is 4, and
            // DistanceError is 5, rounded to six decimals.
            PlanePositionPrecision value = new PlanePositionPrecision();

            value.ReferenceX = _lastPoint.X;
            value.ReferenceY = _lastPoint.Y;
            value.MapX = _endPoint.X;
            value.MapY = _endPoint.Y;
            value.ErrorX = _lastPoint.X - _endPoint.X;
            value.ErrorY = _lastPoint.Y - _endPoint.Y;
            value.DistanceError = Math.Round(System.Math.Sqrt(((value.ErrorX) * (value.ErrorX)) + ((value.ErrorY) * (value.ErrorY))), 6);
            return value;
        }

        /// <summary>
        /// 添加图元到视图，同时返回当前加载的图元对象
        /// </summary>
        /// <param name="geom">图元</param>
        /// <param name="pElement">当前添加图元对象</param>
        private void DrawElementOnActiveView(IGeometry geom, ref IElement pElement)
        {
            try
            {
                // A null geom throws here. The catch below logs it, and pElement stays as passed
                // in.
                if (geom.IsEmpty == true)
                {
                    pElement = null;
                    return;
                }

                if (_fillSymbol == null)
                {
                    _fillSymbol = ToolHelper.MakeNewSimpleLineSymbol(_shapeColor, 1, esriSimpleLineStyle.esriSLSDash);
                }

                // A zero-size envelope, as for a zero-length line, adds no element and leaves
                // pElement as it was passed in.
                if (geom != null && geom.IsEmpty == false && (geom.Envelope.Width != 0 || geom.Envelope.Height != 0))
                {
                    IActiveView View = _hookHelper.ActiveView;
                    // The element is tagged with the tool's Name, as ShowText and AddElement also
                    // do. Then only the graphics phase within the current extent is redrawn.
                    _ShapeElement = ToolHelper.AddCreateElement2(geom, ref View, _fillSymbol);
                    IElementProperties elementPropertiesEx = _ShapeElement as IElementProperties;
                    elementPropertiesEx.Name = this.Name;
                    pElement = _ShapeElement;
                    _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, _ShapeElement, View.Extent);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 获取显示的文字符号
        /// </summary>
        /// <returns></returns>
        private ITextSymbol GetDisplayTextSymbol()
        {
            // Builds a bold 12-point text symbol in TextColor. Only red, green and blue are
            // copied, so the colour's alpha has no effect.
            ITextSymbol val = new TextSymbolClass();
            IRgbColor color = new RgbColorClass();
            color.Red = Convert.ToInt32(_textColor.R);
            color.Green = Convert.ToInt32(_textColor.G);
            color.Blue = Convert.ToInt32(_textColor.B);
            val.Color = color;
            stdole.IFontDisp font = new stdole.StdFont() as stdole.IFontDisp;
            font.Name = "宋体";
            font.Size = 12;
            font.Bold = true;
            val.Font = font;

            return val;
        }

        /// <summary>
        /// 根据提供的图元，在刷新的图像上添加文字
        /// </summary>
        /// <param name="sText"></param>
        /// <param name="pGeo"></param>
        /// <returns></returns>
        private IElement ShowText(string sText, IGeometry pGeo)
        {
            ITextElement pTextElement = new TextElementClass();
            pTextElement.Symbol = this.GetDisplayTextSymbol();
            pTextElement.Text = sText;

            // Only a polyline gets a position: the label is placed at the line's to-point and put
            // into the view's graphics. For any other geometry type, the element is returned
            // without geometry and is not added.
            if (pGeo.GeometryType == esriGeometryType.esriGeometryPolyline)
            {
                IPoint pPoint = new PointClass();
                (pGeo as IPolyline).QueryToPoint(pPoint);
                IElementProperties pElementProperty = pTextElement as IElementProperties;
                if (pElementProperty != null)
                {
                    pElementProperty.Name = this.Name;
                }
                (pTextElement as IElement).Geometry = pPoint;

                IGraphicsContainer pGraphicsContainer = _hookHelper.ActiveView.GraphicsContainer;
                // UpdateElement throws when the element is not yet in the container, and the catch
                // then adds it. Repeated calls with the same element therefore update it in place
                // instead of adding duplicates.
                try
                {
                    pGraphicsContainer.UpdateElement(pTextElement as IElement);
                }
                catch
                {
                    pGraphicsContainer.AddElement(pTextElement as IElement, 0);
                }
            }
            return pTextElement as IElement;
        }

        /// <summary>
        /// Deletes the tracked text and shape elements and redraws the graphics. The fields still
        /// reference the elements afterwards.
        /// </summary>
        public void ClearAllSelfElements()
        {
            ClearElement(_TextElement);
            ClearElement(_ShapeElement);
            _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        private void AddElement(IElement element)
        {
            // The active view is used as the graphics container. If it does not implement
            // IGraphicsContainer, nothing is added.
            IGraphicsContainer pGraphicsContainer = _hookHelper.ActiveView as IGraphicsContainer;

            if (element != null && pGraphicsContainer != null)
            {
                try
                {
                    IElementProperties pElementProperty = element as IElementProperties;

                    if (pElementProperty != null)
                    {
                        pElementProperty.Name = this.Name;
                    }
                    // The second argument is the zorder value, 0 here. Any failure while adding is
                    // ignored.
                    pGraphicsContainer.AddElement(element, 0);
                }
                catch
                {
                }
            }
        }

        private void ClearElement(IElement element)
        {
            IGraphicsContainer pGraphicsContainer = _hookHelper.ActiveView as IGraphicsContainer;
            if (element != null && pGraphicsContainer != null)
            {
                try
                {
                    // Deleting an element that is not in the container throws, and that exception
                    // is ignored. Clearing the same element twice therefore does nothing more.
                    pGraphicsContainer.DeleteElement(element);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
