/*
 * Finds the map layer in which a check error should be located. It scans the map's feature layers
 * and returns the first one whose workspace path equals the error's task data file and whose name
 * or feature class alias matches the error's layer name.
 */
using System;
using Valralia.ADF.GIS.CheckerCore.Rules;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 错误定位帮助器
    /// </summary>
    public class LocationHelper
    {
        /// <summary>
        /// 是否查找相关要素错误定位的图层
        /// </summary>
        private static ILayer GetLocateLayer(CheckError checkErr, IMap pMap)
        {
            //先取主要素图层
            IFeatureLayer tmpMainLayer = null;
            IDataset tmpMainDataset = null;
            ILayer pLayer = null;
            // get_Layer indexes only the map's top-level layers, so feature layers nested inside
            // group layers are not examined.
            for (int i = 0; i < pMap.LayerCount; i++)
            {
                pLayer = pMap.get_Layer(i);
                if (pLayer is IFeatureLayer)
                {
                    tmpMainLayer = pLayer as IFeatureLayer;
                    tmpMainDataset = tmpMainLayer as IDataset;
                    // The paths are compared as exact, case-sensitive strings, so the same
                    // workspace written differently does not match.
                    if (tmpMainDataset.Workspace.PathName != checkErr.TaskDataFile)
                    {
                        continue; ////非待查数据库中的内容
                    }
                    // Only the error's layer name is trimmed, and it may equal either the layer's
                    // display name or the feature class alias. The first layer in map order that
                    // matches is returned, and null means none matched.
                    if (checkErr.LayerName.Trim() == pLayer.Name || checkErr.LayerName.Trim() == tmpMainLayer.FeatureClass.AliasName)
                    {
                        return pLayer;
                    }
                }
            }
            return null;
        }

        private static ILayer GetLocateRelLayer(CheckError checkErr, IMap pMap)
        {
            return null;
        }

        /// <summary>
        /// 创建一个空图层
        /// </summary>
        /// <returns></returns>
        private ILayer CreateLayer()
        {
            return null;
        }
    }
}
