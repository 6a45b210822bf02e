/*
 * Judges a check result against one combined defect-rate limit. CanPass loads R0 through GetR0,
 * adds dbImpR, dbNormalR and dbVipR into dbRValue, and passes when that sum does not exceed
 * ReferenceItem.AllR0. GetQualityResult calls CanPass first, so dbRValue is set before it is
 * copied into the result alongside the three error counts.
 */
using Valralia.ADF.MIS.DB;

namespace Valralia.ADF.GIS.CheckerCore
{
    internal class QualityUnifiedStrategy : ScoreableStrategyBase
    {
        double dbRValue = 0;//当前缺陷率

        /// <summary>
        /// 实现IQualityWeightStrategy的CanPass方法
        /// </summary>
        /// <returns></returns>
        public override bool CanPass()
        {
            //设置R0
            if (!GetR0())
            {
                // dbRValue is not updated on this path, so GetQualityResult then reports the
                // earlier value as UniR.
                return false;
            }

            dbRValue = this.dbImpR + this.dbNormalR + this.dbVipR;
            if (dbRValue <= ReferenceItem.AllR0)
                return true;

            return false;
        }

        /// <summary>
        /// 根据质检结果大返回得分及错误统计信息
        /// </summary>
        /// <returns></returns>
        public override QualityResult GetQualityResult()
        {
            QualityResult result = new QualityResult();
            bool pass = this.CanPass();

            result.ImpErrorCount = this.iImpCount;
            result.NormalErrorCount = this.iNormalCount;
            result.VipErrorCount = this.iVipCount;
            result.ErrorCount = this.iImpCount + this.iNormalCount + this.iVipCount;
            result.UniR = dbRValue;
            result.UniR0 = ReferenceItem.AllR0;

            if (pass)
            {
                double dbScore = 100;
                // When AllR0 is 0, passing needs a total rate of 0 or less, so the full 100 is
                // kept and the division is skipped.
                if (ReferenceItem.AllR0 != 0)
                {
                    // The score falls linearly from 100 at R=0 to 60 at R=AllR0; for example,
                    // AllR0 0.1 and R 0.05 give 60+400×0.05=80.
                    dbScore = 60 + 40 / ReferenceItem.AllR0 * (ReferenceItem.AllR0 - dbRValue);
                }

                result.Score = dbScore;
            }
            else
            {
                result.Score = 0;
            }
            return result;
        }
    }
}
