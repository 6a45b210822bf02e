/*
 * Describes a locally stored raster dataset and lets the user save that description as an XML
 * file. The dataset constructor fills the base properties through Init, then reads the dataset's
 * workspace to record the storage kind and folder path. ExportToXML rebuilds an instance from the
 * stored dataset and serializes it with XmlSerializer, which needs the parameterless constructor.
 */
namespace Valralia.ADF.GIS.CheckerUI
{
    using ESRI.ArcGIS.Geodatabase;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;
    using Valralia.ADF.MIS.Utility.DevExpressEx;

    [Serializable]
    public class LocalRasterPropetry : RasterProperty, IRasterProperty
    {
        private string m_Folder = string.Empty;
        private IRasterDataset m_RasterDataset;

        public LocalRasterPropetry()
        {
        }

        /// <summary>
        /// The dataset field has to be assigned before getDataSource runs, because that method
        /// reads it to reach the workspace.
        /// </summary>
        public LocalRasterPropetry(IRasterDataset pRasterDataset)
        {
            this.Init(pRasterDataset);
            this.m_RasterDataset = pRasterDataset;
            this.getDataSource();
        }

        /// <summary>
        /// Only file-system and local-database workspaces are recognised; any other workspace type
        /// leaves RasterType, DataType and the folder unchanged, so Folder stays empty.
        /// </summary>
        private void getDataSource()
        {
            IDataset dataset = null;
            IWorkspace workspace = null;
            dataset = (IDataset) this.m_RasterDataset;
            workspace = dataset.Workspace;
            if (workspace.Type == esriWorkspaceType.esriFileSystemWorkspace)
            {
                this.RasterType = enumRasterDataType.RDTFileSystem;
                this.DataType = "文件型栅格";
                this.m_Folder = workspace.PathName;
            }
            else if (workspace.Type == esriWorkspaceType.esriLocalDatabaseWorkspace)
            {
                this.RasterType = enumRasterDataType.RDTLocalDatabase;
                this.DataType = "本地数据库栅格";
                this.m_Folder = workspace.PathName;
            }
        }

        public override void ExportToXML()
        {
            try
            {
                LocalRasterPropetry xmlobj = new LocalRasterPropetry(this.m_RasterDataset);
                XmlSerializer serializer = new XmlSerializer(typeof(LocalRasterPropetry));
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "XML文件(*.xml)|*.xml";
                saveFileDialog.CheckPathExists = true;
                // Cuts the name at its first dot, so "dem.tif" becomes "dem.xml"; a name with no
                // dot, or one that starts with a dot, just gets ".xml" appended.
                if (base.Raster.IndexOf(".") > 0)
                {
                    saveFileDialog.FileName = base.Raster.Substring(0, base.Raster.IndexOf(".")) + ".xml";
                }
                else
                {
                    saveFileDialog.FileName = base.Raster + ".xml";
                }
                if ((saveFileDialog.ShowDialog() == DialogResult.OK) && (saveFileDialog.FileName.Length != 0))
                {
                    StreamWriter writer = new StreamWriter(saveFileDialog.FileName);
                    serializer.Serialize(writer, xmlobj);
                    writer.Close();
                }
                xmlobj = null;
            }
            catch (Exception ex)
            {
                // Any failure, from building the copy to writing the file, is shown in a message
                // box instead of being thrown to the caller.
                DevMessageUtil.ShowErrorMessage(ex.Message);
            }
        }

        [Category("数据源"), DisplayName("文件夹"), Browsable(true), ReadOnly(true), XmlElement("文件夹")]
        public string Folder
        {
            get
            {
                return this.m_Folder;
            }
            set
            {
                this.m_Folder = value;
            }
        }
    }
}
