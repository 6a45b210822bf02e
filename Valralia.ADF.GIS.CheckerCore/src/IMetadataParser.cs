/*
 * Reads a metadata file into a list of MetaItem entries, exposing the file format, the current
 * file and a log of messages.
 */
using System.Collections.Generic;
using System.Text;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMetadataParser
    {
        #region properties

        enumMetadataFileFormat MetadataFileFormat
        {
            get;
        }

        StringBuilder LogMessage
        {
            get;
        }

        string CurrentMetaFile
        {
            get;
        }

        #endregion

        IList<MetaItem> Read(string metaFile);

    }
}
