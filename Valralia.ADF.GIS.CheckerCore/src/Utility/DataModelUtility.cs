/*
 * Builds the checker's data standard: a CheckDataStruct whose ChildItems list holds CheckDataset,
 * CheckClass and CheckTable entries, each carrying a list of CheckField objects. The standard can
 * come from three sources: a live geodatabase workspace, an XML standard file, or an Access
 * dictionary database read through DBHelper. The workspace loader reuses the existing ChildItems
 * list and replaces entries of the same kind and name; the dictionary loader clears that list
 * before refilling it; the XML loader appends. Small mapping helpers turn ESRI geometry and field
 * types, the labels in the XML file and the type names stored in the dictionary into the checker's
 * own enums. ClearSelectFields walks a loaded model to reset field selection, and the placeholder
 * helpers build anchored regular expressions from CheckPlaceholder lists.
 */
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Common;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.DB.Public;
using Valralia.ADF.MIS.DB.Public.Interface;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Carto;
using System.Data;


namespace Valralia.ADF.GIS.CheckerCore.Utility
{
    /// <summary>
    /// 数据检查标准工具类。
    /// </summary>
    public class DataModelUtility
    {
        #region 加载数据标准
        /// <summary>
        ///  根据数据库读取业务表的属性和要素类的属性表
        /// </summary>
        /// <param name="pWorkspace"></param>
        /// <param name="dataModel"></param>
       public static bool LoadDataModel(IWorkspace pWorkspace, ref CheckDataStruct dataModel)
        {
            // Reads the workspace in three passes (feature datasets with their feature classes,
            // then feature classes listed directly by the workspace, then tables) and merges each
            // result into dataModel.ChildItems. A failure outside the per-item try blocks is
            // logged and yields false. Because an existing ChildItems list is reused and edited in
            // place, entries already merged stay changed even when false is returned.
            try
            {
                CheckTable table = null;
                CheckClass feaClass = null;
                CheckDataset checkDaatSet =null;
                ArrayList modelList = null;
                IDataset pDataset = null;
                IFeatureClass pFeatureClass = null;
                IDataset pDataset2 = null;
                List<CheckClass> chkClassList = null;
                List<CheckField> checkFields =null;
                CheckSubtypes chkSubTypes  =  null;
                // The feature-workspace view is what DataTransferManger.OpenFeatureClass uses to
                // open the classes found inside each feature dataset.
                IFeatureWorkspace pfeatWorkspace = pWorkspace as IFeatureWorkspace;
                string strUserName = null;
                // Only remote database workspaces get a user name. It is upper-cased, and the
                // ordinal StartsWith checks below are case-sensitive, so dotted names are kept
                // only when they begin with that upper-case text.
                if (pWorkspace.Type == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                {
                    strUserName = pWorkspace.ConnectionProperties.GetProperty("User").ToString().ToUpper();
                }
                // A model created here goes back to the caller through the ref parameter, so the
                // caller holds it even if loading later fails.
                if (dataModel == null)
                {
                    dataModel = new CheckDataStruct();
                    dataModel.Name = "数据库标准";
                }
                // Reusing the existing list makes this a merge: items from an earlier load stay
                // unless an item of the same kind and name replaces them below.
                if (dataModel.ChildItems != null && dataModel.ChildItems.Count > 0)
                {
                    modelList = dataModel.ChildItems;
                }
                else
                {
                    modelList = new ArrayList();
                }
                IEnumDatasetName pFDatasetNameEnum = pWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureDataset);
                pFDatasetNameEnum.Reset();
                IDatasetName pFatDsName = null;
                string tempName = "";
                string tempFeaClassName = "";
                while ((pFatDsName = pFDatasetNameEnum.Next()) != null)
                {
                    // For a qualified name such as GIS.ROADS with user GIS, the name is kept and
                    // cut after the last dot to ROADS. A dotted name that does not start with the
                    // user name is skipped, and a name without a dot is used as it stands.
                    tempName = pFatDsName.Name;
                    //处理Oracle中用户名问题
                    if (tempName.Contains("."))
                    {
                        if (!pFatDsName.Name.StartsWith(strUserName,StringComparison.Ordinal))
                        {
                            continue;
                        }
                        tempName = tempName.Substring(tempName.LastIndexOf('.') + 1);
                    }
                    pDataset = ((IName)pFatDsName).Open() as IDataset;
                    // An existing CheckDataset with the same name is reused, so its CheckClassList
                    // keeps classes from an earlier load that this workspace does not have. A new
                    // dataset starts with an empty list.
                    GetCheckDtByName(modelList, tempName, out checkDaatSet);
                    if (checkDaatSet == null)
                    {
                        checkDaatSet = new CheckDataset();
                        chkClassList = new List<CheckClass>();
                    }
                    else
                    {
                        chkClassList = checkDaatSet.CheckClassList;
                    }
                    checkDaatSet.Name = tempName;
                    // Errors for one feature dataset are logged and the loop goes on to the next
                    // dataset. That dataset is then left out of the model if the failure came
                    // before it was added.
                    try
                    {
                        IFeatureDatasetName pfeatDsName = pFatDsName as IFeatureDatasetName;
                        // When this helper returns null, the dataset is neither filled nor added
                        // to the model.
                        List<IDatasetName> lstfeatClsName = CommonUtil.GetDatasetNameInFeatureDataset(pfeatDsName);
                        if (lstfeatClsName != null)
                        {
                            for (int j = 0; j < lstfeatClsName.Count; j++)
                            {
                                feaClass = new CheckClass();
                                IDatasetName pDatasetNameFeatureClass = lstfeatClsName[j];
                                // Only feature-class names inside the dataset are opened; other
                                // dataset kinds are passed over, and a class that opens as null is
                                // left out.
                                if (pDatasetNameFeatureClass is IFeatureClassName)
                                {
                                    pFeatureClass = DataTransferManger.OpenFeatureClass(pfeatWorkspace, pDatasetNameFeatureClass.Name);
                                    if (pFeatureClass != null)
                                    {
                                        pDataset2 = pFeatureClass as IDataset;
                                        // The class name also drops any owner prefix, so
                                        // GIS.PARCELS becomes PARCELS and matches the short names
                                        // used everywhere else in the model.
                                        tempFeaClassName = pDataset2.Name;
                                        if (tempFeaClassName.Contains("."))
                                        {
                                            tempFeaClassName = tempFeaClassName.Substring(tempFeaClassName.LastIndexOf('.') + 1);
                                        }
                                        feaClass.Name = tempFeaClassName;
                                        feaClass.AliasName = pFeatureClass.AliasName;
                                        // The field list may be null if reading the fields failed;
                                        // that null is stored as the class's CheckFields.
                                        checkFields = GetAllCheckFiledByFC(pFeatureClass, feaClass);
                                        feaClass.CheckFields = checkFields;
                                        feaClass.FeatureLayerType = GetLayerType(pFeatureClass.ShapeType, pFeatureClass.FeatureType);
                                        feaClass.CheckDataset = checkDaatSet;
                                        // Subtypes are read from the opened feature class. The
                                        // CheckClass back-reference is set before InitSubtypes is
                                        // called.
                                        chkSubTypes = new CheckSubtypes();
                                        chkSubTypes.CheckClass = feaClass;
                                        chkSubTypes.InitSubtypes(pFeatureClass);
                                        feaClass.SubTypes = chkSubTypes;
                                        // Replaces the first class of the same name already in the
                                        // dataset's list, so reloading the same workspace keeps
                                        // one entry per class name while the order changes, with
                                        // the reloaded class moving to the end.
                                        for (int k = 0; k < chkClassList.Count; k++)
                                        {
                                            if (chkClassList[k].Name == feaClass.Name)
                                            {
                                                chkClassList.RemoveAt(k);
                                                break;
                                            }
                                        }
                                        // Each class, dataset and table merged here gets a
                                        // DataStruct back-reference to the model it now belongs
                                        // to.
                                        feaClass.DataStruct = dataModel;
                                        chkClassList.Add(feaClass);
                                    }
                                }
                            }
                            // Assigning the list back is needed for a new dataset, whose list was
                            // created separately above; for a reused dataset it is the same list
                            // object.
                            checkDaatSet.CheckClassList = chkClassList;                                                        
                            // Only CheckDataset entries are compared. The matching dataset is
                            // removed from its old position and re-added at the end, so a reloaded
                            // dataset moves to the back of ChildItems.
                            for (int j = 0; j < modelList.Count; j++)
                            {
                                if (modelList[j] is CheckDataset)
                                {
                                    CheckDataset temptable = (CheckDataset)modelList[j];
                                    if (temptable.Name == checkDaatSet.Name)
                                    {
                                        modelList.RemoveAt(j);
                                        break;
                                    }
                                }
                            }
                            checkDaatSet.DataStruct = dataModel;
                            modelList.Add(checkDaatSet);
                        }
                    }
                    catch (Exception  ex)
                    {
                        LogHelper.Error.Append(ex);
                    }
                }
                // Second pass: the feature classes the workspace lists under esriDTFeatureClass
                // become CheckClass items directly under the model. These get Workspace set but no
                // CheckDataset, the reverse of classes found inside a dataset.
                pFDatasetNameEnum = pWorkspace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);
                while ((pFatDsName = pFDatasetNameEnum.Next()) != null)
                {
                    // Each class has its own try block, so one failing class is logged and skipped
                    // without stopping the rest.
                    try
                    {
                        tempName = pFatDsName.Name;
                        //处理Oracle中用户名问题
                        if (tempName.Contains("."))
                        {                           
                            if (!pFatDsName.Name.StartsWith(strUserName,StringComparison.Ordinal))
                            {                               
                                continue;
                            }
                            tempName = tempName.Substring(tempName.LastIndexOf('.') + 1);
                        }
                        pDataset = ((IName)pFatDsName).Open() as IDataset;
                        // A failure in the reads that follow (alias, fields, shape type) lands in
                        // the catch below, and that class is not added.
                        pFeatureClass = pDataset as IFeatureClass;
                        feaClass = new CheckClass();
                        feaClass.Name = tempName;
                        feaClass.AliasName = pFeatureClass.AliasName;
                        feaClass.Workspace = pWorkspace;
                        checkFields = GetAllCheckFiledByFC(pFeatureClass, feaClass);
                        feaClass.CheckFields = checkFields;
                        feaClass.FeatureLayerType = GetLayerType(pFeatureClass.ShapeType, pFeatureClass.FeatureType);
                        chkSubTypes = new CheckSubtypes();
                        chkSubTypes.CheckClass = feaClass;
                        chkSubTypes.InitSubtypes(pFeatureClass);
                        feaClass.SubTypes = chkSubTypes;
                        // Only CheckClass entries are compared, so a dataset or table that happens
                        // to share the name is not replaced.
                        for (int j = 0; j < modelList.Count; j++)
                        {
                            if (modelList[j] is CheckClass)
                            {
                                CheckClass tempCls = (CheckClass)modelList[j];
                                if (tempCls.Name == feaClass.Name)
                                {
                                    modelList.RemoveAt(j);
                                    break;
                                }
                            }
                        }
                        feaClass.DataStruct = dataModel;
                        modelList.Add(feaClass);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                    }
                  
                }

                //将数据库表加入搜索中
                pFDatasetNameEnum = pWorkspace.get_DatasetNames(esriDatasetType.esriDTTable);
                // Third pass: tables become CheckTable items. The alias comes from the dataset's
                // BrowseName, and fields are built without domain values.
                ITable pTable = null;
                while ((pFatDsName = pFDatasetNameEnum.Next()) != null)
                {
                    try
                    {
                        tempName = pFatDsName.Name;
                        //处理Oracle中用户名问题
                        if (tempName.Contains("."))
                        {
                            if (!pFatDsName.Name.StartsWith(strUserName, StringComparison.Ordinal))
                            {
                                continue;
                            }
                            tempName = tempName.Substring(tempName.LastIndexOf('.') + 1);
                        }
                        pDataset = ((IName)pFatDsName).Open() as IDataset;
                        pTable = pDataset as ITable;
                        table = new CheckTable();
                        table.Name = tempName;
                        table.AliasName = pDataset.BrowseName;
                        table.Workspace = pWorkspace;
                        checkFields = GetAllCheckFiledByTable(pTable, table);
                        table.CheckFields = checkFields;
                        // Replaces the first CheckTable of the same name; the new table is
                        // appended at the end of the list.
                        for (int j = 0; j < modelList.Count; j++)
                        {
                            if (modelList[j] is CheckTable)
                            {
                                CheckTable tableTemp = (CheckTable)modelList[j];
                                if (tableTemp.Name == table.Name)
                                {
                                    modelList.RemoveAt(j);
                                    break;
                                }
                            }
                        }
                        table.DataStruct = dataModel;
                        modelList.Add(table);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error.Append(ex);
                    }
                }
                // Writing the list back covers the case where a new ArrayList was created. When
                // the old list was reused, this is the same object.
                dataModel.ChildItems = modelList;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }
       /// <summary>
       /// Builds one CheckField per table field, in field order, recording name, alias, mapped
       /// type, nullability and length, and links each field back to checkTable. A null table gives
       /// null. Any exception is logged and also gives null, so callers can receive null instead of
       /// an empty list.
       /// </summary>
       private static List<CheckField> GetAllCheckFiledByTable(ITable table, CheckTable checkTable)
       {
           try
           {
               if (table == null)
               {
                   return null;
               }
               List<CheckField> checkFields = new List<CheckField>();
               CheckField checkField = null;
               IFields pFields = null;
               IField pField = null;

               pFields = table.Fields;
               IDataset pDs = table as IDataset;
               // The full dataset name is stored in each field, such as GIS.OWNERS; the caller
               // gives the CheckTable itself the name with the prefix cut off.
               string tableName = pDs.Name;
               for (int i = 0; i < pFields.FieldCount; i++)
               {
                   pField = pFields.get_Field(i);
                   checkField = new CheckField();

                   checkField.Name = pField.Name;
                   checkField.AliasName = pField.AliasName;
                   checkField.CheckTableName = tableName;
                   checkField.FieldType = DataModelUtility.GetFieldType(pField.Type);
                   checkField.IsNullable = (pField.IsNullable);
                   checkField.Length = pField.Length;
                   checkField.CheckTable = checkTable;
                   checkFields.Add(checkField);
               }
               return checkFields;
           }
           catch (Exception ex)
           {
               LogHelper.Error.Append(ex);
           }
           return null;
       }
        /// <summary>
        /// Finds the first CheckDataset in modelList whose name equals sName exactly, comparing
        /// case-sensitively, and returns null through the out parameter when none matches. Items of
        /// other kinds with the same name are ignored.
        /// </summary>
        private static void GetCheckDtByName(ArrayList modelList, string sName,out CheckDataset checkTemp)
        {
            checkTemp = null;
            for (int j = 0; j < modelList.Count; j++)
            {
                if (modelList[j] is CheckDataset)
                {
                    CheckDataset tempTable = (CheckDataset)modelList[j];
                    if (tempTable.Name == sName)
                    {
                        checkTemp = tempTable;
                        return;
                    }
                }
            }
        }
        private static VectorSpatialReference GetSpatialReference(IFeatureClass pFeatureClass)
        {
            return new VectorSpatialReference();
        }

