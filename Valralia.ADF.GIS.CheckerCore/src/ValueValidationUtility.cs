/*
 * Static string validators for the checker's input values. The number checks parse with the
 * current culture's int, float or double parsers, some only after a regex that limits the shape of
 * the text. These checks log any exception, null input included, and return false. The text-shape
 * checks rely on a regex alone with no try, so a null value throws from Regex.IsMatch. Every
 * method returns true only when all of its conditions hold.
 */
using System;
using System.Text.RegularExpressions;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class ValueValidationUtility
    {
        /// <summary>
        /// 判断一个字符串是否为int类型
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsInt32(string numeric)
        {
            try
            {
                // Every rejected string is logged as an error, including ordinary input such as
                // "abc" or "3000000000", which overflows Int32. "-7" passes, and int.Parse also
                // accepts surrounding spaces, so " 7 " passes too.
                Int32 rst = int.Parse(numeric);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为int类型,且大于等于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsInt32GEZero(string numeric)
        {
            try
            {
                Int32 rst = int.Parse(numeric);
                // Zero counts: "0" passes and "-1" fails.
                if (rst < 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为int类型,且大于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsInt32GZero(string numeric)
        {
            try
            {
                Int32 rst = int.Parse(numeric);
                // Zero fails here: "0" is false and "1" is true.
                if (rst <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为int类型,且小于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsInt32LZero(string numeric)
        {
            try
            {
                Int32 rst = int.Parse(numeric);
                // Any value from 0 upward fails, so "0" is false and "-1" is true.
                if (rst >= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为int类型,且小于等于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsInt32LEZero(string numeric)
        {
            try
            {
                Int32 rst = int.Parse(numeric);
                // Zero passes, so "0" and "-5" are true while "1" is false.
                if (rst > 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为int类型,且等于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsInt32EZero(string numeric)
        {
            try
            {
                Int32 rst = int.Parse(numeric);
                // Any text that int.Parse reads as zero passes, for example "0", "00" or "-0".
                if (rst != 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为single类型
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsSingle(string numeric)
        {
            try
            {
                // Anything float.Parse reads in the current culture passes, signs and exponents
                // included. For example, "-2.5" and "1e3" are both true.
                Single rst = float.Parse(numeric);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为single类型,且大于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsSingleGZero(string numeric)
        {
            try
            {
                //90.1表达式
                string Match90PatternStr = "^[0-9]+[.]?[0-9]*$";
                // The pattern needs at least one leading digit, then an optional point and more
                // digits, with no sign or exponent. "0.5" and "12." pass, ".5" and "+1" do not.
                // Text such as "0.0" passes the pattern but parses to zero and is rejected below.
                if (!Regex.IsMatch(numeric, Match90PatternStr))
                {
                    return false;
                }
                Single rst = float.Parse(numeric);
                if (rst <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为single类型,且小于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsSingleLZero(string numeric)
        {
            try
            {
                //-90.1表达式
                string MatchDMinus90PatternStr = @"^[-][0-9]+[.]?[0-9]*$";
                // The pattern needs a leading minus and at least one digit before any point.
                // "-0.5" passes and "-.5" does not. "-0" passes the pattern but parses to 0 and
                // fails below.
                if (!Regex.IsMatch(numeric, MatchDMinus90PatternStr))
                {
                    return false;
                }
                Single rst = float.Parse(numeric);
                if (rst >= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否属于0到9范围
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsZero2Nine(string numeric)
        {
            try
            {
                //"^[0-9]$"表达式
                string ZeroToNinePatternStr = @"^[0-9]$";
                // Exactly one character from 0 to 9 passes. "7" is true, while "10", "-1" and ""
                // are false.
                if (!Regex.IsMatch(numeric, ZeroToNinePatternStr))
                {
                    return false;
                }
                Int32 rst = int.Parse(numeric);
                
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为double类型
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsDouble(string numeric)
        {
            try
            {
                // Anything double.Parse reads in the current culture passes, signs and exponents
                // included. Failures are logged.
                Double rst = double.Parse(numeric);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为double且大于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsDoubleGZero(string numeric)
        {
            try
            {
                //90.1表达式
                string Match90PatternStr = "^[0-9]+[.]?[0-9]*$";
                // Same shape rule as IsSingleGZero: digits, an optional point, more digits and no
                // sign. "0" and "0.000" pass the pattern but fail the greater-than-zero test.
                if (!Regex.IsMatch(numeric, Match90PatternStr))
                {
                    return false;
                }

                Double rst = double.Parse(numeric);               
                if (rst <= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否为double且小于0
        /// </summary>
        /// <param name="numeric">需要转换的字符串</param>
        /// <returns>如果不能转换则返回False，反之返回True</returns>
        public static bool IsDoubleLZero(string numeric)
        {
            try
            {
                //-90.1表达式
                string MatchDMinus90PatternStr = @"^[-][0-9]+[.]?[0-9]*$";
                // "-3.25" passes. "-0.0" matches the pattern but parses to zero and is rejected.
                if (!Regex.IsMatch(numeric, MatchDMinus90PatternStr))
                {
                    return false;
                }
                Double rst = double.Parse(numeric);
                if (rst >= 0)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);

                return false;
            }
        }

        /// <summary>
        /// 判断一个字符串是否都为空格
        /// </summary>
        /// <param name="value">需要转换的字符串</param>
        /// <returns></returns>
        public static bool IsWhitespaceString(string value)
        {
            //表达式"^[ \f\n\r\t\v]+$"或 表达式 "^[ \\f\\n\\r\\t\\v]+$"
            string patternStr = @"^[ \f\n\r\t\v]+$";
            // Not wrapped in try, so a null value makes Regex.IsMatch throw. The class holds the
            // space, form feed, newline, carriage return, tab and vertical tab; the empty string
            // fails.
            if (!Regex.IsMatch(value, patternStr))
            {
                return false;
            }

            return true;
        }

 

        /// <summary>
        /// 验证（数字）是否为数字
        /// </summary>
        public static bool IsNumberString(string value)
        {
            //数字表达式
            string patternStr = @"^[0-9]$|^[1-9][0-9]+$|^[1-9]+?\.?[0-9]*$|^0+\.?[0-9]*$";      
            // There are four alternatives: a single digit ("7"), a multi-digit integer without a
            // leading zero ("120"), digits 1 to 9 with an optional fraction ("3.5"), or leading
            // zeros with an optional fraction ("0.25", "007"). No sign or exponent is accepted,
            // and "" fails.
            if (!Regex.IsMatch(value, patternStr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证用户名是否有效
        /// </summary>
        public static bool IsLetterString(string value)
        {
            //表达式
            string patternStr = @"^[A-Za-z]+$";            
            // Accepts one or more letters A to Z in either case. Digits, spaces and "" fail.
            if (!Regex.IsMatch(value, patternStr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证用户名是否有效   只含有大写字母
        /// </summary>
        public static bool IsUpperLetterString(string value)
        {
            //表达式
            string patternStr = @"^[A-Z]+$";
            // Uppercase letters only: "ABC" passes, while "AbC" and "" fail.
            if (!Regex.IsMatch(value, patternStr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证用户名是否有效   只含有小写字母
        /// </summary>
        public static bool IsLowerLetterString(string value)
        {
            //表达式
            string patternStr = @"^[a-z]+$";            
            // Lowercase letters only: "abc" passes, while "abC" and "" fail.
            if (!Regex.IsMatch(value, patternStr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证一个字符串是否为一般字符串(由数字，大小写字母，汉字和下划线组成)
        /// </summary>
        /// <param name="value">需要验证的字符串</param>
        /// <returns></returns>
        public static bool IsCommonString(string value)
        {
            //表达式
            string patternStr = @"^[0-9A-Za-z_一-龥]+$";
            // Accepts one or more digits, ASCII letters, underscores or characters in the
            // pattern's 一 to 龥 range. For example, "layer_01" passes, while spaces, hyphens and ""
            // fail.
            if (!Regex.IsMatch(value, patternStr))
            {
                return false;
            }
            return true;
        }
    }
}
