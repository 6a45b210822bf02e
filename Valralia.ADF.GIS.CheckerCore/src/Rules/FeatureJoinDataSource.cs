/*
 * Describes an index layer as a serializable workspace path and layer name, plus live workspace
 * and feature class handles that are not serialized. After deserialization, OnDeserialization
 * reopens the workspace with a factory chosen by the path's extension and opens the named feature
 * class from it. The editor and type converter named in its attributes are attached for
 * property-grid editing.
 */
using ESRI.ArcGIS.Geodatabase;
using System.IO;
using System.Drawing.Design;
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 图层接边数据源类
    /// </summary>
    [System.Serializable]
    [Editor(typeof(FeatureJoinDataSourceUITypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(FeatureJoinDataSourceConverter))]
    public class FeatureJoinDataSource : System.Runtime.Serialization.IDeserializationCallback
    {
        /// <summary>
        /// Both handles are rebuilt from the path fields on deserialization and have no public
        /// setters here.
        /// </summary>
        [System.NonSerialized]
        private IWorkspace _workSpace;//工作空间
        [System.NonSerialized]
        private IFeatureClass _feaClass;//图层
        private string _strWorkSpacePath;//工作空间路径
        private string _strLayerName;//图层名称
        private string _strAliaName;//别名

        public IWorkspace WorkSpace
        {
            get { return _workSpace; }
        }

        public IFeatureClass FeaClass
        {
            get { return _feaClass; }
        }
        
        public string StrWorkSpacePath
        {
            get { return _strWorkSpacePath; }
            set { _strWorkSpacePath = value; }
        }

        public string StrLayerName
        {
            get { return _strLayerName; }
            set { _strLayerName = value; }
        }

        public string StrAliaName
        {
            get { return _strAliaName; }
            set { _strAliaName = value; }
        }

        public void OnDeserialization(object sender)
        {
            try
            {
                // With no path nothing is reopened and both handles stay null.
                if(_strWorkSpacePath==null)
                    return;
                IWorkspaceFactory pWorkspaceFactory = null;
                // The extension match ignores case: .shp, .mdb and .gdb select the shapefile,
                // personal geodatabase and file geodatabase factories.
                switch (Path.GetExtension(_strWorkSpacePath).ToUpper()) 
                {
                    case ".SHP":
                        pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();
                        break;
                    case ".MDB":
                        pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.AccessWorkspaceFactoryClass();
                        break;
                    case ".GDB":
                        pWorkspaceFactory = new ESRI.ArcGIS.DataSourcesGDB.FileGDBWorkspaceFactoryClass();
                        break;
                    // For any other extension a message is shown and the factory stays null, so
                    // OpenFromFile throws into the empty catch and both handles remain null.
                    default:
                        Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("不支持这种格式的数据的结合表数据，请更换");
                        break;
                }

                _workSpace =pWorkspaceFactory.OpenFromFile(_strWorkSpacePath, 0);

                if (_workSpace != null)
                {
                    IFeatureWorkspace pFeaWs = (IFeatureWorkspace)_workSpace;
                    // An empty layer name leaves FeaClass null, which GetFrameGeometry treats as
                    // having no frame.
                    if (!string.IsNullOrEmpty(_strLayerName))
                    {
                        _feaClass = pFeaWs.OpenFeatureClass(_strLayerName);
                    }
                }
            }
            catch
            { 
            }
        }

    }
}
