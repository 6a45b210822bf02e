using System;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>A dictionary input given by a word-list text file.</summary>
    [Serializable]
    public class DicInfoInput
    {
        public string TxtPath { get; set; }
    }
}
