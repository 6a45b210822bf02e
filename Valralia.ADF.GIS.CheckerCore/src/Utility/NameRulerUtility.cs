/*
 * Validates map-sheet numbers against scales and strips configured prefixes or suffixes from file
 * names. The first IsScaleMatch checks a number against a given scale through MapNoUtil.
 * IsStringMatch removes a literal or regular-expression affix described by a data object's naming
 * rule. The second IsScaleMatch derives the scale from the number itself. All methods are static
 * and share no state.
 */
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    public class NameRulerUtility
    {
        /// <summary>
        /// The 1:2,000,000 scale has its own validator, 1:250 goes to ValidMapNO together with the
        /// scale, and every other scale goes to ValidMapNOScale.
        /// </summary>
        public static bool IsScaleMatch(string mapNo, enumMapScale scaleType)
        {
            bool bRes = false; 
            if (scaleType == enumMapScale.em1_2000000)
            {
                bRes = MapNoUtil.ValidMapNo2K(mapNo);
            }
            else if(scaleType == enumMapScale.em1_250)
            {
                bRes = MapNoUtil.ValidMapNO(mapNo, scaleType);
            }
            else
            {
                bRes = MapNoUtil.ValidMapNOScale(mapNo, scaleType);
            }
            return bRes;
        }

        /// <summary>
        /// Returns true only when the affix matches, and then sets fileNameWithoutFix to the
        /// remainder; otherwise that argument is left untouched. Any exception, such as Substring
        /// on a name shorter than the affix, is logged and yields false.
        /// </summary>
        public static bool IsStringMatch(string fileName, GwDataObject curDataObject, ref string fileNameWithoutFix)
        {
            bool bRes = false;
            try
            {
                
                string preString = string.Empty;
                switch (curDataObject.DataNameRuler.CustomNameRuler.Type)
                {
                    case EnumCustomNameRulerType.String:
                        // Literal affixes are compared case-insensitively, e.g. prefix ABC with
                        // file name abcX01 leaves X01.
                        preString = curDataObject.DataNameRuler.CustomNameRuler.CustomString.ToUpper();
                        if (curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.PrefixStanderMapNo)
                        {//前缀
                            string tmpStr = fileName.Substring(0, preString.Length).ToUpper();
                            if (tmpStr == preString)
                            {
                                fileNameWithoutFix = fileName.Substring(preString.Length);
                                bRes = true;
                            }                           
                        }
                        else if(curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.SuffixStanderMapNo)
                        {//后缀
                            // For a suffix, a tail of the affix's length is compared, and the
                            // remainder is everything in front of it.
                            string tmpStr = fileName.Substring(fileName.Trim().Length - preString.Length).ToUpper();
                            if (tmpStr == preString)
                            {
                                fileNameWithoutFix = fileName.Substring(0, fileName.Length - preString.Length);
                                bRes = true;
                            }
                        }
                        break;
                    case EnumCustomNameRulerType.Placeholder:
                        // Anchors are stripped from the configured pattern so that it can be
                        // re-anchored at the start or end inside a non-capturing group. This
                        // comparison is case-sensitive.
                        preString = curDataObject.DataNameRuler.CustomNameRuler.Placeholder.RegexStringOfName.TrimStart('^').TrimEnd('$');
                        if (curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.PrefixStanderMapNo)
                        {//前缀
                            System.Text.RegularExpressions.Match preMatch = System.Text.RegularExpressions.Regex.Match(fileName, "^(?:" + preString + ")");
                            if (preMatch.Success)
                            {
                                fileNameWithoutFix = fileName.Substring(preMatch.Length);
                                bRes = true;
                            }
                        }
                        else if (curDataObject.DataNameRuler.FileNameRuler == EnumDataFileNameRuler.SuffixStanderMapNo)
                        {//后缀
                            // The suffix remainder ends where the match begins, e.g. pattern _\d+
                            // on map_12 leaves map.
                            System.Text.RegularExpressions.Match sufMatch = System.Text.RegularExpressions.Regex.Match(fileName, "(?:" + preString + ")$");
                            if (sufMatch.Success)
                            {
                                fileNameWithoutFix = fileName.Substring(0, sufMatch.Index);
                                bRes = true;
                            }
                        }
                        break;
                    // Plug-in rules are not handled here, so they always return false.
                    case EnumCustomNameRulerType.PlugIn:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error.Append(ex);
                bRes = false;
            }

            return bRes;
        }

        /// <summary>
        /// Infers the scale from the number itself. A hyphen routes the number to the 1:2,000,000
        /// check only, and any other number goes to the general validator, which also sets
        /// scaleType. When a hyphenated number fails, scaleType stays enumMapScale.enumNULL.
        /// </summary>
        public static bool IsScaleMatch(string mapNo, out enumMapScale scaleType)
        {
            scaleType = enumMapScale.enumNULL;
            bool bRes = false;
            
            if (mapNo.Contains("-"))
            {
                if (MapNoUtil.ValidMapNo2K(mapNo))
                {
                    scaleType = enumMapScale.em1_2000000;
                    bRes = true;
                }
            }
            else
            {
                bRes = MapNoUtil.ValidMapNO(mapNo, out scaleType);
            }
            return bRes;
        }

      
    }
}
