/*
 * Shows the features an identify found, in a panel. SetInfo keeps the found items and the clicked
 * point; nothing is redrawn until SetControl runs. SetControl builds a tree of features grouped by
 * layer name, selects the first feature and lists its fields through ShowFeature. Selecting a node
 * in the tree lists that feature's fields again. FocusMap is used to resolve layer names, and
 * DtDic to resolve field aliases. UCGwFeatureInfo extends SetControl: it refills a combo box that
 * chooses the search scope, and turns the user's changes into IdentifyType and CurrentLayer
 * updates plus an event. FormIdentity is the tool window that hosts the panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Catalog;

namespace Valralia.ADF.GIS.GeoDB
{
    /// <summary>
    /// Attribute panel of identified features: on the left the features grouped by layer, on the right the fields
    /// of the chosen feature (named by their alias in the field dictionary when it has one), below the place clicked.
    /// </summary>
    public class UCFeatureInfo : UserControl
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, Name = "treeFeatures" };
        private readonly ListView _fields = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, Name = "lvFields" };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom, Height = 20, TextAlign = ContentAlignment.MiddleLeft, Name = "lblStatus" };
        /// <summary>
        /// Holds only items whose Feature is set, in the order SetInfo found them; SetControl and
        /// the tree are built from this list.
        /// </summary>
        private readonly List<GwAeFeatureIdentifyObject> _items = new List<GwAeFeatureIdentifyObject>();
        /// <summary>
        /// The clicked point; it may be null or empty, and then no location is shown.
        /// </summary>
        private IPoint _point;

        public UCFeatureInfo()
        {
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 150 };
            _fields.Columns.Add("字段", 140);
            _fields.Columns.Add("值", 220);
            split.Panel1.Controls.Add(_tree);
            split.Panel2.Controls.Add(_fields);
            Controls.Add(split);
            // The Fill split is added before the bottom label. The last control added docks first,
            // so the label takes its strip and the split fills the rest.
            Controls.Add(_status);
            // Layer nodes have no Tag, so selecting a layer node passes null and the field list is
            // cleared.
            _tree.AfterSelect += delegate { ShowFeature(_tree.SelectedNode == null ? null : _tree.SelectedNode.Tag as IFeature); };
        }

        public GwMapScheme MapScheme { get; set; }

        /// <summary>The field dictionary (DICLAYERFIELD: Field_name, Field_alias).</summary>
        public DataTable DtDic { get; set; }

        /// <summary>
        /// Used for a layer's name when an item has no BasicMap of its own, and by UCGwFeatureInfo
        /// to list the layers it can search.
        /// </summary>
        public IBasicMap FocusMap { get; set; }

        /// <summary>The features found (GwAeFeatureIdentifyObject items) and the point the user clicked.</summary>
        public void SetInfo(IPoint point, IArray selected)
        {
            // Replaces the previous result. A null array leaves the panel with no features, and
            // SetControl must be called to show the change.
            _point = point;
            _items.Clear();
            if (selected == null) return;
            for (int i = 0; i < selected.Count; i++)
            {
                // Elements that are not GwAeFeatureIdentifyObject, or that have no Feature, are
                // dropped.
                GwAeFeatureIdentifyObject item = selected.get_Element(i) as GwAeFeatureIdentifyObject;
                if (item != null && item.Feature != null) _items.Add(item);
            }
        }

        /// <summary>Shows what SetInfo gave: the feature tree, the first feature's fields and the location.</summary>
        public virtual void SetControl()
        {
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            // Layer nodes are keyed by their shown name, so two layers with the same name share
            // one node.
            Dictionary<string, TreeNode> layerNodes = new Dictionary<string, TreeNode>();
            foreach (GwAeFeatureIdentifyObject item in _items)
            {
                string layerName = LayerName(item.BasicMap ?? FocusMap, item.Feature);
                TreeNode layerNode;
                if (!layerNodes.TryGetValue(layerName, out layerNode))
                {
                    layerNode = _tree.Nodes.Add(layerName);
                    layerNodes[layerName] = layerNode;
                }
                // The node text is the OID, or "?" when the class has none. The Tag keeps the
                // feature for ShowFeature.
                layerNode.Nodes.Add(new TreeNode(item.Feature.HasOID ? item.Feature.OID.ToString() : "?") { Tag = item.Feature });
            }
            _tree.ExpandAll();
            _tree.EndUpdate();
            // Coordinates are shown with three decimals; for example, X 123.4567 is shown as
            // 123.457.
            string where = _point == null || _point.IsEmpty ? string.Empty : string.Format("  位置: {0:F3}, {1:F3}", _point.X, _point.Y);
            _status.Text = string.Format("共 {0} 个要素", _items.Count) + where;
            // This is the first feature under the first layer node, or null when there are no
            // items.
            TreeNode first = _tree.Nodes.Count > 0 && _tree.Nodes[0].Nodes.Count > 0 ? _tree.Nodes[0].Nodes[0] : null;
            // Setting the selection raises AfterSelect, which shows the fields. The explicit call
            // below also covers the case with no features, where the list must still be cleared.
            _tree.SelectedNode = first;
            ShowFeature(first == null ? null : first.Tag as IFeature);
        }

        /// <summary>
        /// Rebuilds the list with one row per field of the feature, using its alias and its value.
        /// A null feature leaves the list empty.
        /// </summary>
        private void ShowFeature(IFeature feature)
        {
            _fields.BeginUpdate();
            _fields.Items.Clear();
            if (feature != null)
            {
                IFields fields = feature.Fields;
                for (int i = 0; i < fields.FieldCount; i++)
                {
                    IField field = fields.get_Field(i);
                    string value;
                    // For the shape field, the geometry kind is shown instead of a value.
                    if (field.Type == esriFieldType.esriFieldTypeGeometry)
                        value = feature.Shape == null ? string.Empty : ShapeText(feature.Shape.GeometryType);
                    else
                    {
                        object v = feature.get_Value(i);
                        // Null and DBNull values are both shown as the empty marker.
                        value = v == null || v is DBNull ? "<空>" : Convert.ToString(v);
                    }
                    _fields.Items.Add(new ListViewItem(new[] { FieldAlias(field), value }));
                }
            }
            _fields.EndUpdate();
        }

        /// <summary>
        /// Picks the alias in this order: the first row of DtDic whose Field_name matches the field
        /// name (ignoring case) and whose alias is not empty, then the field's own AliasName, then
        /// its name. DtDic is ignored unless both columns exist.
        /// </summary>
        private string FieldAlias(IField field)
        {
            if (DtDic != null && DtDic.Columns.Contains("Field_name") && DtDic.Columns.Contains("Field_alias"))
                foreach (DataRow row in DtDic.Rows)
                    if (string.Equals(Convert.ToString(row["Field_name"]), field.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        string alias = Convert.ToString(row["Field_alias"]);
                        if (!string.IsNullOrEmpty(alias)) return alias;
                    }
            return string.IsNullOrEmpty(field.AliasName) ? field.Name : field.AliasName;
        }

        private static string ShapeText(esriGeometryType type)
        {
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint:
                // Points and multipoints share one label; unlisted kinds show their enum name.
                case esriGeometryType.esriGeometryMultipoint: return "点";
                case esriGeometryType.esriGeometryPolyline: return "线";
                case esriGeometryType.esriGeometryPolygon: return "面";
                default: return type.ToString();
            }
        }

        /// <summary>Name of the map layer showing the feature's class; the class name when no layer does.</summary>
        private static string LayerName(IBasicMap map, IFeature feature)
        {
            // A layer matches when it holds the same class object, or a class with the same name
            // in the same workspace path. The first matching layer in FeatureLayers order gives
            // the name.
            IObjectClass cls = feature.Class;
            foreach (IFeatureLayer layer in FeatureLayers(map))
                if (ReferenceEquals(layer.FeatureClass, cls) || (cls != null && layer.FeatureClass.Name == cls.Name
                    && WorkspacePath(layer.FeatureClass) == WorkspacePath(cls)))
                    return layer.Name;
            // With no layer and no class, the empty string becomes the group key.
            if (cls == null) return string.Empty;
            return string.IsNullOrEmpty(cls.AliasName) ? cls.Name : cls.AliasName;
        }

        /// <summary>
        /// Returns null for objects that are not datasets or that have no workspace. Two such
        /// classes with the same name therefore count as the same class.
        /// </summary>
        private static string WorkspacePath(object cls)
        {
            IDataset ds = cls as IDataset;
            return ds == null || ds.Workspace == null ? null : ds.Workspace.PathName;
        }

        /// <summary>Every feature layer of the map, group layers opened.</summary>
        internal static List<IFeatureLayer> FeatureLayers(IBasicMap map)
        {
            // Returns the layers in map order, going depth first into groups. Visibility is not
            // checked, and a null map gives an empty list.
            List<IFeatureLayer> list = new List<IFeatureLayer>();
            if (map != null) for (int i = 0; i < map.LayerCount; i++) Collect(map.get_Layer(i), list);
            return list;
        }

        private static void Collect(ILayer layer, List<IFeatureLayer> list)
        {
            ICompositeLayer group = layer as ICompositeLayer;
            // Group layers are only descended into; they are never added themselves. Feature
            // layers without a class are skipped.
            if (group != null) { for (int i = 0; i < group.Count; i++) Collect(group.get_Layer(i), list); return; }
            IFeatureLayer fl = layer as IFeatureLayer;
            if (fl != null && fl.FeatureClass != null) list.Add(fl);
        }
    }

    /// <summary>
    /// The identify panel: the attribute panel with, on top, the choice of where to search (every visible layer, or one layer).
    /// Changing the choice raises IdentifyTypeChanged (with the new enumIdentifyType) or IdentifyLayerChanged (with the layer).
    /// </summary>
    public class UCGwFeatureInfo : UCFeatureInfo
    {
        /// <summary>
        /// The first combo entry; it means every visible layer and is paired with null in _layers.
        /// </summary>
        private const string VisibleLayers = "<可见图层>";
        private readonly ComboBox _scope = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, Name = "cmbIdentifyLayer" };
        private readonly Panel _top = new Panel { Dock = DockStyle.Top, Height = 26 };
        /// <summary>
        /// Parallel to the combo items: index i of the combo is layer _layers[i], and index 0 is
        /// null.
        /// </summary>
        private readonly List<ILayer> _layers = new List<ILayer>();
        /// <summary>
        /// Set while SetControl refills the combo. Clearing the items and setting SelectedIndex
        /// raise SelectedIndexChanged, and those changes must not count as the user's choice.
        /// </summary>
        private bool _filling;

        public UCGwFeatureInfo()
        {
            _top.Controls.Add(_scope);
            _top.Controls.Add(new Label { Text = "查询图层:", Dock = DockStyle.Left, Width = 70, TextAlign = ContentAlignment.MiddleLeft });
            // Added after the base controls, so it docks first and takes the top strip.
            Controls.Add(_top);
            _scope.SelectedIndexChanged += delegate { if (!_filling) ScopeChanged(); };
        }

        /// <summary>
        /// The object argument is the new enumIdentifyType for IdentifyTypeChanged, and the chosen
        /// ILayer for IdentifyLayerChanged.
        /// </summary>
        public event EventHandler<object> IdentifyTypeChanged;
        public event EventHandler<object> IdentifyLayerChanged;

        public IGwDataset GwDataset { get; set; }

        public enumIdentifyType IdentifyType { get; set; }

        public ILayer CurrentLayer { get; set; }

        /// <summary>Used by the identify tool: shows the search-scope choice.</summary>
        public bool IsIdentify
        {
            get { return _top.Visible; }
            set { _top.Visible = value; }
        }

        public override void SetControl()
        {
            base.SetControl();
            _filling = true;
            _scope.Items.Clear();
            _layers.Clear();
            _scope.Items.Add(VisibleLayers);
            _layers.Add(null);
            foreach (IFeatureLayer layer in FeatureLayers(FocusMap))
            {
                _scope.Items.Add(layer.Name);
                _layers.Add(layer);
            }
            // In CurrentLayer mode the combo shows that layer's entry. If the layer is no longer
            // listed, IndexOf gives -1 and Math.Max turns it into 0, the visible-layers entry. No
            // event is raised for this, and IdentifyType is left as it was.
            int index = IdentifyType == enumIdentifyType.CurrentLayer && CurrentLayer != null ? _layers.IndexOf(CurrentLayer) : 0;
            _scope.SelectedIndex = Math.Max(0, index);
            _filling = false;
        }

        private void ScopeChanged()
        {
            // Index 0 maps to null, which means visible layers. CurrentLayer keeps its last value
            // in that case.
            ILayer layer = _scope.SelectedIndex > 0 ? _layers[_scope.SelectedIndex] : null;
            if (layer == null)
            {
                IdentifyType = enumIdentifyType.VisibleLayer;
                IdentifyTypeChanged?.Invoke(this, IdentifyType);
            }
            else
            {
                CurrentLayer = layer;
                IdentifyType = enumIdentifyType.CurrentLayer;
                IdentifyLayerChanged?.Invoke(this, layer);
            }
        }
    }

    /// <summary>The pop-up form of the identify tool; the tool puts its UCGwFeatureInfo in it.</summary>
    public class FormIdentity : Form
    {
        /// <summary>
        /// A resizable tool window, kept off the taskbar and centred on its parent.
        /// </summary>
        public FormIdentity()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
