/*
 * Starts the main window in a process without a running ArcGIS licence and checks its layout. The
 * licence check must refuse, and the form must expose 38 buttons including InitExcuteAutoCheck.
 * After the window is sized to the screen's working area, each ribbon button must fit inside its
 * enclosing GroupBox and that box's parent.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using Valralia.ADF.GIS.CheckerUI;
using Valralia.ADF.GIS.CheckerUI.Runtime;
using Xunit;

namespace Valralia.Tests
{
    /// <summary>The licence check at the start, and the main window behind it.</summary>
    public class StartTests
    {
        [Fact]
        public void LicenceCheckRefusesWithoutArcGIS()
        {
            // Passes only where the licence initialisation returns false, as on a machine without
            // ArcGIS.
            Assert.False(ArcGISLicenseManger.InitializeArcObjects());
        }

        [Fact]
        public void MainFormShowsRibbonWorkAreaAndDocks()
        {
            using (FrmMain form = new FrmMain())
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal(38, form.Buttons.Count);
                Assert.True(form.Buttons.ContainsKey("InitExcuteAutoCheck"));
                Assert.Equal(DockStyle.Fill, form.MainPanel.Dock);
                UCMapPreviewControl workArea = form.MainPanel.Controls.OfType<UCMapPreviewControl>().Single();
                Assert.Equal(DockStyle.Fill, workArea.Dock);
                // In the window as large as the screen, every ribbon button lies within its group's box and its page.
                form.Bounds = Screen.PrimaryScreen.WorkingArea;
                Application.DoEvents();
                // Ribbon buttons are found as the controls whose Tag is a BarItem, so this count
                // must match the 38 in form.Buttons.
                List<Control> buttons = WorkAreaData.All(form.Controls.OfType<RibbonControl>().Single()).Where(c => c.Tag is BarItem).ToList();
                Assert.Equal(38, buttons.Count);
                Assert.All(buttons, b =>
                {
                    Control group = b.Parent;
                    Rectangle inGroup = b.Bounds;
                    // Adds the location of each container between the button and its GroupBox, so
                    // inGroup ends up in the box's coordinates: a button at 4,2 inside a panel at
                    // 10,20 gives 14,22. The loop expects a GroupBox ancestor.
                    for (; !(group is GroupBox); group = group.Parent) inGroup.Offset(group.Location);
                    Rectangle inPage = inGroup;
                    inPage.Offset(group.Location);
                    Assert.True(group.DisplayRectangle.Contains(inGroup) && group.Parent.ClientRectangle.Contains(inPage), b.Text);
                });
            }
        }
    }
}
