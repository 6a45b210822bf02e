/*
 * Copies features from one feature class into another through a buffered insert cursor, attributes
 * first and then geometry. CopyFeatures searches the source with the filter, creates a new buffer
 * for each source feature, has CopyFeature fill it, inserts it, and flushes every FlushCount
 * inserts and once at the end. CopyFeature passes attribute work to CopyFeatureAttribute, which
 * either walks only the map's target names or walks every editable target field, resolving source
 * names through the map and falling back to the same name. Per-field errors are logged and
 * skipped, while an error anywhere in a batch copy returns -1. CanCopyFeature compares feature and
 * shape types, and the copy methods do not call it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// specified for Shapefile Copy
    /// </summary>
    public class CopyOp
    {
        /// <summary>
        /// Static and shared by every call, so changing it affects all later copies. With 2000 and
        /// 4500 copied features, flushes happen after inserts 2000 and 4000, and the final flush
        /// writes the last 500. A value of 0 makes the modulo throw, so the copy returns -1.
        /// </summary>
        public static int FlushCount = 2000;
        /// <summary>
        /// Same as the overload below with fieldInMapOnly false. Returns the number of inserted
        /// features, or -1 if anything throws, in which case the count so far is not reported.
        /// </summary>
        public static int CopyFeatures(IFeatureClass pSrcFC, IFeatureClass pTarFC, IQueryFilter pFilter, FieldNameMap map)
        {
            try
            {
                int iRes = 0;
                // Passing true requests a buffered insert cursor, so rows can be held until Flush;
                // that is why flushing is done periodically and after the loop.
                IFeatureCursor cursor = pTarFC.Insert(true);
                IFeatureBuffer pFeatureBuffer = null;
                IFeatureCursor pFeatureCursor = pSrcFC.Search(pFilter, false);
                IFeature pSrcFeature = null;

                while ((pSrcFeature = pFeatureCursor.NextFeature()) != null)
                {
                    // A fresh buffer per feature keeps values from one feature from carrying over
                    // into the next.
                    pFeatureBuffer = pTarFC.CreateFeatureBuffer();
                    // A feature is skipped and not counted when CopyFeature returns false, which
                    // happens when its geometry cannot be assigned.
                    if (CopyFeature(pSrcFeature, pFeatureBuffer, map, false))
                    {
                        cursor.InsertFeature(pFeatureBuffer);
                        ++iRes;

                        if (((iRes) % FlushCount) == 0)
                        {
                            cursor.Flush();
                        }
                    }
                }
                // Writes whatever remains after the last multiple of FlushCount; without it, those
                // rows could stay in the buffer.
                cursor.Flush();
                ComReleaser.ReleaseCOMObject(cursor);
                ComReleaser.ReleaseCOMObject(pFeatureCursor);
                pFeatureCursor = null;
                cursor = null;
                return iRes;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg(ex.Message);
                return -1;
            }
        }

        public static int CopyFeatures(IFeatureClass pSrcFC, IFeatureClass pTarFC, IQueryFilter pFilter, FieldNameMap map, bool fieldInMapOnly)
        {
            try
            {
                int iRes = 0;
                IFeatureCursor cursor = pTarFC.Insert(true);
                IFeatureBuffer pFeatureBuffer = null;
                IFeatureCursor pFeatureCursor = pSrcFC.Search(pFilter, false);
                IFeature pSrcFeature = null;

                while ((pSrcFeature = pFeatureCursor.NextFeature()) != null)
                {
                    pFeatureBuffer = pTarFC.CreateFeatureBuffer();
                    if (CopyFeature(pSrcFeature, pFeatureBuffer, map, fieldInMapOnly))
                    {
                        cursor.InsertFeature(pFeatureBuffer);
                        ++iRes;

                        if (((iRes) % FlushCount) == 0)
                        {
                            cursor.Flush();
                        }
                    }
                }
                cursor.Flush();
                ComReleaser.ReleaseCOMObject(cursor);
                ComReleaser.ReleaseCOMObject(pFeatureCursor);
                pFeatureCursor = null;
                cursor = null;
                return iRes;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Returns false for a null source or a failed geometry assignment. The result of
        /// CopyFeatureAttribute is not checked, so the return value reflects only the geometry
        /// step.
        /// </summary>
        public static bool CopyFeature(IFeature pSrcFeature, IFeatureBuffer pTargetFeature, FieldNameMap map, bool FieldInMapOnly)
        {
            if (pSrcFeature == null)
            {
                return false;
            }

            CopyFeatureAttribute(pSrcFeature, pTargetFeature, map, FieldInMapOnly);
            try
            {
                // ShapeCopy hands the target its own copy of the geometry rather than the source
                // feature's shape object.
                pTargetFeature.Shape = pSrcFeature.ShapeCopy;
                return true;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg(ex.Message);
                return false;
            }

        }
        /// <summary>
        /// 拷贝要素属性，要素格式若不一致只考虑同名字段的拷贝，默认target可以任意改变
        /// </summary>
        public static bool CopyFeatureAttribute(IFeature pSrcFeature, IFeatureBuffer pTargetFeature, FieldNameMap map, bool FieldInMapOnly)
        {
            if (pSrcFeature == null)
            {
                return false;
            }

            try
            {
                IFields tFields = pTargetFeature.Fields;//目标要素类的字段集合
                IFields sFields = pSrcFeature.Fields;

                IField nField = null;
                int iSCount = -1;
                int iTCount = -1;

                if (FieldInMapOnly)
                {
                    // Map-only mode has nothing to copy without entries; it returns false and
                    // leaves the buffer's attributes untouched.
                    if (map == null || map.Count == 0)
                    {
                        return false;
                    }

                    // TargetNames returns null for an empty map, which the check above rules out
                    // here.
                    List<string> names = map.TargetNames;
                    string target = string.Empty, source = string.Empty;
                    for (int i = 0; i < names.Count; i++)
                    {
                        target = names[i];
                        source = map.GetSourceName(target);

                        // Names missing from either the target or the source are skipped silently.
                        iTCount = tFields.FindField(target);
                        if (iTCount == -1)
                        {
                            continue;
                        }

                        iSCount = sFields.FindField(source);
                        if (iSCount == -1)
                        {
                            continue;
                        }

                        try
                        {
                            // A failure on one field, such as a type mismatch, is logged and the
                            // loop goes on with the next name.
                            pTargetFeature.set_Value(iTCount, pSrcFeature.get_Value(iSCount));
                        }
                        catch (System.Exception ex)
                        {
                            Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg(ex.Message);
                        }
                    }
                }
                else
                {
                    string tName = null;
                    int iTFieldCount = tFields.FieldCount;
                    for (int i = 0; i < iTFieldCount; i++)
                    {
                        nField = tFields.get_Field(i);

                        // Geometry is set separately by CopyFeature; OID, raster, blob and
                        // non-editable fields are never copied.
                        if (!nField.Editable || nField.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeRaster
                           || nField.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeOID
                           || nField.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeGeometry
                           || nField.Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeBlob)
                        {
                            continue;
                        }

                        tName = nField.Name;
                        // A mapped target field reads its mapped source name. For example, with
                        // the entry NAME to XM, target NAME reads source XM, while unmapped fields
                        // match by identical name.
                        if (map != null && map.Contains(tName))
                        {
                            tName = map.GetSourceName(tName);
                        }
                        //从源数据表类中，查找Field
                        iSCount = sFields.FindField(tName);
                        if (iSCount == -1)
                        {
                            continue;
                        }

                        try
                        {
                            // The loop walks target fields, so the target index i is used
                            // directly.
                            pTargetFeature.set_Value(i, pSrcFeature.get_Value(iSCount));
                        }
                        catch (System.Exception ex)
                        {
                            Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg(ex.Message);
                        }
                    }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when both classes are non-null and share both feature type and shape
        /// type; fields are not compared.
        /// </summary>
        public static bool CanCopyFeature(IFeatureClass pSrcFeatureClass, IFeatureClass pTargetFeatureClass)
        {
            if ((pSrcFeatureClass == null) || (pTargetFeatureClass == null))
            {
                return false;
            }
            if (pSrcFeatureClass.FeatureType != pTargetFeatureClass.FeatureType)
            {
                return false;
            }
            if (pSrcFeatureClass.ShapeType != pTargetFeatureClass.ShapeType)
            {
                return false;
            }

            return true;
        }
    }
}
