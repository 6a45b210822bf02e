// Namespaces that using-lines of this part name and that hold no type the part uses.
// Declared here, empty, so that those lines compile.
namespace DevExpress.LookAndFeel { }
namespace DevExpress.XtraEditors.ViewInfo { }
namespace DevExpress.XtraTreeList { }
namespace DevExpress.XtraTreeList.Columns { }
namespace ESRI.ArcGIS.ADF.Connection.Local { }
namespace ESRI.ArcGIS.GlobeCore { }
namespace Valralia.ADF.GIS.AeControls { }
namespace Valralia.ADF.GIS.CheckerCore.Base { }
namespace Valralia.ADF.GIS.CheckerCore.Rule { }
namespace Valralia.ADF.GIS.CheckerRules.Vct.Rule.Common { }
namespace Valralia.ADF.GIS.GeoDB.GeoGlobe { }
namespace Valralia.ADF.GIS.Symbol.UI { }
namespace Valralia.ADF.MIS.Business { }
namespace Valralia.ADF.MIS.DB.TableFactory { }
namespace Valralia.ADF.MIS.DataSetModel.DataModel { }
namespace Valralia.ADF.MIS.Utility.CoreEx { }
namespace Valralia.ADF.MIS.Utility.FrameWork { }
namespace Valralia.ADF.MIS.Utility.Miscellaneous { }
