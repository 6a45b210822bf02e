/*
 * Writes a check scheme file to the path given as the only command-line argument. A data model of
 * four feature classes and one table is built first. Eight check items, each in its own category
 * under one root type, refer to those classes and fields, and the model rides in the catalog
 * object through one vector folder. InitObject runs after CatalogDataObject is set, then the
 * scheme is serialized and its item count printed. The exit code is 0 on success and 1 on a wrong
 * argument count.
 */
using System;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerRules;

namespace MakeScheme
{
    /// <summary>
    /// Builds the plainest check scheme the program can run, one check item per rule family over the
    /// layers of a farmland delivery (Template\DBSTRUCTURE.XML) and one manual item, and saves it as
    /// the program saves schemes (.ckschm, SerializationUtility.SerializationBin).
    /// Usage: MakeScheme.exe OUTPUT.ckschm
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Any other argument count, including none, returns before anything is built or
            // written.
            if (args.Length != 1) { Console.Error.WriteLine("usage: MakeScheme.exe OUTPUT.ckschm"); return 1; }
            CheckDataStruct model = new CheckDataStruct { Name = "基本农田数据库" };
            CheckClass xzq = Class(model, "XZQ", "行政区", enumFeatureLayerType.FTPolygon, "XZQDM");
            CheckClass xzqjx = Class(model, "XZQJX", "行政区界线", enumFeatureLayerType.FTLine, "JXLX");
            CheckClass dltb = Class(model, "DLTB", "地类图斑", enumFeatureLayerType.FTPolygon, "DLBM");
            CheckClass tb = Class(model, "JBNTBHTB", "基本农田保护图斑", enumFeatureLayerType.FTPolygon, "DLBM");
            CheckTable djb = new CheckTable { Name = "JBNTXZDJB", AliasName = "基本农田现状登记表" };
            // The field is linked to its table both by name and by reference, the way Class links
            // layer fields.
            djb.CheckFields.Add(new CheckField { Name = "XZQDM", AliasName = "XZQDM", FieldType = enumFieldType.FieldTypeString, CheckTableName = djb.Name, CheckTable = djb });
            model.ChildItems.Add(djb);

            // Built from factory code 4547 and converted for the coordinate consistency item's
            // LayerMathBase.
            ISpatialReference cgcs2000 = new SpatialReferenceEnvironmentClass().CreateProjectedCoordinateSystem(4547);
            // The scheme takes the output file's name without its extension, so out\方案.ckschm
            // gives 方案.
            CheckScheme scheme = new CheckScheme { Name = System.IO.Path.GetFileNameWithoutExtension(args[0]), Creator = "MakeScheme", CreationTime = "2026-01-01", Description = "每类规则一个检查项" };
            CheckItemType root = new CheckItemType("基本检查方案");
            Add(root, "属性检查", "A001", "地类编码非空", new NotNull { CheckFields = Fields(dltb["DLBM"]) });
            Add(root, "表格检查", "B001", "现状登记表行政区代码非空", new TableNotNull { CheckFields = Fields(djb["XZQDM"]) });
            Add(root, "结构检查", "C001", "图层完整性", new LayerIntegrality());
            Add(root, "拓扑检查", "D001", "行政区界线悬挂点", new LineNoDangles { CheckDataset = Dataset(xzqjx) });
            Add(root, "几何检查", "E001", "保护图斑空洞", new MustNotHaveIsland { CheckLayers = Dataset(tb) });
            Add(root, "地理处理检查", "F001", "图斑几何正确性", new GeometryCheck { CheckDataset = Dataset(dltb, tb) });
            // Only the four feature classes are listed; the table djb is not included.
            Add(root, "数学基础检查", "G001", "空间参考", new CoordinateSystemConsistency { CheckFCs = Dataset(xzq, xzqjx, dltb, tb), LayerMathBase = CommonUtility.GetVectorRefBySpatialRef(cgcs2000) });
            // The manual item: 人工检查 opens its control (the protected parcels beside the task's
            // raster), and findings drawn on the map are stored under its code.
            Add(root, "图数一致性检查", "H001", "保护图斑图数一致性", new VectorRasterChecker { SrcDataset = Dataset(tb) }).IsManual = true;
            scheme.ItemTypes.Add(root);

            // The data model rides in the scheme's catalog object: one vector folder checked against it.
            DataPackage catalog = new DataPackage { Name = "成果目录", CheckObjectType = EnumCheckObjectType.CatalogType };
            catalog.DataSourceLink = new DataLink { FoldDataSource = new FolderDataSource() };
            // IsCheckObject marks this folder as checked, and CheckObject carries the model built
            // above. The folder source is given no DataFileName here.
            DataFolder vector = new DataFolder { Name = "矢量数据", CheckObjectType = EnumCheckObjectType.VectorType, IsCheckObject = true, CheckObject = model };
            catalog.AddChild(vector);
            scheme.CatalogDataObject = catalog;
            scheme.InitObject();
            SerializationUtility.SerializationBin(scheme, args[0]);
            Console.WriteLine("{0}: {1} check items", args[0], scheme.CheckItems.Count);
            return 0;
        }

        /// <summary>
        /// Registers one layer in the model with a single string field named by field, whose alias
        /// equals its name. The field is linked back to the class by name and by reference.
        /// </summary>
        static CheckClass Class(CheckDataStruct model, string name, string alias, enumFeatureLayerType type, string field)
        {
            CheckClass c = new CheckClass { Name = name, AliasName = alias, FeatureLayerType = type };
            c.CheckFields.Add(new CheckField { Name = field, AliasName = field, FieldType = enumFieldType.FieldTypeString, CheckClassName = name, CheckClass = c });
            model.ChildItems.Add(c);
            return c;
        }

        static CheckFields Fields(CheckField field)
        {
            CheckFields fields = new CheckFields();
            fields.Fields.Add(field);
            return fields;
        }

        /// <summary>
        /// Each call makes a new dataset, always named dataset, so rules never share one instance.
        /// </summary>
        static CheckDataset Dataset(params CheckClass[] classes)
        {
            CheckDataset ds = new CheckDataset { Name = "dataset" };
            ds.CheckClassList.AddRange(classes);
            return ds;
        }

        /// <summary>
        /// Each call adds a new category named family holding one item. AllowExecute is left at its
        /// default, unlike TestData.Item, and the item is returned so the caller can mark it
        /// manual.
        /// </summary>
        static CheckItem Add(CheckItemType root, string family, string code, string name, RuleBase rule)
        {
            CheckItemType type = new CheckItemType(family);
            CheckItem item = new CheckItem { CheckItemCode = code, Name = name, CheckObjectType = EnumCheckObjectType.VectorType };
            item.Rules.Add(rule);
            type.ChildItems.Add(item);
            root.ChildItems.Add(type);
            return item;
        }
    }
}
