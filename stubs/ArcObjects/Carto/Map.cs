// Stand-in for ArcObjects (ESRI.ArcGIS.Carto): the map, its active view, graphics layers and map selection (keeps layers, elements, extent and selected features; draws nothing).
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public enum esriViewDrawPhase { esriViewNone = 0, esriViewBackground = 1, esriViewGeography = 2, esriViewGeoSelection = 4, esriViewGraphics = 8, esriViewGraphicSelection = 16, esriViewForeground = 32 }
    public enum esriSelectionResultEnum { esriSelectionResultNew = 0, esriSelectionResultAdd = 1, esriSelectionResultSubtract = 2, esriSelectionResultAnd = 3, esriSelectionResultXOR = 4 }
    public enum esriAnnotationStatus { esriAnnoStatusPlaced = 0, esriAnnoStatusUnplaced = 1 }

    public interface IActiveView
    {
        IEnvelope Extent { get; set; }
        IScreenDisplay ScreenDisplay { get; }
        IMap FocusMap { get; set; }
        IGraphicsContainer GraphicsContainer { get; }
        void Refresh();
        void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
        void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, object trackCancel);
    }

    public interface IBasicMap
    {
        int LayerCount { get; }
        ILayer get_Layer(int index);
        ISelection FeatureSelection { get; set; }
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IMap : IBasicMap
    {
        void AddLayer(ILayer layer);
        void DeleteLayer(ILayer layer);
        void ClearLayers();
        void ClearSelection();
        void SelectByShape(IGeometry shape, ISelectionEnvironment env, bool justOne);
        void SelectFeature(ILayer layer, IFeature feature);
        int SelectionCount { get; }
        double MapScale { get; set; }
        double ReferenceScale { get; set; }
        esriUnits MapUnits { get; set; }
        esriUnits DistanceUnits { get; set; }
        IGraphicsLayer BasicGraphicsLayer { get; }
        ILayer ActiveGraphicsLayer { get; set; }
        double ComputeDistance(IPoint p1, IPoint p2);
    }

    // The map's feature selection: every selected feature of its feature layers.
    public interface ISelection
    {
    }

    public interface ISelectionEvents
    {
        void SelectionChanged();
    }

    public interface ISelectionEnvironment
    {
        esriSelectionResultEnum CombinationMethod { get; set; }
        esriSpatialRelEnum PointSelectionMethod { get; set; }
        esriSpatialRelEnum LinearSelectionMethod { get; set; }
        esriSpatialRelEnum AreaSelectionMethod { get; set; }
        double PointSearchDistance { get; set; }
        double LinearSearchDistance { get; set; }
        double AreaSearchDistance { get; set; }
        int SearchTolerance { get; set; }
        IColor DefaultColor { get; set; }
    }
    public class SelectionEnvironmentClass : ISelectionEnvironment
    {
        public esriSelectionResultEnum CombinationMethod { get; set; }
        public esriSpatialRelEnum PointSelectionMethod { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public esriSpatialRelEnum LinearSelectionMethod { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public esriSpatialRelEnum AreaSelectionMethod { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;
        public double PointSearchDistance { get; set; }
        public double LinearSearchDistance { get; set; }
        public double AreaSearchDistance { get; set; }
        public int SearchTolerance { get; set; } = 3;
        public IColor DefaultColor { get; set; } = new RgbColorClass { Red = 0, Green = 255, Blue = 255 };
    }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("E6BDAA76-4D35-11D0-98BE-00805F7CED21"), System.Runtime.InteropServices.CoClass(typeof(MapClass))]
    public interface Map : IMap, IActiveView, IGraphicsContainer { }

    public class MapClass : Map, IGraphicsContainerSelect, ISelectionEvents
    {
        private readonly List<ILayer> layers = new List<ILayer>();
        private readonly CompositeGraphicsLayerClass basicGraphics = new CompositeGraphicsLayerClass { Name = "<Default>" };
        private readonly ScreenDisplayClass display = new ScreenDisplayClass();
        private IEnvelope fullExtent;
        private ISpatialReference spatialReference;
        private ILayer activeGraphicsLayer;

        public MapClass() { FeatureSelection = new MapSelection(this); }

        public int LayerCount => layers.Count;
        public ILayer get_Layer(int index) => layers[index];
        internal IEnumerable<ILayer> AllLayers()
        {
            foreach (var l in layers)
            {
                yield return l;
                if (l is ICompositeLayer c) foreach (var s in Flatten(c)) yield return s;
            }
        }
        private static IEnumerable<ILayer> Flatten(ICompositeLayer c)
        {
            for (int i = 0; i < c.Count; i++)
            {
                var l = c.get_Layer(i);
                yield return l;
                if (l is ICompositeLayer cc) foreach (var s in Flatten(cc)) yield return s;
            }
        }
        public ISpatialReference SpatialReference
        {
            get => spatialReference;
            set { spatialReference = value; display.Transformation.SpatialReference = value; }
        }
        public void AddLayer(ILayer layer) => AddLayerAt(layer, 0);
        // Index 0 is the top of the drawing order, where new layers go.
        internal void AddLayerAt(ILayer layer, int index)
        {
            if (layer == null) return;
            bool first = layers.Count == 0;
            layers.Insert(Math.Max(0, Math.Min(index, layers.Count)), layer);
            if (spatialReference == null && layer is IGeoDataset gd && gd.SpatialReference != null) SpatialReference = gd.SpatialReference;
            if (first || display.Transformation.VisibleBounds == null)
            {
                var full = FullExtent;
                if (full != null && !full.IsEmpty) Extent = full;
            }
        }
        public void DeleteLayer(ILayer layer)
        {
            if (!layers.Remove(layer))
                foreach (var g in layers.OfType<GroupLayerClass>()) g.Delete(layer);
        }
        public void ClearLayers() { layers.Clear(); fullExtent = null; }

        public ISelection FeatureSelection { get; set; }
        public void ClearSelection()
        {
            foreach (var l in AllLayers()) if (l is IFeatureSelection fs) fs.Clear();
        }
        public int SelectionCount => AllLayers().OfType<IFeatureSelection>().Sum(fs => fs.SelectionSet == null ? 0 : fs.SelectionSet.Count);
        public void SelectByShape(IGeometry shape, ISelectionEnvironment env, bool justOne)
        {
            if (shape == null) return;
            env = env ?? new SelectionEnvironmentClass();
            foreach (var l in AllLayers())
            {
                var fl = l as IFeatureLayer;
                if (fl == null || fl.FeatureClass == null || !fl.Selectable || !(l is IFeatureSelection fs)) continue;
                var filter = new SpatialFilterClass();
                filter.Geometry = shape;
                filter.GeometryField = fl.FeatureClass.ShapeFieldName;
                filter.SpatialRel = SelectionMethodFor(fl.FeatureClass.ShapeType, env);
                fs.SelectFeatures(filter, env.CombinationMethod, justOne);
                if (justOne && fs.SelectionSet.Count > 0) break;
            }
        }
        private static esriSpatialRelEnum SelectionMethodFor(esriGeometryType type, ISelectionEnvironment env)
        {
            switch (type)
            {
                case esriGeometryType.esriGeometryPoint:
                case esriGeometryType.esriGeometryMultipoint: return env.PointSelectionMethod;
                case esriGeometryType.esriGeometryPolyline: return env.LinearSelectionMethod;
                default: return env.AreaSelectionMethod;
            }
        }
        public void SelectFeature(ILayer layer, IFeature feature)
        {
            if (layer is IFeatureSelection fs && feature != null) fs.Add(feature);
        }
        /// <summary>
        /// Empty in this stub, so no listener hears of a change; in ArcObjects this call fires the
        /// map's selection-changed event.
        /// </summary>
        public void SelectionChanged() { }

        public double ReferenceScale { get; set; }
        public esriUnits MapUnits { get; set; } = esriUnits.esriMeters;
        public esriUnits DistanceUnits { get; set; } = esriUnits.esriMeters;
        public double MapScale
        {
            get => display.Transformation.ScaleRatio;
            set => display.Transformation.ScaleRatio = value;
        }
        // Planar distance in map units.
        public double ComputeDistance(IPoint p1, IPoint p2) => Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        public IGraphicsLayer BasicGraphicsLayer => basicGraphics;
        public ILayer ActiveGraphicsLayer { get => activeGraphicsLayer ?? basicGraphics; set => activeGraphicsLayer = value; }
        private IGraphicsContainer ActiveContainer => (ActiveGraphicsLayer as IGraphicsContainer) ?? basicGraphics;

        // IActiveView
        internal ScreenDisplayClass Display => display;
        public IScreenDisplay ScreenDisplay => display;
        public IMap FocusMap { get => this; set { } }
        public IGraphicsContainer GraphicsContainer => this;
        public IEnvelope Extent
        {
            get => display.Transformation.VisibleBounds ?? FullExtent;
            set { if (value != null) display.Transformation.VisibleBounds = value; }
        }
        public IEnvelope FullExtent
        {
            get
            {
                if (fullExtent != null) return fullExtent;
                IEnvelope union = null;
                foreach (var l in layers)
                {
                    IEnvelope e = null;
                    try { e = l.AreaOfInterest; } catch (Exception) { }
                    if (e == null || e.IsEmpty) continue;
                    if (union == null) { union = new EnvelopeClass(); union.PutCoords(e.XMin, e.YMin, e.XMax, e.YMax); }
                    else union.Union(e);
                }
                return union ?? new EnvelopeClass();
            }
            set => fullExtent = value;
        }
        /// <summary>
        /// Refresh and PartialRefresh do nothing in this stub, unlike ArcObjects, where they redraw
        /// the whole view or the given phase and area.
        /// </summary>
        public void Refresh() { }
        public void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { }
        public void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, object trackCancel)
        {
            ESRI.ArcGIS.Output.MapPicture.Draw(this, hDC, pixelBounds, visibleBounds);
        }

        // IGraphicsContainer: the active graphics layer's elements.
        public void AddElement(IElement element, int zorder) => ActiveContainer.AddElement(element, zorder);
        public void DeleteElement(IElement element) => ActiveContainer.DeleteElement(element);
        public void DeleteAllElements() => ActiveContainer.DeleteAllElements();
        public void UpdateElement(IElement element) => ActiveContainer.UpdateElement(element);
        public void Reset() => ActiveContainer.Reset();
        public IElement Next() => ActiveContainer.Next();
        public IEnumElement LocateElements(IPoint point, double tolerance) => ActiveContainer.LocateElements(point, tolerance);
        private IGraphicsContainerSelect ActiveSelect => (ActiveGraphicsLayer as IGraphicsContainerSelect) ?? basicGraphics;
        public void SelectElement(IElement element) => ActiveSelect.SelectElement(element);
        public void UnselectAllElements() => ActiveSelect.UnselectAllElements();
    }

    // Map.FeatureSelection: walks the selected features of the map's feature layers.
    public class MapSelection : ISelection, IEnumFeature, IEnumFeatureSetup
    {
        public bool AllFields { get; set; }
        private readonly MapClass map;
        private IEnumerator<IFeature> current;
        public MapSelection(MapClass map) { this.map = map; }
        public void Reset() { current = null; }
        public IFeature Next()
        {
            if (current == null) current = Features().GetEnumerator();
            return current.MoveNext() ? current.Current : null;
        }
        private IEnumerable<IFeature> Features()
        {
            foreach (var l in map.AllLayers().ToList())
            {
                if (!(l is IFeatureSelection fs) || fs.SelectionSet == null || fs.SelectionSet.Count == 0) continue;
                var fc = (l as IFeatureLayer)?.FeatureClass;
                if (fc == null) continue;
                var ids = new List<int>();
                var e = fs.SelectionSet.IDs;
                e.Reset();
                for (int id = e.Next(); id >= 0; id = e.Next()) ids.Add(id);
                if (ids.Count == 0) continue;
                var cur = fc.GetFeatures(ids.ToArray(), false);
                for (var f = cur.NextFeature(); f != null; f = cur.NextFeature()) yield return f;
            }
        }
    }

    public interface IGraphicsContainer
    {
        void AddElement(IElement element, int zorder);
        void DeleteElement(IElement element);
        void DeleteAllElements();
        void UpdateElement(IElement element);
        void Reset();
        IElement Next();
        IEnumElement LocateElements(IPoint point, double tolerance);
    }
    public interface IGraphicsContainerSelect
    {
        void SelectElement(IElement element);
        void UnselectAllElements();
    }
    public interface IEnumElement
    {
        void Reset();
        IElement Next();
    }
    public class EnumElementClass : IEnumElement
    {
        private readonly List<IElement> items;
        private int pos;
        public EnumElementClass(IEnumerable<IElement> items) { this.items = items.ToList(); }
        public void Reset() { pos = 0; }
        public IElement Next() => pos < items.Count ? items[pos++] : null;
    }

    public interface IGraphicsLayer : ILayer { }
    public interface ICompositeGraphicsLayer
    {
        IGraphicsLayer AddLayer(string name, IFeatureLayer featureLayer);
        void DeleteLayer(string name);
        IGraphicsLayer FindLayer(string name);
    }
    public interface IGraphicsLayerScale
    {
        double ReferenceScale { get; set; }
        esriUnits Units { get; set; }
    }
    public class GraphicsLayerScaleClass : IGraphicsLayerScale
    {
        public double ReferenceScale { get; set; }
        public esriUnits Units { get; set; } = esriUnits.esriMeters;
    }

    // A graphics layer keeping its elements in drawing order; also holds named sub-layers.
    public class CompositeGraphicsLayerClass : LayerBase, IGraphicsLayer, ICompositeGraphicsLayer, IGraphicsContainer, IGraphicsContainerSelect
    {
        private readonly List<IElement> elements = new List<IElement>();
        private readonly List<IElement> selected = new List<IElement>();
        private readonly List<CompositeGraphicsLayerClass> subLayers = new List<CompositeGraphicsLayerClass>();
        private int cursor;
        public override IEnvelope AreaOfInterest
        {
            get
            {
                IEnvelope u = null;
                foreach (var e in elements)
                {
                    var g = e.Geometry;
                    if (g == null || g.IsEmpty) continue;
                    var env = g.Envelope;
                    if (u == null) { u = new EnvelopeClass(); u.PutCoords(env.XMin, env.YMin, env.XMax, env.YMax); }
                    else u.Union(env);
                }
                return u;
            }
            set { }
        }
        public IGraphicsLayer AddLayer(string name, IFeatureLayer featureLayer)
        {
            var l = new CompositeGraphicsLayerClass { Name = name };
            subLayers.Add(l);
            return l;
        }
        public void DeleteLayer(string name) => subLayers.RemoveAll(l => l.Name == name);
        public IGraphicsLayer FindLayer(string name) => subLayers.FirstOrDefault(l => l.Name == name);

        public void AddElement(IElement element, int zorder) { if (element != null) elements.Add(element); }
        public void DeleteElement(IElement element) { elements.Remove(element); selected.Remove(element); }
        public void DeleteAllElements() { elements.Clear(); selected.Clear(); cursor = 0; }
        // As in ArcObjects, updating an element the container does not hold is an error.
        public void UpdateElement(IElement element)
        {
            if (!elements.Contains(element)) throw new System.Runtime.InteropServices.COMException("The element is not in the graphics container.");
        }
        public void Reset() { cursor = 0; }
        public IElement Next() => cursor < elements.Count ? elements[cursor++] : null;
        public IEnumElement LocateElements(IPoint point, double tolerance)
        {
            if (point == null) return null;
            var hits = elements.Where(e => e.Geometry != null && !e.Geometry.IsEmpty && Near(e.Geometry.Envelope, point.X, point.Y, tolerance)).ToList();
            return hits.Count == 0 ? null : new EnumElementClass(hits);
        }
        private static bool Near(IEnvelope e, double x, double y, double tol) =>
            x >= e.XMin - tol && x <= e.XMax + tol && y >= e.YMin - tol && y <= e.YMax + tol;

        public void SelectElement(IElement element) { if (element != null && !selected.Contains(element)) selected.Add(element); }
        public void UnselectAllElements() => selected.Clear();
    }
}
