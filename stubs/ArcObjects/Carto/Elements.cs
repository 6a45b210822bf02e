// Stand-in for ArcObjects (ESRI.ArcGIS.Carto): graphic elements and element collections (keep geometry, symbol and properties; save and load through IPersistStream; draw nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IElement
    {
        IGeometry Geometry { get; set; }
        void Draw(IScreenDisplay display, object trackCancel);
    }
    public interface IElementProperties
    {
        string Name { get; set; }
        object CustomProperty { get; set; }
    }
    public interface IFillShapeElement { IFillSymbol Symbol { get; set; } }
    public interface ILineElement { ILineSymbol Symbol { get; set; } }
    public interface IMarkerElement { IMarkerSymbol Symbol { get; set; } }
    public interface ITextElement
    {
        ITextSymbol Symbol { get; set; }
        string Text { get; set; }
    }
    public interface IEllipseElement { }

    // Saving and loading elements: the element's class, name and text, then its geometry as
    // the geometry saves itself. Symbols are not kept.
    internal static class ElementStream
    {
        internal static BinaryWriter Writer(IStream s) => new BinaryWriter(s.BaseStream, Encoding.UTF8, true);
        internal static BinaryReader Reader(IStream s) => new BinaryReader(s.BaseStream, Encoding.UTF8, true);
        internal static void WriteElement(IStream s, IElement e)
        {
            using (var w = Writer(s)) w.Write(e.GetType().FullName);
            ((IPersistStream)e).Save(s, 0);
        }
        internal static IElement ReadElement(IStream s)
        {
            string type;
            using (var r = Reader(s)) type = r.ReadString();
            var e = (IElement)Activator.CreateInstance(typeof(ElementStream).Assembly.GetType(type, true));
            ((IPersistStream)e).Load(s);
            return e;
        }
    }

    // State shared by every element coclass.
    public abstract class ElementBase : IElement, IElementProperties, IClone, IPersistStream
    {
        protected virtual string Extra { get => ""; set { } }
        public void Save(IStream pstm, int fClearDirty)
        {
            bool hasGeometry = geometry is IPersistStream;
            using (var w = ElementStream.Writer(pstm))
            {
                w.Write(Name ?? ""); w.Write(Extra ?? "");
                w.Write(hasGeometry ? geometry.GetType().FullName : "");
            }
            if (hasGeometry) ((IPersistStream)geometry).Save(pstm, 0);
        }
        public void Load(IStream pstm)
        {
            string geometryType;
            using (var r = ElementStream.Reader(pstm))
            {
                Name = r.ReadString(); Extra = r.ReadString();
                geometryType = r.ReadString();
            }
            if (geometryType.Length == 0) { geometry = null; return; }
            var g = (IGeometry)Activator.CreateInstance(typeof(IGeometry).Assembly.GetType(geometryType, true));
            ((IPersistStream)g).Load(pstm);
            geometry = g;
        }

        private IGeometry geometry;
        public virtual IGeometry Geometry { get => geometry; set => geometry = value; }
        public void Draw(IScreenDisplay display, object trackCancel) { }
        public string Name { get; set; } = "";
        public object CustomProperty { get; set; }
        public IClone Clone() => (IClone)MemberwiseClone();
        /// <summary>
        /// Equality here is reference identity only, unlike IClone.IsEqual in ArcObjects, which
        /// compares the elements' properties, so a clone never equals its source in this stub.
        /// </summary>
        public bool IsEqual(IClone other) => ReferenceEquals(this, other);
    }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("8D4D3A41-4C7B-4A7D-8C6B-1E2A5C9B7D01"), System.Runtime.InteropServices.CoClass(typeof(MarkerElementClass))]
    public interface MarkerElement : IMarkerElement, IElement, IElementProperties { }
    public class MarkerElementClass : ElementBase, MarkerElement
    {
        public IMarkerSymbol Symbol { get; set; } = new SimpleMarkerSymbolClass();
    }

    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("8D4D3A41-4C7B-4A7D-8C6B-1E2A5C9B7D02"), System.Runtime.InteropServices.CoClass(typeof(LineElementClass))]
    public interface LineElement : ILineElement, IElement, IElementProperties { }
    public class LineElementClass : ElementBase, LineElement
    {
        public ILineSymbol Symbol { get; set; } = new SimpleLineSymbolClass();
    }

    public abstract class FillShapeElementBase : ElementBase, IFillShapeElement
    {
        public IFillSymbol Symbol { get; set; } = new SimpleFillSymbolClass();
    }
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("8D4D3A41-4C7B-4A7D-8C6B-1E2A5C9B7D03"), System.Runtime.InteropServices.CoClass(typeof(PolygonElementClass))]
    public interface PolygonElement : IFillShapeElement, IElement, IElementProperties { }
    public class PolygonElementClass : FillShapeElementBase, PolygonElement { }
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("8D4D3A41-4C7B-4A7D-8C6B-1E2A5C9B7D04"), System.Runtime.InteropServices.CoClass(typeof(RectangleElementClass))]
    public interface RectangleElement : IFillShapeElement, IElement, IElementProperties { }
    public class RectangleElementClass : FillShapeElementBase, RectangleElement { }
    public class CircleElementClass : FillShapeElementBase { }
    public class EllipseElementClass : FillShapeElementBase, IEllipseElement { }

    public class TextElementClass : ElementBase, ITextElement
    {
        public ITextSymbol Symbol { get; set; } = new TextSymbolClass();
        public string Text { get; set; } = "";
        protected override string Extra { get => Text; set => Text = value; }
    }
    public class BmpPictureElementClass : ElementBase { }

    public interface IElementCollection
    {
        int Count { get; }
        void QueryItem(int index, out IElement element, out int reserved);
    }
    public interface IElementCollection2
    {
        int Count { get; }
        void Add(IElement element, int linkedFeatureID, int classID, esriAnnotationStatus status);
        void QueryItem(int index, out IElement element, out int linkedFeatureID, out int classID, out esriAnnotationStatus status);
    }
    public class ElementCollectionClass : IElementCollection, IElementCollection2, IPersistStream
    {
        public void Save(IStream pstm, int fClearDirty)
        {
            using (var w = ElementStream.Writer(pstm)) w.Write(items.Count);
            foreach (var i in items)
            {
                using (var w = ElementStream.Writer(pstm)) { w.Write(i.Feature); w.Write(i.Class); w.Write((int)i.Status); }
                ElementStream.WriteElement(pstm, i.Element);
            }
        }
        public void Load(IStream pstm)
        {
            items.Clear();
            int n;
            using (var r = ElementStream.Reader(pstm)) n = r.ReadInt32();
            for (int k = 0; k < n; k++)
            {
                var i = new Item();
                using (var r = ElementStream.Reader(pstm)) { i.Feature = r.ReadInt32(); i.Class = r.ReadInt32(); i.Status = (esriAnnotationStatus)r.ReadInt32(); }
                i.Element = ElementStream.ReadElement(pstm);
                items.Add(i);
            }
        }
        private class Item { public IElement Element; public int Feature; public int Class; public esriAnnotationStatus Status; }
        private readonly List<Item> items = new List<Item>();
        public int Count => items.Count;
        public void QueryItem(int index, out IElement element, out int reserved) { element = items[index].Element; reserved = items[index].Feature; }
        public void Add(IElement element, int linkedFeatureID, int classID, esriAnnotationStatus status)
        {
            items.Add(new Item { Element = element, Feature = linkedFeatureID, Class = classID, Status = status });
        }
        public void QueryItem(int index, out IElement element, out int linkedFeatureID, out int classID, out esriAnnotationStatus status)
        {
            var i = items[index];
            element = i.Element; linkedFeatureID = i.Feature; classID = i.Class; status = i.Status;
        }
    }
}
