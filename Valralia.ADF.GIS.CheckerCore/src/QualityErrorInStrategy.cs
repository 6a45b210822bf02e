/*
 * Scores a measured mean square error, ErrorIn0, against the permitted value held by
 * ReferenceItem. CanPass accepts only a reference item of the error-in type whose limit lies
 * strictly between 0 and 1. GetQualityResult maps the measured value onto a 0 to 100 score and
 * needs ReferenceItem set. With it null, the access throws, is logged, and the result is returned
 * as constructed. The four count properties always read 0.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using Valralia.ADF.MIS.Utility.Log;
    using System;
    using System.Runtime.CompilerServices;

    public class QualityErrorInStrategy : IQualityStrategy
    {
        private double _errorIn0;
        private QualityItem _referenceItem;

        /// <summary>
        /// A null reference item returns false through the first test without reaching the catch.
        /// </summary>
        public bool CanPass()
        {
            try
            {
                return ((this._referenceItem != null) && ((((this._referenceItem.QualityType == enumQualityType.QualityErrorIn) && (this._referenceItem.ErrorIn0 > 0.0)) && (this._referenceItem.ErrorIn0 < 1.0)) ? true : false));
            }
            catch (Exception exception)
            {
                LogHelper.Error.Append(exception);
            }
            return false;
        }

        public QualityResult GetQualityResult()
        {
            QualityResult result = new QualityResult();
            try
            {
                // Values at or above the limit score 0. Values up to 30% of the limit score 100.
                // Between 30% and the limit, the score falls linearly from 100 to 60. Example:
                // limit 0.5 and measured 0.3 give 60 + 40 / 0.35 × 0.2 ≈ 82.86.
                if (this._errorIn0 < this._referenceItem.ErrorIn0)
                {
                    double score = 0.0;
                    if (this._errorIn0 > (this._referenceItem.ErrorIn0 * 0.3))
                    {
                        score = 60.0 + ((40.0 / (0.7 * this._referenceItem.ErrorIn0)) * (this._referenceItem.ErrorIn0 - this._errorIn0));
                    }
                    else
                    {
                        score = 100.0;
                    }
                    result.Score = score;
                    return result;
                }
                result.Score = 0.0;
            }
            catch (Exception exception)
            {
                LogHelper.Error.Append(exception);
            }
            return result;
        }

        public double ErrorIn0
        {
            get
            {
                return this._errorIn0;
            }
            set
            {
                this._errorIn0 = value;
            }
        }

        public int ImportantErrorCount
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }

        public int NormalErrorCount
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }

        public QualityItem ReferenceItem
        {
            get
            {
                return this._referenceItem;
            }
            set
            {
                this._referenceItem = value;
            }
        }

        public int TotalCount
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }

        public int VipErrorCount
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }
    }
}
