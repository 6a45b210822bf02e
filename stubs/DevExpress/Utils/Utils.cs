// Stand-in for DevExpress (DevExpress.Utils): appearance, alignment and formats kept as plain values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime, Custom }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
        public bool UseFont { get; set; }
    }

    public class AppearanceObject
    {
        private Font _font;
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Font Font { get { return _font ?? Control.DefaultFont; } set { _font = value; Options.UseFont = value != null; } }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            // FormatType is never read here, so any non-empty FormatString is applied to a
            // formattable value whatever the FormatType (in an English culture, 3.14159 with "N2"
            // gives "3.14", and with "{0:N1}" gives "3.1"), while DevExpress leaves the value
            // unformatted when FormatType is None.
            if (!string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return FormatString.Contains("{") ? string.Format(FormatString, value) : f.ToString(FormatString, null);
            return value.ToString();
        }
    }
}
