/*
 * Gives property grids design-time support for three kinds of values. OpenFileDlg is a
 * serializable file-name holder tied to its own converter and editor through attributes.
 * EnumGBValuesUITypeEditor shows a DevExpress memo box in a dropdown, limits typing to digits and
 * commas, and wraps the text it ends with in a new EnumGBInput. CheckFieldsConverter turns a
 * CheckFields collection into semicolon-separated "owner.name" text and parses such text back into
 * new CheckField entries.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// These attributes let a property grid display and edit this type through the named converter
    /// and editor classes.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(OpenFileDlgConverter))]
    [Editor(typeof(OpenFileDlgUITypeEditor), typeof(UITypeEditor))]
    public class OpenFileDlg
    {
        /// <summary>
        /// Backing field for FileName, null until it is assigned.
        /// </summary>
        private string fileName;

        public string FileName
        {
            set { this.fileName = value; }
            get { return this.fileName; }
        }
    }

    /// <summary>
    /// A non-null value that is not an EnumGBInput makes the cast below yield null and the member
    /// access throw; the catch then logs the error and returns the original value.
    /// </summary>
    class EnumGBValuesUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the grid show an arrow button and call EditValue to host a control
            // beneath the property.
            return UITypeEditorEditStyle.DropDown;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                // Without this service, for example outside a designer host, the method falls
                // through and returns the value unchanged.
                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (edSvc != null)
                {
                    DevExpress.XtraEditors.MemoEdit memoEdit = new DevExpress.XtraEditors.MemoEdit();
                    // Only digits and the ASCII or full-width comma can be typed, so "1,2，3" is
                    // accepted and "1;2" is not.
                    memoEdit.Properties.Mask.EditMask = @"[0-9,，]+";
                    memoEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
                    if (value != null)
                    {
                        string str = (value as EnumGBInput).enumTextInput;
                        // Null or empty text skips validation, because IsValidText would reject an
                        // empty string.
                        if (string.IsNullOrEmpty(str) || str == "")
                        {
                            memoEdit.Text = str;                           
                        }
                        else
                        {
                            // Stored text is checked against the same character set as the mask,
                            // so text such as "12a" shows a message and returns the old value
                            // without opening the dropdown.
                            if (IsValidText(str))
                            {
                                memoEdit.Text = str;                                
                            }
                            else
                            {
                                Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("存在非法字符！");
                                return value;
                            }
                        }
                    }                  
                    // This call blocks until the dropdown closes, and whatever the memo holds at
                    // that point becomes the result.
                    edSvc.DropDownControl(memoEdit);

                    //将编辑框的输入内容赋值给新定义的枚举类
                    EnumGBInput _retVal = new EnumGBInput();
                    // A new EnumGBInput is returned even when the text is unchanged.
                    _retVal.enumTextInput = memoEdit.Text;
                    return _retVal;
                }
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return value;
            }
          
            return value;
        }
        private bool IsValidText(string strIn)
        {
            // The ^ and $ anchors require the whole string to match, so an empty string fails.
            return System.Text.RegularExpressions.Regex.IsMatch(strIn, @"^[0-9,，]+$");
        }
    }

    public class CheckFieldsConverter : TypeConverter
    {
        private CheckFields curfields;

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(CheckFields))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(System.String) && value is CheckFields)
            {
                //转换为字符
                CheckFields fields = (CheckFields)value;
                string strVal = string.Empty;
                // Each field adds "Owner.Name;", using the class name first, then the table name,
                // else just "Name;". A class "Roads" with field "Width", followed by a bare
                // "Code", gives "Roads.Width;Code;".
                for (int i = 0; i < fields.Fields.Count; i++)
                {
                    CheckField field = (CheckField)fields.Fields[i];
                    if (field.CheckClass != null)
                    {
                        if (strVal.Trim() == "")
                        {
                            strVal = strVal + field.CheckClass.Name + "." + field.Name + ";";
                        }
                        else
                        {
                            strVal = strVal + field.CheckClass.Name + "." + field.Name + ";";
                        }
                    }
                    else if (field.CheckTable != null)
                    {
                        if (strVal.Trim() == "")
                        {
                            strVal = strVal + field.CheckTable.Name + "." + field.Name + ";";
                        }
                        else
                        {
                            strVal = strVal + field.CheckTable.Name + "." + field.Name + ";";
                        }
                    }
                    else
                    {
                        if (strVal.Trim() == "")
                        {
                            strVal = strVal + field.Name + ";";
                        }
                        else
                        {
                            strVal = strVal + field.Name + ";";
                        }
                    }
                }
                return strVal;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    // Splitting "Roads.Width;Code;" yields a trailing empty piece, which the blank
                    // check below skips.
                    string[] fe = ((string)value).Split(';');
                    CheckFields fields = new CheckFields();
                    //由字符转换：每段为“类名.字段名”或“字段名”
                    foreach (string f in fe)
                    {
                        if (f.Trim() == "")
                            continue;
                        // The last dot splits owner from name, so "a.b.c" gives class "a.b" and
                        // name "c". With no dot, -1 becomes 0 for an empty class name, and
                        // Substring(0) keeps the whole text as the name.
                        int dot = f.LastIndexOf('.');
                        CheckField field = new CheckField();
                        field.CheckClassName = f.Substring(0, Math.Max(dot, 0));
                        field.Name = f.Substring(dot + 1);
                        fields.Fields.Add(field);
                    }
                    return fields;
                }
                catch
                {
                    // Any parsing failure becomes an ArgumentException that names the input text,
                    // and the inner exception is not kept.
                    throw new ArgumentException("无法将“" + (string)value + "”转换为 CheckFields 类型");
                }

            }
            else
            {
                // For types it cannot handle, the base TypeConverter throws NotSupportedException.
                return base.ConvertFrom(context, culture, value);
            }
        }
    }
    
}
