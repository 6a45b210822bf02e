using System;

namespace Valralia.ADF.GIS.Catalog
{
    /// <summary>A named map scheme (a set of layers shown together).</summary>
    [Serializable]
    public class GwMapScheme
    {
    }
}
