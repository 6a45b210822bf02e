// Stand-in for ArcObjects (ESRI.ArcGIS.Carto): renderers, label and annotation properties, annotation classes and features (property holders only).
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriBasicOverposterFeatureType { esriOverposterPoint = 1, esriOverposterPolyline = 2, esriOverposterPolygon = 3 }

    public interface IFeatureRenderer { }
    public interface ISimpleRenderer
    {
        ISymbol Symbol { get; set; }
    }
    public class SimpleRendererClass : IFeatureRenderer, ISimpleRenderer
    {
        public ISymbol Symbol { get; set; }
    }

    public interface IUniqueValueRenderer
    {
        int FieldCount { get; set; }
        void set_Field(int index, string field);
        void AddValue(string value, string heading, ISymbol symbol);
        void set_Label(string value, string label);
        string DefaultLabel { get; set; }
        bool UseDefaultSymbol { get; set; }
    }
    public class UniqueValueRendererClass : IFeatureRenderer, IUniqueValueRenderer
    {
        private readonly string[] fields = new string[3];
        private readonly List<string> values = new List<string>();
        private readonly Dictionary<string, ISymbol> symbols = new Dictionary<string, ISymbol>();
        private readonly Dictionary<string, string> labels = new Dictionary<string, string>();
        public int FieldCount { get; set; }
        public void set_Field(int index, string field) { fields[index] = field; }
        public void AddValue(string value, string heading, ISymbol symbol)
        {
            if (!values.Contains(value)) values.Add(value);
            symbols[value] = symbol;
            labels[value] = value;
        }
        public void set_Label(string value, string label) { labels[value] = label; }
        public string DefaultLabel { get; set; } = "";
        public bool UseDefaultSymbol { get; set; }
    }

    public interface IAnnotateLayerProperties
    {
        bool DisplayAnnotation { get; set; }
        bool FeatureLinked { get; set; }
        bool CreateUnplacedElements { get; set; }
        bool AddUnplacedToGraphicsContainer { get; set; }
        bool UseOutput { get; set; }
        double AnnotationMaximumScale { get; set; }
        double AnnotationMinimumScale { get; set; }
        string Class { get; set; }
    }
    public interface IAnnotateLayerTransformationProperties
    {
        double ReferenceScale { get; set; }
        esriUnits Units { get; set; }
        double ScaleRatio { get; set; }
    }
    public interface IAnnotationExpressionEngine { }
    /// <summary>
    /// The engine is an empty class here: it parses and evaluates no label expressions, unlike the
    /// VBScript expression engine in ArcObjects.
    /// </summary>
    public class AnnotationVBScriptEngineClass : IAnnotationExpressionEngine { }

    public interface ILineLabelPosition
    {
        bool Parallel { get; set; }
        bool Perpendicular { get; set; }
    }
    public class LineLabelPositionClass : ILineLabelPosition
    {
        public bool Parallel { get; set; } = true;
        public bool Perpendicular { get; set; }
    }
    public interface ILineLabelPlacementPriorities { }
    public class LineLabelPlacementPrioritiesClass : ILineLabelPlacementPriorities { }
    public interface IBasicOverposterLayerProperties
    {
        esriBasicOverposterFeatureType FeatureType { get; set; }
        ILineLabelPosition LineLabelPosition { get; set; }
        ILineLabelPlacementPriorities LineLabelPlacementPriorities { get; set; }
    }
    public class BasicOverposterLayerPropertiesClass : IBasicOverposterLayerProperties
    {
        public esriBasicOverposterFeatureType FeatureType { get; set; } = esriBasicOverposterFeatureType.esriOverposterPolygon;
        public ILineLabelPosition LineLabelPosition { get; set; } = new LineLabelPositionClass();
        public ILineLabelPlacementPriorities LineLabelPlacementPriorities { get; set; } = new LineLabelPlacementPrioritiesClass();
    }

    public interface ILabelEngineLayerProperties
    {
        string Expression { get; set; }
        bool IsExpressionSimple { get; set; }
        IAnnotationExpressionEngine ExpressionParser { get; set; }
        ITextSymbol Symbol { get; set; }
        int SymbolID { get; set; }
        double Offset { get; set; }
        IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; }
    }
    public class LabelEngineLayerPropertiesClass : IAnnotateLayerProperties, ILabelEngineLayerProperties, IAnnotateLayerTransformationProperties, IClone
    {
        public bool DisplayAnnotation { get; set; } = true;
        public bool FeatureLinked { get; set; }
        public bool CreateUnplacedElements { get; set; } = true;
        public bool AddUnplacedToGraphicsContainer { get; set; }
        public bool UseOutput { get; set; } = true;
        public double AnnotationMaximumScale { get; set; }
        public double AnnotationMinimumScale { get; set; }
        public string Class { get; set; } = "Default";
        public string Expression { get; set; } = "";
        public bool IsExpressionSimple { get; set; } = true;
        public IAnnotationExpressionEngine ExpressionParser { get; set; } = new AnnotationVBScriptEngineClass();
        public ITextSymbol Symbol { get; set; } = new TextSymbolClass();
        public int SymbolID { get; set; }
        public double Offset { get; set; }
        public IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; } = new BasicOverposterLayerPropertiesClass();
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; } = esriUnits.esriMeters;
        public double ScaleRatio { get; set; } = 1;
        public IClone Clone() => (IClone)MemberwiseClone();
        /// <summary>
        /// IsEqual is true here only for the same object, while IClone.IsEqual in ArcObjects
        /// compares properties, so a clone of these label properties is never equal to its source
        /// in this stub.
        /// </summary>
        public bool IsEqual(IClone other) => ReferenceEquals(this, other);
    }

    public interface IAnnotateLayerPropertiesCollection
    {
        void Add(IAnnotateLayerProperties item);
        void Clear();
    }
    public class AnnotateLayerPropertiesCollectionClass : IAnnotateLayerPropertiesCollection
    {
        private readonly List<IAnnotateLayerProperties> items = new List<IAnnotateLayerProperties>();
        public void Add(IAnnotateLayerProperties item) { if (item != null) items.Add(item); }
        public void Clear() { items.Clear(); }
    }

    // Annotation class extension of an annotation feature class.
    public interface IAnnoClass
    {
        ISymbolCollection SymbolCollection { get; }
    }
    public interface IAnnotationFeature
    {
        IElement Annotation { get; set; }
    }

    // Description of an annotation feature class: the simple feature class description with
    // the annotation feature type.
    public class AnnotationFeatureClassDescriptionClass : FeatureClassDescriptionClass, IFeatureClassDescription
    {
    }
}
