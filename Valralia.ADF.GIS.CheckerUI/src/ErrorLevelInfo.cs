/*
 * Holds three separate error counts (normal, important and Vip) as plain read/write counters that
 * callers set directly, and Reset sets all three back to 0 together.
 */
using DevExpress.XtraEditors;

namespace Valralia.ADF.GIS.CheckerUI
{
    public class ErrorLevelInfo
    {
        private int _normalErrorCount;
        private int _importantErrorCount;
        private int _VipErrorCount;

        public int NormalErrorCount
        {
            get { return _normalErrorCount; }
            set { _normalErrorCount = value; }
        }

        public int ImportantErrorCount
        {
            get { return _importantErrorCount; }
            set { _importantErrorCount = value; }
        }

        public int VipErrorCount
        {
            get { return _VipErrorCount; }
            set { _VipErrorCount = value; }
        }

        /// <summary>
        /// Writes the fields directly; the setters do no checks, so any value a caller sets,
        /// negative included, stays until this runs.
        /// </summary>
        public void Reset()                                        
        {
            _normalErrorCount = 0;
            _importantErrorCount = 0;
            _VipErrorCount = 0;
        }
    }

}
