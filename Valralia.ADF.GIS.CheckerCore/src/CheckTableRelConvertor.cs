/*
 * Converts EnumTableRelation values to and from display text for designers and property grids.
 * ConvertTo returns the description text of the matching TableRelEnum member, and ConvertFrom
 * compares a string with those same texts, so text written by one reads back through the other.
 * Both directions fall back to ManyToMany for anything that is not OneToOne or OneToMany.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 定义用于允许不同的用户界面 (UI) 类型的编辑器，从而编辑某个对象类型的转换器
    /// </summary>
    class CheckTableRelConvertor : TypeConverter
    {
        #region ctor
        /// <summary>
        /// 初始化类CheckTableRelConvertor的一个新实例
        /// </summary>
        public CheckTableRelConvertor () : base ()
		{
		}
        #endregion

        #region 方法
        /// <summary>
        /// 获取一个值，该值指示此转换器是否可以将对象转换为指定的类型
        /// </summary>
        /// <param name="context">ITypeDescriptorContext，提供格式上下文</param>
        /// <param name="destinationType">Type，指定要转换到的类型</param>
        /// <returns>如果可以执行此转换，则为true;否则为false</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reads context.PropertyDescriptor, so a descriptor context is required; string output
            // is offered only for properties declared as EnumTableRelation.
            if (destinationType==typeof(string) && context.PropertyDescriptor.PropertyType == typeof(EnumTableRelation)) 
                return true;
            else
                return base.CanConvertTo (context, destinationType);
        }
        /// <summary>
        /// 获取一个值，该值指示此转换器是否可以从指定的上下文类型转换为对象
        /// </summary>
        /// <param name="context">ITypeDescriptorContext，提供格式上下文</param>
        /// <param name="srcType">Type，指定要从其中进行转换的类型</param>
        /// <returns>如果可以执行此转换，则为true;否则为false</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            // Any string is accepted, whatever the property type.
            if (srcType==typeof(string)) 
                return true;
            else
                return base.CanConvertFrom (context, srcType);
        }
        /// <summary>
        /// 将给定值对象转换为指定的类型
        /// </summary>
        /// <param name="context">一个格式上下文。使用此上下文可获取有关该环境的附加信息</param>
        /// <param name="srcCulture">要用作当前区域性的CultureInfo</param>
        /// <param name="src">要转换的Object</param>
        /// <returns>表示转换的对象</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo srcCulture, object src)
        {
            if (src is string) 
            {
                // The comparisons are exact and case-sensitive; text matching neither label, such
                // as a misspelled one, becomes ManyToMany without an error.
                if ((string)src==TableRelEnum.OneToOne.GetDescriptionText()) 
                    return EnumTableRelation.OneToOne;
                else if ((string)src==TableRelEnum.OneToMany.GetDescriptionText()) 
                    return EnumTableRelation.OneToMany;
                else
                    return EnumTableRelation.ManyToMany;
            }
            // Non-string sources go to the base TypeConverter, which throws NotSupportedException.
            return base.ConvertFrom (context, srcCulture, src);
        }
        /// <summary>
        /// 将给定值对象转换为指定的类型
        /// </summary>
        /// <param name="context">一个格式上下文。使用此上下文可获取有关该环境的附加信息</param>
        /// <param name="srcCulture">要用作当前区域性的CultureInfo</param>
        /// <param name="src">要转换的Object</param>
        /// <param name="destinationType">转换值时使用的类型</param>
        /// <returns>表示转换的对象</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo srcCulture, object src, Type destinationType)
        {
            // destinationType is not consulted here; for an EnumTableRelation property the result
            // is always the label string.
            if (context.PropertyDescriptor.PropertyType == typeof(EnumTableRelation)) 
            {
                // src must be a boxed EnumTableRelation; a null src throws NullReferenceException
                // on unboxing.
                EnumTableRelation relation = (EnumTableRelation)src;
                switch (relation) 
                {
                    case EnumTableRelation.OneToOne:
                        return TableRelEnum.OneToOne.GetDescriptionText();
                    case EnumTableRelation.OneToMany:
                        return TableRelEnum.OneToMany.GetDescriptionText();
                    // Covers ManyToMany and any undefined number, so (EnumTableRelation)7 also
                    // shows the ManyToMany label.
                    default :
                        return TableRelEnum.ManyToMany.GetDescriptionText();
                }
            }
			return base.ConvertTo (context, srcCulture, src, destinationType);
        }
        #endregion
    }
}
