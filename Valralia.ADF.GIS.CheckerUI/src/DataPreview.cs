/*
 * Opens a catalog item, given as a full path plus an EnumCatalogDataType, either as an ITable for
 * attribute preview or as an IArray of ILayer objects for map preview. Both public methods split
 * the path into the item name and its parent and grandparent directories. They pick the workspace
 * kind from the data type, open that workspace through a fresh SpatialDataOperater and look the
 * item up by name. Geodatabase types accept the item either directly under its .mdb, .gdb or .sde
 * container or one folder deeper. Exceptions never leave either method: GetTable logs them,
 * GetLayer shows a message box, and each returns what it had built so far.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using System.IO;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataSourcesFile;
using System.Windows.Forms;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Controls;
using Valralia.ADF.MIS.Utility.Log;
using DevExpress.Utils;
using ESRI.ArcGIS.GlobeCore;
using Valralia.ADF.GIS.GeoDB.GeoGlobe;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Has only static members, so it is used without an instance. The static fields below are
    /// shared by every caller and are overwritten by each call to GetTable or GetLayer.
    /// </summary>
    public class DataPreview
    {
        /// <summary>
        /// Path passed to the latest GetTable call; it is written before any work starts, so it is
        /// set even when opening fails.
        /// </summary>
        private static string OldFileNameTable;
        /// <summary>
        /// Path passed to the latest GetLayer call, written at the start of that call whatever its
        /// outcome.
        /// </summary>
        private static string OldFileNameLayer;
        /// <summary>
        /// Data type passed to the latest GetTable call, paired with OldFileNameTable.
        /// </summary>
        private static EnumCatalogDataType OldDataTypeTable;
        /// <summary>
        /// Data type passed to the latest GetLayer call, paired with OldFileNameLayer.
        /// </summary>
        private static EnumCatalogDataType OldDataTypeLayer;
        /// <summary>
        /// Result of the latest GetTable call, which is null when no case matched or the open
        /// failed before a table was assigned.
        /// </summary>
        private static ITable OldTable;
        /// <summary>
        /// Array returned by the latest GetLayer call; it is the same instance handed to that
        /// caller, not a separate copy.
        /// </summary>
        private static IArray OldArrayLayer;

        /// <summary>
        /// Helper that opens workspaces and finds datasets in them; both methods replace it with a
        /// new instance at the start of each call.
        /// </summary>
        private static SpatialDataOperater SpaDtOper;
        /// <summary>
        /// Returns the item as an ITable. Feature classes are cast directly, raster items are
        /// wrapped in a raster layer that is then cast, raster catalogs are wrapped in a catalog
        /// layer, and plain tables are opened by name. It returns null for a data type with no case
        /// here, such as CADDrawing or TinDataset, and it also returns null when opening throws
        /// before pTable was set.
        /// </summary>
        public static ITable GetTable(string FileFullName, EnumCatalogDataType DataType)
        {
            SpaDtOper = new SpatialDataOperater();
            OldFileNameTable = FileFullName;
            OldDataTypeTable = DataType;
            ITable pTable = null;
            ILayer pLayer = null;
            IFeatureClass pFC = null;
            IWorkspace pWs = null;
            IRasterWorkspace pRasterWS = null;
            IRasterBand pRasterBand = null;
            IRasterLayer pRstLayer = null;
            IGdbRasterCatalogLayer pRstCatLyr = null;
            IRasterDataset pRasterDT = null;
            IFeatureWorkspace pFeatureWS = null;
            IWorkspaceName pWsName = null;

            // Splits the path into three parts, for example "D:\data\city.gdb\Transport\Roads"
            // gives strFile "Roads", strDir1 "D:\data\city.gdb\Transport" and strDir2
            // "D:\data\city.gdb". Each case below picks whichever of these it needs as the
            // workspace, container or item name.
            string strFile = Path.GetFileName(FileFullName);
            string strDir1 = Path.GetDirectoryName(FileFullName);
            string strDir2 = Path.GetDirectoryName(strDir1);
            try
            {
                // A data type without a case falls through the switch untouched, so pTable stays
                // null and no workspace is opened.
                switch (DataType)
                {
                    //{要素}
                    case EnumCatalogDataType.CADMutiPatchFeatureClass:
                    // CAD feature classes live inside a drawing file, so the path has the form
                    // folder\drawing\class. The workspace is the folder (strDir2), the dataset is
                    // the drawing's name (the last part of strDir1) and the class is strFile.
                    case EnumCatalogDataType.CADPointFeatureClass:
                    case EnumCatalogDataType.CADPolygonFeatureClass:
                    case EnumCatalogDataType.CADPolylineFeatureClass:
                        pWs = SpaDtOper.OpenCADWorkspace(strDir2);
                        // For "D:\cad\site.dwg\Polyline" this looks up class "Polyline" in drawing
                        // "site.dwg" within the workspace opened at "D:\cad".
                        pFC = SpaDtOper.GetFeatureClass(pWs, Path.GetFileName(strDir1), strFile);
                        if (pFC != null)
                        {
                            // A feature class is also a table, so the cast hands back the class
                            // itself with no layer wrapped around it. When GetFeatureClass returns
                            // null, pTable simply stays null.
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;
                    // Annotation classes from a drawing are opened exactly like the other CAD
                    // feature classes; only GetLayer treats them differently.
                    case EnumCatalogDataType.CADAnnotationFeatureClass:
                        pWs = SpaDtOper.OpenCADWorkspace(strDir2);
                        pFC = SpaDtOper.GetFeatureClass(pWs, Path.GetFileName(strDir1), strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;
                    case EnumCatalogDataType.PGDBFeatureClass:
                        // The .mdb container is searched for first at the parent and then at the
                        // grandparent, so a class directly in the database and one inside a
                        // feature dataset both resolve. If neither level ends in .mdb, pWs stays
                        // null and is passed on unchanged.
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        // This lookup takes only the class name, with no dataset name, so the
                        // feature dataset level is not part of the name used here.
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;
                    case EnumCatalogDataType.SDEFeatureClass:
                        // Same two-level search as the personal geodatabase, but it looks for an
                        // .sde connection file as the container.
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;
                    case EnumCatalogDataType.ArcFeatureClass:
                    case EnumCatalogDataType.RouteFeatureClass:
                    case EnumCatalogDataType.TicFeatureClass:
                    case EnumCatalogDataType.LableFeatureClass:
                    case EnumCatalogDataType.PolygonFeatureClass:
                    case EnumCatalogDataType.AnnotationFeatureClass:
                    case EnumCatalogDataType.RegionFeatureClass:
                        // Coverages follow the pattern workspace\coverage\class. For
                        // "D:\cov\roads\arc", the workspace is "D:\cov", the coverage is "roads"
                        // and the class is "arc".
                        pWs = SpaDtOper.OpenArcinfoWorkspace(strDir2);
                        pFC = SpaDtOper.GetFeatureClass(pWs, Path.GetFileName(strDir1), strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;
                    case EnumCatalogDataType.InfoTable:
                        // An INFO table sits directly in the workspace folder, so the parent
                        // directory is the workspace. The table is opened by name through
                        // IFeatureWorkspace.
                        pWs = SpaDtOper.OpenArcinfoWorkspace(strDir1);
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        break;
                    case EnumCatalogDataType.FGDBFeatureClass:
                        // File geodatabases use the same two-level container search as the .mdb
                        // and .sde cases, with ".gdb" as the extension looked for.
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;
                    //{栅格}
                    case EnumCatalogDataType.RasterBand:
                        // A file raster band path has the form folder\raster\band. For
                        // "D:\img\dem.tif\Band_1", the raster workspace is "D:\img", the dataset
                        // is "dem.tif" and the band is "Band_1".
                        pRasterWS = (IRasterWorkspace)SpaDtOper.OpenRasterWorkspace(strDir2);
                        pRasterBand = SpaDtOper.GetRasterBand(pRasterWS, Path.GetFileName(strDir1), strFile);
                        // The band is cast to IRasterDataset so that CreateFromDataset can build a
                        // layer from that single band.
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;

                        // The ITable is taken from the raster layer, not from the band. If the
                        // layer does not expose ITable, the cast throws and the catch leaves
                        // pTable null.
                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.SDERasterBand:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        // Unlike the file raster band case, the full strDir1 path is passed here
                        // as the raster name, not just its last part.
                        pRasterBand = SpaDtOper.GetRasterBand(pWs, strDir1, strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;

                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.PGDBRasterBand:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        pRasterBand = SpaDtOper.GetRasterBand(pWs, strDir1, strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;

                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.FGDBRasterBand:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pRasterBand = SpaDtOper.GetRasterBand(pWs, strDir1, strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;

                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.RasterDataset:
                        pRstLayer = new RasterLayerClass();
                        // A standalone raster file needs no separate workspace; the layer opens it
                        // straight from the full path.
                        pRstLayer.CreateFromFilePath(FileFullName);
                        pLayer = pRstLayer;
                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.SDERasterDataset:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            // Raster datasets in a geodatabase are reached through a workspace
                            // name rather than an opened workspace. GetRasterDataset receives that
                            // name object together with the dataset name.
                            pWsName = SpaDtOper.OpenSDEWorkspaceName(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWsName = SpaDtOper.OpenSDEWorkspaceName(strDir2);
                        }
                        // If neither directory level ended in .sde, pWsName is still null at this
                        // point and is passed on as is.
                        pRasterDT = SpaDtOper.GetRasterDataset(pWsName, strFile);
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.PGDBRasterDataset:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWsName = SpaDtOper.OpenPGDBWorkspaceName(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWsName = SpaDtOper.OpenPGDBWorkspaceName(strDir2);
                        }
                        pRasterDT = SpaDtOper.GetRasterDataset(pWsName, strFile);
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.FGDBRasterDataset:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWsName = SpaDtOper.OpenFileGDBWorkspaceName(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWsName = SpaDtOper.OpenFileGDBWorkspaceName(strDir2);
                        }
                        pRasterDT = SpaDtOper.GetRasterDataset(pWsName, strFile);
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pTable = (ITable)pLayer;
                        pLayer = null;
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.SDERasterCatalog:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        // The catalog is first opened as a plain table, because
                        // GdbRasterCatalogLayer is set up from a table, not from a feature class.
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        pRstCatLyr = new GdbRasterCatalogLayerClass();
                        // Setup binds the catalog layer to the opened catalog table; the layer has
                        // no data until this call.
                        pRstCatLyr.Setup(pTable);
                        pLayer = (ILayer)pRstCatLyr;
                        // The opened catalog table is replaced by the ITable taken from the
                        // catalog layer. If that cast throws, the catch keeps the raw catalog
                        // table in pTable instead.
                        pTable = (ITable)pLayer;
                        pRstCatLyr = null;
                        pLayer = null;
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.PGDBRasterCatalog:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        pRstCatLyr = new GdbRasterCatalogLayerClass();
                        pRstCatLyr.Setup(pTable);
                        pLayer = (ILayer)pRstCatLyr;
                        pTable = (ITable)pLayer;
                        pRstCatLyr = null;
                        pLayer = null;
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.FGDBRasterCatalog:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        pRstCatLyr = new GdbRasterCatalogLayerClass();
                        pRstCatLyr.Setup(pTable);
                        pLayer = (ILayer)pRstCatLyr;
                        pTable = (ITable)pLayer;
                        pRstCatLyr = null;
                        pLayer = null;
                        pRstLayer = null;
                        break;

                    //{shapefile}
                    case EnumCatalogDataType.Shapefile:
                        // A shapefile's workspace is the folder that holds it, and strFile is the
                        // name looked up in that folder.
                        pWs = SpaDtOper.OpenShapeFileWorkSpace(strDir1);
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;

                    //{sdc}
                    case EnumCatalogDataType.SDCFeatureClass:
                        // For an SDC class the grandparent directory is the workspace, and the
                        // class is found by strFile alone.
                        pWs = SpaDtOper.OpenSDCWorkSpace(strDir2);
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            pTable = (ITable)pFC;
                        }
                        pFC = null;
                        pWs = null;
                        break;

                    //{表格}
                    case EnumCatalogDataType.SDETable:
                        // Standalone SDE tables use the same two-level .sde search, then are
                        // opened by name with no layer involved.
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        break;
                    case EnumCatalogDataType.FGDBTable:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        break;
                    case EnumCatalogDataType.PGDBTable:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        break;

                    case EnumCatalogDataType.Textfile:
                        // Text-file tables sit directly in their folder, so the parent directory
                        // is the workspace and strFile is the table name.
                        pWs = SpaDtOper.OpenTextFileWorkspace(strDir1);
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        break;

                    case EnumCatalogDataType.ExcelTable:
                        // Excel tables open with strDir1 as the workspace path and strFile as the
                        // table name within it.
                        pWs = SpaDtOper.OpenExcelWorkspace(strDir1);
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        break;
                    //{图层}
                    case EnumCatalogDataType.Layer:
                        // A .lyr file is opened from the full path and its stored layer is read
                        // back out; no workspace is opened in this case.
                        ILayerFile pLyrFile = new LayerFileClass();
                        pLyrFile.Open(FileFullName);
                        pLayer = pLyrFile.Layer;
                        // The stored layer is used as the table directly. A layer type that does
                        // not expose ITable makes this cast throw, and the catch leaves pTable
                        // null.
                        pTable = (ITable)pLayer;
                        pWs = null;
                        pLyrFile = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, so the caller receives null or a partly set pTable and
                // must test the result.
                LogHelper.Error.Append(ex);
                pLayer = null;
                pFC = null;
            }
            pLayer = null;

            pFC = null;
            // After the switch, each working COM reference still held in a local is handed to
            // ComReleaser.ReleaseCOMObject, whichever case ran.
            ComReleaser.ReleaseCOMObject(pFC);
            ComReleaser.ReleaseCOMObject(pWs);
            ComReleaser.ReleaseCOMObject(pLayer);
            ComReleaser.ReleaseCOMObject(pRasterWS);
            ComReleaser.ReleaseCOMObject(pRasterBand);
            ComReleaser.ReleaseCOMObject(pRstLayer);
            ComReleaser.ReleaseCOMObject(pRstCatLyr);
            ComReleaser.ReleaseCOMObject(pRasterDT);
            ComReleaser.ReleaseCOMObject(pFeatureWS);
            ComReleaser.ReleaseCOMObject(pWsName);
            // The value stored here matches exactly what the caller receives, null included.
            OldTable = pTable;
            return pTable;
        }

        /// <summary>
        /// Returns layers for the item: one layer per catalog type, or one per top-level index of a
        /// map document. Feature classes get a layer type chosen from their shape and feature type.
        /// Data types with no case return an empty array, and a failure returns the array as it
        /// stood when the exception was thrown.
        /// </summary>
        public static IArray GetLayer(string FileFullName, EnumCatalogDataType DataType)
        {
            IArray pArray = null;
            // A new array is created for each call, so the arrays returned by separate calls never
            // share contents.
            pArray = new ArrayClass();
            SpaDtOper = new SpatialDataOperater();
            OldFileNameLayer = FileFullName;
            OldDataTypeLayer = DataType;

            ITable pTable = null;
            ILayer pLayer = null;
            IFeatureLayer pFLayer = null;
            IFeatureClass pFC = null;
            IWorkspace pWs = null;
            IRasterWorkspace pRasterWS = null;
            IRasterBand pRasterBand = null;
            IRasterLayer pRstLayer = null;
            IGdbRasterCatalogLayer pRstCatLyr = null;
            IRasterDataset pRasterDT = null;
            IFeatureWorkspace pFeatureWS = null;
            IWorkspaceName pWsName = null;

            // Same path split as in GetTable; for "D:\data\city.gdb\Roads" it gives "Roads",
            // "D:\data\city.gdb" and "D:\data".
            string strFile = Path.GetFileName(FileFullName);
            string strDir1 = Path.GetDirectoryName(FileFullName);
            string strDir2 = Path.GetDirectoryName(strDir1);
            try
            {
                pArray.RemoveAll();
                // Unlike GetTable, this switch also handles CADDrawing, TinDataset and
                // MapDocument, but it has no case for InfoTable or for any table type.
                switch (DataType)
                {
                    //{CAD}
                    case EnumCatalogDataType.CADDrawing:
                        // The drawing is looked up by strFile in a CAD workspace opened at the
                        // grandparent directory. The workspace is cast to ICadDrawingWorkspace so
                        // that GetCADDataset accepts it.
                        pWs = SpaDtOper.OpenCADWorkspace(strDir2);
                        ICadDrawingDataset pCad = SpaDtOper.GetCADDataset((ICadDrawingWorkspace)pWs, strFile);
                        ICadLayer pCAD = new CadLayerClass();
                        // The drawing dataset is assigned to a CadLayer, which shows the whole
                        // drawing as one layer.
                        pCAD.CadDrawingDataset = pCad as ICadDrawingDataset;
                        pLayer = (ILayer)pCAD;
                        pArray.Add(pLayer);
                        pCAD = null;
                        break;
                    case EnumCatalogDataType.CADMutiPatchFeatureClass:
                    case EnumCatalogDataType.CADPointFeatureClass:
                    case EnumCatalogDataType.CADPolygonFeatureClass:
                    case EnumCatalogDataType.CADPolylineFeatureClass:
                        pWs = SpaDtOper.OpenCADWorkspace(strDir2);
                        // Same folder\drawing\class lookup as in GetTable, but here the class is
                        // wrapped in a plain FeatureLayer.
                        pFC = SpaDtOper.GetFeatureClass(pWs, Path.GetFileName(strDir1), strFile);
                        if (pFC != null)
                        {
                            pFLayer = new FeatureLayerClass();
                            pFLayer.FeatureClass = pFC;
                            pLayer = pFLayer;
                        }
                        // When the class was not found, pLayer is still null and that null is what
                        // is added, so the array then holds one empty entry.
                        pArray.Add(pLayer);
                        break;
                    case EnumCatalogDataType.CADAnnotationFeatureClass:
                        pWs = SpaDtOper.OpenCADWorkspace(strDir2);
                        pFC = SpaDtOper.GetFeatureClass(pWs, Path.GetFileName(strDir1), strFile);
                        if (pFC != null)
                        {
                            // Coverage-annotation classes get a CadAnnotationLayer and dimension
                            // classes a DimensionLayer. Any other feature type leaves pFLayer
                            // null, so setting FeatureClass throws and the catch shows the error.
                            if (pFC.FeatureType == esriFeatureType.esriFTCoverageAnnotation)
                            {
                                pFLayer = new CadAnnotationLayerClass();
                            }
                            else if (pFC.FeatureType == esriFeatureType.esriFTDimension)
                            {
                                pFLayer = new DimensionLayerClass();
                            }
                            pFLayer.FeatureClass = pFC;
                            pLayer = pFLayer;
                        }
                        pArray.Add(pLayer);
                        break;
                    case EnumCatalogDataType.PGDBFeatureClass:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        // There is no null check here, so a class that was not found throws on
                        // ShapeType and ends in the catch's message box with an empty array.
                        esriGeometryType geomType = pFC.ShapeType;
                        // Only polygon-shaped classes are tested further. Annotation becomes an
                        // FDOGraphicsLayer, dimension becomes a DimensionLayer, and everything
                        // else, polygon or not, becomes a FeatureLayer.
                        switch (geomType)
                        {
                            case esriGeometryType.esriGeometryPolygon:
                                if (pFC.FeatureType == esriFeatureType.esriFTAnnotation)
                                {
                                    pFLayer = new FDOGraphicsLayerClass();
                                }
                                else if (pFC.FeatureType == esriFeatureType.esriFTDimension)
                                {
                                    pFLayer = new DimensionLayerClass();
                                }
                                else
                                {
                                    pFLayer = new FeatureLayerClass();
                                }
                                break;
                            default:
                                pFLayer = new FeatureLayerClass();
                                break;
                        }
                        pFLayer.FeatureClass = pFC;
                        pLayer = pFLayer;
                        // Only the personal geodatabase case names the layer after strFile; in the
                        // other cases the name comes from the layer class's own default.
                        pLayer.Name = strFile;
                        pArray.Add(pLayer);
                        break;
                    case EnumCatalogDataType.SDEFeatureClass:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        // The SDE class has no null check either and goes through the same
                        // polygon, annotation and dimension choice as the personal geodatabase
                        // case.
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        geomType = pFC.ShapeType;
                        switch (geomType)
                        {
                            case esriGeometryType.esriGeometryPolygon:
                                if (pFC.FeatureType == esriFeatureType.esriFTAnnotation)
                                {
                                    pFLayer = new FDOGraphicsLayerClass();
                                }
                                else if (pFC.FeatureType == esriFeatureType.esriFTDimension)
                                {
                                    pFLayer = new DimensionLayerClass();
                                }
                                else
                                {
                                    pFLayer = new FeatureLayerClass();
                                }
                                break;
                            default:
                                pFLayer = new FeatureLayerClass();
                                break;
                        }
                        pFLayer.FeatureClass = pFC;
                        pLayer = pFLayer;
                        pArray.Add(pLayer);
                        break;
                    case EnumCatalogDataType.ArcFeatureClass:
                    case EnumCatalogDataType.RouteFeatureClass:
                    case EnumCatalogDataType.TicFeatureClass:
                    case EnumCatalogDataType.LableFeatureClass:
                    case EnumCatalogDataType.PolygonFeatureClass:
                    case EnumCatalogDataType.AnnotationFeatureClass:
                    case EnumCatalogDataType.RegionFeatureClass:
                        // Same workspace\coverage\class lookup as in GetTable; the layer type is
                        // then chosen from the feature type alone.
                        pWs = SpaDtOper.OpenArcinfoWorkspace(strDir2);
                        pFC = SpaDtOper.GetFeatureClass(pWs, Path.GetFileName(strDir1), strFile);
                        if (pFC != null)
                        {
                            // Coverage annotation gets its own layer class, dimension gets a
                            // DimensionLayer, and all other coverage classes get a FeatureLayer.
                            if (pFC.FeatureType == esriFeatureType.esriFTCoverageAnnotation)
                            {
                                pFLayer = new CoverageAnnotationLayerClass();
                            }
                            else if (pFC.FeatureType == esriFeatureType.esriFTDimension)
                            {
                                pFLayer = new DimensionLayerClass();
                            }
                            else
                            {
                                pFLayer = new FeatureLayerClass();
                            }
                            pFLayer.FeatureClass = pFC;
                            pLayer = pFLayer;
                        }
                        pArray.Add(pLayer);
                        break;
                    case EnumCatalogDataType.TinDataset:
                        // A TIN is opened by name from a TIN workspace at the parent directory and
                        // assigned to a new TinLayer.
                        ITinWorkspace pTinWS = SpaDtOper.OpenTinWorkspace(strDir1);
                        ITinLayer pTin = new TinLayerClass();
                        pTin.Dataset = pTinWS.OpenTin(strFile);
                        pLayer = (ILayer)pTin;
                        pArray.Add(pLayer);
                        // pTinWS and pTin are declared only in this case and are not among the
                        // locals released after the switch, so they are released here.
                        ComReleaser.ReleaseCOMObject(pTinWS);
                        ComReleaser.ReleaseCOMObject(pTin);
                        break;
                    case EnumCatalogDataType.FGDBFeatureClass:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        // Unlike the personal geodatabase and SDE cases, this one checks for a
                        // missing class, which leaves a null entry instead of throwing.
                        if (pFC != null)
                        {
                            geomType = pFC.ShapeType;
                            switch (geomType)
                            {
                                case esriGeometryType.esriGeometryPolygon:
                                    if (pFC.FeatureType == esriFeatureType.esriFTAnnotation)
                                    {
                                        pFLayer = new FDOGraphicsLayerClass();
                                    }
                                    else if (pFC.FeatureType == esriFeatureType.esriFTDimension)
                                    {
                                        pFLayer = new DimensionLayerClass();
                                    }
                                    else
                                    {
                                        pFLayer = new FeatureLayerClass();
                                    }
                                    break;
                                default:
                                    pFLayer = new FeatureLayerClass();
                                    break;
                            }
                            pFLayer.FeatureClass = pFC;
                            pLayer = pFLayer;
                        }
                        pArray.Add(pLayer);
                        break;
                    //{栅格}
                    case EnumCatalogDataType.RasterBand:
                        // Same folder\raster\band lookup as in GetTable, but the raster layer is
                        // added to the array instead of being cast to a table.
                        pRasterWS = (IRasterWorkspace)SpaDtOper.OpenRasterWorkspace(strDir2);
                        pRasterBand = SpaDtOper.GetRasterBand(pRasterWS, Path.GetFileName(strDir1), strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.SDERasterBand:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        // As in GetTable, database raster bands receive the full strDir1 as the
                        // raster name.
                        pRasterBand = SpaDtOper.GetRasterBand(pWs, strDir1, strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.PGDBRasterBand:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        pRasterBand = SpaDtOper.GetRasterBand(pWs, strDir1, strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.FGDBRasterBand:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pRasterBand = SpaDtOper.GetRasterBand(pWs, strDir1, strFile);
                        pRasterDT = (IRasterDataset)pRasterBand;
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.RasterDataset:
                        pRstLayer = new RasterLayerClass();
                        // The raster file is opened straight from the full path, with no workspace
                        // needed.
                        pRstLayer.CreateFromFilePath(FileFullName);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.SDERasterDataset:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWsName = SpaDtOper.OpenSDEWorkspaceName(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWsName = SpaDtOper.OpenSDEWorkspaceName(strDir2);
                        }
                        // The raster is resolved through the .sde workspace name; a null name is
                        // passed through when no level ended in .sde.
                        pRasterDT = SpaDtOper.GetRasterDataset(pWsName, strFile);
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        break;
                    case EnumCatalogDataType.PGDBRasterDataset:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWsName = SpaDtOper.OpenPGDBWorkspaceName(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWsName = SpaDtOper.OpenPGDBWorkspaceName(strDir2);
                        }
                        pRasterDT = SpaDtOper.GetRasterDataset(pWsName, strFile);
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.FGDBRasterDataset:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWsName = SpaDtOper.OpenFileGDBWorkspaceName(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWsName = SpaDtOper.OpenFileGDBWorkspaceName(strDir2);
                        }
                        pRasterDT = SpaDtOper.GetRasterDataset(pWsName, strFile);
                        pRstLayer = new RasterLayerClass();
                        pRstLayer.CreateFromDataset(pRasterDT);
                        pLayer = pRstLayer;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.SDERasterCatalog:
                        if (Path.GetExtension(strDir1).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".sde")
                        {
                            pWs = SpaDtOper.OpenSDEWorkspace(strDir2);
                        }
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        // The catalog table is opened only to set up the GdbRasterCatalogLayer;
                        // the layer, not the table, goes into the array.
                        pTable = pFeatureWS.OpenTable(strFile);
                        pRstCatLyr = new GdbRasterCatalogLayerClass();
                        pRstCatLyr.Setup(pTable);
                        pLayer = (ILayer)pRstCatLyr;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;
                    case EnumCatalogDataType.PGDBRasterCatalog:
                        if (Path.GetExtension(strDir1).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".mdb")
                        {
                            pWs = SpaDtOper.OpenPGDBWorkspace(strDir2);
                        }
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        pRstCatLyr = new GdbRasterCatalogLayerClass();
                        pRstCatLyr.Setup(pTable);
                        pLayer = (ILayer)pRstCatLyr;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;

                    case EnumCatalogDataType.FGDBRasterCatalog:
                        if (Path.GetExtension(strDir1).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        }
                        else if (Path.GetExtension(strDir2).ToLower() == ".gdb")
                        {
                            pWs = SpaDtOper.OpenFileGDBWorkspace(strDir2);
                        }
                        pWs = SpaDtOper.OpenFileGDBWorkspace(strDir1);
                        pFeatureWS = (IFeatureWorkspace)pWs;
                        pTable = pFeatureWS.OpenTable(strFile);
                        pRstCatLyr = new GdbRasterCatalogLayerClass();
                        pRstCatLyr.Setup(pTable);
                        pLayer = (ILayer)pRstCatLyr;
                        pArray.Add(pLayer);
                        pRstLayer = null;
                        break;
                    //{shapefile}
                    case EnumCatalogDataType.Shapefile:
                        // A shapefile always gets a plain FeatureLayer; no shape or feature type
                        // is checked.
                        pWs = SpaDtOper.OpenShapeFileWorkSpace(strDir1);
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            pFLayer = new FeatureLayerClass();
                            pFLayer.FeatureClass = pFC;
                            pLayer = pFLayer;
                        }
                        pArray.Add(pLayer);
                        // These locals are cleared before the shared release step, so they are not
                        // handed to ComReleaser with the layer still in use.
                        pFC = null;
                        pWs = null;
                        pFLayer = null;
                        break;

                    //{sdc}
                    case EnumCatalogDataType.SDCFeatureClass:
                        // SDC classes go through the polygon and annotation check, but a polygon
                        // dimension class leaves pFLayer null. Setting FeatureClass then throws
                        // and the catch shows the error.
                        pWs = SpaDtOper.OpenSDCWorkSpace(strDir2);
                        pFC = SpaDtOper.GetFeatureClass(pWs, strFile);
                        if (pFC != null)
                        {
                            geomType = pFC.ShapeType;
                            switch (geomType)
                            {
                                case esriGeometryType.esriGeometryPolygon:
                                    if (pFC.FeatureType == esriFeatureType.esriFTAnnotation)
                                    {
                                        pFLayer = new FDOGraphicsLayerClass();
                                    }
                                    else if (pFC.FeatureType != esriFeatureType.esriFTDimension)
                                    {
                                        pFLayer = new FeatureLayerClass();
                                    }
                                    break;
                                default:
                                    pFLayer = new FeatureLayerClass();
                                    break;
                            }
                            pFLayer.FeatureClass = pFC;
                            pLayer = pFLayer;
                        }
                        pArray.Add(pLayer);
                        break;
                    //{图层}
                    case EnumCatalogDataType.Layer:
                        // The layer stored in the .lyr file is added exactly as it was loaded,
                        // with no change to its type or name.
                        ILayerFile pLyrFile = new LayerFileClass();
                        pLyrFile.Open(FileFullName);
                        pLayer = pLyrFile.Layer;
                        pArray.Add(pLayer);
                        pLyrFile = null;
                        break;

                    case EnumCatalogDataType.MapDocument:
                        // A MapControl is created only to load the document and read its layers;
                        // it is not shown and is dropped afterwards.
                        IMapControl2 pMapControl = new MapControlClass();
                        // The two optional arguments are passed as null, so neither a map name or
                        // index nor a password is supplied.
                        pMapControl.LoadMxFile(FileFullName, null, null);
                        if (pMapControl != null)
                        {
                            // Each index up to LayerCount adds one entry, so a group layer counts
                            // as one item and its sublayers are not added separately.
                            for (int i = 0; i < pMapControl.LayerCount; i++)
                            {
                                pLayer = pMapControl.get_Layer(i);
                                // Every layer is forced visible, so a layer saved as hidden in the
                                // document still draws in the preview.
                                pLayer.Visible = true;
                                pArray.Add(pLayer);
                            }
                        }
                        pMapControl = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                // The message box blocks until it is dismissed, and it runs on whichever thread
                // called this method. The array returned still holds any layers added before the
                // failure.
                MessageBox.Show(ex.Message);
                pLayer = null;
                pFLayer = null;
                pFC = null;
            }

            // After the switch, each working COM reference still held in a local is released; the
            // returned array and the layers added to it are kept.
            ComReleaser.ReleaseCOMObject(pFC);
            ComReleaser.ReleaseCOMObject(pWs);
            ComReleaser.ReleaseCOMObject(pFLayer);
            ComReleaser.ReleaseCOMObject(pTable);
            ComReleaser.ReleaseCOMObject(pRasterWS);
            ComReleaser.ReleaseCOMObject(pRasterBand);
            ComReleaser.ReleaseCOMObject(pRstLayer);
            ComReleaser.ReleaseCOMObject(pRstCatLyr);
            ComReleaser.ReleaseCOMObject(pRasterDT);
            ComReleaser.ReleaseCOMObject(pFeatureWS);
            ComReleaser.ReleaseCOMObject(pWsName);
            // The value stored here is the same array instance that is returned to the caller.
            OldArrayLayer = pArray;
            return pArray;
        }
    }
}
