/*
 * Holds serializable data types for the checker: a datum reference with naming fields and a
 * spheroid link, a CheckFields collection of CheckField items, and a QualityElement node that can
 * sit in a tree through Parent and ChildItems. CheckFields.ToString and
 * CheckFieldConverter.ConvertTo both render a field as an owner name, a dot and the field name.
 * ConvertFrom goes the other way by putting the whole text into Name, so text produced by
 * ConvertTo does not split back into its owner and name parts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 参考系引用。
    /// </summary>
    [Serializable]
    public class DatumReference
    {
        /// <summary>
        /// None of these backing fields has a default or a check, so any property may be null until
        /// a caller sets it.
        /// </summary>
        private string name;
        /// <summary>
        /// GetName
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string aliasName;
        /// <summary>
        /// GetAliasName
        /// </summary>
        public string AliasName
        {
            get { return aliasName; }
            set { aliasName = value; }
        }

        private string remark;
        /// <summary>
        /// GetRemark
        /// </summary>
        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        private string abbreviation;
        /// <summary>
        /// 坐标系统缩写
        /// </summary>
        public string Abbreviation
        {
            get { return abbreviation; }
            set { abbreviation = value; }
        }

        private SpheroidReference spheroidRef;
        /// <summary>
        /// GetSpheroidRef
        /// </summary>
        public SpheroidReference SpheroidRef
        {
            get { return spheroidRef; }
            set { spheroidRef = value; }
        }
    }

    /// <summary>
    /// CheckFields
    /// </summary>
    [Serializable]
    [Editor(typeof(CheckFieldsUITypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(CheckFieldsConverter))]
    public class CheckFields
    {
        /// <summary>
        /// The list is untyped, but the indexers and ToString cast each element to CheckField. Any
        /// other element type throws InvalidCastException when it is read.
        /// </summary>
        private ArrayList fields=null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckFields()
        {
            // The list starts empty so the indexers and ToString work on a new instance without a
            // null check.
            fields = new ArrayList();
        }

        /// <summary>
        /// Fields
        /// </summary>
        public ArrayList Fields
        {
            get { return fields; }
            // The setter replaces the whole list. Callers should pass a non-null list, because the
            // indexers and ToString read Count and enumerate it directly.
            set { fields = value; }
        }    

        /// <summary>
        /// 检查字段列表
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>字段值或NULL</returns>
        public CheckField this[int index]
        {
            get
            {
                // An out-of-range index gives null instead of throwing. With three fields, both
                // index 3 and index -1 return null.
                if (index >= 0 && index < fields.Count)
                    return (CheckField)fields[index];
                return null;
            }
            
        }

        /// <summary>
        /// 检查字段列表
        /// </summary>
        /// <param name="name">检查字段名</param>
        /// <returns>字段值或NULL</returns>
        public CheckField this[string name]
        {
            get
            {
                // This is a linear scan using case-sensitive string equality. With duplicate names
                // the first match wins, and no match returns null.
                foreach (CheckField field in fields)
                {
                    if (field.Name == name)
                        return field;
                }
                return null;
            }

        }

        /// <summary>
        /// 转换为字符串
        /// </summary>
        /// <returns>转换后的字符串</returns>
        public override string ToString()
        {
            string value = "";
            foreach (CheckField field in fields)
            {
                // The empty-string test marks the first item, which gets no leading comma; every
                // entry holds at least ".", so value is never empty again. Fields A in class Roads
                // and B in class Rivers give "Roads.A,Rivers.B", and an empty list gives "".
                if (value == "")
                {
                    value = field.CheckClassName+"."+field.Name;
                    continue;
                }
                value = value + "," + field.CheckClassName + "." + field.Name;
            }
            return value;
        }
    }

    /// <summary>
    /// CheckFieldConverter
    /// </summary>
    public class CheckFieldConverter : TypeConverter
    {
        /// <summary>
        /// 检查字段
        /// </summary>
        private CheckField curfield;

        /// <summary>
        /// CanConvertTo
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="destinationType">目标类型</param>
        /// <returns>bool</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // CheckField is reported as a target type. ConvertTo itself handles only string
            // targets and passes every other case to the base class.
            if (destinationType == typeof(CheckField))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// ConvertTo
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="culture">culture</param>
        /// <param name="value">值</param>
        /// <param name="destinationType">目标类型</param>
        /// <returns>转换后的结果</returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is CheckField)
            {
                CheckField chkfield = (CheckField)value;
                // The last converted field is kept on the converter instance.
                curfield = chkfield;
                string ret = "";
                // The owner is chosen in order: CheckClass, then CheckTable, then none. A field
                // AREA in class Parcels gives "Parcels.AREA", and with neither owner set the
                // result is just "AREA".
                if (curfield.CheckClass != null)
                {
                    ret = curfield.CheckClass.Name + "." + curfield.Name;
                }
                else if (curfield.CheckTable != null)
                {
                    ret = curfield.CheckTable.Name + "." + curfield.Name;
                }
                else
                {
                    ret = curfield.Name;
                }
                return ret;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// CanConvertFrom
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="sourceType">源类型</param>
        /// <returns>bool</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// ConvertFrom
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="culture">culture</param>
        /// <param name="value">值</param>
        /// <returns>转换结果</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The whole input becomes Name without splitting on the dot, and CheckClass and
            // CheckTable stay unset. So "Parcels.AREA" yields a field whose Name is
            // "Parcels.AREA".
            if (value is string)
            {
                try
                {
                    string strExp = (string)value;
                    CheckField field = new CheckField();
                    field.Name = (string)value;
                    return field;
                }
                catch
                {
                    // Any error while building the field is rethrown as ArgumentException, quoting
                    // the input text.
                    throw (new ArgumentException("无法将“" + (string)value + "”转换为 CheckField 类型"));
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>
    /// 质检质量元素类
    /// </summary>
    [Serializable]
    public class QualityElement
    {
        private string _qualityCode = string.Empty;

        private string m_strName = string.Empty;

        /// <summary>
        /// 子列表
        /// </summary>
        private ArrayList m_lstChildItems=null;

        /// <summary>
        /// Parent is typed as object, so it may hold a QualityElement or any other node; nothing
        /// checks what is assigned.
        /// </summary>
        private object m_objParent = null;

        /// <summary>
        /// The child list is created here. ChildItems has no setter, so this list is the only one
        /// the element exposes.
        /// </summary>
        public QualityElement()
        {
            m_lstChildItems = new ArrayList();
        }

        /// <summary>
        /// 获取或设置父节点
        /// </summary>
        public object Parent
        {
            get
            {
                return this.m_objParent;
            }
            set
            {
                this.m_objParent = value;
            }
        }

        /// <summary>
        /// 获取或设置质检质量元素编码
        /// </summary>
        public string QualityCode
        {
            get
            {
                return this._qualityCode;
            }
            set
            {
                this._qualityCode = value;
            }
        }

        /// <summary>
        /// 获取子列表
        /// </summary>
        public  ArrayList ChildItems
        {
            get
            {
                // Adding to this list does not set the child's Parent, so callers keep both links
                // in step themselves.
                return this.m_lstChildItems;
            }
        }

        /// <summary>
        /// 获取或设置名称
        /// </summary>
        public string Name
        {
            get
            {
                return this.m_strName;
            }
            set
            {
                this.m_strName = value;
            }
        }

    }
}
