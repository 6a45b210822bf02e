/*
 * Extends the data package with one untyped slot, MetaDataStruct, that holds a metadata structure
 * of any type; the constructor adds nothing beyond the base setup.
 */
namespace Valralia.ADF.GIS.CheckerCore.CatalogModel
{
    /// <summary>
    /// 元数据数据包定义类
    /// </summary>
    public class MetaDataPackage : DataPackage
    {
        private object _metaDataStruct;
        public MetaDataPackage()
        {
        }
        public object MetaDataStruct
        {
            get
            {
                return _metaDataStruct;
            }
            set
            {
                _metaDataStruct = value;
            }
        }
    }
}
