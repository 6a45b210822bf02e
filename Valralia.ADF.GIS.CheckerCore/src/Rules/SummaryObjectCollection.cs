/*
 * Groups features by identical attribute values and tests whether each group's lines join up.
 * SummaryObjectCollection.Add puts each OID into the first SummaryObject whose stored values equal
 * the incoming ones, or starts a new group. GetErrors then fetches each group's features, unions
 * their shapes and keeps the groups whose union has several parts that IsConnected cannot link
 * together. MatchObject is a separate counter that tallies how often each value list occurs.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 属性值匹配统计
    /// </summary>
    internal class MatchObject
    {
        /// <summary>
        /// Each stored list holds the compared values followed by one extra element, the occurrence
        /// count.
        /// </summary>
        private IList<IList<object>> Values = new List<IList<object>>();

        /// <summary>
        /// Compares only the first value.Count elements, so the trailing count in a stored list is
        /// never compared. On a match the count goes up by one; otherwise a 1 is appended to the
        /// incoming list itself and that list is stored, so the caller's list is changed.
        /// </summary>
        public void AddValue(IList<object> value)
        {
            bool isMatch;
            foreach (IList<object> existValue in Values)
            {
                isMatch = true;
                for (int i = 0; i < value.Count; i++)
                {
                    if (!value[i].Equals(existValue[i]))
                    {
                        isMatch = false;
                    }
                }
                if (isMatch)
                {
                    // The count is stored back as a double: a list added as [a, b, 1] becomes [a,
                    // b, 2.0] on its first repeat.
                    existValue[existValue.Count - 1] = Convert.ToDouble(existValue[existValue.Count - 1]) + 1d;
                    return;
                }
            }
            value.Add(1);
            Values.Add(value);
        }

        public IList<IList<object>> getErrors()
        {
            IList<IList<object>> errors = new List<IList<object>>();
            foreach (IList<object> value in Values)
            {
                // Returns the lists seen more than once, each with its count still as the last
                // element.
                if (Convert.ToInt32(value[value.Count - 1]) > 1)
                {
                    errors.Add(value);
                }
            }
            return errors;
        }
    }

    /// <summary>
    /// 相同属性值的要素集合
    /// </summary>
    internal class SummaryObject
    {
        /// <summary>
        /// The group's field values, set once by SetValue; OIDs and Count grow as matching features
        /// are added.
        /// </summary>
        private IList<object> Values;
        public IList<int> OIDs;
        public int Count;
        public ErrorLocation errorLocation;
        public List<int> errOids;

        /// <summary>
        /// An index out of range returns null instead of throwing.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (index > -1 && index < Values.Count)
                {
                    return Values[index];
                }
                return null;
            }
        }

        public SummaryObject()
        {
            Values = new List<object>();
            OIDs = new List<int>();
            errorLocation = new ErrorLocation();
            errOids = new List<int>();
        }

        /// <summary>
        /// Compares position by position with Equals over the incoming list's length; on a match it
        /// also records the OID and increments Count, so a true result means the feature has
        /// already been added.
        /// </summary>
        public bool IsEqual(IList<object> values, int OID)
        {
            for (int i = 0; i < values.Count; i++)
            {
                if (!values[i].Equals(Values[i]))
                {
                    return false;
                }
            }
            OIDs.Add(OID);
            Count++;
            return true;
        }

        /// <summary>
        /// Starts a group from its first feature, copying the values into this object's own list.
        /// </summary>
        public void SetValue(IList<object> values, int OID)
        {
            for (int i = 0; i < values.Count; i++)
            {
                Values.Add(values[i]);
            }
            OIDs.Add(OID);
            Count = 1;
        }

        /// <summary>
        /// OIDs 5 and 12 give "5,12"; a group with no OIDs gives an empty string.
        /// </summary>
        public string getOIDString()
        {
            string oids = string.Empty;
            foreach (int oid in OIDs)
            {
                oids = oids + oid.ToString() + ",";
            }
            return oids.Trim(',');
        }
    }

    internal class SummaryObjectCollection
    {
        public IList<SummaryObject> SummaryObjects;

        public SummaryObjectCollection()
        {
            SummaryObjects = new List<SummaryObject>();
        }

        /// <summary>
        /// Groups are tried in creation order and the first match takes the feature; IsEqual adds
        /// the OID itself, so Add returns at once. Features with values (x,1), (y,2), (x,1) form
        /// two groups, and the first holds two OIDs.
        /// </summary>
        public void Add(IList<object> values, int OID)
        {
            foreach (SummaryObject summaryObject in SummaryObjects)
            {
                if (summaryObject.IsEqual(values, OID))
                {
                    return;
                }
            }
            SummaryObject newObject = new SummaryObject();
            newObject.SetValue(values, OID);
            SummaryObjects.Add(newObject);
        }

        /// <summary>
        /// 获取合并后不连通的要素组
        /// </summary>
        /// <param name="featureClass"></param>
        /// <returns></returns>
        public IList<SummaryObject> GetErrors(IFeatureClass featureClass)
        {
            IList<SummaryObject> errorObjects = new List<SummaryObject>();
            foreach (SummaryObject summaryObject in SummaryObjects)
            {
                // GetFeatures takes an int array, so the group's OIDs are copied out of the list.
                int[] oids = new int[summaryObject.OIDs.Count];
                for (int i = 0; i < oids.Length; i++)
                {
                    oids[i] = summaryObject.OIDs[i];
                }
                IFeatureCursor featureCursor = featureClass.GetFeatures(oids, false);
                IFeature feature = featureCursor.NextFeature();
                // The first feature's shape starts the union, and each further shape is merged
                // into it one at a time.
                IGeometry unionGeometry = feature.ShapeCopy;
                IGeometryCollection geometryCollection = null;
                while ((feature = featureCursor.NextFeature()) != null)
                {
                    unionGeometry = (unionGeometry as ITopologicalOperator).Union(feature.ShapeCopy);
                }
                ComReleaser.ReleaseCOMObject(featureCursor);
                geometryCollection = unionGeometry as IGeometryCollection;
                // More than one part, with parts that do not all touch, means the group's lines are not one connected piece. For
                // example, two lines with no contact give two paths and four location points.
                if (geometryCollection.GeometryCount > 1 && !IsConnected(geometryCollection, unionGeometry.SpatialReference))
                {
                    // Each part is read as a path and both of its end points are recorded, so the
                    // location list has two entries per part.
                    IPath path = null;
                    summaryObject.errorLocation.LocationPoints = new List<string>();
                    for (int i = 0; i < geometryCollection.GeometryCount; i++)
                    {
                        path = geometryCollection.get_Geometry(i) as IPath;
                        summaryObject.errorLocation.LocationPoints.Add(string.Format("{0},{1}", path.FromPoint.X, path.FromPoint.Y));
                        summaryObject.errorLocation.LocationPoints.Add(string.Format("{0},{1}", path.ToPoint.X, path.ToPoint.Y));
                    }
                    errorObjects.Add(summaryObject);
                }
            }
            return errorObjects;
        }

        /// <summary>
        /// Copies each part into its own polyline with the given spatial reference, so the parts
        /// can be tested against each other with Disjoint.
        /// </summary>
        private static bool IsConnected(IGeometryCollection parts, ISpatialReference spatialReference)
        {
            int count = parts.GeometryCount;
            IRelationalOperator[] lines = new IRelationalOperator[count];
            object missing = Type.Missing;
            for (int i = 0; i < count; i++)
            {
                IGeometryCollection line = new PolylineClass();
                (line as IGeometry).SpatialReference = spatialReference;
                line.AddGeometry((parts.get_Geometry(i) as IClone).Clone() as IGeometry, ref missing, ref missing);
                lines[i] = line as IRelationalOperator;
            }
            // Spreads reachability from part 0: each pass marks any unreached part that touches or
            // overlaps a reached one, and passes repeat until one adds nothing. With parts A, B
            // and C where only A–C and C–B touch, the first pass marks C, the second marks B, and
            // the result is true.
            bool[] reached = new bool[count];
            reached[0] = true;
            bool grew = true;
            while (grew)
            {
                grew = false;
                for (int i = 0; i < count; i++)
                {
                    if (reached[i])
                    {
                        continue;
                    }
                    for (int j = 0; j < count; j++)
                    {
                        if (reached[j] && !lines[i].Disjoint(lines[j] as IGeometry))
                        {
                            reached[i] = true;
                            grew = true;
                            break;
                        }
                    }
                }
            }
            // Any part that was never reached means the group splits into separate pieces.
            foreach (bool r in reached)
            {
                if (!r)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
