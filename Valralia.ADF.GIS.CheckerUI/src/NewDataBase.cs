/*
 * Creates or opens a personal geodatabase (an Access .mdb file) and builds feature datasets,
 * simple feature classes and annotation classes in it. Structure comes either from a
 * caller-supplied field set or from an XML template under the application's Template folder. Most
 * paths go through Create_Workspace_Access, which stores the workspace in iWorkSpace. The
 * existence checks and CreateAnnoFeatureClass later read that field, so a workspace must be opened
 * or passed in before any class is created. For the template path, InitXml loads the document,
 * ValidateXML checks its shape, and only then is the database file opened and filled in document
 * order.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Carto;
using System.IO;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.ADF.Connection.Local;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF;
using System.Xml;
using ESRI.ArcGIS.Display;
using stdole;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>
    /// Instances keep state between calls: the last workspace and the last built field collection,
    /// so one instance works on one database at a time.
    /// </summary>
    public class NewDataBase
    {
        /// <summary>
        /// Set by both CreateNewDatabase overloads, CreateNewDatabase_PGDB and the public
        /// CreateFeatureClass. Read by the existence checks and by CreateAnnoFeatureClass, which
        /// casts it to IFeatureWorkspaceAnno, so annotation classes always go into whichever
        /// workspace was set last.
        /// </summary>
        private IWorkspace iWorkSpace = null;
        /// <summary>
        /// Edit view of iFields; reassigned in each CreateFields call to point at that call's new
        /// collection.
        /// </summary>
        private IFieldsEdit iFieldsEdit = null;
        /// <summary>
        /// Replaced by a new collection on every CreateFields call, so a collection already
        /// returned to a caller is not touched by the next call.
        /// </summary>
        private IFields iFields = null;
        /// <summary>
        /// Template loaded by InitXml, then read by ValidateXML and the template-driven
        /// CreateNewDatabase; null until InitXml runs.
        /// </summary>
        private XmlDocument xmlDoc = null;

        //新建库，可选择是否创建数据集
        public bool CreateNewDatabase(string mdbPath, ISpatialReference pSR, bool bDataSet, ref IFeatureDataset ds)
        {
            // Opens or creates the mdb, then optionally creates one feature dataset named
            // "dataset" and hands it back through ds. Exceptions are logged and turned into false.
            try
            {
                if (pSR == null)
                {
                    // With no spatial reference given, an unknown coordinate system is used.
                    // SetDomain takes XMin, XMax, YMin, YMax in that order, so the literals below
                    // bound X first, then Y.
                    pSR = new UnknownCoordinateSystemClass();
                    pSR.SetDomain(-5.12320E6, 8.989478364262E10, -1.00021E7, 8.908990474262E10);
                }

                string fullPath = mdbPath;
                // Returns null rather than throwing when the path cannot be split, opened or
                // created, hence the null check that follows.
                iWorkSpace = Create_Workspace_Access(fullPath);

                if (iWorkSpace == null)
                    return false;

                if (bDataSet)
                {
                    // CreateDataSet has no handler of its own, so any exception from creating the
                    // dataset reaches the catch below and the method returns false with ds
                    // unchanged.
                    ds = CreateDataSet(iWorkSpace, "dataset", pSR);
                }
                else
                {
                    // A null ds tells the public CreateFeatureClass to create classes at the
                    // workspace root.
                    ds = null;
                }

                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
        }

        public IWorkspace CreateNewDatabase_PGDB(string mdbPath)
        {
            // Same open-or-create step as CreateNewDatabase, without a dataset. It returns the
            // workspace, which is also left in iWorkSpace, or null on any failure.
            try
            {

                string fullPath = mdbPath;
                iWorkSpace = Create_Workspace_Access(fullPath);

                if (iWorkSpace == null)
                    return null;

                return iWorkSpace;

            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }

        public bool CreateFeatureClass(ref IFeatureDataset ds, ISpatialReference pSR, IFields fields, string name, string typename, IWorkspace pWorkspace)
        {
            // Replaces the shared workspace, so later existence checks and any annotation creation
            // act on this workspace, not on one opened earlier.
            iWorkSpace = pWorkspace;
            string ClsName = name;
            string aliasName = name;
            // Unknown type names fall back to the simple feature type, but CreateFields then adds
            // no OID or Shape field of its own.
            esriFeatureType typeOfGroup = GetTypeFromName(typename);

            if (ds == null)
            {
                //create featurelasss
                if (typeOfGroup == esriFeatureType.esriFTSimple)
                {
                    try
                    {
                        // The three-argument check deletes every row of an existing class and
                        // reports true. An existing root-level class is therefore emptied and
                        // kept, and the schema in fields is not applied to it.
                        if (IsExistOfFeatureClass(ref iWorkSpace, ClsName, true))
                        {
                            return true;
                        }

                        IFeatureWorkspace fws = iWorkSpace as IFeatureWorkspace;

                        // Produces a fresh OBJECTID and Shape field, using pSR, for point, line
                        // and polygon names, followed by copies of the remaining source fields.
                        IFields pNewFields = CreateFields(pSR, fields, typename);

                        // The two nulls leave the class and extension CLSIDs at their defaults.
                        // "Shape" must match the field name set in GetShpFld, and the empty string
                        // is the configuration keyword.
                        IFeatureClass pNewFeatureClass = fws.CreateFeatureClass(
                            ClsName, pNewFields, null, null, typeOfGroup, "Shape", "");

                        IClassSchemaEdit pFeatureSchemaEdit;
                        pFeatureSchemaEdit = (IClassSchemaEdit)pNewFeatureClass;

                        ISchemaLock pSchemaLock;
                        pSchemaLock = (ISchemaLock)pNewFeatureClass;
                        // The alias can only be altered under an exclusive schema lock, so the
                        // lock is raised first and returned to shared afterwards.
                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);

                        pFeatureSchemaEdit.AlterAliasName(aliasName);

                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                        return false;
                    }

                }
                else if (typeOfGroup == esriFeatureType.esriFTAnnotation)
                {
                }

            }
            else
            {
                if (typeOfGroup == esriFeatureType.esriFTSimple)
                {
                    try
                    {
                        // The two-argument check only probes and deletes nothing. It opens the
                        // name through the workspace, so a class with this name anywhere in the
                        // geodatabase counts, not only one inside ds.
                        if (IsExistOfFeatureClass(ref iWorkSpace, ClsName))
                        {
                            return false;
                                //数据集模式下已有同名图层时不需要重复导出，因为需要先导出数据集，再导出图层，如果再导一次图层就会同名报错

                        }
                        IFields pNewFields = CreateFields(pSR, fields, typename);

                        // Classes placed in ds are expected to share its spatial reference, so pSR
                        // should be the one the dataset was made with.
                        IFeatureClass pNewFeatureClass = ds.CreateFeatureClass(ClsName, pNewFields, null, null, typeOfGroup, "Shape", "");

                        IClassSchemaEdit pFeatureSchemaEdit;
                        pFeatureSchemaEdit = (IClassSchemaEdit)pNewFeatureClass;

                        ISchemaLock pSchemaLock;
                        pSchemaLock = (ISchemaLock)pNewFeatureClass;
                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);

                        pFeatureSchemaEdit.AlterAliasName(aliasName);

                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                        return false;
                    }
                }
                else if (typeOfGroup == esriFeatureType.esriFTAnnotation)
                {
                }
            }
            return true;



        }


        /// <summary>
        /// Builds a field collection from an existing one. Example: source fields OBJECTID, SHAPE,
        /// NAME, AREA with type "点" give a new OBJECTID, a new point Shape in pSR, then NAME and
        /// AREA with only name, alias and type copied. Length, precision, nullability and default
        /// values are left at FieldClass defaults.
        /// </summary>
        private IFields CreateFields(ISpatialReference pSR, IFields fields, string TypeCLS)
        {
            iFields = new FieldsClass();
            iFieldsEdit = (IFieldsEdit)iFields;
            // Only the point, line and polygon names get OID and Shape fields here; any other type
            // name yields attribute fields only.
            if (TypeCLS == "点" || TypeCLS == "线" || TypeCLS == "面")
            {
                iFieldsEdit.AddField(GetOIDFld());
                iFieldsEdit.AddField(GetShpFld(TypeCLS, pSR));
            }
            IField pField = null;
            IFieldEdit pFildE = null;
            for (int i = 0; i < fields.FieldCount; i++)
            {
                // Source OID and geometry fields are skipped because fresh ones were added above
                // carrying pSR. Copying them too would give two OID or geometry fields.
                if (fields.get_Field(i).Type != esriFieldType.esriFieldTypeOID && fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry)
                {
                    pField = new FieldClass();
                    pFildE = (IFieldEdit)pField;
                    pFildE.Name_2 = fields.get_Field(i).Name;
                    pFildE.AliasName_2 = fields.get_Field(i).AliasName;
                    pFildE.Type_2 = fields.get_Field(i).Type;
                    iFieldsEdit.AddField(pField);
                }
            }
            return iFields;
        }


        /// <summary>
        /// Loads the template from Template\DB_STRUCT_NCTD.XML under the application startup
        /// folder. A missing file or malformed XML throws inside Load and is logged as false.
        /// </summary>
        private bool InitXml()
        {
            try
            {
                xmlDoc = new XmlDocument();
                // A null resolver stops Load from fetching external DTDs or entities referenced by
                // the template.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(System.Windows.Forms.Application.StartupPath + "\\Template\\DB_STRUCT_NCTD.XML");

                if (xmlDoc != null)
            {
                return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
                {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks the template's shape before anything is created. Every root child must be a
        /// Dataset or FeatureClass element, and every Dataset child must be a FeatureClass element.
        /// Each must carry Name, AliasName and SpatialRef, and FeatureClass elements also
        /// GeometryType. Field elements under a FeatureClass are not checked.
        /// </summary>
        private bool ValidateXML()
        {
            string typeName;
            try
            {
                typeName = null;

                // A root element with no children passes and returns true, so an empty template
                // yields an empty database.
                if (xmlDoc.DocumentElement.HasChildNodes)
                {
                    foreach (XmlNode node_FeatureClassOrFeatureDataset in xmlDoc.DocumentElement.ChildNodes)
            {

                        typeName = node_FeatureClassOrFeatureDataset.Name;

                        // A missing attribute makes the indexer return null, and .Value then
                        // throws NullReferenceException, which the catch below turns into false.
                        // Reading the value is what enforces presence; the strings are not used
                        // afterwards.
                        string name = node_FeatureClassOrFeatureDataset.Attributes["Name"].Value;

                        string aliasName = node_FeatureClassOrFeatureDataset.Attributes["AliasName"].Value;

                        // SpatialRef is required here, but creation uses the pSR argument for
                        // every dataset and class, not this attribute.
                        string spatialReference = node_FeatureClassOrFeatureDataset.Attributes["SpatialRef"].Value;


                        if (typeName == "Dataset")
                        {
                            #region 处理数据集

                            if (node_FeatureClassOrFeatureDataset.HasChildNodes)
                            {
                                foreach (XmlNode node_features in node_FeatureClassOrFeatureDataset.ChildNodes)
                {
                                    string ndName = node_features.Name;

                                    // Any non-FeatureClass child, including a comment node, fails
                                    // validation; for a comment node the attribute read above has
                                    // already thrown.
                                    if (ndName != "FeatureClass")
                                    {
                                        return false;
                                    }

                                    string featureName = node_features.Attributes["Name"].Value;

                                    string featureAliasName = node_features.Attributes["AliasName"].Value;

                                    string featureSpatialRef = node_features.Attributes["SpatialRef"].Value;

                                    string featureGeometryType = node_features.Attributes["GeometryType"].Value;
                                
                                }
                            }
                            #endregion
                        }
                        else if (typeName == "FeatureClass")
                        {
                            #region 处理图层

                            string featureName = node_FeatureClassOrFeatureDataset.Attributes["Name"].Value;

                            string featureAliasName = node_FeatureClassOrFeatureDataset.Attributes["AliasName"].Value;

                            string featureSpatialRef = node_FeatureClassOrFeatureDataset.Attributes["SpatialRef"].Value;

                            string featureGeometryType = node_FeatureClassOrFeatureDataset.Attributes["GeometryType"].Value;

                            #endregion
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                

                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one logs nothing, so a rejected template only
                // shows up as a false return.
                return false;
            }
        }

        /// <summary>
        /// 创建新库
        /// </summary>
        /// <param name="mdbPath">mdb文件路径</param>
        /// <param name="pSR">投影坐标系</param>
        /// <returns></returns>
        public bool CreateNewDatabase(string mdbPath, ISpatialReference pSR)
        {
            // Order matters: the template is loaded and validated before the mdb is opened or
            // created, so a bad template never produces a database file.
            try
            {
                if (!InitXml())
                    return false;

                if (!ValidateXML())
                    return false;

                if (pSR == null)
                {
                    // Same fallback as the first overload: an unknown coordinate system with a
                    // fixed XY domain.
                    pSR = new UnknownCoordinateSystemClass();
                    pSR.SetDomain(-5.12320E6, 8.989478364262E10, -1.00021E7, 8.908990474262E10);
                }

                string fullPath = mdbPath;
                iWorkSpace = Create_Workspace_Access(fullPath);

                if (iWorkSpace == null)
                    return false;

                IFeatureDataset ds = null;

                if (xmlDoc.DocumentElement.HasChildNodes)
                {
                    // Walks root children in document order. A Dataset element creates a feature
                    // dataset and then one class per child, and a FeatureClass element creates a
                    // class at the workspace root.
                    int total_childNodes_num = xmlDoc.DocumentElement.ChildNodes.Count;
                    int total_element_num = 0;
                    XmlNode node_FeatureClassOrFeatureDataset = null;

                    for (int i = 0; i < total_childNodes_num; i++)
                    {
                        node_FeatureClassOrFeatureDataset = xmlDoc.DocumentElement.ChildNodes[i];

                        string name = node_FeatureClassOrFeatureDataset.Attributes["Name"].Value;

                        string aliasName = node_FeatureClassOrFeatureDataset.Attributes["AliasName"].Value;

                        string typeName = node_FeatureClassOrFeatureDataset.Name;

                        // CreateDataSet is not guarded here, so a failure, for example a duplicate
                        // dataset name, jumps to the outer catch. The remaining elements are
                        // skipped, classes already created stay, and false is returned.
                        if (typeName == "Dataset")
                        {
                            //创建数据集
                            ds = CreateDataSet(iWorkSpace, name, pSR);
                            if (node_FeatureClassOrFeatureDataset.HasChildNodes)
                            {
                                //创建数据集中图层
                                total_element_num = node_FeatureClassOrFeatureDataset.ChildNodes.Count;
                                for (int j = 0; j < total_element_num; j++)
                                {
                                    XmlNode node_FeatureClass = node_FeatureClassOrFeatureDataset.ChildNodes[j];
                                    name = node_FeatureClass.Attributes["Name"].Value;
                                    aliasName = node_FeatureClass.Attributes["AliasName"].Value;
                                    // The bool result is ignored: a class that already exists or
                                    // fails to build is logged and skipped, and the loop continues
                                    // with the next one.
                                    CreateFeatureClass(node_FeatureClass, ref ds, pSR);
                                }
                            }
                        }
                        else if (typeName == "FeatureClass")
                        {
                            //创建图层
                            ds = null;
                            // Attribute reads inside this call are not guarded, so a malformed
                            // node stops the whole loop via the outer catch.
                            CreateFeatureClass(node_FeatureClassOrFeatureDataset, ref ds, pSR);
                        }
                    }
                }
      
                // True means the workspace was reached and the template walked; individual classes
                // may still have been skipped.
                return true;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return false;
            }
        }

        #region 创建工作空间
        /// <summary>
        /// 创建工作空间

        /// </summary>
        /// <param name="strFullPath">mdb文件路径</param>
        /// <returns></returns>
        private IWorkspace Create_Workspace_Access(string strFullPath)
        {
            // Splits the path at its last slash or backslash, opens the file if it already exists,
            // and otherwise creates it. Example: "C:\data\out" gives dir "C:\data" and filename
            // "out", so "out.mdb" is created in C:\data. All failures are logged and return null.
            try
            {
                // The path must contain a backslash or slash. Without one, LastIndexOf returns -1,
                // Substring throws, and the caller gets null.
                string dir = strFullPath.Substring(0, strFullPath.Replace('/', '\\').LastIndexOf("\\"));
                // Both separator kinds are normalised to a backslash only for locating the split
                // point; the returned pieces keep their original characters.
                string filename = strFullPath.Substring(strFullPath.Replace('/', '\\').LastIndexOf("\\") + 1);
                IWorkspaceFactory pAccessWorkspaceFactory = new AccessWorkspaceFactoryClass();

                //如果文件存在，连接目录
                if (File.Exists(strFullPath))
                {
                    // The second argument is the parent window handle; 0 means none.
                    return pAccessWorkspaceFactory.OpenFromFile(strFullPath, 0);
                }

                //check   the   Filename   has   .mdb
                if (!filename.ToUpper().EndsWith(".MDB"))
                {
                    filename = filename + ".mdb";
                }

                // Create takes the parent folder, the file name and no connection properties, and
                // returns a name object that must be opened to get the workspace itself.
                IWorkspaceName workspaceName = (IWorkspaceName)pAccessWorkspaceFactory.Create(dir, filename, null, 0);
                IName name = (IName)workspaceName;
                IWorkspace ws = (IWorkspace)name.Open();
                return ws;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }
        #endregion

        #region 创建数据集
        /// <summary>
        /// 创建数据集 

        /// </summary>
        /// <param name="pWorkspace">工作空间为mdb型</param>
        /// <param name="Name">数据集名称，命名规则遵循ESRI指定规则</param>
        /// <param name="pSpatialRef">投影坐标</param>
        /// <returns></returns>
        public IFeatureDataset CreateDataSet(IWorkspace pWorkspace, string Name, ISpatialReference pSpatialRef)
        {
            // Has no error handling: a workspace that is not an IFeatureWorkspace gives null here
            // and throws on the next line, and creation errors also reach the caller. The callers
            // in this class wrap it in their own catch.
            IFeatureWorkspace pFeatWorkspace = pWorkspace as IFeatureWorkspace;
            return pFeatWorkspace.CreateFeatureDataset(Name, pSpatialRef);
        }
        #endregion

        /// <summary>
        /// 创建图层
        /// </summary>
        /// <param name="node">图层描述节点，包含名称、别名、几何类型及字段</param>
        /// <param name="ds">要创建的图层所在的数据集对象,为null时在工作空间下创建</param>
        /// <param name="pSR">投影坐标</param>
        /// <returns></returns>
        private bool CreateFeatureClass(XmlNode node, ref IFeatureDataset ds, ISpatialReference pSR)
        {
            // Template counterpart of the public CreateFeatureClass. In both root and dataset mode
            // an existing name is logged as a debug message and returns false without touching
            // that class. These three attribute reads sit outside any try, so a missing attribute
            // throws to the caller.
            string typename = node.Attributes["GeometryType"].Value;

            string FeatureClassName = node.Attributes["Name"].Value;

            string FeatureClassAliasName = node.Attributes["AliasName"].Value;

            // Only "注记" selects annotation; every other value, including an unknown one, is
            // treated as a simple class.
            esriFeatureType typeOfGroup = GetTypeFromName(typename);

            if (ds == null)
            {
                //create featurelasss
                if (typeOfGroup == esriFeatureType.esriFTSimple)
                {
                    try
                    {
                        // Probes the shared iWorkSpace, which the template flow set just before
                        // calling here.
                        if (IsExistOfFeatureClass(ref iWorkSpace, FeatureClassName))
                        {
                            Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg("图层" + FeatureClassName + "已经存在！");
                            return false;
                        }

                        IFeatureWorkspace fws = iWorkSpace as IFeatureWorkspace;

                        // Fields come from the node's child elements, preceded by OID and Shape
                        // for point, line and polygon types.
                        IFields pNewFields = CreateFields(node, pSR);

                        IFeatureClass pNewFeatureClass = fws.CreateFeatureClass(
                            FeatureClassName, pNewFields, null, null, typeOfGroup, "Shape", "");

                        IClassSchemaEdit pFeatureSchemaEdit;
                        pFeatureSchemaEdit = (IClassSchemaEdit)pNewFeatureClass;

                        ISchemaLock pSchemaLock;
                        pSchemaLock = (ISchemaLock)pNewFeatureClass;
                        // Exclusive lock only for the alias change, then back to shared so the
                        // class stays usable by others.
                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);

                        pFeatureSchemaEdit.AlterAliasName(FeatureClassAliasName);

                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                        return false;
                    }

                }
                else if (typeOfGroup == esriFeatureType.esriFTAnnotation)
                {
                    //create annotation
                    if (IsExistOfFeatureClass(ref iWorkSpace, FeatureClassName))
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg("图层" + FeatureClassName + "已经存在！");
                        return false;
                    }

                    IGraphicsLayerScale pScale = new GraphicsLayerScaleClass();
                    pScale.ReferenceScale = Convert.ToDouble(node.Attributes["ScaleReference"].Value);
                    // Unrecognised unit names map to unknown units rather than failing.
                    pScale.Units = GetUnitsFromName(node.Attributes["Units"].Value);
                    IFields fieldsAnno = CreateFields(node, pSR);
                    // CreateAnnoFeatureClass logs its own errors and returns null. A null result
                    // makes the lock calls below throw a NullReferenceException, which reaches the
                    // caller.
                    IFeatureClass featureClass_Anno = CreateAnnoFeatureClass(FeatureClassName, fieldsAnno, pScale, ds);
                    IClassSchemaEdit pClsSchemaEdit = (IClassSchemaEdit)featureClass_Anno;
                    ISchemaLock pSchemaLock = (ISchemaLock)featureClass_Anno;
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                    pClsSchemaEdit.AlterAliasName(FeatureClassAliasName);
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                }
                // Reached after success in either root branch and for type values that match
                // neither branch.
                return true;
            }
            else
            {
                if (typeOfGroup == esriFeatureType.esriFTSimple)
                {
                    try
                    {
                        // Same workspace-wide name probe as the root branch, so a same-named class
                        // outside ds also blocks creation.
                        if (IsExistOfFeatureClass(ref iWorkSpace, FeatureClassName))
                        {
                            Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg("图层" + FeatureClassName + "已经存在！");
                            return false;
                        }
                        IFields pNewFields = CreateFields(node, pSR);
                        
                        // Created inside ds, whose spatial reference came from the same pSR used
                        // for this class's Shape field.
                        IFeatureClass pNewFeatureClass = ds.CreateFeatureClass(FeatureClassName, pNewFields, null, null, typeOfGroup, "Shape", "");
                       

                        IClassSchemaEdit pFeatureSchemaEdit;
                        pFeatureSchemaEdit = (IClassSchemaEdit)pNewFeatureClass;

                        ISchemaLock pSchemaLock;
                        pSchemaLock = (ISchemaLock)pNewFeatureClass;
                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);

                        pFeatureSchemaEdit.AlterAliasName(FeatureClassAliasName);

                        pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                        return false;
                    }
                }
                else if (typeOfGroup == esriFeatureType.esriFTAnnotation)
                {
                    if (IsExistOfFeatureClass(ref iWorkSpace, FeatureClassName))
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddDebugMsg("图层" + FeatureClassName + "已经存在！");
                        return false;
                    }
                    IGraphicsLayerScale pScale = new GraphicsLayerScaleClass();
                    pScale.ReferenceScale = Convert.ToDouble(node.Attributes["ScaleReference"].Value);
                    pScale.Units = GetUnitsFromName(node.Attributes["Units"].Value);
                    IFields fieldsAnno = CreateFields(node, pSR);
                    // Passing ds places the annotation class inside the dataset; a null ds in the
                    // root branch places it at the workspace root.
                    IFeatureClass featureClass_Anno = CreateAnnoFeatureClass(FeatureClassName, fieldsAnno, pScale, ds);
                    IClassSchemaEdit pClsSchemaEdit = (IClassSchemaEdit)featureClass_Anno;
                    ISchemaLock pSchemaLock = (ISchemaLock)featureClass_Anno;
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                    pClsSchemaEdit.AlterAliasName(FeatureClassAliasName);
                    pSchemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                }
            }

            return true;
        }

        /// <summary>
        /// 根据Node创建Fields
        /// </summary>
        /// <param name="node_FeatureClass"></param>
        /// <param name="pSR"></param>
        /// <returns></returns>
        private IFields CreateFields(XmlNode node_FeatureClass, ISpatialReference pSR)
        {
            // Builds the field set for one template node. Annotation types start from the
            // annotation class description's required fields with their Shape field given pSR,
            // point, line and polygon types start empty and get OID and Shape, and every child
            // element then adds one attribute field.
            string typeCLS = node_FeatureClass.Attributes["GeometryType"].Value;

            // The collection made here is used only for non-annotation types; the annotation
            // branch replaces it with the required-field collection.
            iFields = new FieldsClass();
            if (typeCLS == "注记")
            {
                IObjectClassDescription pAnnoClassDesc = new AnnotationFeatureClassDescriptionClass();
                iFields = pAnnoClassDesc.RequiredFields;
                int iShapeIndex = iFields.FindField("Shape");
                // FindField returns -1 when no field named "Shape" exists, in which case the
                // spatial reference is left as the description supplied it.
                if (iShapeIndex != -1)
                {
                    IField Shapefield = iFields.get_Field(iShapeIndex);
                    IGeometryDefEdit geomDefEdit = Shapefield.GeometryDef as IGeometryDefEdit;
                    // The required Shape field is edited in place through its geometry definition,
                    // since it already belongs to the collection.
                    geomDefEdit.SpatialReference_2 = pSR;
                }
            }

            iFieldsEdit = iFields as IFieldsEdit;
            if (typeCLS == "点" || typeCLS == "线" || typeCLS == "面")
            {
                iFieldsEdit.AddField(GetOIDFld());
                iFieldsEdit.AddField(GetShpFld(typeCLS, pSR));
            }
            if (node_FeatureClass.HasChildNodes)
            {

                foreach (XmlNode node_Field in node_FeatureClass.ChildNodes)
                {
                    try
                    {
                        // Each field is guarded separately: an exception while adding one field is
                        // logged and that field skipped, and the remaining fields are still added.
                        iFieldsEdit.AddField(GetAtrributeFld(node_Field));
                    }
                    catch (Exception ex)
                    {
                        Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                        continue;
                    }
                }
            }

            return iFields;
        }

        /// <summary>
        /// Maps template geometry names to feature types. Only "注记" gives annotation; "点", "线", "面"
        /// and any unlisted name all give the simple type.
        /// </summary>
        private esriFeatureType GetTypeFromName(string name)
        {
            esriFeatureType feaType = esriFeatureType.esriFTSimple;
            switch (name)
            {
                case "点":
                case "线":
                case "面":
                    feaType = esriFeatureType.esriFTSimple;
                    break;
                case "注记":
                    feaType = esriFeatureType.esriFTAnnotation;
                    break;
                default:
                    break;
            }
            return feaType;
        }

        /// <summary>
        /// Builds the geometry field named "Shape", matching the shape field name passed when the
        /// classes are created. The geometry type is point, polyline or polygon by name; any other
        /// name leaves it unset on the definition.
        /// </summary>
        private IField GetShpFld(string FieldTypeName, ISpatialReference pSR)
        {
            IField shpFld = new Field();
            IFieldEdit fldEdit = (IFieldEdit)shpFld;

            fldEdit.Name_2 = "Shape";
            fldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
            IGeometryDef geoDef = new GeometryDefClass();
            IGeometryDefEdit geoDefEdit = (IGeometryDefEdit)geoDef;
            geoDefEdit.SpatialReference_2 = pSR;
            switch (FieldTypeName)
            {
                case "点":
                    geoDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPoint;
                    break;
                case "线":
                    geoDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolyline;
                    break;
                case "面":
                    geoDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
                    break;
                default:
                    break;
            }

            fldEdit.GeometryDef_2 = geoDef;

            return shpFld;
        }

        /// <summary>
        /// Reads one field definition from the child elements of node_Field by element name.
        /// Children with other names are ignored, and a repeated child overwrites the earlier
        /// value, so the last one wins. A missing child leaves its value as an empty string, which
        /// the type cases below treat as not given.
        /// </summary>
        private IField GetAtrributeFld(XmlNode node_Field)
        {
            string fieldName = "";
            string fieldAliasName = "";
            string fieldType = "";
            string fieldNullAble = "";
            string fieldLength = "";
            string fieldPrecision = "";
            string fieldDefaultValue = "";

            foreach (XmlNode node in node_Field.ChildNodes)
            {
                if (node.Name == "Name")
                    fieldName = node.InnerText;

                if (node.Name == "AliasName")
                    fieldAliasName = node.InnerText;

                if (node.Name == "Type")
                    fieldType = node.InnerText;

                if (node.Name == "NullAllowed")
                    fieldNullAble = node.InnerText;

                if (node.Name == "Length")
                    fieldLength = node.InnerText;

                if (node.Name == "Precision")
                    fieldPrecision = node.InnerText;

                if (node.Name == "DefaultValue")
                    fieldDefaultValue = node.InnerText;

                if (node.Name == "Memo")
                { }
            }

            IField fld = new Field();
            try
            {
                IFieldEdit fieldEdit = (IFieldEdit)fld;
                fieldEdit.Name_2 = fieldAliasName;
                fieldEdit.AliasName_2 = fieldName;
                // Only the exact text "是" makes the field nullable; any other text, or a missing
                // NullAllowed element, makes it non-nullable.
                if (fieldNullAble == "是")
                {
                    fieldEdit.IsNullable_2 = true;
                }
                else
                {
                    fieldEdit.IsNullable_2 = false;
                }

                // A Type text matching none of the cases leaves the field type unset, with only
                // name, alias and nullability applied.
                switch (fieldType)
                {
                    case "短整型":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeSmallInteger;
                            if (fieldDefaultValue != "")
                            { 
                                // Convert.ToInt16 throws on text that is not a number or lies
                                // outside -32768 to 32767; the catch below then returns the field
                                // without a default.
                                short pDefaultValue = Convert.ToInt16(fieldDefaultValue);
                                fieldEdit.DefaultValue_2 = pDefaultValue;
                            }
                            break;
                        }
                    case "长整型":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                            if (fieldDefaultValue != "")
                            {
                                int pDefaultValue = Convert.ToInt32(fieldDefaultValue);
                                fieldEdit.DefaultValue_2 = pDefaultValue;
                            }
                            break;
                        }
                    case "单精度":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeSingle;
                            // For floating types the Length text sets Precision and the Precision
                            // text sets Scale. Example: Length "10" and Precision "3" give
                            // precision 10 and scale 3.
                            if (fieldLength != "")
                            {
                                fieldEdit.Precision_2 = Convert.ToInt32(fieldLength);
                            }
                            if (fieldPrecision != "")
                            {
                                fieldEdit.Scale_2 = Convert.ToInt32(fieldPrecision);
                            }
                            if (fieldDefaultValue != "")
                            {
                                float pDefaultValue = Convert.ToSingle(fieldDefaultValue);
                                fieldEdit.DefaultValue_2 = pDefaultValue;
                            }
                            break;
                        }
                    case "双精度":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            if (fieldLength != "")
                            {
                                fieldEdit.Precision_2 = Convert.ToInt32(fieldLength);
                            }
                            if (fieldPrecision != "")
                            {
                                fieldEdit.Scale_2 = Convert.ToInt32(fieldPrecision);
                            }
                            if (fieldDefaultValue != "")
                            {
                                double pDefaultValue = Convert.ToDouble(fieldDefaultValue);
                                fieldEdit.DefaultValue_2 = pDefaultValue;
                            }
                            break;
                        }
                    case "文本型":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            if (fieldLength != "")
                            {
                                fieldEdit.Length_2 = Convert.ToInt32(fieldLength);
                            }
                            // The text default is applied even when empty, so a string field
                            // without DefaultValue gets an empty-string default rather than none.
                            string pDefaultValue = fieldDefaultValue;
                            fieldEdit.DefaultValue_2 = pDefaultValue;
                            break;
                        }
                    case "日期型":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                            if (fieldDefaultValue != "")
                            {  
                                // Convert.ToDateTime parses with the current culture, so the
                                // template's date format must match the machine's settings.
                                DateTime pDefaultValue = Convert.ToDateTime(fieldDefaultValue);
                                fieldEdit.DefaultValue_2 = pDefaultValue;
                            }
                            break;
                        }
                    case "Blob型":
                        {
                            fieldEdit.Type_2 = esriFieldType.esriFieldTypeBlob;
                            if (fieldLength != "")
                            {
                                // Blob fields use only Length; Precision and DefaultValue are
                                // ignored for this type.
                                fieldEdit.Length_2 = Convert.ToInt32(fieldLength);
                            }
                            break;
                        }


                }


                return fld;
            }
            catch(Exception ex)
            {
                // Conversion errors are logged and the field is still returned with whatever was
                // set before the failure, so the caller adds a partly configured field.
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return fld;
            }

        }

        private IField GetOIDFld()
        {
            // Builds the OID field named OBJECTID, which CreateFields places first for point, line
            // and polygon classes.
            IField fld = new Field();
            IFieldEdit fldEdit = (IFieldEdit)fld;

            fldEdit.Name_2 = "OBJECTID";
            fldEdit.AliasName_2 = "OBJECTID";
            fldEdit.Type_2 = esriFieldType.esriFieldTypeOID;

            return fld;
        }

        /// <summary>
        /// 创建注记
        /// </summary>
        /// <param name="pName">要素类名称</param>
        /// <param name="pFlds">要素类域</param>
        /// <param name="pGrapLyrScale"></param>
        /// <param name="ds">要素类所在的数据集，如果为null，则在工作空间下创建图层</param>
        /// <returns></returns>
        private IFeatureClass CreateAnnoFeatureClass(string pName, IFields pFlds, IGraphicsLayerScale pGrapLyrScale, IFeatureDataset ds)
        {

            // Creates an annotation class with one label class: a default text symbol (Courier
            // New, size 10, RGB 150,0,0, bottom-left aligned), the expression [DESCRIPTION] parsed
            // by the VBScript engine, and the reference scale and units from pGrapLyrScale at
            // ratio 1. It is created through the shared iWorkSpace, inside ds or at the root when
            // ds is null. Any exception is logged and gives null.
            try
            {
                IObjectClassDescription pAnnoClassDesc = new AnnotationFeatureClassDescriptionClass();
                IFeatureClassDescription pAnnoFeatClassDesc = (IFeatureClassDescription)pAnnoClassDesc;
                IFormattedTextSymbol pTextSymbol = new TextSymbolClass();

                stdole.IFontDisp font = new stdole.StdFontClass() as stdole.IFontDisp;
                font.Name = "Courier New";
                font.Size = 10;

                // The font is applied through IFontDisp, the COM font interface the text symbol
                // takes.
                pTextSymbol.Font = (font as stdole.IFontDisp);
                IRgbColor red = new RgbColorClass();
                red.Red = 150;
                red.Green = 0;
                red.Blue = 0;
                pTextSymbol.Color = (IColor)red;
                pTextSymbol.Angle = 0.0;

                pTextSymbol.RightToLeft = false;
                //The esriPVAlignment options are where the text is positioned in relation to the text origin. 
                //These options only use the vertical component of the input point for the vertical alignment of the text. 
                //The horizontal alignment of the text is determined by the setHorizontalAlignment method.
                pTextSymbol.VerticalAlignment = esriTextVerticalAlignment.esriTVABottom;
                pTextSymbol.HorizontalAlignment = esriTextHorizontalAlignment.esriTHALeft;
                pTextSymbol.CharacterSpacing = 200;
                pTextSymbol.Case = esriTextCase.esriTCNormal;

                ISymbolCollection pSymbolCol = new SymbolCollectionClass();
                // The symbol is stored at ID 0, the same ID assigned to the label engine's
                // SymbolID below, which links the label class to this symbol.
                pSymbolCol.set_Symbol(0, (ISymbol)pTextSymbol);

                IAnnotateLayerProperties lyrAnnoProps = new LabelEngineLayerPropertiesClass();
                ILabelEngineLayerProperties labelEngine = (ILabelEngineLayerProperties)lyrAnnoProps;

                // Name of the single label class added to the collection.
                lyrAnnoProps.Class = "新建标签";
                lyrAnnoProps.FeatureLinked = true;
                lyrAnnoProps.AddUnplacedToGraphicsContainer = false;
                // Labels that cannot be placed are still created as unplaced elements, but not
                // added to a graphics container.
                lyrAnnoProps.CreateUnplacedElements = true;
                lyrAnnoProps.DisplayAnnotation = true;
                lyrAnnoProps.UseOutput = true;
                IAnnotationExpressionEngine pExpEng = new AnnotationVBScriptEngineClass();
                labelEngine.ExpressionParser = pExpEng;
                // The expression names a field in brackets; IsExpressionSimple marks it as a plain
                // field reference rather than a script.
                labelEngine.Expression = "[DESCRIPTION]";
                labelEngine.IsExpressionSimple = true;
                labelEngine.Offset = 0.0;
                labelEngine.SymbolID = 0;
                labelEngine.Symbol = pTextSymbol;

                IAnnotateLayerTransformationProperties transParm = (IAnnotateLayerTransformationProperties)lyrAnnoProps;

                // The label class takes the same reference scale and units as the annotation
                // class's graphics layer scale, so the two agree.
                transParm.ReferenceScale = pGrapLyrScale.ReferenceScale;
                transParm.Units = pGrapLyrScale.Units;
                transParm.ScaleRatio = 1;

                IAnnotateLayerPropertiesCollection pLyrPropCol = new AnnotateLayerPropertiesCollectionClass();
                pLyrPropCol.Add(lyrAnnoProps);

                //get the workspace

                IFeatureWorkspaceAnno ws = (IFeatureWorkspaceAnno)this.iWorkSpace;

                // The CLSIDs and shape field name come from the annotation class description, so
                // they match its required fields, which CreateFields used for annotation types.
                // The empty string is the configuration keyword, and the null after ds means no
                // source feature class is attached.
                IFeatureClass featureClassAnno = ws.CreateAnnotationClass(pName, pFlds, pAnnoClassDesc.InstanceCLSID, pAnnoClassDesc.ClassExtensionCLSID,
                   pAnnoFeatClassDesc.ShapeFieldName, "", ds, null, pLyrPropCol, pGrapLyrScale, pSymbolCol, false);
                return featureClassAnno;
            }
            catch (Exception ex)
            {
                Valralia.ADF.MIS.Utility.Core.TraceHandler.AddErrorMsg(ex);
                return null;
            }
        }

        /// <summary>
        /// 将XML的元素转为esriUnits
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private esriUnits GetUnitsFromName(string name)
        {
            // Maps a template unit name to esriUnits, for example "千米" to kilometers. The tests
            // are independent, and at most one can match; an unlisted name, like "未知", stays at
            // unknown units.
            esriUnits units = esriUnits.esriUnknownUnits;
            if (name == "米")
            {
                units = esriUnits.esriMeters;
            }
            if (name == "千米")
            {
                units = esriUnits.esriKilometers;
            }
            if (name == "分米")
            {
                units = esriUnits.esriDecimeters;
            }
            if (name == "厘米")
            {
                units = esriUnits.esriCentimeters;
            }
            if (name == "毫米")
            {
                units = esriUnits.esriMillimeters;
            }
            if (name == "英尺")
            {
                units = esriUnits.esriFeet;
            }
            if (name == "英寸")
            {
                units = esriUnits.esriInches;
            }
            if (name == "英里")
            {
                units = esriUnits.esriMiles;
            }
            if (name == "未知")
            {
                units = esriUnits.esriUnknownUnits;
            }
            return units;
        }

        /// <summary>
        /// 要素类判断
        /// </summary>
        /// <param name="featureClassName">要素类名字</param>
        /// <returns>布尔值</returns>
        private bool IsExistOfFeatureClass(ref IWorkspace ws, string featureClassName)
        {
            // Existence is probed by opening the class by name; any exception, including one from
            // a null or non-feature workspace, reads as "does not exist". The ref parameter is
            // never reassigned.
            try
            {
                IFeatureWorkspace workspace = ws as IFeatureWorkspace;
                IFeatureClass featureClass = workspace.OpenFeatureClass(featureClassName);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 要素类判断
        /// </summary>
        /// <param name="featureClassName">要素类名字</param>
        /// <param name="bDelete">删除同名数据</param>
        /// <returns>布尔值</returns>
        private bool IsExistOfFeatureClass(ref IWorkspace ws, string featureClassName, bool bDelete)
        {
            // Same probe as the two-argument overload. When bDelete is true and the class opens,
            // every row is deleted one at a time before returning true; an exception during
            // deletion also returns false.
            try
            {
                IFeatureWorkspace workspace = ws as IFeatureWorkspace;
                IFeatureClass featureClass = workspace.OpenFeatureClass(featureClassName);

                if (bDelete)
                {
                    ITable pTable = featureClass as ITable;
                    // A non-recycling cursor returns a separate row object on each NextRow, so
                    // each row can be deleted while the cursor keeps moving.
                    ICursor pCursor = pTable.Search(null, false);
                    IRow pRow = pCursor.NextRow();
                    while (pRow != null)
                    {
                        pRow.Delete();
                        pRow = pCursor.NextRow();
                    }
                    // The cursor is released explicitly so its COM reference does not linger until
                    // garbage collection.
                    ComReleaser.ReleaseCOMObject(pCursor);
                    pCursor = null;
                    pRow = null;
                    pTable = null;
                }
                featureClass = null;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 数据集判断
        /// </summary>
        /// <param name="featureDatasetName">数据集名字</param>
        /// <returns>布尔值</returns>
        private bool IsExistOfFeatureDataset(ref IWorkspace ws, string featureDatasetName)
        {
            // Dataset counterpart of the two-argument class check: opens the dataset by name, and
            // any exception reads as "does not exist".
            try
            {
                IFeatureWorkspace workspace = ws as IFeatureWorkspace;
                IFeatureDataset featureDataset = workspace.OpenFeatureDataset(featureDatasetName);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

    }
}
