/*
 * Models a data package node in a tree of GwDataObject items. It tags itself with the DataPackage
 * object type and adds settings for how its coding path is found and how data is named. Its
 * queries walk the child tree depth-first: GetMainDataFile stops at the first data file flagged as
 * main, HasChildPackage stops at the first nested package at any depth, and GetSpecificDataFile
 * collects every data file whose Properties contain a given key. Clone copies the settings and
 * clones the children recursively.
 */
using System;
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class DataPackage : GwDataObject
    {
        public DataPackage()
        {
            // Each new package, including a MetaDataPackage, reports the DataPackage object type,
            // and the tree searches below use that type to tell packages apart from files.
            _ObjectType = EnumObjectType.DataPackage;
        }
        
        /// <summary>
        /// 确定编码路径的方式
        /// </summary>
        private EnumPackageIdentityType _identityType;
        public EnumPackageIdentityType IdentityType
        {
            get { return _identityType; }
            set { _identityType = value; }
        }

        private EnumDataNameRuler _dataNameRuler;
        public EnumDataNameRuler DataNameRuler
        {
            get { return _dataNameRuler; }
            set { _dataNameRuler = value; }
        }

        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
                return false;

            return true;
        }

        /// <summary>
        /// Builds a new DataPackage instead of copying this object's runtime type, so cloning a
        /// MetaDataPackage gives a plain DataPackage without MetaDataStruct. ParentObject,
        /// CheckObject and DataSourceLink are assigned as they are and are not cloned; only the
        /// children get cloned.
        /// </summary>
        public override object Clone()
        {
            DataPackage basePack = new DataPackage();
            basePack.ParentObject = ParentObject;
            basePack.Name = Name;
            basePack.Description = Description;
            basePack.DataNameRuler = DataNameRuler;
            basePack.IdentityType = IdentityType;
            basePack.CheckObject = CheckObject;
            basePack.IsCheckObject = IsCheckObject;
            basePack.CheckObjectType = CheckObjectType;
            basePack.DataSourceLink = this.DataSourceLink;

            foreach (GwDataObject obj in ChildObjects)
            {
                // Each child is cloned through its own Clone and handed to AddChild in enumeration
                // order, so the copy gets its own subtree.
                basePack.AddChild(obj.Clone() as GwDataObject);
            }
            return basePack;
        }

        /// <summary>
        /// 获取主数据文件
        /// </summary>
        public DataFile GetMainDataFile()
        {
            return GetMainDataFileCall(this);
        }
        /// <summary>
        /// A DataFile node ends the descent: it returns itself when flagged as main and null
        /// otherwise, and its own children are never searched. Any other node is searched child by
        /// child, and the first non-null result wins. A tree with no main file gives null.
        /// </summary>
        private DataFile GetMainDataFileCall(GwDataObject dataObject)
        {
            if (dataObject.ObjectType == EnumObjectType.DataFile)
            {
                DataFile dataFile = dataObject as DataFile;
                if (dataFile.IsMainDataFile)
                {
                    return dataFile;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                foreach (GwDataObject child in dataObject.ChildObjects)
                {
                    DataFile resultFile = GetMainDataFileCall(child);
                    if (resultFile != null)
                        return resultFile;
                }
                return null;
            }
        }

        /// <summary>
        /// 是否包含子数据包
        /// </summary>
        public bool HasChildPackage
        {
            get
            {
                return ContainsPackageChild(this);
            }
        }
        /// <summary>
        /// Only children are tested, never the node passed in, so a package does not count itself.
        /// The descent continues through every child that is not a package, data files included.
        /// </summary>
        private bool ContainsPackageChild(GwDataObject obj)
        {
            foreach (GwDataObject child in obj.ChildObjects)
            {
                if (child.ObjectType == EnumObjectType.DataPackage)
                {
                    return true;
                }
                else if (ContainsPackageChild(child))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取具有特殊属性标记的数据文件
        /// </summary>
        public List<DataFile> GetSpecificDataFile(string propertyKey)
        {
            List<DataFile> dataFiles = new List<DataFile>();
            GetDataFileByProperty(this, propertyKey, ref dataFiles);
            return dataFiles;
        }

        /// <summary>
        /// 获取含有特殊属性标志的数据
        /// </summary>
        private void GetDataFileByProperty(GwDataObject dataObject, string property, ref List<DataFile> dataFiles)
        {
            // Every match is appended, so results follow tree order. For example, with a folder
            // holding file f1 (has key) and file f2, followed by file f3 (has key), the result is
            // [f1, f3]. As in the main-file search, a data file's children are not visited.
            if (dataObject.ObjectType == EnumObjectType.DataFile)
            {
                DataFile dataFile = dataObject as DataFile;
                if (dataFile.Properties.Contains(property))
                {
                    dataFiles.Add(dataFile);
                }
            }
            else
            {
                foreach (GwDataObject obj in dataObject.ChildObjects)
                {
                    GetDataFileByProperty(obj, property, ref dataFiles);
                }
            }
        }
    }
}
