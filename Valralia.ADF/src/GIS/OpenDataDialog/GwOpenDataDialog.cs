/*
 * Lists the GIS data that the chosen filters allow at a typed or browsed location and returns the
 * rows the user picks. A location change runs Fill, which calls ListObjects. ListObjects builds
 * GWObject entries through AddDatasets, AddDataset and AddRasters, and Fill stores each entry in
 * its row's Tag. Accept reads those Tags into Selection and saves the location in a static field
 * that all instances share. Filters, AllowMultiSelect and RestoreLocation must be set before the
 * form is shown, because Load reads the last two.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.OpenDataDialog
{
    /// <summary>
    /// Lets the user pick data: a location (folder, .mdb or .gdb) is typed or browsed, the list shows what the
    /// filters allow there (databases, shapefile folders, feature classes, tables), and OK returns the picked items.
    /// </summary>
    public class GwOpenDataDialog : Form
    {
        /// <summary>
        /// Shared by every instance in the process; only Accept writes it, and Load reads it when
        /// RestoreLocation is set.
        /// </summary>
        private static string _lastLocation;
        /// <summary>
        /// Kept free of duplicates by AddFilter; an empty list makes ListObjects offer every kind.
        /// </summary>
        private readonly List<enumFilter> _filters = new List<enumFilter>();
        private readonly TextBox _location = new TextBox();
        private readonly ListView _list = new ListView();
        /// <summary>
        /// Starts empty so Selection is never null before OK.
        /// </summary>
        private IGWObjectArray _selection = new GWObjectArray(new IGWObject[0]);

        public GwOpenDataDialog()
        {
            Text = "打开数据";
            Width = 560; Height = 420;
            StartPosition = FormStartPosition.CenterParent;
            Panel top = new Panel { Dock = DockStyle.Top, Height = 30 };
            Button folder = new Button { Text = "文件夹...", Dock = DockStyle.Right, Width = 80 };
            Button file = new Button { Text = "数据库...", Dock = DockStyle.Right, Width = 80 };
            _location.Dock = DockStyle.Fill;
            // SuppressKeyPress keeps the Enter key from reaching the TextBox after the list is
            // refilled.
            _location.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { Fill(); e.SuppressKeyPress = true; } };
            top.Controls.Add(_location); top.Controls.Add(file); top.Controls.Add(folder);
            folder.Click += delegate
            {
                using (FolderBrowserDialog d = new FolderBrowserDialog())
                    if (d.ShowDialog(this) == DialogResult.OK) { _location.Text = d.SelectedPath; Fill(); }
            };
            file.Click += delegate
            {
                using (OpenFileDialog d = new OpenFileDialog { Filter = "数据库 (*.mdb;*.gdb)|*.mdb;*.gdb|所有文件 (*.*)|*.*" })
                    if (d.ShowDialog(this) == DialogResult.OK) { _location.Text = d.FileName; Fill(); }
            };
            _list.Dock = DockStyle.Fill;
            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.HideSelection = false;
            _list.Columns.Add("名称", 220); _list.Columns.Add("类型", 120); _list.Columns.Add("位置", 200);
            _list.DoubleClick += delegate { Accept(); };
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            // This button has no DialogResult, so clicking it with no row selected leaves the
            // dialog open; Accept sets the result.
            Button ok = new Button { Text = "确定" };
            ok.Click += delegate { Accept(); };
            bottom.Controls.Add(cancel); bottom.Controls.Add(ok);
            // WinForms docks the last added control first, so top and bottom take their edges
            // before _list fills the space left; the same rule puts the folder button rightmost in
            // the top panel.
            Controls.Add(_list); Controls.Add(bottom); Controls.Add(top);
            // Cancel and Esc close without touching Selection.
            CancelButton = cancel;
            Load += delegate
            {
                // Applied here rather than in the setter, so the property may be set any time
                // before showing.
                _list.MultiSelect = AllowMultiSelect;
                if (RestoreLocation && !string.IsNullOrEmpty(_lastLocation)) { _location.Text = _lastLocation; Fill(); }
            };
        }

        public string Title { get { return Text; } set { Text = value; } }

        public bool AllowMultiSelect { get; set; }

        /// <summary>Opens at the location used last time.</summary>
        public bool RestoreLocation { get; set; }

        /// <summary>The picked objects (empty until OK).</summary>
        public IGWObjectArray Selection { get { return _selection; } }

        public void AddFilter(enumFilter filter)
        {
            if (!_filters.Contains(filter)) _filters.Add(filter);
        }

        /// <summary>The objects the filters allow at <paramref name="location"/>.</summary>
        internal List<IGWObject> ListObjects(string location)
        {
            List<IGWObject> items = new List<IGWObject>();
            // Null or empty input gives an empty list, not an error.
            if (string.IsNullOrEmpty(location)) return items;
            string path = location.Replace('\\', Path.DirectorySeparatorChar).Trim();
            // Each flag below turns one kind of entry on. For filters {SHP_Feature_Class}, only
            // featureClasses and shapes are true: a folder lists its shapefiles but no folder or
            // database rows, and an .mdb lists its feature classes without itself.
            bool any = _filters.Count == 0;
            bool dbAccess = any || Has(enumFilter.GWFilterAccessDatasets, enumFilter.GWFilterMDBDatasets, enumFilter.GWFilterDLGDatasets);
            bool dbGdb = any || Has(enumFilter.GWFilterMDBDatasets, enumFilter.GWFilterDLGDatasets);
            bool shpFolder = any || Has(enumFilter.GWFilterDLGDatasets);
            bool featureClasses = any || Has(enumFilter.eFilterFeatureClass, enumFilter.eFilterPGDBDataset, enumFilter.File_GDb_Feature_dataset, enumFilter.SHP_Feature_Class);
            bool tables = any || Has(enumFilter.eFilterTable);
            bool shapes = any || Has(enumFilter.SHP_File, enumFilter.SHP_Feature_Class, enumFilter.ALL_SHP, enumFilter.eFilterFeatureClass);
            bool rasters = any || Has(enumFilter.File_GDb_Raster_dataset);
            // A path to a file is handled here and never falls through to the folder listing.
            if (File.Exists(path))
            {
                string ext = Path.GetExtension(path).ToLowerInvariant();
                bool gdb = ext == ".gdb";
                if (ext == ".mdb" || gdb)
                {
                    // A .gdb row needs an MDB or DLG filter; an .mdb row also appears for the
                    // Access filter.
                    if (gdb ? dbGdb : dbAccess)
                        items.Add(new GWObject { Name = Path.GetFileName(path), FullName = path, DatasetType = esriDatasetType.esriDTContainer,
                            Category = gdb ? enumObjectCategory.GWObjectCategoryGdb : enumObjectCategory.GWObjectCategoryAccessDatabase });
                    // The workspace is opened only when feature classes or tables are wanted.
                    if (featureClasses || tables)
                        AddDatasets(gdb ? WorkspaceUtil.OpenFGDB(path) : WorkspaceUtil.OpenPGDB(path), path, featureClasses, tables, items);
                }
                else if (ext == ".shp" && shapes)
                    AddDatasets(WorkspaceUtil.OpenShapefileWorkspace(Path.GetDirectoryName(path)), Path.GetDirectoryName(path), true, false, items,
                        Path.GetFileNameWithoutExtension(path));
                else if (rasters) AddRasters(Path.GetDirectoryName(Path.GetFullPath(path)), items, Path.GetFileName(path));
                // A .shp lists only the shapefile of that name from its folder's workspace; any
                // other file, including a .shp when shapes is off, is matched by name among the
                // rasters of its folder.
                return items;
            }
            // A path that is neither a file nor a folder yields nothing.
            if (!Directory.Exists(path)) return items;
            // TrimEnd keeps a trailing separator from giving an empty name: "C:\data\" is named
            // "data".
            if (shpFolder)
                items.Add(new GWObject { Name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar)), FullName = path,
                    Category = enumObjectCategory.GWObjectCategoryShapeFiles, DatasetType = esriDatasetType.esriDTContainer });
            // Only files directly in the folder are checked; matching databases become container
            // rows and are not opened.
            foreach (string f in Directory.GetFiles(path))
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if ((ext == ".mdb" && dbAccess) || (ext == ".gdb" && dbGdb))
                    items.Add(new GWObject { Name = Path.GetFileName(f), FullName = f, DatasetType = esriDatasetType.esriDTContainer,
                        Category = ext == ".gdb" ? enumObjectCategory.GWObjectCategoryGdb : enumObjectCategory.GWObjectCategoryAccessDatabase });
            }
            // The shapefile workspace is opened only when at least one .shp exists.
            if (shapes && Directory.GetFiles(path, "*.shp").Length > 0)
                AddDatasets(WorkspaceUtil.OpenShapefileWorkspace(path), path, true, false, items);
            if (rasters) AddRasters(path, items, null);
            return items;
        }

        /// <summary>
        /// True when any one of the given filters was added.
        /// </summary>
        private bool Has(params enumFilter[] filters)
        {
            foreach (enumFilter f in filters) if (_filters.Contains(f)) return true;
            return false;
        }

        private static void AddDatasets(IWorkspace ws, string location, bool featureClasses, bool tables, List<IGWObject> items, string only = null)
        {
            // esriDTAny returns the top-level datasets; feature datasets are expanded in
            // AddDataset.
            IEnumDataset en = ws.get_Datasets(esriDatasetType.esriDTAny);
            en.Reset();
            for (IDataset ds = en.Next(); ds != null; ds = en.Next()) AddDataset(ds, location, featureClasses, tables, items, only);
        }

        private static void AddDataset(IDataset ds, string location, bool featureClasses, bool tables, List<IGWObject> items, string only)
        {
            // A feature dataset gets no row of its own; its members are added with the same
            // location, so their FullName omits the feature dataset name.
            if (ds.Type == esriDatasetType.esriDTFeatureDataset)
            {
                IEnumDataset sub = ds.Subsets;
                if (sub == null) return;
                sub.Reset();
                for (IDataset d = sub.Next(); d != null; d = sub.Next()) AddDataset(d, location, featureClasses, tables, items, only);
                return;
            }
            bool fc = ds.Type == esriDatasetType.esriDTFeatureClass;
            // Keeps feature classes only when featureClasses is set and tables only when tables is
            // set; other types are skipped.
            if (!(fc && featureClasses) && !(ds.Type == esriDatasetType.esriDTTable && tables)) return;
            if (only != null && !string.Equals(ds.Name, only, StringComparison.OrdinalIgnoreCase)) return;
            // Uses the dataset's own name object when it is an IDatasetName, else wraps the open
            // dataset so DatasetName is never null for a dataset row.
            IDatasetName name = ds.FullName as IDatasetName ?? new OpenedDatasetName(ds);
            items.Add(new GWObject { Name = ds.Name, FullName = Path.Combine(location, ds.Name), Category = enumObjectCategory.GWObjectCategoryDataset,
                DatasetType = ds.Type, DatasetName = name });
        }

        /// <summary>The raster files of a folder (or only the one named).</summary>
        private static void AddRasters(string folder, List<IGWObject> items, string only)
        {
            // Opens the folder itself as a raster workspace and lists only its raster datasets.
            IEnumDataset en = new RasterWorkspaceFactoryClass().OpenFromFile(folder, 0).get_Datasets(esriDatasetType.esriDTRasterDataset);
            en.Reset();
            for (IDataset ds = en.Next(); ds != null; ds = en.Next())
            {
                if (only != null && !string.Equals(ds.Name, only, StringComparison.OrdinalIgnoreCase)) continue;
                items.Add(new GWObject { Name = ds.Name, FullName = Path.Combine(folder, ds.Name), Category = enumObjectCategory.GWObjectCategoryDataset,
                    DatasetType = esriDatasetType.esriDTRasterDataset, DatasetName = new OpenedDatasetName(ds) });
            }
        }

        private void Fill()
        {
            // ListObjects builds the whole list before any row is added, so a failure leaves the
            // view empty rather than partly filled.
            _list.Items.Clear();
            try
            {
                foreach (IGWObject o in ListObjects(_location.Text))
                {
                    // The type column shows the dataset type for datasets and the category for
                    // databases and folders.
                    ListViewItem item = new ListViewItem(new[] { o.Name, o.Category == enumObjectCategory.GWObjectCategoryDataset ? o.DatasetType.ToString() : o.Category.ToString(), o.FullName });
                    // Accept recovers the object from Tag.
                    item.Tag = o;
                    _list.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void Accept()
        {
            List<IGWObject> picked = new List<IGWObject>();
            foreach (ListViewItem item in _list.SelectedItems) picked.Add((IGWObject)item.Tag);
            // With nothing selected the dialog stays open and Selection keeps its old value.
            if (picked.Count == 0) return;
            // Only the first picked row is kept when multiple selection is off.
            if (!AllowMultiSelect && picked.Count > 1) picked.RemoveRange(1, picked.Count - 1);
            _selection = new GWObjectArray(picked);
            // The raw text is remembered, as typed, for RestoreLocation.
            _lastLocation = _location.Text;
            // Setting DialogResult ends a modal dialog; Close also ends a modeless one.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>Name of a dataset already open: Open() hands it back.</summary>
        private class OpenedDatasetName : IDatasetName
        {
            /// <summary>
            /// Holds an already opened dataset, so this name object needs no workspace lookup.
            /// </summary>
            private readonly IDataset _ds;
            public OpenedDatasetName(IDataset ds) { _ds = ds; }
            /// <summary>
            /// Setters here ignore their value; every property reads from the held dataset.
            /// </summary>
            public string Name { get { return _ds.Name; } set { } }
            public esriDatasetType Type { get { return _ds.Type; } }
            public string Category { get { return _ds.Category; } set { } }
            /// <summary>
            /// Null when the workspace has no IDataset view or its FullName is not an
            /// IWorkspaceName.
            /// </summary>
            public IWorkspaceName WorkspaceName { get { return (_ds.Workspace as IDataset)?.FullName as IWorkspaceName; } set { } }
            public IEnumDatasetName SubsetNames { get { return null; } }
            public string NameString { get { return _ds.Name; } set { } }
            /// <summary>
            /// Returns the held dataset without opening it again.
            /// </summary>
            public object Open() { return _ds; }
        }
    }
}
