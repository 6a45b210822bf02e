/*
 * Single, reusable settings dialog. GetSingle hands out one instance and recreates it only after
 * it is disposed. Init loads appSettings keys, the ini submit count and the map's reference scale
 * into the controls, and remembers the map. Apply writes all of them back and refreshes the
 * settings the process reads. Closing by the user only hides the window, and OK hides it only when
 * Apply succeeds. Values that do not parse fall back to defaults, and every number is rounded and
 * clamped to its spin box's range.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ESRI.ArcGIS.Carto;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 系统环境设置（单实例，非模态）：检查设置（程序配置文件 appSettings 中检查读取的键）、
    /// 错误提交数量（Config\SysConfig.ini）和当前地图的参考比例尺。“应用/确定”写回并立即生效。
    /// </summary>
    public class FrmSysEnviromentSetting : XtraForm
    {
        /// <summary>
        /// Section and key of the submit count; Init reads them through IniFileEx, and Apply writes
        /// them through WriteIni.
        /// </summary>
        private const string INI_SECTION = "错误配置";
        private const string INI_KEY = "错误提交数量";

        private static FrmSysEnviromentSetting _single;

        private readonly CheckBox _chkMaxErrorDef = new CheckBox { Name = "chkIsOpenMaxErrorCountDef", Text = "限制单个检查项保存的错误数", AutoSize = true };
        private readonly CheckBox _chkAskMaxError = new CheckBox { Name = "chkIsAskforMaxErrorCount", Text = "超出时询问", AutoSize = true };
        /// <summary>
        /// The Minimum and Maximum of each spin box are also the bounds Clamp applies to stored
        /// values.
        /// </summary>
        private readonly NumericUpDown _spnMaxError = new NumericUpDown { Name = "spnMaxErrorCount", Minimum = 1, Maximum = 100000000, Width = 100 };
        private readonly CheckBox _chkMultiProcess = new CheckBox { Name = "chkIsMultiProcess", Text = "多进程检查", AutoSize = true };
        private readonly CheckBox _chkItemMultiProcess = new CheckBox { Name = "chkIsItemMultiProcess", Text = "按检查项分进程", AutoSize = true };
        private readonly NumericUpDown _spnSplitRule = new NumericUpDown { Name = "spnSplitRuleCount", Minimum = 1, Maximum = 10000, Width = 100 };
        private readonly ComboBox _cmbMetaCols = new ComboBox { Name = "cmbMetaDataColNum", DropDownStyle = ComboBoxStyle.DropDownList, Width = 100 };
        private readonly CheckBox _chkQualityModel = new CheckBox { Name = "chkQualityModelMode", Text = "启用质量模型评价", AutoSize = true };
        private readonly NumericUpDown _spnSubmit = new NumericUpDown { Name = "spnSubmitCount", Minimum = 1, Maximum = 1000000, Width = 100 };
        /// <summary>
        /// Its minimum of 0 lets a scale of 0 be shown and saved.
        /// </summary>
        private readonly NumericUpDown _spnRefScale = new NumericUpDown { Name = "spnReferenceScale", Minimum = 0, Maximum = 100000000, Width = 100 };
        private readonly Label _lblMap = new Label { AutoSize = true };
        /// <summary>
        /// Set by Init; while it is null, Apply leaves the reference scale alone.
        /// </summary>
        private IMap _map;

        private FrmSysEnviromentSetting()
        {
            Text = "系统环境设置";
            ClientSize = new Size(420, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            _cmbMetaCols.Items.AddRange(new object[] { "3", "4" });

            GroupBox grpCheck = new GroupBox { Text = "检查设置", Location = new Point(8, 8), Size = new Size(404, 190) };
            AddRow(grpCheck, 22, _chkMaxErrorDef, null);
            AddRow(grpCheck, 48, new Label { Text = "最大错误数：", AutoSize = true }, _spnMaxError);
            // Placed to the right of the max-error spin box on the same row, which AddRow alone
            // cannot do.
            _chkAskMaxError.Location = new Point(250, 50);
            grpCheck.Controls.Add(_chkAskMaxError);
            AddRow(grpCheck, 76, _chkMultiProcess, null);
            _chkItemMultiProcess.Location = new Point(150, 76);
            grpCheck.Controls.Add(_chkItemMultiProcess);
            AddRow(grpCheck, 102, new Label { Text = "每进程检查项数：", AutoSize = true }, _spnSplitRule);
            AddRow(grpCheck, 130, new Label { Text = "元数据文本列数：", AutoSize = true }, _cmbMetaCols);
            AddRow(grpCheck, 158, _chkQualityModel, null);

            GroupBox grpError = new GroupBox { Text = "错误配置", Location = new Point(8, 204), Size = new Size(404, 56) };
            AddRow(grpError, 22, new Label { Text = "错误提交数量：", AutoSize = true }, _spnSubmit);

            GroupBox grpMap = new GroupBox { Text = "地图", Location = new Point(8, 266), Size = new Size(404, 90) };
            AddRow(grpMap, 22, new Label { Text = "参考比例尺 1:", AutoSize = true }, _spnRefScale);
            _lblMap.Location = new Point(12, 56);
            grpMap.Controls.Add(_lblMap);

            Button btnOk = new Button { Text = "确定", Location = new Point(160, 366), Width = 78 };
            // When Apply fails it has already shown the message, and the dialog stays open.
            btnOk.Click += (s, e) => { if (Apply()) Hide(); };
            Button btnApply = new Button { Text = "应用", Location = new Point(246, 366), Width = 78 };
            btnApply.Click += (s, e) => Apply();
            Button btnCancel = new Button { Text = "取消", Location = new Point(332, 366), Width = 78 };
            btnCancel.Click += (s, e) => Hide();
            Controls.AddRange(new Control[] { grpCheck, grpError, grpMap, btnOk, btnApply, btnCancel });
        }

        /// <summary>唯一的设置窗体（关闭后再取时重建）。</summary>
        public static FrmSysEnviromentSetting GetSingle()
        {
            // A form disposed by a non-user close is replaced by a new one, which then needs Init
            // again.
            if (_single == null || _single.IsDisposed)
            {
                _single = new FrmSysEnviromentSetting();
            }
            return _single;
        }

        /// <summary>读取当前设置和地图的参考比例尺。</summary>
        public void Init(IMap map)
        {
            _map = map;
            // Only "true", in any case, checks a box; a missing key reads as empty and stays
            // unchecked.
            _chkMaxErrorDef.Checked = IsTrue(Setting("IsOpenMaxErrorCountDef"));
            _chkAskMaxError.Checked = IsTrue(Setting("IsAskforMaxErrorCount"));
            // Defaults to 10000 when the key is missing or not a number.
            _spnMaxError.Value = Clamp(_spnMaxError, Setting("MaxErrorCount"), 10000);
            _chkMultiProcess.Checked = IsTrue(Setting("IsMultiProcess"));
            _chkItemMultiProcess.Checked = IsTrue(Setting("IsItemMultiProcess"));
            _spnSplitRule.Value = Clamp(_spnSplitRule, Setting("SplitRuleCount"), 10);
            // Any value other than "4", including a missing one, selects "3".
            _cmbMetaCols.SelectedItem = Setting("MetaDataColNum") == "4" ? "4" : "3";
            string mode = Setting("QualityModelMode");
            // Empty or "0" leaves quality-model mode off; any other value turns it on.
            _chkQualityModel.Checked = !string.IsNullOrEmpty(mode) && mode != "0";
            _spnSubmit.Value = Clamp(_spnSubmit, IniFileEx.IniReadValue(INI_SECTION, INI_KEY), 200);
            _spnRefScale.Enabled = map != null;
            // Shows 0 and disables the field when there is no map.
            _spnRefScale.Value = map == null ? 0 : Clamp(_spnRefScale, map.ReferenceScale.ToString(), 0);
            _lblMap.Text = map == null ? "没有地图。" : string.Format("地图单位：{0}    坐标系：{1}", map.MapUnits,
                map.SpatialReference == null ? "未知" : map.SpatialReference.Name);
        }

        /// <summary>写回配置文件与 SysConfig.ini，刷新 appSettings，设置地图参考比例尺。</summary>
        public bool Apply()
        {
            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                // Booleans are written as lowercase "true" or "false", which IsTrue reads back.
                values["IsOpenMaxErrorCountDef"] = _chkMaxErrorDef.Checked ? "true" : "false";
                values["IsAskforMaxErrorCount"] = _chkAskMaxError.Checked ? "true" : "false";
                values["MaxErrorCount"] = ((int)_spnMaxError.Value).ToString();
                values["IsMultiProcess"] = _chkMultiProcess.Checked ? "true" : "false";
                values["IsItemMultiProcess"] = _chkItemMultiProcess.Checked ? "true" : "false";
                values["SplitRuleCount"] = ((int)_spnSplitRule.Value).ToString();
                values["MetaDataColNum"] = Convert.ToString(_cmbMetaCols.SelectedItem ?? "3");
                values["QualityModelMode"] = _chkQualityModel.Checked ? "1" : "0";
                // Opens the configuration file of the running executable, not a per-user file.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                foreach (KeyValuePair<string, string> pair in values)
                {
                    // Keys missing from the file are added, and existing ones are overwritten.
                    if (config.AppSettings.Settings[pair.Key] == null)
                    {
                        config.AppSettings.Settings.Add(pair.Key, pair.Value);
                    }
                    else
                    {
                        config.AppSettings.Settings[pair.Key].Value = pair.Value;
                    }
                }
                // Saving writes only modified settings. RefreshSection makes the next AppSettings
                // read, for example by Init, see the new values.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
                // Mono's RefreshSection keeps the settings it read first: drop its cached configuration so that they are read again.
                object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
                // On runtimes without these private fields the lookups give null and nothing is
                // changed.
                system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);

                // The ini file is written after the app configuration, so a failure here leaves
                // the configuration already saved.
                WriteIni(IniFileEx.FilePath, INI_SECTION, INI_KEY, ((int)_spnSubmit.Value).ToString());

                // The scale is set, and the view redrawn, only when the value actually changed.
                if (_map != null && (double)_spnRefScale.Value != _map.ReferenceScale)
                {
                    _map.ReferenceScale = (double)_spnRefScale.Value;
                    IActiveView view = _map as IActiveView;
                    if (view != null)
                    {
                        view.Refresh();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in saving or applying is logged and shown, and false keeps OK from
                // hiding the form.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("保存设置失败：" + ex.Message);
                return false;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The single instance is kept: closing by the window's button only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling the user's close keeps the instance and its map reference for the
                // next GetSingle.
                e.Cancel = true;
                Hide();
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The left control sits at x 12, two pixels lower than the right control at x 130, within
        /// the parent group.
        /// </summary>
        private static void AddRow(Control parent, int y, Control left, Control right)
        {
            left.Location = new Point(12, y + 2);
            parent.Controls.Add(left);
            if (right != null)
            {
                right.Location = new Point(130, y);
                parent.Controls.Add(right);
            }
        }

        private static string Setting(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? string.Empty;
        }

        private static bool IsTrue(string value)
        {
            return string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses the text, uses the fallback on failure, rounds and then clamps. Math.Round rounds
        /// halves to even, so "12.5" gives 12, "abc" gives the fallback, and "0" in a box whose
        /// minimum is 1 gives 1.
        /// </summary>
        private static decimal Clamp(NumericUpDown spin, string text, decimal fallback)
        {
            decimal value;
            if (!decimal.TryParse(text, out value))
            {
                value = fallback;
            }
            return Math.Max(spin.Minimum, Math.Min(spin.Maximum, Math.Round(value)));
        }

        /// <summary>Sets key=value in [section] of an ini file (the same encoding IniFile reads), adding what is missing.</summary>
        private static void WriteIni(string path, string section, string key, string value)
        {
            // Backslashes become the platform's separator, so the same path works where '/' is
            // used.
            string file = path.Replace('\\', Path.DirectorySeparatorChar);
            // A missing file starts as an empty list of lines, and is then created at the end.
            List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.Default)) : new List<string>();
            // end starts at the file's end and moves to the next section header once the section
            // is found.
            int sectionLine = -1, end = lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // The first header after the target section ends the scan, so later sections
                    // are never searched.
                    if (sectionLine >= 0) { end = i; break; }
                    // Section names match ignoring case and the spaces inside the brackets.
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase)) sectionLine = i;
                }
                else if (sectionLine >= 0 && line.IndexOf('=') > 0 && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // Replaces a matching key line in the target section, matched ignoring case
                    // and spaces. For example, "错误提交数量 = 100" becomes "错误提交数量=500", and the file
                    // is written at once.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(file, lines.ToArray(), Encoding.Default);
                    return;
                }
            }
            // With no such section, a new section header is appended at the end of the file.
            if (sectionLine < 0)
            {
                lines.Add("[" + section + "]");
                end = lines.Count;
            }
            // The key goes just before the next section's header, or at the end of the file, so it
            // stays inside its section.
            lines.Insert(end, key + "=" + value);
            // Creates the folder in case the file did not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines.ToArray(), Encoding.Default);
        }
    }
}
