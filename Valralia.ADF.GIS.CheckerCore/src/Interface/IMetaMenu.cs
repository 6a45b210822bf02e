/*
 * Supplies a menu registry for metadata menus of a given version string.
 */
using Valralia.ADF.MIS.Utility.UI;

namespace Valralia.ADF.GIS.CheckerCore.Interface
{
    public interface IMetaMenu
    {
        MenuRegistryHelper GetMetaMenu(string version);
    }
}
