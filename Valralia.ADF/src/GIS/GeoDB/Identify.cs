using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Catalog;

namespace Valralia.ADF.GIS
{
    /// <summary>Which layers an identify searches.</summary>
    public enum enumIdentifyType
    {
        /// <summary>Every visible feature layer of the map.</summary>
        VisibleLayer = 0,
        /// <summary>Only the chosen layer.</summary>
        CurrentLayer = 1,
    }
}

namespace Valralia.ADF.GIS.GeoDB
{
    /// <summary>A dataset shown by the identify panel.</summary>
    public interface IGwDataset
    {
    }

    /// <summary>One identified feature and the map it was found on.</summary>
    public class GwAeFeatureIdentifyObject
    {
        public IFeature Feature { get; set; }
        public IBasicMap BasicMap { get; set; }
    }

    /// <summary>Finds the features of a map under a point or inside a geometry.</summary>
    public static class GwIdentifyHelper
    {
        /// <summary>The map scheme the identify runs under.</summary>
        public static GwMapScheme CurrentMapScheme { get; set; }

        /// <summary>Identifies the features within <paramref name="tolerance"/> map units of the point.</summary>
        public static void IdentifyMap(IBasicMap map, IPoint point, double tolerance, ILayer layer, enumIdentifyType identifyType, out IArray selected)
        {
            IEnvelope env = new EnvelopeClass();
            env.PutCoords(point.X - tolerance, point.Y - tolerance, point.X + tolerance, point.Y + tolerance);
            env.SpatialReference = point.SpatialReference;
            IdentifyMap(map, env, layer, identifyType, out selected);
        }

        /// <summary>Identifies the features that intersect the geometry: in the chosen layer, or in every visible feature layer.</summary>
        public static void IdentifyMap(IBasicMap map, IGeometry geometry, ILayer layer, enumIdentifyType identifyType, out IArray selected)
        {
            selected = new ArrayClass();
            if (map == null || geometry == null) return;
            List<IFeatureLayer> layers = new List<IFeatureLayer>();
            if (identifyType == enumIdentifyType.CurrentLayer && layer != null) Collect(layer, layers, false);
            else for (int i = 0; i < map.LayerCount; i++) Collect(map.get_Layer(i), layers, true);
            foreach (IFeatureLayer fl in layers)
            {
                if (fl.FeatureClass == null) continue;
                ISpatialFilter filter = new SpatialFilterClass();
                filter.Geometry = geometry;
                filter.GeometryField = fl.FeatureClass.ShapeFieldName;
                filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                IFeatureCursor cursor = fl.FeatureClass.Search(filter, false);
                for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                    selected.Add(new GwAeFeatureIdentifyObject { Feature = f, BasicMap = map });
            }
        }

        private static void Collect(ILayer layer, List<IFeatureLayer> layers, bool visibleOnly)
        {
            if (layer == null || (visibleOnly && !layer.Visible)) return;
            ICompositeLayer group = layer as ICompositeLayer;
            if (group != null)
            {
                for (int i = 0; i < group.Count; i++) Collect(group.get_Layer(i), layers, visibleOnly);
                return;
            }
            IFeatureLayer fl = layer as IFeatureLayer;
            if (fl != null) layers.Add(fl);
        }
    }
}
