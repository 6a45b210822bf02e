using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using Valralia.ADF.GIS.CheckerCore.BLL;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// ArtiCheckUtil:缴水检查工具。
    /// </summary>
    public class ArtiCheckUtil
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ArtiCheckUtil()
        {

        }
    }
}
