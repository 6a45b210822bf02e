/*
 * Marks the CheckMetaFields set used for value-type checks, so a property grid edits it with
 * ValueTypeCheckFieldsUITypeEditor.
 */
using System;
using System.ComponentModel;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.Windows.Forms;
using System.Drawing.Design ;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    [TypeConverter(typeof(TypeConverter))]
    [Editor(typeof(ValueTypeCheckFieldsUITypeEditor), typeof(UITypeEditor))]
    public class ValueTypeCheckFields : CheckMetaFields
    {
        public ValueTypeCheckFields()
        {

        }
    }
}
