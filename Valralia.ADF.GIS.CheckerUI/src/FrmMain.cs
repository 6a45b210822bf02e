/*
 * Main window, built from the _menus table: each row names a ribbon page and group, and each
 * "Name:Caption" entry becomes a button keyed by Name. After docking the panels and setting up the
 * system, it loads all tasks into a container with the first as current. It then hands the panels
 * and tasks to MainFormGenerator and wires every button by reflection. A generator method with one
 * parameter is called once with its button; otherwise the generator's or this form's method runs
 * on each click. WndProc forwards WM_COPYDATA messages from check processes to the generator.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerUI.Private.TaskMgr;
using Valralia.ADF.MIS.Core;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 质检主界面：功能区（每个菜单项一个按钮），填满窗体的地图工作区，错误列表和检查结果两个停靠面板.
    /// 菜单项的事件由MainFormGenerator绑定；任务来自任务目录（FileCheckTaskOper）.
    /// </summary>
    public class FrmMain : RibbonForm
    {
        /// <summary>
        /// 功能区的页、组和按钮：按钮名即MainFormGenerator中绑定它的方法名；无参数的方法（及本窗体的方法）在按下按钮时执行.
        /// </summary>
        private static readonly string[][] _menus =
        {
            new[] { "质检", "任务", "InitSelectTask:选择任务", "InitAddData:添加数据", "ViewScheme:查看方案", "InitLogView:检查日志" },
            new[] { "质检", "检查", "InitExcuteAutoCheck:自动检查", "InitAutoCheck:自动检查结果", "InitExcuteAcitCheck:人工检查", "InitArctiCheck:人工检查结果", "InitCoordImport:坐标导入", "InitCheckGeometry:几何检查", "InitCheckResult:几何检查结果", "ImagesJBCheck:DOM接边检查", "ErrorImageSave:错误截图", "CheckDataStructure:数据结构检查" },
            new[] { "质检", "评价与输出", "InitEvaluate:质量评价", "InitExport2Word:导出统计表", "InitOutPut:成果输出" },
            new[] { "地图", "浏览", "View_Identify:识别", "View_SqlSearch:属性查询", "View_SpatialSearch:空间查询", "View_BufferSearch:缓冲区查询", "View_ExportView:导出视图", "InitClearGraphies:清除图形" },
            new[] { "地图", "窗口", "View_MapSchemaVisible:地图方案", "View_MapLegendVisible:图例", "View_EagleVisible:鹰眼", "SetMapPreviewControlVisible:地图视图", "SetBatchTaskVisible:批量任务视图" },
            new[] { "地图", "工具", "View_Locate:要素统计", "View_CountArea:面积统计", "InitViewPointAngle:点方向", "InitViewLineAngle:线方向", "SymbolAnglePoint:选中点方向", "SymbolLinePosition:选中线方向", "InitMapFrameTool:绘制图幅" },
            new[] { "系统", "系统", "InitSysEnvironmentSetting:环境设置", "InitSysHelp:帮助", "InitRulesView:质检细则" },
        };

        private readonly RibbonControl _ribbon = new RibbonControl();
        private readonly PanelControl _pnlMain = new PanelControl();
        private readonly DockManager _dockManager = new DockManager();
        private readonly DockPanel _dockPnlErrorList;
        private readonly DockPanel _dockPnlCheckResult;
        private readonly Dictionary<string, BarButtonItem> _buttons = new Dictionary<string, BarButtonItem>();
        private readonly MainFormGenerator _generator;

        public FrmMain()
        {
            Text = "基本农田数据质量检查";
            WindowState = FormWindowState.Maximized;

            foreach (string[] menu in _menus)
            {
                // Rows with the same page text share one page; every row adds its own new group to
                // it.
                RibbonPage page = _ribbon.Pages.GetPageByText(menu[0]);
                if (page == null)
                {
                    page = new RibbonPage(menu[0]);
                    _ribbon.Pages.Add(page);
                }
                RibbonPageGroup group = new RibbonPageGroup(menu[1]);
                page.Groups.Add(group);
                for (int i = 2; i < menu.Length; i++)
                {
                    // "InitSelectTask:选择任务" splits into the method name "InitSelectTask" and the
                    // caption "选择任务".
                    string[] item = menu[i].Split(':');
                    BarButtonItem button = new BarButtonItem();
                    button.Name = item[0];
                    button.Caption = item[1];
                    if (item[0].StartsWith("View_") && item[0].EndsWith("Visible"))
                    {
                        // 地图方案、图例、鹰眼按钮是开关：按下与否即面板是否显示.
                        button.ButtonStyle = BarButtonStyle.Check;
                    }
                    _ribbon.Items.Add(button);
                    group.ItemLinks.Add(button);
                    // Dictionary.Add throws on a repeated name, so button names must be unique
                    // across all rows.
                    _buttons.Add(item[0], button);
                }
            }

            // The fill panel is added before the ribbon, so the top-docked ribbon takes its strip
            // first.
            _pnlMain.Dock = DockStyle.Fill;
            Controls.Add(_pnlMain);

            _dockManager.Form = this;
            _dockPnlErrorList = _dockManager.AddPanel(DockingStyle.Bottom);
            _dockPnlErrorList.Text = "错误列表";
            _dockPnlCheckResult = _dockManager.AddPanel(DockingStyle.Right);
            _dockPnlCheckResult.Text = "检查结果";

            _ribbon.Dock = DockStyle.Top;
            Controls.Add(_ribbon);

            // System folders, metadata parser config and runtime objects are set up before tasks
            // are read from the task folder.
            SystemPathUtility.EnsureSysDirectorys();
            MetadataFileParserConfigInitCls.Init();
            ApplicationUtility.InitObject(enumApplicationMode.RuntimeMode);

            List<CheckTask> tasks = new FileCheckTaskOper(string.Empty).GetAllTasks();
            CheckTaskContainer container = new CheckTaskContainer();
            container.Name = string.Format("批量质检{0}", "任务");
            container.Tasks = tasks;
            container.CreationTime = DateTime.Now.ToString();
            // With no tasks, the container's current task is left unset.
            if (tasks.Count > 0)
            {
                container.CurrentTask = tasks[0];
            }

            _generator = new MainFormGenerator(AppRoot.DB, _pnlMain, _dockPnlErrorList, enumCheckErrorType.AutoCheck, container, _dockPnlCheckResult, tasks);
            // The generator obtains this form through the event rather than a constructor
            // argument.
            _generator.GetMainFormEvent += delegate { return this; };
            _generator.InitMapPreviewControl(true, null);
            _generator.InitTaskUI();
            foreach (KeyValuePair<string, BarButtonItem> button in _buttons)
            {
                // GetMethod finds only a public method of MainFormGenerator with exactly this
                // name.
                MethodInfo method = typeof(MainFormGenerator).GetMethod(button.Key);
                if (method != null && method.GetParameters().Length == 1)
                {
                    // A one-parameter method is invoked once here with its button, and no click
                    // handler is added for it in this loop.
                    method.Invoke(_generator, new object[] { button.Value });
                    continue;
                }
                object target = method != null ? (object)_generator : this;
                // Names the generator lacks are looked up as non-public instance methods of this
                // form, such as CheckDataStructure.
                method = method ?? typeof(FrmMain).GetMethod(button.Key, BindingFlags.NonPublic | BindingFlags.Instance);
                // method and target are declared inside the loop, so each handler keeps its own
                // pair.
                button.Value.ItemClick += delegate { method.Invoke(target, null); };
            }
        }

        /// <summary>
        /// 数据结构检查：选择汇交成果目录，按当前任务方案的目录模板和数据模型检查其结构.
        /// </summary>
        private void CheckDataStructure()
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            if (folderDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Shown without blocking, with this form as owner. With no current task, the
                // structure form checks the folder by itself.
                new FormDataStructureValidity(folderDialog.SelectedPath, _generator.CurrentTask).Show(this);
            }
        }

        /// <summary>
        /// 检查子进程（SingleProcessCheckItem、SingleProcessCheckTask）以WM_COPYDATA发给主窗口的消息：
        /// wParam为发送方的进程号，lParam指向CopyDataStruct；交MainFormGenerator.SendMessage转给正在运行的检查.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == SingleProcessCheckItem.WM_COPYDATA)
            {
                // Copies the CopyDataStruct that lParam points to, and passes its payload with the
                // sender's process id from wParam.
                CopyDataStruct data = (CopyDataStruct)m.GetLParam(typeof(CopyDataStruct));
                _generator.SendMessage(m.WParam.ToInt32(), data.lpData);
            }
            // Every message, WM_COPYDATA included, still goes on to the base handler.
            base.WndProc(ref m);
        }

        /// <summary>
        /// 功能区按钮，按绑定它的方法名.
        /// </summary>
        public IDictionary<string, BarButtonItem> Buttons
        {
            get { return _buttons; }
        }

        public PanelControl MainPanel
        {
            get { return _pnlMain; }
        }
    }
}
