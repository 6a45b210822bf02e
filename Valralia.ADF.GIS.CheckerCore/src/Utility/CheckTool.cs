/*
 * Declares two delegate types for progress reporting. One passes a status string; the other takes
 * nothing and returns nothing, so it can only signal that something happened.
 */
using System.Windows.Forms;


using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;

using Valralia.ADF.GIS.CheckerCore.Match;
using Valralia.ADF.GIS.OpenDataDialog.Data;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility;
using Valralia.ADF.MIS.DB.Core;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Rules.Common;
using Valralia.ADF.GIS.CheckerCore.Checker;

using Valralia.Data.DBEngine.DAO;
using Valralia.Data.DBEngine.DAS.BaseClasses;
using Valralia.Data.DBEngine.Kernel;
using DevExpress.XtraEditors;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public delegate void SetProcessInfoEventHandle(string info);
    public delegate void SetProcessValueEventHandle();
}
