// Stand-in for ArcObjects (ESRI.ArcGIS.Geodatabase): fields, field collections, geometry definitions, field checker, class descriptions.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class FieldClass : IField, IFieldEdit
    {
        string name = "", alias;
        public string Name { get => name; set => name = value ?? ""; }
        public string AliasName { get => string.IsNullOrEmpty(alias) ? name : alias; set => alias = value; }
        esriFieldType type = esriFieldType.esriFieldTypeString;
        public esriFieldType Type { get => type; set => Type_2 = value; }
        int length;
        public int Length { get => length > 0 ? length : Type == esriFieldType.esriFieldTypeString ? 50 : Type == esriFieldType.esriFieldTypeDouble ? 8 : Type == esriFieldType.esriFieldTypeDate ? 8 : 4; set => length = value; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public bool IsNullable { get; set; } = true;
        public bool Editable { get; set; } = true;
        public bool Required { get; set; }
        public object DefaultValue { get; set; }
        public IDomain Domain { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public string Name_2 { set { name = value ?? ""; } }
        public string AliasName_2 { set { alias = value; } }
        public esriFieldType Type_2 { set { type = value; if (value == esriFieldType.esriFieldTypeOID || value == esriFieldType.esriFieldTypeGeometry) { Required = true; Editable = value == esriFieldType.esriFieldTypeGeometry; IsNullable = value == esriFieldType.esriFieldTypeGeometry; } } }
        public int Length_2 { set { length = value; } }
        public int Precision_2 { set { Precision = value; } }
        public int Scale_2 { set { Scale = value; } }
        public bool IsNullable_2 { set { IsNullable = value; } }
        public bool Required_2 { set { Required = value; } }
        public object DefaultValue_2 { set { DefaultValue = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }
        internal string RawAlias => alias;
        public object Clone()
        {
            var f = (FieldClass)MemberwiseClone();
            if (GeometryDef is GeometryDefClass g) f.GeometryDef = (GeometryDefClass)g.Clone();
            return f;
        }
        internal static FieldClass Make(string name, esriFieldType type, int length = 0, string alias = null)
        {
            var f = new FieldClass(); f.name = name; f.Type_2 = type; f.length = length; f.alias = alias; return f;
        }
    }

    public class FieldsClass : IFields, IFieldsEdit, IFields2, IClone
    {
        IClone IClone.Clone() => (IClone)Clone();
        /// <summary>
        /// Compares identity only in this stub, whereas ArcObjects' IClone.IsEqual reports whether
        /// two objects have the same properties, so two separate but equal field collections count
        /// as different here.
        /// </summary>
        bool IClone.IsEqual(IClone other) => ReferenceEquals(this, other);
        internal readonly List<IField> List = new List<IField>();
        public int FieldCount => List.Count;
        public IField get_Field(int index) => List[index];
        public int FindField(string name)
        {
            if (name == null) return -1;
            name = name.Trim().Trim('[', ']', '"', '`');
            int dot = name.LastIndexOf('.');
            for (int i = 0; i < List.Count; i++) if (string.Equals(List[i].Name, name, StringComparison.OrdinalIgnoreCase)) return i;
            if (dot > 0) return FindField(name.Substring(dot + 1));
            return -1;
        }
        public void AddField(IField field) => List.Add(field);
        public void DeleteField(IField field) { int i = List.IndexOf(field); if (i < 0) i = FindField(field?.Name); if (i >= 0) List.RemoveAt(i); }
        public object Clone()
        {
            var f = new FieldsClass();
            foreach (var x in List) f.List.Add(x is FieldClass c ? (IField)c.Clone() : x);
            return f;
        }
    }

    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; set; } = esriGeometryType.esriGeometryPolygon;
        public ISpatialReference SpatialReference { get; set; }
        public bool HasZ { get; set; }
        public bool HasM { get; set; }
        public int GridCount { get; set; } = 1;
        /// <summary>
        /// The index and size are ignored in this stub, whereas ArcObjects' geometry definition
        /// stores them as the spatial index grid size for that level.
        /// </summary>
        public void set_GridSize(int index, double size) { }
        public double AvgNumPoints { get; set; }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
        public bool HasZ_2 { set { HasZ = value; } }
        public bool HasM_2 { set { HasM = value; } }
        public int GridCount_2 { set { GridCount = value; } }
        public double AvgNumPoints_2 { set { AvgNumPoints = value; } }
        public object Clone() => MemberwiseClone();
    }

    class FieldErrorEnum : IEnumFieldError
    {
    }

    public class FieldCheckerClass : IFieldChecker
    {
        public IWorkspace InputWorkspace { get; set; }
        public IWorkspace ValidateWorkspace { get; set; }
        static string Fix(string n)
        {
            if (string.IsNullOrEmpty(n)) return "F";
            var sb = new System.Text.StringBuilder();
            foreach (char c in n) sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            var s = sb.ToString();
            if (char.IsDigit(s[0])) s = "T" + s;
            return s;
        }
        public void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields)
        {
            var f = (FieldsClass)((FieldsClass)fields).Clone();
            bool shp = ValidateWorkspace is GdbWorkspace w && w.Kind == WorkspaceKind.Shapefile;
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < f.List.Count; i++)
            {
                if (!(f.List[i] is FieldClass fc)) continue;
                var n = Fix(fc.Name);
                if (shp && n.Length > 10) n = n.Substring(0, 10);
                var b = n; int k = 1;
                while (!seen.Add(n)) n = (shp && b.Length > 8 ? b.Substring(0, 8) : b) + "_" + k++;
                fc.Name_2 = n;
            }
            // The error enumeration always comes back empty here, and names are only cleared of
            // odd characters and shortened for shapefiles. ArcObjects' field checker also renames
            // SQL reserved words and lists each problem it found.
            error = new FieldErrorEnum(); fixedFields = f;
        }
    }

    public class ObjectClassDescriptionClass : IObjectClassDescription
    {
        public virtual IFields RequiredFields
        {
            get { var f = new FieldsClass(); f.AddField(FieldClass.Make("OBJECTID", esriFieldType.esriFieldTypeOID)); return f; }
        }
        /// <summary>
        /// Null in this stub, whereas ArcObjects returns the UID of the class that rows of a new
        /// object or feature class are created as.
        /// </summary>
        public UID InstanceCLSID => null;
        public UID ClassExtensionCLSID => null;
    }
    public class FeatureClassDescriptionClass : ObjectClassDescriptionClass, IFeatureClassDescription
    {
        public override IFields RequiredFields
        {
            get
            {
                var f = (FieldsClass)base.RequiredFields;
                var g = FieldClass.Make("SHAPE", esriFieldType.esriFieldTypeGeometry);
                g.GeometryDef_2 = new GeometryDefClass();
                f.AddField(g);
                return f;
            }
        }
        public string ShapeFieldName => "SHAPE";
    }
}
