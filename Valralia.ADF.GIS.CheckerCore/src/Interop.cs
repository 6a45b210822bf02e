/*
 * Builds a tree of data objects (package types, packages, folders and files) that a checker walks
 * to find what to check and to test real file names against naming rules. It also holds a small
 * database layer for dictionary detail rows. In GwDataObject, AddChild sets each child's parent
 * link; path and root methods climb those links, and the search methods recurse down through child
 * lists. Nodes flagged as check objects carry a CheckObject model, which GetAllModel collects and
 * GetNvalue turns into a count through the linked data source. DALBase sends SQL through a global
 * database helper, and CheckDicDetailDAL maps between DicDetail rows, its own fields and
 * CheckDicDetail models.
 */
namespace Valralia.ADF.GIS.CheckerCore {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Abstract node of the data tree, with parent and child links, naming rules and an optional
    /// check model. The XmlInclude attributes let XML serialization handle the listed subclasses
    /// wherever this base type appears.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataFile))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataPackageType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataPackage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VirtualDataPackage))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DataFolder))]
    public abstract class GwDataObject : System.IDisposable, System.ICloneable {

        /// <summary>
        /// Model attached to a check node. GetAllModel returns it as it is, and GetNvalue branches
        /// on its runtime type.
        /// </summary>
        private object _checkObject;

        private bool _isCheckObject;

        /// <summary>
        /// Setting CheckObjectType through the property also sets _isCheckObject to true.
        /// </summary>
        private EnumCheckObjectType _checkObjectType = EnumCheckObjectType.OtherDataType;

        private int _id;

        private string _name;

        private string _description;

        /// <summary>
        /// Protected and without a public setter, so subclasses fix the type in their constructors,
        /// as DataPackageType does.
        /// </summary>
        protected EnumObjectType _ObjectType;

        /// <summary>
        /// Created lazily by the Properties getter, so it can stay null, and Clone checks for that
        /// before copying.
        /// </summary>
        private List<string> _properties;

        private bool _isNecessary;

        /// <summary>
        /// Recomputed on every HasChildren read from the child list, so this field only caches the
        /// last answer.
        /// </summary>
        private bool _hasChildren;

        private GwDataObject _parentObject;

        /// <summary>
        /// Created in the constructor and set to null by Dispose.
        /// </summary>
        protected List<GwDataObject> _childObjects;

        private DataLink _dataLink;

        private NameRuler _dataNameRuler;

        public GwDataObject() {
            this._childObjects = new List<GwDataObject>();
        }

        public object CheckObject {
            get {
                return this._checkObject;
            }
            set {
                this._checkObject = value;
            }
        }

        public bool IsCheckObject {
            get {
                return this._isCheckObject;
            }
            set {
                this._isCheckObject = value;
            }
        }

        public EnumCheckObjectType CheckObjectType {
            get {
                return this._checkObjectType;
            }
            set {
                this._checkObjectType = value;
                // Assigning a type marks the node as a check object, so GetCheckObject and
                // GetAllModel stop descending at this node.
                this._isCheckObject = true;
            }
        }

        public int ID {
            get {
                return this._id;
            }
            set {
                this._id = value;
            }
        }

        public string Name {
            get {
                return this._name;
            }
            set {
                this._name = value;
            }
        }

        public string Description {
            get {
                return this._description;
            }
            set {
                this._description = value;
            }
        }

        public EnumObjectType ObjectType {
            get {
                return this._ObjectType;
            }
        }

        public List<string> Properties {
            get {
                // Lazy creation means callers can add to Properties without checking for null.
                if ((this._properties == null)) {
                    this._properties = new List<string>();
                }
                return this._properties;
            }
        }

        public bool Necessary {
            get {
                return this._isNecessary;
            }
            set {
                this._isNecessary = value;
            }
        }

        public bool HasChildren {
            get {
                // A null list, as left by Dispose, counts as having no children.
                if (((this._childObjects == null) 
                            || (this._childObjects.Count == 0))) {
                    this._hasChildren = false;
                }
                else {
                    this._hasChildren = true;
                }
                return this._hasChildren;
            }
        }

        public GwDataObject ParentObject {
            get {
                return this._parentObject;
            }
            set {
                this._parentObject = value;
            }
        }

        public GwDataObject[] ChildObjects {
            get {
                // ToArray returns a new array, so callers may iterate it while adding or removing
                // children without disturbing the enumeration.
                return this._childObjects.ToArray();
            }
        }

