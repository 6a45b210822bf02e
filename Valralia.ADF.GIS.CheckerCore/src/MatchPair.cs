/*
 * Serializable pairing of one key string with a list of strings matched to it, used as the element
 * type of MatchPairs. MatchValue starts null; no list exists until one is assigned.
 */
namespace Valralia.ADF.GIS.CheckerCore
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    [Serializable]
    public class MatchPair
    {
        private string _key;
        private List<string> _matchValue;

        public string Key
        {
            get
            {
                return this._key;
            }
            set
            {
                this._key = value;
            }
        }

        public List<string> MatchValue
        {
            get
            {
                return this._matchValue;
            }
            set
            {
                this._matchValue = value;
            }
        }
    }
}
