/*
 * Holds one inside feature together with the outside features it can match and those already
 * matched, plus the segment being matched and a buffer size. Features are matched automatically,
 * singly or in pairs, each producing log records.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMatchRecord
    {
        IFeature InsideFeature
        {
            get;
            set;
        }
        List<IFeature> CanMatchFeatures
        {
            get;
            set;
        }
        List<IFeature> MatchedFeatures
        {
            get;
            set;
        }
        /// <summary>
        /// 自动匹配要素
        /// </summary>
        /// <param name="BeforeHand">是否目前的操作</param>
        List<IMatchLogRecord> AutoMatchFeature(Boolean BeforeHand,out IGeometry ResultGeometry);
        
        IMatchLogRecord MatchFeature(IFeature BeMatchedFeature);
        /// <summary>
        /// The first feature is passed by ref, so the implementation may replace the caller's
        /// reference.
        /// </summary>
        IMatchLogRecord Match2Features(ref IFeature Fea1, IFeature Fea2);

        /// <summary>
        /// 当前匹配的边
        /// </summary>
        ISegment MatchSegment
        {
            get;
            set;
        }

        /// <summary>
        /// 参与接边的缓冲尺寸
        /// </summary>
        Double BufferSize
        {
            get;
            set;
        }
    }
}