        public DataLink DataSourceLink {
            get {
                return this._dataLink;
            }
            set {
                this._dataLink = value;
            }
        }

        public NameRuler DataNameRuler {
            get {
                return this._dataNameRuler;
            }
            set {
                this._dataNameRuler = value;
            }
        }

        public virtual List<GwDataObject> GetAllChildObjects() {
            // Adds all direct children first, then each child's descendants in turn. For A with
            // children B and C, where B has child D, the result is B, C, D. The node itself is
            // never included.
            List<GwDataObject> child = new List<GwDataObject>();
            List<GwDataObject> temp = null;
            child.AddRange(this._childObjects);//本节点下的子节点
            //子节点
            foreach(GwDataObject obj in this._childObjects){
                temp = obj.GetAllChildObjects();
                if(temp != null){
                    child.AddRange(temp);//本孩子节点下的子节点
                }
            }
            return child;
        }

        public List<GwDataObject> GetCheckObject() {
            List<GwDataObject> child = new List<GwDataObject>();
            List<GwDataObject> temp = null;
            // Collects the nearest check objects below this node. A child flagged as a check
            // object is added and its own subtree is not searched; any other child is searched
            // recursively.
            foreach (GwDataObject obj in this._childObjects) {
                if (obj.IsCheckObject) {
                    child.Add(obj);
                }
                else {
                    temp = obj.GetCheckObject();
                    if (temp != null) {
                        child.AddRange(temp);//本孩子节点下的子节点
                    }
                }
            }
            return child;
        }

        public List<object> GetAllModel() {
            List<object> child = new List<object>();
            List<object> temp = null;
            // Uses the same walk as GetCheckObject but returns each check node's CheckObject model
            // instead of the node.
            foreach (GwDataObject obj in this._childObjects) {
                if (obj.IsCheckObject) {
                    child.Add(obj.CheckObject);
                }
                else {
                    temp = obj.GetAllModel();
                    if (temp != null) {
                        child.AddRange(temp);
                    }
                }
            }
            return child;
        }

        public virtual bool CheckParaValid() {
            // Base rule: a node needs a non-empty name. Subclasses can override to add their own
            // rules.
            if (string.IsNullOrEmpty(this._name)) {
                return false;
            }
            return true;
        }

        public void RemoveAllChild() {
            // Parent links are cleared before the list is emptied, so detached children no longer
            // report this node as their parent.
            foreach (GwDataObject AObject in this._childObjects) {
                AObject.ParentObject = null;
            }
            this._childObjects.Clear();
        }

        public void RemoveChild(string name, EnumObjectType type) {
            foreach (GwDataObject AObject in this._childObjects) {
                if (((AObject.Name == name) 
                            && (AObject.ObjectType == type))) {
                    // Returning right after Remove ends the foreach, since moving on after
                    // changing the list would throw InvalidOperationException. Only the first
                    // child matching both name and type is removed.
                    this._childObjects.Remove(AObject);
                    return;
                }
            }
        }

        public void RemoveChild(GwDataObject obj) {
            this._childObjects.Remove(obj);
        }

        public bool ContainsChild(GwDataObject obj) {
            foreach (GwDataObject AObject in this._childObjects) {
                // Looks for another child instance with the same name as obj; obj itself is
                // skipped by Equals. When both are DataFile objects, their extensions must also be
                // equal ignoring case. Otherwise a name match alone returns true.
                if (AObject.Equals(obj) || (AObject.Name.CompareTo(obj.Name) != 0)) {
                    continue;
                }
                if ((obj is DataFile) && (AObject is DataFile)) {
                    if ((((DataFile)(obj)).FileExtension.ToUpper() != ((DataFile)(AObject)).FileExtension.ToUpper())) {
                        continue;
                    }
                    return true;
                }
                return true;
            }
            return false;
        }

        public bool ContainsChild(string name, EnumObjectType type, out int index) {
            // index counts the children passed before a match, so a match on the third child gives
            // 2. If nothing matches, index ends as -1.
            index = 0;
            foreach (GwDataObject AObject in this._childObjects) {
                if (((AObject.Name == name) 
                            && (AObject.ObjectType == type))) {
                    return true;
                }
                index = (index + 1);
            }
            index = -1;
            return false;
        }

        public void AddChild(GwDataObject obj) {
            this._childObjects.Add(obj);
            // The parent link is what GetXPath, GetDownloadPath and GetRootObject climb.
            obj.ParentObject = this;
        }

