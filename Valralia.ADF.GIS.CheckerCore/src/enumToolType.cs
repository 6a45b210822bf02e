/*
 * Drawing tool kinds are numbered from 1, so the default zero matches no member.
 */
using System;
namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public enum enumToolType
    {
        DrawPoint = 1,
        DrawLine = 2,
        DrawPolygon = 3
    }
}
