/*
 * Generic contract for loading a list of records of a DALBase-derived type.
 */
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    public interface IDALBase<T> where T : DALBase
    {
        IList<T> Select();
    }
}
