using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// Lets the property grid show DatumType values under readable coordinate-system names instead
    /// of the raw enum member names.
    /// </summary>
    public class DatumConvert : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(Valralia.ADF.GIS.CheckerCore.Rules.DatumType))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        //Converts the given object to another type. The most common types to convert 
        //are to and from a string object. The default implementation will make a call 
        //to ToString on the object if the object is valid and if the destination
        //type is string. If this cannot convert to the desitnation type, this will 
        //throw a NotSupportedException.
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only DatumType to string is handled here. Each name gives the datum and whether it
            // uses 3 or 6 degree zones.
            if (destinationType == typeof(string) && value is Valralia.ADF.GIS.CheckerCore.Rules.DatumType)
            {
                Valralia.ADF.GIS.CheckerCore.Rules.DatumType e = (Valralia.ADF.GIS.CheckerCore.Rules.DatumType)value;
                if (e == Rules.DatumType.enum1980With3)
                    return "1980西安坐标系(3度分带)";
                else if (e == Rules.DatumType.enum1980With6)
                    return "1980西安坐标系(6度分带)";
                else if (e == Rules.DatumType.enum1954With6)
                    return "1954北京坐标系(6度分带)";
                else if (e == Rules.DatumType.enum1954With3)
                    return "1954北京坐标系(3度分带)";
                else if (e == Rules.DatumType.enum2000With3)
                    return "2000国家坐标系(3度分带)";
                else if (e == Rules.DatumType.enum2000With6)
                    return "2000国家坐标系(6度分带)";
            }
            // Values not listed above, and every other destination type, go to the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        // Returns whether this converter can convert an object of
        // the given type to the type of this converter.
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepting strings lets text edited in the grid be written back through ConvertFrom.
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        // Converts the given object to the converter's native type.
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string s = (string)value;
                    return Rules.DatumType.enum1980With3;
                }
                catch
                {
                    throw new ArgumentException("无法将“" + value + "”转换为 EnumTableRelation 类型");
                }
            }
            // Input that is not a string is left to the base converter.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
