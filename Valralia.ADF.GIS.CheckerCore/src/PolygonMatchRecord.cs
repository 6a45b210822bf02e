using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 面要素的接边记录：图幅内要素、可接边的和已接边的要素、接边线及缓冲距离（与线要素的接边记录同形）。
    /// </summary>
    class PolygonMatchRecord : IMatchRecord
    {
        private readonly double toleranceValue;
        /// <summary>
        /// This is kept as a field rather than an auto-property so MatchFeature can pass it by ref.
        /// </summary>
        private IFeature insideFeature;

        /// <summary>
        /// Both feature lists start empty. MatchSegment stays null and BufferSize stays 0 until
        /// they are assigned.
        /// </summary>
        public PolygonMatchRecord(double toleranceValue)
        {
            this.toleranceValue = toleranceValue;
            CanMatchFeatures = new List<IFeature>();
            MatchedFeatures = new List<IFeature>();
        }

        public IFeature InsideFeature { get { return insideFeature; } set { insideFeature = value; } }

        public List<IFeature> CanMatchFeatures { get; set; }

        public List<IFeature> MatchedFeatures { get; set; }

        public ISegment MatchSegment { get; set; }

        public double BufferSize { get; set; }

        /// <summary>不做自动接边修改：返回空的日志列表，结果几何为null</summary>
        public List<IMatchLogRecord> AutoMatchFeature(bool BeforeHand, out IGeometry ResultGeometry)
        {
            ResultGeometry = null;
            return new List<IMatchLogRecord>();
        }

        public IMatchLogRecord MatchFeature(IFeature BeMatchedFeature)
        {
            // Match2Features returns null and leaves the field unchanged, so this always returns
            // null.
            return Match2Features(ref insideFeature, BeMatchedFeature);
        }

        /// <summary>不修改要素，不产生日志</summary>
        public IMatchLogRecord Match2Features(ref IFeature Fea1, IFeature Fea2)
        {
            return null;
        }
    }
}
