/*
 * Event arguments that carry an element's location information to a handler that positions on that
 * element.
 */
using System;

namespace Valralia.ADF.GIS.CheckerUI.RunTime
{
    /// <summary>
    /// 要素定位事件参数
    /// </summary>
    public class ElementLocationArgs:EventArgs
    {
        /// <summary>
        /// 定位信息
        /// </summary>
        private Valralia.ADF.GIS.CheckerCore.LoactionInfo _locateInfo = null;
        /// <summary>
        /// Stays null until a caller assigns it.
        /// </summary>
        public Valralia.ADF.GIS.CheckerCore.LoactionInfo LocateInfo
        {
            get
            {
                return _locateInfo;
            }
            set
            {
                _locateInfo = value;
            }
        }
    }
}
