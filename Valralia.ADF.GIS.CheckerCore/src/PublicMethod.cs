/*
 * Provides two TypeConverter classes for property grids. EnumValuesExConverter shows any
 * EnumValuesEx as one fixed text and turns any typed string into a newly constructed EnumValuesEx.
 * DicInfoInputConverter offers three fixed names in a drop-down that still accepts free text. It
 * also holds a parser that reads a marker-delimited file into pairs of dictionary name and
 * comma-joined codes.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 属性到文本的转换定义
    /// </summary>
    public class EnumValuesExConverter : TypeConverter
    {
        private EnumValuesEx values;
        /// <summary>
        /// Adds EnumValuesEx as an allowed target; the base converter decides every other target.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(EnumValuesEx))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Every EnumValuesEx, whatever it contains, shows as the same fixed text.
            if (destinationType == typeof(string) && value is EnumValuesEx)
            {
                return "字典";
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

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
           object value)
        {
            // An EnumValuesEx passes through unchanged.
            if (value is EnumValuesEx)
            {
                return value;
            }
            if (value is string)
            {
                EnumValuesEx enumValues;

                try
                {
                    // The string's content is ignored; any text yields a new EnumValuesEx.
                    string str = (string)value;
                    enumValues = new EnumValuesEx();
                    return enumValues;
                }
                catch
                {
                    throw new ArgumentException(
                        "无法将“" + (string)value + "”转换为 EnumValues 类型");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class DicInfoInputConverter : StringConverter
    {
        /// <summary>
        /// Returning true here, with false from GetStandardValuesExclusive, gives a drop-down whose
        /// entries the user may replace with typed text.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override TypeConverter.StandardValuesCollection
          GetStandardValues(ITypeDescriptorContext context)
        {
            // The three entries are fixed here, not read from a file.
            List<string> names = new List<string>();
          
            names.Add("5000非本图层要素检查配置文件");
            names.Add("2000非本图层要素检查配置文件");
            names.Add("10000非本图层要素检查配置文件");

            return new StandardValuesCollection(names.ToArray());
        }

        /// <summary>
        /// Logs and returns null if the file cannot be opened or parsing throws.
        /// </summary>
        private Dictionary<string, string> GetDicInfo(string filePath)
        {
            try
            {
                System.IO.FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs);
                sr.BaseStream.Seek(0, SeekOrigin.Begin);
                Dictionary<string, string> dicss = new Dictionary<string, string>();

                string dicName = string.Empty;
                string code = string.Empty;
                string line = sr.ReadLine();

                while (line != null)
                {
                    //读取字典名
                    if (line.Contains("★"))
                    {
                        // The name is the text between the first '[' and the first ']' on the
                        // marker line; a line without brackets makes Substring throw, which ends
                        // in null.
                        dicName = line.Substring(line.IndexOf("[") + 1, line.IndexOf("]") - line.IndexOf("[") - 1);
                        code = string.Empty;
                        line = sr.ReadLine();

                        //读取一个字典的数据库内容
                        while (line != null)
                        {
                            // The next ★ line ends this dictionary and stays in line, so the outer
                            // loop starts the next dictionary with it.
                            if (line.Contains("★"))
                            {
                                break;
                            }
                            if (line.Contains("▲"))
                            {
                                // Each ▲ line adds its bracketed code plus a comma, so "▲[01]"
                                // then "▲[02]" build "01,02,".
                                code += line.Substring(line.IndexOf("[") + 1, line.IndexOf("]") - line.IndexOf("[") - 1) + ",";
                                line = sr.ReadLine();
                            }
                            else
                            {
                                line = sr.ReadLine();
                            }
                        }
                        // Cutting the trailing comma gives "01,02". A dictionary with no ▲ lines
                        // leaves code empty, LastIndexOf returns -1 and Substring throws, so the
                        // method returns null, as it also does for a repeated dictionary name.
                        dicss.Add(dicName, code.Substring(0, code.LastIndexOf(",")));

                    }
                    else
                    {
                        line = sr.ReadLine();
                    }
                }
                sr.Close();
                return dicss;
            }
            catch (Exception e)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                return null;
            }
        }
    }
}
