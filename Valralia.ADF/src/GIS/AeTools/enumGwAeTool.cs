namespace Valralia.ADF.GIS.AeTools
{
    /// <summary>Map commands a map control runs by name (the member's name is the command's name).</summary>
    public enum enumGwAeTool
    {
        /// <summary>Redraws the map.</summary>
        cmdRedrawmap,
    }
}
