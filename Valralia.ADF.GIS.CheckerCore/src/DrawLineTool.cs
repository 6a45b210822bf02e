/*
 * Implements an ArcGIS map tool that lets the user sketch a polyline with the mouse and leaves it
 * on the map as a dashed graphic element. Left clicks add vertices to an INewLineFeedback rubber
 * band, and mouse moves drag its free end. A double-click stops the feedback, adds the resulting
 * polyline to the active view's graphics and raises the draw-finish event with the element and
 * geometry. The hook helper set in OnCreate supplies the active view and focus map to every step,
 * so OnCreate must run before any mouse handling. Escape cancels the sketch without creating
 * anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
namespace Valralia.ADF.GIS.CheckerCore
{
    public class DrawLineTool : BaseTool, IGwDrawMessageEvents
    {
        /// <summary>
        /// Last rubber-band position recorded by a mouse move. The finishing step measures the
        /// final segment to this point because OnDblClick passes no real coordinates.
        /// </summary>
        private IPoint _endPoint;
        private Color _shapeColor = Color.Red;
        private Color _textColor = Color.Black;
        /// <summary>
        /// Sum of segment lengths in map units for the current sketch, reset to zero whenever a new
        /// sketch starts.
        /// </summary>
        private double _totallength;
        IHookHelper _hookHelper = new HookHelperClass();
        private IPoint _lastPoint;
        /// <summary>
        /// Non-null exactly while a sketch is in progress; DrawLine and OnKeyUp use it as that
        /// flag.
        /// </summary>
        private INewLineFeedback _lineFeedback = null;
        private bool _clearOnDeactivate = false;
        private bool _clearAllElementsOnEnd = false;

        /// <summary>
        /// Created once, on the first finished line, from _shapeColor as it is at that moment, so
        /// later ShapeColor changes do not restyle new lines.
        /// </summary>
        private ISymbol _fillSymbol;
        IElement _TextElement;
        /// <summary>
        /// Holds only the most recently added line, so ClearAllSelfElements removes that one line
        /// and not earlier ones.
        /// </summary>
        IElement _ShapeElement;

        public DrawLineTool()
        {
            m_name = "DrawLineTool";
            m_caption = "绘制线";
            m_message = "绘制线";
            m_toolTip = "绘制线";
        }

        public Color ShapeColor
        {
            get { return _shapeColor; }
            set { _shapeColor = value; }
        }
        public Color TextColor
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

        public override void OnCreate(object hook)
        {
            _hookHelper.Hook = hook; 
        }
        public override void OnDblClick()
        {
            // Screen point (0,0) is passed only because DrawLine needs coordinates; the finishing
            // step uses _endPoint and the last vertex instead.
            DrawLine( 0, 0, 3);
        }
        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            // Only the left button (1) goes on to DrawLine; right and other buttons are ignored.
            switch (Button)
            {
                case 1: break;
                case 2: return;
                default: return;
            }
            DrawLine(X, Y, 1);
        }
        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            // Called for every move whatever the button; with no sketch in progress DrawLine
            // returns before touching the feedback.
            DrawLine(X, Y, 2);
        }
        public override void OnMouseUp(int Button, int Shift, int X, int Y)
        {
        }
        public override void OnKeyUp(int keyCode, int Shift)
        {
            // Stopping and dropping the feedback discards the sketch, so no element is added and
            // no event is raised.
            if (keyCode == Convert.ToInt32(Keys.Escape))
            {
                if (_lineFeedback != null)
                {
                    _lineFeedback.Stop();
                    _lineFeedback = null;
                }
            }
            base.OnKeyUp(keyCode, Shift);
        }

        public override bool Enabled
        {
            get
            {
                // The tool stays disabled until the hooked control has a focus map.
                if (_hookHelper.FocusMap == null) return false;
                return true;
            }
        }

        /// <summary>
        /// mouseAction selects the step: 1 adds a vertex, 2 moves the rubber band, 3 finishes. A move or
        /// finish with no sketch in progress does nothing.
        /// </summary>
        private void DrawLine( int x, int y, int mouseAction)
        {
            ILine pLine = new LineClass();
            double dblLength = 0;

            IPoint pPoint = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
            if (pPoint == null)
                return;

            // A left click with no sketch in progress starts a new sketch at that point and resets
            // the running length.
            if (mouseAction == 1 && _lineFeedback == null)
            {
                _totallength = 0;
                _lineFeedback = new NewLineFeedbackClass();
                _lineFeedback.Display = this._hookHelper.ActiveView.ScreenDisplay;
                _lineFeedback.Start(pPoint);
                _lastPoint = pPoint;
                return;
            }
            if (_lineFeedback == null)
                return;
            switch (mouseAction)
            {
                // Adds the segment from the previous vertex to this click to the total, e.g. last
                // vertex (0,0) and click (3,4) add 5.
                case 1:
                    pLine.PutCoords(_lastPoint, pPoint);
                    dblLength = pLine.Length;
                    _totallength += dblLength;
                    _lineFeedback.AddPoint(pPoint);
                    _lastPoint = pPoint;

                    return;
                case 2:
                    pLine.PutCoords(_lastPoint, pPoint);
                    dblLength = pLine.Length;

                    // A move only repositions the free end of the rubber band; it adds no vertex
                    // and does not change the total.
                    _lineFeedback.MoveTo(pPoint);
                    _endPoint = pPoint;

                    break;
                case 3:
                    // Closes the total with the segment from the last clicked vertex to the last
                    // mouse-move position.
                    pLine.PutCoords(_lastPoint, _endPoint);
                    _totallength += pLine.Length;

                    // Stop ends the rubber band and returns the polyline built from the vertices
                    // added so far.
                    IPolyline pPolyline = _lineFeedback.Stop();
                    //ADD GRAPHIC 

                    IElement pElement = null;
                    DrawElementOnActiveView(pPolyline, ref pElement);
                    if (pElement != null)
                    {
                        if (_drawElementFinish != null)
                        {
                            DrawElementEventArgs args = new DrawElementEventArgs();
                            args.Element = pElement;
                            args.ElementType = enumElementType.LineElement;
                            args.Geometry = pPolyline;
                            _drawElementFinish(args);
                        }
                    }
                    // Clearing the feedback ends the sketch, so the next left click starts a fresh
                    // line.
                    _lineFeedback = null;
                    _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
                    break;
            }
        }

        private void DrawElementOnActiveView(IGeometry geom, ref IElement pElement)
        {
            try
            {
                // An empty polyline yields no element; pElement is null and the caller skips the
                // event.
                if (geom.IsEmpty)
                {
                    pElement = null;
                    return;
                }
                if (_fillSymbol == null)
                {
                    _fillSymbol = ToolHelper.MakeNewSimpleLineSymbol(_shapeColor,1, esriSimpleLineStyle.esriSLSDash);
                }

                // A geometry whose envelope has zero width and zero height, such as a line of
                // repeated points, is not added, and pElement stays null.
                if (geom != null && (!geom.IsEmpty) && (geom.Envelope.Width != 0 || geom.Envelope.Height != 0))
                {
                    IActiveView p = _hookHelper.ActiveView;
                    _ShapeElement = ToolHelper.AddCreateElement2(geom, ref p, _fillSymbol);
                    IElementProperties pProperty = _ShapeElement as IElementProperties;
                    // Naming the element after the tool lets the graphics it creates be told apart
                    // by name.
                    pProperty.Name = this.Name;
                    pElement = _ShapeElement;
                    _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, _ShapeElement, p.Extent);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; pElement may then still be null, so the caller
                // raises no event.
                LogHelper.Error.Append(ex);
            }
        }
        /// <summary>
        /// Builds a bold 12-point text symbol in the current _textColor, read each time it is
        /// called.
        /// </summary>
        private ITextSymbol GetDisplayTextSymbol()
        {
            ITextSymbol textSym = new TextSymbolClass();

            IRgbColor pColor = new RgbColorClass();
            pColor.Red = _textColor.R;
            pColor.Green = _textColor.G;
            pColor.Blue = _textColor.B;
            textSym.Color = pColor;

            stdole.IFontDisp font = new stdole.StdFontClass() as stdole.IFontDisp;
            font.Name = "宋体";
            font.Size = (decimal)12;
            font.Bold = true;

            textSym.Font = font;
            return textSym;
        }
        /// <summary>
        /// For a polyline the text is anchored at the line's to-point and put into the graphics
        /// container. For other geometry types the element is returned with no geometry and is not
        /// added.
        /// </summary>
        private IElement ShowText(string sText, IGeometry pGeo)
        {
            ITextElement pTextElement = new TextElementClass();
            pTextElement.Symbol = this.GetDisplayTextSymbol();
            pTextElement.Text = sText;
            if (pGeo.GeometryType == esriGeometryType.esriGeometryPolyline)
            {
                IPoint midPoint = new PointClass();
                (pGeo as IPolyline).QueryToPoint(midPoint);

                IElementProperties pPro = pTextElement as IElementProperties;
                if (pPro != null)
                {
                    pPro.Name = this.Name;
                }

                (pTextElement as IElement).Geometry = midPoint;
                IGraphicsContainer pGraphicsContainer = _hookHelper.ActiveView.GraphicsContainer;
                // Tries to update the element in place; if the container rejects that, the element
                // is added at the top instead.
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
        /// Removes the stored text and line elements and then redraws the foreground so they
        /// disappear at once.
        /// </summary>
        public void ClearAllSelfElements()
        {
            ClearElement(_TextElement);
            ClearElement(_ShapeElement);
            _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewForeground, null, null);
        }

        /// <summary>
        /// Names the element after the tool and adds it at the top of the active view's graphics;
        /// any failure is ignored.
        /// </summary>
        private void AddElement(IElement element)
        {
            IGraphicsContainer gc = (IGraphicsContainer)_hookHelper.ActiveView;
            if (element != null && gc != null)
            {
                try
                {
                    IElementProperties pPro = element as IElementProperties;
                    if (pPro != null)
                    {
                        pPro.Name = this.Name;
                    }

                    gc.AddElement(element, 0);
                }
                catch { }
            }
        }
        private void ClearElement(IElement element)
        {
            IGraphicsContainer gc = (IGraphicsContainer)_hookHelper.ActiveView;
            if (element != null && gc != null)
            {
                try
                {
                    // Errors such as deleting an element no longer in the container are ignored.
                    gc.DeleteElement(element);
                }
                catch { }
            }
        }

        #region IDrawMessageEvents 成员
        /// <summary>
        /// Backing delegate for the event; DrawLine checks it for null, so nothing is raised when
        /// there are no subscribers.
        /// </summary>
        private OnDrawElementFinishEventHandler _drawElementFinish;
        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent
        {
            add { _drawElementFinish += value; }
            remove { _drawElementFinish -= value; }
        }

        private OnSelectedFeatureEventHandler _selectedFeature;
        public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent
        {
            add { _selectedFeature += value; }
            remove { _selectedFeature -= value; }
        }
        #endregion
    }

}