        /// <summary>
        /// Annotation classes map to FTAnnotation whatever their geometry. Simple classes map by
        /// geometry, with both line and polyline giving FTLine. Any other geometry of a simple
        /// class, such as multipoint, and any other feature type give FTUnknown.
        /// </summary>
        public static enumFeatureLayerType GetLayerType(esriGeometryType pGeoType, esriFeatureType pFeatureType)
        {
            if (pFeatureType == esriFeatureType.esriFTAnnotation)
            {
                return enumFeatureLayerType.FTAnnotation;
            }
            if (pFeatureType == esriFeatureType.esriFTSimple)
            {
                switch (pGeoType)
                {
                    case esriGeometryType.esriGeometryPoint:
                        return enumFeatureLayerType.FTPoint;
                    case esriGeometryType.esriGeometryPolygon:
                        return enumFeatureLayerType.FTPolygon;

                    case esriGeometryType.esriGeometryLine:
                    case esriGeometryType.esriGeometryPolyline:
                        return enumFeatureLayerType.FTLine;
                }
            }
            return enumFeatureLayerType.FTUnknown;
        }

        /// <summary>
        /// Maps ESRI field types onto the checker's enum: esriFieldTypeInteger becomes
        /// FieldTypeLong and esriFieldTypeSmallInteger becomes FieldTypeShort. Types without a
        /// case, such as GUID or raster, give FieldTypeUnknown. Both field-list builders use this
        /// for every field.
        /// </summary>
        public static enumFieldType GetFieldType(esriFieldType pFileldType)
        {
            switch (pFileldType)
            {
                case esriFieldType.esriFieldTypeDate:
                    return enumFieldType.FieldTDateTime;
                case esriFieldType.esriFieldTypeDouble:
                    return enumFieldType.FieldTypeDouble;
                case esriFieldType.esriFieldTypeInteger:
                    return enumFieldType.FieldTypeLong;
                case esriFieldType.esriFieldTypeSingle:
                    return enumFieldType.FieldTypeFloat;
                case esriFieldType.esriFieldTypeSmallInteger:
                    return enumFieldType.FieldTypeShort;
                case esriFieldType.esriFieldTypeString:
                    return enumFieldType.FieldTypeString;
                case esriFieldType.esriFieldTypeOID:
                    return enumFieldType.FieldTypeOID;
                case esriFieldType.esriFieldTypeGeometry:
                    return enumFieldType.FieldTypeGeometry;
                case esriFieldType.esriFieldTypeBlob:
                    return enumFieldType.FieldTypeBlob;
            }
            return enumFieldType.FieldTypeUnknown;
        }


