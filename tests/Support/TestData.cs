using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.IO;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerRules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.Tests
{
    /// <summary>
    /// Test data made at run time through the program's own stand-ins and Core: a fresh temp folder,
    /// an .mdb/.gdb (SQLite) or shapefile folder with feature classes and tables, and a check task
    /// opened from the template (task folder, error.mdb) over that data.
    /// </summary>
    public static class TestData
    {
        /// <summary>A new empty folder under the temp folder.</summary>
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "valralia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A field for AddFeatureClass/AddTable.</summary>
        public static (string Name, esriFieldType Type) F(string name, esriFieldType type = esriFieldType.esriFieldTypeString)
        {
            return (name, type);
        }

        /// <summary>Creates and opens a workspace: a file ending .mdb (personal GDB), .gdb (file GDB), else a shapefile folder.</summary>
        public static IWorkspace NewWorkspace(string path)
        {
            IWorkspaceFactory factory = Factory(path);
            factory.Create(Path.GetDirectoryName(path), Path.GetFileName(path), null, 0);
            return factory.OpenFromFile(path, 0);
        }

        public static IWorkspace OpenWorkspace(string path)
        {
            return Factory(path).OpenFromFile(path, 0);
        }

        static IWorkspaceFactory Factory(string path)
        {
            if (path.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase)) return new AccessWorkspaceFactoryClass();
            if (path.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase)) return new FileGDBWorkspaceFactoryClass();
            return new ShapefileWorkspaceFactoryClass();
        }

        /// <summary>
        /// Creates a feature class and its features. Each row is { WKT (or null), value of field 1, ... }.
        /// </summary>
        public static IFeatureClass AddFeatureClass(IWorkspace ws, string name, esriGeometryType type,
            (string Name, esriFieldType Type)[] fields, params object[][] rows)
        {
            return AddFeatureClass(ws, null, name, type, new UnknownCoordinateSystemClass(), fields, rows);
        }

        /// <summary>
        /// The same in the given spatial reference, inside the named feature dataset (made when
        /// missing) unless dataset is null.
        /// </summary>
        public static IFeatureClass AddFeatureClass(IWorkspace ws, string dataset, string name, esriGeometryType type,
            ISpatialReference sr, (string Name, esriFieldType Type)[] fields, params object[][] rows)
        {
            IFieldsEdit fe = (IFieldsEdit)new FieldsClass();
            IGeometryDefEdit gd = (IGeometryDefEdit)new GeometryDefClass();
            gd.GeometryType_2 = type;
            gd.SpatialReference_2 = sr;
            IFieldEdit shape = (IFieldEdit)new FieldClass();
            shape.Name_2 = "SHAPE";
            shape.Type_2 = esriFieldType.esriFieldTypeGeometry;
            shape.GeometryDef_2 = gd;
            fe.AddField(shape);
            AddFields(fe, fields);
            IFeatureWorkspace fw = (IFeatureWorkspace)ws;
            IFeatureClass fc;
            if (dataset == null)
            {
                fc = fw.CreateFeatureClass(name, fe, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            }
            else
            {
                IFeatureDataset fd;
                try { fd = fw.OpenFeatureDataset(dataset); }
                catch { fd = fw.CreateFeatureDataset(dataset, new UnknownCoordinateSystemClass()); }
                fc = fd.CreateFeatureClass(name, fe, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            }
            foreach (object[] row in rows)
            {
                IFeature f = fc.CreateFeature();
                if (row[0] != null) f.Shape = Geometry((string)row[0], type);
                SetValues(f, fields, row);
                f.Store();
            }
            return fc;
        }

        /// <summary>Creates a table and its rows. Each row is { value of field 1, ... }.</summary>
        public static ITable AddTable(IWorkspace ws, string name, (string Name, esriFieldType Type)[] fields, params object[][] rows)
        {
            IFieldsEdit fe = (IFieldsEdit)new FieldsClass();
            AddFields(fe, fields);
            ITable table = ((IFeatureWorkspace)ws).CreateTable(name, fe, null, null, "");
            foreach (object[] values in rows)
            {
                IRow r = table.CreateRow();
                object[] row = new object[values.Length + 1];
                values.CopyTo(row, 1);
                SetValues(r, fields, row);
                r.Store();
            }
            return table;
        }

        /// <summary>A geometry of the given type from WKT, through the stand-in's NetTopologySuite bridge.</summary>
        public static IGeometry Geometry(string wkt, esriGeometryType type)
        {
            return NtsBridge.FromNtsAs(new WKTReader().Read(wkt), type, null);
        }

        static void AddFields(IFieldsEdit fe, (string Name, esriFieldType Type)[] fields)
        {
            foreach (var fd in fields)
            {
                IFieldEdit f = (IFieldEdit)new FieldClass();
                f.Name_2 = fd.Name;
                f.Type_2 = fd.Type;
                if (fd.Type == esriFieldType.esriFieldTypeString) f.Length_2 = 50;
                fe.AddField(f);
            }
        }

        static void SetValues(IRow r, (string Name, esriFieldType Type)[] fields, object[] row)
        {
            for (int i = 0; i < fields.Length && i + 1 < row.Length; i++)
                r.set_Value(r.Fields.FindField(fields[i].Name), row[i + 1] ?? DBNull.Value);
        }

        /// <summary>
        /// A check task over the data at dataPath (.mdb, .gdb or shapefile folder), made as the
        /// new-task dialog makes one: a catalog object for the data's folder and one vector data
        /// object, the work folder root\work, the scheme (given its catalog object and initialised),
        /// then Open(): task folder with error.mdb copied from Template\error.mdb and the global
        /// DB helper pointed at it. The runtime is set up (RuntimeMode) when missing and the task
        /// becomes its current task.
        /// </summary>
        public static CheckTask OpenTask(string root, string dataPath, CheckScheme scheme, string name = "T1")
        {
            // The program's start-up makes the system folders (Temp holds the persisted geometries).
            SystemPathUtility.EnsureSysDirectorys();
            if (ApplicationUtility.CurrentRuntime == null) ApplicationUtility.InitObject(enumApplicationMode.RuntimeMode);
            string dataFolder = Path.GetDirectoryName(dataPath);
            CheckTask task = new CheckTask();
            task.Name = name;
            task.WorkPath = Path.Combine(root, "work");
            task.Creator = "tester";
            task.CreationTime = DateTime.Now;
            task.Marked = true;
            task.AllowExecute = true;
            Directory.CreateDirectory(task.WorkPath);

            DataSourceBase source = dataPath.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase) ? new AccessDataSource()
                : dataPath.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) ? new FileGDBDataSource() : (DataSourceBase)new ShapeFileDataSource();
            source.DataFileName = dataPath;
            VectorDataPackage vector = new VectorDataPackage { Name = Path.GetFileName(dataPath), CheckObjectType = EnumCheckObjectType.VectorType };
            vector.DataSourceLink = new DataLink();
            vector.DataSourceLink.DLGDataSource = source;
            DataPackage catalog = new DataPackage { Name = Path.GetFileName(dataFolder), CheckObjectType = EnumCheckObjectType.CatalogType };
            catalog.DataSourceLink = new DataLink();
            catalog.DataSourceLink.FoldDataSource = new FolderDataSource();
            catalog.DataSourceLink.FoldDataSource.DataFileName = dataFolder;
            task.DataObjectLst = new List<GwDataObject> { catalog, vector };
            task.CheckFilePath = dataFolder;
            task.DataSourcePath = dataFolder;
            task.CurrentCheckObject = vector;
            if (scheme != null)
            {
                if (scheme.CatalogDataObject == null) scheme.CatalogDataObject = catalog;
                scheme.InitObject();
                task.Scheme = scheme;
            }
            ApplicationUtility.CurrentRuntime.CurrentTask = task;
            if (scheme != null && !task.Open()) throw new InvalidOperationException("CheckTask.Open failed");
            return task;
        }

        /// <summary>A NotNull rule over the fields of a layer in the workspace.</summary>
        public static NotNull NotNullRule(IWorkspace ws, string layer, params string[] fields)
        {
            CheckClass cls = new CheckClass { Name = layer };
            CheckFields checkFields = new CheckFields();
            foreach (string f in fields)
            {
                CheckField field = new CheckField { Name = f, CheckClassName = layer, FieldType = enumFieldType.FieldTypeString };
                cls.CheckFields.Add(field);
                checkFields.Fields.Add(field);
            }
            cls.Workspace = ws;
            return new NotNull { CheckFields = checkFields };
        }

        /// <summary>A scheme with one category holding the given items (each a vector-type check item).</summary>
        public static CheckScheme Scheme(string name, params CheckItem[] items)
        {
            CheckScheme scheme = new CheckScheme { Name = name };
            CheckItemType type = new CheckItemType("类别");
            foreach (CheckItem item in items) type.ChildItems.Add(item);
            CheckItemType root = new CheckItemType(name);
            root.ChildItems.Add(type);
            scheme.ItemTypes.Add(root);
            scheme.RefreshCheckItems();
            return scheme;
        }

        /// <summary>A vector check item with the given rules.</summary>
        public static CheckItem Item(string code, string name, params Valralia.ADF.GIS.CheckerCore.Rules.RuleBase[] rules)
        {
            CheckItem item = new CheckItem { CheckItemCode = code, Name = name, AllowExecute = true, CheckObjectType = EnumCheckObjectType.VectorType };
            item.Rules.AddRange(rules);
            return item;
        }
    }
}
