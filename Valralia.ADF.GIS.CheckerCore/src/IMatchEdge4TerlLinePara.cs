/*
 * Supplies the name of the elevation field for an edge-match parameter set.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IMatchEdge4TerlLinePara
    {
        string ElevationFieldName
        {
            get;
            set;
        }
    }
}
