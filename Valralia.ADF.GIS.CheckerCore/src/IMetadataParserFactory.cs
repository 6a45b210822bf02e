/*
 * Creates the metadata parser that matches a given file format.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMetadataParserFactory
    {
        IMetadataParser CreateInstance(enumMetadataFileFormat pFileType);
    }
}
