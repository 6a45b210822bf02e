/*
 * Runs attribute, spatial and buffer queries that select features on a map. QueryDialogBase keeps
 * the map and the selectable feature layers; InitMap fills them, so each dialog's InitObjects must
 * run first. It also lays out controls, and combines shapes with layers into selections, refreshes
 * and warnings. SqlQueryDialog edits a where clause with field, value and operator buttons, and
 * applies it to one layer's selection. SpatialQueryDialog and BufferDialog read the shapes
 * selected on the map when they are opened, rebuild their controls and show themselves modally.
 * Their Apply selects, in the checked layers, the features related to those shapes or to buffers
 * around them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility;

namespace Valralia.ADF.GIS.GeoQuery
{
    /// <summary>What the query dialogs share: the map, its feature layers, the selection and the result line.</summary>
    public abstract class QueryDialogBase : Form
    {
        /// <summary>
        /// Null until InitMap runs; RefreshMap and SelectedShapes depend on it.
        /// </summary>
        protected MapControl _mapControl;
        /// <summary>
        /// Each dialog places this label, and Apply writes the selection count into it.
        /// </summary>
        protected readonly Label _result = new Label { Name = "lblResult", AutoSize = false, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// The combo box and the checked lists are filled from this list in order, so their indices
        /// map straight back to it.
        /// </summary>
        protected readonly List<IFeatureLayer> _layers = new List<IFeatureLayer>();

        protected QueryDialogBase()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false; MinimizeBox = false; ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// An owner is set only when one is given and it is not this form itself. The layer list is
        /// rebuilt on every call.
        /// </summary>
        protected void InitMap(MapControl mapControl, Form owner)
        {
            _mapControl = mapControl;
            if (owner != null && !ReferenceEquals(owner, this)) Owner = owner;
            _layers.Clear();
            if (mapControl != null && mapControl.Map != null)
                for (int i = 0; i < mapControl.Map.LayerCount; i++) Collect(mapControl.Map.get_Layer(i));
        }

        private void Collect(ILayer layer)
        {
            ICompositeLayer group = layer as ICompositeLayer;
            if (group != null) { for (int i = 0; i < group.Count; i++) Collect(group.get_Layer(i)); return; }
            IFeatureLayer fl = layer as IFeatureLayer;
            // Only layers with a feature class that support IFeatureSelection are kept, so the
            // IFeatureSelection casts in SelectByShapes and SqlQueryDialog.Apply hold for every
            // listed layer.
            if (fl != null && fl.FeatureClass != null && fl is IFeatureSelection) _layers.Add(fl);
        }

        /// <summary>
        /// Places the control at absolute coordinates, adds it to the form and returns it, so the
        /// caller can keep a typed reference.
        /// </summary>
        protected T Add<T>(T control, int x, int y, int w, int h) where T : Control
        {
            control.SetBounds(x, y, w, h);
            Controls.Add(control);
            return control;
        }

        protected Button AddButton(string name, string text, int x, int y, int w, EventHandler click)
        {
            Button b = Add(new Button { Name = name, Text = text }, x, y, w, 25);
            b.Click += click;
            return b;
        }

        /// <summary>Copies of the shapes of the features selected on the map.</summary>
        protected List<IGeometry> SelectedShapes()
        {
            List<IGeometry> shapes = new List<IGeometry>();
            IEnumFeature features = _mapControl == null ? null : _mapControl.Map.FeatureSelection as IEnumFeature;
            if (features == null) return shapes;
            features.Reset();
            for (IFeature f = features.Next(); f != null; f = features.Next())
            {
                IGeometry shape = f.ShapeCopy;
                if (shape != null && !shape.IsEmpty) shapes.Add(shape);
            }
            return shapes;
        }

        /// <summary>Selects in each layer the features that stand in the relation to any of the shapes; returns how many are selected.</summary>
        protected static int SelectByShapes(IEnumerable<IFeatureLayer> layers, List<IGeometry> shapes, esriSpatialRelEnum relation)
        {
            int count = 0;
            foreach (IFeatureLayer layer in layers)
            {
                IFeatureSelection selection = (IFeatureSelection)layer;
                selection.Clear();
                foreach (IGeometry shape in shapes)
                {
                    ISpatialFilter filter = new SpatialFilterClass();
                    filter.Geometry = shape;
                    filter.GeometryField = layer.FeatureClass.ShapeFieldName;
                    filter.SpatialRel = relation;
                    selection.SelectFeatures(filter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                }
                selection.SelectionChanged();
                count += selection.SelectionSet == null ? 0 : selection.SelectionSet.Count;
            }
            return count;
        }

        protected void RefreshMap()
        {
            if (_mapControl == null) return;
            // Redraws only the selection phase, so the map layers are not fully redrawn.
            _mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
            _mapControl.Refresh(esriViewDrawPhase.esriViewGeoSelection, null, null);
        }

        protected static void Warn(IWin32Window owner, string text)
        {
            // Shows a modal box only when a user is there; otherwise the message goes through
            // Interaction.Show.
            if (Interaction.IsInteractive) MessageBox.Show(owner, text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else Interaction.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A checked list of the map's feature layers; the given layer (or, without one, every layer) checked.</summary>
        protected CheckedListBox LayerList(ILayer checkedLayer, int x, int y, int w, int h)
        {
            CheckedListBox list = Add(new CheckedListBox { Name = "lstLayers", CheckOnClick = true }, x, y, w, h);
            foreach (IFeatureLayer layer in _layers)
                list.Items.Add(layer.Name, checkedLayer == null || ReferenceEquals(checkedLayer, layer));
            return list;
        }

        protected List<IFeatureLayer> CheckedLayers(CheckedListBox list)
        {
            List<IFeatureLayer> layers = new List<IFeatureLayer>();
            // Turns checked positions back into layers through the parallel _layers list.
            foreach (int i in list.CheckedIndices) layers.Add(_layers[i]);
            return layers;
        }
    }

    /// <summary>
    /// Attribute query: builds a where clause over a layer's fields (fields, operators, unique values) and selects the
    /// features that satisfy it, as a new selection or combined with the layer's current one.
    /// </summary>
    public class SqlQueryDialog : QueryDialogBase
    {
        /// <summary>
        /// Parallel to MethodValues. The combo index picks how the query result combines with the
        /// current selection; for example, index 3 keeps only features that are already selected
        /// (And).
        /// </summary>
        private static readonly string[] Methods = { "创建新选择内容", "添加到当前选择内容", "从当前选择内容中移除", "从当前选择内容中选择" };
        private static readonly esriSelectionResultEnum[] MethodValues =
        {
            esriSelectionResultEnum.esriSelectionResultNew, esriSelectionResultEnum.esriSelectionResultAdd,
            esriSelectionResultEnum.esriSelectionResultSubtract, esriSelectionResultEnum.esriSelectionResultAnd
        };
        private readonly ComboBox _layer, _method;
        private readonly ListBox _fields, _values;
        private readonly TextBox _where;
        private readonly Label _select;

        public SqlQueryDialog()
        {
            Text = "属性查询";
            ClientSize = new Size(430, 470);
            Add(new Label { Text = "图层:" }, 10, 12, 60, 20);
            _layer = Add(new ComboBox { Name = "cmbLayer", DropDownStyle = ComboBoxStyle.DropDownList }, 75, 10, 345, 22);
            Add(new Label { Text = "方法:" }, 10, 42, 60, 20);
            _method = Add(new ComboBox { Name = "cmbMethod", DropDownStyle = ComboBoxStyle.DropDownList }, 75, 40, 345, 22);
            _method.Items.AddRange(Methods);
            _method.SelectedIndex = 0;
            _fields = Add(new ListBox { Name = "lstFields", IntegralHeight = false }, 10, 72, 200, 130);
            _values = Add(new ListBox { Name = "lstValues", IntegralHeight = false }, 220, 72, 200, 100);
            AddButton("btnUnique", "获取唯一值", 220, 177, 200, (s, e) => FillValues());
            // There are 15 buttons in 3 columns and 5 rows. For example, i = 4 (">=") is placed at
            // x = 10 + 1×68 = 78 and y = 210 + 1×27 = 237.
            string[] ops = { "=", "<>", "Like", ">", ">=", "And", "<", "<=", "Or", "%", "()", "Not", "Is", "Null", "_" };
            for (int i = 0; i < ops.Length; i++)
            {
                // The copy gives each button's lambda its own operator; the loop variable i is
                // shared by all iterations.
                string op = ops[i];
                AddButton("btnOp" + i, op, 10 + (i % 3) * 68, 210 + (i / 3) * 27, 64, (s, e) => Insert(op == "()" ? "()" : " " + op + " "));
            }
            _select = Add(new Label(), 220, 210, 200, 20);
            _where = Add(new TextBox { Name = "txtWhere", Multiline = true, ScrollBars = ScrollBars.Vertical }, 10, 350, 410, 60);
            AddButton("btnClear", "清除", 10, 415, 60, (s, e) => _where.Clear());
            AddButton("btnVerify", "验证", 75, 415, 60, (s, e) => Verify());
            AddButton("btnApply", "应用", 230, 415, 60, (s, e) => Apply());
            // The dialog closes only when Apply succeeded.
            AddButton("btnOK", "确定", 295, 415, 60, (s, e) => { if (Apply()) Close(); });
            AddButton("btnClose", "关闭", 360, 415, 60, (s, e) => Close());
            Add(_result, 10, 445, 410, 20);
            // Changing the layer refills the field list. Setting SelectedIndex in InitObjects
            // triggers this for the first layer.
            _layer.SelectedIndexChanged += (s, e) => FillFields();
            _fields.DoubleClick += (s, e) => { if (_fields.SelectedItem != null) Insert(_fields.SelectedItem.ToString()); };
            _values.DoubleClick += (s, e) => { if (_values.SelectedItem != null) Insert(_values.SelectedItem.ToString()); };
        }

        /// <summary>The map whose feature layers are queried, and the form that owns this one.</summary>
        public void InitObjects(MapControl mapControl, Form owner)
        {
            // The combo entries follow _layers in order. Choosing index 0 fires FillFields, so the
            // first layer's fields are listed at once.
            InitMap(mapControl, owner);
            _layer.Items.Clear();
            foreach (IFeatureLayer layer in _layers) _layer.Items.Add(layer.Name);
            if (_layer.Items.Count > 0) _layer.SelectedIndex = 0;
        }

        /// <summary>
        /// Null when nothing is chosen, for example when the map has no selectable layers.
        /// </summary>
        private IFeatureLayer CurrentLayer { get { return _layer.SelectedIndex < 0 ? null : _layers[_layer.SelectedIndex]; } }

        private void FillFields()
        {
            _fields.Items.Clear();
            // Values belong to the previously chosen field, so they are cleared together with the
            // field list.
            _values.Items.Clear();
            IFeatureLayer layer = CurrentLayer;
            if (layer == null) return;
            _select.Text = "SELECT * FROM " + layer.Name + " WHERE:";
            IFields fields = layer.FeatureClass.Fields;
            // Geometry and blob fields cannot take part in a where clause, so they are not listed.
            for (int i = 0; i < fields.FieldCount; i++)
                if (fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry && fields.get_Field(i).Type != esriFieldType.esriFieldTypeBlob)
                    _fields.Items.Add(fields.get_Field(i).Name);
        }

        /// <summary>The distinct values of the chosen field, written as the where clause needs them (strings quoted).</summary>
        private void FillValues()
        {
            _values.Items.Clear();
            IFeatureLayer layer = CurrentLayer;
            if (layer == null || _fields.SelectedItem == null) return;
            int index = layer.FeatureClass.FindField(_fields.SelectedItem.ToString());
            if (index < 0) return;
            esriFieldType type = layer.FeatureClass.Fields.get_Field(index).Type;
            // String, date and GUID values are written in single quotes.
            bool quoted = type == esriFieldType.esriFieldTypeString || type == esriFieldType.esriFieldTypeDate || type == esriFieldType.esriFieldTypeGUID;
            // The values are sorted ordinally as text, so "10" comes before "9".
            SortedSet<string> values = new SortedSet<string>(StringComparer.Ordinal);
            IFeatureCursor cursor = layer.FeatureClass.Search(null, false);
            // Scans the whole class and stops once 1000 distinct values are collected.
            for (IFeature f = cursor.NextFeature(); f != null && values.Count < 1000; f = cursor.NextFeature())
            {
                object v = f.get_Value(index);
                if (v == null || v is DBNull) continue;
                // Single quotes inside a string are doubled: O'Neil becomes 'O''Neil'. Numbers use
                // the invariant culture, so the decimal separator is always a dot.
                values.Add(quoted ? "'" + Convert.ToString(v).Replace("'", "''") + "'" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            }
            foreach (string v in values) _values.Items.Add(v);
        }

        /// <summary>
        /// Replaces the selected text at the caret with the given text, then puts the caret after
        /// it. For "()" the caret goes between the parentheses: inserting at 5 leaves the caret at
        /// 6.
        /// </summary>
        private void Insert(string text)
        {
            int at = _where.SelectionStart;
            _where.Text = _where.Text.Remove(at, _where.SelectionLength).Insert(at, text);
            _where.SelectionStart = at + (text == "()" ? 1 : text.Length);
            _where.Focus();
        }

        private IQueryFilter Filter()
        {
            IQueryFilter filter = new QueryFilterClass();
            filter.WhereClause = _where.Text.Trim();
            return filter;
        }

        /// <summary>
        /// Checks the clause by counting the matching features; the count itself is not shown, only
        /// success or the error message.
        /// </summary>
        private void Verify()
        {
            if (CurrentLayer == null) return;
            try
            {
                CurrentLayer.FeatureClass.FeatureCount(Filter());
                Warn(this, "表达式验证成功。");
            }
            catch (Exception ex)
            {
                Warn(this, "表达式有误: " + ex.Message);
            }
        }

        /// <summary>Selects the layer's features that satisfy the where clause, combined as the method says.</summary>
        private bool Apply()
        {
            IFeatureLayer layer = CurrentLayer;
            // Returning false keeps the dialog open when OK is pressed.
            if (layer == null) { Warn(this, "请选择图层。"); return false; }
            try
            {
                IFeatureSelection selection = (IFeatureSelection)layer;
                // Math.Max turns a missing method choice (-1) into a new selection.
                selection.SelectFeatures(Filter(), MethodValues[Math.Max(0, _method.SelectedIndex)], false);
                selection.SelectionChanged();
                _result.Text = string.Format("图层“{0}”中选中 {1} 个要素", layer.Name, selection.SelectionSet == null ? 0 : selection.SelectionSet.Count);
                RefreshMap();
                return true;
            }
            catch (Exception ex)
            {
                Warn(this, "查询失败: " + ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Spatial query: selects, in the layers checked, the features that stand in the chosen spatial relation to the
    /// features selected on the map.
    /// </summary>
    public class SpatialQueryDialog : QueryDialogBase
    {
        /// <summary>
        /// Parallel to RelationValues. A spatial filter describes the query shape (the selected
        /// feature) relative to the target feature. So "target within selection" (index 1) uses
        /// Contains, and "target contains selection" (index 2) uses Within.
        /// </summary>
        private static readonly string[] Relations = { "与选择要素相交", "完全位于选择要素内", "完全包含选择要素", "与选择要素边界接触", "与选择要素交叉", "与选择要素重叠" };
        private static readonly esriSpatialRelEnum[] RelationValues =
        {
            esriSpatialRelEnum.esriSpatialRelIntersects, esriSpatialRelEnum.esriSpatialRelContains, esriSpatialRelEnum.esriSpatialRelWithin,
            esriSpatialRelEnum.esriSpatialRelTouches, esriSpatialRelEnum.esriSpatialRelCrosses, esriSpatialRelEnum.esriSpatialRelOverlaps
        };
        private ILayer _targetLayer;
        private ComboBox _relation;
        private CheckedListBox _targets;
        /// <summary>
        /// Taken once when the dialog opens; Apply does not read the map's selection again.
        /// </summary>
        private List<IGeometry> _shapes = new List<IGeometry>();

        /// <summary>
        /// Only the title and size are set here; QueryBySelection builds the controls each time it
        /// opens the dialog.
        /// </summary>
        public SpatialQueryDialog()
        {
            Text = "空间查询";
            ClientSize = new Size(360, 330);
        }

        /// <summary>The map, the layer to search (null: the dialog lists every feature layer, all checked) and the owner form.</summary>
        public void InitObjects(MapControl mapControl, ILayer targetLayer, Form owner)
        {
            InitMap(mapControl, owner);
            _targetLayer = targetLayer;
        }

        /// <summary>Takes the features selected on the map as the query shapes and shows the dialog; tells the user when nothing is selected.</summary>
        public void QueryBySelection()
        {
            _shapes = SelectedShapes();
            // The warning goes to the owner form because this dialog is not shown yet.
            if (_shapes.Count == 0) { Warn(Owner, "请先在地图上选择要素！"); return; }
            // Clearing first lets a second call rebuild the layout without duplicate controls.
            Controls.Clear();
            Add(new Label { Text = string.Format("按地图上选中的 {0} 个要素查询。目标图层:", _shapes.Count) }, 10, 10, 340, 20);
            _targets = LayerList(_targetLayer, 10, 32, 340, 170);
            Add(new Label { Text = "空间关系:" }, 10, 212, 70, 20);
            _relation = Add(new ComboBox { Name = "cmbRelation", DropDownStyle = ComboBoxStyle.DropDownList }, 85, 210, 265, 22);
            _relation.Items.AddRange(Relations);
            _relation.SelectedIndex = 0;
            AddButton("btnApply", "应用", 150, 245, 62, (s, e) => Apply());
            AddButton("btnOK", "确定", 219, 245, 62, (s, e) => { if (Apply()) { DialogResult = DialogResult.OK; Close(); } });
            AddButton("btnClose", "关闭", 288, 245, 62, (s, e) => { DialogResult = DialogResult.Cancel; Close(); });
            Add(_result, 10, 280, 340, 40);
            // Runs modally; Apply can run repeatedly until OK or Close.
            ShowDialog(Owner);
        }

        private bool Apply()
        {
            List<IFeatureLayer> layers = CheckedLayers(_targets);
            // No checked layers means there is nothing to select in, so the dialog stays open.
            if (layers.Count == 0) { Warn(this, "请选择目标图层。"); return false; }
            try
            {
                // Math.Max turns a missing relation choice (-1) into the first entry, Intersects.
                int count = SelectByShapes(layers, _shapes, RelationValues[Math.Max(0, _relation.SelectedIndex)]);
                _result.Text = string.Format("共选中 {0} 个要素", count);
                RefreshMap();
                return true;
            }
            catch (Exception ex)
            {
                Warn(this, "查询失败: " + ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Buffer query: buffers the features selected on the map by a distance in map units, draws the buffers as
    /// graphics and selects the features of the checked layers that intersect them.
    /// </summary>
    public class BufferDialog : QueryDialogBase
    {
        private ILayer _targetLayer;
        private NumericUpDown _distance;
        private CheckBox _draw;
        private CheckedListBox _targets;
        private List<IGeometry> _shapes = new List<IGeometry>();
        /// <summary>
        /// The buffer graphics drawn by the last Apply; the next Apply deletes them before drawing
        /// new ones. The last drawings stay on the map after the dialog closes.
        /// </summary>
        private readonly List<IElement> _elements = new List<IElement>();

        public BufferDialog()
        {
            Text = "缓冲区查询";
            ClientSize = new Size(360, 340);
        }

        /// <summary>The map, the layer to search (null: every feature layer, all checked) and the owner form.</summary>
        public void InitObjects(MapControl mapControl, ILayer targetLayer, Form owner)
        {
            InitMap(mapControl, owner);
            _targetLayer = targetLayer;
        }

        /// <summary>Buffers the features selected on the map, through the dialog; tells the user when nothing is selected.</summary>
        public void BufferBySelection()
        {
            _shapes = SelectedShapes();
            if (_shapes.Count == 0) { Warn(Owner, "请先在地图上选择要素！"); return; }
            Controls.Clear();
            Add(new Label { Text = string.Format("缓冲地图上选中的 {0} 个要素。", _shapes.Count) }, 10, 10, 340, 20);
            Add(new Label { Text = "缓冲距离(地图单位):" }, 10, 37, 130, 20);
            // The distance is in map units, from 0 to 10,000,000 with two decimals, starting at
            // 10.
            _distance = Add(new NumericUpDown { Name = "numDistance", DecimalPlaces = 2, Minimum = 0, Maximum = 10000000, Value = 10 }, 145, 35, 205, 22);
            _draw = Add(new CheckBox { Name = "chkDraw", Text = "在地图上绘制缓冲区", Checked = true }, 10, 62, 340, 20);
            Add(new Label { Text = "选择与缓冲区相交的要素，图层:" }, 10, 87, 340, 20);
            _targets = LayerList(_targetLayer, 10, 108, 340, 150);
            AddButton("btnApply", "应用", 150, 265, 62, (s, e) => Apply());
            AddButton("btnOK", "确定", 219, 265, 62, (s, e) => { if (Apply()) { DialogResult = DialogResult.OK; Close(); } });
            AddButton("btnClose", "关闭", 288, 265, 62, (s, e) => { DialogResult = DialogResult.Cancel; Close(); });
            Add(_result, 10, 298, 340, 36);
            ShowDialog(Owner);
        }

        private bool Apply()
        {
            double distance = (double)_distance.Value;
            // The control allows 0, so zero is rejected here.
            if (distance <= 0) { Warn(this, "缓冲距离必须大于0。"); return false; }
            try
            {
                List<IGeometry> buffers = new List<IGeometry>();
                // Each selected shape is buffered on its own. For example, a point with distance
                // 10 gives a disc of radius 10.
                foreach (IGeometry shape in _shapes) buffers.Add(((ITopologicalOperator)shape).Buffer(distance));
                IGraphicsContainer graphics = _mapControl.ActiveView.GraphicsContainer;
                // Removes the previous Apply's graphics even when drawing is now turned off.
                foreach (IElement old in _elements) graphics.DeleteElement(old);
                _elements.Clear();
                if (_draw.Checked)
                    foreach (IGeometry buffer in buffers)
                    {
                        // Each buffer is drawn as a hollow polygon with a red outline 1.5 wide.
                        IElement element = new PolygonElementClass();
                        element.Geometry = buffer;
                        ((IFillShapeElement)element).Symbol = new SimpleFillSymbolClass
                        {
                            Style = esriSimpleFillStyle.esriSFSHollow,
                            Outline = new SimpleLineSymbolClass { Color = new RgbColorClass { Red = 255 }, Width = 1.5 }
                        };
                        graphics.AddElement(element, 0);
                        _elements.Add(element);
                    }
                // Selection uses the buffers whether they are drawn or not; layers with no buffer
                // match end up with an empty selection.
                int count = SelectByShapes(CheckedLayers(_targets), buffers, esriSpatialRelEnum.esriSpatialRelIntersects);
                _result.Text = string.Format("生成 {0} 个缓冲区，选中 {1} 个要素", buffers.Count, count);
                RefreshMap();
                // The graphics phase is redrawn as well, so added and removed buffer outlines
                // appear.
                _mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                return true;
            }
            catch (Exception ex)
            {
                Warn(this, "缓冲区查询失败: " + ex.Message);
                return false;
            }
        }
    }
}
