/*
 * Scores a quality check by adding the very important error rate to the important rate and
 * comparing that sum, and the normal error rate, against the reference thresholds. Both must be
 * within their limits to pass. GetQualityResult copies the counts, rates and thresholds into a
 * QualityResult. It then maps each passing rate to a score from 60 to 100 and keeps the smaller of
 * the two.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质量检查计算,取重要错率和普通错率的最小值
    /// </summary>
    class QualityUnionVipAndImpStrategy : ScoreableStrategyBase
    {
        double dbImpR0; //重要错误率
        double dbNormalR0;//普通错误率
        /// <summary>
        /// 是否达到质量检查要求
        /// </summary>
        /// <returns>true为达到；false为不达到</returns>
        public override bool CanPass()
        {
            // GetR0, from the base strategy, fills the rates and counts used below; if it fails,
            // the check fails.
            if (!GetR0())
            {
                return false;
            }
            dbImpR0 = dbVipR + dbImpR;            
            dbNormalR0 = dbNormalR;

            if (dbImpR0 <= this.ReferenceItem.ImportantR0 && dbNormalR0 <= this.ReferenceItem.NormalR0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取质检结果
        /// </summary>
        /// <returns>质检结果</returns>
        public override QualityResult GetQualityResult()
        {
            QualityResult Result = new QualityResult();
            bool bPass = CanPass();
            Result.ImpErrorCount = iImpCount;
            Result.NormalErrorCount = iNormalCount;
            Result.VipErrorCount = iVipCount;
            Result.ErrorCount = iImpCount + iNormalCount + iVipCount;
            Result.VipR = dbVipR;
            Result.NormalR = dbNormalR;
            Result.ImpR = dbImpR;
            Result.VipR0 = this.ReferenceItem.VIPR0;
            Result.NormalR0 = this.ReferenceItem.NormalR0;
            Result.ImpR0 = this.ReferenceItem.ImportantR0;
            if (bPass)
            {
                double dbImpR0 = 100;
                double dbNormalR0 = 100;
                if (this.ReferenceItem.ImportantR0 != 0)
                {
                    // Example: threshold 0.04 and combined rate 0.01 give 60 + 40/0.04 × 0.03 =
                    // 90. A rate equal to the threshold gives 60, and a zero threshold skips the
                    // formula and leaves 100. this.dbImpR0 is the field set by CanPass, not the
                    // local of the same name.
                    dbImpR0 = 60 + 40 / this.ReferenceItem.ImportantR0 * (this.ReferenceItem.ImportantR0 - this.dbImpR0);
                }
                if (this.ReferenceItem.NormalR0 != 0)
                {
                    dbNormalR0 = 60 + 40 / this.ReferenceItem.NormalR0 * (this.ReferenceItem.NormalR0 - this.dbNormalR0);
                }
                //两个取小的
                Result.Score = Math.Min(dbImpR0, dbNormalR0);
            }
            else
            {
                Result.Score = 0;
            }
            return Result;
        }
    }
}
