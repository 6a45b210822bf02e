/*
 * Holds a named check catalog: a map scale, a data source, and an untyped child list that mixes
 * check classes, check datasets and check tables. Assigning DLGWorkspace, or a non-null
 * DataSource, pushes the workspace onto every child of those three kinds present at that moment,
 * so children added later keep whatever workspace they had. The string indexer looks up a check
 * class by name across the children and inside datasets. Clone builds a new instance over a
 * shallow copy of the child list and reassigns the source and workspace through the setters.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using System.Collections;
using System.Xml.Serialization;
using Valralia.ADF.GIS.Utility;

namespace Valralia.ADF.GIS.CheckerCore
{
    /// <summary>
    /// 检查数据库结构
    /// </summary>
    [Serializable]
    public class CheckDataStruct : ICloneable
    {
        public CheckDataStruct()
        {
            checkClassList = new List<CheckClass>();
            checkDatasetList = new List<CheckDataset>();
            // The child list starts empty, so InitDLGWorkspace and the indexer can iterate at
            // once; assigning null through ChildItems makes the indexer throw and InitDLGWorkspace
            // log the failure.
            childItems = new ArrayList();
        }
        private string name;
        /// <summary>
        /// 检查目录的名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private List<CheckClass> checkClassList;
        private List<CheckDataset> checkDatasetList;
        private ArrayList childItems;
        /// <summary>
        /// 字典子项
        /// </summary>
        public ArrayList ChildItems
        {
            get { return childItems; }
            set { childItems = value; }
        }

        /// <summary>
        /// Excluded from binary serialization, so a deserialized instance has no workspace until
        /// DataSource or DLGWorkspace is set again.
        /// </summary>
        [NonSerialized]
        private IWorkspace dlgWorkspace;

        /// <summary>
        /// DLG要素内存工作空间
        /// </summary>
        public IWorkspace DLGWorkspace
        {
            get { return dlgWorkspace; }
            set { dlgWorkspace = value; InitDLGWorkspace(); }
        }

        /// <summary>
        /// NonSerialized only affects binary serialization; XmlSerializer works from the public
        /// DataSource property, written under the element name DataSource.
        /// </summary>
        [NonSerialized]
        private DataLink dataSource;

        /// <summary>
        /// 数据源
        /// </summary>
        [XmlElement("DataSource")]
        public DataLink DataSource
        {
            get { return dataSource; }
            set 
            { 
                dataSource = value;
                // A null source only clears the field: the previous workspace stays in
                // dlgWorkspace and on the children.
                if (dataSource == null)
                {
                    return;
                }
                // The workspace is taken from the source's DLG data source and overwrites any
                // value assigned earlier through DLGWorkspace.
                dlgWorkspace = dataSource.DLGDataSource.Workspace; 
                InitDLGWorkspace();
            }
        }

        private enumMapScale scale;
        /// <summary>
        /// 比例尺
        /// </summary>
        public enumMapScale Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// 初始化DLG要素
        /// </summary>
        private void InitDLGWorkspace()
        {
            // Children are matched by runtime type and any other item is skipped; an exception is
            // logged, and children after the failing one are not updated.
            try
            {
                for (int i = 0; i < this.childItems.Count; i++)
                {
                    object childItem = childItems[i];
                    if (childItem is CheckClass)
                    {
                        ((CheckClass)childItem).Workspace = this.dlgWorkspace;
                    }
                    if (childItem is CheckDataset)
                    {
                        ((CheckDataset)childItem).Workspace = this.dlgWorkspace;
                    }
                    if (childItem is CheckTable)
                    {
                        ((CheckTable)childItem).Workspace = this.dlgWorkspace;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Valralia.ADF.MIS.Utility.Log.LogHelper.Error.Append(ex);
            }
        }

        public CheckClass this[string name]
        {
            get
            {
                CheckClass cc = null;
                CheckDataset cd = null;
                // Returns the first CheckClass with a matching Name. A CheckDataset is searched in
                // turn, and items after it are searched when it holds no match.
                for (int i = 0; i < this.childItems.Count; i++)
                {
                    object childItem = childItems[i];
                    if (childItem is CheckClass)
                    {
                        cc = childItem as CheckClass;
                        // Names are compared with string equality, so the match is exact and
                        // case-sensitive.
                        if (cc.Name == name)
                        {
                            return cc;
                        }
                    }
                    if (childItem is CheckDataset)
                    {
                        cd = childItem as CheckDataset;
                        cc = cd[name];
                        if (cc != null)
                        {
                            return cc;
                        }
                    }
                }

                return null;
            }
        }

        public override string ToString()
        {
            return name;
        }

        #region ICloneable 成员

        public object Clone()
        {
            CheckDataStruct result = new CheckDataStruct();
            // ArrayList.Clone is shallow, so the copy and the original share the same child
            // objects; this must come before the setters below so they reach the copied list.
            result.ChildItems = this.childItems.Clone() as ArrayList;
            result.DataSource = this.dataSource;
            // DataSource first sets the workspace from the source, then this line overwrites it
            // with the original's current workspace, so both instances end with the same workspace
            // even if it differs from the source's.
            result.DLGWorkspace = this.dlgWorkspace;
            result.Name = this.name;
            result.Scale = this.scale;
            return result;
        }

        #endregion
    }
}
