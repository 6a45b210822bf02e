/*
 * Sets out how an edge-match checker is driven. It takes a rule item, inside and outside feature
 * classes or layers with where clauses, and a map element control for display. It runs through
 * BeginCheck and then exposes the error records, a result description and the inside feature
 * count. IMatchEdgeEvents and the delegates below carry a progress count, position and info text,
 * matched boundaries and log text.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// The members carry no explicit numbers, so they take 0, 1 and 2 in order.
    /// </summary>
    public enum enumMatchCheckResult
    {
        enumUnMatch,
        enumCanMatch,
        enumAttDiff
    }
    public interface IMatchChecker
    {
        /// <summary>
        /// Supplies the tolerances, field indexes and sheet boundaries defined on IRuleItem.
        /// </summary>
        IRuleItem CheckRuleItem { get; set;}

        /// <summary>
        /// 开始检查
        /// </summary>
        /// <returns></returns>
        bool BeginCheck();

        /// <summary>
        /// 开始检查
        /// </summary>
        /// <param name="InFeatureClass">内部图层要素类</param>
        /// <param name="OutFeatureClass">指边外部要素类</param>
        /// <returns>是否成功检查，正常执行完返回true,否则为false</returns>
        bool BeginCheck(IFeatureClass InFeatureClass, IFeatureClass OutFeatureClass);

        /// <summary>
        /// 参与检查图层内部要素
        /// </summary>
        IFeatureClass InFeatureClass { get; set;}

        /// <summary>
        /// 参与检查图层外部要素类
        /// </summary>
        IFeatureClass OutFeatureClass { get; set;}

        /// <summary>
        /// 参与检查图层内部图层
        /// </summary>
        IFeatureLayer InFeatureLayer
        {
            get;
            set;
        }

        /// <summary>
        /// 参与检查图层接边图层
        /// </summary>
        IFeatureLayer OutFeatureLayer
        {
            get;
            set;
        }

        /// <summary>
        /// 获取检查结果列表
        /// </summary>
        /// <returns>返回一个检查结果列表</returns>
        List<IErrorMatchRecord> GetCheckResults();

        /// <summary>
        /// 检查结果的描述
        /// </summary>
        string CheckResultDescription { get;}

        /// <summary>
        /// 地图元素显示控制
        /// </summary>
        IMapElementControl MapElementControl
        {
            get;
            set;
        }

        /// <summary>
        /// 检查范围内的要素数量
        /// </summary>
        int InFeatureCount { get;}

        string InWhereClause
        {
            get;
            set;
        }

        string OutWhereClause
        {
            get;
            set;
        }

        /// <summary>
        /// 是否需要进行投影转换
        /// </summary>
        /// <param name="isNeedProject"></param>
        /// <param name="referceFirst"></param>
        void SetIsNeedProject(Boolean isNeedProject, Boolean referceFirst);

    }
    /// <summary>
    /// Declared apart from IMatchChecker, so a checker raises these events only if it also
    /// implements this interface.
    /// </summary>
    public interface IMatchEdgeEvents
    {
        /// <summary>
        /// 矫边点函数返回结果事件
        /// </summary>
        event ProgressCount ProgressCount;

        /// <summary>
        /// 矫边点函数返回结果事件
        /// </summary>
        event ProgressPosition ProgressPosition;
        event ProgressInfo ProgressInfo;
        event MatchBoundaryDelegate MatchBoundary;
        event MatchLogsChange MatchLogdChange;
    }

    public delegate void ProgressCount(int Count);
    public delegate void ProgressPosition(int Position);
    public delegate void ProgressInfo(string Info);
    public delegate void MatchBoundaryDelegate(MatchBoundaryObject Boundary);
    public delegate void MatchLogsChange(string NewLogString);
    /// <summary>
    /// Both begin and end delegates pass the checker itself, so a handler can tell which checker
    /// began or ended.
    /// </summary>
    public delegate void BeginCheckDelegate(IMatchChecker CheckerObject);
    public delegate void EndCheckDelegate(IMatchChecker CheckerObject);
}
