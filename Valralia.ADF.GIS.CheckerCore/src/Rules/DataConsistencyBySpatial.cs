/*
 * Topology rule that compares a distributed feature class with a submitted one. It exposes the
 * source and target class names, the source data container and a match tolerance as property-grid
 * parameters in the 参数 category. Parameter validation requires a container holding at least one
 * data source.
 */
using System;
using ESRI.ArcGIS.Geodatabase;
using System.ComponentModel;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.MIS.Utility.Log;
using Valralia.ADF.MIS.Utility.DBUtility;
using Valralia.ADF.MIS.Utility.Collections;

namespace Valralia.ADF.GIS.CheckerCore.Rules
{
   public class DataConsistencyBySpatial : SingleLayerTopologyRuleBase
    {
        #region 参数定义

        private string _srcFcName;
        private string _tarFcName;
        private double _tolerance = 0.001;//相对地图的比值
        private DataSourceContainer dsContainer;

        #endregion 参数定义
        public DataConsistencyBySpatial()
        {
            // name identifies the rule, while aliasName, helpString and category carry the text
            // shown to users.
            this.name = "DataConsistencyBySpatial";
            this.aliasName = "数据下发一致性检查";
            this.helpString = "检查下发数据与上交数据是否一致。";
            this.category = "图形检查规则";
        }

        #region Properties

        [Description("设置下发要素类名称")]
        [Category("参数")]
        [DisplayName("下发要素类名称")]
        public string SrcFcName
        {
            get { return _srcFcName; }
            set { _srcFcName = value; }
        }

        [Category("参数")]
        [Description("设置待查要素类名称")]
        [DisplayName("待查要素类名称")]
        public string TarFcName
        {
            get { return _tarFcName; }
            set { _tarFcName = value; }
        }

        [Category("参数")]
        [Description("设置下发数据源")]
        [DisplayName("下发数据源")]
        public DataSourceContainer DsContainer
        {
            get { return dsContainer; }
            set { dsContainer = value; }
        }

        [Category("参数")]
        [Description("设置相对地图单位的匹配容差,默认0.001米")]
        [DisplayName("相对容差设置")]
        public double Tolerance
        {
            get { return _tolerance; }
            set
            {
                // Zero or negative input is not stored; it resets the tolerance to the 0.001
                // default, so the property never holds a non-positive value.
                if (value > 0)
                {
                    _tolerance = value;
                }
                else
                {
                    _tolerance = 0.001;
                }
            }
        }

        #endregion

        /// <summary>
        /// 参数有效性检查
        /// </summary>
        /// <returns>有效性</returns>
        public override bool CheckParaValid()
        {
            if (!base.CheckParaValid())
            {
                return false;
            }

            // Runs only after the base rule's checks pass, and fails on a missing container or one
            // whose DataSources collection is empty.
            if (dsContainer == null || dsContainer.DataSources.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行检查
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            try
            {
                return true;
            }
             catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return false;
            }
        }
    }
}
