/*
 * Serializable record of one elevation annotation mismatch: the reference value from RM4, the
 * value read from the checked map, their difference, and the point mark taken as shared by both.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class ElevationPointError
    {
        private double _referenceElevationValue;
        /// <summary>
        /// RM4的注记值
        /// </summary>
        public double ReferenceElevationValue
        {
            get { return _referenceElevationValue; }
            set { _referenceElevationValue = value; }
        }

        private double _mapElevationValue;
        /// <summary>
        /// 被检查图中的注记值
        /// </summary>
        public double MapElevationValue
        {
            get { return _mapElevationValue; }
            set { _mapElevationValue = value; }
        }

        /// <summary>
        /// Stored as given; nothing here derives it from the two elevation values, so whoever fills
        /// the record must set it.
        /// </summary>
        private double _dValue;
        /// <summary>
        /// 误差（绝对值）
        /// </summary>
        public double DValue
        {
            get { return _dValue; }
            set { _dValue = value; }
        }
        private string _dotMark;
        /// <summary>
        /// 原图内的点标记值（这里也认为RM4中的点标记值与原图内的相同）
        /// </summary>
        public string DotMark
        {
            get { return _dotMark; }
            set { _dotMark = value; }
        }
    }
}
