/*
 * Extends the DevExpress image combo box item with an integer angle and a free-form object, kept
 * beside the inherited description, value and image index. Each constructor forwards its item
 * arguments to the matching base constructor, sets the angle and leaves the extra object null.
 * Assign copies the three inherited properties and carries the angle and object over only when the
 * source is also of this type; ToString joins description and angle.
 */
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 带角度信息的图像下拉列表
    /// </summary>
    [TypeConverter("DevExpress.XtraEditors.Design.ImageComboBoxItemTypeConverter, DevExpress.XtraEditors.Design")]
    public class ImageComboBoxItemEx : ImageComboBoxItem
    {
        #region 成员变量

        int m_degree;//存储的信息：角度信息

        object m_pTag;//存储的信息：临时

        #endregion

        #region 构造函数

        public ImageComboBoxItemEx()
        {
            m_pTag = null;
            m_degree = 0;
        }
        public ImageComboBoxItemEx(int _imageIndex, int degree)
            : base(_imageIndex)
        {
            m_pTag = null;
            m_degree = degree;
        }
        public ImageComboBoxItemEx(object _value, int degree)
            : base(_value, -1)
        {
            m_pTag = null;
            m_degree = degree;
        }
        public ImageComboBoxItemEx([Localizable(true)]string _description, int degree)
            : base(_description)
        {
            m_pTag = null;
            m_degree = degree;
        }
        public ImageComboBoxItemEx(object _value, int _imageIndex, int degree)
            : base(_value, _imageIndex)
        {
            m_pTag = null;
            m_degree = degree;
        }
        public ImageComboBoxItemEx([Localizable(true)]string _description, int _imageIndex, int degree)
            : base(_description, _imageIndex)
        {
            m_pTag = null;
            m_degree = degree;
        }
        public ImageComboBoxItemEx([Localizable(true)]string _description, object _value, int degree)
            : base(_description, _value)
        {
            m_pTag = null;
            m_degree = degree;
        }
        public ImageComboBoxItemEx([Localizable(true)]string _description, object _value, int _imageIndex, int degree)
            : base(_description, _value, _imageIndex)
        {
            m_pTag = null;
            m_degree = degree;
        }

        #endregion

        #region 虚函数重载

        public override void Assign(ImageComboBoxItem pi)
        {
            // A null source leaves this item as it was rather than resetting it.
            if (pi == null)
                return;
            this.Description = pi.Description;
            this.Value = pi.Value;
            this.ImageIndex = pi.ImageIndex;

            if (pi is ImageComboBoxItemEx)
            {
                this.m_degree = ((ImageComboBoxItemEx)pi).Degree;
                this.m_pTag = ((ImageComboBoxItemEx)pi).Tag;
            }
            else
            {
                // A plain base item has no angle or extra object, so these fall back to 0 and null
                // instead of keeping this item's earlier values.
                this.m_degree = 0;
                this.m_pTag = null;
            }
        }
        public override string ToString()
        {
            // Example: description 'North' with an angle of 90 gives 'North_90'.
            return Description + "_" + m_degree.ToString();
        }

        #endregion

        #region 属性

        /// <summary>
        /// 角度（此处默认单位为度）
        /// </summary>
        public int Degree
        {
            get { return m_degree; }
            set { m_degree = value; }
        }

        /// <summary>
        /// This object starts null in every constructor; besides the setter, only Assign from
        /// another item of this type fills it.
        /// </summary>
        public object Tag
        {
            get { return m_pTag; }
            set { m_pTag = value; }
        }

        #endregion
    }
}
