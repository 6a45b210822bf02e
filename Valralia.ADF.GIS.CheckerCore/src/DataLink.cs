/*
 * Groups up to six data sources, each held in its own field and exposed as a property that
 * XmlSerializer writes as a named XML element. Properties are typed as DataSourceBase, so any of
 * the derived source classes listed on the class can be stored and round-tripped. ToString chooses
 * a display name from whichever source is set first in a fixed order.
 */
using System;
using System.Xml.Serialization;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// The XmlInclude attributes tell XmlSerializer about these derived types, so a property
    /// holding one of them can be written and read back as that concrete type.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(RasterDataSource))]
    [XmlInclude(typeof(SdeDataSource))]
    [XmlInclude(typeof(AccessDataSource))]
    [XmlInclude(typeof(FolderDataSource))]
    public class DataLink
    {
        #region Data members
        private DataSourceBase dlgDataSource;
        private DataSourceBase domDataSource;
        private DataSourceBase demDataSource;
        private DataSourceBase drgDataSource;
        private DataSourceBase metaDataSource;
        private DataSourceBase foldDataSource;
        #endregion

        #region Data section
        [XmlElement("DLGDataSource")]
        public DataSourceBase DLGDataSource
        {
            get
            {
                return dlgDataSource;
            }
            set
            {
                dlgDataSource = value;
            }
        }

        [XmlElement("DOMDataSource")]
        public DataSourceBase DOMDataSource
        {
            get
            {
                return domDataSource;
            }
            set
            {
                domDataSource = value;
            }
        }

        [XmlElement("DEMDataSource")]
        public DataSourceBase DEMDataSource
        {
            get
            {
                return demDataSource;
            }
            set
            {
                demDataSource = value;
            }
        }
        [XmlElement("DRGDataSource")]
        public DataSourceBase DRGDataSource
        {
            get
            {
                return drgDataSource;
            }
            set
            {
                drgDataSource = value;
            }
        }
        [XmlElement("MetaDataSource")]
        public DataSourceBase MetaDataSource
        {
            get
            {
                return metaDataSource;
            }
            set
            {
                metaDataSource = value;
            }
        }

        /// <summary>
        /// The XML element name differs from the property name, so saved documents use
        /// FolderDataSource while code uses FoldDataSource.
        /// </summary>
        [XmlElement("FolderDataSource")]
        public DataSourceBase FoldDataSource
        {
            get
            {
                return foldDataSource;
            }
            set
            {
                foldDataSource = value;
            }
        }
        /// <summary>
        /// Checks DLG, folder, DEM, DOM and meta in that order. For example, if only the DEM and
        /// DOM sources are set, the DEM file name is returned.
        /// </summary>
        public override string ToString()
        {

            if (dlgDataSource != null)
            {
                return dlgDataSource.DataFileName;

            }
            else if (foldDataSource != null)
            {
                return foldDataSource.DataFileName;
            }
            else if (demDataSource != null)
            {
                return demDataSource.DataFileName;
            }
            else if (domDataSource != null)
            {
                return domDataSource.DataFileName;
            }
            else if (metaDataSource != null)
            {
                return metaDataSource.DataFileName;
            }
            // Reached when all five checked sources are null, giving the default type name.
            return base.ToString();
        }
        #endregion
    }
}
