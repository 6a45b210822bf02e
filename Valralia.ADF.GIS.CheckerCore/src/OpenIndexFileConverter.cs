/*
 * Lets a property grid show an OpenIndexFile as its FileName and create a new OpenIndexFile from
 * text typed into the grid.
 */
using System;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class OpenIndexFileConverter : TypeConverter
    {
        /// <summary>
        /// Advertises conversion to OpenIndexFile; string targets are still accepted through the
        /// base TypeConverter.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            if (destinationType == typeof(OpenIndexFile))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string) && value is OpenIndexFile && value is OpenIndexFile)
            {
                // Returns the stored FileName as the display text, null if it was never set.
                return ((OpenIndexFile)value).FileName;  
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            { 
                return true; 
            }
            return base.CanConvertFrom(context, sourceType);
        }


        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Any string, including an empty one, becomes a new OpenIndexFile with that FileName;
            // the path is not checked.
            if (value is string)
            {
                try
                {
                    string val = (string)value;
                    OpenIndexFile uai = new OpenIndexFile();
                    uai.FileName = val;
                    return uai;
                }
                catch
                {
                    throw new ArgumentException("无法将“" + (string)value + "”转换为 OpenIndexFile 类型");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
