/*
 * Fills a two-column list (item, value) with a check task's properties and, for each data object
 * of the task, either its data file name or the contents of its metadata file. Rows go into list
 * groups: one "任务" group for the task and its data objects without metadata, and one group per
 * metadata file, keyed by that file's name. A metadata file's parsed key/value pairs are shown
 * when there are any; otherwise, if the file exists, its text lines are listed with an empty item
 * name. InitObject fills the list and clears the earlier rows first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// 元数据查看: the task's description and data, and the items of each metadata file of the
    /// task (parsed by MetaDataSource; other files shown as text).
    /// </summary>
    public class FormMetaView : XtraForm
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public FormMetaView()
        {
            Text = "元数据";
            ClientSize = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            _list.Columns.Add("项", 160);
            _list.Columns.Add("值", 360);
            Controls.Add(_list);
        }

        /// <summary>
        /// Exposes the list itself so a host can read or restyle the rows after InitObject.
        /// </summary>
        public ListView Items => _list;

        public void InitObject(CheckTask task)
        {
            _list.Items.Clear();
            // A null task leaves the list without rows.
            if (task == null) return;
            var task_ = _list.Groups.Add("task", "任务");
            Add(task_, "任务名称", task.Name);
            Add(task_, "任务描述", task.Description);
            Add(task_, "创建人", task.Creator);
            Add(task_, "创建时间", task.CreationTime.ToString());
            Add(task_, "工作路径", task.WorkPath);
            Add(task_, "质检数据", task.CheckFilePath);
            Add(task_, "质检方案", task.Scheme != null ? task.Scheme.Name : string.Empty);
            // Without data objects, only the task's own rows are listed.
            if (task.DataObjectLst == null) return;
            foreach (GwDataObject obj in task.DataObjectLst)
            {
                DataLink link = obj.DataSourceLink;
                // The as-cast means a metadata source of another type is treated like none, so the
                // object falls back to a file-name row.
                MetaDataSource meta = link?.MetaDataSource as MetaDataSource;
                if (meta == null)
                {
                    // The value is the vector data source's file name, else the folder source's;
                    // when both are missing, Add shows an empty value.
                    Add(task_, obj.Name, link?.DLGDataSource?.DataFileName ?? link?.FoldDataSource?.DataFileName);
                    continue;
                }
                var group = _list.Groups.Add(meta.FileName, "元数据：" + Path.GetFileName(meta.FileName));
                // A failure while reading one metadata file is logged, and the loop goes on with
                // the next data object; rows added before the failure stay.
                try
                {
                    IDictionary<string, string> data = meta.Data;
                    if (data != null && data.Count > 0)
                        foreach (KeyValuePair<string, string> item in data) Add(group, item.Key, item.Value);
                    else if (File.Exists(meta.FileName))
                        foreach (string line in ArtiCheckHelper.ReadTextLines(meta.FileName)) Add(group, string.Empty, line);
                }
                catch (Exception ex)
                {
                    LogHelper.Error.Append(ex);
                }
            }
        }

        private void Add(ListViewGroup group, string name, string value)
        {
            // A null value becomes an empty string, so every row has its second cell.
            _list.Items.Add(new ListViewItem(new[] { name, value ?? string.Empty }, group));
        }
    }
}
