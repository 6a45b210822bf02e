/*
 * Computes farmland delimitation and move-in/move-out area statistics for the current check task
 * and stores them as one row in the task's error geodatabase. ExecAreaCount opens each source
 * layer through OpenClass and sums whole layers with SumArea. For each move-in or move-out patch
 * it splits the patch's area by the land parcels it overlaps, using OverlayParcels, keyed by
 * land-use code and slope grade. Derived totals are worked out only after all sums exist, and
 * SaveResult then replaces whatever row was there. CheckIsCount only reads the table to tell
 * whether a result exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 基本农田划定与划入划出面积统计，结果（公顷）存入任务错误库的 GDAreaCountEx 表（每次统计只保留一行）：
    /// 规划调整图斑（GHJBNTTZ，TZLXDM 为 00、01）、实际划定（JBNTBHTB）、保留（划定减划入），
    /// 划入（JBNTHRHC，HRHCLXDM='1'）按所压地类图斑（DLTBGJ）的坡度级 GDPDJ 分为 25 度以下和以上，
    /// 划出（HRHCLXDM='2'）分为耕地（DLBM 011/012/013，按 GDPDJ 0-3、4、5 分级）、建设用地和其他用地。
    /// </summary>
    public class AreaCountEx
    {
        public const string TABLE_NAME = "GDAreaCountEx";

        /// <summary>
        /// This order fixes both the created table's column order and the order of values in the
        /// insert, and every statistic is keyed by these names.
        /// </summary>
        private static readonly string[] Columns = { "GHTB", "SJHDJBNT", "BLJBNT", "HRJBNTXJ", "HRJBNT25L", "HRJBNT25M", "HCJBNTXJ", "HCJBNTGDXJ", "HCJBNTGD15L", "HCJBNTGD1525", "HCJBNTGD25M", "HCJBNTJSYD", "HCJBNTQTYD" };
        private static readonly string[] ArableCodes = { "011", "012", "013" };
        private static readonly string[] ConstructionCodes = { "201", "202", "203", "204", "205", "101", "102", "105", "106", "107", "113", "118" };

        /// <summary>统计并保存；任何失败只记日志</summary>
        public static bool ExecAreaCount()
        {
            try
            {
                CheckTask task = ApplicationUtility.CurrentRuntime.CurrentTask;
                Dictionary<string, double> v = new Dictionary<string, double>();
                // Every column starts at 0 so the += steps below work and a missing layer simply
                // leaves its figures at zero.
                foreach (string c in Columns) v[c] = 0;

                v["GHTB"] = SumArea(OpenClass(task, "GHJBNTTZ"), "\"TZLXDM\"='00' or \"TZLXDM\"='01'");
                v["SJHDJBNT"] = SumArea(OpenClass(task, "JBNTBHTB"), null);
                IFeatureClass hrhc = OpenClass(task, "JBNTHRHC");
                // Falls back to DLTB when DLTBGJ is not found; if neither exists, OverlayParcels
                // yields nothing, so subtotals are still counted but every breakdown stays 0.
                IFeatureClass dltb = OpenClass(task, "DLTBGJ") ?? OpenClass(task, "DLTB");
                if (hrhc != null)
                {
                    // FindField gives -1 when the field is missing; then every type is empty and
                    // all patches are skipped below.
                    int typeIndex = hrhc.FindField("HRHCLXDM");
                    IFeatureCursor cursor = hrhc.Search(null, false);
                    IFeature feature;
                    while ((feature = cursor.NextFeature()) != null)
                    {
                        string type = typeIndex < 0 ? string.Empty : Convert.ToString(feature.get_Value(typeIndex)).Trim();
                        IGeometry shape = feature.ShapeCopy;
                        // Patches with no geometry, or with a type other than "1" (move-in) or "2"
                        // (move-out), add nothing.
                        if (shape == null || shape.IsEmpty || (type != "1" && type != "2")) continue;
                        bool moveIn = type == "1";
                        // The subtotal takes the patch's full area, not the overlaid pieces, so
                        // area outside any parcel still counts here.
                        v[moveIn ? "HRJBNTXJ" : "HCJBNTXJ"] += ((IArea)shape).Area;
                        foreach (KeyValuePair<string, double> part in OverlayParcels(dltb, shape))
                        {
                            // Keys from OverlayParcels are built as "DLBM|GDPDJ", so both parts
                            // are present, though either may be empty.
                            string[] keys = part.Key.Split('|');
                            string dlbm = keys[0], gdpdj = keys[1];
                            if (moveIn)
                            {
                                // Only grade "5" counts as over 25 degrees; every other grade,
                                // including an empty one, goes under 25.
                                v[gdpdj == "5" ? "HRJBNT25M" : "HRJBNT25L"] += part.Value;
                            }
                            else if (Array.IndexOf(ArableCodes, dlbm) >= 0)
                            {
                                v["HCJBNTGDXJ"] += part.Value;
                                // Grade "4" is the 15–25 band and "5" is over 25; anything else,
                                // such as "2" or empty, goes under 15.
                                if (gdpdj == "4") v["HCJBNTGD1525"] += part.Value;
                                else if (gdpdj == "5") v["HCJBNTGD25M"] += part.Value;
                                else v["HCJBNTGD15L"] += part.Value;
                            }
                            else if (Array.IndexOf(ConstructionCodes, dlbm) >= 0)
                            {
                                // Parcels that are neither arable nor construction are not summed
                                // here; they fall into HCJBNTQTYD as a remainder.
                                v["HCJBNTJSYD"] += part.Value;
                            }
                        }
                    }
                }
                // Retained area is delimited minus moved-in, floored at 0: 100 delimited and 120
                // moved in gives 0, not -20.
                v["BLJBNT"] = Math.Max(0, v["SJHDJBNT"] - v["HRJBNTXJ"]);
                // Other land is whatever is left of the move-out subtotal after arable and
                // construction, so it also takes area outside any parcel: 50 − 30 − 15 gives 5.
                v["HCJBNTQTYD"] = Math.Max(0, v["HCJBNTXJ"] - v["HCJBNTGDXJ"] - v["HCJBNTJSYD"]);
                return SaveResult(task, v);
            }
            catch (Exception ex)
            {
                // Any failure, from opening layers to writing the table, ends here and turns into
                // false.
                LogHelper.Error.Append(ex);
                return false;
            }
        }

        /// <summary>GDAreaCountEx 中是否已有统计结果</summary>
        public static bool CheckIsCount()
        {
            IDBHelper db = null;
            try
            {
                // Opens the error personal geodatabase; the finally block closes it on every path
                // once it is open.
                db = Connect(ApplicationUtility.CurrentRuntime.CurrentTask);
                if (!db.TableExists(TABLE_NAME)) return false;
                object count = db.QueryScalar("Select count(0) from " + TABLE_NAME);
                // A missing or DBNull count is treated as no result.
                return count != null && count != DBNull.Value && Convert.ToInt32(count) > 0;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
            finally
            {
                if (db != null) db.DisConnect();
            }
        }

        /// <summary>
        /// Opens a helper on the task's error personal geodatabase; the caller owns the connection
        /// and must call DisConnect.
        /// </summary>
        private static IDBHelper Connect(CheckTask task)
        {
            IDBHelper db = new AccessDBHelper();
            db.DBPath = task.GetErrorPersonalGDB();
            db.connect();
            return db;
        }

        /// <summary>
        /// Returns true once the row is written; failures propagate to ExecAreaCount, which logs
        /// them.
        /// </summary>
        private static bool SaveResult(CheckTask task, Dictionary<string, double> values)
        {
            IDBHelper db = Connect(task);
            try
            {
                if (!db.TableExists(TABLE_NAME))
                {
                    // Joining with " float," and appending " float" gives each statistic a float
                    // column, e.g. "GHTB float,SJHDJBNT float,...".
                    db.DoSQL("Create table " + TABLE_NAME + "(ID integer identity(1,1) primary key,RegionCode varchar(50)," + string.Join(" float,", Columns) + " float)");
                }
                // Clearing first keeps a single row in the table.
                db.DoSQL("Delete from " + TABLE_NAME);
                List<string> numbers = new List<string>();
                // Dividing by 10000 gives hectares, rounded to six places, so 25000 becomes 2.5;
                // invariant culture keeps '.' as the decimal mark in the SQL text.
                foreach (string c in Columns) numbers.Add(Math.Round(values[c] / 10000, 6).ToString(CultureInfo.InvariantCulture));
                // A null code becomes empty, and single quotes are doubled so the value stays
                // inside its SQL literal.
                string region = (Convert.ToString(task.Xzqdm) ?? string.Empty).Replace("'", "''");
                db.DoSQL("Insert into " + TABLE_NAME + "(RegionCode," + string.Join(",", Columns) + ") values('" + region + "'," + string.Join(",", numbers.ToArray()) + ")");
                return true;
            }
            finally
            {
                db.DisConnect();
            }
        }

        /// <summary>任务拓扑库中的图层，没有时取输入数据中的图层；都没有时为null</summary>
        private static IFeatureClass OpenClass(CheckTask task, string name)
        {
            // The topology workspace is tried first so its copy of a layer wins; a workspace that
            // is null or not a feature workspace is skipped.
            foreach (IWorkspace workspace in new IWorkspace[] { task.TopoWorkspace, task.OriginalWorkspace })
            {
                IFeatureWorkspace featureWorkspace = workspace as IFeatureWorkspace;
                if (featureWorkspace == null) continue;
                try
                {
                    IFeatureClass featureClass = featureWorkspace.OpenFeatureClass(name);
                    if (featureClass != null) return featureClass;
                }
                catch
                {
                    // 该工作空间中没有此图层
                }
            }
            return null;
        }

        private static double SumArea(IFeatureClass featureClass, string whereClause)
        {
            if (featureClass == null) return 0;
            IQueryFilter filter = null;
            // With no where clause the filter stays null and every feature is summed.
            if (!string.IsNullOrEmpty(whereClause))
            {
                filter = new QueryFilterClass();
                filter.WhereClause = whereClause;
            }
            double sum = 0;
            IFeatureCursor cursor = featureClass.Search(filter, false);
            IFeature feature;
            while ((feature = cursor.NextFeature()) != null)
            {
                // Shapes that are null or not areas add nothing.
                if (feature.Shape is IArea area) sum += area.Area;
            }
            return sum;
        }

        /// <summary>图斑与各地类图斑相交部分的面积，键为“地类编码|坡度级”</summary>
        private static Dictionary<string, double> OverlayParcels(IFeatureClass parcels, IGeometry shape)
        {
            Dictionary<string, double> parts = new Dictionary<string, double>();
            // Without a parcel layer the result is empty, which leaves the caller's breakdowns at
            // 0.
            if (parcels == null) return parts;
            int dlbmIndex = parcels.FindField("DLBM");
            int gdpdjIndex = parcels.FindField("GDPDJ");
            ISpatialFilter filter = new SpatialFilterClass();
            filter.Geometry = shape;
            // The intersects filter only preselects candidate parcels; the exact shared area comes
            // from the intersection below.
            filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
            IFeatureCursor cursor = parcels.Search(filter, false);
            IFeature parcel;
            while ((parcel = cursor.NextFeature()) != null)
            {
                // Intersecting at dimension 2 keeps only shared area, so parcels that merely touch
                // the patch yield 0 and are skipped.
                IGeometry piece = ((ITopologicalOperator)shape).Intersect(parcel.Shape, esriGeometryDimension.esriGeometry2Dimension);
                double area = piece is IArea a ? a.Area : 0;
                if (area <= 0) continue;
                string key = (dlbmIndex < 0 ? string.Empty : Convert.ToString(parcel.get_Value(dlbmIndex)).Trim()) + "|" +
                             (gdpdjIndex < 0 ? string.Empty : Convert.ToString(parcel.get_Value(gdpdjIndex)).Trim());
                // Pieces with the same code and grade are added together: two "011|2" parcels of
                // 30 and 20 give one entry of 50.
                parts[key] = (parts.ContainsKey(key) ? parts[key] : 0) + area;
            }
            return parts;
        }
    }
}
