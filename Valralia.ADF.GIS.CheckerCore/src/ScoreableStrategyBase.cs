/*
 * Turns error counts into quality results. Callers set the per-level error counts, the total count
 * and ReferenceItem, whose limits drive the decision. GetR0 divides each count by the total,
 * CanPass compares the rates with the limits, and GetQualityResult fills a QualityResult with
 * counts, rates, limits and a score. QualityStrategyFactory picks the strategy class from a
 * quality item's settings.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 可计分的质量评价策略基类：由各级错误数和检查总数计算错误率。
    /// </summary>
    public abstract class ScoreableStrategyBase : IQualityStrategy
    {
        protected int iTotalCount;
        protected int iVipCount;
        protected int iImpCount;
        protected int iNormalCount;
        protected double dbVipR;
        protected double dbImpR;
        protected double dbNormalR;
        private double _errorIn0;

        public QualityItem ReferenceItem { get; set; }

        public int TotalCount { get { return iTotalCount; } set { iTotalCount = value; } }
        public int NormalErrorCount { get { return iNormalCount; } set { iNormalCount = value; } }
        public int ImportantErrorCount { get { return iImpCount; } set { iImpCount = value; } }
        public int VipErrorCount { get { return iVipCount; } set { iVipCount = value; } }
        public double ErrorIn0 { get { return _errorIn0; } set { _errorIn0 = value; } }

        /// <summary>
        /// 计算各级错误率（错误数/检查总数）。无参照评价单元或检查总数不大于0时返回false。
        /// </summary>
        protected bool GetR0()
        {
            // With no reference item, or a total of zero or less, no rates are computed and the
            // rate fields keep their earlier values, which are zero on a new instance.
            if (ReferenceItem == null || iTotalCount <= 0)
            {
                return false;
            }
            // Example: 3 vital errors out of 200 checked gives a rate of 0.015. The cast keeps the
            // division from truncating to 0.
            dbVipR = (double)iVipCount / iTotalCount;
            dbImpR = (double)iImpCount / iTotalCount;
            dbNormalR = (double)iNormalCount / iTotalCount;
            return true;
        }

        public abstract bool CanPass();

        public abstract QualityResult GetQualityResult();
    }

    /// <summary>
    /// 各级错误率分别与各自限值比较；得分取各级线性得分的最小值。
    /// </summary>
    internal class QualitySingleStrategy : ScoreableStrategyBase
    {
        public override bool CanPass()
        {
            if (!GetR0())
            {
                return false;
            }
            return dbVipR <= ReferenceItem.VIPR0 && dbImpR <= ReferenceItem.ImportantR0 && dbNormalR <= ReferenceItem.NormalR0;
        }

        public override QualityResult GetQualityResult()
        {
            QualityResult result = new QualityResult();
            // CanPass runs first because it computes, through GetR0, the rates copied below.
            bool pass = CanPass();
            result.VipErrorCount = iVipCount;
            result.ImpErrorCount = iImpCount;
            result.NormalErrorCount = iNormalCount;
            result.ErrorCount = iVipCount + iImpCount + iNormalCount;
            result.VipR = dbVipR;
            result.ImpR = dbImpR;
            result.NormalR = dbNormalR;
            if (ReferenceItem != null)
            {
                result.VipR0 = ReferenceItem.VIPR0;
                result.ImpR0 = ReferenceItem.ImportantR0;
                result.NormalR0 = ReferenceItem.NormalR0;
            }
            if (pass)
            {
                // The score is the lowest of the three level scores, so the worst level decides
                // it.
                double score = System.Math.Min(LinearScore(result.VipR0, dbVipR), LinearScore(result.ImpR0, dbImpR));
                result.Score = System.Math.Min(score, LinearScore(result.NormalR0, dbNormalR));
            }
            else
            {
                result.Score = 0;
            }
            return result;
        }

        /// <summary>
        /// A passing rate r lies in 0..r0 and maps linearly to 100..60. With r0 = 0.1 and r = 0.05
        /// the score is 60 + 40 / 0.1 × 0.05 = 80. A zero limit passes only with no errors, and
        /// that case scores 100.
        /// </summary>
        private static double LinearScore(double r0, double r)
        {
            return r0 == 0 ? 100 : 60 + 40 / r0 * (r0 - r);
        }
    }

    /// <summary>
    /// 按质量评价单元的设置选择评价策略。
    /// </summary>
    public class QualityStrategyFactory
    {
        public IQualityStrategy GetQualityStategyByType(QualityItem item)
        {
            // && binds tighter than ||, so an item without scoring still reaches the error-in
            // strategy when its type is QualityErrorIn. A null item or a non-participating type
            // always gets the no-score strategy.
            if (item == null || item.QualityType == enumQualityType.QualityNoParticipate || !item.IsWithScore && item.QualityType != enumQualityType.QualityErrorIn)
            {
                return new WithoutScoreable();
            }
            if (item.QualityType == enumQualityType.QualityErrorIn)
            {
                return new QualityErrorInStrategy();
            }
            // The checks run in this order, so SetAllR0 and the unified type only matter for
            // scoreable items, and single-level rating is what is left.
            if (!item.Scoreable)
            {
                return new UnScoreableStrategy();
            }
            if (item.SetAllR0 || item.QualityType == enumQualityType.QualityUnified)
            {
                return new QualityUnifiedStrategy();
            }
            if (item.QualityType == enumQualityType.QualityUnionVipAndImp)
            {
                return new QualityUnionVipAndImpStrategy();
            }
            return new QualitySingleStrategy();
        }
    }
}
