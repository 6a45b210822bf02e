using System;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerUI;

namespace Valralia.ADF.GIS.SingleChecker
{
    /// <summary>
    /// The worker process started beside the program. With an argument (a MultiProcessParameter as
    /// MultiProcessParameterHelper writes it) it checks that task (SingleProcessCheckTask); without,
    /// it runs the check items CheckScheme saved in MultiProcessInfo\ProcessParameter.psp
    /// (SingleProcessCheckItem). Both report to the main process and the worker then ends. Like the
    /// program, the worker first checks out an ArcGIS licence and ends when there is none.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (!ArcGISLicenseManger.InitializeArcObjects())
            {
                Console.Error.WriteLine("没有可用的ArcGIS许可，检查进程退出。");
                return;
            }
            if (args.Length > 0)
            {
                MultiProcessParameter para = MultiProcessParameterHelper.TranslateString2Parameter(args[0]);
                SingleProcessCheckTask task = new SingleProcessCheckTask();
                task.InitObjects(para);
                SingleProcessCheckTaskHelper.CurSingleProcessCheckTask = task;
                SingleProcessCheckTaskHelper.MainId = para.MasterControlProcessID;
                task.SingleProcessCheck();
                return;
            }
            SingleProcessCheckItem items = new SingleProcessCheckItem();
            items.InitObjects(SerializationUtility.DeSerializationBinFromFile(
                SystemPathUtility.AppRootFolder + "\\MultiProcessInfo\\ProcessParameter.psp") as CheckItemMultiProcessParameter);
            items.SingleProcessCheck();
        }
    }
}
