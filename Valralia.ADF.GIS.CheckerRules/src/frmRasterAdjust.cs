/*
 * Collects control-point pairs for georeferencing a raster and hands them to a raster-adjust
 * helper. Picking puts one tool on each of two map previews in a host checker control. A click on
 * the check map sets a pair's raster point, a click on the target map sets its map point, and a
 * shared in-progress pair joins the two clicks. Changes to the pair list are followed by a rebuild
 * of a string-only DataTable bound to the grid, which can also be saved to or loaded from a
 * tab-separated text file. Init must run before picking or adjusting, since the handlers read the
 * host control it stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF.BaseClasses;
using Valralia.ADF.GIS.CheckerRules;
using Valralia.ADF.MIS.Core.Public.util;
using Valralia.ADF.MIS.Utility.Core;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.GIS.AeControls;
using Valralia.ADF.MIS.Core.Public.interfaces;
using ESRI.ArcGIS.Controls;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.AeControls.Controls;
namespace Valralia.ADF.GIS.CheckerRules
{
	public class frmRasterAdjust : XtraForm
	{
        /// <summary>
        /// One control-point pair: SourcePoint comes from the check map and DescPoint from the
        /// target map. Either may be null while the pair is being picked. No Equals override is
        /// declared, so list lookups compare by reference.
        /// </summary>
        private class AdjustPointPair{
            public IPoint SourcePoint;
            public IPoint DescPoint;
        }
        #region 字符常量

        /// <summary>
        /// Column names shared by the DataTable built in InitErrorTable and the FieldName of each
        /// grid column in InitializeComponent; renaming one without the other leaves a grid column
        /// empty.
        /// </summary>
        private const string CON_F_ID = "F_ID";
        private const string CON_F_RasterX = "F_RasterX";
        private const string CON_F_RasterY = "F_RasterY";
        private const string CON_F_MapX = "F_MapX";
        private const string CON_F_MapY = "F_MapY";

        #endregion
        /// <summary>
        /// Rebuilt from pAdjustPointPairs on each refresh; SaveToFile reads its rows, not the list.
        /// </summary>
        private DataTable dt=new DataTable();

        private UCVectorRasterChecker _UCVRConsistencyCheck;
        private IRasterLayer _CurrentRastlayer;
        /// <summary>
        /// Created on the first pick click and kept; there is one tool per map, so each map reports
        /// its own side of a pair.
        /// </summary>
        private RasterAdjustTool checkMapAdjustTool;
        private RasterAdjustTool targetMapAdjustTool;
        /// <summary>
        /// Set here after a successful adjustment and checked before any further run; the public
        /// property can also set it.
        /// </summary>
        private bool _hasDoRasterAdjust = false;

        public bool HasDoRasterAdjust
        {
            get { return _hasDoRasterAdjust; }
            set { _hasDoRasterAdjust = value; }
        }

        /// <summary>
        /// Ordered list of pairs; grid row N shows the pair at index N-1, and this order is the
        /// order in which pairs reach the helper.
        /// </summary>
        List<AdjustPointPair> pAdjustPointPairs = new List<AdjustPointPair>();

 
        /// <summary>
        /// Binds the form to the host control and raster layer, points the helper's hook at the
        /// check map and sets the raster as its layer, then starts an empty table and pair list. An
        /// error is only shown in a message box, leaving the form partly set up.
        /// </summary>
        public void Init(UCVectorRasterChecker  pUCVRConsistencyCheck, IRasterLayer pRastlayer)
        {
            try
            {
                
                this._CurrentRastlayer = pRastlayer;
          
                this._UCVRConsistencyCheck = pUCVRConsistencyCheck;

                IHookHelper hookHelper = new HookHelperClass();
                hookHelper.Hook = _UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap.Object;

                RasterAdjustHelper.Init();
                RasterAdjustHelper.m_RasterAdjustHelper.m_HookHelper=hookHelper;
                RasterAdjustHelper.m_RasterAdjustHelper.m_OperatorLayer = pRastlayer;

                RasterAdjustHelper.OnAddPoints += new RasterAdjustHelper.OnAddPointsHandler(RasterAdjustHelper_OnAddPoints);

                InitErrorTable(ref this.dt);
                pAdjustPointPairs.Clear();

                RefreshDataView();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void RasterAdjustHelper_OnAddPoints(IPoint @from, IPoint to)
        {
        }

        private void frmRasterAdjust_SourceAdjustPoint(IPoint pPoint)
        {
            if (TempAjustPointPair == null)
            {
                TempAjustPointPair = new AdjustPointPair();
            }

            TempAjustPointPair.SourcePoint = pPoint;

            if (!pAdjustPointPairs.Contains(TempAjustPointPair))
            {
                pAdjustPointPairs.Add(TempAjustPointPair);
            }
            if (TempAjustPointPair.DescPoint != null && TempAjustPointPair.SourcePoint != null)
                TempAjustPointPair = null;

            RefreshDataView();
        }

        private void frmRasterAdjust_DestAdjustPoint(IPoint pPoint)
        {
            if (TempAjustPointPair == null)
            {
                TempAjustPointPair = new AdjustPointPair();
            }

            TempAjustPointPair.DescPoint = pPoint;

            if (!pAdjustPointPairs.Contains(TempAjustPointPair))
            {
                pAdjustPointPairs.Add(TempAjustPointPair);
            }
            if (TempAjustPointPair.DescPoint != null && TempAjustPointPair.SourcePoint != null)
                TempAjustPointPair = null;

            RefreshDataView();
        }

        #region Windows Form Designer generated code
      


		private System.ComponentModel.IContainer components;
        private DevExpress.XtraGrid.GridControl grdErrors;
        private DevExpress.XtraGrid.Views.Grid.GridView grwErrors;
        private DevExpress.XtraGrid.Columns.GridColumn colID;
        private DevExpress.XtraGrid.Columns.GridColumn colRasterX;
        private DevExpress.XtraGrid.Columns.GridColumn colRasterY;
        private DevExpress.XtraGrid.Columns.GridColumn colMapX;
        private DevExpress.XtraGrid.Columns.GridColumn colMapY;
        private RepositoryItemComboBox repErrorItem;
        private RepositoryItemComboBox repErrorLevel;
        private RepositoryItemMRUEdit repositoryItemMRUEdit1;
        private RepositoryItemComboBox repErrorCode;
        private RepositoryItemMemoExEdit repErrorDescEdit;
        private RepositoryItemLookUpEdit repLookUpEdit;
        private RepositoryItemComboBox repErrorConfirm;
        private RepositoryItemHyperLinkEdit repDrawError;
        private GroupControl groupControl1;
        private SimpleButton simpleButton1;
        private SimpleButton btnRasterAdjust;
        private SimpleButton btnCancle;
        private System.Windows.Forms.ImageList imlMain;
        private SimpleButton simpleButton2;
        private SimpleButton btnLoad;
        private SimpleButton btnSave;
        private SimpleButton btnClear;
        // 单例模式
        public static frmRasterAdjust _frmRasterAdjust;


        /// <summary>
        /// Returns the cached form, creating it on first use; after Dispose resets the static
        /// field, the next call builds a new one. Init still has to be called on the returned form.
        /// </summary>
        public static frmRasterAdjust getSingleForm(UCVectorRasterChecker pUCVRConsistencyCheck)
        {
            if (_frmRasterAdjust == null)
                _frmRasterAdjust = new frmRasterAdjust();
            return _frmRasterAdjust;
        }


        public frmRasterAdjust()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }
        /// <summary>
        /// 刷新配准点列表
        /// </summary>
        private void RefreshDataView()
        {
            // Clears rows without touching the columns, so the table must already have its columns
            // from InitErrorTable.
            dt.Clear();
            // IDs are rebuilt 1..n on each refresh, so after deleting row 2 of 3 the former third
            // pair shows ID 2.
            int index = 1;
            DataRow newrow;
            foreach (var pAdjustPointPair in pAdjustPointPairs)
            {
                //新建一行
                newrow = dt.NewRow();
                newrow[CON_F_ID] = index.ToString();
                // A half-picked pair shows empty strings for its missing side, e.g. a pair with
                // only a source point shows raster X/Y and blank map X/Y.
                newrow[CON_F_RasterX] = pAdjustPointPair.SourcePoint==null?"":pAdjustPointPair.SourcePoint.X.ToString();
                newrow[CON_F_RasterY] = pAdjustPointPair.SourcePoint == null ? "" : pAdjustPointPair.SourcePoint.Y.ToString();
                newrow[CON_F_MapX] = pAdjustPointPair.DescPoint == null ? "" : pAdjustPointPair.DescPoint.X.ToString();
                newrow[CON_F_MapY] = pAdjustPointPair.DescPoint == null ? "" : pAdjustPointPair.DescPoint.Y.ToString();


                //末尾加一行
                dt.Rows.Add(newrow);
                index++;
            }
            // Rebinding is needed because InitErrorTable may have replaced dt with a new table
            // object.
            this.grdErrors.DataSource = dt;
            
        }

        //初始化错误表格
        private void InitErrorTable(ref System.Data.DataTable errTable)
        {
            try
            {
                // Replaces the dt field with a new empty table of five string columns; the
                // previous table stays bound to the grid until RefreshDataView rebinds it.
                dt = new DataTable();
                dt.Columns.Add(new System.Data.DataColumn(CON_F_ID,System.Type.GetType("System.String")));
                dt.Columns.Add(new System.Data.DataColumn(CON_F_RasterX, System.Type.GetType("System.String")));
                dt.Columns.Add(new System.Data.DataColumn(CON_F_RasterY, System.Type.GetType("System.String")));
                dt.Columns.Add(new System.Data.DataColumn(CON_F_MapX, System.Type.GetType("System.String")));
                dt.Columns.Add(new System.Data.DataColumn(CON_F_MapY, System.Type.GetType("System.String")));
            }
            catch(System.Exception)
            {
                
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        ///  拾取配准点
        /// </summary> 
        private void simpleButton2_Click(object sender, System.EventArgs e)
        {
           
                // Tools are created once and kept, so repeated clicks reuse the same tools and
                // their single event subscription.
                if (checkMapAdjustTool == null)
                {
                    checkMapAdjustTool = new RasterAdjustTool();
                    //设置图层控件

                    checkMapAdjustTool.OnCreate(_UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap.Object);
                    checkMapAdjustTool.OnSetAdjustPoint += new RasterAdjustTool.SetAdjustPointHandle(checkMapAdjustTool_OnSetAdjustPoint);
                }

                if (targetMapAdjustTool == null)
                {
                    targetMapAdjustTool = new RasterAdjustTool();
                    //设置图层控件

                    targetMapAdjustTool.OnCreate(_UCVRConsistencyCheck.ucTarMap.UCMapPreview.MapControl.MainMap.Object);
                    targetMapAdjustTool.OnSetAdjustPoint += new RasterAdjustTool.SetAdjustPointHandle(targetMapAdjustTool_OnSetAdjustPoint);
                }

                // Both maps get their tool at once, so the user can click either map first; the
                // pairing handlers accept either order.
                _UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap.CurrentTool = checkMapAdjustTool;
                _UCVRConsistencyCheck.ucTarMap.UCMapPreview.MapControl.MainMap.CurrentTool = targetMapAdjustTool;
        }

        /// <summary>
        /// Fills the destination side of the in-progress pair. Trace: a check-map click creates
        /// pair P with SourcePoint, adds P to the list and keeps it pending; this target-map click
        /// sets P.DescPoint, sees both sides set and clears the pending pair, so the next click
        /// starts a new one. Two target clicks in a row overwrite the same pair's DescPoint.
        /// </summary>
        private void targetMapAdjustTool_OnSetAdjustPoint(IPoint pPoint)
        {
            if (TempAjustPointPair == null)
            {
                TempAjustPointPair = new AdjustPointPair();
            }

            TempAjustPointPair.DescPoint = pPoint;

            // The pending pair is added on its first click so the grid shows the half-filled row
            // at once; the check keeps the second click from adding it again.
            if (!pAdjustPointPairs.Contains(TempAjustPointPair))
            {
                pAdjustPointPairs.Add(TempAjustPointPair);
            }

            if (TempAjustPointPair.DescPoint != null && TempAjustPointPair.SourcePoint != null)
                TempAjustPointPair = null;
                
            RefreshDataView();
        }

        /// <summary>
        /// The pair whose other side has not been picked yet, or null when none is pending. Shared
        /// by both map handlers and reset by LoadFormFile.
        /// </summary>
        private AdjustPointPair TempAjustPointPair = null;
        /// <summary>
        /// Mirror of the target handler for the source side; the same pending pair links the two
        /// clicks whichever map is clicked first.
        /// </summary>
        private void checkMapAdjustTool_OnSetAdjustPoint(IPoint pPoint)
        {
            if (TempAjustPointPair == null)
            {
                TempAjustPointPair = new AdjustPointPair();
            }

            TempAjustPointPair.SourcePoint = pPoint;
            
            if (!pAdjustPointPairs.Contains(TempAjustPointPair))
            {
                pAdjustPointPairs.Add(TempAjustPointPair);
            }
            if (TempAjustPointPair.DescPoint != null && TempAjustPointPair.SourcePoint != null)
                TempAjustPointPair = null;
            
            RefreshDataView();
        }

        /// <summary>
        ///  退出
        /// </summary>
        private void btnCancle_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs the adjustment once. It checks the run flag, requires at least two pairs and no
        /// half-filled pair, then passes every pair to the helper in list order, adjusts and saves.
        /// The check map is then zoomed to the raster's extent and left with the raster as its only
        /// layer, and the host switches its buttons to the adjusted state.
        /// </summary>
        private void btnRasterAdjust_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (_hasDoRasterAdjust)
                {
                    GUIUtil.ShowMessageDialog("已经执行过配准");
                    return;

                }
                if (pAdjustPointPairs.Count < 2)
                {
                    GUIUtil.ShowMessageDialog("配准点不足，无法配准"); ;
                    return;
                }

                foreach (var item in pAdjustPointPairs)
                {
                    if (item.DescPoint == null || item.SourcePoint == null)
                    {
                        GUIUtil.ShowMessageDialog("配准点不完全，无法配准"); ;
                        return;
                    }
                }

                foreach (var item in pAdjustPointPairs)
                {
                  // Pairs accumulate in the helper; if a later step throws, the catch clears them
                  // so a retry does not add them twice.
                  RasterAdjustHelper.m_RasterAdjustHelper.AddPointPair(item.SourcePoint, item.DescPoint);

                }

                RasterAdjustHelper.m_RasterAdjustHelper.Adjust();
                RasterAdjustHelper.m_RasterAdjustHelper.Save();

                this._UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap
                    .Extent = (this._CurrentRastlayer as IGeoDataset).Extent;
                this._UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap
                    .Refresh();
                _UCVRConsistencyCheck.ucCheckMap.UCMapPreview.Map.ClearLayers();

                _UCVRConsistencyCheck.ucCheckMap.UCMapPreview.Map.AddLayer (_CurrentRastlayer);

                _UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap
                    .Refresh();


                _hasDoRasterAdjust = true;

                if (_hasDoRasterAdjust)
                {
                    _UCVRConsistencyCheck.SetButtonEnable(enumBtnEnableState.HasRasterAdjust);
                }
            }
            catch (Exception ex)
            {
                // Resets only the helper's pairs; the form's own list stays, so the user can fix
                // points and run again.
                RasterAdjustHelper.m_RasterAdjustHelper.Clear();
                MessageBox.Show(ex.Message);
            }
           
        }
      
        /// <summary>
        /// Deletes the pair at the focused grid row, which matches the list index because rows are
        /// built in list order. With no row focused the handle is negative, RemoveAt throws and the
        /// catch ignores it.
        /// </summary>
        private void simpleButton1_Click(object sender, System.EventArgs e)
        {
            try
            {
                int FocusedRowHandle = this.grwErrors.FocusedRowHandle;
                pAdjustPointPairs.RemoveAt(FocusedRowHandle);
                RefreshDataView();
            }
            catch (System.Exception)
            {
                
                
            }

         
        }
        /// <summary>
        /// Writes one line per table row with columns 1 to 4 (raster X, raster Y, map X, map Y)
        /// joined by tabs; the ID column is not written. A pair with source (10.5, 20) and
        /// destination (500100, 3200000) becomes "10.5\t20\t500100\t3200000". Numbers are written
        /// with the current culture's ToString.
        /// </summary>
        private void SaveToFile()
        {
            if (dt != null)
            {
                SaveFileDialog pDialog = new SaveFileDialog();
                pDialog.Filter = "(*.txt)|*.txt";
                pDialog.Title = "保存坐标文件";
                pDialog.RestoreDirectory = true;
                pDialog.DefaultExt = ".txt";
                if (pDialog.ShowDialog() == DialogResult.OK)
                {
                    StreamWriter sw = new StreamWriter(pDialog.FileName, false);
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A half-picked pair writes empty fields; reading such a line back raises
                        // a FormatException in LoadFormFile, which keeps the old list.
                        string s = dr[1].ToString() + "\t" + dr[2].ToString() + "\t" + dr[3].ToString() + "\t" + dr[4].ToString();
                        sw.WriteLine(s);
                    }
                    sw.Close();
                }
                
            }
        }

        /// <summary>
        /// Reads a file in the SaveToFile format. Each line is split on tabs; only lines with
        /// exactly four fields become pairs, and other lines are skipped. Parsed pairs go to a
        /// separate list and replace the current pairs only after the whole file parses, so a bad
        /// number leaves the old pairs in place.
        /// </summary>
        private void LoadFormFile()
        {
            // Starts a fresh table so that the refresh that follows binds a new table object.
            InitErrorTable(ref this.dt);

            OpenFileDialog pDialog = new OpenFileDialog();
            pDialog.Filter = "(*.txt)|*.txt";
            pDialog.Title = "导入坐标文件";
            if (pDialog.ShowDialog() == DialogResult.OK)
            {
                FileStream fs = null;
                StreamReader sw = null;
                try
                {
                    fs = new FileStream(pDialog.FileName, FileMode.Open);
                    sw = new StreamReader(fs);

                    string tempLine = sw.ReadLine();

                    // The existing list is replaced only after the whole file has been parsed.
                    List<AdjustPointPair> loadedPairs = new List<AdjustPointPair>();

                    while (tempLine != null)
                    {
                        string[] tempValue = tempLine.Split('\t');
                        if (tempValue.Length == 4)
                        {
                            AdjustPointPair loadedPair = new AdjustPointPair();
                            IPoint sourcePoint = new PointClass();
                            sourcePoint.PutCoords(Convert.ToDouble(tempValue[0]), Convert.ToDouble(tempValue[1]));
                            IPoint descPoint = new PointClass();
                            descPoint.PutCoords(Convert.ToDouble(tempValue[2]), Convert.ToDouble(tempValue[3]));

                            loadedPair.SourcePoint = sourcePoint;
                            loadedPair.DescPoint = descPoint;
                            loadedPairs.Add(loadedPair);
                        }
                        tempLine = sw.ReadLine();

                    }

                    sw.Close();

                    pAdjustPointPairs.Clear();
                    pAdjustPointPairs.AddRange(loadedPairs);
                    // Any pending half-picked pair is dropped, so the next click starts a new pair
                    // instead of completing one that is no longer in the list.
                    TempAjustPointPair = null;
                    this.RefreshDataView();
                }
                catch (IOException ex)
                {
                    TraceHandler.AddErrorMsg(ex);
                }
                catch (FormatException ex)
                {
                    // On a parse error the old list is shown again in the new table built at the
                    // start.
                    sw.Close();
                    TraceHandler.AddErrorMsg(ex);
                    MessageBox.Show(ex.Message);
                    this.RefreshDataView();
                }

            }
        }


      
       
        /// <summary>
        /// Clears the current tool on both maps so later map clicks no longer send points into this
        /// form.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            _UCVRConsistencyCheck.ucCheckMap.UCMapPreview.MapControl.MainMap
            .CurrentTool = null;
            _UCVRConsistencyCheck.ucTarMap.UCMapPreview.MapControl.MainMap
            .CurrentTool = null;
        }
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            SaveToFile();
        }

        private void btnLoad_Click(object sender, System.EventArgs e)
        {
            LoadFormFile();
        }

        /// <summary>
        /// Asks the current task to clear its raster adjust file and has the host reload the
        /// raster; errors are ignored. The designer hides this button.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            try
            {
                ApplicationUtility.CurrentRuntime.CurrentTask.ClearRasterAdjustFile();
                this._UCVRConsistencyCheck.InitRasterFile();
            }
            catch
            {
            }
        }
        #endregion

        #region Dispose
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
            // Clearing the static instance lets getSingleForm create a new form after this one is
            // disposed.
            _frmRasterAdjust = null;
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. The five read-only grid columns bind by FieldName to the CON_
		/// constants. The load, save and delete buttons beside the grid and the pick, adjust, clear
		/// and close buttons below it are wired to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRasterAdjust));
            this.grdErrors = new DevExpress.XtraGrid.GridControl();
            this.grwErrors = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRasterX = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRasterY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMapX = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMapY = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repErrorItem = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repErrorLevel = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemMRUEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMRUEdit();
            this.repErrorCode = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repErrorDescEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
            this.repLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.repErrorConfirm = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repDrawError = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.btnLoad = new DevExpress.XtraEditors.SimpleButton();
            this.imlMain = new System.Windows.Forms.ImageList(this.components);
            this.btnSave = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.btnRasterAdjust = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancle = new DevExpress.XtraEditors.SimpleButton();
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.grdErrors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grwErrors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMRUEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorDescEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repLookUpEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorConfirm)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repDrawError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grdErrors
            // 
            this.grdErrors.Location = new System.Drawing.Point(7, 24);
            this.grdErrors.MainView = this.grwErrors;
            this.grdErrors.Name = "grdErrors";
            this.grdErrors.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repErrorItem,
            this.repErrorLevel,
            this.repositoryItemMRUEdit1,
            this.repErrorCode,
            this.repErrorDescEdit,
            this.repLookUpEdit,
            this.repErrorConfirm,
            this.repDrawError});
            this.grdErrors.Size = new System.Drawing.Size(442, 161);
            this.grdErrors.TabIndex = 2;
            this.grdErrors.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.grwErrors});
            // 
            // grwErrors
            // 
            this.grwErrors.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colID,
            this.colRasterX,
            this.colRasterY,
            this.colMapX,
            this.colMapY});
            this.grwErrors.GridControl = this.grdErrors;
            this.grwErrors.Name = "grwErrors";
            this.grwErrors.OptionsView.ShowGroupPanel = false;
            // 
            // colID
            // 
            this.colID.Caption = "编码";
            this.colID.FieldName = "F_ID";
            this.colID.Name = "colID";
            this.colID.OptionsColumn.AllowEdit = false;
            this.colID.Visible = true;
            this.colID.VisibleIndex = 0;
            this.colID.Width = 52;
            // 
            // colRasterX
            // 
            this.colRasterX.Caption = "影像X";
            this.colRasterX.FieldName = "F_RasterX";
            this.colRasterX.Name = "colRasterX";
            this.colRasterX.OptionsColumn.AllowEdit = false;
            this.colRasterX.Visible = true;
            this.colRasterX.VisibleIndex = 1;
            this.colRasterX.Width = 87;
            // 
            // colRasterY
            // 
            this.colRasterY.Caption = "影像Y";
            this.colRasterY.FieldName = "F_RasterY";
            this.colRasterY.Name = "colRasterY";
            this.colRasterY.OptionsColumn.AllowEdit = false;
            this.colRasterY.Visible = true;
            this.colRasterY.VisibleIndex = 2;
            this.colRasterY.Width = 90;
            // 
            // colMapX
            // 
            this.colMapX.Caption = "地图X";
            this.colMapX.FieldName = "F_MapX";
            this.colMapX.Name = "colMapX";
            this.colMapX.OptionsColumn.AllowEdit = false;
            this.colMapX.Visible = true;
            this.colMapX.VisibleIndex = 3;
            this.colMapX.Width = 92;
            // 
            // colMapY
            // 
            this.colMapY.Caption = "地图Y";
            this.colMapY.FieldName = "F_MapY";
            this.colMapY.Name = "colMapY";
            this.colMapY.OptionsColumn.AllowEdit = false;
            this.colMapY.Visible = true;
            this.colMapY.VisibleIndex = 4;
            this.colMapY.Width = 101;
            // 
            // repErrorItem
            // 
            this.repErrorItem.AutoHeight = false;
            this.repErrorItem.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repErrorItem.Name = "repErrorItem";
            this.repErrorItem.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repErrorLevel
            // 
            this.repErrorLevel.AutoHeight = false;
            this.repErrorLevel.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repErrorLevel.Name = "repErrorLevel";
            this.repErrorLevel.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repositoryItemMRUEdit1
            // 
            this.repositoryItemMRUEdit1.AutoHeight = false;
            this.repositoryItemMRUEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemMRUEdit1.Name = "repositoryItemMRUEdit1";
            // 
            // repErrorCode
            // 
            this.repErrorCode.AutoHeight = false;
            this.repErrorCode.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repErrorCode.Name = "repErrorCode";
            this.repErrorCode.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repErrorDescEdit
            // 
            this.repErrorDescEdit.AutoHeight = false;
            this.repErrorDescEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repErrorDescEdit.Name = "repErrorDescEdit";
            // 
            // repLookUpEdit
            // 
            this.repLookUpEdit.AutoHeight = false;
            this.repLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repLookUpEdit.Name = "repLookUpEdit";
            // 
            // repErrorConfirm
            // 
            this.repErrorConfirm.AutoHeight = false;
            this.repErrorConfirm.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repErrorConfirm.Name = "repErrorConfirm";
            this.repErrorConfirm.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repDrawError
            // 
            this.repDrawError.AutoHeight = false;
            this.repDrawError.Caption = "绘制错误范围";
            this.repDrawError.Name = "repDrawError";
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.btnLoad);
            this.groupControl1.Controls.Add(this.btnSave);
            this.groupControl1.Controls.Add(this.simpleButton1);
            this.groupControl1.Controls.Add(this.grdErrors);
            this.groupControl1.Location = new System.Drawing.Point(4, 2);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(492, 190);
            this.groupControl1.TabIndex = 3;
            this.groupControl1.Text = "配准点列表";
            // 
            // btnLoad
            // 
            this.btnLoad.ImageIndex = 120;
            this.btnLoad.ImageList = this.imlMain;
            this.btnLoad.Location = new System.Drawing.Point(455, 92);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(32, 28);
            this.btnLoad.TabIndex = 5;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // imlMain
            // 
            this.imlMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlMain.ImageStream")));
            this.imlMain.TransparentColor = System.Drawing.SystemColors.ActiveBorder;
            this.imlMain.Images.SetKeyName(0, "");
            this.imlMain.Images.SetKeyName(1, "");
            this.imlMain.Images.SetKeyName(2, "");
            this.imlMain.Images.SetKeyName(3, "");
            this.imlMain.Images.SetKeyName(4, "");
            this.imlMain.Images.SetKeyName(5, "");
            this.imlMain.Images.SetKeyName(6, "");
            this.imlMain.Images.SetKeyName(7, "");
            this.imlMain.Images.SetKeyName(8, "");
            this.imlMain.Images.SetKeyName(9, "");
            this.imlMain.Images.SetKeyName(10, "");
            this.imlMain.Images.SetKeyName(11, "");
            this.imlMain.Images.SetKeyName(12, "");
            this.imlMain.Images.SetKeyName(13, "");
            this.imlMain.Images.SetKeyName(14, "");
            this.imlMain.Images.SetKeyName(15, "");
            this.imlMain.Images.SetKeyName(16, "");
            this.imlMain.Images.SetKeyName(17, "");
            this.imlMain.Images.SetKeyName(18, "");
            this.imlMain.Images.SetKeyName(19, "");
            this.imlMain.Images.SetKeyName(20, "");
            this.imlMain.Images.SetKeyName(21, "");
            this.imlMain.Images.SetKeyName(22, "");
            this.imlMain.Images.SetKeyName(23, "");
            this.imlMain.Images.SetKeyName(24, "");
            this.imlMain.Images.SetKeyName(25, "");
            this.imlMain.Images.SetKeyName(26, "");
            this.imlMain.Images.SetKeyName(27, "");
            this.imlMain.Images.SetKeyName(28, "");
            this.imlMain.Images.SetKeyName(29, "");
            this.imlMain.Images.SetKeyName(30, "");
            this.imlMain.Images.SetKeyName(31, "");
            this.imlMain.Images.SetKeyName(32, "");
            this.imlMain.Images.SetKeyName(33, "");
            this.imlMain.Images.SetKeyName(34, "");
            this.imlMain.Images.SetKeyName(35, "");
            this.imlMain.Images.SetKeyName(36, "");
            this.imlMain.Images.SetKeyName(37, "");
            this.imlMain.Images.SetKeyName(38, "");
            this.imlMain.Images.SetKeyName(39, "");
            this.imlMain.Images.SetKeyName(40, "");
            this.imlMain.Images.SetKeyName(41, "");
            this.imlMain.Images.SetKeyName(42, "");
            this.imlMain.Images.SetKeyName(43, "");
            this.imlMain.Images.SetKeyName(44, "");
            this.imlMain.Images.SetKeyName(45, "");
            this.imlMain.Images.SetKeyName(46, "");
            this.imlMain.Images.SetKeyName(47, "");
            this.imlMain.Images.SetKeyName(48, "");
            this.imlMain.Images.SetKeyName(49, "");
            this.imlMain.Images.SetKeyName(50, "");
            this.imlMain.Images.SetKeyName(51, "");
            this.imlMain.Images.SetKeyName(52, "");
            this.imlMain.Images.SetKeyName(53, "");
            this.imlMain.Images.SetKeyName(54, "");
            this.imlMain.Images.SetKeyName(55, "");
            this.imlMain.Images.SetKeyName(56, "");
            this.imlMain.Images.SetKeyName(57, "");
            this.imlMain.Images.SetKeyName(58, "");
            this.imlMain.Images.SetKeyName(59, "");
            this.imlMain.Images.SetKeyName(60, "");
            this.imlMain.Images.SetKeyName(61, "");
            this.imlMain.Images.SetKeyName(62, "");
            this.imlMain.Images.SetKeyName(63, "");
            this.imlMain.Images.SetKeyName(64, "");
            this.imlMain.Images.SetKeyName(65, "");
            this.imlMain.Images.SetKeyName(66, "");
            this.imlMain.Images.SetKeyName(67, "");
            this.imlMain.Images.SetKeyName(68, "");
            this.imlMain.Images.SetKeyName(69, "");
            this.imlMain.Images.SetKeyName(70, "");
            this.imlMain.Images.SetKeyName(71, "");
            this.imlMain.Images.SetKeyName(72, "");
            this.imlMain.Images.SetKeyName(73, "");
            this.imlMain.Images.SetKeyName(74, "");
            this.imlMain.Images.SetKeyName(75, "");
            this.imlMain.Images.SetKeyName(76, "");
            this.imlMain.Images.SetKeyName(77, "");
            this.imlMain.Images.SetKeyName(78, "");
            this.imlMain.Images.SetKeyName(79, "");
            this.imlMain.Images.SetKeyName(80, "");
            this.imlMain.Images.SetKeyName(81, "");
            this.imlMain.Images.SetKeyName(82, "");
            this.imlMain.Images.SetKeyName(83, "");
            this.imlMain.Images.SetKeyName(84, "");
            this.imlMain.Images.SetKeyName(85, "");
            this.imlMain.Images.SetKeyName(86, "");
            this.imlMain.Images.SetKeyName(87, "");
            this.imlMain.Images.SetKeyName(88, "");
            this.imlMain.Images.SetKeyName(89, "");
            this.imlMain.Images.SetKeyName(90, "");
            this.imlMain.Images.SetKeyName(91, "");
            this.imlMain.Images.SetKeyName(92, "");
            this.imlMain.Images.SetKeyName(93, "");
            this.imlMain.Images.SetKeyName(94, "");
            this.imlMain.Images.SetKeyName(95, "");
            this.imlMain.Images.SetKeyName(96, "");
            this.imlMain.Images.SetKeyName(97, "");
            this.imlMain.Images.SetKeyName(98, "");
            this.imlMain.Images.SetKeyName(99, "");
            this.imlMain.Images.SetKeyName(100, "");
            this.imlMain.Images.SetKeyName(101, "");
            this.imlMain.Images.SetKeyName(102, "");
            this.imlMain.Images.SetKeyName(103, "");
            this.imlMain.Images.SetKeyName(104, "");
            this.imlMain.Images.SetKeyName(105, "");
            this.imlMain.Images.SetKeyName(106, "");
            this.imlMain.Images.SetKeyName(107, "");
            this.imlMain.Images.SetKeyName(108, "");
            this.imlMain.Images.SetKeyName(109, "");
            this.imlMain.Images.SetKeyName(110, "");
            this.imlMain.Images.SetKeyName(111, "");
            this.imlMain.Images.SetKeyName(112, "");
            this.imlMain.Images.SetKeyName(113, "");
            this.imlMain.Images.SetKeyName(114, "");
            this.imlMain.Images.SetKeyName(115, "");
            this.imlMain.Images.SetKeyName(116, "");
            this.imlMain.Images.SetKeyName(117, "");
            this.imlMain.Images.SetKeyName(118, "");
            this.imlMain.Images.SetKeyName(119, "spatialdatabaseconnection_open.bmp");
            this.imlMain.Images.SetKeyName(120, "addfile.bmp");
            // 
            // btnSave
            // 
            this.btnSave.ImageIndex = 23;
            this.btnSave.ImageList = this.imlMain;
            this.btnSave.Location = new System.Drawing.Point(455, 58);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(32, 28);
            this.btnSave.TabIndex = 4;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // simpleButton1
            // 
            this.simpleButton1.ImageIndex = 28;
            this.simpleButton1.ImageList = this.imlMain;
            this.simpleButton1.Location = new System.Drawing.Point(455, 24);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(32, 28);
            this.simpleButton1.TabIndex = 3;
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // btnRasterAdjust
            // 
            this.btnRasterAdjust.Location = new System.Drawing.Point(95, 199);
            this.btnRasterAdjust.Name = "btnRasterAdjust";
            this.btnRasterAdjust.Size = new System.Drawing.Size(78, 23);
            this.btnRasterAdjust.TabIndex = 4;
            this.btnRasterAdjust.Text = "配准";
            this.btnRasterAdjust.Click += new System.EventHandler(this.btnRasterAdjust_Click);
            // 
            // simpleButton2
            // 
            this.simpleButton2.Location = new System.Drawing.Point(5, 199);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(84, 23);
            this.simpleButton2.TabIndex = 4;
            this.simpleButton2.Text = "拾取配准点";
            this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // btnCancle
            // 
            this.btnCancle.Location = new System.Drawing.Point(421, 198);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.Size = new System.Drawing.Size(75, 23);
            this.btnCancle.TabIndex = 5;
            this.btnCancle.Text = "关闭";
            this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(179, 199);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(78, 23);
            this.btnClear.TabIndex = 6;
            this.btnClear.Text = "清空";
            this.btnClear.Visible = false;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // frmRasterAdjust
            // 
            this.ClientSize = new System.Drawing.Size(500, 228);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnCancle);
            this.Controls.Add(this.btnRasterAdjust);
            this.Controls.Add(this.simpleButton2);
            this.Controls.Add(this.groupControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRasterAdjust";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "影像矫正";
            ((System.ComponentModel.ISupportInitialize)(this.grdErrors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grwErrors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMRUEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorCode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorDescEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repLookUpEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repErrorConfirm)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repDrawError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
