/*
 * Makes a DevExpress grid view read-only and hides its group panel; a null view is left alone.
 */
using DevExpress.XtraGrid.Views.Grid;

namespace Valralia.ADF.MIS.Utility.DevExpressEx
{
    public static class DevControlUtil
    {
        /// <summary>Read-only grid view without group panel.</summary>
        public static void InitGridControl(ref GridView view)
        {
            if (view == null) return;
            view.OptionsView.ShowGroupPanel = false;
            view.OptionsBehavior.Editable = false;
        }
    }
}
