/*
 * Builds metadata parser objects by reflection so that the concrete parser classes can be chosen
 * in configuration. Each factory method loads the assembly named by MetadataFileParserConfigUtil,
 * looks up the type named by the configured namespace and class name joined with a dot, creates it
 * with its parameterless constructor and casts it to MetadataParserClass. The Excel, text and MDB
 * methods follow the same steps and differ only in which configuration getters they call.
 */
using System;

namespace Valralia.ADF.GIS.CheckerCore
{
    class ReflectorOper
    {
        public static MetadataParserClass CreateExcelParserClass()
        {
            try
            {
                #region 反射Excel对应的解析器名称
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(MetadataFileParserConfigUtil.GetExcelParserAssemblyName());
                // The type name is the namespace and class name joined by a dot, for example
                // namespace N and class C give "N.C"; GetType returns null if no such type exists,
                // and CreateInstance then throws.
                System.Type t = assembly.GetType(MetadataFileParserConfigUtil.GetExcelParserNameSpace() + "." + MetadataFileParserConfigUtil.GetExcelParserClassName());
                object obj = System.Activator.CreateInstance(t);
                return (MetadataParserClass)obj;
                #endregion
            }
            catch
            {
                // Any failure, whether a bad assembly name, a missing type, a missing
                // parameterless constructor or a failed cast, is replaced by this one message
                // about MetadataFileParserConfig.xml, and the original exception is not kept.
                throw new Exception("请检查\"MetadataFileParserConfig.xml\"文件设置是否正确！");
            }
        }

        public static MetadataParserClass CreateTextParserClass()
        {
            try
            {
                #region 反射Textexcel对应的解析器名称
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(MetadataFileParserConfigUtil.GetTextParserAssemblyName());
                System.Type t = assembly.GetType(MetadataFileParserConfigUtil.GetTextParserNameSpace() + "." + MetadataFileParserConfigUtil.GetTextParserClassName());
                object obj = System.Activator.CreateInstance(t);
                return (MetadataParserClass)obj;
                #endregion
            }
            catch
            {
                throw new Exception("请检查\"MetadataFileParserConfig.xml\"文件设置是否正确！");
            }
        }

        public static MetadataParserClass CreateMDBParserClass()
        {
            try
            {
                #region 反射Excel对应的解析器名称
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(MetadataFileParserConfigUtil.GetMDBParserAssemblyName());
                System.Type t = assembly.GetType(MetadataFileParserConfigUtil.GetMDBParserNameSpace() + "." + MetadataFileParserConfigUtil.GetMDBParserClassName());
                object obj = System.Activator.CreateInstance(t);
                return (MetadataParserClass)obj;
                #endregion
            }
            catch
            {
                throw new Exception("请检查\"MetadataFileParserConfig.xml\"文件设置是否正确！");
            }
        }
    }
}
