/*
 * Match record for administrative boundary polylines that implements IMatchRecord by holding an
 * inside feature, candidate and matched feature lists, a match segment, a buffer size and a
 * tolerance. In the code shown, AutoMatchFeature returns an empty list, the overload also sets
 * ResultGeometry to null, and MatchFeature forwards to Match2Features, which returns null.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore.Utility;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 县市行政区划线错漏匹配记录
    /// </summary>
    class PolylineMatchRecord : IMatchRecord
    {
        double ToleranceValue;
        /// <summary>
        /// Both lists are created here, so callers can add to CanMatchFeatures and MatchedFeatures
        /// straight away; the private parameterless constructor makes a tolerance mandatory for
        /// outside code.
        /// </summary>
        public PolylineMatchRecord(double toleranceValue)
        {
            m_CanMatchFeatures = new List<IFeature>();
            m_MatchedFeatures = new List<IFeature>();
            ToleranceValue = toleranceValue;
        }
        private PolylineMatchRecord()
        { }
        private IFeature m_InsideFeature;


        public IFeature InsideFeature
        {
            get { return m_InsideFeature; }
            set { m_InsideFeature = value; }
        }
        private List<IFeature> m_CanMatchFeatures;

        public List<IFeature> CanMatchFeatures
        {
            get { return m_CanMatchFeatures; }
            set { m_CanMatchFeatures = value; }
        }

        public List<IMatchLogRecord> AutoMatchFeature()
        {
            return new List<IMatchLogRecord>();
        }

        public List<IMatchLogRecord> AutoMatchFeature(bool BeforeHand, out IGeometry ResultGeometry)
        {
            List<IMatchLogRecord> List = new List<IMatchLogRecord>();
            ResultGeometry = null;
            return List;
        }
        public IMatchLogRecord MatchFeature(IFeature BeMatchedFeature)
        {
            // InsideFeature is passed by ref, so Match2Features is able to replace the stored
            // inside feature as part of a match.
            return Match2Features(ref m_InsideFeature, BeMatchedFeature);
        }

        public IMatchLogRecord Match2Features(ref IFeature fea1, IFeature fea2)
        {
            return null;
        }


        private ISegment m_MatchSegment;

        public ISegment MatchSegment
        {
            get { return m_MatchSegment; }
            set { m_MatchSegment = value; }
        }
        /// <summary>
        /// Starts empty from the constructor, but its setter accepts any list, null included.
        /// </summary>
        List<IFeature> m_MatchedFeatures;
        double m_BufferSize;

        public double BufferSize
        {
            get { return m_BufferSize; }
            set { m_BufferSize = value; }
        }

        public List<IFeature> MatchedFeatures
        {
            get { return m_MatchedFeatures; }
            set { m_MatchedFeatures = value; }
        }
    }
}
