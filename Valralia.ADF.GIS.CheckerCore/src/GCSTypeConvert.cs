/*
 * Converts between GCSClass and the text shown for it in a property grid. ConvertTo formats a
 * GCSClass as the string EnumMapHelper maps from its GcsType. ConvertFrom reverses this by
 * matching the text against the mapped string of every enumDatum value, and falls back to a
 * case-insensitive parse of the enum name. Any other source or target type is handed to the base
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    ///坐标类型转换器 
    /// </summary>
    public class GCSTypeConvert : TypeConverter
    {
        /// <summary>
        /// ConvertTo stores the value it is formatting here and reads it back within the same call;
        /// ConvertFrom does not use it.
        /// </summary>
        private GCSClass gcsClass;

        /// <summary>
        /// 是否可以转换
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Declares GCSClass as a supported target; every other target type is decided by the
            // base converter.
            if (destinationType == typeof(GCSClass))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// 转换为目标类型
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is GCSClass)
            {
                string strInfo = string.Empty;
                GCSClass gcs = (GCSClass)value;

                this.gcsClass = gcs;

                // Every branch, the final else included, makes the same GetStringFromEnum call, so
                // the resulting text depends only on the GcsType value.
                if (gcsClass.GcsType == enumDatum.enumCUSTOM)
                    strInfo = EnumMapHelper.GetStringFromEnum(gcsClass.GcsType);
                else if (gcsClass.GcsType == enumDatum.enumXIAN1980)
                    strInfo = EnumMapHelper.GetStringFromEnum(gcsClass.GcsType);
                else if (gcsClass.GcsType == enumDatum.enumBEIJING1954)
                    strInfo = EnumMapHelper.GetStringFromEnum(gcsClass.GcsType);
                else if (gcsClass.GcsType == enumDatum.enumCGCS2000)
                    strInfo = EnumMapHelper.GetStringFromEnum(gcsClass.GcsType);
                else
                    strInfo = EnumMapHelper.GetStringFromEnum(gcsClass.GcsType);     

                return strInfo;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// 是否可以转换
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// 从源类型转换
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string _value = (string)value;
                    GCSClass gcs = new GCSClass();
                    enumDatum? found = null;
                    // The loop has no break, so if two values map to the same text, the one that
                    // comes last in Enum.GetValues order wins.
                    foreach (enumDatum d in Enum.GetValues(typeof(enumDatum)))
                    {
                        if (EnumMapHelper.GetStringFromEnum(d) == _value)
                            found = d;
                    }
                    // When no mapped text matches, Enum.Parse accepts a member name in any case or
                    // a numeric string. For example, "enumcgcs2000" gives enumDatum.enumCGCS2000.
                    gcs.GcsType = found ?? (enumDatum)Enum.Parse(typeof(enumDatum), _value, true);
                    return gcs;
                }
                catch
                {
                    // Any failure, including Enum.Parse rejecting unknown text, is rethrown as an
                    // ArgumentException whose message contains the input; the original exception
                    // is not attached.
                    throw new ArgumentException("无法将“" + (string)value + "”转换为 CheckClass 类型");
                }
            }

            // Non-string input goes to the base class, which throws NotSupportedException for
            // types it cannot convert.
            return base.ConvertFrom(context, culture, value);
        }


    }
}
