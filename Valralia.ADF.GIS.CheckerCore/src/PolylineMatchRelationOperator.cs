/*
 * Holds the working state for matching one polyline feature against candidate features: a
 * tolerance, the feature being checked, three feature lists (initial candidates, adjacent
 * candidates and matched results), a segment and a buffer geometry. Callers fill this state
 * through the public properties. GenerateCanMatchFeatures reads BeginMatchFeatures and resets
 * MatchedFeatures, and GenerateMatchedFeatures walks CanMatchFeatures. SpatialCheck and
 * AttributeCheck return false for any pair of features. Exceptions in the generation steps are
 * logged through LogHelper and turned into a false result rather than thrown.
 */
using System;
using System.Collections.Generic;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 线要素接边功能
    /// </summary>
    public class PolylineMatchRelationOperator : Rules.Common.IMatchRelationOperator
    {
        private double _ToleranceValue;//线状要素允许的容差
        private IFeature _InsideFeature;//待接边的要素
        private List<IFeature> _BeginMatchFeatures;//初步筛选的待匹配要素
        private List<IFeature> _CanMatchFeatures;//紧邻的待匹配要素
        private List<IFeature> _MatchedFeatures;//已经匹配的成功的图形
        private ISegment _MatchSegment;//当前进行匹配的缓冲后的待匹配区域
        private IGeometry _MatchBuffer;//待匹配区域缓冲线
        /// <summary>
        /// 允许的容差
        /// </summary>
        public double ToleranceValue
        {
            get { return _ToleranceValue; }
            set { _ToleranceValue = value; }
        }

        /// <summary>
        /// 检查的要素
        /// </summary>
        public IFeature InsideFeature
        {
            get { return _InsideFeature; }
            set { _InsideFeature = value; }
        }

        /// <summary>
        /// 总的待接边目标
        /// </summary>
        public List<IFeature> BeginMatchFeatures
        {
            // Must be set before GenerateCanMatchFeatures, which returns false while this list is
            // null.
            get { return _BeginMatchFeatures; }
            set { _BeginMatchFeatures = value; }
        }

        /// <summary>
        /// 紧邻的待匹配要素
        /// </summary>
        public List<IFeature> CanMatchFeatures
        {
            get { return _CanMatchFeatures; }
            set { _CanMatchFeatures = value; }
        }

        /// <summary>
        /// 已经匹配的目标集合
        /// </summary>
        public List<IFeature> MatchedFeatures
        {
            // The setter swaps in a caller's list, and GenerateCanMatchFeatures later clears
            // whatever list is held here.
            get { return _MatchedFeatures; }
            set { _MatchedFeatures = value; }
        }

        /// <summary>
        /// 缓冲的区域
        /// </summary>
        public ISegment MatchSegment
        {
            get { return _MatchSegment; }
            set { _MatchSegment = value; }
        }

        /// <summary>
        /// 待匹配的缓冲线
        /// </summary>
        public IGeometry MatchBuffer
        {
            get { return _MatchBuffer; }
            set { _MatchBuffer = value; }
        }
        /// <summary>
        /// 生成未接边目标
        /// </summary>
        /// <returns></returns>
        public bool GenerateCanMatchFeatures()
        {
            try
            {
                //异常检查
                if (_BeginMatchFeatures == null)
                {
                    // A missing candidate list is reported as false, which sets it apart from an
                    // empty list: an empty list passes through and the method returns true.
                    return false;
                }
                int iTemp = _BeginMatchFeatures.Count;

                List<IFeature> lstTempFeatures = new List<IFeature>();
                // MatchedFeatures is created on first use and cleared on later calls. A list a
                // caller assigned through the property is emptied in place, so other references to
                // that list see the clear.
                if (_MatchedFeatures == null)
                {
                    _MatchedFeatures = new List<IFeature>();
                }
                else
                {
                    _MatchedFeatures.Clear();
                }
                foreach (IFeature qfeature in _BeginMatchFeatures)
                {
                    Feature tempFeature = qfeature as Feature;
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so the caller only sees false.
                LogHelper.Error.Append(ex);
            }
            return false;
        }
        /// <summary>
        /// 产生检查出目标
        /// </summary>
        /// <returns></returns>
        public bool GenerateMatchedFeatures()
        {
            try
            {
                // If CanMatchFeatures was never set, Count throws NullReferenceException; the
                // catch logs it and the method returns false.
                int iCount = _CanMatchFeatures.Count;
                for (int i = 0; i < iCount; i++)
                {
                    IFeature featureOut = _CanMatchFeatures[i];
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }
        /// <summary>
        /// 空间匹配关系检查
        /// </summary>
        /// <param name="feature">本要素</param>
        /// <param name="featureOut">待匹配的要素</param>
        /// <returns></returns>
        public bool SpatialCheck(IFeature feature, IFeature featureOut)
        {
            return false;
        }
        /// <summary>
        /// 根据某个规则进行属性检查
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="featureOut"></param>
        /// <returns></returns>
        public bool AttributeCheck(IFeature feature, IFeature featureOut)
        {
            return false;
        }
        /// <summary>
        /// 自身数字化检查
        /// </summary>
        /// <returns></returns>
        private bool SelfCheck()
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
            return false;
        }


    }
}
