/*
 * Splits one metadata text line into whitespace-separated columns: a leading all-digit index, then
 * up to two more single tokens, then the trimmed remainder as one last column. DisassembleString
 * first checks that the trimmed line holds any space or tab. It then peels tokens off the front
 * with getStringBerforeSpace, which returns the first token and hands back the rest through its
 * out parameter. Both helpers turn spaces and tabs into CHAR_SEPARATOR before splitting.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class Disassembler
    {
        /// <summary>
        /// Placeholder that spaces and tabs are turned into before splitting; any of this character
        /// already present in a line is treated as a column break too.
        /// </summary>
        private const Char CHAR_SEPARATOR = '▓';
        /// <summary>
        /// 对一个字符串进行分解，分解成如下三个字符串（按序排列）：
        /// 	序号字段：数字
        /// 	属性值1：如果为中文或字母开头，则不包括空格。如果出现纯粹数字（如256EH1），暂时不处理。
        /// 	属性值2：包括空格的字串到换行（可能为空）
        /// </summary>
        public static System.Collections.Generic.IList<string> DisassembleString(string linestr)
        {
            // Returns 0 to 4 items. A line with no inner whitespace, or whose first token holds a
            // non-digit, gives an empty list. For example, "12 名称 值 a b" yields "12", "名称", "值",
            // "a b", and "12 名称" yields just "12", "名称".
            System.Collections.Generic.IList<string> result = new System.Collections.Generic.List<string>();
            string value = "";

            if (containMoreThan2Cols(linestr))
            {
                linestr = linestr.Trim();

                value = getStringBerforeSpace(linestr, out linestr);
                // Char.IsDigit accepts any Unicode decimal digit, so full-width digits also pass
                // as an index.
                foreach (char ch in value)
                {
                    if (!Char.IsDigit(ch))
                        return result;
                }
                result.Add(value);
                value = getStringBerforeSpace(linestr, out linestr);
                if (value != String.Empty)
                {
                    result.Add(value);
                    value = getStringBerforeSpace(linestr, out linestr);
                    if (value != String.Empty)
                    {
                        result.Add(value);
                        // Whatever follows the third token is kept whole, inner spaces included,
                        // as the fourth item.
                        if (linestr != String.Empty)
                        {
                            result.Add(linestr);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 是否包括2列以上
        /// </summary>
        /// <param name="linestr"></param>
        /// <returns></returns>
        private static bool containMoreThan2Cols(string linestr)
        {
            linestr = linestr.Trim();

            // Runs of spaces collapse to one separator, but each tab becomes its own, so split
            // pieces can be empty. Only a count of at least 2, meaning some space or tab inside
            // the trimmed line, matters here.
            linestr = System.Text.RegularExpressions.Regex.Replace(linestr, @"[ ]+", CHAR_SEPARATOR.ToString());
            linestr = System.Text.RegularExpressions.Regex.Replace(linestr, @"[\t]", CHAR_SEPARATOR.ToString());

            if (linestr.Split(CHAR_SEPARATOR).Length >= 2)
                return true;

            return false;
        }

        /// <summary>
        /// 第一部分与之余的部分之间，是按空格分隔。
        /// 	获取strValue开头的字符串，直接到空格处为止
        /// 	获取的方式如下：
        /// 		1、先由Trim()去掉首尾空格
        /// 		2、将strValue内的空格替换为AddingSeprator
        /// 		3、获取第一个Seprator到首字母之间的字符串
        /// 		4、依据该字符串的长度，获得leftString
        /// </summary>
        /// <param name="strValue"></param>
        /// <param name="leftString"></param>
        /// <returns></returns>
        private static string getStringBerforeSpace(string strValue, out string leftString)
        {
            // Example: "  12  名称\t值" gives result "12" and leftString "名称\t值". Blank input returns
            // "" for both.
            string strTMP = strValue.Trim();
            string result = "";
            if (strTMP != String.Empty)
            {
                //获取空格或tab之前的部分
                //目的是获取行开始后的第一部分
                strTMP = System.Text.RegularExpressions.Regex.Replace(strTMP, @"[ ]+", CHAR_SEPARATOR.ToString());
                strTMP = System.Text.RegularExpressions.Regex.Replace(strTMP, @"[\t]+", CHAR_SEPARATOR.ToString());

                if (!strTMP.Contains(CHAR_SEPARATOR.ToString()))
                {
                    result = strTMP;
                    leftString = "";
                    return result;
                }
                result = strTMP.Split(CHAR_SEPARATOR)[0];

                int restStart = -1;

                //找到取出结果result的最后一个开始位置，并把之后的字符串视为leftString
                restStart = strValue.IndexOf(result);
                restStart = restStart + result.Length;
                leftString = strValue.Substring(restStart).Trim();
            }
            else
            {
                leftString = "";
            }

            return result;
        }

    }
}
