/*
 * Draws a list-view subitem as a row of images; DoDraw paints the images in MyImages left to right
 * from x and returns the x just past the last one, so the caller can keep drawing there.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerUI
{
	public class EXMultipleImagesListViewSubItem : EXListViewSubItemAB
	{
		private ArrayList _images;

		public EXMultipleImagesListViewSubItem() {}

		public EXMultipleImagesListViewSubItem(ArrayList images)
		{
			_images = images;
		}

		public EXMultipleImagesListViewSubItem(string text)
		{
			Text = text;
		}

		public EXMultipleImagesListViewSubItem(ArrayList images, string value)
		{
			_images = images;
			MyValue = value;
		}

		public EXMultipleImagesListViewSubItem(string text, ArrayList images, string value)
		{
			Text = text;
			_images = images;
			MyValue = value;
		}

		public override int DoDraw(DrawListViewSubItemEventArgs e, int x, EXColumnHeader ch)
		{
			if (MyImages != null && MyImages.Count > 0)
			{
				for (int i = 0; i < MyImages.Count; i++)
				{
					Image image = (Image)MyImages[i];
					// Centres each image vertically in the cell: with Bounds.Y 100, Height 20 and
					// an image 16 high, it is drawn at Y 100 + 10 - 8 = 102.
					e.Graphics.DrawImage(image, x, e.Bounds.Y + e.Bounds.Height / 2 - image.Height / 2, image.Width, image.Height);
					// Each image moves x by its width plus a 2-pixel gap, so two 16-wide images
					// drawn from x 0 return 36.
					x+=image.Width + 2;
				}
			}
			// With a null or empty image list, x comes back unchanged.
			return x;
		}

		public ArrayList MyImages
		{
			get{return this._images;}
			set{this._images = value;}
		}
	}
}
