/*
 * Two operation kinds, add and edit, with fixed codes 0 and 1.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    public enum enumOpType
    {
        Add = 0,
        Edit = 1,
    }
}
