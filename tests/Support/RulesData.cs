using System.Collections.Generic;
using System.Data;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;

namespace Valralia.Tests
{
    /// <summary>Builders for rule tests: data-model classes and fields as a scheme holds them, and running one item.</summary>
    public static class RulesData
    {
        /// <summary>A data-model feature class with its fields (name, type).</summary>
        public static CheckClass Class(string name, enumFeatureLayerType type, params (string Name, enumFieldType Type)[] fields)
        {
            CheckClass cls = new CheckClass { Name = name, AliasName = name, FeatureLayerType = type };
            foreach (var f in fields)
                cls.CheckFields.Add(new CheckField { Name = f.Name, AliasName = f.Name, FieldType = f.Type, CheckClassName = name, CheckClass = cls });
            return cls;
        }

        /// <summary>A data-model table with its fields.</summary>
        public static CheckTable Table(string name, params (string Name, enumFieldType Type)[] fields)
        {
            CheckTable table = new CheckTable { Name = name, AliasName = name };
            foreach (var f in fields)
                table.CheckFields.Add(new CheckField { Name = f.Name, AliasName = f.Name, FieldType = f.Type, CheckTableName = name, CheckTable = table });
            return table;
        }

        /// <summary>The given fields as a rule's CheckFields parameter.</summary>
        public static CheckFields Fields(params CheckField[] fields)
        {
            CheckFields result = new CheckFields();
            result.Fields.AddRange(fields);
            return result;
        }

        /// <summary>A dataset (topology rules' parameter) holding the classes.</summary>
        public static CheckDataset Dataset(params CheckClass[] classes)
        {
            CheckDataset ds = new CheckDataset { Name = "dataset" };
            foreach (CheckClass c in classes) ds.CheckClassList.Add(c);
            return ds;
        }

        /// <summary>
        /// Runs the item as CheckScheme runs it (the task must be open and current) and returns the
        /// errors stored in the task's error.mdb for it, as "LAYER:OID" sorted.
        /// </summary>
        public static List<string> Run(CheckItem item, bool fields = false)
        {
            ApplicationUtility.CurrentRuntime.CurrentTask.Scheme.ChkTask = ApplicationUtility.CurrentRuntime.CurrentTask;
            string log = "";
            item.OnLogChanged += (sender, e) => log += e.Message + "\n";
            Xunit.Assert.True(item.Execute(), "item did not run: " + log);
            return Errors(item.CheckItemCode, fields);
        }

        /// <summary>The errors stored for the item, as "LAYER:OID" (or "LAYER:OID:FIELD" with fields) sorted.</summary>
        public static List<string> Errors(string itemCode, bool fields = false)
        {
            DataTable t = ApplicationUtility.GlobalDBHelper.DoQueryEx("select LAYERNAME, ERRORFEATUREOID, FIELDNAME from ERRORINFO where CHECKITEMCODE = '" + itemCode + "'");
            return t.Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1] + (fields ? ":" + r[2] : "")).OrderBy(s => s).ToList();
        }

        /// <summary>A feature class without attributes in the given spatial reference, one feature per WKT.</summary>
        public static IFeatureClass AddFeatureClass(IWorkspace ws, string name, ESRI.ArcGIS.Geometry.esriGeometryType type, ESRI.ArcGIS.Geometry.ISpatialReference sr, params string[] wkts)
        {
            return AddFeatureClass(ws, name, type, sr, new (string, esriFieldType)[0], wkts.Select(w => new object[] { w }).ToArray());
        }

        /// <summary>A feature class in the given spatial reference; each row is { WKT, value of field 1, ... }.</summary>
        public static IFeatureClass AddFeatureClass(IWorkspace ws, string name, ESRI.ArcGIS.Geometry.esriGeometryType type, ESRI.ArcGIS.Geometry.ISpatialReference sr,
            (string Name, esriFieldType Type)[] fields, params object[][] rows)
        {
            return TestData.AddFeatureClass(ws, null, name, type, sr, fields, rows);
        }

        /// <summary>
        /// Opens a task over root\data.mdb with a scheme of the items, and gives its data object the
        /// data model of the given classes and tables, bound to the data as the program binds it.
        /// </summary>
        public static CheckTask OpenTask(string root, CheckItem[] items, params object[] model)
        {
            return OpenTask(root, "data.mdb", items, model);
        }

        public static CheckTask OpenTask(string root, string dataName, CheckItem[] items, params object[] model)
        {
            CheckTask task = TestData.OpenTask(root, System.IO.Path.Combine(root, dataName), TestData.Scheme("S", items));
            CheckDataStruct data = new CheckDataStruct { Name = "模型" };
            data.ChildItems.AddRange(model);
            data.DataSource = task.CurrentCheckObject.DataSourceLink;
            task.CurrentCheckObject.CheckObject = data;
            return task;
        }
    }
}
