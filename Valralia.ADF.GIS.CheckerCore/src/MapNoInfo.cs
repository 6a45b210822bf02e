/*
 * Holds the map sheet numbers of one dataset, grouped by map scale, together with a flag for
 * whether any exist and the datum they refer to. The dictionary starts null, so DicMapNo must be
 * assigned before numbers are added. IsHaveMapNo is set separately and is not derived from the
 * dictionary.
 */
using System.Collections.Generic;

using Valralia.ADF.GIS.Utility;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 图幅号信息类，保存一个数据里所有的图幅号
    /// 图幅号存储的字段是：F_ID,F_MAPSCALEID,F_MAPCODE,F_DATUM
    /// </summary>
    public class MapNoInfo
    {
        private Dictionary<enumMapScale, List<string>> _dicMapNo = null;
        private bool _isHaveMapNo;

        public Dictionary<enumMapScale, List<string>> DicMapNo
        {
            get { return _dicMapNo; }
            set { _dicMapNo = value; }
        }

        public bool IsHaveMapNo
        {
            get { return _isHaveMapNo; }
            set { _isHaveMapNo = value; }
        }
        private enumDatum _datum;

        public enumDatum Datum
        {
            get { return _datum; }
            set { _datum = value; }
        }
        public MapNoInfo()
        {
        }
    }
}
