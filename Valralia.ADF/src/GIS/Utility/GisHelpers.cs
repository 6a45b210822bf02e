using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>Feature value helpers.</summary>
    public static class FeatureUtil
    {
        /// <summary>Sets the value of the named field; returns false when the buffer has no such field.</summary>
        public static bool SetFieldValueByName(IRowBuffer buffer, string fieldName, object value)
        {
            if (buffer == null) return false;
            int index = buffer.Fields.FindField(fieldName);
            if (index < 0) return false;
            buffer.set_Value(index, value ?? DBNull.Value);
            return true;
        }
    }

    /// <summary>Field construction helpers.</summary>
    public static class FieldUtil
    {
        /// <summary>A text field of the given name, alias, nullability and length.</summary>
        public static IField CreateTextField(string name, string aliasName, bool isNullable, int length)
        {
            IField field = new FieldClass();
            IFieldEdit edit = (IFieldEdit)field;
            edit.Name_2 = name;
            edit.AliasName_2 = string.IsNullOrEmpty(aliasName) ? name : aliasName;
            edit.Type_2 = esriFieldType.esriFieldTypeString;
            edit.IsNullable_2 = isNullable;
            edit.Length_2 = length;
            return field;
        }
    }

    /// <summary>Symbol helpers.</summary>
    public static class SymbolUtil
    {
        /// <summary>An RGB color.</summary>
        public static IRgbColor GetColor(int red, int green, int blue)
        {
            IRgbColor color = new RgbColorClass();
            color.Red = red; color.Green = green; color.Blue = blue;
            return color;
        }
    }

    /// <summary>Display symbols shared by the map tools.</summary>
    public static class DisplayUtil
    {
        /// <summary>Symbol of a selection area: hollow fill with a 2-point red outline.</summary>
        public static ISimpleFillSymbol AreaSelectSymbol
        {
            get
            {
                ISimpleLineSymbol outline = new SimpleLineSymbolClass();
                outline.Color = SymbolUtil.GetColor(255, 0, 0);
                outline.Width = 2;
                outline.Style = esriSimpleLineStyle.esriSLSSolid;
                ISimpleFillSymbol fill = new SimpleFillSymbolClass();
                fill.Style = esriSimpleFillStyle.esriSFSHollow;
                fill.Color = SymbolUtil.GetColor(255, 0, 0);
                fill.Outline = outline;
                return fill;
            }
        }
    }

    /// <summary>Map helpers.</summary>
    public static class MapUtil
    {
        /// <summary>The map distance that <paramref name="pixels"/> screen pixels cover in the view.</summary>
        public static double ConvertPixelsToMapUnits(IActiveView activeView, double pixels)
        {
            if (activeView == null) return pixels;
            IDisplayTransformation dt = activeView.ScreenDisplay.DisplayTransformation;
            IPoint p0 = dt.ToMapPoint(0, 0);
            IPoint p1 = dt.ToMapPoint(100, 0);
            double per100 = Math.Abs(p1.X - p0.X);
            return pixels * per100 / 100.0;
        }
    }

    /// <summary>Geometry helpers.</summary>
    public static class GeometryUtil
    {
        /// <summary>The envelope as a closed polygon with the same spatial reference.</summary>
        public static IGeometry Env2Polygon(IEnvelope envelope)
        {
            IPolygon polygon = new PolygonClass();
            if (envelope == null || envelope.IsEmpty) return polygon;
            IPointCollection pc = (IPointCollection)polygon;
            object missing = Type.Missing;
            double[,] xy = { { envelope.XMin, envelope.YMin }, { envelope.XMin, envelope.YMax }, { envelope.XMax, envelope.YMax }, { envelope.XMax, envelope.YMin }, { envelope.XMin, envelope.YMin } };
            for (int i = 0; i < 5; i++)
            {
                IPoint p = new PointClass();
                p.PutCoords(xy[i, 0], xy[i, 1]);
                pc.AddPoint(p, ref missing, ref missing);
            }
            polygon.SpatialReference = envelope.SpatialReference;
            return polygon;
        }
    }

    /// <summary>Resolves the map and view of a command's hook (map control, hook helper, view or map).</summary>
    public static class HookUtil
    {
        public static void GetMapAndView(object hook, ref IMap map, ref IActiveView activeView)
        {
            IHookHelper helper = hook as IHookHelper;
            if (helper == null)
            {
                helper = new HookHelperClass();
                helper.Hook = hook;
            }
            map = helper.FocusMap;
            activeView = helper.ActiveView;
            if (map == null && activeView != null) map = activeView.FocusMap;
            if (activeView == null && map != null) activeView = map as IActiveView;
        }
    }

    /// <summary>Constant names used by the farmland checks.</summary>
    public static class BaseConsts
    {
        /// <summary>Block number field of the farmland status register (基本农田现状登记表 保护片块编号).</summary>
        public const string STR_CHECK_JBNTXZDJB_KBPKBH = "BHPKBH";
    }

    /// <summary>A source field name matched to a target field name.</summary>
    [Serializable]
    public struct SrcVsDesField
    {
        public string srcName;
        public string desName;
        /// <summary>The source field name: the name the copy tools take for a pair of one name.</summary>
        public override string ToString() { return srcName; }
    }

    /// <summary>Reads values of a Windows-style .ini file ([section] key=value).</summary>
    public static class IniFile
    {
        /// <summary>The value of <paramref name="key"/> in <paramref name="section"/>; empty when the file, section or key is missing. A relative path is taken beside the program.</summary>
        public static string IniReadValue(string section, string key, string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            string file = path.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(file)) file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            if (!File.Exists(file)) return string.Empty;
            string current = null;
            foreach (string raw in File.ReadAllLines(file, Encoding.Default))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { current = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq <= 0 || !string.Equals(current, section, StringComparison.OrdinalIgnoreCase)) continue;
                if (string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string v = line.Substring(eq + 1).Trim();
                    if (v.Length >= 2 && v.StartsWith("\"") && v.EndsWith("\"")) v = v.Substring(1, v.Length - 2);
                    return v;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>Reads values of the system settings file Config\SysConfig.ini beside the program.</summary>
    public static class IniFileEx
    {
        public static string FilePath = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"), "SysConfig.ini");

        public static string IniReadValue(string section, string key)
        {
            return IniFile.IniReadValue(section, key, FilePath);
        }
    }

    /// <summary>Shows the basic properties of a raster dataset.</summary>
    public class UserRasterProperty : UserControl
    {
        private readonly PropertyGrid _grid = new PropertyGrid();

        public UserRasterProperty()
        {
            _grid.Dock = DockStyle.Fill;
            _grid.ToolbarVisible = false;
            Controls.Add(_grid);
        }

        public void InitForm(IRasterDataset rasterDataset)
        {
            if (rasterDataset == null) { _grid.SelectedObject = null; return; }
            IDataset ds = rasterDataset as IDataset;
            _grid.SelectedObject = new RasterInfo
            {
                Name = ds != null ? ds.Name : string.Empty,
                Folder = ds != null && ds.Workspace != null ? ds.Workspace.PathName : string.Empty,
                Format = rasterDataset.Format,
                CompressionType = rasterDataset.CompressionType,
            };
        }

        private class RasterInfo
        {
            public string Name { get; set; }
            public string Folder { get; set; }
            public string Format { get; set; }
            public string CompressionType { get; set; }
        }
    }
}
