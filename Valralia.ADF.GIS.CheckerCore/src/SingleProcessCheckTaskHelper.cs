/*
 * Keeps one SingleProcessCheckTask instance and a MainId in static fields that any code in the
 * process can share.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public class SingleProcessCheckTaskHelper
    {
        private static SingleProcessCheckTask _curSingleProcessCheckTask;

        public static SingleProcessCheckTask CurSingleProcessCheckTask
        {
            get { return _curSingleProcessCheckTask; }
            set { _curSingleProcessCheckTask = value; }
        }

        public static int MainId;
    }
}
