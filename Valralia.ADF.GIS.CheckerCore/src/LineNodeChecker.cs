using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 线层端点检查的公共部分：读取线要素及其首末点，报告进度。
    /// </summary>
    public abstract class LineNodeCheckerBase
    {
        public delegate void ProgressEventHandler(int iValue);

        public event ProgressEventHandler OnProgressCountChange;
        public event ProgressEventHandler OnProgressPositionChange;

        protected readonly IFeatureClass featureClass;

        protected LineNodeCheckerBase(IFeatureClass featureClass)
        {
            this.featureClass = featureClass;
        }

        /// <summary>只检查与该几何相交的要素；为null时检查全部</summary>
        public IGeometry Geometry { get; set; }

        /// <summary>端点重合的容差</summary>
        public double Cluster { get; set; }

        /// <summary>属性过滤条件</summary>
        public string WhereClause { get; set; } = string.Empty;

        protected class LineItem
        {
            public int OID;
            public IPolyline Line;
            public IPoint From;
            public IPoint To;
            public IEnvelope Envelope;
            public object[] Values;
        }

        protected List<LineItem> ReadLines(IList<int> fieldIndexes)
        {
            IQueryFilter filter;
            if (Geometry != null)
            {
                ISpatialFilter spatialFilter = new SpatialFilterClass();
                spatialFilter.Geometry = Geometry;
                spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                filter = spatialFilter;
            }
            else
            {
                filter = new QueryFilterClass();
            }
            filter.WhereClause = WhereClause ?? string.Empty;

            // The count includes features later skipped as empty or non-polyline. The position
            // still advances for them, so it ends at the count.
            int count = featureClass.FeatureCount(filter);
            OnProgressCountChange?.Invoke(count);
            List<LineItem> items = new List<LineItem>();
            IFeatureCursor cursor = featureClass.Search(filter, false);
            {
                IFeature feature;
                int position = 0;
                while ((feature = cursor.NextFeature()) != null)
                {
                    IPolyline line = feature.ShapeCopy as IPolyline;
                    // Features with empty or non-polyline shapes are never checked or reported.
                    if (line != null && !line.IsEmpty)
                    {
                        LineItem item = new LineItem { OID = feature.OID, Line = line, From = line.FromPoint, To = line.ToPoint, Envelope = line.Envelope };
                        // A null index list gives no attribute values, so no attribute comparison
                        // is made.
                        item.Values = new object[fieldIndexes == null ? 0 : fieldIndexes.Count];
                        for (int i = 0; i < item.Values.Length; i++)
                        {
                            item.Values[i] = fieldIndexes[i] < 0 ? null : feature.get_Value(fieldIndexes[i]);
                        }
                        items.Add(item);
                    }
                    OnProgressPositionChange?.Invoke(++position);
                }
            }
            return items;
        }

        protected bool Same(IPoint a, IPoint b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y;
            // Zero or negative Cluster still yields a tiny tolerance, so exactly coincident points
            // count as the same. Distance is planar Euclidean: with Cluster 0.5, points 0.3 apart
            // in X and 0.4 in Y are 0.5 apart and match.
            return Math.Sqrt(dx * dx + dy * dy) <= Math.Max(Cluster, 1e-9);
        }

        /// <summary>点是否在其他线上（容差内）</summary>
        protected bool TouchesOther(IPoint point, LineItem self, List<LineItem> items)
        {
            // Every endpoint is tested against every line, so the cost grows with the square of
            // the line count.
            double tol = Math.Max(Cluster, 1e-9);
            foreach (LineItem other in items)
            {
                // Without this skip, a line's own endpoints would always touch itself.
                if (ReferenceEquals(other, self)) continue;
                IEnvelope env = other.Envelope;
                // The box test rejects far lines before the costlier distance call. The box must
                // be grown by tol, or a point just outside it but within tol of the line would be
                // missed.
                if (point.X < env.XMin - tol || point.X > env.XMax + tol || point.Y < env.YMin - tol || point.Y > env.YMax + tol) continue;
                if (((IProximityOperator)other.Line).ReturnDistance(point) <= tol) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 伪节点检查：两条线仅以端点相接、且没有其他线经过该点（给定检查字段时，两线的这些字段值也相同）。
    /// </summary>
    public class LinePseudos : LineNodeCheckerBase
    {
        private readonly CheckFields checkFields;

        public LinePseudos(IFeatureClass featureClass, CheckFields checkFields) : base(featureClass)
        {
            this.checkFields = checkFields;
        }

        public List<PseudosERROR> PseudosERRORList { get; } = new List<PseudosERROR>();

        public bool GetPseudos()
        {
            try
            {
                PseudosERRORList.Clear();
                List<int> indexes = new List<int>();
                if (checkFields != null && checkFields.Fields != null)
                {
                    foreach (CheckField field in checkFields.Fields)
                    {
                        // FindField gives -1 for a missing name; ReadLines stores null for it.
                        // Index order follows checkFields.Fields, so IsPseudo compares like with
                        // like at each i.
                        indexes.Add(featureClass.FindField(field.Name));
                    }
                }
                List<LineItem> items = ReadLines(indexes);
                string layerName = ((IDataset)featureClass).Name;
                foreach (LineItem item in items)
                {
                    bool fromErr = IsPseudo(item, item.From, items);
                    bool toErr = IsPseudo(item, item.To, items);
                    if (fromErr || toErr)
                    {
                        // There is one entry per line, with a flag for each end.
                        PseudosERRORList.Add(new PseudosERROR { LayerName = layerName, ObjectID = item.OID, FromPoint = item.From, ToPoint = item.To, IsFormPointERROR = fromErr, IsToPointERROR = toErr });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The list was cleared first, so after a failure it holds only entries found
                // before the exception.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }

        private bool IsPseudo(LineItem self, IPoint node, List<LineItem> items)
        {
            LineItem partner = null;
            double tol = Math.Max(Cluster, 1e-9);
            foreach (LineItem other in items)
            {
                if (ReferenceEquals(other, self)) continue;
                IEnvelope env = other.Envelope;
                if (node.X < env.XMin - tol || node.X > env.XMax + tol || node.Y < env.YMin - tol || node.Y > env.YMax + tol) continue;
                if (((IProximityOperator)other.Line).ReturnDistance(node) > tol) continue;
                // 经过该点的另一条线，只允许一条，且必须以端点相接
                if (partner != null) return false;
                partner = other;
            }
            if (partner == null) return false;
            // A partner that passes through the node mid-line has 0 ends there. A partner closed
            // at the node has 2. Neither case is a pseudo node.
            int ends = (Same(partner.From, node) ? 1 : 0) + (Same(partner.To, node) ? 1 : 0);
            if (ends != 1) return false;
            // 本线的两个端点都落在此处（闭合线）时不是伪节点
            if (Same(self.From, node) && Same(self.To, node)) return false;
            for (int i = 0; i < self.Values.Length; i++)
            {
                // Values are compared as strings, so equal text of different types matches. Both
                // lines carry null for a field that was not found, so that field never causes a
                // mismatch.
                if (!Equals(Convert.ToString(self.Values[i]), Convert.ToString(partner.Values[i]))) return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 悬挂点检查：线的端点不与其他任何线相接（容差内），闭合线除外。
    /// </summary>
    public class LineDangles : LineNodeCheckerBase
    {
        public LineDangles(IFeatureClass featureClass) : base(featureClass)
        {
        }

        public List<DanglesERROR> DanglesERRORList { get; } = new List<DanglesERROR>();

        public bool GetDangles()
        {
            try
            {
                DanglesERRORList.Clear();
                List<LineItem> items = ReadLines(null);
                string layerName = ((IDataset)featureClass).Name;
                foreach (LineItem item in items)
                {
                    // Closed lines have no free ends and are skipped.
                    if (Same(item.From, item.To)) continue;
                    bool fromErr = !TouchesOther(item.From, item, items);
                    bool toErr = !TouchesOther(item.To, item, items);
                    if (fromErr || toErr)
                    {
                        DanglesERRORList.Add(new DanglesERROR { LayerName = layerName, ObjectID = item.OID, FromPoint = item.From, ToPoint = item.To, IsFormPointERROR = fromErr, IsToPointERROR = toErr });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return false;
            }
        }
    }

    /// <summary>
    /// 悬挂点错误：线要素及其悬挂的端点。
    /// </summary>
    public class DanglesERROR
    {
        public string LayerName { get; set; }
        public int ObjectID { get; set; }
        public IPoint FromPoint { get; set; }
        public IPoint ToPoint { get; set; }
        public bool IsFormPointERROR { get; set; }
        public bool IsToPointERROR { get; set; }
    }
}
