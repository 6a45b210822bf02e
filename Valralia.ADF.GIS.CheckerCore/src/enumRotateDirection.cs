/*
 * Rotation direction whose Description attributes carry the display text for clockwise and
 * counterclockwise.
 */
using System.ComponentModel;

namespace Valralia.ADF.GIS.CheckerCore
{
    public enum enumRotateDirection
    {
        [Description("顺时针")]
        CW,
        [Description("逆时针")]
        CCW
    }
}
