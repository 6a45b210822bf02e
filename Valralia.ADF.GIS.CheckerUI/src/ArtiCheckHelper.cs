/*
 * Turns a graphic drawn on the map into a stored manual finding, and captures map pictures for
 * errors. The first CreateNewArtiCheckInfo overload gathers feature layer names from the map and
 * category lines from a text file, shows FormArtiCheckInfo, and on OK passes the entered values to
 * the second overload. That overload builds a CheckError classified as ArticialCheck and a
 * LoactionInfo holding the element and its envelope, then stores both through
 * ArtiCheckInfo.Insert. CurrentCheckItem should be set by the caller beforehand; otherwise the
 * first ArticialCheck item of the current task's scheme is used. SaveErrorImage is a separate map
 * tool: its mouse-down and mouse-up record a pixel rectangle, and Capture crops a rendering of the
 * hooked control to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 人工检查记录: turns a graphic drawn on the map into a stored manual finding (an error of
    /// the manual check item now open plus its location element, through ArtiCheckInfo).
    /// </summary>
    public static class ArtiCheckHelper
    {
        /// <summary>The manual check item the user works on (set when its errors are listed).</summary>
        public static CheckItem CurrentCheckItem { get; set; }

        /// <summary>
        /// Asks for the finding's category (one per line of the configuration file), layer and
        /// description, and stores it; null when cancelled or not stored.
        /// </summary>
        public static ArtiCheckInfo CreateNewArtiCheckInfo(IElement element, enumElementType elementType, IMap map, string configFile)
        {
            // Without a geometry there is no envelope for the location, so nothing is asked or
            // stored.
            if (element == null || element.Geometry == null) return null;
            var layers = new List<string>();
            // The null check on the map sits in the loop condition, so a null map simply gives an
            // empty layer list; only IFeatureLayer layers are offered.
            for (int i = 0; map != null && i < map.LayerCount; i++)
                if (map.get_Layer(i) is IFeatureLayer fl) layers.Add(fl.Name);
            // When the configuration file is missing, the category list is empty and the category
            // can only be typed. The dialog is disposed only after its values have been read.
            using (var dlg = new FormArtiCheckInfo(ReadTextLines(configFile), layers))
            {
                // Cancelling or closing the dialog returns null before anything is stored.
                if (dlg.ShowDialog() != DialogResult.OK) return null;
                return CreateNewArtiCheckInfo(element, elementType, dlg.Category, dlg.Description, dlg.LayerName);
            }
        }

        /// <summary>Stores a finding: its error row (manual classify) and its location element.</summary>
        public static ArtiCheckInfo CreateNewArtiCheckInfo(IElement element, enumElementType elementType, string category, string description, string layerName)
        {
            CheckTask task = ApplicationUtility.CurrentRuntime?.CurrentTask;
            CheckItem item = CurrentCheckItem;
            // If no item is open and the scheme has no ArticialCheck item, the code stays empty
            // and the category is used as the item name.
            if (item == null && task?.Scheme != null)
            {
                List<CheckItem> items = task.Scheme.GetCheckItemByCheckType(enumCheckErrorType.ArticialCheck);
                if (items != null && items.Count > 0) item = items[0];
            }
            var error = new CheckError();
            error.CheckItemCode = item != null ? item.CheckItemCode : string.Empty;
            error.CheckItemName = item != null ? item.Name : category;
            error.CheckItemCategory = category;
            // For example, category "A" with description "B" gives "A：B" (full-width colon), and
            // an empty description gives just "A".
            error.ErrorDescription = string.IsNullOrEmpty(description) ? category : category + "：" + description;
            error.LayerName = layerName;
            error.Classify = enumCheckErrorType.ArticialCheck;
            GwDataObject obj = task?.CurrentCheckObject;
            // The file names are set only when the current check object has a DLG data source;
            // otherwise DataName below receives CheckObjectFile's unset value.
            if (obj?.DataSourceLink?.DLGDataSource != null)
                error.TaskDataFile = error.CheckObjectFile = obj.DataSourceLink.DLGDataSource.DataFileName;
            IEnvelope env = element.Geometry.Envelope;
            var location = new LoactionInfo
            {
                LayerName = layerName,
                DataName = error.CheckObjectFile,
                ElementType = elementType,
                Element = element,
                XMin = env.XMin,
                YMin = env.YMin,
                XMax = env.XMax,
                YMax = env.YMax
            };
            var info = new ArtiCheckInfo { CheckError = error, LocateInfo = location };
            // A false result from Insert gives null, which the caller cannot tell apart from a
            // cancel.
            return info.Insert() ? info : null;
        }

        /// <summary>The non-empty lines of a text file (UTF-8, else GB2312); none when it is missing.</summary>
        public static List<string> ReadTextLines(string fileName)
        {
            var lines = new List<string>();
            // A missing or empty path yields an empty list rather than an exception.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return lines;
            byte[] bytes = File.ReadAllBytes(fileName);
            string text;
            // The strict decoder (second argument true) throws on bytes that are not valid UTF-8;
            // that exception is what selects the GB2312 fallback.
            try { text = new UTF8Encoding(false, true).GetString(bytes); }
            catch (DecoderFallbackException) { text = Encoding.GetEncoding("GB2312").GetString(bytes); }
            // A UTF-8 BOM decodes to U+FEFF and is trimmed off the first line. Splitting on all
            // three line endings handles any of them, and whitespace-only pieces are dropped
            // below.
            foreach (string line in text.TrimStart('\uFEFF').Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
                if (line.Trim().Length > 0) lines.Add(line.Trim());
            return lines;
        }
    }

    /// <summary>人工检查记录 dialog: category, layer, description.</summary>
    public class FormArtiCheckInfo : XtraForm
    {
        /// <summary>
        /// The default ComboBox style is editable, so a category or layer can be typed as well as
        /// picked.
        /// </summary>
        private readonly ComboBox _category = new ComboBox { Dock = DockStyle.Fill };
        private readonly ComboBox _layer = new ComboBox { Dock = DockStyle.Fill };
        private readonly TextBox _desc = new TextBox { Dock = DockStyle.Fill, Multiline = true };

        public FormArtiCheckInfo(IList<string> categories, IList<string> layers)
        {
            Text = "人工检查记录";
            ClientSize = new Size(420, 220);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            foreach (string c in categories) _category.Items.Add(c);
            foreach (string l in layers) _layer.Items.Add(l);
            // The first category is preselected; the layer starts blank, so LayerName can be
            // empty.
            if (_category.Items.Count > 0) _category.SelectedIndex = 0;
            // Controls fill the two columns left to right, a label and its field per row; the
            // first two rows are 28 px and the description row takes the rest.
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(6) };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 28));
            grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            grid.Controls.Add(new Label { Text = "错误类别", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            grid.Controls.Add(_category);
            grid.Controls.Add(new Label { Text = "所在图层", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            grid.Controls.Add(_layer);
            grid.Controls.Add(new Label { Text = "错误描述", Dock = DockStyle.Fill });
            grid.Controls.Add(_desc);
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            // With right-to-left flow, Cancel is added first so that it sits at the right edge,
            // with OK to its left.
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(cancel);
            bar.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(bar);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The getters trim, so surrounding whitespace never reaches the stored error.
        /// </summary>
        public string Category { get { return _category.Text.Trim(); } set { _category.Text = value; } }
        public string LayerName { get { return _layer.Text.Trim(); } set { _layer.Text = value; } }
        public string Description { get { return _desc.Text.Trim(); } set { _desc.Text = value; } }
    }

    /// <summary>
    /// 错误截图: a map tool; dragging a rectangle on the map (or clicking: the whole view)
    /// captures that part of the map as the error's picture (OnGetErrorImageEnvent).
    /// </summary>
    public class SaveErrorImage : BaseTool
    {
        public delegate void OnGetErrorImagesHandler(Image image);

        public event OnGetErrorImagesHandler OnGetErrorImageEnvent;

        /// <summary>
        /// Stays null when the hook is not a Control, and then OnMouseUp does nothing.
        /// </summary>
        private Control _map;
        private System.Drawing.Point _start;
        private bool _down;

        public SaveErrorImage()
        {
            m_name = "SaveErrorImage";
            m_caption = "错误截图";
            m_message = "在地图上拉框截取错误图片";
            m_toolTip = "错误截图";
        }

        public override void OnCreate(object hook)
        {
            _map = hook as Control;
        }

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // Only the left button (1) starts a capture.
            if (button != 1) return;
            _start = new System.Drawing.Point(x, y);
            _down = true;
        }

        public override void OnMouseUp(int button, int shift, int x, int y)
        {
            // A mouse-up with no left-button press recorded by this tool is ignored.
            if (!_down || _map == null) return;
            _down = false;
            // Normalised so that a drag in any direction gives a positive size; for example, a
            // drag from (200,150) to (50,30) gives left 50, top 30, width 150, height 120.
            var rect = Rectangle.FromLTRB(Math.Min(_start.X, x), Math.Min(_start.Y, y), Math.Max(_start.X, x), Math.Max(_start.Y, y));
            OnGetErrorImageEnvent?.Invoke(Capture(rect));
        }

        /// <summary>The map's picture within the rectangle (the whole view when it is under 4 pixels).</summary>
        public Image Capture(Rectangle rect)
        {
            // Each side is at least 1 pixel so that the Bitmap can be created even when the
            // control has no size.
            int w = Math.Max(1, _map.ClientSize.Width), h = Math.Max(1, _map.ClientSize.Height);
            using (var whole = new Bitmap(w, h))
            {
                // The whole client area is rendered first and then cropped, so the result is the
                // control's own drawing rather than a screen grab.
                _map.DrawToBitmap(whole, new Rectangle(0, 0, w, h));
                // Parts of the drag outside the view are cut off.
                rect.Intersect(new Rectangle(0, 0, w, h));
                // A click gives a zero-size rectangle and so the whole view; a sliver such as
                // 3×100 also falls back to the whole view.
                if (rect.Width < 4 || rect.Height < 4) rect = new Rectangle(0, 0, w, h);
                // The clone is a new bitmap owned by the caller, so the source can be disposed
                // when the using block ends.
                return whole.Clone(rect, whole.PixelFormat);
            }
        }
    }
}
