/*
 * Turns a FeatureJoinDataSource into a comma-separated string and back, so it can be shown and
 * edited as text in a property grid. The string form is the workspace path, the layer name and an
 * optional alias. Any input that does not fit this form is handed to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    /// <summary>
    /// 要素连接数据源转换器
    /// </summary>
    public class FeatureJoinDataSourceConverter : TypeConverter
    {
        FeatureJoinDataSource _feaTureJoinDataSource = null;
        /// <summary>
        /// 是否可以将 FeatureJoinDataSource 从某个类型转换为 FeatureJoinDataSource
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// 将指定对象转换为 FeatureJoinDataSource
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Anything other than a string goes to the base converter. A null value also fails the
            // is test, so it takes the same path.
            if (!(value is string) || value == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            string strOrgValue = value as string;
            // Splitting on every comma means none of the three fields may contain a comma, or the
            // later fields shift. For example, D:\gis\base.gdb,Road,RoadAlias yields path
            // D:\gis\base.gdb, layer Road and alias RoadAlias.
            string[] strInfoArr = strOrgValue.Split(new char[]{','});
            // A value with no comma cannot supply both a path and a layer, so it is handed to the
            // base converter.
            if (strInfoArr.Length < 2)
            {
                return base.ConvertFrom(context, culture, value);
            }

            FeatureJoinDataSource feaJoinDataSource = new FeatureJoinDataSource();
            feaJoinDataSource.StrWorkSpacePath = strInfoArr[0].ToString();
            feaJoinDataSource.StrLayerName = strInfoArr[1].ToString();
            // The alias is optional. Any parts after the third are ignored.
            if (strInfoArr.Length > 2 )
            {
                feaJoinDataSource.StrAliaName = strInfoArr[2].ToString();
            }
            return feaJoinDataSource;
        }
        
        /// <summary>
        /// 将指定对象转换为指定的类型
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object  ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType != typeof(string) || value == null || !(value is FeatureJoinDataSource))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }

            FeatureJoinDataSource feaJoinDataSource = (FeatureJoinDataSource)value;

            // All three fields are always written, so an empty alias leaves a trailing comma, as
            // in path,layer,. Reading that string back gives three parts and an empty alias, so
            // the round trip holds.
            string strFeatureJoinDataSource = feaJoinDataSource.StrWorkSpacePath + "," + feaJoinDataSource.StrLayerName + "," +
                                            feaJoinDataSource.StrAliaName;
            return strFeatureJoinDataSource;
        }

        /// <summary>
        /// 是否可以将 FeatureJoinDataSource 转换为指定类型
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }		
	}
}
