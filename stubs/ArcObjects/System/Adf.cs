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
