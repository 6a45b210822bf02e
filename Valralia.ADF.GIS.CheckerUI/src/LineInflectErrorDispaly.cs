/*
 * Marks a checker error about a line's bends on an AxMapControl and zooms the view to it. Dispaly
 * looks up the flagged feature by OID and draws its shape. It then draws each point carried in the
 * error's ExtendedAttribute as an IList<IPoint> and joins those points into a polyline that is
 * used only to choose the new extent. If there is no feature and no non-empty point list, it shows
 * a message and stops.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    class LineInflectErrorDispaly
    {
        private AxMapControl m_MapControl;

        public LineInflectErrorDispaly(AxMapControl pMapControl)
        {
            m_MapControl = pMapControl;
        }
        //定位出错的图层
        public void Dispaly(IFeatureLayer featureLayer,CheckError currentError)
        {
            IFeatureClass pFeatureClass = featureLayer.FeatureClass;
            IFeature feature = null;
            try
            {
                // Any exception from the lookup is swallowed, so a missing row leaves feature
                // null.
                feature = pFeatureClass.GetFeature(currentError.ErrorFeatureOID);
            }
            catch
            {
            }
            if (null == feature)
            {
                // Without a feature, the method goes on only if there is a non-empty point list to
                // show.
                if (!(currentError.ExtendedAttribute is IList<IPoint> && ((IList<IPoint>)currentError.ExtendedAttribute).Count > 0))
                {
                    DevMessageUtil.ShowMessageDialog(@"要素不存在，无法定位要素！");
                    return;
                }
            }
            if (null != feature)
            {
                DrawElementHelper.AddGeometryToMap(feature.ShapeCopy,
                   m_MapControl.ActiveView, true, false,
                   ErrorDisplayUtil.ErrorSymbol);
            }

            IList<IPoint> curPoints = currentError.ExtendedAttribute as IList<IPoint>;
            // If a feature was found but no point list was given, the shape is drawn but the view
            // is neither zoomed nor refreshed.
            if (curPoints == null) return;

            IPointCollection pPntCollection = new PolylineClass();//存放端点连线

            // Type.Missing is passed as the before and after arguments, so each point is appended
            // at the end.
            object obj = Type.Missing;
            //画出折线点
            for (int i = 0;i < curPoints.Count; i++)
            {
                DrawElementHelper.AddGeometryToMap(curPoints[i],
                  m_MapControl.ActiveView, false, false,
                  ErrorDisplayUtil.ErrorSymbol);
                pPntCollection.AddPoint(curPoints[i],ref obj,ref obj);
            }
            if (pPntCollection.PointCount > 1)
            {
                IPolyline pPolyline = pPntCollection as IPolyline;//用于扣减弯折线
                IEnvelope pPolylineEnvelope = pPolyline.Envelope;
                // A horizontal or vertical bend line has an envelope with zero width or zero
                // height, so the feature's extent is used instead when a feature exists.
                if ((pPolylineEnvelope.XMin == pPolylineEnvelope.XMax
                    || pPolylineEnvelope.YMin == pPolylineEnvelope.YMax) && null != feature)//若弯折线是竖线或者横线
                {
                    pPolylineEnvelope = feature.Extent;
                }
                // With asRatio true, the box is scaled by 1.5 about its centre, so a 100×40 box
                // becomes 150×60.
                pPolylineEnvelope.Expand(1.5, 1.5, true);
                m_MapControl.ActiveView.Extent = pPolylineEnvelope;
            }
            else
            {
                if (null != feature)
                {
                    IEnvelope pEnvelope = feature.Extent;
                    pEnvelope.Expand(1.5, 1.5, true);
                    m_MapControl.ActiveView.Extent = pEnvelope;
                }
                else
                {
                    // This branch is reached only when there is no feature, which leaves exactly
                    // one point in the list.
                    IPoint pPoint = pPntCollection.get_Point(0);
                    IGeometry geo = (IGeometry)pPoint;
                    // A point's envelope has zero size, so the +1 gives a pad of 1/6. For a point
                    // at (10,20), the box is 1/3 wide and becomes 0.5×0.5 after the 1.5 expansion.
                    double addWidth = (geo.Envelope.XMax + 1 - geo.Envelope.XMin) / 6;
                    double addHeight = (geo.Envelope.YMax + 1 - geo.Envelope.YMin) / 6;
                    double left = geo.Envelope.XMin - addWidth;
                    double right = geo.Envelope.XMax + addWidth;
                    double top = geo.Envelope.YMin - addHeight;
                    double bottom = geo.Envelope.YMax + addHeight;
                    IEnvelope pEnvelope = new EnvelopeClass();
                    pEnvelope.PutCoords(left, top, right, bottom);
                    pEnvelope.Expand(1.5, 1.5, true);
                    m_MapControl.ActiveView.Extent = pEnvelope;
                
                }
            }

            m_MapControl.ActiveView.Refresh();
        }

    }
}
