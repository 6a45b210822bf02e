/*
 * Holds one quality-check finding: the rule and check item that raised it, the layer, field and
 * feature it concerns, its level and its ignore and confirm flags, and optional detail objects for
 * location, plane precision, elevation-point and contour errors. The instance methods Add, Update
 * and Delete hand the object itself to the shared CheckErrorDAL singleton. Each one first assigns
 * the singleton's Model and then calls the matching operation, so that assignment must come
 * directly before each call. The static members run counts, paged queries and lookups against the
 * same singleton. Most properties carry ComponentModel attributes that decide how a PropertyGrid
 * groups, hides or locks them.
 */
using System;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Utility;
using System.Collections;
using System.Collections.Generic;

using System.Drawing;

using Valralia.ADF.GIS.CheckerCore.Modify;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 错误对象
    /// </summary>
    [Serializable]
    public class CheckError : ICheckError
    {
        /// <summary>
        /// constructor
        /// </summary>
        public CheckError()
        {
            // Every new error starts with this level string unless ErrorLevel is assigned later.
            // Clone assigns ErrorLevel from its source, so a source whose level is null gives a
            // copy whose level is also null, not this default.
            errorLevel = "一般错误";
        }
        /// <summary>
        /// 图斑号
        /// </summary>
        private int id;
        /// <summary>
        /// 质检项目对应的StringXMLServer的Code
        /// </summary>
        private string _CheckItemCode;
        /// <summary>
        /// 属性值错误描述与实际值
        /// </summary>
        private string _ModifyDesc;
        /// <summary>
        /// 检查规则
        /// </summary>
        private Rules.IRule rule;
        /// <summary>
        /// 是否修改过
        /// </summary>
        private bool _IsModify;
        private string _checkItemName;
        private enumCheckErrorType _classify;

        /// <summary>
        /// 错误特征等级
        /// </summary>
        private enumFeatureLevel _featureLevel;

        /// <summary>
        /// Holds what IsTopoRule last computed or what its setter last stored. The getter
        /// recomputes it from the rule on every read, so a stored value does not survive the next
        /// read.
        /// </summary>
        private int _isTopoRule;


        /// <summary>
        /// 特征异常描述
        /// </summary>
        private string _ExceptionDesc = string.Empty;

        /// <summary>
        /// The key and value strings are kept exactly as given; this class neither checks them nor
        /// combines them.
        /// </summary>
        public string ExtentKey
        {
            get
            {
                return _extentKey;
            }
            set
            {
                _extentKey = value;
            }
        }
        public string ExtentValue
        {
            get
            {
                return _extentValue;
            }
            set
            {
                _extentValue = value;
            }
        }
        /// <summary>
        /// Browsable(false) hides this property from a PropertyGrid, as it does for most
        /// identifying properties below. The backing field is still serialized and can still be set
        /// in code.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string CheckObjectFile
        {
            get
            {
                return _checkObjectFile;
            }
            set
            {
                _checkObjectFile = value;
            }
        }
        /// <summary>
        /// UpdateException passes this value, not ErrorFeatureOID, to the DAL as the key for the
        /// flag update. It must therefore hold the stored record's ID before that call is made.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public int ID
        {
            set { id = value; }
            get { return this.id; }
        }

        [System.ComponentModel.Browsable(false)]
        public string CheckItemCode
        {
            set { _CheckItemCode = value; }
            get { return this._CheckItemCode; }
        }

        /// <summary>
        /// The setter only changes the flag in memory. Nothing is persisted until Add or Update
        /// hands the whole object to the DAL.
        /// </summary>
        public bool IsModify
        {
            set
            {
                _IsModify = value;
            }
            get { return _IsModify; }
        }

        public string ModifyDesc
        {
            get { return _ModifyDesc; }
            set { _ModifyDesc = value; }
        }
        /// <summary>
        /// 预览镇图片
        /// </summary>
        public System.Drawing.Image ErrorImage
        {
            set { this._errorImage = value; }
            get { return this._errorImage; }
        }

        /// <summary>
        /// 特征异常描述
        /// </summary>
        public String ExceptionDesc
        {
            get { return _ExceptionDesc; }
            set { _ExceptionDesc = value; }
        }

        /// <summary>
        /// 规则名称
        /// </summary>
        public String CheckItemName
        {
            get { return _checkItemName; }
            set { _checkItemName = value; }
        }

        /// <summary>
        /// 错误要素级别
        /// </summary>
        public enumFeatureLevel FeatureLevel
        {
            get { return _featureLevel; }
            set { _featureLevel = value; }
        }
        /// <summary>
        /// 检查错误详细信息
        /// </summary>
        public enumCheckErrorType Classify
        {
            get { return _classify; }
            set { _classify = value; }
        }

        /// <summary>
        /// Returns 1 when Rule is a TopologyRuleBase, which includes single-layer rules such as
        /// LineNoIntersection, and 0 otherwise. It also returns 0 when Rule is null, because the is
        /// test fails on null. A value written through the setter lasts only until the next read.
        /// </summary>
        public int IsTopoRule
        {
            get
            {
                if (rule is TopologyRuleBase)
                {
                    _isTopoRule = 1;
                }
                else
                {
                    _isTopoRule = 0;
                }

                return _isTopoRule;
            }
            set
            {
                _isTopoRule = value;
            }
        }

        public ErrorLoactionInfo ErrorLocateInfo
        {
            get
            {
                return _errorlocateInfo;
            }
            set { _errorlocateInfo = value; }
        }

        /// <summary>
        /// Clone carries this plane-precision detail over to the copy, but it does not carry the
        /// elevation-point or contour details declared below.
        /// </summary>
        public PlanePositionPrecision PositionPrecisionInfo
        {
            get
            {
                return _positionPrecisionInfo;
            }
            set { _positionPrecisionInfo = value; }
        }

        public ElevationPointError ElevationPointErrorInfo
        {
            get { return _elevationPointErrorInfo; }
            set { _elevationPointErrorInfo = value; }
        }

        public ContourElevationError ContourElevationErrorInfo
        {
            get { return contourElevationErrorInfo; }
            set { contourElevationErrorInfo = value; }
        }

        /// <summary>
        /// 错误的摄入值，即该错误所造成的错误数量
        /// </summary>
        public double ErrorInValue
        {
            get { return _errorInValue; }
            set { _errorInValue = value; }
        }

        /// <summary>
        /// 检查出该错误的规则
        /// </summary>
        [System.ComponentModel.Description("检查出该错误的规则")]
        [System.ComponentModel.DisplayName("质检规则")]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public Rules.IRule Rule
        {

            // Changing the rule changes what IsTopoRule reports the next time it is read.
            set { rule = value; }
            get { return this.rule; }
        }

        /// <summary>
        /// 图形错误定位对象
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("定位对象:")]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.Description("非图形错误定位对象")]
        public ErrorLocation ErrLocation
        {
            get { return _errLocation; }
            set { _errLocation = value; }
        }

        /// <summary>
        /// 检查项类型
        /// </summary>
        private string checkItemCategory;
        /// <summary>
        /// 错误等级
        /// </summary>
        private string errorLevel;
        /// <summary>
        /// 是否忽略此错误
        /// </summary>
        private bool isException = false;
        /// <summary>
        /// 是否确认此错误
        /// </summary>
        private bool isConfimed = true;
        /// <summary>
        /// 错误描述
        /// </summary>
        private string errorDescription;
        /// <summary>
        /// 图层名称
        /// </summary>
        private string layerName;
        /// <summary>
        /// 相关图层名称
        /// </summary>
        private string relatedLayerName;
        /// <summary>
        /// 字段名称
        /// </summary>
        private string fieldName;
        /// <summary>
        /// 数据源（数据集/数据文件 全名称）
        /// </summary>
        private string taskDataFile;
        /// <summary>
        /// 错误要素id
        /// </summary>
        private int errorFeatureOID;
        /// <summary>
        /// 错误要素标识码
        /// </summary>
        private string errorFeatureBSM;
        /// <summary>
        /// 错误要素图层等级
        /// </summary>
        private int errorFeatureLevel;
        /// <summary>
        /// 错误要素定位信息
        /// </summary>
        private ErrorLocation _errLocation;
        /// <summary>
        /// 精度错误的描述信息
        /// </summary>
        private PlanePositionPrecision _positionPrecisionInfo;
        /// <summary>
        /// 高程点错误的描述信息
        /// </summary>
        private ElevationPointError _elevationPointErrorInfo;
        /// <summary>
        /// 等高线错误的描述信息
        /// </summary>
        private ContourElevationError contourElevationErrorInfo;

        /// <summary>
        /// 错误的摄入值
        /// </summary>
        private double _errorInValue;

        /// <summary>
        /// 备份数据中错误要素的OID
        /// </summary>
        private int errorOldOID;

        /// <summary>
        /// 关联要素/集合
        /// </summary>
        private string relatedFeatures;

        /// <summary>
        /// 扩展数据对象
        /// </summary>
        [System.NonSerialized]
        private Object tag;

        /// <summary>
        /// 特殊规则的扩展属性
        /// </summary>
        [System.NonSerialized]
        private Object extendedAttribute;

        private string _checkObjectFile;

        private string _extentKey;
        private string _extentValue;

        private System.Drawing.Image _errorImage;
        private ErrorLoactionInfo _errorlocateInfo;
        private string _ghCheckItemCode;

        /// <summary>
        /// 检查项类型
        /// </summary>
        [System.ComponentModel.Description("所属的检查项类型")]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("检查项类型:")]
        public string CheckItemCategory
        {
            set { checkItemCategory = value; }
            get { return this.checkItemCategory; }
        }

        /// <summary>
        /// 错误等级
        /// </summary>
        [System.ComponentModel.Description("错误等级")]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.DisplayName("错误等级")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public string ErrorLevel
        {
            // Replaces the constructor's default level string. Clone copies this value as it
            // stands, including null.
            set { errorLevel = value; }
            get { return this.errorLevel; }
        }

        /// <summary>
        /// 是否忽略此错误
        /// </summary>
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.Description("是否忽略此错误")]
        [System.ComponentModel.DisplayName("是否忽略此错误")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public bool IsException
        {
            // Starts as false. After this flag changes, UpdateException writes only this flag,
            // keyed by ID, while Update sends the whole object through Model.
            set { isException = value; }
            get { return this.isException; }
        }

        /// <summary>
        /// 是否确认此错误
        /// </summary>
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.Description("是否确认此错误")]
        [System.ComponentModel.DisplayName("是否确认此错误")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.Browsable(true)]
        public bool IsConfimed
        {
            // Starts as true, so an error reads as confirmed until this is cleared. Clone does not
            // copy the flag, so a copy is always back to true.
            set { isConfimed = value; }
            get { return this.isConfimed; }
        }

        /// <summary>
        /// 错误描述
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("错误描述")]
        [System.ComponentModel.DisplayName("错误描述")]
        public string ErrorDescription
        {
            set { errorDescription = value; }
            get { return this.errorDescription; }
        }

        /// <summary>
        /// 图层名称
        /// </summary>
        [System.ComponentModel.Description("检查图层")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.DisplayName("检查图层")]
        public string LayerName
        {
            set { layerName = value; }
            get { return this.layerName; }
        }

        /// <summary>
        /// 相关图层名称
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("关联图层")]
        [System.ComponentModel.DisplayName("关联图层")]
        public string RelatedLayerName
        {
            set { relatedLayerName = value; }
            get { return this.relatedLayerName; }
        }

        /// <summary>
        /// 字段名称
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.DisplayName("检查字段")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Description("检查字段")]
        public string FieldName
        {
            set { fieldName = value; }
            get { return this.fieldName; }
        }

        /// <summary>
        /// 检查数据XML字符串
        /// </summary>
        [System.ComponentModel.Description("检查数据")]
        [System.ComponentModel.Category("基本属性")]
        [System.ComponentModel.DisplayName("检查数据")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public string TaskDataFile
        {
            set { taskDataFile = value; }
            get { return this.taskDataFile; }
        }

        /// <summary>
        /// 错误要素ID
        /// </summary>
        [System.ComponentModel.Description("错误要素ID")]
        [System.ComponentModel.DisplayName("错误要素ID")]
        [System.ComponentModel.Category("扩展属性")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Browsable(false)]
        public int ErrorFeatureOID
        {
            // This is the OID of the offending feature in the checked data. It is separate from
            // ID, which is the value UpdateException uses as its key, and from ErrorOldOID, which
            // refers to the backup data.
            set { errorFeatureOID = value; }
            get { return this.errorFeatureOID; }
        }

        [System.ComponentModel.DisplayName("错误要素标识码")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("扩展属性")]
        [System.ComponentModel.Description("错误要素标识码")]
        [System.ComponentModel.ReadOnly(true)]
        public string ErrorFeatureBSM
        {
            set { errorFeatureBSM = value; }
            get { return this.errorFeatureBSM; }
        }

        /// <summary>
        /// This integer level is stored independently of the enum-typed FeatureLevel property.
        /// Nothing in this class keeps the two values in step.
        /// </summary>
        public int ErrorFeatureLevel
        {
            set { errorFeatureLevel = value; }
            get { return this.errorFeatureLevel; }
        }

        //制图综合修改需要
        /// <summary>
        /// 备份数据中错误要素的OID
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("扩展属性")]
        [System.ComponentModel.Description("源数据错误要素ID")]
        [System.ComponentModel.DisplayName("源数据错误要素ID")]
        [System.ComponentModel.ReadOnly(true)]
        public int ErrorOldOID
        {
            set { errorOldOID = value; }
            get { return this.errorOldOID; }
        }

        /// <summary>
        /// 关联要素/集合
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("扩展属性")]
        [System.ComponentModel.Description("错误要素关联的要素ID集合")]
        [System.ComponentModel.DisplayName("联的要素ID集合")]
        public string RelatedFeatures
        {
            set { relatedFeatures = value; }
            get { return this.relatedFeatures; }
        }

        /// <summary>
        /// 扩展数据对象
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Description("扩展的数据对象")]
        [System.ComponentModel.DisplayName("数据对象:")]
        [System.ComponentModel.Category("扩展属性")]
        [System.ComponentModel.Browsable(false)]
        public object Tag
        {
            // The backing field is marked NonSerialized, so whatever is stored here is left out
            // when the error is serialized. It reads as null on a deserialized copy.
            set { tag = value; }
            get { return this.tag; }
        }

        //相关错误所对应的 质检项中的质检项编码
        public string GhCheckItemCode
        {
            // This code is held separately from CheckItemCode; setting one does not change the
            // other.
            set { _ghCheckItemCode = value; }
            get { return this._ghCheckItemCode; }
        }

        /// <summary>
        /// 特殊规则的扩展属性
        /// </summary>
        [System.ComponentModel.Category("扩展属性")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("扩展属性:")]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("满足特殊规则的扩展属性")]
        public Object ExtendedAttribute
        {
            // Like Tag, the backing field is NonSerialized, so this value does not survive
            // serialization and reads as null after deserialization.
            set { extendedAttribute = value; }
            get { return this.extendedAttribute; }
        }

        /// <summary>
        /// 添加一个错误对象到错误数据库
        /// </summary>
        /// <returns></returns>
        public bool Add()
        {
            // The DAL works on its shared Model rather than on a parameter, so this error must be
            // assigned immediately before Insert. Another caller that assigns Model between the
            // two lines would change which error gets inserted.
            CheckErrorDAL.Singleton.Model = this;   //先将当前错误传入
            return CheckErrorDAL.Singleton.Insert();
        }

        /// <summary>
        /// 更新错误对象剩余字段
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            // Uses the same two-step Model-then-call pattern as Add. The DAL decides which stored
            // record is matched and which columns it writes.
            CheckErrorDAL.Singleton.Model = this;
            return CheckErrorDAL.Singleton.Update();
        }

        /// <summary>
        /// 更新错误对象的isException字段
        /// </summary>
        /// <returns></returns>
        public bool UpdateException()
        {
            // Unlike Add, Update and Delete, this does not set Model. It sends only ID and
            // IsException, so no other property changes are written by this call.
            return CheckErrorDAL.Singleton.UpDateIsException(ID, IsException);
        }

        /// <summary>
        /// 删除错误对象
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            // Uses the same Model-then-call order as Add and Update.
            CheckErrorDAL.Singleton.Model = this;
            return CheckErrorDAL.Singleton.Delete();
        }

        /// <summary>
        /// 查询错误列表
        /// </summary>
        /// <param name="whereClause">sql查询语句</param>
        /// <returns></returns>
        public IList<ICheckError> Select(string whereClause)
        {
            // The clause goes to the DAL unchanged, and values inside it are not escaped here.
            // Only the static lookups GetCheckErrorByRuleName and GetCheckErrorByItemCode double
            // single quotes before building their clauses.
            return CheckErrorDAL.Singleton.Select(whereClause);
        }

        /// <summary>
        /// 根据itemID查询错误列表
        /// </summary>
        /// <param name="code">itemID</param>
        /// <returns></returns>
        public IList<ICheckError> SelectViaItemID(string code, enumCheckErrorType type)
        {
            // Uses only its arguments and no instance state, so calling it on any instance, even a
            // freshly constructed one, gives the same result.
            return CheckErrorDAL.Singleton.SelectViaItemID(code, type);
        }
        
        /// <summary>
        /// 查询所有错误
        /// </summary>
        /// <returns></returns>
        public static IList<ICheckError> SelectAll()
        {
            return CheckErrorDAL.Singleton.SelectAll();
        }

        /// <summary>
        /// 根据检查项Code和类型检索错误项
        /// </summary>
        /// <param name="code">检查项Code</param>
        /// <param name="type">类型</param>
        /// <returns>数量</returns>
        public static Int32 GetTotalErrors(string code, enumCheckErrorType type)
        {
            return CheckErrorDAL.Singleton.GetErrorCount(code, type);
        }
        /// <summary>
        /// This overload also forwards the isException flag, so the DAL can narrow the count
        /// further than the two-argument overload does.
        /// </summary>
        public static Int32 GetTotalErrors(string code, enumCheckErrorType type, Boolean isException)
        {
            return CheckErrorDAL.Singleton.GetErrorCount(code, type, isException);
        }
        /// <summary>
        /// 根据检查项Code和类型分页查询错误
        /// </summary>
        /// <param name="code">检查项Code</param>
        /// <param name="type">错误类型</param>
        /// <param name="start">起始序号</param>
        /// <param name="end">终止序号</param>
        /// <returns>某页的错误数据</returns>
        public static IList<ICheckError> SelectByPage(string code, enumCheckErrorType type, int start, int end)
        {
            // The start and end values are passed through as given; their base and whether the
            // bounds are inclusive are decided by the DAL.
            return CheckErrorDAL.Singleton.SelectByPage(code, type, start, end);
        }

        /// <summary>
        /// 带分页的获取检查项错误信息（带状态信息）
        /// </summary>
        /// <param name="code"></param>
        /// <param name="type"></param>
        /// <param name="isException"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static IList<ICheckError> SelectByPage(string code,
            enumCheckErrorType type, bool isException,int start,int end)
        {

            return CheckErrorDAL.Singleton.SelectByPage(code, type, isException, start, end);

        }
        /// <summary>
        /// 根据检查项Code查询isException为true的记录
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Int32 GetErrorCountConfirmed(string code)
        {
            return CheckErrorDAL.Singleton.GetErrorCountConfirmed(code);
        }

        /// <summary>
        /// 根据检查项Code查询isException为true且为图形错误的记录
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Int32 GetErrorCountConfirmedEx(string code)
        {
            return CheckErrorDAL.Singleton.GetErrorCountConfirmedEx(code);
        }

        /// <summary>
        /// 根据检查项Code获取要素重要级别的错误总数
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Int32 GetFeatureImpErrorCount(string code)
        {
            return CheckErrorDAL.Singleton.GetFeatureImpErrorCount(code);
        }

        /// <summary>
        /// 根据检查项Code获取要素一般级别的错误总数
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Int32 GetFeatureNorErrorCount(string code)
        {
            return CheckErrorDAL.Singleton.GetFeatureNorErrorCount(code);
        }

        /// <summary>
        /// 根据检查项Code获取要素非常重要级别的错误总数
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Int32 GetFeatureVipErrorCount(string code)
        {
            return CheckErrorDAL.Singleton.GetFeatureVipErrorCount(code);
        }

        /// <summary>
        /// 获取质检错误总数（用于专题数据质检生产统计里的质检错误总数）
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Int32 GetQualityErrorCount(string code)
        {
            // Any exception from the DAL is logged and reported as 0. A caller therefore cannot
            // tell a failed query from a check item that has no errors.
            try
            {
                return CheckErrorDAL.Singleton.GetFeatureErrorCount(code);
            }
            catch (Exception ex)
            {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
                return 0;
            }
        }

        /// <summary>
        /// 根据检查项Code获取错误的摄入值总量
        /// </summary>
        /// <param name="code"></param>
        /// <param name="operationType"></param>
        /// <returns></returns>
        public static double GetErrorInValue(string code, enumCheckErrorType operationType)
        {
            // Like GetQualityErrorCount, a failure is logged and returned as 0.0. This makes it
            // indistinguishable from a total that really is zero.
            try
            {
                return CheckErrorDAL.Singleton.CalculateErrorInValue(code, operationType);
            }
            catch (Exception ex)
            {
                MIS.Utility.Log.LogHelper.Error.Append(ex);
                return 0.0;
            }
        }

        /// <summary>
        /// The flag is forwarded unchanged; how it filters the layer list is decided by the DAL.
        /// </summary>
        public static IList<string> GetLayers(bool ingroeException)
        {
            return CheckErrorDAL.Singleton.GetLayers(ingroeException);
        }
        public static IList<ICheckError> GetErrorsOfLayer(string layerName,bool ingroeException)
        {
            return CheckErrorDAL.Singleton.GetErrorsOfLayer(layerName, ingroeException);
        }

        public static ICheckError GetCheckError(Int32 errOID)
        {
            return CheckErrorDAL.Singleton.GetCheckError(errOID);
        }

        public static IList<ICheckError> GetCheckErrorByRuleName(String ruleName) {
            // Null becomes an empty string, and each single quote is doubled so the value stays
            // inside one SQL string literal. For example, a rule name of ab'c yields the F_RULEID
            // column followed by ='ab''c'. The clause is then run through the same Select path as
            // the instance method.
            String whereClause = CheckErrorDAL.F_RULEID + "='" + (ruleName ?? string.Empty).Replace("'", "''") + "'";
            IList<ICheckError> errors = CheckErrorDAL.Singleton.Select(whereClause);
            return errors;
        }

        public static IList<ICheckError> GetCheckErrorByItemCode(String itemCode)
        {
            // Builds its clause exactly as GetCheckErrorByRuleName does, but compares against the
            // F_CHECKITEMCODE column. For example, an item code of x'y becomes ='x''y'.
            String whereClause = CheckErrorDAL.F_CHECKITEMCODE + "='" + (itemCode ?? string.Empty).Replace("'", "''") + "'";
            IList<ICheckError> errors = CheckErrorDAL.Singleton.Select(whereClause);
            return errors;
        }
        public static ICheckError GetCheckError(Int32 errOID, String tableName)
        {
            return CheckErrorDAL.Singleton.GetCheckError(errOID,tableName);
        }
        #region   检查错误的复制/克隆

        /// <summary>
        /// Builds a new CheckError that carries over only the description, layer name, locate info,
        /// level and plane-precision info. Every other member keeps its constructor default, so ID,
        /// Rule, the feature IDs and codes come back empty, IsException is false and IsConfimed is
        /// true, whatever the source held.
        /// </summary>
        public Object Clone()
        {
            CheckError errorClone = new CheckError();
            errorClone.ErrorDescription = this.ErrorDescription;
            errorClone.LayerName = LayerName;
            errorClone.ErrorLocateInfo = ErrorLocateInfo;
            errorClone.ErrorLevel = ErrorLevel;
            errorClone.PositionPrecisionInfo = PositionPrecisionInfo;

            return errorClone;
        }
        #endregion
    }
}
