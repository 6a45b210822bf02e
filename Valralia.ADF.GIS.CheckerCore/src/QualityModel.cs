/*
 * Holds a named quality indicator system as a list of top-level quality elements. Elements can
 * nest further elements and items, and GetQualityItems flattens that tree into one list of items.
 */
using System;
using System.Collections.Generic;


namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 质检指标体系。
    /// </summary>
    [Serializable]
    public class QualityModel
    {
        private bool _hasCode;
        private List<QualityElement> m_lstElements;
        private string m_strName;

        public bool HasCode
        {
            get { return _hasCode; }
            set { _hasCode = value; }
        }

        public List<QualityElement> QualityElements
        {
            // Only a getter exists; the list is created in the constructor and filled in place.
            get { return m_lstElements; }
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public QualityModel()
        {
            m_lstElements = new List<QualityElement>();
        }


        /// <summary>
        /// Walks the tree depth-first in child order and returns only leaf items. Elements
        /// themselves are never added, and any child that is neither an item nor an element is
        /// skipped. Example: element E holding item I1, element F(I2) and item I3 yields I1, I2,
        /// I3.
        /// </summary>
        public List<QualityItem> GetQualityItems()
        {
            List<QualityItem> items = new List<QualityItem>();
            foreach (QualityElement eles in m_lstElements)
            {
                foreach (object item in eles.ChildItems)
                {
                    if (item is QualityItem)
                    {
                        items.Add(item as QualityItem);
                    }
                    else if (item is QualityElement)
                    {
                        GetSubItems(item as QualityElement, ref items);
                    }
                }
            }
            return items;
        }

        private void GetSubItems(QualityElement eleSub, ref List<QualityItem> items)
        {
            foreach (object item in eleSub.ChildItems)
            {
                if (item is QualityItem)
                {
                    items.Add(item as QualityItem);
                }
                else if (item is QualityElement)
                {
                    GetSubItems(item as QualityElement, ref items);
                }
            }
        }

    }
}
