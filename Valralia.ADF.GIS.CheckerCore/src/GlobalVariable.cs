/*
 * Loads the quality model mode switch once from application settings into a static flag that
 * callers can read or overwrite at run time.
 */
using System;
using System.Linq;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 全局变量类
    /// </summary>
    public class GlobalVariable
    {
        //使用全局变量来装车CheckTool.config文件中的质检模型模式参数
        private static bool qualityModelMode;//质检模型模式状态
        static GlobalVariable()
        {
            try
            {
                string strValue = System.Configuration.ConfigurationManager.AppSettings["QualityModelMode"];
                // The setting is parsed as an integer, so any nonzero value turns the mode on, and
                // a missing key gives null, which converts to 0.
                Int32 intValue = System.Convert.ToInt32(strValue);
                qualityModelMode = System.Convert.ToBoolean(intValue);
            }
            catch (Exception ex)
            {
                // Text such as "true" fails to parse; the error is logged and the flag stays
                // false.
                MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// 是否是质检模型模式
        /// </summary>
        public static bool IsQualityModelMode 
        {
            get { return qualityModelMode; }
            set { qualityModelMode=value; }
        }

    }
}
