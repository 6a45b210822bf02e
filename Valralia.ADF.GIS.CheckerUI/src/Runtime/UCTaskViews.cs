/*
 * Two tree-view user controls for the check runtime. One shows a task's check scheme as item types
 * and items, each labelled with its error count; the other lists task containers and their tasks.
 * UCErrorResultEx.InitScheme rebuilds its tree from the scheme by recursing through AddNode.
 * AddNode filters items as automatic or manual by the operation type, looks up each item's error
 * count, and adds the counts up the tree. UCTaskList.AddTask2Tree replaces a container's node on
 * each call. Its context menu and double-click act on the task in the selected node by raising
 * events; the host's handlers do the opening, loading and checking.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI.Runtime
{
    /// <summary>
    /// 检查结果: the scheme's check-item types and items with their error counts — automatic
    /// items for AutoCheck, manual ones for ArticialCheck. Double-click opens an item or a type.
    /// </summary>
    public class UCErrorResultEx : UserControl
    {
        /// <summary>
        /// Both events are raised only from a double-click, with the node's Tag as the argument;
        /// with no subscriber nothing happens.
        /// </summary>
        public event CheckItemDbClickHandler OnCheckItemDbClick;
        public event CheckItemTypeDbClickHandler OnCheckItemTypeDbClick;

        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

        public UCErrorResultEx()
        {
            Controls.Add(_tree);
            // The Tag's type picks the event. The root node is tagged with the task itself, so
            // double-clicking it raises neither event.
            _tree.NodeMouseDoubleClick += (s, e) =>
            {
                if (e.Node.Tag is CheckItem item) OnCheckItemDbClick?.Invoke(item);
                else if (e.Node.Tag is CheckItemType type) OnCheckItemTypeDbClick?.Invoke(type);
            };
        }

        public TreeView Tree => _tree;

        /// <summary>
        /// The tree is cleared before anything else. A null task or scheme therefore leaves it
        /// empty, and the early return still runs the finally block's EndUpdate.
        /// </summary>
        public void InitScheme(CheckTask task, enumCheckErrorType operationType)
        {
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            try
            {
                CheckScheme scheme = task?.Scheme;
                if (scheme == null) return;
                var root = new TreeNode(task.Name) { Tag = task };
                // Item types take precedence: if the scheme has any, its flat CheckItems list is
                // ignored.
                if (scheme.ItemTypes != null && scheme.ItemTypes.Count > 0)
                    foreach (object child in scheme.ItemTypes) AddNode(root.Nodes, child, operationType);
                else if (scheme.CheckItems != null)
                    foreach (CheckItem item in scheme.CheckItems) AddNode(root.Nodes, item, operationType);
                // The root is attached only after all its children are built, so an exception
                // before this point leaves the tree empty.
                _tree.Nodes.Add(root);
                root.Expand();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown to the caller.
                LogHelper.Error.Append(ex);
            }
            finally
            {
                _tree.EndUpdate();
            }
        }

        /// <summary>
        /// Any operation type other than AutoCheck or ArticialCheck shows every item.
        /// </summary>
        private static bool Shows(CheckItem item, enumCheckErrorType operationType)
        {
            if (operationType == enumCheckErrorType.AutoCheck) return !item.IsManual;
            if (operationType == enumCheckErrorType.ArticialCheck) return item.IsManual;
            return true;
        }

        private static int AddNode(TreeNodeCollection nodes, object child, enumCheckErrorType operationType)
        {
            if (child is CheckItem item)
            {
                if (!Shows(item, operationType)) return 0;
                // The count is looked up by the item's own kind, not by operationType. Under any
                // other operation type, manual items still report manual errors.
                int count = ErrorCount(item.CheckItemCode, item.IsManual ? enumCheckErrorType.ArticialCheck : enumCheckErrorType.AutoCheck);
                nodes.Add(new TreeNode(string.Format("{0}({1})", item.Name, count)) { Tag = item, ForeColor = count > 0 ? Color.Red : SystemColors.WindowText });
                return count;
            }
            if (child is CheckItemType type)
            {
                var node = new TreeNode(type.Name) { Tag = type };
                int total = 0;
                foreach (object sub in type.ChildItems) total += AddNode(node.Nodes, sub, operationType);
                // A type with no visible descendants is dropped and adds 0; in AutoCheck, for
                // example, a type holding only manual items vanishes. A type whose visible items
                // all have 0 errors still appears as "Name(0)".
                if (node.Nodes.Count == 0) return 0;
                // Example: items with 3 and 0 errors plus a subtype totalling 2 give the label
                // "Name(5)".
                node.Text = string.Format("{0}({1})", type.Name, total);
                nodes.Add(node);
                node.Expand();
                return total;
            }
            return 0;
        }

        private static int ErrorCount(string code, enumCheckErrorType type)
        {
            // Any exception from the lookup is shown as 0 errors, the same as an item with no
            // errors.
            try { return CheckError.GetTotalErrors(code, type); }
            catch { return 0; }
        }
    }

    /// <summary>
    /// 任务列表: batch containers and their tasks. Double-click a task to open it; the context
    /// menu loads its data, shows its metadata, starts or ends its manual check.
    /// </summary>
    public class UCTaskList : UserControl
    {
        public event TaskDbClickExEventHandler OnTaskDbClickEx;
        public event NotityArtiCheckExEventHandler NotityArtiCheckEx;
        public event OnAddTaskDataEventHandler OnAddTaskDataEvent;

        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

        public UCTaskList()
        {
            Controls.Add(_tree);
            var menu = new ContextMenuStrip();
            // Every menu entry does nothing unless the selected node is a task, so container nodes
            // ignore the menu. Opening passes the current OperationType, just like a double-click.
            menu.Items.Add("打开任务", null, (s, e) => { if (SelectedTask != null) OnTaskDbClickEx?.Invoke(SelectedTask, OperationType); });
            menu.Items.Add("加载数据", null, (s, e) => { if (SelectedTask != null) OnAddTaskDataEvent?.Invoke(EnumCheckObjectType.MateDataType, SelectedTask); });
            menu.Items.Add("查看元数据", null, (s, e) => { if (SelectedTask != null) OnAddTaskDataEvent?.Invoke(EnumCheckObjectType.MetaDataTypeDLG, SelectedTask); });
            // Starting and ending the manual check differ only in the flag; the error type is
            // always ArticialCheck.
            menu.Items.Add("开始人工检查", null, (s, e) => { if (SelectedTask != null) NotityArtiCheckEx?.Invoke(true, SelectedTask, enumCheckErrorType.ArticialCheck); });
            menu.Items.Add("结束人工检查", null, (s, e) => { if (SelectedTask != null) NotityArtiCheckEx?.Invoke(false, SelectedTask, enumCheckErrorType.ArticialCheck); });
            _tree.ContextMenuStrip = menu;
            // Right-click first selects the clicked node, so the menu's SelectedTask is the node
            // under the mouse rather than an earlier selection.
            _tree.NodeMouseClick += (s, e) => { if (e.Button == MouseButtons.Right) _tree.SelectedNode = e.Node; };
            _tree.NodeMouseDoubleClick += (s, e) => { if (e.Node.Tag is CheckTask t) OnTaskDbClickEx?.Invoke(t, OperationType); };
        }

        /// <summary>
        /// Nothing here sets this value; it is only passed on with each open request.
        /// </summary>
        public enumCheckErrorType OperationType { get; set; }
        public TreeView Tree => _tree;
        /// <summary>
        /// Null when nothing is selected or the selected node is a container.
        /// </summary>
        public CheckTask SelectedTask => _tree.SelectedNode?.Tag as CheckTask;

        /// <summary>Adds the container (again: its node is rebuilt) with its tasks.</summary>
        public void AddTask2Tree(CheckTaskContainer container)
        {
            if (container == null) return;
            // Containers are matched by reference. The loop breaks right after removing a node so
            // enumeration does not go on over the changed collection.
            foreach (TreeNode old in _tree.Nodes)
                if (old.Tag == container) { _tree.Nodes.Remove(old); break; }
            var node = new TreeNode(container.Name) { Tag = container };
            foreach (CheckTask task in container.Tasks) node.Nodes.Add(new TreeNode(task.Name) { Tag = task });
            // The rebuilt node is appended, so re-adding a container moves it to the bottom of the
            // list.
            _tree.Nodes.Add(node);
            node.Expand();
        }
    }
}