        /// <summary>
        /// Same field walk as the table version, but it also reads coded-value domains and fills
        /// CheckClassName and CheckClass instead of the table members. A null class or any
        /// exception gives null, and the exception is logged.
        /// </summary>
        private static List<CheckField> GetAllCheckFiledByFC(IFeatureClass pFeatureClass, CheckClass checkClass)
        {
            try
            {
                if (pFeatureClass == null)
                {
                    return null;
                }
                List<CheckField> checkFields = new List<CheckField>();
                CheckField checkField = null;
                IFields pFields = null;
                IField pField = null;

                pFields = pFeatureClass.Fields;
                IDataset pDs = pFeatureClass as IDataset;
                // The raw dataset name, which may still carry an owner prefix, is what every field
                // records as its class name.
                string tableName = pDs.Name;
                for (int i = 0; i < pFields.FieldCount; i++)
                {
                    pField = pFields.get_Field(i);
                    checkField = new CheckField();
                    // Only coded-value domains are read. A range domain or no domain makes the
                    // cast null and leaves the field's value type as constructed. Each code value
                    // is added in domain order, and the field is then marked as an enumerated
                    // value field.
                    ICodedValueDomain pCodeValueDomin = pField.Domain as ICodedValueDomain;
                    if (pCodeValueDomin != null)
                    {
                        for (int j = 0; j < pCodeValueDomin.CodeCount; j++)
                        {
                            checkField.CodeValues.Add(pCodeValueDomin.get_Value(j));
                        }
                        checkField.FieldValueType = enumFieldValueType.FieldValueEnum;
                    }

                    checkField.Name = pField.Name;
                    checkField.AliasName = pField.AliasName;
                    checkField.CheckClassName = tableName;
                    checkField.FieldType = DataModelUtility.GetFieldType(pField.Type);
                    checkField.IsNullable = (pField.IsNullable);
                    checkField.Length = pField.Length;
                    checkField.CheckClass = checkClass;
                    checkFields.Add(checkField);
                }
                return checkFields;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
            }    
            return null;
        }

