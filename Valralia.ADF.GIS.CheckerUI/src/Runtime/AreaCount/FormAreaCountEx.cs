/*
 * Shows a two-row summary of basic farmland area per administrative region in a banded grid and
 * can export it to an Excel file. Init runs the area count when it has not been done yet, builds
 * the nested header bands, creates the string-typed backing table, and then fills it from the
 * GDAreaCountEx table in the current task's Access database. The fields _dtResult and gridViewData
 * link the steps: InitTitle must add the columns before InitData writes to them, and the export
 * reads the rows that InitData added. Export writes the grid to an .xls file, deletes one
 * worksheet row through Excel automation, and then offers to open the file.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;

using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.MIS.DB.Access;
using Valralia.ADF.MIS.DB.Public.Interface;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;

using Microsoft.Office.Interop.Excel;

namespace Valralia.ADF.GIS.CheckerUI.Runtime.AreaCount
{
    /// <summary>
    /// Non-resizable dialog that hosts the statistics grid; call Init after construction, because
    /// the constructor only lays out controls.
    /// </summary>
    public class FormAreaCountEx : XtraForm
    {
        private System.ComponentModel.IContainer components;
        private PanelControl panelControlBottom;
        private SimpleButton btnExport;
        private SimpleButton btnClose;
        private GridControl gridControlData;
        private AdvBandedGridView gridViewData;
        /// <summary>
        /// Each BandedGridColumn's FieldName matches a column name added in InitTitle and an alias
        /// in InitData's SQL, so the three lists must be renamed together.
        /// </summary>
        private BandedGridColumn RegionCode;
        private BandedGridColumn GHWB;
        private BandedGridColumn GHTB;
        private BandedGridColumn SJHDJBNT;
        private BandedGridColumn BLJBNT;
        private BandedGridColumn HRJBNTXJ;
        private BandedGridColumn HRJBNT25L;
        private BandedGridColumn HRJBNT25M;
        private BandedGridColumn HCJBNTXJ;
        private BandedGridColumn HCJBNTGDXJ;
        private BandedGridColumn HCJBNTGD15L;
        private BandedGridColumn HCJBNTGD1525;
        private BandedGridColumn HCJBNTGD25M;
        private BandedGridColumn HCJBNTJSYD;
        private BandedGridColumn HCJBNTQTYD;
        private GridBand gridBand1;
        /// <summary>
        /// Backing table for the grid, created in InitTitle, filled in InitData and checked by
        /// btnExport_Click; it stays empty when the query returns nothing.
        /// </summary>
        private System.Data.DataTable _dtResult;

        #region 初始化


        /// <summary>
        /// 释放所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on an explicit dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Hides the window after releasing components.
            this.Hide();
        }

        #region Component Designer generated code

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panelControlBottom = new DevExpress.XtraEditors.PanelControl();
            this.btnExport = new DevExpress.XtraEditors.SimpleButton();
            this.btnClose = new DevExpress.XtraEditors.SimpleButton();
            this.gridControlData = new DevExpress.XtraGrid.GridControl();
            this.gridViewData = new DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView();
            this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.RegionCode = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.GHWB = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.GHTB = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.SJHDJBNT = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.BLJBNT = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HRJBNTXJ = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HRJBNT25L = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HRJBNT25M = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTXJ = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTGDXJ = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTGD15L = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTGD1525 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTGD25M = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTJSYD = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.HCJBNTQTYD = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).BeginInit();
            this.panelControlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlData)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewData)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlBottom
            // 
            this.panelControlBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlBottom.Controls.Add(this.btnExport);
            this.panelControlBottom.Controls.Add(this.btnClose);
            this.panelControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlBottom.Location = new System.Drawing.Point(0, 505);
            this.panelControlBottom.Name = "panelControlBottom";
            this.panelControlBottom.Size = new System.Drawing.Size(1053, 35);
            this.panelControlBottom.TabIndex = 1;
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.Location = new System.Drawing.Point(881, 6);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(88, 23);
            this.btnExport.TabIndex = 0;
            this.btnExport.Text = "导出Excel(&E)";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(975, 6);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "关闭(&S)";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // gridControlData
            // 
            this.gridControlData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlData.Location = new System.Drawing.Point(0, 0);
            this.gridControlData.MainView = this.gridViewData;
            this.gridControlData.Name = "gridControlData";
            this.gridControlData.Size = new System.Drawing.Size(1053, 505);
            this.gridControlData.TabIndex = 2;
            this.gridControlData.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewData});
            // 
            // gridViewData
            // 
            this.gridViewData.Appearance.Row.Options.UseTextOptions = true;
            this.gridViewData.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridViewData.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand1});
            this.gridViewData.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] {
            this.RegionCode,
            this.GHWB,
            this.GHTB,
            this.SJHDJBNT,
            this.BLJBNT,
            this.HRJBNTXJ,
            this.HRJBNT25L,
            this.HRJBNT25M,
            this.HCJBNTXJ,
            this.HCJBNTGDXJ,
            this.HCJBNTGD15L,
            this.HCJBNTGD1525,
            this.HCJBNTGD25M,
            this.HCJBNTJSYD,
            this.HCJBNTQTYD});
            this.gridViewData.GridControl = this.gridControlData;
            this.gridViewData.Name = "gridViewData";
            this.gridViewData.OptionsBehavior.Editable = false;
            this.gridViewData.OptionsView.ShowColumnHeaders = false;
            this.gridViewData.OptionsView.ShowGroupPanel = false;
            // 
            // gridBand1
            // 
            this.gridBand1.Caption = "gridBand1";
            this.gridBand1.Name = "gridBand1";
            // 
            // RegionCode
            // 
            this.RegionCode.FieldName = "RegionCode";
            this.RegionCode.Name = "RegionCode";
            this.RegionCode.OptionsColumn.AllowEdit = false;
            this.RegionCode.Visible = true;
            this.RegionCode.Width = 70;
            // 
            // GHWB
            // 
            this.GHWB.FieldName = "GHWB";
            this.GHWB.Name = "GHWB";
            this.GHWB.OptionsColumn.AllowEdit = false;
            this.GHWB.Visible = true;
            this.GHWB.Width = 100;
            // 
            // GHTB
            // 
            this.GHTB.FieldName = "GHTB";
            this.GHTB.Name = "GHTB";
            this.GHTB.OptionsColumn.AllowEdit = false;
            this.GHTB.Visible = true;
            this.GHTB.Width = 100;
            // 
            // SJHDJBNT
            // 
            this.SJHDJBNT.FieldName = "SJHDJBNT";
            this.SJHDJBNT.Name = "SJHDJBNT";
            this.SJHDJBNT.OptionsColumn.AllowEdit = false;
            this.SJHDJBNT.Visible = true;
            this.SJHDJBNT.Width = 125;
            // 
            // BLJBNT
            // 
            this.BLJBNT.FieldName = "BLJBNT";
            this.BLJBNT.Name = "BLJBNT";
            this.BLJBNT.OptionsColumn.AllowEdit = false;
            this.BLJBNT.Visible = true;
            this.BLJBNT.Width = 95;
            // 
            // HRJBNTXJ
            // 
            this.HRJBNTXJ.FieldName = "HRJBNTXJ";
            this.HRJBNTXJ.Name = "HRJBNTXJ";
            this.HRJBNTXJ.OptionsColumn.AllowEdit = false;
            this.HRJBNTXJ.Visible = true;
            this.HRJBNTXJ.Width = 70;
            // 
            // HRJBNT25L
            // 
            this.HRJBNT25L.FieldName = "HRJBNT25L";
            this.HRJBNT25L.Name = "HRJBNT25L";
            this.HRJBNT25L.OptionsColumn.AllowEdit = false;
            this.HRJBNT25L.Visible = true;
            this.HRJBNT25L.Width = 152;
            // 
            // HRJBNT25M
            // 
            this.HRJBNT25M.FieldName = "HRJBNT25M";
            this.HRJBNT25M.Name = "HRJBNT25M";
            this.HRJBNT25M.OptionsColumn.AllowEdit = false;
            this.HRJBNT25M.Visible = true;
            this.HRJBNT25M.Width = 152;
            // 
            // HCJBNTXJ
            // 
            this.HCJBNTXJ.FieldName = "HCJBNTXJ";
            this.HCJBNTXJ.Name = "HCJBNTXJ";
            this.HCJBNTXJ.OptionsColumn.AllowEdit = false;
            this.HCJBNTXJ.Visible = true;
            this.HCJBNTXJ.Width = 80;
            // 
            // HCJBNTGDXJ
            // 
            this.HCJBNTGDXJ.FieldName = "HCJBNTGDXJ";
            this.HCJBNTGDXJ.Name = "HCJBNTGDXJ";
            this.HCJBNTGDXJ.OptionsColumn.AllowEdit = false;
            this.HCJBNTGDXJ.Visible = true;
            // 
            // HCJBNTGD15L
            // 
            this.HCJBNTGD15L.FieldName = "HCJBNTGD15L";
            this.HCJBNTGD15L.Name = "HCJBNTGD15L";
            this.HCJBNTGD15L.OptionsColumn.AllowEdit = false;
            this.HCJBNTGD15L.Visible = true;
            this.HCJBNTGD15L.Width = 86;
            // 
            // HCJBNTGD1525
            // 
            this.HCJBNTGD1525.FieldName = "HCJBNTGD1525";
            this.HCJBNTGD1525.Name = "HCJBNTGD1525";
            this.HCJBNTGD1525.OptionsColumn.AllowEdit = false;
            this.HCJBNTGD1525.Visible = true;
            this.HCJBNTGD1525.Width = 86;
            // 
            // HCJBNTGD25M
            // 
            this.HCJBNTGD25M.FieldName = "HCJBNTGD25M";
            this.HCJBNTGD25M.Name = "HCJBNTGD25M";
            this.HCJBNTGD25M.OptionsColumn.AllowEdit = false;
            this.HCJBNTGD25M.Visible = true;
            this.HCJBNTGD25M.Width = 86;
            // 
            // HCJBNTJSYD
            // 
            this.HCJBNTJSYD.FieldName = "HCJBNTJSYD";
            this.HCJBNTJSYD.Name = "HCJBNTJSYD";
            this.HCJBNTJSYD.OptionsColumn.AllowEdit = false;
            this.HCJBNTJSYD.Visible = true;
            this.HCJBNTJSYD.Width = 105;
            // 
            // HCJBNTQTYD
            // 
            this.HCJBNTQTYD.FieldName = "HCJBNTQTYD";
            this.HCJBNTQTYD.Name = "HCJBNTQTYD";
            this.HCJBNTQTYD.OptionsColumn.AllowEdit = false;
            this.HCJBNTQTYD.Visible = true;
            this.HCJBNTQTYD.Width = 105;
            // 
            // FormAreaCountEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1053, 540);
            this.Controls.Add(this.gridControlData);
            this.Controls.Add(this.panelControlBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAreaCountEx";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "基本农田划定情况统计（单位：公顷）";
            ((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).EndInit();
            this.panelControlBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlData)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewData)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion


        /// <summary>
        /// Builds only the designer layout; bands, columns of _dtResult and data come later from
        /// Init.
        /// </summary>
        public FormAreaCountEx()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs the count if needed, then builds headers and the table, then loads data;
        /// InitGridTitle and InitTitle run even when the count fails, so the empty headed grid is
        /// still shown with the failure message.
        /// </summary>
        public void Init()
        {
            try
            {
                bool bSuccess = true;
                // Skips the costly count when AreaCountEx reports that results already exist;
                // bSuccess stays true in that case.
                if (!AreaCountEx.CheckIsCount())
                {
                    ProgressBarUtil.StartProgressBar("正在执行统计....");
                    bSuccess = AreaCountEx.ExecAreaCount();
                    ProgressBarUtil.StopProgressBar();
                }

                this.InitGridTitle();
                this.InitTitle();
                if (!bSuccess)
                {
                    DevMessageUtil.ShowMessageDialog("统计失败，请重试!");
                }
                else
                {
                    this.InitData();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Stops the progress bar again so it closes even when ExecAreaCount throws before
                // its own StopProgressBar; exceptions themselves are swallowed by the empty catch.
                ProgressBarUtil.StopProgressBar();
            }
        }

        /// <summary>
        /// Replaces the designer's single band with the report's multi-level header and hangs each
        /// data column under its leaf band; the captions act as headers because column headers are
        /// hidden.
        /// </summary>
        private void InitGridTitle()
        {
            AdvBandedGridView advbandview = this.gridViewData;
            this.SetGridProperty(advbandview);
            // Removes the designer's gridBand1, so its columns must be reassigned below or they
            // would have no owner band.
            advbandview.Bands.Clear();
            // AdvBandedGridView　设置title
            GridBand bandgrid1 = advbandview.Bands.AddBand("行政区");

            // Each parent band spans its children; for example the 划出 group has four children, and
            // its 其中：耕地 child has four leaf bands of its own.
            GridBand bandgrid2 = advbandview.Bands.AddBand("土地利用总体规划确定的基本农田");
            GridBand band2grid1 = bandgrid2.Children.AddBand("规划文本");
            GridBand band2grid2 = bandgrid2.Children.AddBand("规划图斑");

            GridBand bandgrid3 = advbandview.Bands.AddBand("实际划定的基本农田");
            GridBand bandgrid4 = advbandview.Bands.AddBand("保留的基本农田");

            GridBand bandgrid5 = advbandview.Bands.AddBand("划入的基本农田");
            GridBand band5grid1 = bandgrid5.Children.AddBand("小计");
            GridBand band5grid2 = bandgrid5.Children.AddBand("其中：坡度25°以下的耕地");
            GridBand band5grid3 = bandgrid5.Children.AddBand("其中：坡度25°以上的耕地");

            GridBand bandgrid6 = advbandview.Bands.AddBand("划出的基本农田");
            GridBand band6grid1 = bandgrid6.Children.AddBand("小计");
            GridBand band6grid2 = bandgrid6.Children.AddBand("其中：耕地");
            GridBand band6grid2grid1 = band6grid2.Children.AddBand("小计");
            GridBand band6grid2grid2 = band6grid2.Children.AddBand("坡度15°以下");
            GridBand band6grid2grid3 = band6grid2.Children.AddBand("坡度15°-25°");
            GridBand band6grid2grid4 = band6grid2.Children.AddBand("坡度25°以上");
            GridBand band6grid3 = bandgrid6.Children.AddBand("其中：建设用地");
            GridBand band6grid4 = bandgrid6.Children.AddBand("其中：其他用地");

            //设置标头位置居中
            bandgrid1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            // Centres every band caption, including the parent bands above their child columns.
            bandgrid2.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band2grid1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band2grid2.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            bandgrid3.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            bandgrid4.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            bandgrid5.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band5grid1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band5grid2.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band5grid3.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            bandgrid6.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid2.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid2grid1.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid2grid2.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid2grid3.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid2grid4.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid3.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;
            band6grid4.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;

            //设置列的显示位置
            advbandview.Columns["RegionCode"].OwnerBand = bandgrid1;

            // Columns are looked up by FieldName, so each key here must match a designer column
            // name or the indexer yields no column.
            advbandview.Columns["GHWB"].OwnerBand = band2grid1;
            advbandview.Columns["GHTB"].OwnerBand = band2grid2;
            advbandview.Columns["SJHDJBNT"].OwnerBand = bandgrid3;
            advbandview.Columns["BLJBNT"].OwnerBand = bandgrid4;

            advbandview.Columns["HRJBNTXJ"].OwnerBand = band5grid1;
            advbandview.Columns["HRJBNT25L"].OwnerBand = band5grid2;
            advbandview.Columns["HRJBNT25M"].OwnerBand = band5grid3;

            advbandview.Columns["HCJBNTXJ"].OwnerBand = band6grid1;
            advbandview.Columns["HCJBNTGDXJ"].OwnerBand = band6grid2grid1;
            advbandview.Columns["HCJBNTGD15L"].OwnerBand = band6grid2grid2;
            advbandview.Columns["HCJBNTGD1525"].OwnerBand = band6grid2grid3;
            advbandview.Columns["HCJBNTGD25M"].OwnerBand = band6grid2grid4;
            advbandview.Columns["HCJBNTJSYD"].OwnerBand = band6grid3;
            advbandview.Columns["HCJBNTQTYD"].OwnerBand = band6grid4;
        }

        /// <summary>
        /// Adds fifteen string columns to _dtResult; because they are strings, the numbering row
        /// and the formatted values sit side by side. A second call on the same instance makes
        /// Columns.Add throw DuplicateNameException, which Init's catch absorbs.
        /// </summary>
        private void InitTitle()
        {
            if (_dtResult == null)
            {
                _dtResult = new System.Data.DataTable();
            }
            _dtResult.Columns.Add("RegionCode", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("GHWB", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("GHTB", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("SJHDJBNT", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("BLJBNT", System.Type.GetType("System.String"));

            _dtResult.Columns.Add("HRJBNTXJ", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HRJBNT25L", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HRJBNT25M", System.Type.GetType("System.String"));


            _dtResult.Columns.Add("HCJBNTXJ", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HCJBNTGDXJ", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HCJBNTGD15L", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HCJBNTGD1525", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HCJBNTGD25M", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HCJBNTJSYD", System.Type.GetType("System.String"));
            _dtResult.Columns.Add("HCJBNTQTYD", System.Type.GetType("System.String"));
        }

        /// <summary>
        /// 初始化属性表
        /// </summary>
        private void InitData()
        {
            try
            {
                if (_dtResult == null)
                {
                    return;
                }

                // Opens the Access database for the current task, where the count results are
                // stored.
                string sPath = ApplicationUtility.CurrentRuntime.CurrentTask.GetErrorPersonalGDB();
                IDBHelper idbhelper = new AccessDBHelper();
				idbhelper.DBPath = sPath;
                idbhelper.connect();
                // Groups by RegionCode and sums each area field; GHWB is always summed as the
                // constant 0 and is later shown as empty text.
                string sql = @"Select RegionCode,sum(0) as GHWB,sum(GHTB) as GHTB,sum(SJHDJBNT) as SJHDJBNT,sum(BLJBNT) as BLJBNT,
sum(HRJBNTXJ) as HRJBNTXJ,sum(HRJBNT25L) as HRJBNT25L,sum(HRJBNT25M) as HRJBNT25M,
sum(HCJBNTXJ) as HCJBNTXJ,sum(HCJBNTGDXJ) as HCJBNTGDXJ,sum(HCJBNTGD15L) as HCJBNTGD15L,sum(HCJBNTGD1525) as HCJBNTGD1525,sum(HCJBNTGD25M) as HCJBNTGD25M,
sum(HCJBNTJSYD) as HCJBNTJSYD,sum(HCJBNTQTYD)as HCJBNTQTYD from GDAreaCountEx group by RegionCode";
                System.Data.DataTable dt = idbhelper.DoQueryEx(sql);
                // On a null or empty result the method returns before binding, so _dtResult keeps
                // no rows and the export reports that there is no data.
                if (dt == null || dt.Rows.Count == 0)
                {
                    return;
                }
                // First grid row holds the column sequence numbers 1 to 15 beneath the band
                // headers.
                DataRow firstRow = _dtResult.NewRow();
                firstRow["RegionCode"] = "1";
                firstRow["GHWB"] = "2";
                firstRow["GHTB"] = "3";
                firstRow["SJHDJBNT"] = "4";
                firstRow["BLJBNT"] = "5";
                firstRow["HRJBNTXJ"] = "6";
                firstRow["HRJBNT25L"] = "7";
                firstRow["HRJBNT25M"] = "8";
                firstRow["HCJBNTXJ"] = "9";
                firstRow["HCJBNTGDXJ"] = "10";
                firstRow["HCJBNTGD15L"] = "11";
                firstRow["HCJBNTGD1525"] = "12";
                firstRow["HCJBNTGD25M"] = "13";
                firstRow["HCJBNTJSYD"] = "14";
                firstRow["HCJBNTQTYD"] = "15";
                _dtResult.Rows.Add(firstRow);

                // Only the first grouped row, dt.Rows[0], is copied; other regions in the result
                // are not shown.
                DataRow dr = _dtResult.NewRow();
                dr["RegionCode"] = dt.Rows[0]["RegionCode"].ToString();
                dr["GHWB"] = string.Empty;
                // Each sum is turned to text and passed, with 6, to Util.GetRangeDecimal, whose
                // result is stored as the cell text.
                dr["GHTB"] = Util.GetRangeDecimal(dt.Rows[0]["GHTB"].ToString(), 6);
                dr["SJHDJBNT"] = Util.GetRangeDecimal(dt.Rows[0]["SJHDJBNT"].ToString(), 6);
                dr["BLJBNT"] = Util.GetRangeDecimal(dt.Rows[0]["BLJBNT"].ToString(), 6);
                dr["HRJBNTXJ"] = Util.GetRangeDecimal(dt.Rows[0]["HRJBNTXJ"].ToString(), 6);
                dr["HRJBNT25L"] = Util.GetRangeDecimal(dt.Rows[0]["HRJBNT25L"].ToString(), 6);
                dr["HRJBNT25M"] = Util.GetRangeDecimal(dt.Rows[0]["HRJBNT25M"].ToString(), 6);
                dr["HCJBNTXJ"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTXJ"].ToString(), 6);
                dr["HCJBNTGDXJ"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTGDXJ"].ToString(), 6);
                dr["HCJBNTGD15L"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTGD15L"].ToString(), 6);
                dr["HCJBNTGD1525"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTGD1525"].ToString(), 6);
                dr["HCJBNTGD25M"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTGD25M"].ToString(), 6);
                dr["HCJBNTJSYD"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTJSYD"].ToString(), 6);
                dr["HCJBNTQTYD"] = Util.GetRangeDecimal(dt.Rows[0]["HCJBNTQTYD"].ToString(), 6);
                _dtResult.Rows.Add(dr);
            
                idbhelper.DisConnect();
                // The grid is bound only after both rows are in the table.
                this.gridControlData.DataSource = _dtResult;
                this.gridViewData.RefreshData();
            }
            catch (Exception e)
            {
                // Query and database failures are logged, and the grid stays unbound.
                LogHelper.Error.Append(e);
            }
            
        }


        /// <summary>
        /// 设置GridView的相关属性
        /// </summary>
        private void SetGridProperty(GridView view)
        {
            view.OptionsView.ShowColumnHeaders = false;
            view.OptionsView.ShowGroupPanel = false;

            view.OptionsView.EnableAppearanceEvenRow = false;//单数行能否接受格式
            view.OptionsView.EnableAppearanceOddRow = true;// 双数行能否接受

            view.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            view.OptionsCustomization.AllowColumnMoving = false;
            view.OptionsCustomization.AllowColumnResizing = false;
            view.OptionsCustomization.AllowGroup = false;
            view.OptionsCustomization.AllowFilter = false;
            view.OptionsCustomization.AllowSort = true;

            view.OptionsSelection.EnableAppearanceFocusedCell = true;
            // Sets the view to editable, overriding the designer's setting; each designer column
            // has AllowEdit false, so cells still refuse edits.
            view.OptionsBehavior.Editable = true;//能否编辑数据
        }

        #endregion

        /// <summary>
        /// Requires at least one row, has the user pick a folder, and writes a fixed file name
        /// there before post-processing and opening it.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            if (_dtResult == null || _dtResult.Rows.Count == 0)
            {
                DevMessageUtil.ShowMessageDialog("没有任何数据可以导出。");
                return;
            }

            using (FolderBrowserDialog dig = new FolderBrowserDialog())
            {
                dig.ShowNewFolderButton = true;
                if (dig.ShowDialog(this) == DialogResult.OK)
                {
                    // Joins the folder and file name with a backslash, so the file always lands
                    // directly in the chosen folder.
                    string sFileName = dig.SelectedPath + @"\基本农田划出地块耕地情况统计.xls";
                    this.gridViewData.ExportToXls(sFileName);
                    // Removes the fourth worksheet row from the exported file before offering to
                    // open it; this step must follow ExportToXls, since it reopens the saved file.
                    this.DelExcelRow(sFileName, 4);
                    this.OpenFile(sFileName);
                }
            }
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="fileName"></param>
        private void OpenFile(string fileName)
        {
            if (DevMessageUtil.ShowMsgYesNo("是否打开文件？") == DialogResult.No)
            {
                return;
            }
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = fileName;
                p.StartInfo.Verb = "Open";
                p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                p.Start();
            }
            catch (Exception exp)
            {
                // Matches the localized Windows "file not found" text, and then shows a message
                // only when the file really is absent; any other error is reported as a missing
                // program.
                if (exp.Message.Contains("系统找不到指定的文件"))
                {
                    if (!System.IO.File.Exists(fileName))
                    {
                        DevMessageUtil.ShowMessageDialog("系统找不到指定的文件。");
                    }
                }
                else
                {
                    DevMessageUtil.ShowMessageDialog("没有找到对应的程序打开此文件,请检查是否安装了相应的应用程序。");
                }
            }


        }

        /// <summary>
        /// Opens the workbook in a new Excel instance, deletes the given 1-based row on the first
        /// worksheet, and saves in place; an empty path does nothing.
        /// </summary>
        private void DelExcelRow(string fileFullName, int row)
        {
            if (string.IsNullOrEmpty(fileFullName))
            {
                return;
            }
            // Missing.Value fills each optional Workbooks.Open argument so that Excel uses its
            // defaults.
            object oMissing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.ApplicationClass();
            try
            {
                excel.DisplayAlerts = true;
                Workbook book = excel.Workbooks.Open(fileFullName,
                                                     oMissing, oMissing, oMissing, oMissing, oMissing,
                                                     oMissing, oMissing, oMissing, oMissing, oMissing,
                                                     oMissing, oMissing, oMissing, oMissing);
                Worksheet sheet1 = (Worksheet)book.Worksheets.get_Item(1);

                Range rowRange = (Range)sheet1.Rows.get_Item(row, Type.Missing);
                // The deletion is given XlInsertShiftDirection.xlShiftDown as its shift argument.
                rowRange.Delete(XlInsertShiftDirection.xlShiftDown);

                book.Save();
            }
            catch (Exception exp)
            {
                LogHelper.Error.Append(exp);
            }
            finally
            {
                // Quits Excel in finally, so the automation instance is told to exit after both
                // success and a logged failure.
                excel.Quit();
            }
        }

        /// <summary>
        /// Closes the dialog; no export or data state is kept.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
