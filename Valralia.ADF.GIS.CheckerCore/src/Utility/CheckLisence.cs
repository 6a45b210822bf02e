/*
 * Declares an empty class with only a constructor.
 */
namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class CheckLisence
    {
        public CheckLisence()
        {
        }
    }
}
