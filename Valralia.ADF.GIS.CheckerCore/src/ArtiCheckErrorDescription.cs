/*
 * Holds the configured error descriptions and picks out the ones for one map scale. Each
 * ErrorDescription is a plain record whose four values map to XML attributes of the same names, so
 * the list can be filled from an XML file by XmlSerializer. GetErrorDescriptions reads the list
 * set through ErrorDescriptions and returns a new list, leaving the stored one unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class ArtiCheckErrorDescription
    {
        #region private field

        /// <summary>
        /// Starts as null and is filled only through the ErrorDescriptions setter, usually by
        /// deserialization.
        /// </summary>
        private List<ErrorDescription> _errorDescriptions;

        #endregion

        #region public method

        /// <summary>
        /// 获取或设置错误说明集合
        /// </summary>
        public List<ErrorDescription> ErrorDescriptions
        {
            set { _errorDescriptions = value; }
            get { return _errorDescriptions; }
        }

        /// <summary>
        /// 获得错误说明配置项
        /// </summary>
        /// <param name="mapScale"></param>
        /// <returns></returns>
        public List<ErrorDescription> GetErrorDescriptions(enumMapScale mapScale)
        {
            List<ErrorDescription> descriptions = new List<ErrorDescription>();
            // If the list was never set, the foreach throws NullReferenceException, which is
            // caught and logged, and the caller gets an empty list rather than an exception.
            try
            {
                foreach (ErrorDescription des in _errorDescriptions)
                {
                    // ErrorDescription does not override Equals, so Contains compares references:
                    // the same instance listed twice is added once, but two separate entries with
                    // equal values are both kept.
                    if (des.MapScale == mapScale && !descriptions.Contains(des))
                        descriptions.Add(des);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error.Append(e);
            }
            return descriptions;
        }
        #endregion
    }

    #region 错误说明类
    /// <summary>
    /// 错误说明类
    /// </summary>
    [Serializable]
    public class ErrorDescription
    {
        #region private field

        private string _errorType;
        private enumMapScale _mapScale;
        private string _description;
        private string _featureLevel;

        #endregion

        #region public method

        /// <summary>
        /// 获取或设置错误类型
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ErrorType")]
        public string ErrorType
        {
            set { _errorType = value; }
            get { return _errorType; }
        }
        /// <summary>
        /// 获取或设置适用的比例尺
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("MapScale")]
        public enumMapScale MapScale
        {
            set { _mapScale = value; }
            get { return _mapScale; }
        }
        /// <summary>
        /// 获取或设置错误说明
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Description")]
        public string Description
        {
            set { _description = value; }
            get { return _description; }
        }
        /// <summary>
        /// 获取或设置要素级别
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("FeatureLevel")]
        public string FeatureLevel
        {
            set { _featureLevel = value; }
            get { return _featureLevel; }
        }

        #endregion
    }
    #endregion
}
