/*
 * Enumerates six combinations of datum and zone width as fixed integer codes, with a custom editor
 * and converter attached so property grids can display and edit the value.
 */
using System;

using System.ComponentModel;
using Valralia.ADF.GIS.OpenDataDialog;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 横坐标类型（包括大地高斯坐标1954、1980、2000三种国家标准，以及中央子午线是3°或者6°分带两种）
    /// </summary>
    [Serializable]
    [Editor(typeof(DatumUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(DatumConvert))]
    public enum DatumType
    {
        enum1954With3 = 0,
        enum1954With6 = 1,
        enum1980With3 = 2,
        enum1980With6 = 3,
        enum2000With3 = 4,
        enum2000With6 = 5,

    }
}
