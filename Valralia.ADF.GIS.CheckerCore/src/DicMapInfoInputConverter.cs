/*
 * Converts between a DicMapInfoInput and the text file path shown for it in a property grid.
 * Turning a path into an object also loads the file, and each non-empty line, trimmed, becomes one
 * entry of FilterValues. Turning the object back into text yields only its path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using DevExpress.XtraEditors;
using System.Drawing.Design;
using Valralia.ADF.GIS.Utility;
using System.Windows.Forms;


namespace Valralia.ADF.GIS.CheckerCore
{
    public class DicMapInfoInputConverter : TypeConverter
    {
        //判断是否支持这种类型转换
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reports DicInfoInput as an extra supported target; every other type is left to the
            // base converter.
            if (destinationType == typeof(DicInfoInput))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        //转换的具体方法
       public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            //类型转换，将DicMapInfoInput转string
            if (destinationType == typeof(string) && value is DicMapInfoInput)
            {
                // The string form is just TxtPath and FilterValues are not written out, so they
                // are rebuilt from the file whenever that string is converted back.
                string strPath = (value as DicMapInfoInput).TxtPath;
                return strPath;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

       //判断是否支持，将指定类型转换为对象类型
       public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
       {
           if (sourceType == typeof(string))
           {
               return true;
           }

           return base.CanConvertFrom(context, sourceType);
       }

       //转换的具体方法
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            //类型转换，将string转DicMapInfoInput
            if (value is string)
            {
                try
                {
                    string filePath = (string)value;
                    DicMapInfoInput info = new DicMapInfoInput();
                    info.TxtPath = filePath;
                    // A non-empty path to a file that does not exist shows a message and still
                    // returns an object that keeps the path, with FilterValues null. An empty path
                    // skips this test and reaches GetDicInfo, which returns null for it.
                    if (!string.IsNullOrEmpty(filePath) && !File.Exists(filePath))
                    {
                        info.FilterValues = null;
                        DevMessageUtil.ShowMessageDialog("文件打开失败！");
                        return info;
                    }
                    info.FilterValues = GetDicInfo(filePath);
                    return info;
                }
                catch
                {
                    // Any exception raised during the conversion becomes an ArgumentException
                    // naming the input text.
                    throw new ArgumentException("无法将“" + (string)value + "”转换为 DicMapInfoInput 类型");
                }
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Reads the file line by line. Empty lines are skipped, but a line of only spaces passes
        /// the test and is added as an empty string after trimming: lines "A", "", " B " give ["A",
        /// "B"]. A null or empty path, or a read error (which is logged), returns null.
        /// </summary>
        private List<string> GetDicInfo(string filePath)
        {

            try
            {
                if (filePath != null && !string.IsNullOrEmpty(filePath))
                {
                    FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    StreamReader fs = new StreamReader(fileStream);
                    fs.BaseStream.Seek(0, SeekOrigin.Begin);

                    List<string> LstString = new List<string>();

                    string strLine = fs.ReadLine();
                    while (strLine != null)
                    {
                        if (!string.IsNullOrEmpty(strLine))
                        {
                            LstString.Add(strLine.Trim());
                        }
                        strLine = fs.ReadLine();
                    }
                    fs.Close();
                    return LstString;
                }
                return null;
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }
    
    }

}
