// Stand-in for ArcObjects .NET ADF (ESRI.ArcGIS.ADF and the ADF namespaces the code imports): COM object release.
using System;

namespace ESRI.ArcGIS.ADF
{
    public class ComReleaser
    {
        // No COM objects exist here; releasing closes what holds a file or reader open.
        public static void ReleaseCOMObject(object o)
        {
            if (o is IDisposable d) d.Dispose();
        }
    }
}

// Namespaces the code imports without using a type of them.
namespace ESRI.ArcGIS.ADF.CATIDs { public static class NamespaceMarker { } }
namespace ESRI.ArcGIS.ADF.COMSupport { public static class NamespaceMarker { } }
namespace ESRI.ArcGIS.ADF.CommonControls { public static class NamespaceMarker { } }
namespace ESRI.ArcGIS.ADF.Connection.Local { public static class NamespaceMarker { } }
namespace ESRI.ArcGIS.ADF.Identity { public static class NamespaceMarker { } }
