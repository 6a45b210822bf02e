/*
 * Wraps the modal query-builder dialog: set CheckClass, call DoModal, and read WhereClause after
 * an OK result. One form instance is created on first use and reinitialized with the class on
 * every call. Cancel or an exception leaves the previous WhereClause unchanged.
 */
using System;
using System.Windows.Forms;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using ESRI.ArcGIS.Geodatabase;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
    [Serializable()]
    /// <summary>
    /// 生成检查条件
    /// </summary>
    public class FilterExpression
    {
        /// <summary>
        /// Created on first DoModal and reused afterwards.
        /// </summary>
        private FormQueryBuilder m_frmQueryBuilder;

        //数据集类对象
        CheckClass m_CheckClass;

        private string m_WhereClause;

        public FilterExpression()
        {
        }

        /// <summary>
        /// 数据集类对象
        /// </summary>
        public CheckClass CheckClass
        {
            set { m_CheckClass = value; }
        }

        /// <summary>
        /// 条件语句
        /// </summary>
        public string WhereClause
        {
            get { return m_WhereClause; }
        }

        /// <summary>
        /// 打开数据库内容条件编辑器窗体
        /// </summary>
        public System.Windows.Forms.DialogResult DoModal()
        {
            try
            {
                if (m_frmQueryBuilder == null)
                {
                    m_frmQueryBuilder = new FormQueryBuilder();
                }

                // The modal flag is set before Init, so the form is configured for dialog use.
                m_frmQueryBuilder.m_IsModal = true;
                m_frmQueryBuilder.Init(m_CheckClass);
                if (m_frmQueryBuilder.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Only an OK result replaces the stored clause.
                    m_WhereClause = m_frmQueryBuilder.WhereClause;
                    return System.Windows.Forms.DialogResult.OK;
                }
                return System.Windows.Forms.DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return System.Windows.Forms.DialogResult.Cancel;
            }
        }
    }
}