        #endregion

        #region 加载标准文件

        /// <summary>
        /// 转换成xml 文件转换过来的 checkdatastruct
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="dataModel"></param>
        /// <returns></returns>
        public static bool LoadDataModel(string xmlFile, ref CheckDataStruct dataModel)
        {
            // Expects a root element whose children are Dataset elements holding FeatureClass
            // elements, or FeatureClass elements directly under the root. Each needs Name and
            // AliasName attributes, and feature classes also need a GeometryType label. A missing
            // file gives false before the model is touched. Malformed XML or a missing attribute
            // throws out of this method, since nothing here catches.
            if (!File.Exists(xmlFile))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFile);
            // A model created here is handed back through ref even when the root turns out to have
            // no children and false is returned.
            if (dataModel == null)
            {
                dataModel = new CheckDataStruct();
                dataModel.Name = "数据库标准";
            }
            CheckClass chkClass = null;
            CheckDataset chkDataSet = null;
            CheckField chkField= null;
            // Parsed items are collected here first and appended to ChildItems at the end, with no
            // removal of existing items of the same name. Loading the same file twice therefore
            // leaves duplicates, unlike the workspace loader.
            ArrayList dataModelList = new ArrayList();
            List<CheckField> picFields = null;
            List<CheckClass> picFeaClasses = null;
            if (doc.DocumentElement.HasChildNodes)
            {
                int childCount = doc.DocumentElement.ChildNodes.Count;
                int subChildCount = 0;

                XmlNode childNode = null;
                XmlNode subChildNode = null;
                string childName = null;
                string childAlisName = null;
                string childNodeName = null;
                for (int i = 0; i < childCount; i++)
                {
                    childNode = doc.DocumentElement.ChildNodes[i];
                    // Every child of the root must carry both attributes, even one whose element
                    // name is neither Dataset nor FeatureClass and is then ignored.
                    childName = childNode.Attributes["Name"].Value;
                    childAlisName = childNode.Attributes["AliasName"].Value;
                    childNodeName = childNode.Name;                 
                    // A Dataset element yields a new CheckDataset whose class list holds only its
                    // FeatureClass children. Other child elements are read for their attributes
                    // but not used.
                    if (childNodeName == "Dataset")
                    {
                        chkDataSet = new CheckDataset();

                        chkDataSet.Name = childName;

                        //创建要素类列表
                        picFeaClasses = new List<CheckClass>();

                        //此处读取数据集下的要素类，一定存在要素类
                        if (childNode.HasChildNodes)
                        {
                            subChildCount = childNode.ChildNodes.Count;
                            for (int j = 0; j < subChildCount; j++)
                            {
                                subChildNode = childNode.ChildNodes[j];
                                // chkDataSet.Name was assigned before this loop, so reusing
                                // childName for each class name here leaves the dataset's name
                                // unchanged.
                                childName = subChildNode.Attributes["Name"].Value;
                                childAlisName = subChildNode.Attributes["AliasName"].Value;
                                childNodeName = subChildNode.Name;
                                if (childNodeName == "FeatureClass")
                                {
                                    chkClass = new CheckClass();

                                    //创建字段列表
                                    picFields = new List<CheckField>();

                                    chkClass.Name = childName;
                                    chkClass.AliasName = childAlisName;
                                    // The GeometryType text is turned into a layer type by the
                                    // string overload of GetLayerType; an unmatched label gives
                                    // FTUnknown.
                                    chkClass.FeatureLayerType = GetLayerType(subChildNode.Attributes["GeometryType"].Value);

                                    // Each child of a FeatureClass element describes one field. A
                                    // field whose parsing throws is dropped, and a class with no
                                    // child elements keeps whatever CheckFields it was constructed
                                    // with.
                                    if (subChildNode.HasChildNodes)
                                    {
                                        foreach (XmlNode field_Node in subChildNode.ChildNodes)
                                        {
                                            chkField = new CheckField();
                                            // The class name is passed so each field records its
                                            // owning class by name as well as by the CheckClass
                                            // reference set next.
                                            if (GetAtrributeFld(field_Node, childName, ref chkField))
                                            {
                                                chkField.CheckClass = chkClass;
                                                picFields.Add(chkField);
                                            }
                                        }
                                        chkClass.CheckFields = picFields;
                                    }

                                    //将要素类所属数据集补充完整
                                    chkClass.CheckDataset = chkDataSet;

                                    //向要素类列表中加入创建的要素类
                                    picFeaClasses.Add(chkClass);
                                }
                            }
                        }
                        //向数据集中设置要素类列表
                        chkDataSet.CheckClassList = picFeaClasses;

                        //向数据集列表中加入创建的数据集
                        dataModelList.Add(chkDataSet);
                    }
                    else if (childNodeName == "FeatureClass")
                    {
                        // A FeatureClass directly under the root becomes a CheckClass item of the
                        // model with no CheckDataset assigned.
                        chkClass = new CheckClass();

                        //创建字段列表
                        picFields = new List<CheckField>();

                        chkClass.Name = childName;
                        chkClass.AliasName = childAlisName;
                        chkClass.FeatureLayerType = GetLayerType(childNode.Attributes["GeometryType"].Value);

                        if (childNode.HasChildNodes)
                        {
                            foreach (XmlNode field_Node in childNode.ChildNodes)
                            {
                                chkField = new CheckField();
                                if (GetAtrributeFld(field_Node, childName, ref chkField))
                                {
                                    chkField.CheckClass = chkClass;
                                    picFields.Add(chkField);
                                }
                            }
                            chkClass.CheckFields = picFields;
                        }

                        //向数据集列表中加入创建的要素类
                        dataModelList.Add(chkClass);
                    }
                }
                // All parsed items are appended in document order after any items already in
                // ChildItems.
                dataModel.ChildItems.AddRange(dataModelList);
                return true;
            }
            // Reached only when the root element has no child nodes.
            return false;
        }

