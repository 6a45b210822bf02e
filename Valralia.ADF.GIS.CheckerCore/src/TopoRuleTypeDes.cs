/*
 * Describes topology rule types for display and shows one rule's description in a dialog.
 * TopoRuleTypeDes carries the rule type, the geometry types it applies to and its texts. Setting
 * FormTopoRuleDes.TopoRuleTypeDes shows the alias as a bold heading and the description as
 * read-only text.
 */
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 拓扑规则的文字说明：规则类型、适用的源/关联图层几何类型、别名、说明和图片键。
    /// </summary>
    public class TopoRuleTypeDes
    {
        public esriTopologyRuleType TopoType;
        public esriGeometryType SourceShapeType;
        /// <summary>
        /// Any geometry type until a related type is assigned.
        /// </summary>
        public esriGeometryType RelateShapeType = esriGeometryType.esriGeometryAny;
        public string AliasName = string.Empty;
        public string Description = string.Empty;
        public string strImgKey = string.Empty;

        public override string ToString()
        {
            // Lists and combo boxes show the alias.
            return AliasName;
        }
    }

    /// <summary>
    /// 显示一条拓扑规则说明的对话框（模式对话框关闭后不释放，可再次显示）。
    /// </summary>
    public class FormTopoRuleDes : Form
    {
        private readonly Label lblName = new Label();
        private readonly TextBox txtDescription = new TextBox();
        private TopoRuleTypeDes topoRuleTypeDes;

        public FormTopoRuleDes()
        {
            Text = "拓扑规则说明";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 200);
            lblName.Dock = DockStyle.Top;
            lblName.Height = 28;
            lblName.Font = new Font(Font, FontStyle.Bold);
            txtDescription.Dock = DockStyle.Fill;
            txtDescription.Multiline = true;
            txtDescription.ReadOnly = true;
            // The Fill text box is added before the Top label, so the label keeps its strip at the
            // top.
            Controls.Add(txtDescription);
            Controls.Add(lblName);
        }

        public TopoRuleTypeDes TopoRuleTypeDes
        {
            get { return topoRuleTypeDes; }
            set
            {
                topoRuleTypeDes = value;
                // A null value clears both texts.
                lblName.Text = value == null ? string.Empty : value.AliasName;
                txtDescription.Text = value == null ? string.Empty : value.Description;
            }
        }
    }
}
