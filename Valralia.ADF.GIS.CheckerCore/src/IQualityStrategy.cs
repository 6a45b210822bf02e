namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IQualityStrategy
    {
        /// <summary>
        /// 获取检查结果
        /// </summary>
        /// <returns></returns>
        QualityResult GetQualityResult();

        /// <summary>
        /// 要素带入的参考数据
        /// </summary>
        QualityItem ReferenceItem
        {
            get;
            set;
        }

        /// <summary>
        /// 判断要素检查是否通过
        /// </summary>
        /// <returns></returns>
        bool CanPass();

        /// <summary>
        /// 配置项中的要素总数
        /// </summary>
        int TotalCount
        {
            // All counts are plain settable ints; nothing here keeps the error counts at or below
            // TotalCount.
            get;
            set;
        }

        /// <summary>
        /// 一般错误要素数量
        /// </summary>
        int NormalErrorCount
        {
            get;
            set;
        }

        /// <summary>
        /// 重要错误要素数量
        /// </summary>
        int ImportantErrorCount
        {
            get;
            set;
        }

        /// <summary>
        /// VIP要素数量
        /// </summary>
        int VipErrorCount
        {
            get;
            set;
        }

        double ErrorIn0
        {
            get;
            set;
        }
    }
}
