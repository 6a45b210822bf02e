/*
 * Declares the contract that each check rule implements: descriptive metadata, parameter
 * validation, an Execute step that records findings in Results, progress and log events, error
 * tallies by level, and several ways of writing errors and quality information to a database.
 * Because it is an interface, every implementer must supply every overload listed here, and each
 * property that has both accessors must be writable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

using Valralia.Data.DBEngine.DAS.BaseClasses;



namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    public interface IRule
    {
        /// <summary>
        /// 注册数据库所需ID(为规则序列号加检查项ID)
        /// </summary>
        string RuleExportDescription
        {
            set;
            get;
        }
        string RuleID
        {
            set;
            get;
        }
        /// <summary>
        /// 规则名字
        /// </summary>
        string Name
        {
            set;
            get;
        }

        string AliasName
        {
            set;
            get;
        }
        /// <summary>
        /// 检查类别
        /// </summary>
        string Category
        {
            set;
            get;
        }
        string CheckItemCategory
        {
            set;
            get;
        }
        System.TypeCode TypeCode
        {
            set;
            get;
        }
        /// <summary>
        /// 规则介绍
        /// </summary>
        string HelpString
        {
            set;
            get;
        }
        /// <summary>
        /// 检查结果
        /// </summary>
        List<CheckError> Results
        { 
            set; 
            get; 
        }
        /// <summary>
        /// 自定义一些信息
        /// </summary>
        object Tag
        {
            set;
            get;
        }
        /// <summary>
        /// 自定义属性
        /// </summary>
        object ExtendedAttribute
        { 
            set; 
            get; 
        }

        WhereClauses WhereClauses
        { 
            get; 
            set;
        }
        /// <summary>
        /// 规则执行进度
        /// </summary>
        event ExecuteProgressEventHandler OnProgress;
        /// <summary>
        /// 规则日志
        /// </summary>
        event ExecuteLogEventHandler OnLogChanged;

        /// <summary>
        /// 参数检查
        /// </summary>
        /// <returns>检查是否通过</returns>
        bool CheckParaValid();

        /// <summary>
        /// 执行规则,是否成功
        /// 通过Results记录检查结果
        /// </summary>
        bool Execute();
        /// <summary>
        /// 保存数据库
        /// </summary>
        /// <param name="checkItemCode">检查项编码</param>
        /// <returns>是否保存成功</returns>
        bool SaveErrors2DB(string checkItemCode, enumErrorType errorType, string ghCode);

        /// <summary>
        /// This is the second of three SaveErrors2DB overloads. It and the later single-count
        /// overload take the CheckItem object itself rather than its code, together with one or two
        /// counts.
        /// </summary>
        bool SaveErrors2DB(CheckItem checkItem, int savedcount, int totalCount);
        /// <summary>
        /// 获得日志信息
        /// </summary>
        /// <returns></returns>
        string GetLogMessage();

        /// <summary>
        /// Returns object, so callers must cast the result to the UI type they expect.
        /// </summary>
        object CheckControl(CheckItem chkItem, bool isViewCheckResult);
        bool Checked { set; get; }

        /// <summary>
        /// Counterpart of GetLogMessage, used to reset the log.
        /// </summary>
        void ClearLogMessage();

        CheckItem Item { set; get; }
        /// <summary>
        /// These are a total plus three per-level error tallies. Each one has a setter, so code
        /// outside the rule can also reset or overwrite them.
        /// </summary>
        int TotalCount { get; set; }
        int NormalErrorCount { get; set; }
        int ImportantErrorCount { get; set; }
        int VipErrorCount { get; set; }

        bool SaveQulityInfo2DB(string checkItemCode);
        bool SaveQulityInfo2DB(string checkItemCode, enumCheckErrorType type);

        bool SaveErrors2DB(CheckItem chkItem, int count);

        /// <summary>
        /// errObj is passed by ref, so an implementation may replace the caller's CheckError object
        /// outright, not only change its fields.
        /// </summary>
        void ProcessErrorLevel(CheckClass checkCls, IFeature pFeature, ref CheckError errObj);

        void ProcessErrorLevel(enumFeatureLevel featureLevel);

        /// <summary>
        /// The two overloads locate an error either from a feature or from a bare geometry.
        /// </summary>
        ErrorLoactionInfo GetLoacation(IFeature f);

        ErrorLoactionInfo GetLoacation(IGeometry g);

        string GetFieldName();

        bool ClearErrorInfo(string checkItemCode);

        string GetHtmlContent();

        /// <summary>
        /// Takes an origin and a target feature class, each paired with a feature ID, plus the
        /// error being described.
        /// </summary>
        string GetErrorDescription(IFeatureClass oraiginFeatureClass, int oraiginFeatureID, IFeatureClass targetFeatureClass, int targetFeatureID, ICheckError error);

        

    }
}