        /// <summary>
        /// Matches, exactly and case-sensitively, the four geometry labels of the XML standard that
        /// map to FTAnnotation, FTPoint, FTPolygon and FTLine. Any other text, including a label
        /// with extra spaces, gives FTUnknown.
        /// </summary>
        private static enumFeatureLayerType GetLayerType(string pLayerType)
        {
            //注记
            if (pLayerType == "注记")
            {
                return enumFeatureLayerType.FTAnnotation;
            }
            else if(pLayerType == "点")
            {
                return enumFeatureLayerType.FTPoint;
            }
            else if(pLayerType == "面")
            {
                return enumFeatureLayerType.FTPolygon;
            }
            else if(pLayerType == "线")
            {
                return enumFeatureLayerType.FTLine;
            }

            return enumFeatureLayerType.FTUnknown;
        }
        /// <summary>
        /// Maps the type labels of the XML standard onto enumFieldType by exact match. There are
        /// seven labels and none for OID or geometry, so such fields and any unmatched label get
        /// FieldTypeUnknown.
        /// </summary>
        private static enumFieldType GetFieldType(string pFileldType)
        {
            switch (pFileldType)
            {
                case "日期型":
                    return enumFieldType.FieldTDateTime;
                case "双精度":
                    return enumFieldType.FieldTypeDouble;
                case "长整型":
                    return enumFieldType.FieldTypeLong;
                case "单精度":
                    return enumFieldType.FieldTypeFloat;
                case "短整形":
                    return enumFieldType.FieldTypeShort;
                case "文本型":
                    return enumFieldType.FieldTypeString;
                case "Blob型":
                    return enumFieldType.FieldTypeBlob;
            }
            return enumFieldType.FieldTypeUnknown;
        }