        public void AddChild(GwDataObject[] objs) {
            // Each object is appended and re-parented with no duplicate check, the same way the
            // single-object overload works.
            foreach (GwDataObject AObject in objs) {
                this._childObjects.Add(AObject);
                AObject.ParentObject = this;
            }
        }

        public string GetXPath() {
            // A root node has an empty path.
            if ((this._parentObject == null)) {
                return "";
            }
            string xpath = this._name;
            // The loop stops at the node whose parent is null, so the root's name is left out. For
            // root R, then A, then B, B.GetXPath builds "B", then "A\B", and stops at R.
            for (GwDataObject parent = this._parentObject; (parent != null 
                        && (parent.ParentObject != null)); parent = parent.ParentObject) {
                xpath = (parent.Name + ("\\" + xpath));
            }
            return xpath;
        }

        public string GetDownloadPath() {
            // For a file, the path is built only from its ancestors, without the file's own name,
            // and ends in a separator. For root R, then folder A, then file F, the result is "A\".
            if ((this._ObjectType == EnumObjectType.DataFile)) {
                string xpath = "";
                for (GwDataObject parent = this._parentObject; (parent != null 
                            && (parent.ParentObject != null)); parent = parent.ParentObject) {
                    xpath = (parent.Name + ("\\" + xpath));
                }
                return xpath;
            }
            return this.GetXPath();
        }

        public GwDataObject GetRootObject() {
            GwDataObject parent = this;
            // Climbs until ParentObject is null. A node with no parent returns itself.
            for (; (parent.ParentObject != null); parent = parent.ParentObject) {
            }
            return parent;
        }

        public int GetNvalue() {
            int nValue = 0;
            CheckDataStruct cds = null;
            // For a CheckDataStruct model, the count is the sum of FeatureCount over every feature
            // class in the linked DLG workspace. Any exception, including a missing data link, is
            // logged and the method returns 0.
            if (_checkObject is CheckDataStruct) {
                cds = _checkObject as CheckDataStruct;
                List<ESRI.ArcGIS.Geodatabase.IFeatureClass> lstWs;
                try {
                    if (cds != null) {
                        lstWs = GetFeatureClasses(DataSourceLink.DLGDataSource.Workspace);
                        foreach (ESRI.ArcGIS.Geodatabase.IFeatureClass fWs in lstWs) {
                            nValue += fWs.FeatureCount(null);
                        }
                    }
                }
                catch (Exception e) {
                    Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                    return 0;
                }
            }

            // For a MetaDataModel, MapFieldName is set from MapNOField before Data.Count is read,
            // and that count is the result. This branch is outside the try block.
            if (_checkObject is MetaDataModel && (DataSourceLink.MetaDataSource as MetaDataSource) != null) {
                (DataSourceLink.MetaDataSource as MetaDataSource).MapFieldName = (_checkObject as MetaDataModel).MapNOField;
                nValue = (DataSourceLink.MetaDataSource as MetaDataSource).Data.Count;
            }
            return nValue;
        }

