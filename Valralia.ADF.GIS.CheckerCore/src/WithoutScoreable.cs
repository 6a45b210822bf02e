/*
 * Quality strategy that applies no scoring. GetQualityResult reports a score of 100 whatever the
 * errors or counts, and CanPass depends only on whether the error table holds rows. The reference
 * item, the error-in-zero value and the total, normal, important and Vip counts are plain stored
 * values with no logic attached.
 */
using System.Runtime.CompilerServices;
using System.Data;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 不计分
    /// </summary>
    internal class WithoutScoreable : IQualityStrategy
    {
        private QualityItem referenceItem;
        private DataTable dtErrors;
        private double _errorIn0;
        private int _totalErrorCount;
        private int _normalErrorCount;
        private int _importantErrorCount;
        private int _VipErrorCount;

        public QualityResult GetQualityResult()
        {
            QualityResult qualityResult = new QualityResult();
            // The score is fixed at 100, and no other field of the result is set here.
            qualityResult.Score = 100;
            return qualityResult;
        }
        public QualityItem ReferenceItem
        {
            get { return this.referenceItem; }
            set
            {
                this.referenceItem = value;
            }
        }
        public bool CanPass()
        {
            // A null table or an empty one passes, and a single error row is enough to fail.
            if (dtErrors != null && dtErrors.Rows.Count > 0)
            {
                return false;
            }
            return true;
        }
        public double ErrorIn0
        {
            get { return _errorIn0; }
            set { _errorIn0 = value; }
        }
        public int TotalCount
        {
            get
            {
                return this._totalErrorCount;
            }
            set
            {
                this._totalErrorCount = value;
            }
        }
        public int NormalErrorCount
        {
            get
            {
                return this._normalErrorCount;
            }
            set
            {
                this._normalErrorCount = value;
            }
        }
        public int ImportantErrorCount
        {
            get
            {
                return this._importantErrorCount;
            }
            set
            {
                this._importantErrorCount = value;
            }
        }
        public int VipErrorCount
        {
            get
            {
                return this._VipErrorCount;
            }
            set
            {
                this._VipErrorCount = value;
            }
        }
    }
}
