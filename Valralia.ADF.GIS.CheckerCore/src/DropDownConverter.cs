/*
 * Supplies a fixed drop-down list of choices for a property grid entry. The choices come from the
 * MetaConfigList attribute on the property being edited, and only those choices may be picked.
 */
using System;
using System.ComponentModel;//要添加的引用
using System.Windows.Forms;//要添加的引用

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class DropDownConverter : System.ComponentModel.TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            //可用在属性上表明子属性可以用“三角”样式的按钮指定一组标准值。 
            //更详细地说，当返回 true 时， GetStandardValues() 方法会被调用以便返回属性可支持的标准值列表。 
            //当将这个方法重载并设置为返回 true 时，还应该重载 GetStandardValues() 方法。
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            //GetStandardValues() 返回的所有值都是合法的，但如果此方法返回 true，则用户只能选择其中一个值并且不能创建自己的值。

            return true;

        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The edited property must carry a MetaConfigList attribute, and its LstValue becomes
            // the list of choices, in that order.
            MetaConfigList objs = (MetaConfigList)context.PropertyDescriptor.Attributes[typeof(MetaConfigList)];
            StandardValuesCollection collection = new StandardValuesCollection(objs.LstValue);
            return collection;

        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reports every destination type as convertible, while the conversion itself is left
            // to the base TypeConverter.
            return true;
        }
    }
}
