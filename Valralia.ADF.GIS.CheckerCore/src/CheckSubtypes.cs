/*
 * Keeps the subtype field name of a feature class and a name-to-code map of its subtypes, plus a
 * selected code that starts at -1. Assigning CheckClass reads its source feature class and, when
 * there is one, runs InitSubtypes, which fills both values through getSubtypes. The two lookup
 * methods then scan that map in either direction. Failures while reading subtypes are logged
 * rather than thrown.
 */
using System;
using Valralia.ADF.MIS.Utility.Log;
using System.Collections;
using ESRI.ArcGIS.Geodatabase;
using System.Collections.Generic;
using ESRI.ArcGIS.ADF;
namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 矢量数据集，并且支持组件化的功能类
    /// </summary>
    [Serializable]
    public class CheckSubtypes
    {
        private CheckClass checkClass;

        /// <summary>
        /// 获取矢量数据集。
        /// </summary>
        /// <returns></returns>
        public CheckClass CheckClass
        {
            get
            {
                return checkClass;
            }
            set
            {
                checkClass = value;
                // Only a non-null source feature class triggers a reload; otherwise the map and
                // field name from the earlier class are kept.
                IFeatureClass pFeatureClass = checkClass.GetSourceFeatureClass();
                if (pFeatureClass != null)
                {
                    InitSubtypes(pFeatureClass);
                }
            }
        }

        private string subtypeFieldName;

        /// <summary>
        /// 要素类组件化的字段名称
        /// </summary>
        public string SubtypeFieldName
        {
            get
            {
                return subtypeFieldName;
            }
            set
            {
                subtypeFieldName = value;
            }
        }

        /// <summary>
        /// Starts at -1 from the constructor, the same value getSubtypeCodeByName returns for an
        /// unknown name.
        /// </summary>
        private int selSubtype;
        /// <summary>
        /// 所选择的组件
        /// </summary>
        public int SelSubtype
        {
            get
            {
                return selSubtype;
            }
            set
            {
                selSubtype = value;
            }
        }


        public CheckSubtypes()
        {
            selSubtype = -1;
            // Starts empty so both lookups work before any feature class is loaded, returning ""
            // or -1.
            subtypes=new Dictionary<string,int>();
        }

        private IDictionary<string,int> subtypes;
        /// <summary>
        /// 数据集下所有的组件化编号和名字，注意只有第一层级的编号，即FCSubType=1形式的。
        /// </summary>
        public IDictionary<string,int> Subtypes
        {
            get
            {
                return subtypes;
            }
            set
            {
                subtypes = value;
            }
        }

        /// <summary>
        /// 获取数据集的组件名
        /// </summary>
        /// <param name="featureClass"></param>
        public void InitSubtypes(IFeatureClass featureClass)
        {
            try
            {
                // This is a hard cast, so a feature class without ISubtypes throws here. The catch
                // only logs, which leaves the earlier field name and map in place.
                ISubtypes subtype = (ISubtypes)featureClass;
                this.subtypeFieldName = subtype.SubtypeFieldName;
                // getSubtypes also assigns the field itself, so this line stores the same object
                // it just built.
                this.subtypes = getSubtypes(featureClass);
            }
            catch (Exception err)
            {
                LogHelper.Error.Append(err);
            }
            
        }
        private IDictionary<string,int> getSubtypes(IFeatureClass featureClass)
        {
            // The field is replaced before reading. A class without subtypes then leaves the map
            // empty, and a failure partway leaves it partly filled; neither case keeps the
            // previous class's entries.
            subtypes = new Dictionary<string, int>();

            string subTypeName;
            int subTypeCode;

            ISubtypes pSubTypes = (ISubtypes)featureClass;
            if ((pSubTypes == null)||(!pSubTypes.HasSubtype))
            {
                return subtypes;
            }

            IEnumSubtype pEnuSub = pSubTypes.Subtypes;
            pEnuSub.Reset();
            try
            {
                // The loop stops at an empty name, and code 0 is skipped, so it is never added. A
                // duplicate name makes Add throw; that is logged, and the entries added so far are
                // kept.
                while (!string.IsNullOrEmpty(subTypeName = pEnuSub.Next(out subTypeCode)))
                {
                    if(subTypeCode==0)
                    {
                        continue ;
                    }
                    // The key is the name looked up again by code, not the name the enumerator
                    // returned.
                    subTypeName = pSubTypes.get_SubtypeName(subTypeCode);
                    subtypes.Add(subTypeName, subTypeCode);
                }
            }
            catch (System.Exception err)
            {
                LogHelper.Error.Append (err);
            }
            return subtypes;
        }

        /// <summary>
        /// 根据组件编码获取名字
        /// </summary>
        /// <param name="subtypeCode"></param>
        /// <returns></returns>
        public string getSubtypeNameByCode(int subtypeCode)
        {
            // Returns "" when no entry has this code, which includes code 0 because it is never
            // stored.
            string name = "";
            foreach (KeyValuePair<string, int> pair in subtypes)
            {
                if (pair.Value == subtypeCode)
                {
                    name = pair.Key;
                    break;
                }
            }
            return name;
        }

        /// <summary>
        /// 根据组件名字获取编码
        /// </summary>
        /// <param name="subtypeName"></param>
        /// <returns></returns>
        public int getSubtypeCodeByName(string subtypeName)
        {
            // Returns -1 when the name is absent; the == comparison is ordinal and case-sensitive.
            int code = -1;
            foreach (KeyValuePair<string, int> pair in subtypes)
            {
                if (pair.Key == subtypeName)
                {
                    code = pair.Value;
                    break;
                }
            }
            return code;
        }

    }

   
}
