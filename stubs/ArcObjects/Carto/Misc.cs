// Stand-in for ArcObjects (ESRI.ArcGIS.GlobeCore, ESRI.ArcGIS.Analyst3D): the code only imports these namespaces; each holds the one interface that names it.
namespace ESRI.ArcGIS.GlobeCore
{
    public interface IGlobe { }
}

namespace ESRI.ArcGIS.Analyst3D
{
    public interface IScene { }
}
