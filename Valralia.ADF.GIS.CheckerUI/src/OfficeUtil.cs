/*
 * Reports whether Word is installed by probing three version-specific registry keys under
 * HKEY_LOCAL_MACHINE, returning true at the first key that passes its check.
 */
using System;
using Microsoft.Win32;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// OFFICE辅助类
    /// </summary>
    public class OfficeUtil
    {
        /// <summary>
        /// 检查是否安装Office
        /// </summary>
        /// <returns></returns>
        public static Boolean IsInstallOffice()
        {
            // Any exception while probing, such as a missing Path value, is logged and answered
            // with true, so unreadable registry data counts as installed.
            try
            {
                RegistryKey Root = Registry.LocalMachine;
                RegistryKey Key2003 = Root.OpenSubKey("SOFTWARE\\Microsoft\\Office\\11.0\\Word\\InstallRoot\\");
                RegistryKey Key2007 = Root.OpenSubKey("SOFTWARE\\Microsoft\\Office\\12.0\\Word\\InstallRoot\\");
                RegistryKey Key2010 = Root.OpenSubKey("SOFTWARE\\Microsoft\\Office\\14.0\\Word\\InstallRoot\\");

                if (Key2003 != null)
                {
                    // WINWORD.EXE is appended straight to Path, so the file is found only if Path
                    // ends with a separator.
                    string path = Key2003.GetValue("Path").ToString();
                    if (System.IO.File.Exists(path + "WINWORD.EXE"))
                    {
                        return true;
                    }
                }
                if (Key2007 != null)
                {
                    string path = Key2007.GetValue("Path").ToString();
                    if (System.IO.File.Exists(path + "WINWORD.EXE"))
                    {
                        return true;
                    }
                }
                // This key passes on having at least one subkey; no file is checked.
                if (Key2010 != null)
                {
                    if (Key2010.SubKeyCount > 0)
                    {
                        return true;
                    }
                }
                // Reached when no key exists or none passes its check.
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return true;
            }
        }
    }
}
