/*
 * Holds one rule's settings for checks such as registration: field indexes, a tolerance, a list of
 * match boundaries and a tolerance for join values, each a plain property with no validation.
 */
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 规则项,可用于配准检验等
    /// </summary>
    public class RuleItem : IRuleItem
    {
        private string description;
        private List<int> fieldIndexs;
        private double tolerance;

        /// <summary>
        /// This is read-only, and nothing in the class assigns description, so it returns null.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }

        }

        public List<int> FieldIndexs
        {
            get
            {
                return fieldIndexs;
            }
            set
            {
                fieldIndexs = value;
            }
        }

        public double Tolerance
        {
            get
            {
                return tolerance;
            }
            set
            {
                tolerance = value;
            }
        }



        /// <summary>
        /// Boundary stays null until assigned, as does FieldIndexs, so readers of either must
        /// handle null.
        /// </summary>
        private List<MatchBoundaryObject> boundary;

        public List<MatchBoundaryObject> Boundary
        {
            get { return boundary; }
            set { boundary = value; }
        }
        private double tolerance4JoinValue;

        public double Tolerance4JoinValue
        {
            get { return tolerance4JoinValue; }
            set { tolerance4JoinValue = value; }
        }

    }
}
