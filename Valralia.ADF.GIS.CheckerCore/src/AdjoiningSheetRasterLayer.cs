/*
 * Holds one base raster map sheet together with its four adjoining sheets (left, right, top and
 * bottom), each paired with a sheet-number string, so a check can compare a sheet against its
 * neighbours. Every member is a plain get/set pair with no validation. Nothing links a layer to
 * its number, so the caller must set each pair and keep it consistent. Any member that is never
 * assigned stays null.
 */
using ESRI.ArcGIS.Carto;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class AdjoiningSheetRasterLayer
    {
        private IRasterLayer _baseMapLayer;//基本图层

        /// <summary>
        /// As far as this class is concerned, each neighbour is optional. Nothing here requires any
        /// of the four to be set, or checks that a layer really adjoins the base layer.
        /// </summary>
        private IRasterLayer _baseLeftMapLayer;// 基本图层左边图层
        private IRasterLayer _baseRightMapLayer;// 基本图层右边图层
        private IRasterLayer _baseTopMapLayer;// 基本图层上边图层
        private IRasterLayer _baseBottomMapLayer;// 基本图层下边图层

        /// <summary>
        /// Sheet numbers are stored exactly as given and are never parsed or checked, so an empty
        /// or mismatched number is kept as it is.
        /// </summary>
        private string _baseMapNum;//基本图层图幅号
        private string _baseLeftMapNum;// 基本图层左边图层图幅号
        private string _baseRightMapNum;// 基本图层右边图层图幅号
        private string _baseTopMapNum;// 基本图层上边图层图幅号
        private string _baseBottomMapNum;// 基本图层下边图层图幅号
        
        /// <summary>
        /// 基本图层
        /// </summary>
        public IRasterLayer BaseMapLayer
        {
            get { return _baseMapLayer; }
            set { _baseMapLayer = value; }
        }

        /// <summary>
        /// 基本图层左边图层
        /// </summary>
        public IRasterLayer BaseLeftMapLayer
        {
            get { return _baseLeftMapLayer; }
            set { _baseLeftMapLayer = value; }
        }

        /// <summary>
        /// 基本图层右边图层
        /// </summary>
        public IRasterLayer BaseRightMapLayer
        {
            get { return _baseRightMapLayer; }
            set { _baseRightMapLayer = value; }
        }

        /// <summary>
        /// 基本图层上边图层
        /// </summary>
        public IRasterLayer BaseTopMapLayer
        {
            get { return _baseTopMapLayer; }
            set { _baseTopMapLayer = value; }
        }

        /// <summary>
        /// 基本图层下边图层
        /// </summary>
        public IRasterLayer BaseBottomMapLayer
        {
            get { return _baseBottomMapLayer; }
            set { _baseBottomMapLayer = value; }
        }

        /// <summary>
        /// 基本比例尺图幅号
        /// </summary>
        public string BaseMapNum
        {
            get { return _baseMapNum; }
            set { _baseMapNum = value; }
        }

        /// <summary>
        /// 基本比例尺左边图幅图幅号
        /// </summary>
        public string BaseLeftMapNum
        {
            get { return _baseLeftMapNum; }
            set { _baseLeftMapNum = value; }
        }

        /// <summary>
        /// 基本比例尺右边图幅图幅号
        /// </summary>
        public string BaseRightMapNum
        {
            get { return _baseRightMapNum; }
            set { _baseRightMapNum = value; }
        }

        /// <summary>
        /// 基本比例尺上边图幅图幅号
        /// </summary>
        public string BaseTopMapNum
        {
            get { return _baseTopMapNum; }
            set { _baseTopMapNum = value; }
        }

        /// <summary>
        /// 基本比例尺下边图幅图幅号
        /// </summary>
        public string BaseBottomMapNum
        {
            // Like the other numbers, this is independent of BaseBottomMapLayer, and setting one
            // does not update the other.
            get { return _baseBottomMapNum; }
            set { _baseBottomMapNum = value; }
        }

    }
}
