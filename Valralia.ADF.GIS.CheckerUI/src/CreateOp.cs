/*
 * Builds ArcGIS geodatabase objects: simple feature classes, attribute tables and single field
 * definitions that a caller gathers into an IFields collection before creating a class or table.
 * Every public method wraps its work in try/catch and returns null on any exception, so a null
 * result is the only failure signal a caller gets. The template overload clones a feature class's
 * fields, validates them against the target workspace with a field checker, then hands off to the
 * five-argument overload, which is where CreateFeatureClass is actually called. CreateTable drops
 * any existing table of the same name before creating the new one. The class holds no fields, so
 * calls share no state and may come in any order.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;


namespace Valralia.ADF.GIS.CheckerUI
{
    public class CreateOp
    {
        /// <summary>
        /// 创建简单要素类
        /// </summary>
        /// <param name="pWorkspace">要素类存储工作空间</param>
        /// <param name="featName">要素类名称</param>
        /// <param name="pFields">要素类字段信息</param>
        /// <returns>返回创建的要素类</returns>
        public IFeatureClass CreateSimpleFeatCls(IWorkspace pWorkspace, string featName, IFields pFields)
        {
            try
            {
                // Supplies "Shape" as the geometry field name and an empty configuration keyword,
                // so pFields must contain a geometry field with that name; fields built by
                // CreateShapeField below are named "Shape" and match this default.
                return CreateSimpleFeatCls(pWorkspace, featName, pFields, "Shape", "");
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 创建简单要素类
        /// </summary>
        /// <param name="pWorkspace">要素类存储工作空间</param>
        /// <param name="featName">要素类名称</param>
        /// <param name="pFields">要素类字段信息</param>
        /// <param name="shpFieldName">几何字段名称</param>
        /// <param name="configKeyword">存储要素类所用到的数据库关键字</param>
        /// <returns>返回创建的要素类</returns>
        public IFeatureClass CreateSimpleFeatCls(IWorkspace pWorkspace, string featName, IFields pFields, string shpFieldName, string configKeyword)
        {
            try
            {
                // The as cast yields null when the workspace does not implement IFeatureWorkspace;
                // the next call then throws, and the catch below turns that into a null result.
                IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
                // The two nulls leave the class and extension identifiers unset, and esriFTSimple
                // requests a plain feature class rather than an annotation or network type.
                return pFeatureWorkspace.CreateFeatureClass(featName, pFields, null, null, esriFeatureType.esriFTSimple, shpFieldName, configKeyword);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建简单要素类
        /// </summary>
        /// <param name="pWorkspace">要素类存储工作空间</param>
        /// <param name="pTemplateClass">样本要素类，用于获取字段、名称</param>
        /// <returns>返回创建的要素类</returns>
        public IFeatureClass CreateSimpleFeatCls(IWorkspace pWorkspace, IFeatureClass pTemplateClass)
        {
            try
            {
                IFields pFields = pTemplateClass.Fields;

                // 字段的克隆；
                IClone pFieldsClone = pFields as IClone;
                // Validation runs on a clone, so the template class's own Fields object is left
                // unchanged by any renaming the checker does.
                IClone pValuesClone = pFieldsClone.Clone();
                IFields pValues = pValuesClone as IFields;
                // 字段检查器
                IFieldChecker pFieldChecker = new FieldCheckerClass();
                // 输入输出工作空间
                pFieldChecker.ValidateWorkspace = pWorkspace;
                // The dataset view of the template supplies both the source workspace for the
                // checker and the name given to the new class.
                IDataset pdataset = pTemplateClass as IDataset;
                // With the input and validate workspaces both set, the checker can compare the two
                // workspaces' naming rules and adjust field names that the target would reject.
                pFieldChecker.InputWorkspace = pdataset.Workspace;

                IEnumFieldError pEnumFieldError;
                IFields pTargetFields;
                // pTargetFields receives the adjusted copy of the fields, and it is this copy, not
                // pValues, that the new class is created from.
                pFieldChecker.Validate(pValues, out pEnumFieldError, out pTargetFields);
                // The new class takes the template dataset's name and geometry field name, and
                // uses an empty configuration keyword.
                return CreateSimpleFeatCls(pWorkspace, pdataset.Name, pTargetFields, pTemplateClass.ShapeFieldName, "");
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建属性表
        /// </summary>
        /// <param name="pWs">属性表存储工作空间</param>
        /// <param name="tableName">属性表名称</param>
        /// <param name="pFields">属性表字段</param>
        /// <returns>返回创建的属性表</returns>
        public ITable CreateTable(IWorkspace pWs, string tableName, IFields pFields)
        {
            try
            {
                // The early exit applies only when the workspace is null and the name is empty
                // together; a null tableName or a null workspace with a name throws instead, and
                // the outer catch then returns null.
                if(pWs == null && tableName.Length == 0)
                {
                    return null;
                }

                //创建必须字段
                if(pFields == null)
                {
                    // An object class description's RequiredFields gives the minimal field set for
                    // a plain table, which includes an ObjectID field, so a caller may pass null
                    // fields.
                    IObjectClassDescription pOCDClassDes = new ObjectClassDescriptionClass();
                    pFields = pOCDClassDes.RequiredFields;
                }

                IFeatureWorkspace pFwsp = pWs as IFeatureWorkspace;
                // 如果已存在，先删除；
                ITable pTable;
                IDataset pDataSet;
                // Opening throws when no table of that name exists; the empty catch swallows that
                // and any delete failure, so creation is always attempted afterwards.
                try
                {
                    pTable = pFwsp.OpenTable(tableName);
                    pDataSet = pTable as IDataset;
                    pDataSet.Delete();
                    // Pauses 100 milliseconds after the delete and before CreateTable is called
                    // with the same name.
                    System.Threading.Thread.Sleep(100);
                }
                catch (Exception)
                { 	
                }

                // The two nulls leave the class and extension identifiers unset, and the empty
                // string is the configuration keyword.
                return pFwsp.CreateTable(tableName, pFields, null, null, "");
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #region 创建字段实例方法
        /// <summary>
        /// 创建一个几何字段
        /// </summary>
        /// <param name="pSR">要素类空间参考</param>
        /// <param name="geomType">要素类几何类型</param>
        /// <returns>返回几何字段</returns>
        public IField CreateShapeField(ISpatialReference pSR, esriGeometryType geomType)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                // The field type is set to geometry before the geometry definition is attached to
                // it.
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                //创建 geometry définition（ 定义 ）
                IGeometryDefEdit pGeometryDef = new GeometryDefClass();
                // The spatial reference and geometry type passed in become the coordinate system
                // and shape type of every feature stored in this field.
                pGeometryDef.SpatialReference_2 = pSR;//空间参考系（ 投影坐标系统等）
                pGeometryDef.GeometryType_2 = geomType;//几何形状类型
                //设置要素类的 geometry définition（ 定义 ）
                pFieldEdit.GeometryDef_2 = pGeometryDef;
                //设置默认的要素类属性表字段名称为 Shape
                pFieldEdit.Name_2 = "Shape";
                // The field is always named "Shape", matching the default geometry field name used
                // by the three-argument CreateSimpleFeatCls.
                return pField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个OID字段
        /// </summary>
        /// <param name="OIDFieldName">自增字段名称</param>
        /// <returns>返回OID字段</returns>
        public IField CreateOIDField(string OIDFieldName)
        {
            try
            {
                //自增字段 OBJECTID            
                IFieldEdit pOIDField = new FieldClass();
                pOIDField.Type_2 = esriFieldType.esriFieldTypeOID;
                // A null or empty name falls back to the default, so CreateOIDField("") returns a
                // field named OBJECTID.
                if ((string.IsNullOrEmpty(OIDFieldName)))
                {
                    OIDFieldName = "OBJECTID";
                }
                pOIDField.Name_2 = OIDFieldName;
                return pOIDField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个字符串字段
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldLen">字段长度</param>
        /// <param name="fieldAlias">字段别名</param>
        /// <returns>返回创建好的字段</returns>
        public IField CreateStringField(string fieldName, int fieldLen, string fieldAlias)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = fieldName;
                // The alias is set only when one is given; otherwise the field keeps whatever
                // alias the library assigns by default.
                if (!string.IsNullOrEmpty(fieldAlias))
                {
                    pFieldEdit.AliasName_2 = fieldAlias;
                }
                // A zero or negative length is replaced, so CreateStringField("NAME", 0, null)
                // yields a 255-character string field with no explicit alias.
                if (fieldLen <= 0)
                {
                    fieldLen = 255;
                }
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                pFieldEdit.Length_2 = fieldLen;
                return pField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个双精度浮点型字段
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldPrecision">浮点位数</param>
        /// <param name="fieldScale">小数位数</param>
        /// <param name="fieldAlias">字段别名</param>
        /// <returns>返回创建好的字段</returns>
        public IField CreateDoubleField(string fieldName, int fieldPrecision, int fieldScale, string fieldAlias)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = fieldName;
                if (!string.IsNullOrEmpty(fieldAlias))
                {
                    pFieldEdit.AliasName_2 = fieldAlias;
                }
                // Non-positive precision becomes 15 and non-positive scale becomes 2, so
                // CreateDoubleField("AREA", 0, 0, null) gives precision 15 and scale 2; a scale of
                // zero cannot be requested through this method because zero maps to 2.
                if (fieldPrecision <= 0)
                {
                    fieldPrecision = 15;
                }
                if (fieldScale <= 0)
                {
                    fieldScale = 2;
                }
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                pFieldEdit.Precision_2 = fieldPrecision;
                pFieldEdit.Scale_2 = fieldScale;
                return pField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个整数型字段
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldAlias">字段别名</param>
        /// <returns>返回创建好的字段</returns>
        public IField CreateIntegerField(string fieldName, string fieldAlias)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = fieldName;
                if (!string.IsNullOrEmpty(fieldAlias))
                {
                    pFieldEdit.AliasName_2 = fieldAlias;
                }
                // No length, precision or scale is set here, so those properties keep the library
                // defaults for an integer field.
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                return pField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个日期型字段
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldAlias">字段别名</param>
        /// <returns>返回创建好的字段</returns>
        public IField CreateDateField(string fieldName, string fieldAlias)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = fieldName;
                if (!string.IsNullOrEmpty(fieldAlias))
                {
                    pFieldEdit.AliasName_2 = fieldAlias;
                }
                // Only name, optional alias and the date type are set; all other properties keep
                // their defaults.
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                return pField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个Blob型字段
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldAlias">字段别名</param>
        /// <returns>返回创建好的字段</returns>
        public IField CreateBlobField(string fieldName, string fieldAlias)
        {
            try
            {
                IField pField = new FieldClass();
                IFieldEdit pFieldEdit = pField as IFieldEdit;
                pFieldEdit.Name_2 = fieldName;
                if (!string.IsNullOrEmpty(fieldAlias))
                {
                    pFieldEdit.AliasName_2 = fieldAlias;
                }
                // As with the integer and date fields, no size is given, so the blob field keeps
                // the library defaults for everything except name, alias and type.
                pFieldEdit.Type_2 = esriFieldType.esriFieldTypeBlob;
                return pField;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion
    }
}
