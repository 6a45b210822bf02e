/*
 * Models a tree of checked files and folders: each node holds a name, a full path, a valid-file
 * type and description, and a parent link, and folder nodes add a list of children.
 */
using System.Collections.Generic;

namespace Valralia.ADF.GIS.CheckerUI
{
    abstract class ValidFileSystem
    {
        // 文件夹名
        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        // 全路径
        private string fullpath = string.Empty;
        public string FullPath
        {
            get { return fullpath; }
            set { fullpath = value; }
        }
        private string vailidFileDesc = string.Empty;
        /// <summary>
        /// 有效文件类型
        /// </summary>
        internal EnumVailidFileType VailidFileType
        {
            get { return vailidFileType; }
            set { vailidFileType = value; }
        }
        /// <summary>
        /// Stays Unknown until a caller assigns a type.
        /// </summary>
        private EnumVailidFileType vailidFileType = EnumVailidFileType.Unknown;
        /// <summary>
        /// 有效文件描述
        /// </summary>
        public string VailidFileDesc
        {
            get { return vailidFileDesc; }
            set { vailidFileDesc = value; }
        }
        // 父节点
        private ValidDirNode parentNode;
        /// <summary>
        /// Setting this does not add the node to the parent's ChildNodes, so both links must be set
        /// separately.
        /// </summary>
        public ValidDirNode ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        /// <summary>
        /// Returns only the name, so text displays of a node show no path.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

    }

    // 文件节点
    class ValidFileNode : ValidFileSystem
    {
    }
    // 文件夹
    class ValidDirNode : ValidFileSystem
    {
        // 子节点
        private List<ValidFileSystem> pValidFileSystem = new List<ValidFileSystem>();
        /// <summary>
        /// Starts as an empty list, but the setter replaces the whole list and accepts null.
        /// </summary>
        public List<ValidFileSystem> ChildNodes
        {
            get { return pValidFileSystem; }
            set { pValidFileSystem = value; }
        }
    }
}
