/*
 * Extends the expression evaluation environment so that the ContourMatrix cell at the inherited
 * Row and Col reads as a string.
 */
using Valralia.ADF.GIS.ArcEngine.Utility.Expression;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查求值环境
    /// </summary>
    public class CheckContourEvn : Environment
    {
        public override string ForString
        {
            get
            {
                // Only a cell equal to 1 gives "1" and every other value gives "0"; ContourMatrix
                // must be set, with Row and Col in range.
                return (this.ContourMatrix[base.Row, base.Col] == 1) ? "1" : "0";
            }
        }


        #region 成员变量
        /// <summary>
        /// 要素的Geometry类型
        /// </summary>
        public GeometryType Geometry;
        /// <summary>
        /// 等高线值矩阵
        /// </summary>
        public int[,] ContourMatrix;
        #endregion


    }
}
