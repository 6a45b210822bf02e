/*
 * Describes one edge-match log row for a property grid: whether the match was made, the log text,
 * the match style, the resulting and participating feature OIDs, and the layer name.
 */
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMatchLogRecord
    {
        [DisplayName("是否已接")]
        bool IsMatched
        {
            get;
            set;
        }

        [DisplayName("接边信息")]
        string LogInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from the grid; MatchStyleString shows the style under the same label.
        /// </summary>
        [Browsable(false)]
        [DisplayName("接边方式")]
        enumMatchStyle MatchStyle
        {
            get;
            set;
        }

        [DisplayName("接边方式")]
        string MatchStyleString
        {
            get;
        }

        [DisplayName("接边结果要素")]
        int OID1
        {
            get;
            set;
        }

        [DisplayName("参与接边要素")]
        int OID2
        {
            get;
            set;
        }

        [DisplayName("图层名称")]
        string FeatureLayerName
        {
            get;
            set;
        }

        string ToString();
    }
}
