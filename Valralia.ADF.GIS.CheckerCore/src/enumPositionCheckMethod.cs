/*
 * Two serializable position check methods; Normal is the default zero value.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public enum enumPositionCheckMethod
    {
        Normal = 0,
        ByBitImage = 1
    }
}
