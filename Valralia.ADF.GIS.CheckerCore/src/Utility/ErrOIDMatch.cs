/*
 * Keeps pairs of object IDs in a list in the order they were added, and the order within each pair
 * is significant. The container can refuse a pair whose reversed form is already stored. Contains
 * relies on ErrOIDMatch.Equals, which compares both IDs position by position. ContainsRevertMatch
 * looks for the swapped pair instead, and the indexer returns null for any index out of range.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class ErrOIDMatchContainer
    {
        private List<ErrOIDMatch> errOIDMatchContainer;
        public ErrOIDMatchContainer()
        {
            errOIDMatchContainer = new List<ErrOIDMatch>();
        }

        /// <summary>
        /// With the default true, every pair is appended, including exact duplicates and reversed
        /// pairs.
        /// </summary>
        private bool allowRevertMatch = true;
        public bool AllowRevertMatch
        {
            get
            {
                return allowRevertMatch;
            }
            set
            {
                allowRevertMatch = value;
            }
        }

        public void Add(int firstOID,int secOID)
        {
            ErrOIDMatch match = new ErrOIDMatch( firstOID,  secOID);
            Add(match);
        }
        public void Add(ErrOIDMatch errMatch)
        {
            // When reverse matches are not allowed, only the swapped pair blocks an addition.
            // Adding (3,7) after (7,3) is skipped, but adding (3,7) twice keeps both. A pair like
            // (5,5) is its own reverse, so a second (5,5) is skipped.
            if (AllowRevertMatch)
            {
                errOIDMatchContainer.Add(errMatch);
            }
            else
            {
                if (ContainsRevertMatch(errMatch) == false)
                {
                    errOIDMatchContainer.Add(errMatch);
                }
            }

        }

        /// <summary>
        /// This is a linear scan with an order-sensitive comparison, so (3,7) does not match a
        /// stored (7,3).
        /// </summary>
        public bool Contains(ErrOIDMatch errMatch)
        {
            ErrOIDMatch storedMatch = null;
            for (int i = 0; i < errOIDMatchContainer.Count; i++)
            {
                storedMatch = errOIDMatchContainer[i];
                if (storedMatch.Equals(errMatch))
                {
                    return true;
                }
            }
            return false;
        }



        public bool Contains(int firstOID, int secOID)
        {
            ErrOIDMatch errMatch = new ErrOIDMatch(firstOID, secOID);
            return Contains(errMatch);
        }

        public bool ContainsRevertMatch(ErrOIDMatch errMatch)
        {
            return ContainsRevertMatch(errMatch.FirstOID, errMatch.SecOID);
        }

        /// <summary>
        /// Only swapped order is tested here; for example, a stored (7,3) matches the arguments 3
        /// and 7.
        /// </summary>
        public bool ContainsRevertMatch(int firstOID, int secOID)
        {
            ErrOIDMatch storedMatch = null;
            for (int i = 0; i < errOIDMatchContainer.Count; i++)
            {
                storedMatch = errOIDMatchContainer[i];
                if (storedMatch.FirstOID == secOID && storedMatch.SecOID == firstOID)
                {
                    return true;
                }
            }
            return false;
        }

        public int Count
        {
            get
            {
                return errOIDMatchContainer.Count;
            }
        }

        /// <summary>
        /// An index out of range returns null rather than throwing, so callers have to check for
        /// null.
        /// </summary>
        public ErrOIDMatch this[int index]
        {
            get
            {
                if (index >= 0 && index < errOIDMatchContainer.Count)
                {
                    return errOIDMatchContainer[index];
                }
                else
                {
                    return null;
                }
            }

        }
    }

    public class ErrOIDMatch
    {
        private int _firstOID;
        public int FirstOID
        {
            get
            {
                return _firstOID;
            }
            set
            {
                _firstOID = value;
            }
        }
        private int _secOID;
        public int SecOID
        {
            get
            {
                return _secOID;
            }
            set
            {
                _secOID = value;
            }
        }
        /// <summary>
        /// The parameterless constructor leaves both IDs at zero until the properties are set.
        /// </summary>
        public ErrOIDMatch()
        {
        }
        public ErrOIDMatch(int firstOID, int secOID)
        {
            _firstOID = firstOID;
            _secOID = secOID;
        }
        /// <summary>
        /// Any object that is not an ErrOIDMatch, null included, is unequal; otherwise both IDs
        /// must match in the same positions.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ErrOIDMatch))
            {
                return false;
            }
            ErrOIDMatch newErrOIDMatch = obj as ErrOIDMatch;
            if (newErrOIDMatch.FirstOID != _firstOID)
            {
                return false;
            }
            if (newErrOIDMatch.SecOID != _secOID)
            {
                return false;
            }
            return true;
        }
    }
}
