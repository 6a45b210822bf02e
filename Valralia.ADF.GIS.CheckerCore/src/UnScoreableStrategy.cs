/*
 * Pass/fail quality strategy: a quality item scores 100 when the sum of normal, important and Vip
 * error counts is not above zero, and 0 otherwise, with that sum as its error count. CanPass
 * recomputes the sum and stores it in the field behind TotalCount, so any value set on TotalCount
 * is replaced on the next CanPass or GetQualityResult call. ErrorIn0 and ReferenceItem are stored
 * but not used in the scoring.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 0-1样本类型计算数据质量结果度的策略
    /// </summary>
    class UnScoreableStrategy : IQualityStrategy
    {
        //质量评价单元引用，即那个质量评价单元调用该策略类
        private QualityItem referenceItem;


        private int _totalErrorCount;
        private int _normalErrorCount;
        private int _importantErrorCount;
        private int _VipErrorCount;
        private double _errorIn0;
        /// <summary>
        /// 获取质量评价结果
        /// </summary>
        /// <returns></returns>
        public QualityResult GetQualityResult()
        {
            QualityResult result = new QualityResult();
            // CanPass also refreshes _totalErrorCount, which the failing branch copies into
            // ErrorCount.
            if (CanPass())
            {
                // A passing result leaves ErrorCount at the QualityResult default.
                result.Score = 100;
            }
            else
            {
                result.Score = 0;
                result.ErrorCount = _totalErrorCount;
            }
            return result;
        }

        /// <summary>
        /// 获取或设置质量评价单元的引用
        /// </summary>
        public QualityItem ReferenceItem
        {
            get
            {
                return referenceItem;
            }
            set
            {
                referenceItem = value;
            }
        }

        /// <summary>
        /// 是否通过检查
        /// </summary>
        /// <returns></returns>
        public bool CanPass()
        {
            // Example: 2 normal, 1 important and 0 Vip errors give a total of 3, so the item fails
            // and scores 0 with ErrorCount 3.
            _totalErrorCount = NormalErrorCount + ImportantErrorCount + VipErrorCount;
            if (_totalErrorCount > 0)
            {
                return false;
            }
            if (_totalErrorCount > 0 && this.TotalCount == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 质量检查的错误总数
        /// </summary>
        public int TotalCount
        {
            // Shares _totalErrorCount with CanPass, so it returns the sum from the last CanPass
            // call once one has run.
            get
            {
                return _totalErrorCount;
            }
            set
            {
                _totalErrorCount = value;
            }
        }

        /// <summary>
        /// 质量检查的普通错误
        /// </summary>
        public int NormalErrorCount
        {
            get
            {
                return _normalErrorCount;
            }
            set
            {
                _normalErrorCount = value;
            }
        }

        /// <summary>
        /// 质量检查的重要错误
        /// </summary>
        public int ImportantErrorCount
        {
            get
            {
                return _importantErrorCount;
            }
            set
            {
                _importantErrorCount = value;
            }
        }

        /// <summary>
        /// 质量检查的重点错误
        /// </summary>
        public int VipErrorCount
        {
            get
            {
                return _VipErrorCount;
            }
            set
            {
                _VipErrorCount = value;
            }
        }

        /// <summary>
        /// 质量检查的普通错误扣分
        /// </summary>
        public double ErrorIn0
        {
            get
            {
                return _errorIn0;
            }
            set
            {
                _errorIn0 = value;
            }
        }
    }
}
