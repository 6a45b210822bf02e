/*
 * Turns on WinForms visual styles, then checks out an ArcGIS license through ArcGISLicenseManger.
 * If no license is available it writes an error to stderr, shows an error dialog and exits;
 * otherwise it runs FrmMain as the main window.
 */
using System;
using System.Windows.Forms;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 程序入口：先检出ArcGIS许可，成功后打开质检主界面.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (!ArcGISLicenseManger.InitializeArcObjects())
            {
                Console.Error.WriteLine("没有可用的ArcGIS许可，程序退出。");
                DevMessageUtil.ShowErrorMessage("没有可用的ArcGIS许可，程序退出。");
                return;
            }

            Application.Run(new FrmMain());
        }
    }
}
