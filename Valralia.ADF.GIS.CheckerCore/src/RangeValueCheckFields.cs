/*
 * Marks the CheckMetaFields set used for range-value checks, so a property grid edits it with
 * RangeValueCheckFieldsUITypeEditor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using Valralia.ADF.GIS.CheckerCore.Rules;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    [TypeConverter(typeof(TypeConverter))]
    [Editor(typeof(RangeValueCheckFieldsUITypeEditor), typeof(UITypeEditor))]
    public class RangeValueCheckFields : CheckMetaFields
    {
        public RangeValueCheckFields()
        {
        }
    }
}
