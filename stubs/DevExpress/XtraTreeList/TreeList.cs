// Stand-in for DevExpress (DevExpress.XtraTreeList): a tree of nodes holding one value per column, shown through an inner TreeView (node text = first visible column).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowSort { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class TreeListColumn
    {
        private bool _visible;
        private int _visibleIndex = -1;
        public string Name { get; set; } = "";
        public string FieldName { get; set; } = "";
        public string Caption { get; set; } = "";
        public bool Visible { get { return _visible; } set { _visible = value; if (value && _visibleIndex < 0) _visibleIndex = TreeList == null ? 0 : TreeList.Columns.Count(c => c.Visible) - 1; TreeList?.RefreshTexts(); } }
        public int VisibleIndex { get { return _visible ? _visibleIndex : -1; } set { _visibleIndex = value; _visible = value >= 0; TreeList?.RefreshTexts(); } }
        public int Width { get; set; } = 75;
        public int MinWidth { get; set; } = 20;
        public RepositoryItem ColumnEdit { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo Format { get; } = new FormatInfo();
        public DevExpress.Data.ColumnSortOrder SortOrder { get; set; }
        public DevExpress.Data.UnboundColumnType UnboundType { get; set; }
        public int ImageIndex { get; set; } = -1;
        public object Tag { get; set; }
        public TreeList TreeList { get; internal set; }
        public int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }
        public void BestFit() { }
        public override string ToString() { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; }
    }

    public class TreeListColumnCollection : ItemCollection<TreeListColumn>
    {
        internal TreeList TreeList;
        protected override void InsertItem(int index, TreeListColumn item) { item.TreeList = TreeList; base.InsertItem(index, item); }
        public TreeListColumn Add() { TreeListColumn c = new TreeListColumn(); Add(c); return c; }
        public TreeListColumn AddField(string fieldName) { TreeListColumn c = new TreeListColumn { FieldName = fieldName, Caption = fieldName, Name = "col" + fieldName }; Add(c); return c; }
        public TreeListColumn AddVisible(string fieldName) { TreeListColumn c = AddField(fieldName); c.Visible = true; return c; }
        public TreeListColumn AddVisible(string fieldName, string caption) { TreeListColumn c = AddVisible(fieldName); c.Caption = caption; return c; }
        public TreeListColumn ColumnByFieldName(string fieldName) { return this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        public TreeListColumn ColumnByName(string name) { return this.FirstOrDefault(c => c.Name == name); }
        public TreeListColumn this[string fieldName] { get { return ColumnByFieldName(fieldName) ?? ColumnByName(fieldName); } }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> _list = new List<TreeListNode>();
        internal TreeListNodes(TreeList tree, TreeListNode parent) { TreeList = tree; ParentNode = parent; }
        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public int Count { get { return _list.Count; } }
        public TreeListNode this[int index] { get { return _list[index]; } }
        public TreeListNode FirstNode { get { return _list.FirstOrDefault(); } }
        public TreeListNode LastNode { get { return _list.LastOrDefault(); } }
        public int IndexOf(TreeListNode node) { return _list.IndexOf(node); }
        public bool Contains(TreeListNode node) { return _list.Contains(node); }
        public TreeListNode Add(object nodeData) { return TreeList.AppendNode(nodeData, ParentNode); }
        public void Remove(TreeListNode node) { TreeList.DeleteNode(node); }
        public void Clear() { foreach (TreeListNode n in _list.ToList()) TreeList.DeleteNode(n); }
        internal void AddCore(TreeListNode node) { _list.Add(node); }
        internal void RemoveCore(TreeListNode node) { _list.Remove(node); }
        public IEnumerator<TreeListNode> GetEnumerator() { return _list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
    }

    public class TreeListNode
    {
        internal readonly TreeNode UI = new TreeNode();
        private object[] _values = new object[0];
        private CheckState _checkState;

        internal TreeListNode(TreeList tree, TreeListNode parent, int id)
        {
            TreeList = tree;
            ParentNode = parent;
            Id = id;
            Nodes = new TreeListNodes(tree, this);
            UI.Tag = this;
        }
        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; internal set; }
        public TreeListNodes Nodes { get; }
        public TreeListNodes Owner { get { return ParentNode == null ? TreeList.Nodes : ParentNode.Nodes; } }
        public int Id { get; }
        public object Tag { get; set; }
        internal object DataRow { get; set; }
        public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
        public bool HasChildren { get { return Nodes.Count > 0; } }
        public TreeListNode FirstNode { get { return Nodes.FirstNode; } }
        public TreeListNode LastNode { get { return Nodes.LastNode; } }
        public TreeListNode NextNode { get { int i = Owner.IndexOf(this); return i + 1 < Owner.Count ? Owner[i + 1] : null; } }
        public TreeListNode PrevNode { get { int i = Owner.IndexOf(this); return i > 0 ? Owner[i - 1] : null; } }
        public TreeListNode RootNode { get { TreeListNode n = this; while (n.ParentNode != null) n = n.ParentNode; return n; } }
        public bool Visible { get; set; } = true;
        public bool Selected { get { return TreeList.FocusedNode == this || TreeList.Selection.Contains(this); } set { if (value) TreeList.Selection.Add(this); else TreeList.Selection.Remove(this); } }
        public bool Focused { get { return TreeList.FocusedNode == this; } }
        public int ImageIndex { get { return UI.ImageIndex; } set { UI.ImageIndex = value; } }
        public int SelectImageIndex { get { return UI.SelectedImageIndex; } set { UI.SelectedImageIndex = value; } }
        public int StateImageIndex { get { return UI.StateImageIndex; } set { UI.StateImageIndex = value; } }

        public CheckState CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                TreeList.Syncing = true;
                try { UI.Checked = value == CheckState.Checked; }
                finally { TreeList.Syncing = false; }
            }
        }
        public bool Checked { get { return _checkState == CheckState.Checked; } set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; } }
        public bool Expanded
        {
            get { return UI.IsExpanded || _expanded; }
            set { _expanded = value; if (value) UI.Expand(); else UI.Collapse(); }
        }
        private bool _expanded;
        public void ExpandAll() { Expanded = true; foreach (TreeListNode n in Nodes) n.ExpandAll(); }
        public void CollapseAll() { Expanded = false; foreach (TreeListNode n in Nodes) n.CollapseAll(); }

        private int IndexOf(object columnID)
        {
            if (columnID is TreeListColumn col) return col.AbsoluteIndex;
            if (columnID is int i) return i;
            if (columnID is string s) return TreeList.Columns[s]?.AbsoluteIndex ?? -1;
            return -1;
        }
        public object GetValue(object columnID)
        {
            int i = IndexOf(columnID);
            if (i >= 0 && i < _values.Length && _values[i] != null) return _values[i];
            string field = columnID is TreeListColumn c ? c.FieldName : columnID is string s ? s : i >= 0 && i < TreeList.Columns.Count ? TreeList.Columns[i].FieldName : null;
            if (field != null && DataRow is DataRowView drv && drv.Row.Table.Columns.Contains(field)) return drv[field];
            if (field != null && DataRow is DataRow dr && dr.Table.Columns.Contains(field)) return dr[field];
            if (field != null && DataRow != null && !(DataRow is DataRow) && !(DataRow is DataRowView)) return TypeDescriptor.GetProperties(DataRow).Find(field, true)?.GetValue(DataRow);
            return i >= 0 && i < _values.Length ? _values[i] : null;
        }
        public void SetValue(object columnID, object value)
        {
            int i = IndexOf(columnID);
            if (i < 0) return;
            if (i >= _values.Length) Array.Resize(ref _values, i + 1);
            _values[i] = value;
            UpdateText();
            TreeList.RaiseCellValueChanged(this, i < TreeList.Columns.Count ? TreeList.Columns[i] : null, value);
        }
        public string GetDisplayText(object columnID)
        {
            object v = GetValue(columnID);
            TreeListColumn col = columnID as TreeListColumn ?? (columnID is string s ? TreeList.Columns[s] : columnID is int i && i >= 0 && i < TreeList.Columns.Count ? TreeList.Columns[i] : null);
            return col == null ? Convert.ToString(v) : col.Format.GetDisplayText(v);
        }
        public object this[object columnID] { get { return GetValue(columnID); } set { SetValue(columnID, value); } }
        internal void SetValues(object[] values) { _values = values ?? new object[0]; UpdateText(); }
        internal void UpdateText()
        {
            TreeListColumn first = TreeList.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            UI.Text = first != null ? GetDisplayText(first) : _values.Length > 0 ? Convert.ToString(_values[0]) : "";
        }
        public override string ToString() { return UI.Text; }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Cell, Button, Column, ColumnEdge, StateImage, SelectImage, Row, RowIndent, Empty, NodeCheckBox, HScrollBar, VScrollBar }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { OldNode = oldNode; }
        public TreeListNode OldNode { get; }
    }
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class CheckNodeEventArgs : NodeEventArgs
    {
        public CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) { PrevState = prevState; State = state; }
        public CheckState PrevState { get; }
        public CheckState State { get; set; }
        public bool CanCheck { get; set; } = true;
    }
    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
        public bool CanExpand { get; set; } = true;
    }
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; }
        public TreeListColumn Column { get; }
        public object Value { get; }
    }
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class TreeListHitInfo
    {
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        public HitInfoType HitInfoType { get; internal set; }
        public Point MousePoint { get; internal set; }
    }

    public class TreeListOptionsView
    {
        private readonly TreeList _tree;
        private bool _checkBoxes, _showRoot = true, _showButtons = true;
        internal TreeListOptionsView(TreeList tree) { _tree = tree; }
        public bool ShowCheckBoxes { get { return _checkBoxes; } set { _checkBoxes = value; _tree.View.CheckBoxes = value; } }
        public bool ShowRoot { get { return _showRoot; } set { _showRoot = value; _tree.View.ShowRootLines = value; } }
        public bool ShowButtons { get { return _showButtons; } set { _showButtons = value; _tree.View.ShowPlusMinus = value; } }
        public bool ShowColumns { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowFocusedFrame { get; set; } = true;
        public bool ShowSummaryFooter { get; set; }
        public bool EnableAppearanceEvenRow { get; set; }
        public bool EnableAppearanceOddRow { get; set; }
        public bool AutoWidth { get; set; } = true;
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowIndeterminateCheckState { get; set; }
        public bool AllowRecursiveNodeChecking { get; set; }
        public bool AllowExpandOnDblClick { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public bool DragNodes { get; set; }
        public bool ImmediateEditor { get; set; } = true;
        public bool ResizeNodes { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool PopulateServiceColumns { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
        public bool InvertSelection { get; set; }
    }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject FocusedNode { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject TreeLine { get; } = new AppearanceObject();
    }

    public class TreeListMultiSelection : List<TreeListNode>
    {
        public new void Add(TreeListNode node) { if (node != null && !Contains(node)) base.Add(node); }
        public void Set(TreeListNode node) { Clear(); Add(node); }
    }

    public class TreeList : UserControl, ISupportInitialize
    {
        internal readonly TreeView View = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        internal bool Syncing;
        private TreeListNode _focused;
        private TreeListColumn _focusedColumn;
        private int _nextId;
        private object _dataSource;
        private string _dataMember = "";
        private object _stateImages, _selectImages;

        public TreeList()
        {
            Columns = new TreeListColumnCollection { TreeList = this };
            Nodes = new TreeListNodes(this, null);
            OptionsView = new TreeListOptionsView(this);
            Controls.Add(View);
            View.AfterSelect += (s, e) => { if (!Syncing) SetFocused(e.Node?.Tag as TreeListNode); };
            View.BeforeCheck += (s, e) =>
            {
                if (Syncing || e.Action == TreeViewAction.Unknown || !(e.Node.Tag is TreeListNode n)) return;
                CheckNodeEventArgs a = new CheckNodeEventArgs(n, n.CheckState, n.Checked ? CheckState.Unchecked : CheckState.Checked);
                BeforeCheckNode?.Invoke(this, a);
                e.Cancel = !a.CanCheck;
            };
            View.AfterCheck += (s, e) =>
            {
                if (Syncing || e.Action == TreeViewAction.Unknown || !(e.Node.Tag is TreeListNode n)) return;
                n.Checked = e.Node.Checked;
                if (OptionsBehavior.AllowRecursiveNodeChecking) SetChildrenChecked(n, n.Checked);
                AfterCheckNode?.Invoke(this, new NodeEventArgs(n));
            };
            View.BeforeExpand += (s, e) =>
            {
                if (!(e.Node.Tag is TreeListNode n)) return;
                BeforeExpandEventArgs a = new BeforeExpandEventArgs(n);
                BeforeExpand?.Invoke(this, a);
                e.Cancel = !a.CanExpand;
            };
            View.AfterExpand += (s, e) => { if (e.Node.Tag is TreeListNode n) AfterExpand?.Invoke(this, new NodeEventArgs(n)); };
            View.AfterCollapse += (s, e) => { if (e.Node.Tag is TreeListNode n) AfterCollapse?.Invoke(this, new NodeEventArgs(n)); };
            View.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) View.SelectedNode = e.Node; };
            View.MouseDown += (s, e) => OnMouseDown(e);
            View.MouseUp += (s, e) => OnMouseUp(e);
            View.MouseMove += (s, e) => OnMouseMove(e);
            View.MouseClick += (s, e) => { OnClick(e); OnMouseClick(e); };
            View.MouseDoubleClick += (s, e) => { OnDoubleClick(e); OnMouseDoubleClick(e); };
            View.KeyDown += (s, e) => OnKeyDown(e);
        }

        public TreeListColumnCollection Columns { get; }
        public TreeListNodes Nodes { get; }
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public TreeListMultiSelection Selection { get; } = new TreeListMultiSelection();
        public string KeyFieldName { get; set; } = "ID";
        public string ParentFieldName { get; set; } = "ParentID";
        public object RootValue { get; set; } = 0;
        public string PreviewFieldName { get; set; } = "";
        public object StateImageList { get { return _stateImages; } set { _stateImages = value; View.StateImageList = value as ImageList; } }
        public object SelectImageList { get { return _selectImages; } set { _selectImages = value; View.ImageList = value as ImageList; } }
        public int AllNodesCount { get { return All(Nodes).Count(); } }
        public TreeListColumn FocusedColumn { get { return _focusedColumn; } set { _focusedColumn = value; } }

        public TreeListNode FocusedNode
        {
            get { return _focused; }
            set
            {
                Syncing = true;
                try { View.SelectedNode = value?.UI; }
                finally { Syncing = false; }
                SetFocused(value);
            }
        }
        public void SetFocusedNode(TreeListNode node) { FocusedNode = node; }
        private void SetFocused(TreeListNode node)
        {
            if (node == _focused) return;
            TreeListNode old = _focused;
            _focused = node;
            if (!OptionsSelection.MultiSelect) Selection.Set(node);
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        /// <summary>Adds a node; nodeData is an object[] of column values (by column index) or a DataRow.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNode node = new TreeListNode(this, parentNode, _nextId++);
            if (nodeData is object[] values) node.SetValues((object[])values.Clone());
            else if (nodeData is DataRow || nodeData is DataRowView) { node.DataRow = nodeData; node.UpdateText(); }
            else if (nodeData != null) node.SetValues(new[] { nodeData });
            else node.UpdateText();
            if (parentNode == null) { Nodes.AddCore(node); View.Nodes.Add(node.UI); }
            else { parentNode.Nodes.AddCore(node); parentNode.UI.Nodes.Add(node.UI); }
            if (_focused == null && parentNode == null && Nodes.Count == 1) SetFocused(node);
            return node;
        }
        public TreeListNode AppendNode(object nodeData, int parentNodeId) { return AppendNode(nodeData, FindNodeByID(parentNodeId)); }
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag) { TreeListNode n = AppendNode(nodeData, parentNode); n.Tag = tag; return n; }
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, CheckState checkState) { TreeListNode n = AppendNode(nodeData, parentNode); n.CheckState = checkState; return n; }

        public void DeleteNode(TreeListNode node)
        {
            if (node == null) return;
            (node.ParentNode == null ? Nodes : node.ParentNode.Nodes).RemoveCore(node);
            Syncing = true;
            try { node.UI.Remove(); }
            finally { Syncing = false; }
            Selection.Remove(node);
            if (_focused != null && (_focused == node || IsDescendant(_focused, node))) SetFocused(View.SelectedNode?.Tag as TreeListNode);
        }
        private static bool IsDescendant(TreeListNode n, TreeListNode ancestor) { for (TreeListNode p = n.ParentNode; p != null; p = p.ParentNode) if (p == ancestor) return true; return false; }
        public void DeleteSelectedNodes() { foreach (TreeListNode n in Selection.ToList()) DeleteNode(n); }
        public void ClearNodes()
        {
            foreach (TreeListNode n in Nodes.ToList()) Nodes.RemoveCore(n);
            Syncing = true;
            try { View.Nodes.Clear(); }
            finally { Syncing = false; }
            Selection.Clear();
            SetFocused(null);
        }

        internal static IEnumerable<TreeListNode> All(IEnumerable<TreeListNode> nodes)
        {
            foreach (TreeListNode n in nodes)
            {
                yield return n;
                foreach (TreeListNode c in All(n.Nodes)) yield return c;
            }
        }
        public TreeListNode FindNodeByID(int id) { return All(Nodes).FirstOrDefault(n => n.Id == id); }
        public TreeListNode FindNodeByFieldValue(string fieldName, object value) { return All(Nodes).FirstOrDefault(n => Equals(n.GetValue(fieldName), value) || Convert.ToString(n.GetValue(fieldName)) == Convert.ToString(value)); }
        public TreeListNode FindNodeByKeyID(object keyID) { return FindNodeByFieldValue(KeyFieldName, keyID); }
        public List<TreeListNode> GetNodeList() { return All(Nodes).ToList(); }
        public void ExpandAll() { foreach (TreeListNode n in Nodes) n.ExpandAll(); }
        public void CollapseAll() { foreach (TreeListNode n in Nodes) n.CollapseAll(); }
        public void BeginUpdate() { View.BeginUpdate(); }
        public void EndUpdate() { View.EndUpdate(); }
        public void BeginUnboundLoad() { View.BeginUpdate(); }
        public void EndUnboundLoad() { View.EndUpdate(); }
        public void BeginInit() { }
        public void EndInit() { }
        public void BestFitColumns() { }
        public void PostEditor() { }
        public void CloseEditor() { }
        public void RefreshNode(TreeListNode node) { node?.UpdateText(); }
        internal void RefreshTexts() { foreach (TreeListNode n in All(Nodes)) n.UpdateText(); }
        public void CheckAll() { foreach (TreeListNode n in All(Nodes)) n.Checked = true; }
        public void UncheckAll() { foreach (TreeListNode n in All(Nodes)) n.Checked = false; }
        private static void SetChildrenChecked(TreeListNode node, bool value) { foreach (TreeListNode c in node.Nodes) { c.Checked = value; SetChildrenChecked(c, value); } }

        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            TreeViewHitTestInfo h = View.HitTest(pt);
            TreeListHitInfo info = new TreeListHitInfo { MousePoint = pt, Node = h.Node?.Tag as TreeListNode };
            switch (h.Location)
            {
                case TreeViewHitTestLocations.Label: info.HitInfoType = HitInfoType.Cell; break;
                case TreeViewHitTestLocations.PlusMinus: info.HitInfoType = HitInfoType.Button; break;
                case TreeViewHitTestLocations.StateImage: info.HitInfoType = View.CheckBoxes ? HitInfoType.NodeCheckBox : HitInfoType.StateImage; break;
                case TreeViewHitTestLocations.Image: info.HitInfoType = HitInfoType.SelectImage; break;
                case TreeViewHitTestLocations.Indent: info.HitInfoType = HitInfoType.RowIndent; break;
                case TreeViewHitTestLocations.RightOfLabel: info.HitInfoType = HitInfoType.Row; break;
                default: info.HitInfoType = info.Node == null ? HitInfoType.Empty : HitInfoType.Row; break;
            }
            if (info.Node != null) info.Column = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).FirstOrDefault();
            return info;
        }

        /// <summary>Data-bound mode: one node per row, nested by KeyFieldName/ParentFieldName.</summary>
        public object DataSource { get { return _dataSource; } set { _dataSource = value; RefreshDataSource(); } }
        public string DataMember { get { return _dataMember; } set { _dataMember = value ?? ""; RefreshDataSource(); } }
        public void RefreshDataSource()
        {
            ClearNodes();
            if (_dataSource == null) return;
            IList list = ListBindingHelper.GetList(_dataSource, _dataMember) as IList;
            if (list == null) return;
            PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(list);
            if (Columns.Count == 0 && OptionsBehavior.AutoPopulateColumns)
                foreach (PropertyDescriptor pd in props)
                    if (pd.Name != KeyFieldName && pd.Name != ParentFieldName) Columns.AddVisible(pd.Name);
            PropertyDescriptor key = props.Find(KeyFieldName, true), parent = props.Find(ParentFieldName, true);
            Dictionary<string, TreeListNode> byKey = new Dictionary<string, TreeListNode>();
            List<Tuple<object, TreeListNode>> pending = list.Cast<object>().Select(r => Tuple.Create(r, (TreeListNode)null)).ToList();
            View.BeginUpdate();
            try
            {
                bool progress = true;
                while (pending.Count > 0 && progress)
                {
                    progress = false;
                    foreach (var p in pending.ToList())
                    {
                        string pk = parent == null ? null : Convert.ToString(parent.GetValue(p.Item1));
                        TreeListNode owner = null;
                        bool root = parent == null || key == null || string.IsNullOrEmpty(pk) || pk == Convert.ToString(RootValue) || !list.Cast<object>().Any(r => Convert.ToString(key.GetValue(r)) == pk);
                        if (!root && !byKey.TryGetValue(pk, out owner)) continue;
                        TreeListNode n = AppendNode(null, owner);
                        n.DataRow = p.Item1;
                        n.UpdateText();
                        if (key != null) byKey[Convert.ToString(key.GetValue(p.Item1))] = n;
                        pending.Remove(p);
                        progress = true;
                    }
                }
            }
            finally { View.EndUpdate(); }
        }
        public object GetDataRecordByNode(TreeListNode node) { return node?.DataRow; }

        internal void RaiseCellValueChanged(TreeListNode node, TreeListColumn column, object value) { CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(node, column, value)); }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CheckNodeEventHandler BeforeCheckNode;
        public event NodeEventHandler AfterCheckNode;
        public event BeforeExpandEventHandler BeforeExpand;
        public event NodeEventHandler AfterExpand;
        public event NodeEventHandler AfterCollapse;
        public event CellValueChangedEventHandler CellValueChanged;
    }
}
