// Stand-in for ArcObjects (ESRI.ArcGIS.Carto): layers (feature, raster, group, topology, TIN, CAD, annotation, layer files) and feature selection over the layer's feature class.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        IEnvelope AreaOfInterest { get; }
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
    }

    // Common state of every layer coclass.
    public abstract class LayerBase : ILayer
    {
        public string Name { get; set; } = "";
        public bool Visible { get; set; } = true;
        public virtual IEnvelope AreaOfInterest { get; set; }
        public double MinimumScale { get; set; }
        public double MaximumScale { get; set; }
        public virtual ISpatialReference SpatialReference { get; set; }
    }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
        bool Selectable { get; set; }
        IFeatureCursor Search(IQueryFilter queryFilter, bool recycling);
    }
    public interface IFeatureLayer2 : IFeatureLayer
    {
    }
    public interface IGeoFeatureLayer : IFeatureLayer
    {
        IFeatureRenderer Renderer { get; set; }
        IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; }
        bool DisplayAnnotation { get; set; }
    }
    public interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; set; }
        void SelectFeatures(IQueryFilter filter, esriSelectionResultEnum method, bool justOne);
        void Add(IFeature feature);
        void Clear();
        void SelectionChanged();
    }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("E663A651-8AAD-11D0-BEC7-00805F7C4268"), System.Runtime.InteropServices.CoClass(typeof(FeatureLayerClass))]
    public interface FeatureLayer : IFeatureLayer2, IGeoFeatureLayer, IFeatureSelection, IGeoDataset { }

    public class FeatureLayerClass : LayerBase, FeatureLayer
    {
        private IFeatureClass featureClass;
        private ISelectionSet selection;
        public IFeatureClass FeatureClass
        {
            get => featureClass;
            set
            {
                featureClass = value;
                selection = null;
                if (value != null && string.IsNullOrEmpty(Name))
                    try { Name = value.AliasName; } catch (Exception) { }
            }
        }
        public override IEnvelope AreaOfInterest { get => Extent; set { } }
        public IEnvelope Extent => (featureClass as IGeoDataset)?.Extent;
        public override ISpatialReference SpatialReference { get => (featureClass as IGeoDataset)?.SpatialReference ?? base.SpatialReference; set => base.SpatialReference = value; }
        public bool Selectable { get; set; } = true;
        public IFeatureCursor Search(IQueryFilter queryFilter, bool recycling) => featureClass?.Search(queryFilter, recycling);
        public IFeatureRenderer Renderer { get; set; } = new SimpleRendererClass();
        public IAnnotateLayerPropertiesCollection AnnotationProperties { get; set; } = new AnnotateLayerPropertiesCollectionClass();
        public bool DisplayAnnotation { get; set; }

        public ISelectionSet SelectionSet
        {
            get => selection ?? (selection = new LayerSelectionSet(featureClass as ITable, null));
            set => selection = value;
        }
        /// <summary>
        /// Empty in this stub, so no listener hears of a change; in ArcObjects this call fires the
        /// layer's selection-changed event.
        /// </summary>
        public void SelectionChanged() { }
        public void Clear() { selection = new LayerSelectionSet(featureClass as ITable, null); }
        public void Add(IFeature feature)
        {
            if (feature == null) return;
            var ids = new SortedSet<int>(LayerSelectionSet.IdsOf(SelectionSet)) { feature.OID };
            selection = new LayerSelectionSet(featureClass as ITable, ids);
        }
        public void SelectFeatures(IQueryFilter filter, esriSelectionResultEnum method, bool justOne)
        {
            if (featureClass == null) return;
            var found = new SortedSet<int>();
            var cur = featureClass.Search(filter, false);
            if (cur != null)
                for (var f = cur.NextFeature(); f != null; f = cur.NextFeature())
                {
                    found.Add(f.OID);
                    if (justOne) break;
                }
            var old = new SortedSet<int>(LayerSelectionSet.IdsOf(SelectionSet));
            switch (method)
            {
                case esriSelectionResultEnum.esriSelectionResultAdd: old.UnionWith(found); found = old; break;
                case esriSelectionResultEnum.esriSelectionResultSubtract: old.ExceptWith(found); found = old; break;
                case esriSelectionResultEnum.esriSelectionResultAnd: old.IntersectWith(found); found = old; break;
                case esriSelectionResultEnum.esriSelectionResultXOR: old.SymmetricExceptWith(found); found = old; break;
            }
            selection = new LayerSelectionSet(featureClass as ITable, found);
        }
    }

    // A layer's selected object IDs over its table.
    public class LayerSelectionSet : ISelectionSet
    {
        private readonly SortedSet<int> ids;
        private readonly ITable table;
        public LayerSelectionSet(ITable table, IEnumerable<int> ids) { this.table = table; this.ids = new SortedSet<int>(ids ?? Enumerable.Empty<int>()); }
        internal static IEnumerable<int> IdsOf(ISelectionSet set)
        {
            if (set is LayerSelectionSet l) return l.ids;
            var list = new List<int>();
            if (set == null) return list;
            var e = set.IDs;
            e.Reset();
            for (int id = e.Next(); id >= 0; id = e.Next()) list.Add(id);
            return list;
        }
        public int Count => ids.Count;
        public IEnumIDs IDs => new EnumIds(ids.ToList());
        private List<int> Matching(IQueryFilter filter)
        {
            if (filter == null || table == null) return ids.ToList();
            var result = new List<int>();
            var cur = table.Search(filter, false);
            for (var r = cur.NextRow(); r != null; r = cur.NextRow()) if (ids.Contains(r.OID)) result.Add(r.OID);
            return result;
        }
        public void Search(IQueryFilter queryFilter, bool recycling, out ICursor cursor)
        {
            cursor = table?.GetRows(Matching(queryFilter).ToArray(), recycling);
        }
        private class EnumIds : IEnumIDs
        {
            private readonly List<int> list;
            private int pos;
            public EnumIds(List<int> list) { this.list = list; }
            public int Next() => pos < list.Count ? list[pos++] : -1;
            public void Reset() { pos = 0; }
        }
    }

    // Annotation, dimension and CAD layers behave as feature layers here.
    public interface IAnnotationLayer { }
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("0C22A4C7-DAFD-11D2-9F46-00C04F6BC78E"), System.Runtime.InteropServices.CoClass(typeof(FDOGraphicsLayerClass))]
    public interface FDOGraphicsLayer : IFeatureLayer2, IGeoFeatureLayer, IFeatureSelection, IGeoDataset { }
    public class FDOGraphicsLayerClass : FeatureLayerClass, FDOGraphicsLayer, IAnnotationLayer, IGraphicsLayer { }
    public class DimensionLayerClass : FeatureLayerClass { }
    public class CadAnnotationLayerClass : FeatureLayerClass, IAnnotationLayer { }
    public class CoverageAnnotationLayerClass : FeatureLayerClass, IAnnotationLayer { }

    public interface IFDOGraphicsLayerFactory
    {
        ILayer OpenGraphicsLayer(IFeatureWorkspace featureWorkspace, IFeatureDataset featureDataset, string name);
    }
    public class FDOGraphicsLayerFactoryClass : IFDOGraphicsLayerFactory
    {
        public ILayer OpenGraphicsLayer(IFeatureWorkspace featureWorkspace, IFeatureDataset featureDataset, string name)
        {
            var fc = featureWorkspace?.OpenFeatureClass(name);
            if (fc == null) return null;
            return new FDOGraphicsLayerClass { FeatureClass = fc, Name = name };
        }
    }

    public interface ICompositeLayer
    {
        int Count { get; }
        ILayer get_Layer(int index);
    }
    public interface IGroupLayer : ILayer
    {
    }
    public class GroupLayerClass : LayerBase, IGroupLayer, ICompositeLayer
    {
        private readonly List<ILayer> layers = new List<ILayer>();
        public void Delete(ILayer layer) { layers.Remove(layer); }
        public int Count => layers.Count;
        public ILayer get_Layer(int index) => layers[index];
        public override IEnvelope AreaOfInterest
        {
            get
            {
                IEnvelope u = null;
                foreach (var l in layers)
                {
                    var e = l.AreaOfInterest;
                    if (e == null || e.IsEmpty) continue;
                    if (u == null) { u = new EnvelopeClass(); u.PutCoords(e.XMin, e.YMin, e.XMax, e.YMax); }
                    else u.Union(e);
                }
                return u;
            }
            set { }
        }
    }

    public interface IRasterLayer : ILayer
    {
        void CreateFromDataset(IRasterDataset rasterDataset);
        void CreateFromFilePath(string path);
        IRaster Raster { get; }
    }
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("D02371C9-35F7-11D2-B1F2-00C04F8EDEFF"), System.Runtime.InteropServices.CoClass(typeof(RasterLayerClass))]
    public interface RasterLayer : IRasterLayer, IGeoDataset { }
    public class RasterLayerClass : LayerBase, RasterLayer
    {
        private IRasterDataset dataset;
        private IRaster raster;
        public void CreateFromDataset(IRasterDataset rasterDataset)
        {
            dataset = rasterDataset;
            raster = null;
            if (rasterDataset is IDataset d && string.IsNullOrEmpty(Name)) try { Name = d.Name; } catch (Exception) { }
        }
        public void CreateFromFilePath(string path)
        {
            CreateFromDataset(RasterWorkspaceFactoryClass.OpenRasterFile(path));
        }
        public IRaster Raster => raster ?? (raster = dataset?.CreateDefaultRaster());
        private IRasterProps Props => (dataset as IRasterProps) ?? (raster as IRasterProps);
        public IEnvelope Extent => (dataset as IGeoDataset)?.Extent ?? Props?.Extent;
        public override IEnvelope AreaOfInterest { get => Extent; set { } }
        public override ISpatialReference SpatialReference { get => (dataset as IGeoDataset)?.SpatialReference ?? base.SpatialReference; set => base.SpatialReference = value; }
    }

    public interface IGdbRasterCatalogLayer
    {
        bool Setup(ITable catalog);
    }
    public class GdbRasterCatalogLayerClass : LayerBase, IGdbRasterCatalogLayer
    {
        public ITable Catalog { get; private set; }
        public bool Setup(ITable catalog)
        {
            Catalog = catalog;
            if (catalog is IDataset d && string.IsNullOrEmpty(Name)) try { Name = d.Name; } catch (Exception) { }
            return catalog != null;
        }
        public override IEnvelope AreaOfInterest { get => (Catalog as IGeoDataset)?.Extent; set { } }
    }

    public interface ITopologyLayer
    {
        ITopology Topology { get; set; }
    }
    public class TopologyLayerClass : LayerBase, ITopologyLayer
    {
        private ITopology topology;
        public ITopology Topology
        {
            get => topology;
            set { topology = value; if (value is IDataset d && string.IsNullOrEmpty(Name)) try { Name = d.Name; } catch (Exception) { } }
        }
        public override IEnvelope AreaOfInterest { get => (topology as IGeoDataset)?.Extent; set { } }
    }

    public interface ITinLayer : ILayer
    {
        ITin Dataset { get; set; }
    }
    public class TinLayerClass : LayerBase, ITinLayer
    {
        public ITin Dataset { get; set; }
        public override IEnvelope AreaOfInterest { get => Dataset?.Extent; set { } }
    }

    public interface ICadLayer
    {
        ICadDrawingDataset CadDrawingDataset { get; set; }
    }
    public class CadLayerClass : LayerBase, ICadLayer
    {
        public ICadDrawingDataset CadDrawingDataset { get; set; }
    }

    // Layer files (.lyr) are a binary format nothing here reads: opening one gives no layer.
    public interface ILayerFile
    {
        void Open(string path);
        ILayer Layer { get; }
    }
    public class LayerFileClass : ILayerFile
    {
        public void Open(string path) { }
        public ILayer Layer => null;
    }
}
