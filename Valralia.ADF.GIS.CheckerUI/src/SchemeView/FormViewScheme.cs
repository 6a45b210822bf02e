/*
 * A dialog that shows a check scheme as a tree of item types, items and rules, beside a read-only
 * pane describing the selected node. The parameterless InitObjects takes the scheme of the current
 * runtime's current task. The overload clears and rebuilds the tree through the recursive
 * AddChildren and expands the root and its first level. Selecting a node passes its Tag to
 * Describe, which writes fields according to the tag's type.
 */
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.ADF.GIS.CheckerUI.SchemeView
{
    /// <summary>
    /// 方案预览：当前任务的检查方案按 检查分类 → 检查项 → 规则 列成树，选中节点显示其说明。
    /// </summary>
    public class FormViewScheme : XtraForm
    {
        private readonly TreeView _tree = new TreeView();
        private readonly TextBox _txtInfo = new TextBox();

        public FormViewScheme()
        {
            Text = "方案预览";
            ClientSize = new Size(760, 520);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;

            _tree.Dock = DockStyle.Fill;
            _tree.HideSelection = false;
            // The placeholder message node has no Tag, so Describe returns an empty string and the
            // pane is cleared.
            _tree.AfterSelect += (s, e) => _txtInfo.Text = Describe(e.Node.Tag);
            _txtInfo.Dock = DockStyle.Fill;
            _txtInfo.Multiline = true;
            _txtInfo.ReadOnly = true;
            _txtInfo.ScrollBars = ScrollBars.Vertical;

            // Size is assigned before SplitterDistance because object initializers run in order. A
            // distance of 440 must fit inside the container's current width, which the default
            // size would not allow.
            SplitContainer split = new SplitContainer { Size = new Size(960, 560), Dock = DockStyle.Fill, SplitterDistance = 440 };
            split.Panel1.Controls.Add(_tree);
            split.Panel2.Controls.Add(_txtInfo);
            Controls.Add(split);
        }

        /// <summary>The tree of the scheme (for callers that read what is shown).</summary>
        public TreeView SchemeTree
        {
            get { return _tree; }
        }

        /// <summary>列出当前任务的检查方案。</summary>
        public void InitObjects()
        {
            // A missing runtime and a runtime with no current task both end up at the placeholder
            // text.
            CheckTask task = ApplicationUtility.CurrentRuntime == null ? null : ApplicationUtility.CurrentRuntime.CurrentTask;
            InitObjects(task == null ? null : task.Scheme);
        }

        public void InitObjects(CheckScheme scheme)
        {
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            if (scheme == null)
            {
                // The message node has no Tag, so the user can't open anything from it.
                _tree.Nodes.Add("没有当前任务或任务没有检查方案。");
            }
            else
            {
                TreeNode root = _tree.Nodes.Add(scheme.Name);
                root.Tag = scheme;
                // Only ItemTypes is walked. A scheme whose items sit only in CheckItems shows just
                // its root node.
                AddChildren(root, scheme.ItemTypes);
                root.Expand();
                // Only the first level below the root is expanded; deeper item types stay
                // collapsed.
                foreach (TreeNode node in root.Nodes)
                {
                    node.Expand();
                }
            }
            _tree.EndUpdate();
        }

        /// <summary>
        /// Walks the list recursively: item types recurse into their ChildItems, items become
        /// leaves holding their rules, and any other object is skipped.
        /// </summary>
        private static void AddChildren(TreeNode parent, IList children)
        {
            if (children == null)
            {
                return;
            }
            foreach (object child in children)
            {
                CheckItemType type = child as CheckItemType;
                CheckItem item = child as CheckItem;
                if (type != null)
                {
                    TreeNode node = parent.Nodes.Add(type.Name);
                    node.Tag = type;
                    AddChildren(node, type.ChildItems);
                }
                else if (item != null)
                {
                    // The label starts with the code when there is one; for example, code "A01"
                    // and name "Roads" give "A01 Roads".
                    TreeNode node = parent.Nodes.Add(string.IsNullOrEmpty(item.CheckItemCode) ? item.Name : item.CheckItemCode + " " + item.Name);
                    node.Tag = item;
                    if (item.Rules != null)
                    {
                        foreach (RuleBase rule in item.Rules)
                        {
                            // The rule's alias is shown when it is set, otherwise its Name.
                            TreeNode ruleNode = node.Nodes.Add(string.IsNullOrEmpty(rule.AliasName) ? rule.Name : rule.AliasName);
                            ruleNode.Tag = rule;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string for a null Tag or a type not handled below.
        /// </summary>
        private static string Describe(object obj)
        {
            StringBuilder sb = new StringBuilder();
            if (obj is CheckScheme)
            {
                CheckScheme scheme = (CheckScheme)obj;
                sb.AppendLine("方案名称：" + scheme.Name);
                sb.AppendLine("创建人：" + scheme.Creator);
                sb.AppendLine("创建时间：" + scheme.CreationTime);
                // The count comes from the scheme's flat CheckItems list, with null counted as 0.
                sb.AppendLine("检查项数：" + (scheme.CheckItems == null ? 0 : scheme.CheckItems.Count));
                sb.AppendLine("说明：" + scheme.Description);
            }
            else if (obj is CheckItemType)
            {
                CheckItemType type = (CheckItemType)obj;
                sb.AppendLine("检查分类：" + type.Name);
                sb.AppendLine("编码：" + type.CheckItemCode);
                sb.AppendLine("下级项数：" + type.ChildItems.Count);
            }
            else if (obj is CheckItem)
            {
                CheckItem item = (CheckItem)obj;
                sb.AppendLine("检查项：" + item.Name);
                sb.AppendLine("编码：" + item.CheckItemCode);
                sb.AppendLine("类别：" + item.Category);
                sb.AppendLine("错误等级：" + item.QualityName);
                sb.AppendLine("检查对象类型：" + item.CheckObjectType);
                sb.AppendLine("人工检查：" + (item.IsManual ? "是" : "否"));
                // A null rule list shows as 0 rules.
                sb.AppendLine("规则数：" + (item.Rules == null ? 0 : item.Rules.Count));
            }
            else if (obj is RuleBase)
            {
                RuleBase rule = (RuleBase)obj;
                sb.AppendLine("规则：" + rule.AliasName);
                // The full runtime class name identifies which RuleBase subclass implements the
                // rule.
                sb.AppendLine("类名：" + rule.GetType().FullName);
                sb.AppendLine("类别：" + rule.Category);
                sb.AppendLine("输出说明：" + rule.RuleExportDescription);
            }
            return sb.ToString();
        }
    }
}
