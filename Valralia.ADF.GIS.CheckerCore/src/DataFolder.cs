/*
 * Describes a data-folder node in the GwDataObject tree. The node tags itself as a DataFolder on
 * construction and carries a data format, a folder-naming rule and a flag saying whether its
 * sub-folders and files are checked. IsHavaSubFolder scans the child list for folder nodes. Clone
 * builds a copy whose children are cloned recursively.
 */
using System;
using Valralia.ADF.MIS.WorkSpaceManagement;

namespace Valralia.ADF.GIS.CheckerCore
{
    [Serializable]
    public class DataFolder : GwDataObject
    {
        private string _DataFormat;

        private EnumDataFolderNameRuler _folderNameRulerType;

        /// <summary>
        /// 数据文件夹下是否包含文件夹和文件：
        /// >>如果不包含：不检测文件夹及文件夹名称规则；
        /// >>如果包含：检测文件夹及文件夹名称规则
        /// </summary>
        private bool _containsSubFoldersAndFiles;
        
        public DataFolder()
        {
            // The type tag is set here so that code testing ObjectType, such as IsHavaSubFolder on
            // a parent folder, recognises this node as a folder.
            _ObjectType = EnumObjectType.DataFolder;
        }

        public string DataFormat
        {
            get { return _DataFormat; }
            set { _DataFormat = value; }
        }

        public EnumDataFolderNameRuler FolderNameRulerType
        {
            get { return _folderNameRulerType; }
            set { _folderNameRulerType = value; }
        }

        /// <summary>
        /// 数据文件夹下是否包含文件夹和文件
        /// </summary>
        public bool ContainsSubFoldersAndFiles
        {
            get
            {
                return _containsSubFoldersAndFiles;
            }
            set { _containsSubFoldersAndFiles = value; }
        }

        /// <summary>
        /// 是否有子文件夹
        /// </summary>
        public bool IsHavaSubFolder()
        {
            bool bHaveSubFolder = false;
            // Returns true at the first child of type DataFolder and ignores other children, so a
            // folder holding only files, or no children, returns false. For example, children
            // [file, folder, file] return true at the second item.
            foreach (GwDataObject gw in this._childObjects)
            {
                if (gw.ObjectType == EnumObjectType.DataFolder)
                {
                    bHaveSubFolder = true;
                    break;
                }
            }

            return bHaveSubFolder;
        }

        #region  对象复制
        public override object Clone()
        {
            DataFolder dataFolder = new DataFolder();
            // The parent is copied as a reference, so the clone points at the same parent, but
            // this method does not add the clone to that parent.
            dataFolder.ParentObject = this.ParentObject;
            dataFolder.Name = this.Name;
            dataFolder.Description = this.Description;
            dataFolder.FolderNameRulerType = this.FolderNameRulerType;
            dataFolder.ContainsSubFoldersAndFiles = this.ContainsSubFoldersAndFiles;
            dataFolder.DataNameRuler = this.DataNameRuler;
            dataFolder.CheckObject = this.CheckObject;
            dataFolder.CheckObjectType = this.CheckObjectType;
            dataFolder.IsCheckObject = this.IsCheckObject;
            dataFolder.DataSourceLink = this.DataSourceLink;
            dataFolder.DataFormat = this.DataFormat;

            // Each child is cloned through its own Clone and passed to AddChild in list order, so
            // the subtree is copied rather than shared.
            foreach (GwDataObject childDo in this.ChildObjects)
            {
                dataFolder.AddChild(childDo.Clone() as GwDataObject);
            }

            return dataFolder;
        }
        #endregion
    }
}
