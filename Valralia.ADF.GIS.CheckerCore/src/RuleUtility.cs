/*
 * Finds quality-check rule classes by reflection and creates them as RuleBase objects, either from
 * the running assembly or from an assembly loaded from a file path. The three listing methods
 * share one scan. It walks every type and each of its interfaces, skips the IDALBase`1 interface,
 * and matches an interface by its full name with case ignored. For each match it creates an
 * instance of the type, unless the type is abstract or named RuleBase. CreateRule instead builds a
 * single rule by putting the rule namespace in front of the class name it is given.
 */
using System;
using System.Collections.Generic;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using System.Reflection;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 规则类
    /// </summary>
    public class RuleUtility
    {
        /// <summary>
        /// 规则接口类型
        /// </summary>
        private const string CONST_RuleInterfaceType = "Valralia.ADF.GIS.CheckerCore.Rules.IRule";
        /// <summary>
        /// Second interface name that GetRules() and GetRulesByRuleAssmbly accept alongside
        /// CONST_RuleInterfaceType; GetRules(string) does not check it.
        /// </summary>
        private const string CONST_RasterInterFaceType = "Valralia.RasterChecker.Core.Rules.IRule";

        /// <summary>
        /// 规则命名空间
        /// </summary>
        private const string CONST_RuleNamespace = "Valralia.ADF.GIS.CheckerCore.Rules";

        /// <summary>
        /// Type name that the scans never instantiate, even when it is concrete and implements a
        /// rule interface.
        /// </summary>
        private const string CONST_Name_BaseRule = "RuleBase";

        private const string CONST_RuleName = "Name";

        private const string CONST_RuleAliasName = "AliasName";

        /// <summary>
        /// 创建规则
        /// </summary>
        /// <param name="ruleName"></param>
        /// <returns></returns>
        public static RuleBase CreateRule(string ruleName)
        {
            RuleBase checkRule = null;
            // Returns null when no type of that name exists in this assembly's rule namespace,
            // because the lookup yields null rather than throwing.
            checkRule = CreateBaseRuleByAssembly(ruleName);//先从程序集中创建RULE
            return checkRule;
        }

        /// <summary>
        /// 取得当前程序集中所有质检规则
        /// </summary>
        /// <returns></returns>
        public static List<RuleBase> GetRules()
        {
            List<RuleBase> result = new List<RuleBase>();
            // Only the assembly that contains this class is scanned, so rule types defined in
            // other loaded assemblies are not returned here.
            System.Reflection.Assembly pAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            Type[] typeArray = pAssembly.GetTypes();
            foreach (Type pType in typeArray)
            {
                Type[] pInterfaceTypeArr = pType.GetInterfaces();
                foreach (Type pInterface in pInterfaceTypeArr)
                {
                    // The interface is matched by its simple generic name, so any one-parameter
                    // generic interface called IDALBase is skipped, whatever its namespace.
                    if (pInterface.Name == "IDALBase`1")
                    {
                        //跳过数据层，业务层接口
                        continue;
                    }
                    // Both sides are lower-cased, so case is ignored; a type that implements both
                    // interface names matches twice and is instantiated and added twice.
                    if (pInterface.FullName.ToLower() == RuleUtility.CONST_RuleInterfaceType.ToLower()||
                        pInterface.FullName.ToLower() == RuleUtility.CONST_RasterInterFaceType.ToLower())
                    {
                        if (pType.IsAbstract == false && pType.Name!=RuleUtility.CONST_Name_BaseRule)
                        {
                            // CreateInstance looks the type up by full name and runs its public
                            // parameterless constructor; a type without one throws
                            // MissingMethodException and aborts the whole scan.
                            object pRuleObj = pAssembly.CreateInstance(pType.FullName);
                            // The as-cast yields null for an instance that is not a RuleBase, and
                            // that null is still added to the list.
                            result.Add(pRuleObj as RuleBase);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 取得指定的规则集
        /// </summary>
        /// <returns></returns>
        public static List<RuleBase> GetRulesByRuleAssmbly(string ruleDLL)
        {
            List<RuleBase> result = new List<RuleBase>();
            // Assembly.LoadFile needs an absolute path: a relative path throws ArgumentException,
            // and a missing file throws FileNotFoundException. GetTypes throws
            // ReflectionTypeLoadException if some types in the file cannot be loaded.
            System.Reflection.Assembly pAssembly = System.Reflection.Assembly.LoadFile(ruleDLL);
            Type[] typeArray = pAssembly.GetTypes();
            foreach (Type pType in typeArray)
            {
                Type[] pInterfaceTypeArr = pType.GetInterfaces();
                foreach (Type pInterface in pInterfaceTypeArr)
                {
                    if (pInterface.Name == "IDALBase`1")
                    {
                        //跳过数据层，业务层接口
                        continue;
                    }
                    if (pInterface.FullName.ToLower() == RuleUtility.CONST_RuleInterfaceType.ToLower() ||
                        pInterface.FullName.ToLower() == RuleUtility.CONST_RasterInterFaceType.ToLower())
                    {
                        if (pType.IsAbstract == false && pType.Name != RuleUtility.CONST_Name_BaseRule)
                        {
                            object pRuleObj = pAssembly.CreateInstance(pType.FullName);
                            result.Add(pRuleObj as RuleBase);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 取得指定插件集中的所有质检规则
        /// </summary>
        /// <param name="PlugInDllPath">指定插件路径</param>
        /// <returns>返回所有RuleBase类型的数据</returns>
        public static List<RuleBase> GetRules(string PlugInDllPath)
        {
            List<RuleBase> result = new List<RuleBase>();
            System.Reflection.Assembly pAssembly = System.Reflection.Assembly.LoadFile(PlugInDllPath);
            Type[] typeArray = pAssembly.GetTypes();
            foreach (Type pType in typeArray)
            {
                Type[] pInterfaceTypeArr = pType.GetInterfaces();
                foreach (Type pInterface in pInterfaceTypeArr)
                {
                    if (pInterface.Name == "IDALBase`1")
                    {
                        //跳过数据层，业务层接口
                        continue;
                    }
                    // Unlike the other two scans, this one accepts only CONST_RuleInterfaceType,
                    // so types that implement only the raster interface are left out.
                    if (pInterface.FullName.ToLower() == RuleUtility.CONST_RuleInterfaceType.ToLower())
                    {
                        if (pType.IsAbstract == false && pType.Name != RuleUtility.CONST_Name_BaseRule)
                        {
                            object pRuleObj = pAssembly.CreateInstance(pType.FullName);
                            result.Add(pRuleObj as RuleBase);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 从程序集中获取一个规则
        /// </summary>
        /// <param name="ruleName"></param>
        /// <returns></returns>
        private static  RuleBase CreateBaseRuleByAssembly(string ruleName)
        {
            string CONST_RuleNamespace = "Valralia.ADF.GIS.CheckerCore.Rules";
            RuleBase rule = null;
           
            //获取该类型
            System.Reflection.Assembly pAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The full name is the namespace, a dot and ruleName, so "Foo" becomes
            // Valralia.ADF.GIS.CheckerCore.Rules.Foo. The match is case-sensitive. An unknown name
            // makes CreateInstance return null, while a found type that is not a RuleBase makes
            // the cast throw InvalidCastException.
            rule = (RuleBase)pAssembly.CreateInstance(CONST_RuleNamespace + "." + ruleName);
            return rule;
        }
    }
}
