/*
 * Highlights a frame-precision check error on the map. It draws the erroneous feature's shape,
 * then draws the points carried in the error's extended attribute, and zooms the active view
 * around those points. The constructor stores the map control, and Dispaly uses that control's
 * ActiveView for both drawing and setting the extent.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    ///    实景影像误差错误指示者
    /// </summary>
    class PrecisionOfFrameErrorDisplay
    {
        /// <summary>
        /// Map control whose ActiveView receives every drawn graphic and the new extent. It is set
        /// once, by the constructor.
        /// </summary>
        private AxMapControl m_MapControl;
        /// <summary>
        ///      实景影像误差错误指示者
        /// </summary>
        /// <param name="pMapControl"></param>
        public PrecisionOfFrameErrorDisplay(AxMapControl pMapControl)
        {
            m_MapControl = pMapControl;
        }

        /// <summary>
        ///      直接内部调用使用，对错误要素进行高亮显示
        /// </summary>
        /// <param name="featureLayer">错误所在的图层</param>
        /// <param name="currentError">当前的要素错误</param>
        public void Dispaly(IFeatureLayer featureLayer, CheckError currentError)
        {
            IFeatureClass featureClass = featureLayer.FeatureClass;
            //获取错误图形
            IFeature currentErrorFeature = null;
            // Any failure while looking up the feature is swallowed, so the point display below
            // still runs.
            try
            {
                currentErrorFeature = featureClass.GetFeature(currentError.ErrorFeatureOID);
            }
            catch
            { }
            if (currentErrorFeature != null)
            {
                //绘制图形
                DrawElementHelper.AddGeometryToMap(currentErrorFeature.ShapeCopy, m_MapControl.ActiveView,
                   true, false, ErrorDisplayUtil.ErrorSymbol);
            }
            //因为框幅误差有两个点，所以这里做一点额外的处理，这时候扩展错误取出来应该是一个数组
            IList<IPoint> pointList = currentError.ExtendedAttribute as IList<IPoint>;
            // Without a point list, the view is neither zoomed nor refreshed here. Only the
            // feature shape, if one was found, has been drawn.
            if (pointList == null)
            {
                return;
            }
            // The points go into a polyline only so their combined envelope can be read
            // afterwards.
            IPointCollection pointCollect = new PolylineClass();
            object obj = Type.Missing;
            // With exactly two points, the first is drawn with the error symbol and the second
            // with the right symbol. Any other count draws every point with the error symbol.
            if (pointList.Count == 2)//显示误差框幅四角的位置
            {
                IPoint fromPoint = pointList[0];
                IPoint toPoint = pointList[1];
                DrawElementHelper.AddGeometryToMap(fromPoint, m_MapControl.ActiveView, false, false, ErrorDisplayUtil.ErrorSymbol);
                pointCollect.AddPoint(fromPoint, ref obj, ref obj);
                DrawElementHelper.AddGeometryToMap(toPoint, m_MapControl.ActiveView, false, false, ErrorDisplayUtil.RightSymbol);
                pointCollect.AddPoint(toPoint, ref obj, ref obj);
            }
            else
            {
                for (int i = 0; i < pointList.Count; i++)
                {
                    DrawElementHelper.AddGeometryToMap(pointList[i], m_MapControl.ActiveView, false, false, ErrorDisplayUtil.ErrorSymbol);
                    pointCollect.AddPoint(pointList[i], ref obj, ref obj);
                }
            }

            IPolyline polyline = pointCollect as IPolyline;
            //然后定位一下范围
            IEnvelope theEnvelop = polyline.Envelope;
            // As a ratio, this scales the envelope 1.5 times about its centre, so a 100 by 40
            // envelope becomes 150 by 60.
            theEnvelop.Expand(1.5, 1.5, true);
            m_MapControl.ActiveView.Extent = theEnvelop;
            // Redraws the view so the new graphics and extent become visible.
            m_MapControl.ActiveView.Refresh();
        }


    }
}
