/*
 * Holds a manual re-check record that ties an id to the CheckError state after correction and to
 * the map location of the problem, and stores or loads it through the shared
 * ArtiCheckInfoDAL.Singlton instance. The static lookups and Delete pass an id straight to that
 * instance. Insert and Update first hand the current object to the instance through its Model
 * property and then call the matching operation, so those two steps must stay in that order.
 * LoactionInfo carries the problem's layer and dataset names, the XMin/YMin/XMax/YMax coordinates,
 * an element type and the map element or element collection that marks the spot.
 */
using ESRI.ArcGIS.Carto;


namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 数库库中人工复检信息
    /// </summary>
    public class ArtiCheckInfo
    {
        private int _id;
        /// <summary>
        /// 记录修改问题后的状态
        /// </summary>
        private CheckError _checkError;
        /// <summary>
        /// 记录单个问题的修改信息
        /// </summary>
        private LoactionInfo _locateInfo;

        /// <summary>
        /// 记录的唯一标识
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 记录问题修改后的状态
        /// </summary>
        public CheckError CheckError
        {
            get { return _checkError; }
            set { _checkError = value; }
        }

        /// <summary>
        /// 记录单个问题的修改信息
        /// </summary>
        public LoactionInfo LocateInfo
        {
            get { return _locateInfo; }
            set { _locateInfo = value; }
        }

        /// <summary>
        /// 单个记录修改信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ArtiCheckInfo GetArtiCheckInfo(int id)
        {
            // Delegates the whole lookup to the DAL, so whatever it returns for an unknown id,
            // including null, reaches the caller unchanged.
            return ArtiCheckInfoDAL.Singlton.GetArtiCheckInfo(id);
        }

        /// <summary>
        /// 查询修改后的问题元素信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static LoactionInfo GetLocationInfo(int id)
        {
            return ArtiCheckInfoDAL.Singlton.GetLoactionInfo(id);
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <returns></returns>
        public bool Insert()
        {
            // Model is a single property on the shared singleton, so it must be set right before
            // the call: the DAL writes whichever record was assigned last.
            ArtiCheckInfoDAL.Singlton.Model = this;
            return ArtiCheckInfoDAL.Singlton.Insert();
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            // Same two-step handoff as Insert; the DAL identifies the row to change from the Model
            // it has just been given.
            ArtiCheckInfoDAL.Singlton.Model = this;
            return ArtiCheckInfoDAL.Singlton.Update();
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool Delete(int id)
        {
            // Removes by id alone, with no instance needed; the returned flag is the DAL's own
            // result.
            return ArtiCheckInfoDAL.Singlton.Delete(id);
        }
    }
    /// <summary>
    /// 标识问题位置的地图元素信息
    /// </summary>
    public class LoactionInfo
    {
        private int _errorId;
        private string _layerName;
        private string _dataName;
        private double _xMin;
        private double _yMin;
        private double _xMax;
        private double _yMax;
        /// <summary>
        /// Kept alongside both a single IElement and an IElementCollection; nothing in this class
        /// keeps them consistent with each other.
        /// </summary>
        private enumElementType _elementType;
        private IElementCollection _eleCollection;
        private IElement _element;

        public int ErrorId
        {
            get { return _errorId; }
            set { _errorId = value; }
        }

        public string LayerName
        {
            get { return _layerName; }
            set { _layerName = value; }
        }

        public string DataName
        {
            get { return _dataName; }
            set { _dataName = value; }
        }

        public double XMin
        {
            get { return _xMin; }
            set { _xMin = value; }
        }

        public double YMin
        {
            get { return _yMin; }
            set { _yMin = value; }
        }

        public double XMax
        {
            get { return _xMax; }
            set { _xMax = value; }
        }

        public double YMax
        {
            get { return _yMax; }
            set { _yMax = value; }
        }

        public enumElementType ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }

        public IElementCollection EleCollection
        {
            get { return _eleCollection; }
            set { _eleCollection = value; }
        }

        public IElement Element
        {
            get { return _element; }
            set { _element = value; }
        }
    }
}
