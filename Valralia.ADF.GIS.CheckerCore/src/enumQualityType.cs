using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质量评级指标类型
    /// </summary>
    [Serializable]
    public enum enumQualityType
    {
        /// <summary>
        /// 未知
        /// </summary>
        QualityUnKnown = -1,
        /// <summary>
        /// 统一 
        /// </summary>
        QualityUnified = 0,
        /// <summary>
        /// 分开计算
        /// </summary>
        QualitySingle = 1,
        /// <summary>
        /// 非常重要、重要指标统一计算
        /// </summary>
        QualityUnionVipAndImp = 2,
        /// <summary>
        /// 重要指标、一般指标统一计算
        /// </summary>
        QualityUnionImpAndNormal = 3,

        /// <summary>
        /// 未参与评级计算
        /// </summary>
        QualityNoParticipate = 4,

        /// <summary>
        /// 检查执行中错误
        /// </summary>
        QualityErrorIn = 5
    };
}
