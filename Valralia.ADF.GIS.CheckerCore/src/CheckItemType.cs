/*
 * A tree node of a check scheme that groups child nodes and sums their error and exception counts.
 * The counts are not stored: each read walks the children again, recursing through nested
 * CheckItemType nodes, so a summary of a large tree costs a full walk every time.
 */
using System;
using System.Collections;
using Valralia.ADF.GIS.CheckerCore.Checker;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查项类型：方案中的树节点，子节点为 CheckItemType 或 CheckItem。
    /// </summary>
    [Serializable]
    public class CheckItemType : ICheckErrorSummarize
    {
        private string name;
        private string checkItemCode;
        private ArrayList childItems = new ArrayList();

        public CheckItemType() { }
        public CheckItemType(string name) { this.name = name; }

        public string Name { get { return name; } set { name = value; } }
        public string CheckItemCode { get { return checkItemCode; } set { checkItemCode = value; } }
        /// <summary>
        /// Assigning null gives an empty list, so the sums below never iterate a null collection.
        /// </summary>
        public ArrayList ChildItems { get { return childItems; } set { childItems = value ?? new ArrayList(); } }

        /// <summary>下级所有检查项的错误总数</summary>
        public int TotalErros
        {
            get
            {
                int n = 0;
                // Children that don't implement ICheckErrorSummarize are skipped and add nothing.
                // A nested CheckItemType adds its own recursive total.
                foreach (object o in childItems)
                    if (o is ICheckErrorSummarize s) n += s.TotalErros;
                return n;
            }
        }

        /// <summary>下级所有检查项的确认例外数</summary>
        public int Exceptions
        {
            get
            {
                int n = 0;
                foreach (object o in childItems)
                    if (o is ICheckErrorSummarize s) n += s.Exceptions;
                return n;
            }
        }

        public string SummarizeInfo
        {
            // Exceptions come first, then errors. Example: a node named Roads whose children hold
            // 7 errors, 2 of them confirmed exceptions, shows as Roads(2/7).
            get { return this.Name + string.Format("({0}/{1})", Exceptions, TotalErros); }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
