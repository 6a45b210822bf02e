/*
 * A list-view column header that can carry an editing control, built on EXColumnHeader. Its
 * constructors set the header text, width and control in any combination. Assigning a control
 * through MyControl hides it and writes a fixed marker string into its Tag, so other code can tell
 * the control has not been set up yet.
 */
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerUI
{
    public class EXEditableColumnHeader : EXColumnHeader
    {
        private Control _control;

        public EXEditableColumnHeader()
        {
        }

        public EXEditableColumnHeader(string text)
        {
            this.Text = text;
        }

        public EXEditableColumnHeader(string text, int width)
        {
            this.Text = text;
            this.Width = width;
        }

        public EXEditableColumnHeader(string text, Control control)
        {
            this.Text = text;
            this.MyControl = control;       
        }

        public EXEditableColumnHeader(string text, Control control, int width)
        {
            this.Text = text;
            this.MyControl = control;
            this.Width = width;
        }

        public Control MyControl 
        {
            get { return this._control; }
            // The control-taking constructors also go through this setter, so a control passed at
            // construction is hidden and marked the same way.
            set
            {
                // 设置成员变量
                this._control = value;

                // 将控件设置成不显示，然后作一个特殊的标记
                this._control.Visible = false;
                this._control.Tag = "not_init";
            }
        }


    }
}
