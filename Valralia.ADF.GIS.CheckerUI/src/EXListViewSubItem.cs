using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerUI
{
	/// <summary>
	/// Abstract base class for any Item Sub Item we make.
	/// We will use delegation for the draw functions.
	/// </summary>
	public abstract class EXListViewSubItemAB : ListViewItem.ListViewSubItem
	{
		private string _value;

		/// <summary>
		/// Each subclass draws its own cell starting at horizontal position x.
		/// </summary>
		public abstract int DoDraw(DrawListViewSubItemEventArgs e, int x, EXColumnHeader ch);

		public EXListViewSubItemAB() {_value = "";}

		public EXListViewSubItemAB(string text) { _value = "";Text = text; }

		/// <summary>
		/// MyValue is separate from the displayed Text and starts as an empty string.
		/// </summary>
		public string MyValue { get { return _value; } set { _value = value; } }
	}

	public class EXListViewSubItem : EXListViewSubItemAB 
	{
		public EXListViewSubItem() {}

		public EXListViewSubItem(string text) { Text = text; }

		public override int DoDraw(DrawListViewSubItemEventArgs e, int x, EXColumnHeader ch)
		{
			// Draws nothing and returns x unchanged.
			return x;
		}
	}
}
