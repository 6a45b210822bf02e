/*
 * Map tool that turns a click into map coordinates and passes the point to subscribers of
 * OnSetAdjustPoint. OnCreate must run first so that the hook helper has a view. OnMouseDown then
 * converts the pixel position through the active view's display transformation.
 */
using System;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace Valralia.ADF.GIS.CheckerRules
{
    public class RasterAdjustTool : BaseTool
    {

        /// <summary>
        /// Signature for handlers that receive the clicked map point.
        /// </summary>
        public delegate void SetAdjustPointHandle(ESRI.ArcGIS.Geometry.IPoint pPoint);
       private  IHookHelper phookHelper =new HookHelperClass();
        public RasterAdjustTool()
        {
            try
            {

                m_cursor = Cursors.Cross;

            }
            catch
            {
            }

        }

        public override void OnCreate(object hook)
        {
           
            // Binding the hook here lets ActiveView resolve during later mouse events.
            phookHelper.Hook = hook;
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
          
        
            try
            {
                IPoint pPoint = new PointClass();
                pPoint.PutCoords(X, Y);
                // If the view is missing, the conversion returns null, and subscribers receive
                // null.
                IPoint pscreenPoint = GetMapCoordinatesFromScreenCoordinates(pPoint, phookHelper.ActiveView);
                if (OnSetAdjustPoint != null)
                {
                    OnSetAdjustPoint(pscreenPoint);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are discarded, so a failed click raises no event.
                ex.Message.ToString();
            }
        }

        public IPoint GetMapCoordinatesFromScreenCoordinates(IPoint screenPoint, IActiveView activeView)
        {
            if (null == screenPoint || screenPoint.IsEmpty || null == activeView) return null;

            IScreenDisplay screenDisplay = activeView.ScreenDisplay;
            IDisplayTransformation displayTransformation = screenDisplay.DisplayTransformation;
            // ToMapPoint takes whole pixels, so the coordinates are cast to int.
            return displayTransformation.ToMapPoint((int)screenPoint.X, (int)screenPoint.Y);
        }

        public event SetAdjustPointHandle OnSetAdjustPoint;
    }
}
