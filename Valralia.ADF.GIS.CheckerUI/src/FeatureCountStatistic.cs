/*
 * Counts the features in a personal geodatabase by geometry kind. CalcFeatureCount opens the
 * database at a given path and gets every feature class from GetFeatureClassesOfPersonalGeoDB. It
 * adds each class's feature count to one of four public counters: point, line, polygon or
 * annotation. GetTotalFeatureCount then sums these counters. The counters are set to zero only in
 * the constructor, so calling CalcFeatureCount again adds onto earlier totals.
 */
using System.Collections;
using Valralia.ADF.GIS.CheckerCore;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.DevExpressEx;

using ESRI.ArcGIS.ADF;
namespace Valralia.ADF.GIS.CheckerUI
{
    public class FeatureCountStatistic
    {
        /// <summary>
        /// Stores the given path and starts all four counters at zero.
        /// </summary>
        public FeatureCountStatistic(string path)
        {
            rootpath = path;

            LineTypeFeatureCount = 0;
            PointTypeFeatureCount = 0;
            PolygonTypeFeatureCount = 0;
            AnnotationFeatureCount = 0;

        }

        /// <summary>
        /// 获取工作空间中的要素类
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <returns></returns>
        public ArrayList  GetFeatureClassesOfPersonalGeoDB(IWorkspace pWorkspace)
        {
            // A null workspace gives an empty list instead of throwing.
            ArrayList list = new ArrayList();
            if (pWorkspace == null)
            {
                return list;
            }

            IFeatureClassContainer pFTContainer;
            int i = 0;
            IDataset pDataset;
            IEnumDataset pEnumDataset;
            IFeatureClass pFT = null;

            // First pass: feature classes held inside feature datasets, read one by one through
            // each dataset's class container by index.
            pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureDataset);
            pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                pFTContainer = (IFeatureClassContainer)pDataset;
                for (i = 0; i < pFTContainer.ClassCount; i++)
                {
                    pFT = pFTContainer.get_Class(i);
                    IDataset pFtDataset = (IDataset)pFT;
                    list.Add(pFT);


                }
                pDataset = pEnumDataset.Next();
            }

            // The enumerator is released before the variable is reused for the second pass.
            if (System.Runtime.InteropServices.Marshal.IsComObject(pEnumDataset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pEnumDataset);


            //独立的要素类
            pEnumDataset = pWorkspace.get_Datasets(esriDatasetType.esriDTFeatureClass);
            // Second pass: standalone feature classes at the workspace root, added after all
            // classes from feature datasets.
            pDataset = pEnumDataset.Next();
            while (pDataset != null)
            {
                pFT = (IFeatureClass)pDataset;

                list.Add(pFT);

                pDataset = pEnumDataset.Next();
            }

            if (System.Runtime.InteropServices.Marshal.IsComObject(pEnumDataset)) System.Runtime.InteropServices.Marshal.ReleaseComObject(pEnumDataset);

            return list;
        }
        /// <summary>
        /// 获取要素类名称
        /// </summary>
        /// <param name="pFeatureClass"></param>
        /// <returns></returns>
        public string GetFeatureClassName(IFeatureClass pFeatureClass)
        {
            if (pFeatureClass == null)
            {
                // A null class gives an empty name instead of throwing.
                return "";
            }

            IDataset pDataset = (IDataset)pFeatureClass;
            return pDataset.Name;
        }


        public bool  CalcFeatureCount(string DataPath)
        {
            // If opening fails, a message dialog is shown and false is returned, and no counter
            // changes.
            IFeatureWorkspace pFWorkspace = DataTransferManger.OpenPersonalGDBWorkSpace(DataPath) as IFeatureWorkspace;
            if (pFWorkspace == null)
            {
                DevMessageUtil.ShowMessageDialog("数据不存在!");
                return false;
            }

            ArrayList list = this.GetFeatureClassesOfPersonalGeoDB((IWorkspace)pFWorkspace);
            IFeatureClass pFc = null;
            IQueryFilter pQueryFilter = new QueryFilterClass();
            string WhereString = string.Empty;
            int FeatcCount = 0;

            for (int i = 0; i < list.Count; i++)
            {
                pFc = (IFeatureClass)list[i];
                string p_InstanceName = (pFc as IDataset).Name;

                if (pFc != null)
                {
                    esriGeometryType CurType = pFc.ShapeType;
                    esriFeatureType FeatureType = pFc.FeatureType;



                    // A null filter counts every feature in the class.
                    FeatcCount = pFc.FeatureCount(null);
                    // Annotation is checked before geometry type, so an annotation class adds only
                    // to AnnotationFeatureCount, whatever its shape type.
                    if (FeatureType == esriFeatureType.esriFTAnnotation)
                    {
                        AnnotationFeatureCount += FeatcCount;
                    }
                    else
                    {
                        switch (CurType)
                        {
                            // Multipoint classes fall through and are counted as points.
                            case esriGeometryType.esriGeometryMultipoint: 				
                            case esriGeometryType.esriGeometryPoint: 
                                PointTypeFeatureCount += FeatcCount;
                                break;
                            case esriGeometryType.esriGeometryPolyline: 
                                LineTypeFeatureCount += FeatcCount;
                                break;
                            case esriGeometryType.esriGeometryPolygon: 
                                PolygonTypeFeatureCount += FeatcCount;
                                break;
                            // Any other geometry type adds to no counter, so it is also left out
                            // of GetTotalFeatureCount.
                            default:
                                break;

                        }

                    }



                    // Each class is released once counted, so the objects in the list are no
                    // longer usable after this loop.
                    ComReleaser.ReleaseCOMObject(pFc);
                    pFc = null;
                }
            }

            ComReleaser.ReleaseCOMObject(pFWorkspace);
            pFWorkspace = null;

            return true;

        }


        public int GetTotalFeatureCount()
        {
            // For example, 10 point, 5 line, 4 polygon and 1 annotation features give 20.
            int TotalCount = PointTypeFeatureCount + LineTypeFeatureCount + PolygonTypeFeatureCount + AnnotationFeatureCount;
            return TotalCount;
        }


        /// <summary>
        /// Running totals filled by CalcFeatureCount. They are public, so outside code can also
        /// change them.
        /// </summary>
        public int LineTypeFeatureCount;
        public int PointTypeFeatureCount;
        public int PolygonTypeFeatureCount;
        public int AnnotationFeatureCount;

        public string rootpath = "";

       
    }
}
