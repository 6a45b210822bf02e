using System.Collections.Generic;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Rules.Common
{
    /// <summary>
    /// GenerateCanMatchFeatures builds CanMatchFeatures from BeginMatchFeatures;
    /// GenerateMatchedFeatures then fills MatchedFeatures from both, so call them in that order.
    /// featureOut in SpatialCheck and AttributeCheck is neither ref nor out, so an implementation
    /// cannot assign a new feature back to the caller through it.
    /// </summary>
    public interface IMatchRelationOperator
    {
        double ToleranceValue
        {
            set;
            get;
        }

        IFeature InsideFeature
        {
            set;
            get;
        }
        /// <summary>
        /// 被匹配要素集
        /// </summary>
        List<IFeature> BeginMatchFeatures
        {
            set;
            get;
        }
        /// <summary>
        /// 初始化形成的,可匹配几何图形集
        /// </summary>
        List<IFeature> CanMatchFeatures
        {
            set;
            get;
        }
        /// <summary>
        /// 已经匹配到的几何图形集
        /// </summary>
        List<IFeature> MatchedFeatures
        {
            set;
            get;
        }
        /// <summary>
        /// 自定义线匹配的时候的段结构
        /// </summary>
        ISegment MatchSegment
        {
            set;
            get;
        }
        /// <summary>
        /// 自定义面匹配的时候的缓冲区结构
        /// </summary>
        IGeometry MatchBuffer
        {
            set;
            get;
        }
        /// <summary>
        /// 被要素匹配集为可匹配集,并把被匹配要素集作为可匹配集做抽稀匹配.
        /// </summary>
        bool GenerateCanMatchFeatures();
        /// <summary>
        /// 由被匹配要素集和可匹配集得到已经被匹配要素集
        /// </summary>
        /// <returns></returns>
        bool GenerateMatchedFeatures();
        /// <summary>
        /// feature通过空间判断
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="featureOut">不成功的要素</param>
        /// <returns></returns>
        bool SpatialCheck(IFeature feature, IFeature featureOut);
        /// <summary>
        /// 属性判断
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="featureOut">不成功的要素</param>
        /// <returns></returns>
        bool AttributeCheck(IFeature feature, IFeature featureOut);
    }
}
