/*
 * Describes one edge-match error row for a property grid: its type and description, the feature
 * classes inside and outside the checked range, the error feature OID and a confirmation flag.
 */
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IErrorMatchRecord
    {
        /// <summary>
        /// Hidden from the grid; ErrorTypeString shows the type as read-only text instead.
        /// </summary>
        [DisplayName("错误类型")]
        [Browsable(false)]
        enumMatchErrorType ErrorType
        {
            get;
            set;
        }

        [DisplayName("错误类型")]
        [ReadOnly(true)]
        string ErrorTypeString
        {
            get;
        }

        [DisplayName("错误描述")]
        [ReadOnly(true)]
        string ErrorDescription
        {
            get;
            set;
        }

        [ReadOnly(true)]
        [DisplayName("检查范围内要素类")]
        string InFeatureClassName
        {
            get;
            set;
        }

        [DisplayName("检查范围外要素类")]
        [ReadOnly(true)]
        string OutFeatureClassName
        {
            get;
            set;
        }

        [ReadOnly(true)]
        [DisplayName("错误要素")]
        int OID1
        {
            get;
            set;
        }

        /// <summary>
        /// Confirm is the only visible property the grid lets a user edit.
        /// </summary>
        [DisplayName("是否确认")]
        [ReadOnly(false)]
        bool Confirm
        {
            get;
            set;
        }
    }
}
