/*
 * Holds the designer's current working state: the scheme being edited, a data structure and a
 * GwDataObject. Each is a separate settable reference that starts as null, and setting one does
 * not change the others. The constructor fixes the application mode to DesignMode.
 */
using System.Windows.Forms;

namespace Valralia.ADF.GIS.CheckerCore
{
    public class CheckerDesigner
    {
        enumApplicationMode applicationMode;//应用程序模式
        CheckScheme currentScheme = null;//当前编辑方案
        CheckDataStruct currentDataStruct = null;//当前数据集
        GwDataObject currentGwDataObject = null;//当前检查对象

        public CheckerDesigner()
        {
            // ApplicationMode has no setter, so this value stays for the life of the object.
            applicationMode = enumApplicationMode.DesignMode;
        }
        #region 当前检查对象属性

        /// <summary>
        /// 当前检查应用程序模式
        /// </summary>
        public enumApplicationMode ApplicationMode
        {
            get { return applicationMode; }
        }

        /// <summary>
        /// 当前方案
        /// </summary>
        public CheckScheme CurrentScheme
        {
            get { return currentScheme; }
            set { currentScheme = value; }
        }

        /// <summary>
        /// 当前数据集
        /// </summary>
        public CheckDataStruct CurrentDataStruct
        {
            get { return currentDataStruct; }
            set { currentDataStruct = value; }
        }

        /// <summary>
        /// 当前Gw检查对象
        /// </summary>
        public GwDataObject CurrentGwDataObject
        {
            get { return currentGwDataObject; }
            set { currentGwDataObject = value; }
        }
        #endregion
    }
}
