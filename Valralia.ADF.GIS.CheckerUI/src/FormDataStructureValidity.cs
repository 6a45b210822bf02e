using System;
using System.Drawing;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// The structure of a delivery folder against the farmland catalogue: asks for the data year the names carry,
    /// then shows the tree of folders, files and layers with each node's state (Exist, Miss, More, name errors).
    /// With a task, its scheme's catalogue object, data model and input type are checked against; without one,
    /// the batch builder checks the folder alone.
    /// </summary>
    internal class FormDataStructureValidity : Form
    {
        private readonly string _rootPath;
        private readonly CheckTask _task;
        private readonly TextBox _year = new TextBox { Name = "txtYear", Text = DateTime.Now.Year.ToString() };
        private readonly TreeView _tree = new TreeView { Name = "tvResult" };

        public FormDataStructureValidity(string rootPath, CheckTask task)
        {
            _rootPath = rootPath;
            _task = task;
            Text = "数据结构检查 - " + rootPath;
            ClientSize = new Size(520, 480);
            StartPosition = FormStartPosition.CenterParent;
            Panel top = new Panel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.Add(new Label { Text = "数据年份:", Location = new Point(10, 10), Size = new Size(70, 20) });
            _year.SetBounds(85, 7, 80, 22);
            top.Controls.Add(_year);
            Button check = new Button { Name = "btnCheck", Text = "检查", Location = new Point(175, 6), Size = new Size(75, 25) };
            check.Click += delegate { Check(); };
            top.Controls.Add(check);
            _tree.Dock = DockStyle.Fill;
            Controls.Add(_tree);
            Controls.Add(top);
            AcceptButton = check;
        }

        /// <summary>Builds the tree for the year given and shows it, every node expanded.</summary>
        public void Check()
        {
            ValidDirNode root = _task == null
                ? new DataStructureValidityBatch().CreateFileTree(_rootPath, _year.Text.Trim(), EnumTreeType.checkData)
                : new DataStructureValidity().CreateFileTree(_rootPath, _task.Scheme.CatalogDataObject, _task.Scheme.DataStruct, _year.Text.Trim(), EnumTreeType.checkData, _task.InputType);
            _tree.Nodes.Clear();
            _tree.Nodes.Add(ToTreeNode(root));
            _tree.ExpandAll();
        }

        private static TreeNode ToTreeNode(ValidFileSystem node)
        {
            TreeNode treeNode = new TreeNode(string.Format("{0}  [{1}] {2}", node.Name, node.VailidFileType, node.VailidFileDesc)) { Tag = node };
            if (node is ValidDirNode)
            {
                foreach (ValidFileSystem child in ((ValidDirNode)node).ChildNodes) treeNode.Nodes.Add(ToTreeNode(child));
            }
            return treeNode;
        }
    }
}
