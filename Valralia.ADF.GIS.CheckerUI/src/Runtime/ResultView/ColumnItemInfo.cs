/*
 * Pairs a display name with an arbitrary tag object for a result-view column item; the name is
 * what ToString shows, while equality is decided by the tag.
 */
using System;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.ResultView
{
    public class ColumnItemInfo
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private object tag;

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public override string ToString()
        {
            return this.name;
        }
        /// <summary>
        /// Two items are equal when their tags match by object.Equals, including both being null;
        /// names are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ColumnItemInfo)
            {
                ColumnItemInfo altItem = obj as ColumnItemInfo;
                if (object.Equals(this.tag, altItem.tag))
                    return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
