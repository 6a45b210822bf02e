/*
 * Holds integer counts keyed by string for submitted data, validity, missing files, format and
 * names, plus one list of strings, all exposed as mutable collections through public properties;
 * nothing here adds, resets or totals entries.
 */
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerRules.Rules
{
    public class SumbitStatisticCount
    {
        //存数据与检核表格对象键值对应的数据量
        Dictionary<string, int> _dicSumbitCount;
        //检核矢量文件有效性字典
        Dictionary<string, int> _dicValidityCount;
        //矢量文件缺失字典
        Dictionary<string, int> _dicMissFileCount;
        //矢量文件格式字典
        Dictionary<string, int> _dicFormatCount;
        //矢量文件名字典
        Dictionary<string, int> _dicNameCount;
        //范围文件列表
        List<string> _notInExtentMap;

        /// <summary>
        /// Creates every collection empty, so a new instance's getters return usable collections
        /// unless a setter later assigns null.
        /// </summary>
        public SumbitStatisticCount()
        {
            _dicSumbitCount = new Dictionary<string, int>();
            _dicValidityCount = new Dictionary<string, int>();
            _dicMissFileCount = new Dictionary<string, int>();
            _dicFormatCount = new Dictionary<string, int>();
            _dicNameCount = new Dictionary<string, int>();
            _notInExtentMap = new List<string>();
        }

       /// <summary>
       /// Each setter swaps the whole reference, so code still holding the previous dictionary
       /// writes to an object this instance no longer exposes.
       /// </summary>
       public Dictionary<string, int> DicSumbitCount
        {
            get { return _dicSumbitCount; }
            set { _dicSumbitCount = value; }
        }

       public Dictionary<string, int> DicValidityCount
       {
           get { return _dicValidityCount; }
           set { _dicValidityCount = value; }
       }

       public Dictionary<string, int> DicMissFileCount
       {
           get { return _dicMissFileCount; }
           set { _dicMissFileCount = value; }
       }

       public Dictionary<string, int> DicFormatCount
       {
           get { return _dicFormatCount; }
           set { _dicFormatCount = value; }
       }

       public Dictionary<string, int> DicNameCount
       {
           get { return _dicNameCount; }
           set { _dicNameCount = value; }
       }

       /// <summary>
       /// Unlike the dictionaries, this list keeps no count per entry and may hold duplicate
       /// strings.
       /// </summary>
       public List<string> NotInExtentMap
       {
           get { return _notInExtentMap; }
           set { _notInExtentMap = value; }
       }
    }
}