        /// <summary>
        /// 判断数据(文件夹)是否匹配给定的文件名
        /// </summary>
        public bool IsMatchName(string fileName)
        {
            bool bRet = false;

            try{
                GwDataObject dao = null;
                // Only DataFile and DataFolder nodes are matched; any other object type returns
                // false. dao is this same object after the cast.
                if (this._ObjectType == EnumObjectType.DataFile){
                    dao = (DataFile)this;
                }else if (this._ObjectType == EnumObjectType.DataFolder){
                    dao = (DataFolder)this;
                }else{
                    return bRet;
                }

                string strNameStr = string.Empty;
                // Without a naming rule, nothing matches.
                if (null == dao.DataNameRuler)
                {
                    return bRet;
                }

                string strMpno;
                switch (dao.DataNameRuler.FileNameRuler)
                {
                    // None is handled like SameWithCurrentFile: the whole name must equal the
                    // node's name, ignoring case.
                    case EnumDataFileNameRuler.None:
                    case EnumDataFileNameRuler.SameWithCurrentFile:
                        if(fileName.ToUpper() == dao.Name.ToUpper())
                        {
                            bRet = true;
                        }
                        break;
                    case EnumDataFileNameRuler.ContainsCurrentFile:
                        // Passes when the node's name appears anywhere in the file name, ignoring
                        // case.
                        if (fileName.ToUpper().Contains(dao.Name.ToUpper()))
                        {
                            bRet = true;
                        }
                        break;

                    case EnumDataFileNameRuler.PrefixCurrentFile:
                        // With custom string "ab" and node name "map", the expected name is
                        // "ABMAP", so "abmap" matches and "abmap1" does not.
                        strNameStr = dao.DataNameRuler.CustomNameRuler.CustomString.ToUpper() + dao.Name.ToUpper();
                        if (fileName.ToUpper() == strNameStr)
                        {
                            bRet = true;
                        }
                        break;

                    case EnumDataFileNameRuler.SuffixCurrentFile:
                        // With node name "map" and custom string "_x", the expected name is
                        // "MAP_X".
                        strNameStr = dao.Name.ToUpper() + dao.DataNameRuler.CustomNameRuler.CustomString.ToUpper();
                        if (fileName.ToUpper() == strNameStr)
                        {
                            bRet = true;
                        }
                        break;

                    case EnumDataFileNameRuler.PrefixStanderMapNo:
                    case EnumDataFileNameRuler.SuffixStanderMapNo:

                        // IsStringMatch fills strMpno through ref, and that extracted value must
                        // then pass IsScaleMatch against the rule's scale. Both tests must
                        // succeed.
                        strMpno = string.Empty;
                        //相匹同时地图编号符合
                        if (Valralia.ADF.GIS.CheckerCore.Utility.NameRulerUtility.IsStringMatch(fileName, dao, ref strMpno)
                            && Valralia.ADF.GIS.CheckerCore.Utility.NameRulerUtility.IsScaleMatch(strMpno, dao.DataNameRuler.Scale))
                        {
                            bRet = true;
                        }

                        break;

                    case EnumDataFileNameRuler.StanderMapNo:
                        // Here the whole file name is tested as the value against the rule's
                        // scale.
                        if (Valralia.ADF.GIS.CheckerCore.Utility.NameRulerUtility.IsScaleMatch(fileName, dao.DataNameRuler.Scale))
                        {
                            bRet = true;
                        }
                        break;
                    case EnumDataFileNameRuler.Placeholder:
                        //特殊占位符处理类型
                        //[测区号]开头的样品采点定位图，[测区号]_c.zip格式检查
                        if (dao.DataNameRuler.CustomNameRuler.ToString().StartsWith(@"[测区号]"))
                        {
                            // Every dot in the placeholder regex is escaped, a ten-digit class is
                            // widened to accept ten or thirteen digits, and the result is matched
                            // ignoring case.
                            string ccReg = dao.DataNameRuler.CustomNameRuler.Placeholder.RegexStringOfName.Replace(".", @"\.").Replace(@"[0-9]{10}", "([0-9]{10}|[0-9]{13})").ToUpper();
                            if (System.Text.RegularExpressions.Regex.IsMatch(fileName, ccReg, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                bRet = true;
                            }
                        }
                        //质检任务夹中文件质检任务_210312.xlsx，质检任务_210312_C.xlsx、质检任务_210312.log的格式检查
                        else if (dao.DataNameRuler.CustomNameRuler.ToString().StartsWith(@"质检任务_"))
                        {
                            // Requires the literal prefix followed by six or nine digits; anything
                            // may follow after that.
                            if (System.Text.RegularExpressions.Regex.IsMatch(fileName, @"^质检任务_(\d{6}|\d{9}).*"))
                            {
                                bRet = true;
                            }
                        }
                        //自定义格式类型，判断是否和占位符描述信息匹配
                        if (System.Text.RegularExpressions.Regex.IsMatch(fileName,
                            dao.DataNameRuler.CustomNameRuler.Placeholder.RegexStringOfName.Replace(".", @"\.").ToUpper(), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            bRet = true;
                        }
                        break;
                }
            }catch(Exception e) {
                // Exceptions, such as a rule with no CustomNameRuler, are logged. Whatever bRet
                // holds at that point is returned, which is false unless an earlier test had
                // already passed.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            return bRet;
        }
        /// <summary>
        /// 判断数据(文件)是否匹配给定的文件名及文件扩展名
        /// 使用在文件校验中
        /// </summary>
        /// <param name="fileName">文件名称</param>
        public bool IsMatchFile(string fileName, string ext) {
            bool bRet = false;
            try{
                GwDataObject dao = null;
                // Same type gate as IsMatchName: only DataFile and DataFolder nodes go on.
                if (this._ObjectType == EnumObjectType.DataFile){
                    dao = (DataFile)this;
                }else if (this._ObjectType == EnumObjectType.DataFolder){
                    dao = (DataFolder)this;
                }else{
                    return bRet;
                }

                // The name must match first, and then the extension must equal the DataFile's
                // FileExtension, ignoring case. For a DataFolder, the cast to DataFile throws, the
                // catch logs it, and the result stays false.
                if (IsMatchName(fileName))
                {
                    if (ext.ToUpper() == ((DataFile)dao).FileExtension.ToUpper())
                    {
                        bRet = true;					
                    }
                }
            }catch(Exception e) {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            return bRet;
        }

        /// <summary>
        /// 获取当前工作目录下所有要素类
        /// </summary>
        /// <param name="pWorkspace">当前工作目录</param>
        private List<ESRI.ArcGIS.Geodatabase.IFeatureClass> GetFeatureClasses(ESRI.ArcGIS.Geodatabase.IWorkspace pWorkspace)
        {
            List<ESRI.ArcGIS.Geodatabase.IFeatureClass> listFeatureClass = new List<ESRI.ArcGIS.Geodatabase.IFeatureClass>();
            try
            {
                ESRI.ArcGIS.Geodatabase.IEnumDataset pEnumDataset;
                ESRI.ArcGIS.Geodatabase.IDataset pDataset;
                ESRI.ArcGIS.Geodatabase.IEnumDataset pSubEnumDataset;
                ESRI.ArcGIS.Geodatabase.IDataset pSubDataset;

                // First pass: standalone feature classes at the top level of the workspace.
                pEnumDataset = pWorkspace.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureClass);
                pDataset = pEnumDataset.Next();
                while (pDataset != null)
                {
                    //当前目录中的独立要素类
                    listFeatureClass.Add(pDataset as ESRI.ArcGIS.Geodatabase.IFeatureClass);

                    pDataset = pEnumDataset.Next();
                }

                //获取当前目录下的所有要素集，遍历要素集中的每一个图层
                pEnumDataset = pWorkspace.get_Datasets(ESRI.ArcGIS.Geodatabase.esriDatasetType.esriDTFeatureDataset);
                pDataset = pEnumDataset.Next();

                while (pDataset != null)
                {
                    //获取要素集中的所有图层
                    pSubEnumDataset = pDataset.Subsets;
                    pSubDataset = pSubEnumDataset.Next();
                    while (pSubDataset != null)
                    {
                        //要素集中的要素类
                        listFeatureClass.Add(pSubDataset as ESRI.ArcGIS.Geodatabase.IFeatureClass);

                        pSubDataset = pSubEnumDataset.Next();
                    }
                    pDataset = pEnumDataset.Next();
                }
            }
            catch (Exception e)
            {
                // On failure, the error is logged and the classes gathered so far are returned.
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
            }
            return listFeatureClass;
        }

        public override string ToString() {
            return this._name;
        }

        public void Dispose() {
            if (this._childObjects != null) {
                // Disposes the whole subtree depth-first, then drops the list. The node keeps its
                // other fields.
                foreach (GwDataObject child in this._childObjects) {
                    child.Dispose();
                }

                this._childObjects.Clear();
                this._childObjects = null;
            }
        }

        public virtual object Clone() {
            // MemberwiseClone makes a shallow copy, so the clone shares the child list, parent,
            // data link and name rule with the original. Only Properties gets its own new list.
            GwDataObject clone = this.MemberwiseClone() as GwDataObject;
            if(_properties != null){
                clone._properties = new List<string>();
                clone._properties.AddRange(this._properties.ToArray());
            }
            return clone;
        }
    }

    [System.SerializableAttribute()]
    public class DataPackageType : GwDataObject {

        /// <summary>
        /// Identifier of the package this type refers to.
        /// </summary>
        private System.Int32 _subPackageID;

        /// <summary>
        /// Cached package, not serialized. It is cleared whenever SubPackageID changes, so it never
        /// refers to a package for an old ID.
        /// </summary>
        [System.NonSerialized()]
		private DataPackage _subPackage;
		/// <summary>
		/// Defaults to true for new instances.
		/// </summary>
		private bool _isMappingDirectory = true;
		
	    public DataPackageType() {
            // Fixes the node type that ObjectType reports.
            this._ObjectType = EnumObjectType.DataPackageType;
        }
		
        public System.Int32 SubPackageID {
            get {
                return this._subPackageID;
            }
            set {
                this._subPackageID = value;
                // Changing the ID invalidates the cached SubPackage.
                _subPackage = null;
            }
        }
		
        public DataPackage SubPackage {
            get {
                return this._subPackage;
            }
        }
        
        public bool IsMappingDirectory {
            get {
                return this._isMappingDirectory;
            }
            set {
                this._isMappingDirectory = value;
            }
        }

        public override object Clone()
        {
            // Builds a new instance instead of using MemberwiseClone. Only parent, name,
            // description and SubPackageID are carried over; other fields take their defaults.
            DataPackageType clone = new DataPackageType();
            clone.ParentObject = this.ParentObject;
            clone.Name = this.Name;
            clone.Description = this.Description;
            clone.SubPackageID = this._subPackageID;
            foreach(GwDataObject child in this.ChildObjects){
                // Each child is cloned through its own Clone, and AddChild re-parents the copy to
                // the new clone.
                clone.AddChild(child.Clone() as GwDataObject);
            }
            return clone;
        }

        /// <summary>
        /// 获取虚拟数据包
        /// </summary>
        public VirtualDataPackage GetVirtualDataPackage()
        {
            // Returns the first VirtualDataPackage found in a depth-first search from this node,
            // or null if there is none.
            GwDataObject dao = GetVirtualDataPackage(this);
            return dao as VirtualDataPackage;
        }

        /// <summary>
        /// 递归获取
        /// </summary>
        private GwDataObject GetVirtualDataPackage(GwDataObject dataObject)
        {
            // Checks the node itself first, then its children in order, returning the first hit
            // from any subtree.
            if (dataObject.ObjectType == EnumObjectType.VirtualDataPackage)
            {
                return dataObject;
            }
            foreach (var item in dataObject.ChildObjects)
            {
                GwDataObject dao = GetVirtualDataPackage(item);
                if (dao != null)
                {
                    return dao;
                }
            }
            return null;
        }
    }
}

namespace Valralia.ADF.GIS.CheckerCore {
    using System;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    
    /// <summary>
    /// 数据库操作基类
    /// </summary>
    public abstract class DALBase {


        /// <summary>
        /// 插入记录
        /// </summary>
        public abstract bool Insert();


        /// <summary>
        /// 删除记录
        /// </summary>
        public abstract bool Delete();


        /// <summary>
        /// 修改记录
        /// </summary>
        public abstract bool Update();
       
        /// <summary>
        /// 获取动态ID
        /// </summary>
        /// <param name="tbName">表名</param>
        /// <param name="fldName">字段名</param>
        public int GetNextID(string tbName, string fldName) {
            // Delegates to the global helper, which supplies the next usable value of fldName in
            // tbName.
            return Utility.ApplicationUtility.GlobalDBHelper.GetNextValidID(tbName, fldName);
        }

        /// <summary>
        /// 操作数据库函数
        /// </summary>
        /// <returns>执行SQL语句后是否有记录受影响</returns>
        public bool DoSQL(string sql)
        {
            bool bRet = false;
            // Stays -1 if the helper throws, so a failed call reports false.
            int nCount=-1;
            try
            {
                nCount= Utility.ApplicationUtility.GlobalDBHelper.DoSQL(sql);

            }
            catch (Exception e) {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(e);
                bRet = false;
            }
            // True only when at least one row was affected. A valid statement that touches no rows
            // also gives false.
            if(nCount>0)
            {
                bRet=true;
            }
            else
            {
                bRet=false;
            }
            return bRet;
        }
    }

    /// <summary>
    /// 常规数据操作类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DALBase<T> : DALBase, IDALBase<T> where T : DALBase {

        /// <summary>
        /// 获取数据表数据
        /// </summary>
        public abstract System.Collections.Generic.IList<T> Select();
    }

    /// <summary>
    /// 检查词典详细对象操作
    /// </summary>
    public class CheckDicDetailDAL:DALBase<CheckDicDetailDAL>
    {
        /// <summary>
        /// Table and column names used to build all SQL in this class.
        /// </summary>
        public const string TABLE_NAME = "DicDetail";
        public const string F_ID = "F_ID";
        public const string F_COCE = "F_COCE";
        public const string F_NAME = "F_NAME";
        public const string F_DICKEY = "F_DICKEY";

        /// <summary>
        /// Shared instance for callers that need one object to run queries.
        /// </summary>
        public static CheckDicDetailDAL Singleton = new CheckDicDetailDAL();

        private int _fid;
        public int Fid
        {
            get { return _fid; }
            set { _fid = value; }
        }

        private string _dicKey;
        public string DicKey
        {
            get { return _dicKey; }
            set { _dicKey = value; }
        }

        private string _dicName;
        public string DicName
        {
            get { return _dicName; }
            set { _dicName = value; }
        }

        private string _dicCode;
        public string DicCode
        {
            get { return _dicCode; }
            set { _dicCode = value; }
        }
        #region 数据库操作方法
        /// <summary>
        /// 插入记录
        /// </summary>
        /// <returns>是否成功</returns>
        public override bool Insert()
        {
            bool bRet = false;
            string sSql = string.Empty; ;
            // The ID is taken before the SQL is built, and _fid keeps this new value even if the
            // insert fails.
            _fid = MIS.DB.Public.DBHelper.GlobalDBHelper.GetNextValidID(TABLE_NAME, F_ID);
            try
            {
                List<MIS.DB.Public.DBFieldItem> lstVal = GetFieldItems();

                // The ID column goes in as a numeric field, after the three text fields from
                // GetFieldItems.
                MIS.DB.Public.DBFieldItem dbId = new MIS.DB.Public.DBFieldItem(F_ID, _fid, MIS.DB.Public.Enum.EnumDBFieldType.Numberic);
                lstVal.Add(dbId);

                sSql = MIS.DB.Public.SQLStringUtility.GetInsertSQL(Utility.ApplicationUtility.GlobalDBHelper, TABLE_NAME, lstVal.ToArray());
                // 执行SQL
                bRet = DoSQL(sSql);
            }
            catch (Exception ex)
            {
                // Any exception while building or running the insert gives false.
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// 更新记录
        /// </summary>
        /// <returns>是否成功</returns>
        public override bool Update()
        {
            bool bRet = false;
            string sSql = string.Empty; 
            try
            {
                // Updates the three text columns of the row whose F_ID equals _fid. The ID itself
                // is not changed.
                sSql = MIS.DB.Public.SQLStringUtility.GetUpdateSQL(Utility.ApplicationUtility.GlobalDBHelper, TABLE_NAME, string.Format("{0}={1}", F_ID, _fid), GetFieldItems().ToArray());
                // 执行SQL
                bRet = DoSQL(sSql);
            }
            catch (Exception ex)
            {
                bRet = false;
            }
            return bRet;
        }


        /// <summary>
        /// 获取记录
        /// </summary>
        [Obsolete("该方法不再使用，始终返回 null")]
        public override System.Collections.Generic.IList<CheckDicDetailDAL> Select()
        {
            return null;
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        public override bool Delete()
        {
            // Deletes by F_ID = _fid and reports true only when at least one row was removed.
            return MIS.DB.Public.DBHelper.GlobalDBHelper.DeleteRow(TABLE_NAME, string.Format("{0}={1}", F_ID, _fid)) > 0;
        }

        /// <summary>
        /// 判断是否存在记录
        /// </summary>
        public bool IsExsit(string whereClause)
        {
            // whereClause is appended as given, so it must be a complete SQL condition.
            string sql = "SELECT count(*) FROM DicDetail where "+ whereClause;
            System.Data.DataTable dtTable = MIS.DB.Public.DBHelper.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            if (dtTable == null || dtTable.Rows.Count == 0) { return false; }
            // The first cell holds the count, and any positive count means a row exists. A null or
            // empty result gives false.
            int i = Convert.ToInt32(dtTable.Rows[0][0]);
            if (i > 0) { return true; }
            return false;
        }
        /// <summary>
        /// 获取指定条件的数据
        /// </summary>
        /// <param name="whereClause">指定的查询条件</param>
        /// <returns>返回的数据对象数组</returns>
        public IList<CheckDicDetail> Select(string whereClause)
        {
            // A null, empty or whitespace-only clause selects every row, with no WHERE added.
            string sFieldStr = whereClause == null || whereClause.Trim() == string.Empty ? "" : " WHERE " + whereClause;
            string sql = "SELECT * FROM DicDetail " + sFieldStr;
            System.Data.DataTable dtTable = MIS.DB.Public.DBHelper.GlobalDBHelper.DoQueryEx(TABLE_NAME, sql, true);
            return CheckDicDetailDAL2CheckDicDetail(DataTable2CheckDicDetailDAL(dtTable));
        }
        public IList<CheckDicDetail> SelectViaItemID(string code)
        {
            // Matches on F_DICKEY, not on the ID. Single quotes are doubled, so code O'K becomes
            // F_DICKEY = 'O''K', and a null code is treated as an empty string.
            return Select(string.Format("{0} = '{1}'", F_DICKEY, (code ?? string.Empty).Replace("'", "''")));
        }
        #endregion
        #region 类型转换方法集
        /// <summary>
        /// 系统检查数据字典数据传输层 -> 系统检查数据字典数据模型层
        /// </summary>
        public static IList<CheckDicDetail> CheckDicDetailDAL2CheckDicDetail(IList<CheckDicDetailDAL> dals)
        {
            IList<CheckDicDetail> daos = new List<CheckDicDetail>();
            // A null or empty input returns an empty list, never null.
            if (dals != null && dals.Count > 0)
            {
                CheckDicDetail dao;
                foreach (CheckDicDetailDAL dal in dals)
                {
                    dao = new CheckDicDetail();
                    dao.DicCode = dal._dicCode;
                    dao.DicName = dal._dicName;
                    dao.DicKey = dal._dicKey;
                    dao.Fid = dal._fid;
                    daos.Add(dao);
                }
            }
            return daos;
        }

        /// <summary>
        /// DAO数据模型转DAL数据传输对象
        /// </summary>
        /// <param name="obj">数据表的数据模型</param>
        /// <returns>数据DAL对象</returns>
        public static CheckDicDetailDAL CheckDicDetail2CheckDicDetailDAL(CheckDicDetail obj)
        {
            // Copies the same four values in the other direction, from model to data-access
            // object.
            CheckDicDetailDAL dal = new CheckDicDetailDAL();
            dal._dicKey = obj.DicKey;
            dal._dicName = obj.DicName;
            dal._dicCode = obj.DicCode;
            dal._fid = obj.Fid;
            return dal;
        }

        /// <summary>
        /// DAL数据传输对象转DAO数据模型
        /// </summary>
        /// <param name="obj">DAL数据传输对象</param>
        /// <returns>数据表的数据模型</returns>
        public static CheckDicDetail CheckDicDetailDAL2CheckDicDetail(CheckDicDetailDAL obj)
        {
            CheckDicDetail detail = new CheckDicDetail();
            detail.DicCode = obj._dicCode;
            detail.DicKey = obj._dicKey;
            detail.DicName = obj._dicName;
            detail.Fid = obj._fid;
            return detail;
        }

        /// <summary>
        ///  DataTable转DALList
        /// </summary>
        /// <param name="table">DataTable</param>
        /// <returns>DAL对象List</returns>
        public static IList<CheckDicDetailDAL> DataTable2CheckDicDetailDAL(System.Data.DataTable table)
        {
            IList<CheckDicDetailDAL> objs = new List<CheckDicDetailDAL>();
            // A null or empty table yields an empty list. Each row otherwise becomes one object,
            // reading text columns with ValidateDataRow_S and the ID with ValidateDataRow_N.
            if (table != null && table.Rows.Count > 0)
            {
                CheckDicDetailDAL obj;
                foreach (System.Data.DataRow row in table.Rows)
                {
                    obj = new CheckDicDetailDAL();
                    obj._dicCode = MIS.DB.Public.GetSafeDataUtility.ValidateDataRow_S(row, F_COCE);
                    obj._dicKey = MIS.DB.Public.GetSafeDataUtility.ValidateDataRow_S(row, F_DICKEY);
                    obj._dicName = MIS.DB.Public.GetSafeDataUtility.ValidateDataRow_S(row, F_NAME);
                    obj._fid = MIS.DB.Public.GetSafeDataUtility.ValidateDataRow_N(row, F_ID);
                    objs.Add(obj);
                }
            }
            return objs;
        }
        #endregion

        #region 私有方法集
        //获取字段赋值
        private List<MIS.DB.Public.DBFieldItem> GetFieldItems()
        {
            // Only the three text columns are listed. F_ID is left out, so Insert appends it and
            // Update uses it in the WHERE clause.
            List<MIS.DB.Public.DBFieldItem> lstVal = new List<MIS.DB.Public.DBFieldItem>();
            //常规字段赋值
            lstVal.Add(new MIS.DB.Public.DBFieldItem(F_COCE, _dicCode, MIS.DB.Public.Enum.EnumDBFieldType.Text));
            lstVal.Add(new MIS.DB.Public.DBFieldItem(F_NAME, _dicName, MIS.DB.Public.Enum.EnumDBFieldType.Text));
            lstVal.Add(new MIS.DB.Public.DBFieldItem(F_DICKEY, _dicKey, MIS.DB.Public.Enum.EnumDBFieldType.Text));
            return lstVal;
        }
        #endregion
    }
}
