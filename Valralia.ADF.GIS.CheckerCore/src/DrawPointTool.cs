/*
 * Lets a user drop a marker on the map: each mouse press turns the screen position into a map
 * point, and a double-click turns the last such point into a diamond marker in the active view's
 * graphics container. The two handlers share one field, _curPoint, so a double-click always marks
 * the point of the most recent press. After adding the marker the tool raises its draw-finished
 * event with the element and its geometry, then redraws the geography phase. ClearAllSelfElements
 * removes the elements the tool still holds references to.
 */
using System;
using System.Linq;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Controls;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    #region DrawPointTool

    /// <summary>
    /// Map tool that works only through _hookHelper, so OnCreate must run before any mouse handler,
    /// property or helper touches the view.
    /// </summary>
    public class DrawPointTool : BaseTool, IGwDrawMessageEvents
    {

        private bool _clearOnDeactivate;
        private bool _clearAllElementsOnEnd = false;
        /// <summary>
        /// Created with the tool but has no hook until OnCreate assigns one; until then ActiveView
        /// and FocusMap give the tool nothing to draw on.
        /// </summary>
        private IHookHelper _hookHelper = new HookHelperClass();
        private IElement _TextElement;
        private IElement _ShapeElement;
        private System.Drawing.Color _shapeColor = System.Drawing.Color.Red;
        private System.Drawing.Color _textColor = System.Drawing.Color.Black;
        private string _fileName = string.Empty;
        /// <summary>
        /// Written by OnMouseDown and read by OnDblClick; holds a single point, so each press
        /// replaces the one before it.
        /// </summary>
        private IPoint _curPoint;


        #region Constructor
        public DrawPointTool()
        {
            m_name = "DrawPointTool";
            m_caption = "绘制点符号";
            m_message = "绘制点符号";
            m_toolTip = "绘制点符号";
        }
        #endregion

        #region Properties
        public System.Drawing.Color ShapeColor
        {
            set { _shapeColor = value; }
            get { return _shapeColor; }
        }
        public System.Drawing.Color TextColor
        {
            set { _textColor = value; }
            get { return _textColor; }
        }

        public bool ClearOnDeactivate
        {
            get
            {
                return _clearOnDeactivate;
            }
            set
            {
                _clearOnDeactivate = value;
            }
        }

        public bool ClearAllElementsOnEnd
        {
            get
            {
                return _clearAllElementsOnEnd;
            }
            set
            {
                _clearAllElementsOnEnd = value;
            }
        }
        #endregion

        #region Overriden Class Methods

        public override void OnCreate(object hook)
        {
            _hookHelper.Hook = hook;
        }

        /// <summary>
        /// Builds the marker from _curPoint, adds it to the view, raises the finish event, then
        /// refreshes; any exception on this path is logged and the rest of the steps are skipped.
        /// </summary>
        public override void OnDblClick()
        {
            try
            {
                IMarkerElement pMarkerElement = new MarkerElement();
                IPoint tempPoint = _curPoint;
                // The symbol is fixed here as a red diamond of size 15 and does not read
                // ShapeColor.
                pMarkerElement.Symbol = (IMarkerSymbol)ToolHelper.MakeNewSimpleMarkerSymbol(System.Drawing.Color.Red, 15, esriSimpleMarkerStyle.esriSMSDiamond);
                IElement pEle = (IElement)pMarkerElement;
                pEle.Geometry = tempPoint;
                AddElement(pEle);
                // Only the most recent marker is remembered, so ClearAllSelfElements can delete
                // just that one; markers from earlier double-clicks stay in the container.
                _ShapeElement = pEle;
                // The event is raised only when at least one handler is subscribed, because
                // invoking a null delegate would throw.
                if (pEle != null && cs != null)
                {
                    DrawElementEventArgs arg = new DrawElementEventArgs();
                    arg.Element = pEle;
                    arg.ElementType = enumElementType.MarkerElement;
                    arg.Geometry = tempPoint;
                    cs(arg);
                }
                
                // Redrawing only the geography phase makes the new graphic visible without a full
                // refresh of the view.
                _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            try
            {
                // If ToMapPoint throws, the empty catch leaves this new, empty point in _curPoint,
                // and a later double-click places the marker at that point.
                _curPoint = new PointClass();
                IPoint pt = this._hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.
                    ToMapPoint(X, Y);
                _curPoint = pt;
            }
            catch
            {
            }
            // Runs whether or not the conversion succeeded.
            base.OnMouseDown(Button, Shift, X, Y);
        }

        public override bool Enabled
        {
            get
            {
                // With no focus map there is no view to draw in, so the tool is greyed out.
                if (_hookHelper.FocusMap == null)
                    return false;
                return true;
            }
        }

        #endregion

        #region Helper Class Methods
        /// <summary>
        /// Deletes the text and shape elements this tool holds references to, then refreshes the
        /// geography phase; a null reference or an element that is no longer in the container is
        /// skipped quietly by ClearElement.
        /// </summary>
        public void ClearAllSelfElements()
        {
            ClearElement(_TextElement);
            ClearElement(_ShapeElement);
            _hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
        }

        #endregion

        #region Private Class Methods
        private void AddElement(IElement element)
        {
            IGraphicsContainer container = (_hookHelper.ActiveView as IGraphicsContainer);
            if (element != null && container != null)
            {
                try
                {
                    IElementProperties ep = element as IElementProperties;
                    // Tags the element with the tool's Name, so graphics drawn by this tool can be
                    // picked out by name in the container.
                    if (ep != null)
                        ep.Name = base.Name;
                    // The second argument is the z-order passed to the container.
                    container.AddElement(element, 0);
                }
                catch { }
            }
        }
        private void ClearElement(IElement element)
        {
            // The cast gives null when the view is not a graphics container, and then nothing is
            // deleted.
            IGraphicsContainer container = (_hookHelper.ActiveView as IGraphicsContainer);
            if (element != null && container != null)
            {
                try
                {
                    container.DeleteElement(element);
                }
                catch { }
            }
        }

        #endregion

        #region IGwDrawMessageEvents 成员
        /// <summary>
        /// Backing delegate for OnDrawElemntFinishEvent; the public event's add and remove
        /// accessors only combine handlers into it and remove them from it.
        /// </summary>
        private event OnDrawElementFinishEventHandler cs;

        public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent
        {
            add
            {
                cs += value;
            }
            remove
            {
                cs -= value;
            }
        }


        private event OnSelectedFeatureEventHandler ct;
        public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent
        {
            add
            {
                ct += value;
            }
            remove
            {
                ct -= value;
            }
        }

        #endregion
    }
    #endregion
}
