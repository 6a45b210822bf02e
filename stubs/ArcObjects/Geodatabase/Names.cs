// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase / DataSourcesGDB / DataSourcesFile / DataSourcesOleDB): workspace factories and dataset names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geodatabase
{
    // Reads and writes spatial references as text through whatever the geometry stand-in offers.
    internal static class SpatialReferenceText
    {
        static readonly Dictionary<string, ISpatialReference> byKey = new Dictionary<string, ISpatialReference>();
        public static string Export(ISpatialReference sr)
        {
            foreach (var n in new[] { "ExportToESRISpatialReference2", "ExportToESRISpatialReference" })
            {
                var m = sr.GetType().GetMethod(n);
                if (m != null && m.GetParameters().Length == 2)
                {
                    var a = new object[2];
                    try { m.Invoke(sr, a); if (a[0] is string s && s.Length > 0) return s; } catch { }
                }
            }
            foreach (var n in new[] { "Wkt", "WKT", "ESRIString" })
            {
                var p = sr.GetType().GetProperty(n);
                if (p != null && p.GetValue(sr) is string s && s.Length > 0) return s;
            }
            var w = typeof(ISpatialReference).Assembly.GetType("ESRI.ArcGIS.Geometry.SrWkt")?.GetMethod("Write", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (w != null && w.GetParameters().Length == 1 && w.GetParameters()[0].ParameterType.IsInstanceOfType(sr))
                try { if (w.Invoke(null, new object[] { sr }) is string s && s.Length > 0) return s; } catch { }
            var key = "SR:" + sr.Name + ":" + sr.FactoryCode;
            lock (byKey) byKey[key] = sr;
            return key;
        }
        public static ISpatialReference Import(string text)
        {
            lock (byKey) if (byKey.TryGetValue(text, out var s)) return s;
            var pm = typeof(ISpatialReference).Assembly.GetType("ESRI.ArcGIS.Geometry.SrWkt")?.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (pm != null && !text.StartsWith("SR:")) try { if (pm.Invoke(null, new object[] { text }) is ISpatialReference r) return r; } catch { }
            var t = typeof(ISpatialReference).Assembly.GetType("ESRI.ArcGIS.Geometry.SpatialReferenceEnvironmentClass");
            if (t == null || text.StartsWith("SR:")) return null;
            try
            {
                var env = Activator.CreateInstance(t);
                foreach (var m in t.GetMethods().Where(x => x.Name == "CreateESRISpatialReference" && x.GetParameters().Length == 3))
                {
                    var a = new object[] { text, null, 0 };
                    m.Invoke(env, a);
                    return a[1] as ISpatialReference;
                }
            }
            catch { }
            return null;
        }
    }

    public class GdbDatasetName : IDatasetName, IFeatureClassName, IFeatureDatasetName
    {
        internal GdbWorkspace Ws; string name; esriDatasetType type; internal string Dataset;
        public GdbDatasetName() { }
        internal GdbDatasetName(GdbWorkspace ws, string n, esriDatasetType t, string ds) { Ws = ws; name = n; type = t; Dataset = ds; }
        public string Name { get => name; set { name = value; } }
        public esriDatasetType Type { get => type; protected set => type = value; }
        IWorkspaceName wsName;
        public IWorkspaceName WorkspaceName { get => wsName ?? (Ws == null ? null : (IWorkspaceName)Ws.FullName); set { wsName = value; Ws = null; } }
        /// <summary>
        /// In this stub, SubsetNames is always an empty enumeration, whereas in ArcObjects the name
        /// of a feature dataset lists the names of its member datasets here.
        /// </summary>
        public IEnumDatasetName SubsetNames => new DatasetNameEnum(new List<IDatasetName>());
        GdbWorkspace W() => Ws ?? (GdbWorkspace)((IName)WorkspaceName).Open();
        public object Open()
        {
            var w = W();
            if (type == esriDatasetType.esriDTFeatureDataset) return w.OpenFeatureDataset(name);
            return w.OpenTable(name);
        }
        IDatasetName fdn;
        public IDatasetName FeatureDatasetName { get => fdn ?? (Dataset == null ? null : new GdbDatasetName(Ws, Dataset, esriDatasetType.esriDTFeatureDataset, null)); set { fdn = value; } }
        public IEnumDatasetName TableNames => new DatasetNameEnum(W().DatasetsOf(esriDatasetType.esriDTTable, name).Select(d => (IDatasetName)d.FullName).ToList());
        /// <summary>
        /// This is always empty here, unlike ArcObjects, which lists the relationship classes that
        /// the feature dataset holds.
        /// </summary>
        public IEnumDatasetName RelationshipClassNames => new DatasetNameEnum(new List<IDatasetName>());
        public IEnumDatasetName FeatureClassNames => new DatasetNameEnum(W().DatasetsOf(esriDatasetType.esriDTFeatureClass, name).Select(d => (IDatasetName)d.FullName).ToList());
    }
    public class FeatureClassNameClass : GdbDatasetName { public FeatureClassNameClass() { } }
    public class FeatureClassName : FeatureClassNameClass { }
    public class RasterCatalogName : GdbDatasetName { }
    public class FeatureDatasetNameClass : GdbDatasetName { public FeatureDatasetNameClass() { Type = esriDatasetType.esriDTFeatureDataset; } }
    public class FeatureDatasetName : FeatureDatasetNameClass { }

    public class WorkspaceNameClass : IWorkspaceName, IDatasetName
    {
        public string PathName { get; set; }
        public string WorkspaceFactoryProgID { get; set; }
        /// <summary>
        /// The setter ignores its value, unlike ArcObjects, where BrowseName can be set; here the
        /// name always comes from the last segment of PathName.
        /// </summary>
        public string BrowseName { get => Path.GetFileName(GdbUtil.Norm(PathName ?? "")); set { } }
        internal IWorkspaceFactory Factory;
        public IWorkspaceFactory WorkspaceFactory => Factory ?? WorkspaceFactories.ByProgId(WorkspaceFactoryProgID, PathName);
        public IPropertySet ConnectionProperties { get; set; }
        public object Open() => PathName == null && ConnectionProperties != null ? WorkspaceFactory.Open(ConnectionProperties, 0) : WorkspaceFactory.OpenFromFile(PathName, 0);
        /// <summary>
        /// Setting Name through IDatasetName does nothing in this stub.
        /// </summary>
        string IDatasetName.Name { get => BrowseName; set { } }
        esriDatasetType IDatasetName.Type => esriDatasetType.esriDTContainer;
        IWorkspaceName IDatasetName.WorkspaceName { get => this; set { } }
        public IEnumDatasetName SubsetNames => ((IWorkspace)Open()).get_DatasetNames(esriDatasetType.esriDTAny);
    }
    public class WorkspaceName : WorkspaceNameClass { }

    public abstract class WorkspaceFactoryBase : IWorkspaceFactory, IWorkspaceFactory2
    {
        internal abstract WorkspaceKind Kind { get; }
        internal abstract string ProgId { get; }
        /// <summary>
        /// The hWnd argument is ignored here; ArcObjects uses it as the parent window for any
        /// dialog that opening needs.
        /// </summary>
        public virtual IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            var p = GdbUtil.Resolve(GdbUtil.Norm(fileName));
            WorkspaceFactories.FlushAll();
            if (Kind == WorkspaceKind.Shapefile)
            {
                if (!Directory.Exists(p)) throw GdbUtil.Err("Folder not found: " + fileName);
                return new ShapefileWorkspace(p, this) { Shown = fileName };
            }
            if (!File.Exists(p)) throw GdbUtil.Err("Workspace not found: " + fileName);
            return new GdbWorkspace(Kind, p, this) { Shown = fileName };
        }
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd)
        {
            // Only the DATABASE property is read, and it is opened as a file path; ArcObjects
            // connection properties for server databases name a server and instance, which this
            // stub never reads.
            var db = connectionProperties?.GetProperty("DATABASE") as string;
            if (db == null) throw GdbUtil.Err("No DATABASE in connection properties");
            return OpenFromFile(db, hWnd);
        }
        public virtual IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            var dir = GdbUtil.Resolve(GdbUtil.Norm(parentDirectory));
            string p;
            if (Kind == WorkspaceKind.Shapefile) { p = dir + "/" + name; Directory.CreateDirectory(p); }
            else
            {
                if (!name.Contains('.')) name += Kind == WorkspaceKind.Access ? ".mdb" : ".gdb";
                p = dir + "/" + name;
                Directory.CreateDirectory(dir);
                // An existing personal geodatabase is kept and named as it is (GeometryCheck creates its TempWks.mdb for every layer).
                if (!File.Exists(p)) new GdbWorkspace(Kind, p, this).Close();
                else if (Kind != WorkspaceKind.Access) throw GdbUtil.Err("Workspace already exists: " + p);
            }
            return new WorkspaceNameClass { PathName = p, Factory = this, WorkspaceFactoryProgID = ProgId };
        }
    }

    internal static class WorkspaceFactories
    {
        internal static readonly HashSet<ShapefileWorkspace> Dirty = new HashSet<ShapefileWorkspace>();
        static bool hooked;
        internal static void MarkDirty(ShapefileWorkspace w)
        {
            lock (Dirty)
            {
                Dirty.Add(w);
                if (!hooked) { hooked = true; AppDomain.CurrentDomain.ProcessExit += (s, e) => FlushAll(); }
            }
        }
        internal static void FlushAll()
        {
            ShapefileWorkspace[] l; lock (Dirty) { l = Dirty.ToArray(); Dirty.Clear(); }
            foreach (var w in l) try { w.Flush(); } catch { }
        }
        internal static IWorkspaceFactory ByProgId(string progId, string path)
        {
            var p = (progId ?? "").ToLowerInvariant();
            if (p.Contains("shapefile")) return new DataSourcesFile.ShapefileWorkspaceFactoryClass();
            if (p.Contains("raster") && typeof(WorkspaceFactories).Assembly.GetType("ESRI.ArcGIS.DataSourcesRaster.RasterWorkspaceFactoryClass") is Type rt) return (IWorkspaceFactory)Activator.CreateInstance(rt);
            if (p.Contains("filegdb")) return new DataSourcesGDB.FileGDBWorkspaceFactoryClass();
            if (p.Contains("access")) return new DataSourcesGDB.AccessWorkspaceFactoryClass();
            return ForPath(path);
        }
        internal static IWorkspaceFactory ForPath(string path)
        {
            var p = GdbUtil.Norm(path ?? "").ToLowerInvariant();
            if (p.EndsWith(".mdb") || p.EndsWith(".accdb")) return new DataSourcesGDB.AccessWorkspaceFactoryClass();
            if (p.EndsWith(".gdb")) return new DataSourcesGDB.FileGDBWorkspaceFactoryClass();
            return new DataSourcesFile.ShapefileWorkspaceFactoryClass();
        }
        // Splits "C:\a\b.mdb\DS\FC" or "dir\x.shp" into a workspace and a dataset name.
        internal static bool Split(string full, out IWorkspace ws, out string name)
        {
            ws = null; name = null;
            var p = GdbUtil.Norm(full ?? "");
            var lower = p.ToLowerInvariant();
            foreach (var ext in new[] { ".mdb/", ".gdb/", ".accdb/" })
            {
                int i = lower.IndexOf(ext);
                if (i > 0)
                {
                    var wp = p.Substring(0, i + ext.Length - 1);
                    var rest = p.Substring(i + ext.Length);
                    ws = ForPath(wp).OpenFromFile(wp, 0);
                    name = rest.Contains('/') ? rest.Substring(rest.LastIndexOf('/') + 1) : rest;
                    return true;
                }
            }
            int s = p.LastIndexOf('/');
            var dir = s >= 0 ? p.Substring(0, s) : ".";
            name = GdbWorkspace.StripName(p);
            if (lower.EndsWith(".mdb") || lower.EndsWith(".gdb")) return false;
            ws = new DataSourcesFile.ShapefileWorkspaceFactoryClass().OpenFromFile(dir, 0);
            return true;
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class AccessWorkspaceFactory : AccessWorkspaceFactoryClass { }
    public class FgdbFeatureClassName : GdbDatasetName { }
    public class FileGDBWorkspaceFactory : FileGDBWorkspaceFactoryClass { }
    public class SdeWorkspaceFactory : SdeWorkspaceFactoryClass { }
    public class AccessWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind => WorkspaceKind.Access;
        internal override string ProgId => "esriDataSourcesGDB.AccessWorkspaceFactory";
    }
    public class FileGDBWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind => WorkspaceKind.FileGdb;
        internal override string ProgId => "esriDataSourcesGDB.FileGDBWorkspaceFactory";
    }
    public class SdeWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        /// <summary>
        /// Opening through this factory treats the name as a local file that must exist and loads
        /// it like a geodatabase file, whereas ArcObjects takes it as a connection file and
        /// connects to a database server.
        /// </summary>
        internal override WorkspaceKind Kind => WorkspaceKind.Sde;
        internal override string ProgId => "esriDataSourcesGDB.SdeWorkspaceFactory";
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactory : ShapefileWorkspaceFactoryClass { }
    public class CadWorkspaceFactory : CadWorkspaceFactoryClass { }
    public class ShapefileWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind => WorkspaceKind.Shapefile;
        internal override string ProgId => "esriDataSourcesFile.ShapefileWorkspaceFactory";
    }
    public class CadWorkspaceFactoryClass : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind => WorkspaceKind.Shapefile;
        internal override string ProgId => "esriDataSourcesFile.CadWorkspaceFactory";
        /// <summary>
        /// This always throws, unlike ArcObjects, where this factory opens a folder of CAD
        /// drawings.
        /// </summary>
        public override IWorkspace OpenFromFile(string fileName, int hWnd) => throw GdbUtil.Err("CAD drawings cannot be read here: " + fileName);
    }
    // Formats with no reader here (coverages, TIN, StreetMap, SDC, VPF): opening fails as for a missing workspace.
    public class UnreadableWorkspaceFactory : WorkspaceFactoryBase
    {
        internal override WorkspaceKind Kind => WorkspaceKind.Other;
        internal override string ProgId => GetType().Name;
        public override IWorkspace OpenFromFile(string fileName, int hWnd) => throw GdbUtil.Err(GetType().Name + ": this format cannot be read here: " + fileName);
    }
    public class ArcInfoWorkspaceFactoryClass : UnreadableWorkspaceFactory { }
    public class ArcInfoWorkspaceFactory : ArcInfoWorkspaceFactoryClass { }
    public class StreetMapWorkspaceFactory : UnreadableWorkspaceFactory { }
    public class TinWorkspaceFactory : UnreadableWorkspaceFactory { }
    public class SDCWorkspaceFactory : UnreadableWorkspaceFactory { }
    public class VpfWorkspaceFactory : UnreadableWorkspaceFactory { }
    public class CadDrawingName : GdbDatasetName { }
}

namespace ESRI.ArcGIS.DataSourcesOleDB
{
    /// <summary>
    /// In ArcObjects these two factories read delimited text files and Excel workbooks; here
    /// opening either one always throws.
    /// </summary>
    public class TextFileWorkspaceFactory : DataSourcesFile.UnreadableWorkspaceFactory { }
    public class ExcelWorkspaceFactory : DataSourcesFile.UnreadableWorkspaceFactory { }
}
