using System;
using System.ComponentModel;


namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 空值检查字段属性
    /// </summary>
    [TypeConverter(typeof(System.ComponentModel.TypeConverter))]
    [Editor(typeof(NullValueCheckFieldsUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Serializable]
    public class NullValueCheckFields : CheckMetaFields
    {
    }
}
