/*
 * Declares a RuleBase-derived rule whose only member is an empty parameterless constructor, so its
 * behaviour is whatever RuleBase provides.
 */
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Analyst3DTools;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using Valralia.ADF.MIS.Utility.Log;
using DevExpress.Data;
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    public class LineNoIntersectLayers : RuleBase 
    {
        public LineNoIntersectLayers()
        { 
            
        }
    }
}
