/*
 * Creates, opens, empties and deletes ArcObjects workspaces, feature datasets, feature classes,
 * tables and annotation classes. Every method and field is static, and the constructor only stores
 * a form in ProgressOwner for DeleteSelFeatures to use. The creation methods share one path: read
 * the source class's fields, pass them through a field checker bound to the source and target
 * workspaces, then create the new class in the target workspace or dataset. Most methods catch
 * failures, log them and return null or false instead of throwing. DeleteSelFeatures reports each
 * feature it fails to delete through the static OnDeleteError event.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using System.Windows.Forms;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 数据创建管理类
    /// </summary>
    public class DataTransferManger
    {
        /// <summary>
        /// Backing delegate for OnDeleteError. Because it is static, handlers are shared by every
        /// caller and stay attached until removed. DeleteSelFeatures invokes it once for each
        /// feature whose Delete throws.
        /// </summary>
        private static DeleteErrorEventHandler OnDeleteEvent;
        /// <summary>
        /// The explicit add and remove accessors only forward to OnDeleteEvent, so subscribing here
        /// is the same as adding to that static delegate.
        /// </summary>
        public static event DeleteErrorEventHandler OnDeleteError
        {

            add
            {
                OnDeleteEvent += value;

            }

            remove
            {
                OnDeleteEvent -= value;

            }

        }
        /// <summary>
        /// Only sets the static ProgressOwner, so creating another instance replaces the owner form
        /// used by every later DeleteSelFeatures call.
        /// </summary>
        public DataTransferManger(System.Windows.Forms.Form Owner)
        {
            ProgressOwner = Owner;
        }

        /// <summary>
        /// Owner form handed to the progress bar when DeleteSelFeatures shows progress. It stays
        /// null until the constructor runs or a caller assigns it.
        /// </summary>
        public static System.Windows.Forms.Form ProgressOwner = null;

        /// <summary>
        /// Receives the feature class name, the OID of the feature whose deletion threw, and that
        /// exception.
        /// </summary>
        public delegate void DeleteErrorEventHandler(string strFCName, int OID, Exception ex);

        /// <summary>
        /// Deletes every deletable topology in the named dataset, then every deletable subset.
        /// Returns true only if no exception occurs; on an exception, anything already deleted
        /// stays deleted and false is returned.
        /// </summary>
        public static bool ClearTopolgyDataset(string targetDatasetName, IFeatureWorkspace targetWorkspace)
        {
            try
            {
                IFeatureDataset targetDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);

                // The cast gives null when the dataset is not a topology container, and the
                // topology step is then skipped.
                ITopologyContainer2 pTC = targetDataset as ITopologyContainer2;
                if (pTC != null && pTC.TopologyCount > 0)
                {
                    IDataset topodataset = null;
                    int topo_count = pTC.TopologyCount;
                    // Walks indices from last to first, so deleting topology j does not shift the
                    // index of the topologies still to visit.
                    for (int j = topo_count - 1; j >= 0; j--)
                    {
                        topodataset = pTC.get_Topology(j) as IDataset;
                        // Topologies that report CanDelete false are left in place without error.
                        if (topodataset.CanDelete())
                        {
                            topodataset.Delete();
                        }
                    }
                }

                // Runs after the topologies are gone, so the subsets enumeration no longer lists
                // them.
                IEnumDataset pEnumDs = targetDataset.Subsets;
                pEnumDs.Reset();
                IDataset pDs = pEnumDs.Next();
                while (pDs != null)
                {
                    // Subsets that cannot be deleted are skipped, and each restart passes over
                    // them again. The loop ends only when Next returns null after the last
                    // deletion's restart.
                    if (pDs.CanDelete())
                    {
                        pDs.Delete();
                        // The subsets collection changes after a delete, so the enumeration restarts
                        // from the beginning after each delete instead of continuing.
                        pEnumDs.Reset();
                    }
                    pDs = pEnumDs.Next();


                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text; the caller only sees false.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                return false;




            }
            return true;
        }
        /// <summary>
        ///使用fcSource的字段创建fieldclass并返回
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="targetWorkspace"></param>
        /// <param name="targetDatasetName"></param>
        /// <param name="targetFcName"></param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace, string targetDatasetName, string targetFcName, string strConfigKeyWord)
        {
            // A name that is empty or only whitespace returns null before any workspace is
            // touched.
            if (targetDatasetName.Trim().Length == 0)
                return null;
            if (targetFcName.Trim().Length == 0)
                return null;

            //-----------处理source------------------------------------
            IFeatureDataset targetDataset = null;
            // The source workspace becomes the field checker's InputWorkspace below, so names and
            // types are judged against both workspaces.
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;

            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            //处理要素集------------------
            IFeatureClass CreateFc = null;
            try
            {

                // Becomes true only when a subset with exactly targetFcName already exists; in
                // that case it is reused instead of created.
                bool IsCanCreate = false;
                // Any exception in this block, such as a missing dataset, is swallowed by the
                // empty catch below, and execution falls through to the creation step.
                targetDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);
                IEnumDataset pEnumDs = targetDataset.Subsets;
                pEnumDs.Reset();
                IDataset pDs = pEnumDs.Next();
                while (pDs != null)
                {
                    // Plain string equality, so the match is case-sensitive: "Roads" does not
                    // match "roads", and a new class is then attempted.
                    if (pDs.Name == targetFcName)
                    {

                        IsCanCreate = true;
                        CreateFc = pDs as IFeatureClass;

                        ITable itable = CreateFc as ITable;
                        // A null filter deletes every row. The existing class keeps its own
                        // schema, which is not compared with fcSource's fields.
                        itable.DeleteSearchedRows(null);
                        break;
                    }
                    pDs = pEnumDs.Next();
                }
                //创建图层
                if (IsCanCreate)
                {

                    // Returns the emptied existing class. The field checker and creation steps
                    // below run only when no match was found.
                    return CreateFc;
                }

            }
            catch
            {

            }
            //----------------------------------------------
            IFields fields = fcSource.Fields;
            IFields targetfields = null;
            IFieldChecker pfLdChk = new FieldCheckerClass();
            pfLdChk.InputWorkspace = sourceworkspace;
            pfLdChk.ValidateWorkspace = tarWorkspace;
            IEnumFieldError eFerrors;
            // Validate writes a field set adjusted to the target workspace's naming and type rules
            // into targetfields. The error list in eFerrors is not examined.
            pfLdChk.Validate(fields, out eFerrors, out targetfields);
            // 创建目标图层
            IObjectClassDescription ocDescr = new FeatureClassDescriptionClass();
            try
            {
                // Creates the class inside targetDataset, so it takes that dataset's spatial
                // reference. On failure the exception is logged and null is returned.
                CreateFc = targetDataset.CreateFeatureClass(targetFcName, targetfields, ocDescr.InstanceCLSID, ocDescr.ClassExtensionCLSID,
                    fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                return CreateFc;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                return null;
            }
        }
        /// <summary>
        ///设置了坐标系，使用fcSource的字段创建fieldclass并返回
        /// </summary>
        public static IFeatureClass CreateFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace,
            string targetFcName, string strConfigKeyWord, ISpatialReference targetSpatialReference)
        {
            // Places the class at the workspace root. If targetSpatialReference is given, it is
            // first made high precision and then written into the geometry field definition before
            // validation.
            if (targetFcName.Trim().Length == 0)
                return null;

            if (targetSpatialReference != null)
            {
                //获取控制精度信息于强制转化是否为高精度
                //异常：加载创建高精度按提示转换为非高精度了。
                ISpatialReference pSpaRef = targetSpatialReference;
                // IControlPrecision2 exposes whether the reference uses the high-precision
                // (double-based) coordinate grid.
                IControlPrecision2 pCp = pSpaRef as IControlPrecision2;
                if (!pCp.IsHighPrecision)
                {
                    if (pCp.IsHighPrecision == false)
                    {
                        ISpatialReferenceFactory3 pSpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
                        // Builds a new high-precision reference from the low-precision one. The
                        // result replaces only the local targetSpatialReference used below.
                        targetSpatialReference = pSpatialReferenceFactory.ConstructHighPrecisionSpatialReference(pSpaRef, -1, -1, -1);
                    }

                }
            }
            //-----------处理source------------------------------------
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;

            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            //处理要素集------------------
            //-------------新建---------------------------
            IFields fields = fcSource.Fields;
            IField pfld = null;
            #region
            // Stops at the first geometry field. If there is none, pfld ends up as the last field
            // in the collection.
            for (int i = 0; i < fields.FieldCount; i++)
            {
                pfld = fields.get_Field(i);
                if (pfld.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    break;
                }
            }
            IFieldEdit fEdit = pfld as IFieldEdit;
            IGeometryDef pDef = fEdit.GeometryDef;
            IGeometryDefEdit pDefEdit = pDef as IGeometryDefEdit;
            if (targetSpatialReference != null)
            {
                // Assigns the target reference to the geometry definition read from
                // fcSource.Fields, so the fields given to the field checker carry it. With a null
                // reference, the source's own reference is kept.
                pDefEdit.SpatialReference = targetSpatialReference;
            }
            IFields targetfields = null;
            IFieldChecker pfLdChk = new FieldCheckerClass();
            pfLdChk.InputWorkspace = sourceworkspace;
            pfLdChk.ValidateWorkspace = tarWorkspace;
            IEnumFieldError eFerrors;
            // Same validation as the dataset overload, but on the fields whose geometry definition
            // was just edited.
            pfLdChk.Validate(fields, out eFerrors, out targetfields);
            //-----------------------------------
            #endregion
            // 创建目标图层
            IObjectClassDescription ocDescr = new FeatureClassDescriptionClass();
            IFeatureClass pFeatureClass = null;

            try
            {
                // Uses targetWorkspace.CreateFeatureClass, so the class is created at the
                // workspace root and not inside a feature dataset.
                pFeatureClass = targetWorkspace.CreateFeatureClass(targetFcName, targetfields, ocDescr.InstanceCLSID, ocDescr.ClassExtensionCLSID,
                    fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pFeatureClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Copies a table's schema, validated for the target workspace, into a new table at the
        /// target workspace root. It does not copy rows. Returns null on an empty name or a
        /// creation failure.
        /// </summary>
        public static ITable CreateTable(ref ITable fcSource, ref IFeatureWorkspace targetWorkspace, string targetFcName, string strConfigKeyWord)
        {


            if (targetFcName.Trim().Length == 0)
                return null;
            //-----------处理source------------------------------------
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;

            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            //处理要素集------------------
            IFields fields = fcSource.Fields;
            IFields targetfields = null;
            IFieldChecker pfLdChk = new FieldCheckerClass();
            pfLdChk.InputWorkspace = sourceworkspace;
            pfLdChk.ValidateWorkspace = tarWorkspace;
            IEnumFieldError eFerrors;
            pfLdChk.Validate(fields, out eFerrors, out targetfields);
            // 创建目标图层
            IObjectClassDescription ocDescr = new ObjectClassDescriptionClass();
            IFeatureClassDescription pFDesc = ocDescr as IFeatureClassDescription;
            ITable targetClass = null;
            try
            {


                // Uses the CLSIDs of a plain object class description, since a table has no shape
                // field or feature type.
                targetClass = targetWorkspace.CreateTable(targetFcName, targetfields, ocDescr.InstanceCLSID, ocDescr.ClassExtensionCLSID,
                    strConfigKeyWord);
                return targetClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                return null;
            }
        }
        /// <summary>
        /// Same as the spatial-reference overload, but without touching the geometry definition.
        /// The new root-level class takes its spatial reference from the source's shape field.
        /// </summary>
        public static IFeatureClass CreateFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace,
            string targetFcName, string strConfigKeyWord)
        {
            if (targetFcName.Trim().Length == 0)
                return null;

            //-----------处理source------------------------------------
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;

            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            //处理要素集------------------
            IFields fields = fcSource.Fields;
            IFields targetfields = null;
            IFieldChecker pfLdChk = new FieldCheckerClass();
            pfLdChk.InputWorkspace = sourceworkspace;
            pfLdChk.ValidateWorkspace = tarWorkspace;
            IEnumFieldError eFerrors;
            pfLdChk.Validate(fields, out eFerrors, out targetfields);
            // 创建目标图层
            IObjectClassDescription ocDescr = new FeatureClassDescriptionClass();
            IFeatureClass pFeatureClass = null;
            try
            {


                pFeatureClass = targetWorkspace.CreateFeatureClass(targetFcName, targetfields, ocDescr.InstanceCLSID, ocDescr.ClassExtensionCLSID,
                    fcSource.FeatureType, fcSource.ShapeFieldName, strConfigKeyWord);
                return pFeatureClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 创建一个标注图层;不设置坐标系
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="targetWorkspace"></param>
        /// <param name="targetDatasetName">为空或不存在时不放入要素集</param>
        /// <param name="targetFcName"></param>
        /// <param name="referenceScale"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace,
            string targetDatasetName, string targetFcName, double referenceScale, esriUnits unit, string strConfigKeyWord)
        {
            // Copies an annotation class's schema and symbol collection into a new annotation
            // class without setting a spatial reference. It returns null on an empty name, a
            // non-positive scale, or a source with no annotation extension.
            if (targetFcName.Trim().Length == 0)
                return null;
            // A reference scale of zero or below is rejected; the graphics layer scale built below
            // needs a positive value.
            if (referenceScale <= 0)
                return null;
            //打开要素集-------------------
            IFeatureDataset targetDataset = null;
            // When the dataset name is empty or fails to open, targetDataset stays null and the
            // annotation class is created at the workspace root.
            if (!string.IsNullOrEmpty(targetDatasetName))
            {
                try
                {
                    targetDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);
                }
                catch { }
            }
            //打开注记类中的注记属性--------
            IAnnoClass targetAnnotationClass = (IAnnoClass)fcSource.Extension;
            if (targetAnnotationClass == null)
                return null;

            IFields fields = fcSource.Fields;
            IClone targetLabelEngineProperties = null;
            IFields targetfields = null;
            //-----------处理source------------------------------------
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;
            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            IEnumFieldError eFerrors;
            IFieldChecker pfLdChk = new FieldCheckerClass();
            pfLdChk.InputWorkspace = sourceworkspace;
            pfLdChk.ValidateWorkspace = tarWorkspace;
            pfLdChk.Validate(fields, out eFerrors, out targetfields);

            //生成新的注记层----------------------
            IGraphicsLayerScale pReferenceScale = new GraphicsLayerScaleClass();
            // Reference scale and units describe the scale at which the annotation symbols are
            // drawn at their nominal size.
            pReferenceScale.ReferenceScale = referenceScale;
            pReferenceScale.Units = unit;


            IObjectClassDescription targetOcDescription = new AnnotationFeatureClassDescriptionClass();
            IFeatureWorkspaceAnno featureWorkspaceAnno = (IFeatureWorkspaceAnno)targetWorkspace;
            ISymbolCollection pSymbolCollection = targetAnnotationClass.SymbolCollection;
            targetLabelEngineProperties = pSymbolCollection as IClone;
            // Clones the source symbol collection so the new class receives its own copy rather
            // than the source's object.
            var targetLabelPropeties = (ISymbolCollection)targetLabelEngineProperties.Clone();



            //说明：如果要素层被标注过，不要直接把属性中的“使用输出设置”设为True
            //请使用ILabelEngineLayerProperties的UseOutput属性，不要直接修改GDB中的字段
            IAnnotateLayerProperties pAnnoLayerProps = new LabelEngineLayerPropertiesClass();
            // One label-engine properties object: annotation not linked to features, unplaced
            // labels neither created nor added to a graphics container, annotation displayed, and
            // output settings used.
            pAnnoLayerProps.FeatureLinked = false;
            pAnnoLayerProps.AddUnplacedToGraphicsContainer = false;
            pAnnoLayerProps.CreateUnplacedElements = false;
            pAnnoLayerProps.DisplayAnnotation = true;
            pAnnoLayerProps.UseOutput = true;

            IAnnotateLayerPropertiesCollection set = new AnnotateLayerPropertiesCollectionClass();
            set.Add(pAnnoLayerProps);
            IFeatureClass pFeaClass = null;
            try
            {
                // The null argument is the source feature class for feature linking, which fits
                // FeatureLinked = false. The final false is passed as the last flag to
                // CreateAnnotationClass.
                pFeaClass = featureWorkspaceAnno.CreateAnnotationClass(targetFcName,
                                                                 targetfields,
                                                                 targetOcDescription.InstanceCLSID,
                                                                 targetOcDescription.ClassExtensionCLSID,
                                                                 fcSource.ShapeFieldName,
                                                                 strConfigKeyWord,
                                                                 targetDataset,
                                                                 null,
                                                                 set,
                                                                 pReferenceScale,
                                                                 targetLabelPropeties,
                                                                 false);

                return pFeaClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                try
                {

                    // After logging the first failure, the identical call is tried once more with
                    // the same arguments. Only if this second attempt also throws is null
                    // returned.
                    pFeaClass = featureWorkspaceAnno.CreateAnnotationClass(targetFcName,
                                                                    targetfields,
                                                                    targetOcDescription.InstanceCLSID,
                                                                    targetOcDescription.ClassExtensionCLSID,
                                                                    fcSource.ShapeFieldName,
                                                                    strConfigKeyWord,
                                                                    targetDataset,
                                                                    null,
                                                                    set,
                                                                    pReferenceScale,
                                                                    targetLabelPropeties,
                                                                    false);
                    return pFeaClass;
                    
                }
                catch (Exception ex1)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex1.ToString());
                    return null;
                }
            }
        }
        /// <summary>
        /// 创建一个标注图层;设置坐标系
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="targetWorkspace"></param>
        /// <param name="targetDatasetName">为空时不放入要素集</param>
        /// <param name="targetFcName"></param>
        /// <param name="referenceScale"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static IFeatureClass CreateAnnotationFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace,
            string targetDatasetName, string targetFcName, double referenceScale, esriUnits unit, string strConfigKeyWord, ISpatialReference targetSpatialReference)
        {
            // Same as the overload without a spatial reference, plus two steps: the given
            // reference is forced to high precision, and it is written into the source's geometry
            // field definition before validation.
            if (targetFcName.Trim().Length == 0)
                return null;
            if (referenceScale <= 0)
                return null;
            //打开要素集-------------------
            IFeatureDataset targetDataset = null;

            if (targetSpatialReference != null)
            {
                IControlPrecision2 pCP = (IControlPrecision2)targetSpatialReference;
                // Sets the flag on the caller's own object, so the caller's reference is left in
                // high precision after this call.
                pCP.IsHighPrecision = true;
            }

            if (!string.IsNullOrEmpty(targetDatasetName))
            {


                try
                {
                    targetDataset = targetWorkspace.OpenFeatureDataset(targetDatasetName);
                }
                catch { }
            }
            //打开注记类中的注记属性--------
            IAnnoClass targetAnnotationClass = (IAnnoClass)fcSource.Extension;
            if (targetAnnotationClass == null)
                return null;


            //新建要素-------------------

            IFields pFs = fcSource.Fields;
            IField pfld = null;
            #region
            // Same geometry-field search as in CreateFeatureClass: the first geometry field wins,
            // or the last field is used when none exists.
            for (int i = 0; i < pFs.FieldCount; i++)
            {
                pfld = pFs.get_Field(i);
                if (pfld.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    break;
                }
            }
            IFieldEdit fEdit = pfld as IFieldEdit;
            IGeometryDef pDef = fEdit.GeometryDef;
            IGeometryDefEdit pDefEdit = pDef as IGeometryDefEdit;
            if (targetSpatialReference != null)
            {
                // Applies the high-precision reference to the geometry definition that the field
                // checker will validate below.
                pDefEdit.SpatialReference = targetSpatialReference;
            }
            //-------------
            #endregion

            IClone targetLabelEngineProperties = null;
            IFields targetfields = null;
            //-----------处理source------------------------------------
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;
            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            IEnumFieldError eFerrors;
            IFieldChecker pfLdChk = new FieldCheckerClass();
            pfLdChk.InputWorkspace = sourceworkspace;
            pfLdChk.ValidateWorkspace = tarWorkspace;
            pfLdChk.Validate(pFs, out eFerrors, out targetfields);

            //生成新的注记层----------------------
            IGraphicsLayerScale pReferenceScale = new GraphicsLayerScaleClass();
            pReferenceScale.ReferenceScale = referenceScale;
            pReferenceScale.Units = unit;


            IObjectClassDescription targetOcDescription = new AnnotationFeatureClassDescriptionClass();
            IFeatureWorkspaceAnno featureWorkspaceAnno = (IFeatureWorkspaceAnno)targetWorkspace;
            ISymbolCollection pSymbolCollection = targetAnnotationClass.SymbolCollection;
            targetLabelEngineProperties = pSymbolCollection as IClone;
            var targetLabelPropeties = (ISymbolCollection)targetLabelEngineProperties.Clone();



            //说明：如果要素层被标注过，不要直接把属性中的“使用输出设置”设为True
            //请使用ILabelEngineLayerProperties的UseOutput属性，不要直接修改GDB中的字段
            IAnnotateLayerProperties pAnnoLayerProps = new LabelEngineLayerPropertiesClass();
            pAnnoLayerProps.FeatureLinked = false;
            pAnnoLayerProps.AddUnplacedToGraphicsContainer = false;
            pAnnoLayerProps.CreateUnplacedElements = false;
            pAnnoLayerProps.DisplayAnnotation = true;
            pAnnoLayerProps.UseOutput = true;

            IAnnotateLayerPropertiesCollection set = new AnnotateLayerPropertiesCollectionClass();
            set.Add(pAnnoLayerProps);
            IFeatureClass pFeaClass = null;
            try
            {
                // The annotation class is created in targetDataset when it opened, otherwise at
                // the workspace root, with the edited and validated fields.
                pFeaClass = featureWorkspaceAnno.CreateAnnotationClass(targetFcName,
                                                                 targetfields,
                                                                 targetOcDescription.InstanceCLSID,
                                                                 targetOcDescription.ClassExtensionCLSID,
                                                                 fcSource.ShapeFieldName,
                                                                 strConfigKeyWord,
                                                                 targetDataset,
                                                                 null,
                                                                 set,
                                                                 pReferenceScale,
                                                                 targetLabelPropeties,
                                                                 false);

                return pFeaClass;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                try
                {
                    pFeaClass = featureWorkspaceAnno.CreateAnnotationClass(targetFcName,
                                                                 targetfields,
                                                                 targetOcDescription.InstanceCLSID,
                                                                 targetOcDescription.ClassExtensionCLSID,
                                                                 fcSource.ShapeFieldName,
                                                                 strConfigKeyWord,
                                                                 targetDataset,
                                                                 null,
                                                                 set,
                                                                 pReferenceScale,
                                                                 targetLabelPropeties,
                                                                 false);



                    return pFeaClass;
                }
                catch (Exception ex1)
                {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex1.ToString());
                    return null;
                }
            }





        }
        /// <summary>
        ///创建要素集,若已存在则打开
        /// </summary>
        public static IFeatureDataset CreateFeatureDataset(ref IFeatureWorkspace targetWorkspac, string featureDatasetName, ISpatialReference spatialReference)
        {
            // An existing dataset is returned as is, whatever its spatial reference. Otherwise
            // creation is attempted first with a high-precision reference, then with adjusted
            // resolution and tolerance. Returns null if both attempts fail.
            IFeatureDataset featureDataset = null;
            try
            {
                // A missing dataset makes this throw. The exception is logged even though that is
                // the normal path to creating one.
                featureDataset = targetWorkspac.OpenFeatureDataset(featureDatasetName);
                return featureDataset;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
            }

            //===========强制设置为高精度================
            IControlPrecision2 pCp = spatialReference as IControlPrecision2;
            try
            {
                // Sets high precision on the caller's spatialReference object before the first
                // creation attempt.
                if (pCp.IsHighPrecision == false)
                {
                    pCp.IsHighPrecision = true;
                }

                featureDataset = targetWorkspac.CreateFeatureDataset(featureDatasetName, spatialReference);
                return featureDataset;
            }
            catch (Exception)
            {
                // Recovery step: resolution and tolerance are rebuilt on the same reference object
                // before the second attempt.
                pCp.IsHighPrecision = true;
                IGeographicCoordinateSystem pGeoCoord = spatialReference as IGeographicCoordinateSystem;
                bool isGCS = (pGeoCoord != null) ? true : false;
                ISpatialReferenceResolution pSpatialReferenceResolution = (ISpatialReferenceResolution)spatialReference;
                // A geographic reference gets its domain built from its horizon and the default XY
                // resolution for that domain.
                if (isGCS)
                {
                    pSpatialReferenceResolution.ConstructFromHorizon();
                    pSpatialReferenceResolution.SetDefaultXYResolution();
                }
                else
                {
                    // A non-geographic reference gets a fixed XY resolution of 0.0001 instead.
                    pSpatialReferenceResolution.XYResolution[false] = 0.0001;
                }

                // Tolerance follows the same split: the default for geographic references, the
                // minimum allowed for others.
                ISpatialReferenceTolerance pSpatialReferenceTolerance = (ISpatialReferenceTolerance)spatialReference;
                if (isGCS)
                {
                    pSpatialReferenceTolerance.SetDefaultXYTolerance();
                }
                else
                {
                    pSpatialReferenceTolerance.SetMinimumXYTolerance();
                }
            }
            try
            {
                // Second and last attempt. A failure here is logged and the method returns null.
                featureDataset = targetWorkspac.CreateFeatureDataset(featureDatasetName, spatialReference);
                return featureDataset;
            }
            catch (Exception ex1)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex1.ToString());
            }
            return null;
        }

        /// <summary>
        /// 执行删除操作,根据相应的DeleteWhere条件删除,删除符合条件的数据
        /// </summary>
        /// <param name="pFeatureClass">要删除数据的要素类</param>
        /// <param name="strWhereClause">要删除的数据矢量要素筛选条件</param>
        /// <returns></returns>
        public static bool DeleteSelFeatures(IFeatureClass pFeatureClass, string strWhereClause, out DeleteFeaturesResult delResult)
        {
            // Counts only successful deletions: it is incremented before each Delete and
            // decremented when that Delete throws.
            int hasdelCount = 0;
            int needcount = 0;
            delResult = new DeleteFeaturesResult();
            if (pFeatureClass == null)
                return false;
            IWorkspaceEdit pWsEdit = (pFeatureClass as IDataset).Workspace as IWorkspaceEdit;
            // Deletion runs only in its own edit session with undo/redo enabled. A workspace
            // already being edited is refused with a message and false, and delResult then has no
            // class name.
            if (!pWsEdit.IsBeingEdited())
            {
                pWsEdit.StartEditing(true);
                pWsEdit.StartEditOperation();
            }
            else
            {
                // Shows a modal message telling the user the layer is being edited and must stop
                // editing before deleting.
                Valralia.ADF.MIS.Utility.DevExpressEx.DevMessageUtil.ShowMessageDialog("该图层正在被编辑，请先停止编辑后再进行删除操作！");
                return false;
            }

            try
            {
                string strFCName = (pFeatureClass as IDataset).Name;
                delResult.FCName = strFCName;
                //条件要素
                IQueryFilter pUserQueryFilter = new QueryFilterClass();
                pUserQueryFilter.WhereClause = strWhereClause;
                //给定义查询设置属性过滤器
                IFeatureCursor featCur = pFeatureClass.Search(pUserQueryFilter, false);
                // Counts with the same filter as the cursor; this number is the target that the
                // final success check compares against.
                needcount = pFeatureClass.FeatureCount(pUserQueryFilter);
                delResult.NeedDelCount = needcount;
                bool showprogressbar = false;
                // The progress bar appears only for more than 5000 matches. For example, 5000
                // shows no bar and 5001 shows one.
                if (needcount > 5000)//小于5000条的数据不显示进度条
                {
                    showprogressbar = true;
                }
                if(showprogressbar)
                Valralia.ADF.MIS.Core.Public.util.ProgressBarUtilEx.StartProgressBar(string.Format("正在删除图层:{0}中的数据{0}", (pFeatureClass as IDataset).Name) , ProgressOwner);
                IFeature currentFeature = featCur.NextFeature();
                while (currentFeature != null)
                {
                    try
                    {
                        // Counting first and undoing on failure gives the number of successes. For
                        // example, 10 matches with 2 failures gives HasDelCount 8.
                        hasdelCount++;
                        currentFeature.Delete();
                    }
                    catch (Exception ex)
                    {
                        if (OnDeleteEvent != null)
                        {
                            OnDeleteEvent(strFCName, currentFeature.OID, ex);
                        }
                        // A failed feature is reported through OnDeleteEvent and not counted, and
                        // the loop continues with the next feature.
                        hasdelCount--;
                    }
                    currentFeature = featCur.NextFeature();
                }
                // Releases the cursor before the edit session ends.
                ComReleaser.ReleaseCOMObject(featCur);
                pWsEdit.StopEditOperation();
                // Saves the edits, including the deletions that succeeded when some features
                // failed.
                pWsEdit.StopEditing(true);
                if(showprogressbar)
                Valralia.ADF.MIS.Core.Public.util.ProgressBarUtilEx.StopProgressBar();
                delResult.HasDelCount = hasdelCount;
                // True only when every matched feature was deleted; any failed feature makes the
                // result false even though the other deletions were saved.
                if (hasdelCount == needcount)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {

                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
                // After an unexpected exception, the session is stopped without saving, discarding
                // this call's deletions, and false is returned.
                if (pWsEdit.IsBeingEdited())
                {
                    pWsEdit.StopEditOperation();
                    pWsEdit.StopEditing(false);
                }
                // Stops the bar only if the progress utility reports it as started, which is not
                // the case for runs of 5000 or fewer matches.
                if( Valralia.ADF.MIS.Core.Public.util.ProgressBarUtilEx.isStarted)
                Valralia.ADF.MIS.Core.Public.util.ProgressBarUtilEx.StopProgressBar();
                // Reports the count reached before the exception, although those deletions were
                // discarded above.
                delResult.HasDelCount = hasdelCount;
                return false;
            }

        }


        /// <summary>
        /// 创建目标个人文件矢量要素类
        /// </summary>
        /// <param name="fcSource"></param>
        /// <param name="targetWorkspace"></param>
        /// <param name="targetFcName"></param>
        /// <param name="pSpatialReference"></param>
        /// <returns></returns>
        public static IFeatureClass CreateShapeFeatureClass(ref IFeatureClass fcSource, ref IFeatureWorkspace targetWorkspace,
            string targetFcName, ISpatialReference pSpatialReference)
        {
            // Creates a shapefile-style class in targetWorkspace from fcSource's fields without a
            // field checker. The optional reference is forced to high precision and written into
            // the geometry definition.
            if (targetFcName.Trim().Length == 0)
                return null;

            //=====================
            if (pSpatialReference != null)
            {
                IControlPrecision2 pCp = pSpatialReference as IControlPrecision2;
                // Changes the caller's reference object itself, not a copy.
                pCp.IsHighPrecision = true;
            }
            //-----------处理source------------------------------------
            IDataset ds = fcSource as IDataset;
            IWorkspace sourceworkspace = ds.Workspace;

            //-----------处理target------------------------------------
            IWorkspace tarWorkspace = targetWorkspace as IWorkspace;

            //处理要素------------------
            //-------------新建---------------------------
            IFields fields = fcSource.Fields;
            IField pfld = null;
            #region
            for (int i = 0; i < fields.FieldCount; i++)
            {
                pfld = fields.get_Field(i);
                if (pfld.Type == esriFieldType.esriFieldTypeGeometry)
                {
                    break;
                }
            }
            IFieldEdit fEdit = pfld as IFieldEdit;
            IGeometryDef pDef = fEdit.GeometryDef;
            IGeometryDefEdit pDefEdit = pDef as IGeometryDefEdit;
            if (pSpatialReference != null)
            {
                pDefEdit.SpatialReference = pSpatialReference;
            }
            //-----------------------------------
            var targetfields = fields;
            #endregion
            esriFeatureType geoType = fcSource.FeatureType;
            try
            {
                // Only the file name part of targetFcName is used. For example, "C:\out\roads.shp"
                // gives the class name "roads.shp".
                System.IO.FileInfo info = new System.IO.FileInfo(targetFcName);
                // Passes null class and extension CLSIDs and an empty configuration keyword, and
                // uses the raw source fields as they are.
                var targetFc = targetWorkspace.CreateFeatureClass(info.Name, targetfields, null, null, geoType, fcSource.ShapeFieldName, "");
                return targetFc;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex.ToString());
                return null;
            }

        }

        /// <summary>
        /// 打开Shape文件工作空间
        /// </summary>
        /// <param name="workspacePath"></param>
        /// <returns></returns>
        public static IWorkspace OpenShpFileWorkspace(string workspacePath)
        {
            // Opens a shapefile folder as a workspace, or returns null if opening fails.
            IWorkspaceFactory pWsFactory = new ShapefileWorkspaceFactoryClass();
            IWorkspace pWorkspace = null;
            IPropertySet pPropertySet = new PropertySetClass();
            // The DATABASE property is the folder that holds the shapefiles.
            pPropertySet.SetProperty("DATABASE", workspacePath);
            try
            {
                // The 0 is the window handle for any dialogs the factory may show.
                pWorkspace = pWsFactory.Open(pPropertySet, 0);
            }
            catch (Exception)
            {
                pWorkspace = null;
            }
            return pWorkspace;
        }

        /// <summary>
        /// 打开个人地理数据库(.mdb)或文件地理数据库工作空间
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public static IWorkspace OpenPersonalGDBWorkSpace(string dbPath)
        {
            IWorkspace pWorkspace = null;
            try
            {
                IWorkspaceFactory pWsFactory = null;
                // Chooses by extension, ignoring case: ".mdb" opens as a personal geodatabase, and
                // any other path is opened as a file geodatabase.
                if (System.IO.Path.GetExtension(dbPath).ToLower() == ".mdb")
                {
                    Type factoryType = typeof(AccessWorkspaceFactoryClass);
                    pWsFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                    pWorkspace = pWsFactory.OpenFromFile(dbPath, 0);
                }
                else
                {
                    Type factoryType = typeof(FileGDBWorkspaceFactoryClass);
                    pWsFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                    pWorkspace = pWsFactory.OpenFromFile(dbPath, 0);
                }
                // The factory is released once the workspace is open. If opening throws, this
                // release is skipped and null is returned.
                ComReleaser.ReleaseCOMObject(pWsFactory);
            }
            catch (Exception)
            {
                pWorkspace = null;
            }
            return pWorkspace;
        }

        /// <summary>
        /// 打开文件地理数据库工作空间
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        public static IWorkspace OpenFileGDBWorkSpace(string dbPath)
        {
            // Opens the path only as a file geodatabase. Any failure returns null.
            IWorkspaceFactory pWsFactory = new FileGDBWorkspaceFactoryClass();
            IWorkspace pWorkspace = null;
            try
            {
                pWorkspace = pWsFactory.OpenFromFile(dbPath, 0);
            }
            catch (Exception)
            {
                pWorkspace = null;
            }
            return pWorkspace;
        }

        /// <summary>
        /// 创建个人地理数据库,若已存在则打开
        /// </summary>
        public static void CreatePersonalGDB(string targetFolder, string Name, ref IWorkspace ws)
        {
            try
            {
                // Name must carry the .mdb extension for the existence check and the open below to
                // find the database file.
                string strPath = targetFolder + "\\" + Name;
                Type factoryType = typeof(AccessWorkspaceFactoryClass);
                IWorkspaceFactory pWsFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                // A personal geodatabase is a single file, so File.Exists decides between creating
                // a new one and opening the existing one.
                if (!System.IO.File.Exists(strPath))
                {
                    // Create returns a workspace name, which is opened through IName to get the
                    // workspace.
                    IWorkspaceName pWsName = pWsFactory.Create(targetFolder, Name, null, 0);
                    IName pName = pWsName as IName;
                    ws = pName.Open() as IWorkspace;
                }
                else
                {
                    // If creation or opening throws, the empty catch below leaves ws holding
                    // whatever the caller passed in.
                    ws = pWsFactory.OpenFromFile(strPath, 0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 创建文件地理数据库,若已存在则打开
        /// </summary>
        public static void CreateFileGDB(string targetFolder, string Name, ref IWorkspace ws)
        {
            try
            {
                string strPath = targetFolder + "\\" + Name;
                IWorkspaceFactory pWsFactory = new FileGDBWorkspaceFactoryClass();
                // A file geodatabase is a folder, so this checks with Directory.Exists, unlike the
                // personal geodatabase check above.
                if (!System.IO.Directory.Exists(strPath))
                {
                    IWorkspaceName pWsName = pWsFactory.Create(targetFolder, Name, null, 0);
                    IName pName = pWsName as IName;
                    ws = pName.Open() as IWorkspace;
                }
                else
                {
                    ws = pWsFactory.OpenFromFile(strPath, 0);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 以arcgis的方式存在判断是否存在要素类（涉及到用Path方式打开，多次打开占用资源）
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureClassName"></param>
        /// <returns></returns>
        public static bool IsExistOfFeatureClass(IFeatureWorkspace targetWorkspac, string featureClassName)
        {
            try
            {
                // Opening by name either succeeds or throws, so a thrown exception is read as "not
                // present".
                var featureClass = targetWorkspac.OpenFeatureClass(featureClassName);
                // Releases the opened class at once, since this method only tests existence.
                if (Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
                featureClass = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool DeleteFeatureClass(IFeatureWorkspace targetWorkspac, string featureClassName)
        {
            try
            {
                // A class that is missing makes the open throw and the method return false.
                var featureClass = targetWorkspac.OpenFeatureClass(featureClassName);
                IDataset featuClassDataset = featureClass as IDataset;
                if (featuClassDataset != null && featuClassDataset.CanDelete())
                {
                    ISchemaLock schemaLock = featuClassDataset as ISchemaLock;
                    // Takes an exclusive schema lock before deleting; a lock that cannot be
                    // obtained throws and the method returns false.
                    schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                    featuClassDataset.Delete();
                    if (Marshal.IsComObject(featuClassDataset)) Marshal.ReleaseComObject(featuClassDataset);
                    featureClass = null;
                }

                // Also returns true when the class exists but CanDelete is false and nothing was
                // deleted.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断要素集是否存在
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureDatasetName"></param>
        /// <returns></returns>
        public static bool IsExistOfFeatureDataset(IFeatureWorkspace targetWorkspac, string featureDatasetName)
        {
            try
            {
                // Same pattern as IsExistOfFeatureClass, applied to feature datasets.
                var featureClass = targetWorkspac.OpenFeatureDataset(featureDatasetName);
                if (Marshal.IsComObject(featureClass)) Marshal.ReleaseComObject(featureClass);
                featureClass = null;
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool DeleteFeatureDataset(IFeatureWorkspace targetWorkspac, string featureDatasetName)
        {
            try
            {
                var featureDataset = targetWorkspac.OpenFeatureDataset(featureDatasetName);
                if (featureDataset != null && featureDataset.CanDelete())
                {
                    try
                    {
                        // The first attempt is made without a schema lock. The exclusive lock is
                        // taken only if this throws.
                        featureDataset.Delete();
                    }
                    catch
                    {
                        // Retries the delete after taking an exclusive schema lock.
                        ISchemaLock pschemaLock = featureDataset as ISchemaLock;
                        pschemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                        if (featureDataset != null)
                        {
                            try
                            {
                                featureDataset.Delete();
                            }
                            catch
                            {
                                // A second failed delete still returns true, and the dataset is
                                // left in place.
                                return true;
                            }
                        }
                    }
                    if (Marshal.IsComObject(featureDataset)) Marshal.ReleaseComObject(featureDataset);
                    featureDataset = null;
                }

                return true;
            }
            catch
            {
                // Every path returns true, including a dataset that cannot be opened, so the
                // result does not show whether anything was deleted.
                return true;
            }
        }

        /// <summary>
        /// 打开要素类
        /// </summary>
        /// <param name="targetWorkspac"></param>
        /// <param name="featureClassName"></param>
        /// <returns></returns>
        public static IFeatureClass OpenFeatureClass(IFeatureWorkspace targetWorkspac, string featureClassName)
        {
            try
            {
                // Returns null instead of throwing when the name does not open, so callers test
                // for null.
                var featureClass = targetWorkspac.OpenFeatureClass(featureClassName);
                return featureClass;
            }
            catch
            {
                return null;
            }
        }
    }
}
