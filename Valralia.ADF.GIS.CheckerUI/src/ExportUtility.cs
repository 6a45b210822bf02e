/*
 * Builds ArcObjects feature classes and tables whose schema always ends with six error-description
 * fields, for storing the results of data checks. The two ref-based overloads copy the schema and
 * geometry type of an existing feature class into another workspace, while the object-based
 * overload builds a class from explicit parameters, supplying default fields and CLSIDs when they
 * are null. CreateTable does the same for a plain table holding only an ObjectID. Every creation
 * path calls AddErrorDesFields, which pulls a fresh collection from GetDefaultErrorFields, so the
 * error columns follow the base fields in the same fixed order.
 */
using System;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;
using Valralia.ADF.GIS.GeoDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Stateless helper; all members are static and share no fields, so calls can be made in any
    /// order.
    /// </summary>
    public class ExportUtility
    {
        /// <summary>
        /// 打开Feature类
        /// </summary>
        /// <param name="layerName">图层名</param>
        /// <returns></returns>
        public static IFeatureClass OpenFeatureClass(string layerName,ref IFeatureWorkspace featureWorkspace)
        {
            // Any failure, such as a missing class name in the workspace, is logged and turned
            // into a null return instead of being thrown.
            try
            {
                IFeatureClass pResultFtCls = featureWorkspace.OpenFeatureClass(layerName);
                return pResultFtCls;
            }
            catch (Exception er)
            {
                LogHelper.Error.Append(er);
            }
            // Reached only after an exception has been logged.
            return null;
        }

        /// <summary>
        /// 在目标工作空间新建要素类(类型需一致)
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="targetWorkspace"></param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, string strConfigKeyWord)
        {
            // A null name throws here, outside the try, while an empty or all-blank name returns
            // null without creating anything.
            if (targetFcName.Trim().Length == 0)
                return null;

            IDataset dataSoucre = fcSource as IDataset;
            IWorkspace WorkspaceSource = dataSoucre.Workspace;
            IWorkspace WorkspaceTarget = targetWorkspace as IWorkspace;

            // Cloning keeps the source class's Fields untouched when the error fields are appended
            // below.
            IFields Intabfields = (IFields)((IClone)fcSource.Fields).Clone();
            // The six error fields are appended to a copy of the collection read from the source class, so
            // the validated schema is the source schema plus ErrorOID, LayerName, ErrorDes, Rule,
            // ErrorLevel and ErrorOldOID.
            AddErrorDesFields(ref Intabfields);
            // 2. Validate fields
            IFields OutTargetFields = null;
            IFieldChecker FieldChecker=new FieldCheckerClass();
            FieldChecker.InputWorkspace = WorkspaceSource;
            FieldChecker.ValidateWorkspace = WorkspaceTarget;
            IEnumFieldError EnumFieldError = null;
            // Validation runs outside the try, so an exception from the checker reaches the caller
            // instead of being logged. OutTargetFields holds the fields adjusted for the target
            // workspace, and it, not Intabfields, is used for the new class.
            FieldChecker.Validate(Intabfields, out EnumFieldError, out OutTargetFields);

            // Only the two CLSIDs are read from this description; its own required fields are not
            // used.
            IObjectClassDescription pOCD = new FeatureClassDescription();
            IFeatureClass PReturnfc = null;

            try
            {
                // The CLSID and extension come from a FeatureClassDescription, while the feature
                // type and shape field name are copied from the source class.
                PReturnfc = targetWorkspace.CreateFeatureClass(
                    targetFcName,
                    OutTargetFields,
                    (UID)pOCD.InstanceCLSID,
                    (UID)pOCD.ClassExtensionCLSID,
                    fcSource.FeatureType,
                    fcSource.ShapeFieldName,
                    strConfigKeyWord);
                // Errors such as a name that already exists in the target are logged and give
                // null.
                return PReturnfc;
            }
            catch (Exception er)
            {
                LogHelper.Error.Append(er);
                return null;
            }
        }

        /// <summary>
        /// 在目标工作空间新建图形类(类型需一致)
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="targetWorkspace"></param>
        /// <returns></returns>
        public static IFeatureClass CreateShapeFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName)
        {
            // Same rules as the overload above: a null name throws and a blank one returns null.
            if (targetFcName.Trim().Length == 0)
                return null;

            IDataset dataSoucre = fcSource as IDataset;
            IWorkspace WorkspaceSource = dataSoucre.Workspace;
            IWorkspace WorkspaceTarget = targetWorkspace as IWorkspace;

            IFields Intabfields = (IFields)((IClone)fcSource.Fields).Clone();
            AddErrorDesFields(ref Intabfields);
            // 2. Validate fields
            IFields OutTargetFields = null;
            IEnumFieldError EnumFieldError = null;
            IFieldChecker FieldChecker = new FieldCheckerClass();
            FieldChecker.InputWorkspace = WorkspaceSource;
            FieldChecker.ValidateWorkspace = WorkspaceTarget;
            // As above, validation exceptions propagate, and only the validated field set is
            // passed on.
            FieldChecker.Validate(Intabfields, out EnumFieldError, out OutTargetFields);

            esriFeatureType type = fcSource.FeatureType;
            IFeatureClass createdFeatClass = null;

            try
            {
                // Unlike the overload above, the CLSID and extension are passed as null and the
                // keyword is empty.
                createdFeatClass = targetWorkspace.CreateFeatureClass(
                    targetFcName,
                    OutTargetFields, null, null,
                    type,
                    fcSource.ShapeFieldName, "");

                return createdFeatClass;
            }
            catch (Exception)
            {
                // Unlike the other overload, the exception is neither logged nor rethrown, so a
                // null result carries no record of the cause.
                return null;

            }
        }

        /// <summary>
        /// 新建要素类
        /// </summary>
        /// <param name="objWks"></param>
        /// <param name="name"></param>
        /// <param name="spatialReference"></param>
        /// <param name="featureType"></param>
        /// <param name="geometryType"></param>
        /// <param name="fields"></param>
        /// <param name="uidCLSID"></param>
        /// <param name="uidCLSEXT"></param>
        /// <param name="configWord"></param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClass(
            object objWks,
            string name,
            ISpatialReference spatialReference,
            esriFeatureType featureType,
            esriGeometryType geometryType,
            IFields fields,
            ESRI.ArcGIS.esriSystem.UID uidCLSID,
            ESRI.ArcGIS.esriSystem.UID uidCLSEXT,
            string configWord)
        {
            // This overload reports invalid arguments by throwing rather than by returning null.
            if (objWks == null)
                throw new Exception("[objectWorkspace] 不能为空");

            if (!(objWks is IWorkspace || objWks is IFeatureDataset))
                throw new Exception("[objectWorkspace] 必须是IWorkspace或IFeatureDataset");

            if (name == "")
                throw new Exception("[name] cannot be empty");

            // A stand-alone class in a workspace has no dataset to inherit a spatial reference
            // from, so one must be given; inside a feature dataset it may be null.
            if (objWks is IWorkspace && spatialReference == null)
                throw new Exception("[spatialReference] cannot be null for StandAlong FeatureClasses");

            // [uidCLSID] is the GUID for the Feature Class Description, 
            if (uidCLSID == null)
            {
                // A fixed CLSID is chosen per feature type only when the caller gave none; a
                // supplied UID is passed through unchanged.
                uidCLSID = new UIDClass();
                switch (featureType)
                {
                    case esriFeatureType.esriFTSimple:
                        uidCLSID.Value = "{52353152-891A-11D0-BEC6-00805F7C4268}";
                        break;
                    case esriFeatureType.esriFTSimpleJunction:
                        // Some feature types override the requested geometryType, for example
                        // esriFTSimpleEdge with geometryType Point becomes Polyline. The override
                        // only matters when fields is null, since geometryType is read nowhere
                        // else.
                        geometryType = esriGeometryType.esriGeometryPoint;
                        uidCLSID.Value = "{CEE8D6B8-55FE-11D1-AE55-0000F80372B4}";
                        break;
                    case esriFeatureType.esriFTSimpleEdge:
                        geometryType = esriGeometryType.esriGeometryPolyline;
                        uidCLSID.Value = "{E7031C90-55FE-11D1-AE55-0000F80372B4}";
                        break;
                    case esriFeatureType.esriFTComplexJunction:
                        uidCLSID.Value = "{DF9D71F4-DA32-11D1-AEBA-0000F80372B4}";
                        break;
                    case esriFeatureType.esriFTComplexEdge:
                        geometryType = esriGeometryType.esriGeometryPolyline;
                        uidCLSID.Value = "{A30E8A2A-C50B-11D1-AEA9-0000F80372B4}";
                        break;
                    case esriFeatureType.esriFTAnnotation:
                        geometryType = esriGeometryType.esriGeometryPolygon;
                        uidCLSID.Value = "{E3676993-C682-11D2-8A2A-006097AFF44E}";
                        break;
                    case esriFeatureType.esriFTDimension:
                        geometryType = esriGeometryType.esriGeometryPolygon;
                        uidCLSID.Value = "{496764FC-E0C9-11D3-80CE-00C04F601565}";
                        break;
                }
            }

            // [uidCLSEXT] is the GUID for the CLASSEXTENSION that is registered as a workspace extension.
            // [uidCLSEXT] is NULL for ordinary feature classes. 
            if (uidCLSEXT == null)
            {
                // Only annotation and dimension classes receive a default extension; for other
                // types uidCLSEXT stays null.
                switch (featureType)
                {
                    case esriFeatureType.esriFTAnnotation:
                        uidCLSEXT = new UIDClass();
                        uidCLSEXT.Value = "{24429589-D711-11D2-9F41-00C04F6BC6A5}";
                        break;

                    case esriFeatureType.esriFTDimension:
                        uidCLSEXT = new UIDClass();
                        uidCLSEXT.Value = "{48F935E2-DA66-11D3-80CE-00C04F601565}";
                        break;
                }
            }

            // With no fields given, a minimal schema of OBJECTID plus SHAPE is built, and
            // spatialReference is used only here; supplied fields must carry their own geometry
            // definition.
            if (fields == null)
            {
                fields = new FieldsClass();
                IFieldsEdit pFDApts_FieldsEdit = (IFieldsEdit)fields;
                IGeometryDef gd = new GeometryDefClass();
                IGeometryDefEdit gdEdit = (IGeometryDefEdit)gd;
                gdEdit.GeometryType_2 = geometryType;
                // One spatial grid of size 0.5 and an average of two points per shape are set, and
                // M and Z values are turned off.
                gdEdit.GridCount_2 = 1;
                gdEdit.set_GridSize(0, 0.5);
                gdEdit.AvgNumPoints_2 = 2;
                gdEdit.HasM_2 = false;
                gdEdit.HasZ_2 = false;
                // In a feature dataset the geometry def gets no spatial reference here, so the
                // dataset's reference applies.
                if (objWks is IWorkspace)
                    gdEdit.SpatialReference_2 = spatialReference;

                IField fOID = new FieldClass();
                IFieldEdit fOIDEdit = (IFieldEdit)fOID;
                fOIDEdit.Name_2 = "OBJECTID";
                fOIDEdit.AliasName_2 = "OBJECTID";
                fOIDEdit.Type_2 = esriFieldType.esriFieldTypeOID;
                pFDApts_FieldsEdit.AddField(fOID);

                IField pfGeom = new FieldClass();
                IFieldEdit pfGeomEdit = (IFieldEdit)pfGeom;
                pfGeomEdit.Name_2 = "SHAPE";
                pfGeomEdit.AliasName_2 = "SHAPE";
                pfGeomEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
                pfGeomEdit.GeometryDef_2 = gd;
                pFDApts_FieldsEdit.AddField(pfGeom);
            }
            // The error fields are appended to the very collection the caller passed in, so
            // passing the same collection twice adds them twice.
            AddErrorDesFields(ref fields);
            // Locate the geometry field within the Fields collection
            string strFieldGeometry = "";
            // The first geometry-typed field wins; its name becomes the shape field name for
            // creation, so custom names other than SHAPE are honoured.
            for (int i = 0; i <= fields.FieldCount - 1; i++)
            {
                if (fields.get_Field(i).Type == esriFieldType.esriFieldTypeGeometry)
                {
                    strFieldGeometry = fields.get_Field(i).Name;
                    break;
                }
            }
            // Supplied fields with no geometry field are rejected before any workspace call.
            if (strFieldGeometry == "")
                throw new Exception("Cannot locate geometry field in FIELDS");

            IFeatureClass pFeatureClass = null;
            if (objWks is IWorkspace)
            {
                IWorkspace pWorkspace = (IWorkspace)objWks;
                IFeatureWorkspace pfeatWks = (IFeatureWorkspace)pWorkspace;
                // Exceptions from the workspace call are not caught and reach the caller.
                return pfeatWks.CreateFeatureClass(name, fields, uidCLSID, uidCLSEXT, featureType, strFieldGeometry, configWord);
            }
            else if (objWks is IFeatureDataset)
            {
                pFeatureClass = ((IFeatureDataset)objWks).CreateFeatureClass(name, fields, uidCLSID, uidCLSEXT, featureType, strFieldGeometry, configWord);
            }
            // Holds the dataset-created class; the workspace branch has already returned.
            return pFeatureClass;
        }

        /// <summary>
        /// 创建表
        /// </summary>
        /// <param name="featWks"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static ITable CreateTable(IFeatureWorkspace featWks, string tableName)
        {
            try
            {
                // The resulting table has seven fields: ObjectID first, then the six error fields.
                IFields pFields = GetRequiredField();
                AddErrorDesFields(ref pFields);
                // Null CLSIDs and an empty keyword leave the choice of defaults to the workspace.
                return featWks.CreateTable(tableName, pFields, null, null, "");
            }
            catch
            {
                // Any failure, including a duplicate table name, yields null without logging.
                return null;
            }
        }

        /// <summary>
        /// 获得最小属性要素
        /// </summary>
        /// <returns>字段集合</returns>
        private static IFields GetRequiredField()
        {
            // The OID field is marked required, so the table always carries its object identifier.
            IFieldEdit pFieldEdit = new FieldClass();
            pFieldEdit.Name_2 = "ObjectID";
            pFieldEdit.AliasName_2 = "ObjectID";
            pFieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;
            pFieldEdit.Required_2 = true;
            IFields pFields = new FieldsClass();
            IFieldsEdit pFieldsEdit = (IFieldsEdit)pFields;
            pFieldsEdit.AddField(pFieldEdit);
            return pFields;
        }

        /// <summary>
        /// 增加错误要素字段
        /// </summary>
        /// <param name="pFields">IFeilds</param>
        private static void AddErrorDesFields(ref IFields pFields)
        {
            // The cast assumes an editable Fields implementation; each error field is added at the
            // end, after all existing fields.
            IFieldsEdit pFieldsE = pFields as IFieldsEdit;
            IFields ErrFields = GetDefaultErrorFields();
            // A new set of error fields is built on each call, so field objects are not shared
            // between schemas.
            for (int i = 0; i < ErrFields.FieldCount; i++)
            {
                pFieldsE.AddField(ErrFields.get_Field(i));
            }

        }

        /// <summary>
        /// 获取缺省的问题要素的字段
        /// </summary>
        /// <returns>字段集合</returns>
        private static IFields GetDefaultErrorFields()
        {
            // Field order is fixed: ErrorOID, LayerName, ErrorDes, Rule, ErrorLevel, ErrorOldOID.
            // No lengths or aliases are set, so the workspace applies its defaults.
            IFieldsEdit FieldsI;
            IFields Fields = new FieldsClass();
            FieldsI = (IFieldsEdit)Fields;
            IField Field = null;
            IFieldEdit FieldEdit = null;
            Field = new FieldClass();
            FieldEdit = (IFieldEdit)Field;
            FieldEdit.Name_2 = "ErrorOID";
            FieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
            FieldsI.AddField(Field);

            Field = new FieldClass();
            FieldEdit = (IFieldEdit)Field;
            FieldEdit.Name_2 = "LayerName";
            FieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
            FieldsI.AddField(Field);

            Field = new FieldClass();
            FieldEdit = (IFieldEdit)Field;
            FieldEdit.Name_2 = "ErrorDes";
            FieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
            FieldsI.AddField(Field);

            Field = new FieldClass();
            FieldEdit = (IFieldEdit)Field;
            FieldEdit.Name_2 = "Rule";
            FieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
            FieldsI.AddField(Field);

            Field = new FieldClass();
            FieldEdit = (IFieldEdit)Field;
            FieldEdit.Name_2 = "ErrorLevel";
            FieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
            FieldsI.AddField(Field);

            Field = new FieldClass();
            FieldEdit = (IFieldEdit)Field;
            FieldEdit.Name_2 = "ErrorOldOID";
            // This is the only non-string error field; it is stored as a single-precision number.
            FieldEdit.Type_2 = esriFieldType.esriFieldTypeSingle;
            FieldsI.AddField(Field);

            // Returns a new collection on each call, with the six fields in the order given above.
            return Fields;
        }
    }
}
