/*
 * Implements the match-relation operator contract for polygon overlap as a plain holder of state:
 * a tolerance, the feature being matched, lists of starting, candidate and matched features, a
 * match segment and a buffer geometry. Both generation methods and both checks return false
 * without reading or changing that state, so every feature pair comes out as not matched. Nothing
 * here creates the lists; they stay null until a caller assigns them.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 面的重叠情况分析
    /// </summary>
    public class PolygonMatchRelationOperator : Valralia.ADF.GIS.CheckerCore.Rules.Common.IMatchRelationOperator
    {
        /// <summary>
        /// Defaults to 0 and is not read by any method here.
        /// </summary>
        private double _ToleranceValue;

        public double ToleranceValue
        {
            get
            {
                return this._ToleranceValue;
            }
            set
            {
                this._ToleranceValue = value;
            }
        }

        private IFeature _InsideFeature;

        public IFeature InsideFeature
        {
            get
            {
                return this._InsideFeature;
            }
            set
            {
                this._InsideFeature = value;
            }
        }

        private List<IFeature> _BeginMatchFeatures;

        public List<IFeature> BeginMatchFeatures
        {
            get
            {
                return this._BeginMatchFeatures;
            }
            set
            {
                this._BeginMatchFeatures = value;
            }
        }

        private List<IFeature> _CanMatchFeatures;

        public List<IFeature> CanMatchFeatures
        {
            get
            {
                return this._CanMatchFeatures;
            }
            set
            {
                this._CanMatchFeatures = value;
            }
        }


        private List<IFeature> _MatchedFeatures;

        public List<IFeature> MatchedFeatures
        {
            get
            {
                return this._MatchedFeatures;
            }
            set
            {
                this._MatchedFeatures = value;
            }
        }


        private ISegment _MatchSegment;

        public ISegment MatchSegment
        {
            get
            {
                return _MatchSegment;
            }
            set { _MatchSegment = value; }
        }

        /// <summary>
        /// Stored as given; no buffer is built from MatchSegment or ToleranceValue here.
        /// </summary>
        private IGeometry _MatchBuffer;

        public IGeometry MatchBuffer
        {
            get
            {
                return this._MatchBuffer;
            }
            set
            {
                this._MatchBuffer = value;
            }
        }


        /// <summary>
        /// Returns false and leaves CanMatchFeatures as it is.
        /// </summary>
        public bool GenerateCanMatchFeatures()
        {
            //不支持
            return false;
        }

        /// <summary>
        /// Returns false and leaves MatchedFeatures as it is.
        /// </summary>
        public bool GenerateMatchedFeatures()
        {
            //不支持
            return false;
        }



        /// <summary>
        /// Both features are ignored; the result is false for any pair, including nulls.
        /// </summary>
        public bool SpatialCheck(IFeature feature, IFeature featureOut)
        {
            //面的重叠情况
            //不支持
            return false;
        }

        /// <summary>
        /// Like SpatialCheck, returns false whatever the two features hold.
        /// </summary>
        public bool AttributeCheck(IFeature feature, IFeature featureOut)
        {
            //面的重叠情况
            //不支持
            return false;
        }

    }
}
