using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Copy过程中的字段对应，用于列映射
    /// </summary>
    public class FieldNameMap
    {
        /// <summary>
        /// Keys are target field names and values are source names. Lookups use the default
        /// comparer, so they are case-sensitive.
        /// </summary>
        private Dictionary<string, string> m_Dic;

        /// <summary>
        /// ctor
        /// </summary>
        public FieldNameMap()
        {
            m_Dic = new Dictionary<string, string>();
        }

        /// <summary>
        /// Add source-target name
        /// </summary>
        /// <param name="tarName">target name</param>
        /// <param name="srcName">source name</param>
        public void Add(string tarName, string srcName)
        {
            // Each target has only one source, and a later Add replaces the earlier one. One
            // source may feed several targets.
            if (m_Dic.ContainsKey(tarName))
            {
                m_Dic[tarName] = srcName;
            }
            else
            {
                m_Dic.Add(tarName, srcName);
            }
        }

        /// <summary>
        /// Remove according to target name
        /// </summary>
        public void Remove(string tarName)
        {
            // Removing a name that is not present does nothing.
            if (m_Dic.ContainsKey(tarName))
            {
                m_Dic.Remove(tarName);
            }
        }

        /// <summary>
        /// whether contain given targetName
        /// </summary>
        public bool Contains(string tarName)
        {
            return m_Dic.ContainsKey(tarName);
        }

        /// <summary>
        /// Get source Name accourding to target name;
        /// </summary>
        public string GetSourceName(string tarName)
        {
            // An unmapped name maps to itself.
            if (m_Dic.ContainsKey(tarName))
            {
                return m_Dic[tarName];
            }
            return tarName;
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            m_Dic.Clear();
        }

        /// <summary>
        /// Count
        /// </summary>
        public int Count
        {
            get
            {
                return m_Dic.Count;
            }
        }

        /// <summary>
        /// Target out field names
        /// </summary>
        public List<string> TargetNames
        {
            get
            {
                // An empty map returns null, not an empty list, so callers check Count first.
                if (Count == 0)
                {
                    return null;
                }

                // Returns a copy, so changing the list does not change the map. The order follows
                // dictionary enumeration.
                List<string> names = new List<string>();
                foreach (string name in m_Dic.Keys)
                {
                    names.Add(name);
                }
                return names;
            }
        }

    }
}
