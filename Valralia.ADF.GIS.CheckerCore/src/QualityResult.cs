namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质量评价结果：得分、各级错误数、错误率及其限值。
    /// </summary>
    public class QualityResult
    {
        /// <summary>
        /// Plain data holder. No property checks a range, and ErrorCount is not derived from the
        /// three level counts.
        /// </summary>
        public double Score { get; set; }
        public int TotalCount { get; set; }
        public int ErrorCount { get; set; }
        public int VipErrorCount { get; set; }
        public int ImpErrorCount { get; set; }
        public int NormalErrorCount { get; set; }
        public double VipR { get; set; }
        public double ImpR { get; set; }
        public double NormalR { get; set; }
        public double VipR0 { get; set; }
        public double ImpR0 { get; set; }
        public double NormalR0 { get; set; }
        public double UniR { get; set; }
        public double UniR0 { get; set; }
        public double ErrorInValue { get; set; }
    }
}