        /// <summary>
        /// Fills checkfield from the child elements of one field node, in any order. A repeated
        /// element overwrites the earlier value, and unknown elements are ignored. The method
        /// returns false only when an exception occurs, such as a Length text that Convert.ToInt32
        /// cannot parse; the caller then drops the field.
        /// </summary>
        private static bool GetAtrributeFld(XmlNode node_Field, string strFCName, ref CheckField checkfield)
        {
            // A null reference is replaced with a new CheckField, which reaches the caller through
            // the ref parameter.
            if(checkfield==null)
                checkfield=new CheckField(); 
            try
            {
                // The class name is set first, so even a field node with no recognised children
                // comes back true and carries its class name.
                checkfield.CheckClassName=strFCName;
                    foreach (XmlNode childNode in node_Field.ChildNodes)
                    {
                        if (childNode.Name == "Name")
                        {
                            checkfield.AliasName=childNode.InnerText;
                        }
                        else if (childNode.Name == "AliasName")
                        {
                            checkfield.Name=childNode.InnerText;

                        }
                        else if (childNode.Name == "Type")
                        {
                            checkfield.FieldType=DataModelUtility.GetFieldType(childNode.InnerText);
                        }
                        else if (childNode.Name == "NullAllowed")
                        {
                            // Only the exact text 是 makes the field nullable; any other text,
                            // including an empty one, makes it non-nullable.
                            if (childNode.InnerText == "是")
                            {
                                checkfield.IsNullable=true;
                            }
                            else
                            {
                                checkfield.IsNullable=false;
                            }
                        }
                        else if (childNode.Name == "Length")
                        {
                            // An empty Length gives 0. Text such as 50 gives 50, and surrounding
                            // spaces are accepted by Convert.ToInt32, but text such as 50a throws
                            // and ends the parse with false.
                            if (childNode.InnerText == "")
                            {
                                checkfield.Length=0;
                            }
                            else
                            {
                                checkfield.Length=Convert.ToInt32(childNode.InnerText);
                            }
                        }
                    }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        //清除字段列表中的选择状态
        internal static void ClearSelectFields(CheckDataStruct checkDataStruct)
        {
            // Feature classes and tables directly in ChildItems are reset here, and datasets are
            // handed to the private overload, which resets every class they hold. Only IsSelected
            // is changed; items of any other kind are passed over.
            CheckDataset checkDataSet = null;
            CheckClass checkClass = null;
            CheckTable checkTable = null;
            foreach  (var item in checkDataStruct.ChildItems)
            {
                 if (item is CheckClass)
                    {
                        checkClass =item as CheckClass;
                        foreach(CheckField chkField in checkClass.CheckFields)
                        {
                           if (chkField.IsSelected)
                           {
                               chkField.IsSelected = false;
                           }
                        }
                        // A CheckClass item is finished once its fields are reset, so the dataset
                        // and table checks are skipped for it.
                        continue;
                    }
                    if (item is CheckDataset)
                    {
                        checkDataSet = item as CheckDataset;
                        ClearSelectFields(checkDataSet);
                    }
                    else if (item is CheckTable)
                    {
                        checkTable = item as CheckTable;
                        foreach (CheckField chkField in checkTable.CheckFields)
                        {
                            if (chkField.IsSelected)
                            {
                                chkField.IsSelected = false;
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Resets the selection flag on every field of every class in the dataset's CheckClassList.
        /// </summary>
        private static void ClearSelectFields(CheckDataset checkDataset)
        {
            foreach(CheckClass chkClass in checkDataset.CheckClassList)
            {
                foreach(CheckField chkField in chkClass.CheckFields)
                {
                   if (chkField.IsSelected)
                   {
                       chkField.IsSelected = false;
                   }
                }
            }
        }
       
       
        /// <summary>
        /// Casts the stored integer to esriGeometryType, and multipoint is treated as a point
        /// layer. Any other value, including numbers outside the enum, gives FTUnknown. There is no
        /// annotation case, so dictionary classes are never typed as annotation.
        /// </summary>
        private static enumFeatureLayerType GetFcTypeByDic(int geoType)
        {
            switch ((esriGeometryType)geoType)
            {
                case esriGeometryType.esriGeometryPoint:
                        return enumFeatureLayerType.FTPoint;
                case esriGeometryType.esriGeometryPolyline:
                        return enumFeatureLayerType.FTLine;
                case esriGeometryType.esriGeometryPolygon:
                        return enumFeatureLayerType.FTPolygon;
                case esriGeometryType.esriGeometryMultipoint:
                        return enumFeatureLayerType.FTPoint;
            }
            return enumFeatureLayerType.FTUnknown;
        }

        /// <summary>
        /// Reads the field rows of one dictionary table code from TBPRO_DIC_FIELDS and turns each
        /// row into a CheckField tied to chkClass. Any exception, such as a non-numeric length, is
        /// logged and makes the whole result null rather than skipping the one row.
        /// </summary>
        private static List<CheckField> GetAllCheckFiledByDIC(DBHelper dbHelper,string tempName,CheckClass chkClass)
        {
            try
            {
                string strCode = "f_code";
                string strName = "f_name";
                string strFnullable = "f_nullable";

                List<CheckField> lstClass = new List<CheckField>();
                string name = "TBPRO_DIC_FIELDS";
                // Single quotes in the code are doubled so the value stays one SQL string literal;
                // for example, A'B becomes 'A''B'.
                string strSql = "select * from TBPRO_DIC_FIELDS where F_TableCode='" + tempName.Replace("'", "''") + "'";
                DataTable dt = dbHelper.DoQueryEx(name, strSql, true);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    CheckField field = new CheckField();
                    field.Name = dr[strCode].ToString();
                    field.AliasName = dr[strName].ToString();
                    field.CheckClassName = chkClass.Name;
                    // f_type holds ESRI field type names, which GetFieldTypeByString compares with
                    // the enum names; for example, esriFieldTypeString gives FieldTypeString.
                    field.FieldType = GetFieldTypeByString(dr["f_type"].ToString());
                    string isbnull = dr[strFnullable].ToString();
                    // Convert.ToBoolean accepts a boolean column value, a number (non-zero is
                    // true) or the text True or False in any case. DBNull or other text throws
                    // into the catch below.
                    bool isnull = Convert.ToBoolean(dr[strFnullable]);
                    field.IsNullable = isnull;
                    // A blank length defaults by type: a row whose f_type is esriFieldTypeDate
                    // gets 8 and any other type gets 0. A filled length must be integer text.
                    if (dr["f_length"].ToString().Trim() != string.Empty)
                    {
                        field.Length = Convert.ToInt32(dr["f_length"].ToString());
                    }
                    else if (dr["f_type"].ToString() == esriFieldType.esriFieldTypeDate.ToString())
                    {
                        field.Length = 8;
                    }
                    else
                        field.Length = 0;
                    // F_DecimalNumber supplies FloatLength in the same way, with a blank value
                    // giving 0.
                    if (dr["F_DecimalNumber"].ToString().Trim() != string.Empty)
                    {
                        field.FloatLength = Convert.ToInt32(dr["F_DecimalNumber"].ToString());
                    }
                    else
                        field.FloatLength = 0;
                    field.CheckClass = chkClass;
                    lstClass.Add(field);
                }
                return lstClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// Same row mapping as the CheckClass overload, but each field is tied to chkTable and
        /// records its name in CheckTableName instead of CheckClassName.
        /// </summary>
        private static List<CheckField> GetAllCheckFiledByDIC(DBHelper dbHelper, string tempName, CheckTable chkTable)
        {
            try
            {
                string strCode = "f_code";
                string strName = "f_name";
                string strFnullable = "f_nullable";

                List<CheckField> lstClass = new List<CheckField>();
                string name = "TBPRO_DIC_FIELDS";
                string strSql = "select * from TBPRO_DIC_FIELDS where F_TableCode='" + tempName.Replace("'", "''") + "'";
                DataTable dt = dbHelper.DoQueryEx(name, strSql, true);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow dr = dt.Rows[i];
                    CheckField field = new CheckField();
                    field.Name = dr[strCode].ToString();
                    field.AliasName = dr[strName].ToString();
                    field.CheckTableName = chkTable.Name;
                    field.FieldType = GetFieldTypeByString(dr["f_type"].ToString());
                    string isbnull = dr[strFnullable].ToString();
                    bool isnull = Convert.ToBoolean(dr[strFnullable]);
                    field.IsNullable = isnull;
                    if (dr["f_length"].ToString().Trim() != string.Empty)
                    {
                        field.Length = Convert.ToInt32(dr["f_length"].ToString());
                    }
                    else if (dr["f_type"].ToString() == esriFieldType.esriFieldTypeDate.ToString())
                    {
                        field.Length = 8;
                    }
                    else
                        field.Length = 0;
                    if (dr["F_DecimalNumber"].ToString().Trim() != string.Empty)
                    {
                        field.FloatLength = Convert.ToInt32(dr["F_DecimalNumber"].ToString());
                    }
                    else
                        field.FloatLength = 0;
                    field.CheckTable = chkTable;
                    lstClass.Add(field);
                }
                return lstClass;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return null;
            }
        }

        /// <summary>
        /// Compares against the enum names, such as esriFieldTypeDouble, so the match is exact and
        /// case-sensitive. A differently cased name or an unlisted type gives FieldTypeUnknown.
        /// </summary>
        private static enumFieldType GetFieldTypeByString(string fieldType)
        {
            if (fieldType == esriFieldType.esriFieldTypeDate.ToString())
            {
                return enumFieldType.FieldTDateTime;
            }
            if (fieldType == esriFieldType.esriFieldTypeDouble.ToString())
            {
                return enumFieldType.FieldTypeDouble;
            }
            if (fieldType == esriFieldType.esriFieldTypeInteger.ToString())
            {
                return enumFieldType.FieldTypeLong;

            }
            if (fieldType == esriFieldType.esriFieldTypeSingle.ToString())
            {
                return enumFieldType.FieldTypeFloat;
            }
            if (fieldType == esriFieldType.esriFieldTypeSmallInteger.ToString())
            {
                return enumFieldType.FieldTypeShort;
            }
            if (fieldType == esriFieldType.esriFieldTypeString.ToString())
            {
                return enumFieldType.FieldTypeString;
            }
            if (fieldType == esriFieldType.esriFieldTypeOID.ToString())
            {
                return enumFieldType.FieldTypeOID;
            }
            if (fieldType == esriFieldType.esriFieldTypeGeometry.ToString())
            {
                return enumFieldType.FieldTypeGeometry;
            }
            if (fieldType == esriFieldType.esriFieldTypeBlob.ToString())
            {
                return enumFieldType.FieldTypeBlob;
            }
            return enumFieldType.FieldTypeUnknown;
        }

        /// <summary>
        /// Builds the model from an Access dictionary file. Each row of TBPRO_DIC_TABLE becomes a
        /// CheckClass when f_type is F or a CheckTable when it is T, in either case, and rows of
        /// any other type are skipped. Field lists come from GetAllCheckFiledByDIC using the row's
        /// f_code. Any exception is logged and gives false.
        /// </summary>
        public static bool LoadDataModelByDic(string dicFileName, ref CheckDataStruct dataModel)
        {

            try
            {
                string name = "TBPRO_DIC_TABLE";
                CheckTable checkTable = null;
                CheckClass chkClass = null;
                ArrayList modelList = null;
                List<CheckField> checkFields = null;
                CheckSubtypes chkSubTypes = null;
                if (dataModel == null)
                {
                    dataModel = new CheckDataStruct();
                    dataModel.Name = "数据库标准";
                }
                if (dataModel.ChildItems != null && dataModel.ChildItems.Count > 0)
                {
                    modelList = dataModel.ChildItems;
                }
                else
                {
                    modelList = new ArrayList();
                }
                // The helper is created with the ODBC driver value, and its driver property is
                // then set to OLE DB before the file path is assigned.
                IDBHelper dic = DBHelper.Create(DBHelper.enumDBType.AccessSqlType,DBHelper.enumDBDriver.Odbc);
                dic.DBDriver = DBHelper.enumDBDriver.Oledb;
                dic.DBPath = dicFileName;
                dic.DBType = DBHelper.enumDBType.AccessSqlType;
                // If the connection fails, nothing is read, and the method still returns true with
                // the model list left as it was.
                if (dic.connect())
                {
                    // Clearing drops every earlier item, including those in a reused ChildItems
                    // list, so the dictionary replaces the model rather than merging into it. The
                    // same-name removal loops below therefore matter only when the dictionary
                    // holds the same code twice, in which case the later row wins.
                    modelList.Clear();
                    string strSql = "select f_code,f_name,f_type,f_geotype from " + name;
                    DataTable dt = dic.DoQueryEx(strSql);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        // ToUpper makes f and F, and t and T, equivalent.
                        if (dr["f_type"].ToString().ToUpper() == "F")
                        {
                            chkClass = new CheckClass();
                            chkClass.Name = dr["f_code"].ToString();
                            chkClass.AliasName = dr["f_name"].ToString();
                            checkFields = GetAllCheckFiledByDIC((DBHelper)dic, dr["f_code"].ToString(), chkClass);
                            chkClass.CheckFields = checkFields;
                            // f_geotype must be integer text. An empty or non-numeric value throws
                            // and ends the whole load with false, after the list has already been
                            // cleared and partly refilled.
                            chkClass.FeatureLayerType = GetFcTypeByDic(Convert.ToInt32(dr["f_geotype"].ToString()));
                            // InitSubtypes is not called here, unlike the workspace loader; the
                            // subtype object gets only its back-reference to the class.
                            chkSubTypes = new CheckSubtypes();
                            chkSubTypes.CheckClass = chkClass;
                            chkClass.SubTypes = chkSubTypes;
                            for (int j = 0; j < modelList.Count; j++)
                            {
                                if (modelList[j] is CheckClass)
                                {
                                    CheckClass tempTable = (CheckClass)modelList[j];
                                    if (tempTable.Name == chkClass.Name)
                                    {
                                        modelList.RemoveAt(j);
                                        break;
                                    }
                                }
                            }
                            modelList.Add(chkClass);
                        }
                        else if (dr["f_type"].ToString().ToUpper() == "T")
                        {
                            checkTable = new CheckTable();
                            checkTable.Name = dr["f_code"].ToString();
                            checkTable.AliasName = dr["f_name"].ToString();
                            checkFields = GetAllCheckFiledByDIC((DBHelper)dic, dr["f_code"].ToString(), checkTable);
                            checkTable.CheckFields = checkFields;
                            // Dictionary tables always get FTUnknown as their layer type.
                            checkTable.FeatureLayerType = enumFeatureLayerType.FTUnknown;
                            for (int j = 0; j < modelList.Count; j++)
                            {
                                if (modelList[j] is CheckTable)
                                {
                                    CheckTable tempTable = (CheckTable)modelList[j];
                                    if (tempTable.Name == checkTable.Name)
                                    {
                                        modelList.RemoveAt(j);
                                        break;
                                    }
                                }
                            }
                            modelList.Add(checkTable);
                        }
                    }
                }
                // When the list was reused this is the same object; otherwise the newly built list
                // replaces ChildItems.
                dataModel.ChildItems = modelList;
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }


        }
        #region 标准中常用方法
        /// <summary>
        /// 通过占位格式获得正则表达式的匹配格式
        /// </summary>
        /// <param name="placeholder"></param>
        /// <returns></returns>
        public static string GetRegexStringFromPlaceholder(CheckPlaceholder placeholder)
        {
            // Builds one regex fragment: a character class from the placeholder type, followed by
            // a quantifier from its length. For example, enumOnlyNumber with length 4 gives
            // [0-9]{4}, and enumOnlyLetter with length -1 gives [A-Za-z]+.
            string strRegEx = string.Empty;
            switch (placeholder.PlaceholderType)
            {
                case EnumPlaceholderType.enumOnlyNumber:
                    strRegEx = @"[0-9]";
                    break;
                case EnumPlaceholderType.enumOnlyLetter:
                    strRegEx = @"[A-Za-z]";
                    break;
                case EnumPlaceholderType.enumNumAndLetter:
                    strRegEx = @"[A-Za-z0-9]";
                    break;
                // This range is the common CJK ideograph block, so enumOnlyChinese matches one
                // Chinese character and enumNotChinese matches any character outside it, including
                // digits, letters and punctuation.
                case EnumPlaceholderType.enumOnlyChinese:
                    strRegEx = @"[一-龥]";
                    break;
                case EnumPlaceholderType.enumNotChinese:
                    strRegEx = @"[^一-龥]";
                    break;
                // Accepts ASCII letters, digits or the same ideographs, but not spaces or
                // punctuation.
                case EnumPlaceholderType.enumAny:
                    strRegEx = @"[A-Za-z0-9一-龥]";
                    break;
            }

            // -1 means one or more characters. Any other value, 0 included, becomes an exact
            // count, so 0 gives {0}.
            if (placeholder.LengthOfPlaceholder == -1)
            {
                strRegEx += "+";
            }
            else
            {
                strRegEx += "{";
                strRegEx += placeholder.LengthOfPlaceholder.ToString();
                strRegEx += "}";
            }
            return strRegEx;
        }
        /// <summary>
        /// 通过给定的占位符列表和值获得相应的正则表达式
        /// </summary>
        /// <param name="cphs"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetRegexStringFromName(List<CheckPlaceholder> cphs, string name)
        {
            // An empty name gives null before any pattern is built.
            if (name.Length == 0)
                return null;
            // The pattern is anchored with ^ and $, so it must match a whole value rather than
            // part of one. For placeholders number length 4, unknown '-', letter length -1, the
            // result is ^[0-9]{4}-[A-Za-z]+$, which matches 1234-AB but not x1234-AB.
            StringBuilder sb = new StringBuilder("^");
            foreach (CheckPlaceholder cp in cphs)
            {
                if (cp.PlaceholderType == EnumPlaceholderType.enumUnKnown)
                {
                    // Unknown placeholders are copied as literal text, with '+' escaped, so A+B
                    // becomes A\+B and matches a real plus sign.
                    sb.Append(cp.Placeholder.Replace("+","\\+"));
                }
                else
                {
                    sb.Append(GetRegexStringFromPlaceholder(cp));
                }
            }
            // The closing anchor is added after all placeholders, so an empty cphs list gives ^$,
            // which matches only an empty value.
            sb.Append("$");
            return sb.ToString();

        }
        #endregion
    }
}
