/*
 * Converts between strings and CheckFile for the component model. A string becomes a new CheckFile
 * whose FilePath is that whole string, while a CheckFile becomes only the file name of its path.
 * The two directions are therefore not symmetric: the folder part is dropped on display, and any
 * string converted back is stored as the complete path.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 把检查结果文件转换为string类型
    /// </summary>
    public class CheckFileConverter : TypeConverter
    {
        /// <summary>
        /// 确定是否能转换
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
        /// 从value中转换为string
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            try
            {
                // Only strings are handled here; any other source type goes to the base
                // TypeConverter, which throws NotSupportedException for types it cannot convert.
                if (value is string && value != null)
                {
                    CheckFile checkFile = new CheckFile();
                    checkFile.FilePath = (string)value;
                    return checkFile;
                }
                return base.ConvertFrom(context, culture, value);            
            }
            catch (Exception e)
            {
                // Any failure, including the base converter's NotSupportedException, is rethrown
                // as a plain Exception carrying only the message, so callers never see the
                // original exception type.
                throw new Exception(e.Message);                
            }
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value is CheckFile)
            {
                CheckFile result = (CheckFile)value;
                // Only the name part is returned, e.g. a FilePath of out\result.mdb gives
                // result.mdb; a null FilePath gives null.
                string fileName = Path.GetFileName(result.FilePath);
                return fileName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }       
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }       
        /// <summary>
        /// Returning true marks the standard value list, when one is offered, as exclusive, so a
        /// property grid accepts only its entries.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
        
    }
}
