using System;

namespace Valralia.ADF.GIS.ArcEngine.Utility.Expression
{
    /// <summary>Geometry kinds an expression environment can describe.</summary>
    [Serializable]
    public enum GeometryType
    {
        Unknown = 0,
        Point = 1,
        Line = 2,
        Polygon = 3,
    }

    /// <summary>
    /// Evaluation environment of an expression over a grid of cells: the current cell (Row, Col) and the text
    /// the current cell stands for in the expression (ForString).
    /// </summary>
    [Serializable]
    public abstract class Environment
    {
        /// <summary>Row of the current cell.</summary>
        public int Row { get; set; }

        /// <summary>Column of the current cell.</summary>
        public int Col { get; set; }

        /// <summary>The text of the current cell as used in the expression.</summary>
        public virtual string ForString
        {
            get { return string.Empty; }
        }
    }
}
