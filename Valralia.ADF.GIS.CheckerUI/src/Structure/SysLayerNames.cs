using System.Collections;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>Layer names a delivery must hold, taken from the data structure (data model) of the scheme.</summary>
    public static class SysLayerNames
    {
        /// <summary>
        /// Upper-cased name → alias name of every layer and table of the structure (inside datasets
        /// too) that is not marked optional (NoMust). Empty for no structure.
        /// </summary>
        public static Dictionary<string, string> GetNecessaryLayerNamesByDataSturctor(CheckDataStruct dataStruct)
        {
            var names = new Dictionary<string, string>();
            if (dataStruct == null || dataStruct.ChildItems == null) return names;
            foreach (object child in dataStruct.ChildItems)
            {
                if (child is CheckDataset dataset)
                {
                    if (dataset.CheckClassList == null) continue;
                    foreach (CheckClass cc in dataset.CheckClassList) Add(names, cc?.Name, cc?.AliasName, cc == null || cc.NoMust);
                }
                else if (child is CheckClass cc) Add(names, cc.Name, cc.AliasName, cc.NoMust);
                else if (child is CheckTable ct) Add(names, ct.Name, ct.AliasName, ct.NoMust);
            }
            return names;
        }

        private static void Add(Dictionary<string, string> names, string name, string alias, bool optional)
        {
            if (optional || string.IsNullOrEmpty(name)) return;
            string key = name.ToUpper();
            if (!names.ContainsKey(key)) names.Add(key, string.IsNullOrEmpty(alias) ? name : alias);
        }
    }
}
