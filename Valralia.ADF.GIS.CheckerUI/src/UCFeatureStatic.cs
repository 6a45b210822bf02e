/*
 * A panel listing feature counts for a workspace's feature classes. InitStaticInfo resolves the
 * workspace, opening the task's topology personal geodatabase when none is given. It then gets the
 * feature classes from a new FeatureCountStatistic, counts each class and sorts it as annotation,
 * point, line, polygon or other. Each count is added to the statistic's matching total, and a
 * summary line is written at the end. Every call clears the list and creates a new statistic, so
 * the totals never carry over from one call to the next.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.DevExpressEx;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Feature count statistics of a task's data: one row per feature class (name, alias, kind, count) and the
    /// totals of point, line, polygon and annotation features (as FeatureCountStatistic counts them).
    /// </summary>
    public class UCFeatureStatic : UserControl
    {
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, Name = "lvFeatureCount" };
        private readonly Label _title = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Name = "lblTask" };
        private readonly Label _total = new Label { Dock = DockStyle.Bottom, Height = 40, TextAlign = ContentAlignment.MiddleLeft, Name = "lblTotal" };
        private FeatureCountStatistic _statistic;

        public UCFeatureStatic()
        {
            _list.Columns.Add("图层", 150);
            _list.Columns.Add("别名", 150);
            _list.Columns.Add("类型", 80);
            _list.Columns.Add("要素个数", 90, HorizontalAlignment.Right);
            Controls.Add(_list);
            Controls.Add(_total);
            Controls.Add(_title);
        }

        /// <summary>Counts the features of every feature class of the workspace (the task's topology database when none is given).</summary>
        public void InitStaticInfo(IWorkspace workspace, CheckTask task)
        {
            // The displayed path is the given workspace's path, or the task's topology geodatabase
            // when no workspace is passed.
            string path = workspace != null ? workspace.PathName : task.GetTopologyPersonalGDB();
            if (workspace == null) workspace = DataTransferManger.OpenPersonalGDBWorkSpace(path);
            _title.Text = "任务: " + (task == null ? string.Empty : task.Name) + "    数据: " + path;
            _list.Items.Clear();
            _statistic = new FeatureCountStatistic(path);
            // When no workspace could be opened, the title stays filled in, the list stays empty
            // and a message is shown.
            if (workspace == null)
            {
                DevMessageUtil.ShowMessageDialog("数据不存在!");
                return;
            }
            ArrayList classes = _statistic.GetFeatureClassesOfPersonalGeoDB(workspace);
            foreach (IFeatureClass fc in classes)
            {
                // A null filter counts every feature in the class.
                int count = fc.FeatureCount(null);
                string kind;
                // Annotation is checked before shape type because annotation classes have polygon
                // geometry and would otherwise be counted as polygons.
                if (fc.FeatureType == esriFeatureType.esriFTAnnotation) { kind = "注记"; _statistic.AnnotationFeatureCount += count; }
                else
                    switch (fc.ShapeType)
                    {
                        // Multipoint classes are counted together with point classes.
                        case esriGeometryType.esriGeometryMultipoint:
                        case esriGeometryType.esriGeometryPoint: kind = "点"; _statistic.PointTypeFeatureCount += count; break;
                        case esriGeometryType.esriGeometryPolyline: kind = "线"; _statistic.LineTypeFeatureCount += count; break;
                        case esriGeometryType.esriGeometryPolygon: kind = "面"; _statistic.PolygonTypeFeatureCount += count; break;
                        // Other geometry types are still listed but are not added to any per-kind
                        // total.
                        default: kind = "其他"; break;
                    }
                _list.Items.Add(new ListViewItem(new[] { _statistic.GetFeatureClassName(fc), fc.AliasName, kind, count.ToString() }));
            }
            // The layer count includes every class returned, including those listed as other.
            _total.Text = string.Format("图层 {0} 个；点要素 {1}，线要素 {2}，面要素 {3}，注记 {4}；合计 {5} 个要素",
                classes.Count, _statistic.PointTypeFeatureCount, _statistic.LineTypeFeatureCount, _statistic.PolygonTypeFeatureCount,
                _statistic.AnnotationFeatureCount, _statistic.GetTotalFeatureCount());
        }
    }
}
