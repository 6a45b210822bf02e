using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.Utility
{
    /// <summary>Opens and creates workspaces: personal (.mdb) and file (.gdb) geodatabases and shapefile folders.</summary>
    public static class WorkspaceUtil
    {
        /// <summary>Opens a personal geodatabase (.mdb).</summary>
        public static IWorkspace OpenPGDB(string path)
        {
            IWorkspaceFactory factory = new AccessWorkspaceFactoryClass();
            return factory.OpenFromFile(path, 0);
        }

        /// <summary>Opens a file geodatabase (.gdb).</summary>
        public static IWorkspace OpenFGDB(string path)
        {
            IWorkspaceFactory factory = new FileGDBWorkspaceFactoryClass();
            return factory.OpenFromFile(path, 0);
        }

        /// <summary>Opens a folder of shapefiles.</summary>
        public static IWorkspace OpenShapefileWorkspace(string folder)
        {
            IWorkspaceFactory factory = new ShapefileWorkspaceFactoryClass();
            return factory.OpenFromFile(folder, 0);
        }

        /// <summary>Creates the file geodatabase at <paramref name="path"/> (parent folder included) and opens it; an existing one is opened as it is.</summary>
        public static IWorkspace CreateFGDBWorkspace(string path)
        {
            IWorkspaceFactory factory = new FileGDBWorkspaceFactoryClass();
            string full = path.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(full) || Directory.Exists(full)) return factory.OpenFromFile(path, 0);
            string parent = Path.GetDirectoryName(full);
            if (!string.IsNullOrEmpty(parent) && !Directory.Exists(parent)) Directory.CreateDirectory(parent);
            IWorkspaceName name = factory.Create(parent, Path.GetFileName(full), null, 0);
            return (IWorkspace)((ESRI.ArcGIS.esriSystem.IName)name).Open();
        }
    }

    /// <summary>Table access helpers.</summary>
    public static class FeatureClassUtil
    {
        /// <summary>Opens table <paramref name="name"/> of the personal geodatabase at <paramref name="mdbPath"/>.</summary>
        public static ITable get_Table_Access(string mdbPath, string name)
        {
            IFeatureWorkspace ws = (IFeatureWorkspace)WorkspaceUtil.OpenPGDB(mdbPath);
            return ws.OpenTable(name.Trim());
        }
    }

    /// <summary>Vector workspace helpers.</summary>
    public static class VectorDataOperator
    {
        /// <summary>Names of every feature class of the workspace, those inside feature datasets included.</summary>
        public static List<string> GetFCsName(IWorkspace workspace)
        {
            List<string> names = new List<string>();
            if (workspace == null) return names;
            IEnumDataset en = workspace.get_Datasets(esriDatasetType.esriDTAny);
            en.Reset();
            for (IDataset ds = en.Next(); ds != null; ds = en.Next()) Collect(ds, names);
            return names;
        }

        private static void Collect(IDataset ds, List<string> names)
        {
            if (ds.Type == esriDatasetType.esriDTFeatureClass)
            {
                if (!names.Contains(ds.Name)) names.Add(ds.Name);
            }
            else if (ds.Type == esriDatasetType.esriDTFeatureDataset)
            {
                IEnumDataset sub = ds.Subsets;
                if (sub == null) return;
                sub.Reset();
                for (IDataset d = sub.Next(); d != null; d = sub.Next()) Collect(d, names);
            }
        }
    }
}
