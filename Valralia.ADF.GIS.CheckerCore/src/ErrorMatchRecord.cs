/*
 * Holds one edge-matching error between two features, identified by their OIDs, from two named
 * feature classes. Each record also carries an error type, a free-text description and a
 * confirmation flag. Every property reads and writes its own backing field with no checks.
 * ErrorTypeString maps the error type to a fixed label.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 接边错误记录错误
    /// </summary>
    public class ErrorMatchRecord : IErrorMatchRecord
    {
        private int oID1;//要素1
        private int oID2;//要素2
        private enumMatchErrorType errorType;//错误类型
        private string errorDescription;//错误描述
        private string featureClass1Name;//输入源图层
        private string featureClass2Name;//输出源图层
        /// <summary>
        /// Defaults to false, so a new record starts unconfirmed until a caller sets Confirm.
        /// </summary>
        private bool confirm;//是否确认错误
        /// <summary>
        /// 要素1
        /// </summary>
        public int OID1
        {
            get { return oID1; }
            set
            {
                oID1 = value;
            }
        }
        /// <summary>
        /// 要素2
        /// </summary>
        public int OID2
        {
            get { return oID2; }
            set { oID2 = value; }
        }
        /// <summary>
        /// 错误类型
        /// </summary>
        public enumMatchErrorType ErrorType
        {
            get { return errorType; }
            set { errorType = value; }
        }
        /// <summary>
        /// 错误描述
        /// </summary>
        public string ErrorDescription
        {
            get { return errorDescription; }
            set { errorDescription = value; }
        }
        /// <summary>
        /// 输入源图层
        /// </summary>
        public string InFeatureClassName
        {
            // InFeatureClassName and OutFeatureClassName are backed by featureClass1Name and
            // featureClass2Name, so they pair by position with OID1 and OID2.
            get { return featureClass1Name; }
            set { featureClass1Name = value; }
        }
        /// <summary>
        /// 输出源图层
        /// </summary>
        public string OutFeatureClassName
        {
            get { return featureClass2Name; }
            set { featureClass2Name = value; }
        }
        /// <summary>
        /// 是否确认错误
        /// </summary>
        public bool Confirm
        {
            get { return confirm; }
            set { confirm = value; }
        }
        /// <summary>
        /// 错误类型描述
        /// </summary>
        public string ErrorTypeString
        {
            get
            {
                // Any value outside the four listed cases yields an empty string rather than an
                // exception, so callers showing this label should expect blank text.
                switch (errorType)
                {
                    case enumMatchErrorType.enumBeyondTolerance:
                        return "超出容差";
                    case enumMatchErrorType.enumDifferAttributes:
                        return "属性不同";
                    case enumMatchErrorType.enumNoFeature:
                        return "接边对象丢失";
                    case enumMatchErrorType.enumOthers:
                        return "其他类型";
                    default:
                        return "";
                }
            }
        }
    }
}
