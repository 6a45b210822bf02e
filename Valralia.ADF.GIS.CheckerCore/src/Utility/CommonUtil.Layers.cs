/*
 * Collects every feature layer under a composite layer, going depth-first into nested composites
 * and keeping their order.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public partial class CommonUtil
    {
        /// <summary>
        /// 组合图层（如图层组）中的全部要素图层，下级组合图层中的一并列出。
        /// </summary>
        public static List<IFeatureLayer> GetFeatureLayer(ICompositeLayer compositeLayer)
        {
            List<IFeatureLayer> layers = new List<IFeatureLayer>();
            // A null input gives an empty list.
            if (compositeLayer == null)
            {
                return layers;
            }
            for (int i = 0; i < compositeLayer.Count; i++)
            {
                ILayer layer = compositeLayer.get_Layer(i);
                // A feature layer is taken as it is and not descended into, even if it is also
                // composite.
                if (layer is IFeatureLayer featureLayer)
                {
                    layers.Add(featureLayer);
                }
                else if (layer is ICompositeLayer subLayers)
                {
                    layers.AddRange(GetFeatureLayer(subLayers));
                }
            }
            return layers;
        }
    }
}
