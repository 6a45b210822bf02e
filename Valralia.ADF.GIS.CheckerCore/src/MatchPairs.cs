/*
 * Serializable wrapper around a list of MatchPair entries, edited in a property grid through
 * MathPairsUITypeEditor and displayed through MathPairsConverter. CheckPairs starts null until a
 * list is assigned.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.CompilerServices;

    [Serializable, Editor(typeof(MathPairsUITypeEditor), typeof(UITypeEditor)), TypeConverter(typeof(MathPairsConverter))]
    public class MatchPairs
    {
        private List<MatchPair> _checkPairs;

        public List<MatchPair> CheckPairs
        {
            get
            {
                return this._checkPairs;
            }
            set
            {
                this._checkPairs = value;
            }
        }
    }
}
