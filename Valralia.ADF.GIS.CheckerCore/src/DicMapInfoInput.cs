/*
 * Filter-value input shown by its file path, with a converter and an editor attached for property
 * editing. FilterValues can be null until it is filled, and ToString turns a null path into an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 由文本文件给出的一组过滤值：文件路径和文件中逐行读出的值。
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(DicMapInfoInputConverter))]
    [Editor(typeof(DicMapInfoInputUITypeEditor), typeof(UITypeEditor))]
    public class DicMapInfoInput
    {
        public string TxtPath { get; set; }

        public List<string> FilterValues { get; set; }

        public override string ToString()
        {
            return TxtPath ?? string.Empty;
        }
    }
}
