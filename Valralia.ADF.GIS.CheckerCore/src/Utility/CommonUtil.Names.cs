/*
 * Strips the bracketed alias from a "code(alias)" name and can upper-case the code.
 */
namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public partial class CommonUtil
    {
        /// <summary>
        /// 数据结构中图层、表、字段名写作“代码(别名)”（如“DLBM(地类编码)”），取其代码部分，
        /// 全角括号同样处理；不带括号的名称去掉首尾空白后返回。toUpper 为 true 时代码转为大写。
        /// null 或空名称原样返回。
        /// </summary>
        public static string GetNameFromXMLFiedName(string name, bool toUpper = true)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // A bracket at position 0 is ignored, so "(DLBM)" is returned whole.
            int index = name.IndexOfAny(new char[] { '(', '（' });
            string code = (index > 0 ? name.Substring(0, index) : name).Trim();
            return toUpper ? code.ToUpper() : code;
        }
    }
}
