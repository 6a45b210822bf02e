/*
 * A CheckMetaFields that adds nothing except its own property-grid editor and converter
 * attributes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    [Editor(typeof(EnumValueCheckFieldsUITypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(TypeConverter))]
    public class EnumValueCheckFields : CheckMetaFields
    {
        public EnumValueCheckFields()
            : base()
        {
        }
    }
}
