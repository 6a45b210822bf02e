using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerRules
{
    /// <summary>
    /// One map of the vector-raster check. Its callers reach the map by the path of the main work
    /// area (view.UCMapPreview.MapControl.MainMap, view.UCMapPreview.Map); this view is every step
    /// of that path.
    /// </summary>
    public class VectorRasterMapView : UserControl
    {
        public AxMapControl MainMap { get; } = new AxMapControl { Dock = DockStyle.Fill };

        public VectorRasterMapView(string title)
        {
            Controls.Add(MainMap);
            Controls.Add(new Label { Text = title, Dock = DockStyle.Top, Height = 18, TextAlign = ContentAlignment.MiddleCenter });
        }

        public VectorRasterMapView UCMapPreview => this;
        public VectorRasterMapView MapControl => this;
        public IMap Map => MainMap.Map;
    }

    /// <summary>
    /// The control of the manual rule VectorRasterChecker: the task's raster (2.栅格图数据) on the
    /// left, the vector layers to compare on the right. The raster can be georeferenced to the
    /// vectors with frmRasterAdjust, and once adjusted the two maps can be linked so that they
    /// always show the same extent.
    /// </summary>
    public class UCVectorRasterChecker : UserControl
    {
        /// <summary>The raster map; frmRasterAdjust adjusts its raster.</summary>
        public VectorRasterMapView ucCheckMap = new VectorRasterMapView("影像");
        /// <summary>The vector map.</summary>
        public VectorRasterMapView ucTarMap = new VectorRasterMapView("矢量");
        /// <summary>The map in which errors are located: the vector map.</summary>
        public VectorRasterMapView _curUCMapPreView;

        private readonly Button _btnAdjust = new Button { Text = "影像矫正", AutoSize = true };
        private readonly Button _btnLinkage = new Button { Text = "联动", AutoSize = true };
        private Dictionary<string, List<IFeatureClass>> _chkDtList;
        private IRasterLayer _rasterLayer;
        private bool _linked;
        private bool _syncing;

        public UCVectorRasterChecker()
        {
            _curUCMapPreView = ucTarMap;
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(ucCheckMap);
            split.Panel2.Controls.Add(ucTarMap);
            ucCheckMap.Dock = ucTarMap.Dock = DockStyle.Fill;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            bar.Controls.Add(_btnAdjust);
            bar.Controls.Add(_btnLinkage);
            Controls.Add(split);
            Controls.Add(bar);
            _btnAdjust.Click += (s, e) => ShowRasterAdjust();
            _btnLinkage.Click += (s, e) => SetButtonEnable(_linked ? enumBtnEnableState.NoLinkage : enumBtnEnableState.Linkage);
            ucCheckMap.MainMap.OnExtentUpdated += (s, e) => Follow(ucCheckMap, ucTarMap);
            ucTarMap.MainMap.OnExtentUpdated += (s, e) => Follow(ucTarMap, ucCheckMap);
            SetButtonEnable(enumBtnEnableState.Init);
        }

        /// <summary>The layers to compare, by group name; setting it shows them in the vector map.</summary>
        public Dictionary<string, List<IFeatureClass>> ChkDtList
        {
            get { return _chkDtList; }
            set
            {
                _chkDtList = value;
                ucTarMap.Map.ClearLayers();
                if (value == null) return;
                foreach (var group in value.Values)
                    foreach (IFeatureClass fc in group)
                    {
                        IFeatureLayer layer = new FeatureLayerClass();
                        layer.FeatureClass = fc;
                        layer.Name = fc.AliasName;
                        ucTarMap.MainMap.AddLayer(layer, 0);
                    }
                ucTarMap.MainMap.Extent = ucTarMap.MainMap.FullExtent;
            }
        }

        /// <summary>True when the user chose to run the check again (its earlier errors are cleared).</summary>
        public bool IsReCheck { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitRasterFile();
        }

        /// <summary>
        /// (Re)loads the task's rasters from its folder 2.栅格图数据 into the raster map, with the
        /// world files they have now; the last one loaded is the one the adjust form works on.
        /// </summary>
        public void InitRasterFile()
        {
            try
            {
                ucCheckMap.Map.ClearLayers();
                _rasterLayer = null;
                CheckTask task = ApplicationUtility.CurrentRuntime?.CurrentTask;
                string folder = task == null ? null : Path.Combine(task.CheckFilePath ?? "", "2.栅格图数据");
                if (folder != null && Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        string ext = Path.GetExtension(file).ToLowerInvariant();
                        if (ext != ".jpg" && ext != ".jpeg" && ext != ".tif" && ext != ".tiff" && ext != ".img" && ext != ".bmp" && ext != ".png") continue;
                        IRasterLayer layer = new RasterLayerClass();
                        layer.CreateFromFilePath(file);
                        ucCheckMap.MainMap.AddLayer(layer, 0);
                        _rasterLayer = layer;
                    }
                }
                if (_rasterLayer != null) ucCheckMap.MainMap.Extent = ((IGeoDataset)_rasterLayer).Extent;
                SetButtonEnable(enumBtnEnableState.Init);
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>
        /// Init: only the adjustment can be run. HasRasterAdjust: the raster is adjusted, the maps
        /// can be linked. Linkage / NoLinkage: the maps follow each other or not.
        /// </summary>
        public void SetButtonEnable(enumBtnEnableState state)
        {
            switch (state)
            {
                case enumBtnEnableState.Init:
                    _linked = false;
                    _btnAdjust.Enabled = true;
                    _btnLinkage.Enabled = false;
                    break;
                case enumBtnEnableState.HasRasterAdjust:
                    _btnAdjust.Enabled = false;
                    _btnLinkage.Enabled = true;
                    break;
                case enumBtnEnableState.Linkage:
                    _linked = true;
                    _btnLinkage.Enabled = true;
                    Follow(ucTarMap, ucCheckMap);
                    break;
                case enumBtnEnableState.NoLinkage:
                    _linked = false;
                    _btnLinkage.Enabled = true;
                    break;
            }
            _btnLinkage.Text = _linked ? "取消联动" : "联动";
        }

        /// <summary>
        /// Shows an error of this check: both maps go to the error's extent (its location
        /// element, else its stored box), widened by half, and the element is drawn on the vector
        /// map.
        /// </summary>
        public void LocateErrorRange(CheckError error)
        {
            ErrorLoactionInfo info = error?.ErrorLocateInfo;
            if (info == null) return;
            IEnvelope env = new EnvelopeClass();
            if (info.Element?.Geometry != null && !info.Element.Geometry.IsEmpty)
                env.PutCoords(info.Element.Geometry.Envelope.XMin, info.Element.Geometry.Envelope.YMin, info.Element.Geometry.Envelope.XMax, info.Element.Geometry.Envelope.YMax);
            else
                env.PutCoords(info.XMin, info.YMin, info.XMax, info.YMax);
            if (env.IsEmpty) return;
            double w = Math.Max(env.Width, 1), h = Math.Max(env.Height, 1);
            env.PutCoords(env.XMin - w / 4, env.YMin - h / 4, env.XMax + w / 4, env.YMax + h / 4);
            IGraphicsContainer graphics = ucTarMap.Map as IGraphicsContainer;
            if (graphics != null && info.Element != null)
            {
                graphics.DeleteAllElements();
                graphics.AddElement(info.Element, 0);
            }
            _syncing = true;
            try
            {
                ucTarMap.MainMap.Extent = env;
                ucCheckMap.MainMap.Extent = env;
            }
            finally { _syncing = false; }
            ucTarMap.MainMap.Refresh();
            ucCheckMap.MainMap.Refresh();
        }

        private void ShowRasterAdjust()
        {
            if (_rasterLayer == null)
            {
                MessageBox.Show("任务中没有栅格数据");
                return;
            }
            frmRasterAdjust form = frmRasterAdjust.getSingleForm(this);
            form.Init(this, _rasterLayer);
            form.Show(this);
        }

        private void Follow(VectorRasterMapView from, VectorRasterMapView to)
        {
            if (!_linked || _syncing || from.MainMap.Extent == null || from.MainMap.Extent.IsEmpty) return;
            _syncing = true;
            try { to.MainMap.Extent = from.MainMap.Extent; }
            finally { _syncing = false; }
        }
    }
}
