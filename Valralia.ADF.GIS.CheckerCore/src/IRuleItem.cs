/*
 * Carries the settings of an edge-match rule: a description, the indexes of the attribute fields
 * to compare, point and line tolerance, a tolerance for judging whole-edge joins, and sheet
 * boundaries with their attributes.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IRuleItem
    {
        string Description
        {
            get;
        }

        /// <summary>
        /// 用来保存需要检查属性内容的属性索引值
        /// </summary>
        List<Int32> FieldIndexs
        {
            get;
            set;
        }

        /// <summary>
        /// 点容限，及线容差范围
        /// </summary>
        Double Tolerance
        {
            get;
            set;
        }

        /// <summary>
        /// 用来判断整条边相接的容限值，例如判断一条涵洞线是否在抹平符号上
        /// </summary>
        Double Tolerance4JoinValue
        {
            get;
            set;
        }

        /// <summary>
        /// 用来保存图上的分幅边界以及属性信息
        /// </summary>
        List<MatchBoundaryObject> Boundary
        {
            get;
            set;
        }
    }
}
