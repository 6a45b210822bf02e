/*
 * Shows check errors, read through CheckErrorDAL, in a read-only grid backed by a DataTable. A
 * parallel list of ICheckError objects is kept, so the focused row's handle picks the error it
 * shows. The list is filled either for one check-item code and error kind (ShowErrors, then
 * InitCheckErrors for the item's caption) or for every item under a CheckItemType. Reload repeats
 * whichever of these was used last after a change. Toolbar actions and double-click raise events
 * so the host can locate errors, save pictures or clear map graphics. The precision part matches
 * imported control points to map features, stores one manual-check error per match with its
 * difference, and shows their mean square error in a UCPlanePositionError panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.Rules;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Valralia.ADF.GIS.CheckerUI.RunTime;
using Valralia.ADF.MIS.Core;
using Valralia.ADF.MIS.Utility.DevExpressEx;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerUI
{
    /// <summary>The error list asks its host to refresh.</summary>
    public delegate void TableRefeshEventHandler();
}

namespace Valralia.ADF.GIS.CheckerUI.Runtime
{
    /// <summary>
    /// 错误列表: the errors of a check item (or of every item of a type) in a grid. Double-click
    /// locates an error (OnDoubleClickEx; a manual finding through NotityArtiCheckLocate), the
    /// toolbar marks exceptions, deletes manual findings (NotityArtiCheckDelete), asks for an error
    /// picture (OnSaveErrorEvent), clears the map graphics and imports coordinate files for the
    /// precision checks.
    /// </summary>
    public class UCErrorList : UserControl
    {
        public event DoubleClickEventHandlerEx OnDoubleClickEx;
        public event OnSaveErrorEventHandler OnSaveErrorEvent;
        public event TableRefeshEventHandler OnRefesh;
        public event OnOperateErrorFinishedEventHandler OnOperateErrorFinished;
        public event OnRefreshViewEventHandler OnRefreshView;
        public event OnLoadCoordinateImportUIEventHandler OnLoadCoordinateImportUI;
        public event OnCheckControlActivedEventHandler OnCheckControlActived;
        /// <summary>A manual finding is located (its location with its layer and data name) or deleted (its id).</summary>
        public event Action<ElementLocationArgs> NotityArtiCheckLocate;
        public event Action<int> NotityArtiCheckDelete;

        /// <summary>The plane-position result panel (mean square error, check method).</summary>
        public UCPlanePositionError ucPlanePositionError = new UCPlanePositionError { Dock = DockStyle.Bottom, Visible = false };

        private readonly GridControl _grid = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView _view = new GridView();
        private readonly ToolStrip _bar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 18, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// Toolbar items that only apply to manual checking (delete, coordinate import), kept so
        /// SetArtiCheckVisible can show or hide them together.
        /// </summary>
        private readonly List<ToolStripItem> _artiItems = new List<ToolStripItem>();
        private readonly DataTable _table = new DataTable();
        /// <summary>
        /// Kept in the same order as _table's rows: row handle i shows _errors[i], which
        /// FocusedError relies on.
        /// </summary>
        private readonly List<ICheckError> _errors = new List<ICheckError>();
        /// <summary>
        /// _code and _type remember the last ShowErrors query and _itemType the last type-wide
        /// listing; Reload uses them to repeat it, and _type is also the kind CollectErrors
        /// queries.
        /// </summary>
        private string _code;
        private enumCheckErrorType _type;
        private CheckItem _item;
        private CheckItemType _itemType;

        public UCErrorList()
        {
            // 序号 is the 1-based position of the error in the list, not its database id.
            _table.Columns.Add("序号", typeof(int));
            _table.Columns.Add("检查项", typeof(string));
            _table.Columns.Add("图层", typeof(string));
            _table.Columns.Add("要素", typeof(string));
            _table.Columns.Add("错误描述", typeof(string));
            _table.Columns.Add("例外", typeof(bool));
            _table.Columns.Add("修改说明", typeof(string));
            _grid.MainView = _view;
            _view.OptionsBehavior.Editable = false;
            _grid.DataSource = _table;
            // Double-click and the 定位 button go through the same LocateError path.
            _view.DoubleClick += (s, e) => LocateError(FocusedError);

            _bar.Items.Add("定位", null, (s, e) => LocateError(FocusedError));
            _bar.Items.Add("标记例外", null, (s, e) => MarkException());
            _bar.Items.Add("错误截图", null, (s, e) => { if (FocusedError != null) OnSaveErrorEvent?.Invoke(FocusedError); });
            // 刷新 reloads the list, then asks the host to refresh as well.
            _bar.Items.Add("刷新", null, (s, e) => { Reload(); OnRefesh?.Invoke(); });
            _bar.Items.Add("清除图形", null, (s, e) => OnRefreshView?.Invoke());
            _bar.Items.Add("导出XML", null, (s, e) => ExportXml());
            // Add returns the created item, which is kept so it can be hidden with the other
            // manual-check tools.
            _artiItems.Add(_bar.Items.Add("删除", null, (s, e) => DeleteFinding()));
            var import = new ToolStripDropDownButton("导入坐标");
            import.DropDownItems.Add("平面位置精度", null, (s, e) => ImportCoordinates(enumControlType.PlanePositionPrecision));
            import.DropDownItems.Add("高程注记点高程精度", null, (s, e) => ImportCoordinates(enumControlType.ElevationPointError));
            import.DropDownItems.Add("等高线高程精度", null, (s, e) => ImportCoordinates(enumControlType.ContourElevationError));
            _bar.Items.Add(import);
            _artiItems.Add(import);
            Controls.Add(_grid);
            Controls.Add(ucPlanePositionError);
            Controls.Add(_caption);
            Controls.Add(_bar);
            // The manual-check tools start hidden; the host shows them through
            // SetArtiCheckVisible.
            SetArtiCheckVisible(false);
        }

        public CheckTask CurrentTask { get; set; }
        public IMap Map { get; set; }
        public object HookCtrl { get; set; }
        /// <summary>The map tool the list works with (kept while another tool is borrowed).</summary>
        public ITool CurrentTool { get; set; }
        public IList<ICheckError> Errors => _errors;

        public ICheckError FocusedError
        {
            get
            {
                int i = _view.FocusedRowHandle;
                // A negative handle (no focused data row) or one past the list gives null, and
                // every action then does nothing.
                return i >= 0 && i < _errors.Count ? _errors[i] : null;
            }
        }

        /// <summary>Shows or hides the manual-check tools (delete finding, coordinate import).</summary>
        public void SetArtiCheckVisible(bool visible)
        {
            foreach (ToolStripItem item in _artiItems) item.Visible = visible;
        }

        public void ClearError()
        {
            _errors.Clear();
            _table.Rows.Clear();
            _caption.Text = string.Empty;
            ucPlanePositionError.Visible = false;
        }

        /// <summary>Lists the errors of this kind whose check-item code starts with the code.</summary>
        public void ShowErrors(string checkItemCode, enumCheckErrorType operationType)
        {
            // Remembering the code and kind, and clearing _itemType, makes Reload repeat this
            // query.
            _code = checkItemCode;
            _type = operationType;
            _itemType = null;
            Fill(SelectErrors(checkItemCode, operationType));
        }

        private static IList<ICheckError> SelectErrors(string code, enumCheckErrorType type)
        {
            try
            {
                // A null code is queried as an empty string, and a null result becomes an empty
                // list; a failed query is logged and also gives an empty list, so callers never
                // get null.
                return CheckErrorDAL.Singleton.SelectViaItemID(code ?? string.Empty, type) ?? new List<ICheckError>();
            }
            catch (Exception ex)
            {
                LogHelper.Error.Append(ex);
                return new List<ICheckError>();
            }
        }

        /// <summary>The list now belongs to this item; a manual item's rule is reported as activated.</summary>
        public void InitCheckErrors(CheckItem item)
        {
            // Clearing _itemType sends Reload down the code path.
            _item = item;
            _itemType = null;
            // The count is that of the list as currently filled, so callers fill it first; e.g.
            // item A01 with 5 listed errors gives "A01 名称（5个错误）".
            _caption.Text = item == null ? string.Empty : string.Format("{0} {1}（{2}个错误）", item.CheckItemCode, item.Name, _errors.Count);
            // A manual item becomes ArtiCheckHelper's current item, and its first rule, if any, is
            // raised through OnCheckControlActived.
            if (item != null && item.IsManual) ArtiCheckHelper.CurrentCheckItem = item;
            if (item != null && item.IsManual && item.Rules != null && item.Rules.Count > 0)
                OnCheckControlActived?.Invoke(item.Rules[0]);
        }

        /// <summary>Lists the errors of every item of the type.</summary>
        public void InitCheckErrors(CheckItemType itemType)
        {
            // _item is cleared, so finding an error's data kind falls back to the task's scheme.
            _item = null;
            _itemType = itemType;
            if (itemType == null) return;
            var all = new List<ICheckError>();
            CollectErrors(itemType, all);
            Fill(all);
            _caption.Text = string.Format("{0}（{1}个错误）", itemType.Name, all.Count);
        }

        private void CollectErrors(CheckItemType type, List<ICheckError> all)
        {
            // Recurses through nested types and skips children of other kinds; each item costs one
            // query, using the kind last set by ShowErrors.
            foreach (object child in type.ChildItems)
            {
                if (child is CheckItem item) all.AddRange(SelectErrors(item.CheckItemCode, _type));
                else if (child is CheckItemType sub) CollectErrors(sub, all);
            }
        }

        private void Reload()
        {
            // A type-wide listing takes precedence; otherwise the last code query is repeated and
            // the caption is rebuilt for the current item. Before any listing, Reload does
            // nothing.
            if (_itemType != null) InitCheckErrors(_itemType);
            else if (_code != null) { Fill(SelectErrors(_code, _type)); InitCheckErrors(_item); }
        }

        private void Fill(IList<ICheckError> errors)
        {
            _errors.Clear();
            _table.Rows.Clear();
            foreach (ICheckError e in errors)
            {
                _errors.Add(e);
                // 要素 shows the feature's OID when it is positive, else its BSM value.
                _table.Rows.Add(_errors.Count, e.CheckItemName, e.LayerName, e.ErrorFeatureOID > 0 ? e.ErrorFeatureOID.ToString() : e.ErrorFeatureBSM,
                    e.ErrorDescription, e.IsException, e.ModifyDesc);
            }
            // Setting the source to null and back rebinds the grid to the table after its rows
            // changed.
            _grid.DataSource = null;
            _grid.DataSource = _table;
        }

        /// <summary>Locates the focused error again (after a borrowed tool was given back).</summary>
        public void SelectCurrentError()
        {
            LocateError(FocusedError);
        }

        private void LocateError(ICheckError error)
        {
            if (error == null) return;
            try
            {
                // A manual finding with a stored location is passed on through
                // NotityArtiCheckLocate with the error's layer and data name. Otherwise, or when
                // there is no map, the error goes to OnDoubleClickEx with the kind of data its
                // item checks.
                if (error.Classify == enumCheckErrorType.ArticialCheck && Map != null)
                {
                    LoactionInfo info = ArtiCheckInfo.GetLocationInfo(error.ID);
                    if (info != null)
                    {
                        info.LayerName = error.LayerName;
                        info.DataName = error.CheckObjectFile;
                        NotityArtiCheckLocate?.Invoke(new ElementLocationArgs { LocateInfo = info });
                        return;
                    }
                }
                OnDoubleClickEx?.Invoke(error, ObjectTypeOf(error));
            }
            catch (Exception ex)
            {
                // A failure while locating is logged and not shown to the user.
                LogHelper.Error.Append(ex);
            }
        }

        /// <summary>The kind of data the error's check item checks (catalog errors are files).</summary>
        private EnumCheckObjectType ObjectTypeOf(ICheckError error)
        {
            CheckItem item = _item;
            // Uses the list's item when its code matches the error; otherwise searches the task
            // scheme's items by code. Without a match, VectorType is assumed.
            if ((item == null || item.CheckItemCode != error.CheckItemCode) && CurrentTask?.Scheme?.CheckItems != null)
                item = CurrentTask.Scheme.CheckItems.Find(i => i.CheckItemCode == error.CheckItemCode);
            return item != null ? item.CheckObjectType : EnumCheckObjectType.VectorType;
        }

        /// <summary>Writes the listed errors to an XML file through CheckResultManager.</summary>
        private void ExportXml()
        {
            // With no listed errors, no file dialog is shown.
            if (_errors.Count == 0) return;
            using (var dlg = new SaveFileDialog { Filter = "XML文件(*.xml)|*.xml" })
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                var manager = new CheckResultManager();
                // Only errors of the concrete CheckError type can go into the manager; others are
                // left out of the file.
                foreach (ICheckError e in _errors) if (e is CheckError ce) manager.ErrorRecords.Add(ce);
                DevMessageUtil.ShowMessageDialog(manager.ExportToXML(dlg.FileName) ? "导出完成！" : "导出失败！");
            }
        }

        private void MarkException()
        {
            ICheckError error = FocusedError;
            if (error == null) return;
            // The exception flag toggles, so a second click clears it and its description; the
            // list reloads and the host is told only when UpdateException reports success.
            error.IsException = !error.IsException;
            error.ExceptionDesc = error.IsException ? "人工确认为例外" : string.Empty;
            if (error.UpdateException())
            {
                Reload();
                OnOperateErrorFinished?.Invoke(CurrentTask, _type);
            }
        }

        private void DeleteFinding()
        {
            ICheckError error = FocusedError;
            // Only manual findings can be deleted, and only after the user answers yes.
            if (error == null || error.Classify != enumCheckErrorType.ArticialCheck) return;
            if (DevMessageUtil.ShowMsgYesNo("确定删除该人工检查记录吗？") != DialogResult.Yes) return;
            // On success, the list reloads and both the deleted id and the finished manual-check
            // operation are reported.
            if (ArtiCheckInfo.Delete(error.ID))
            {
                Reload();
                NotityArtiCheckDelete?.Invoke(error.ID);
                OnOperateErrorFinished?.Invoke(CurrentTask, enumCheckErrorType.ArticialCheck);
            }
        }

        private void ImportCoordinates(enumControlType type)
        {
            // The host shows the import UI; only when it returns true is the change reported as a
            // finished manual-check operation.
            if (OnLoadCoordinateImportUI != null && OnLoadCoordinateImportUI(type))
                OnOperateErrorFinished?.Invoke(CurrentTask, enumCheckErrorType.ArticialCheck);
        }

        #region 精度检查

        /// <summary>
        /// Maps a precision check to the rule name its scheme item is found by; any other kind
        /// gives null.
        /// </summary>
        public static string RuleNameOf(enumControlType type)
        {
            switch (type)
            {
                case enumControlType.PlanePositionPrecision: return "平面位置中误差";
                case enumControlType.ElevationPointError: return "高程注记点高程中误差检查";
                case enumControlType.ContourElevationError: return "等高线高程中误差检查";
                case enumControlType.DEMElevationError: return "高程中误差检查";
                default: return null;
            }
        }

        /// <summary>The scheme's item of the precision check; null when the scheme has none.</summary>
        private CheckItem PrecisionItem(enumControlType type)
        {
            // The list's own task is used first, then the runtime's current task; the result is
            // null when neither has a scheme or the type has no rule name.
            CheckScheme scheme = (CurrentTask ?? ApplicationUtility.CurrentRuntime?.CurrentTask)?.Scheme;
            string ruleName = RuleNameOf(type);
            return scheme == null || ruleName == null ? null : scheme.GetCheckItemByRuleName(ruleName);
        }

        /// <summary>Lists the stored results of the precision check; false when the scheme has no such item.</summary>
        public bool ShowCheckErrorList(enumControlType type)
        {
            // Lists the item's manual-check errors, builds its caption, then computes the
            // precision from the listed results.
            CheckItem item = PrecisionItem(type);
            if (item == null) return false;
            ShowErrors(item.CheckItemCode, enumCheckErrorType.ArticialCheck);
            InitCheckErrors(item);
            ShowPrecision(type);
            return true;
        }

        /// <summary>
        /// Checks the imported points (name, X, Y[, Z]) against the map's features and stores one
        /// result per matched point under the check's item (earlier results of the item are
        /// replaced). A point goes with the feature whose DM field holds its name, else with the
        /// nearest feature: plane checks compare positions with point features, elevation checks
        /// compare Z with the elevation field of points (or contour lines).
        /// </summary>
        public bool AddPointInfoToErrorList(Dictionary<IPoint, DataRow> dicPoint, enumControlType type)
        {
            if (dicPoint == null || dicPoint.Count == 0 || Map == null) return false;
            CheckItem item = PrecisionItem(type);
            // Without a scheme item, the rule name serves as both code and item name, so results
            // are still stored and listed under it.
            string code = item != null ? item.CheckItemCode : RuleNameOf(type);
            string itemName = item != null ? item.Name : RuleNameOf(type);
            if (code == null) return false;
            bool plane = type == enumControlType.PlanePositionPrecision;
            // Contour checks match polylines; plane and elevation-point checks match points. Only
            // plane checks accept layers without an elevation field.
            esriGeometryType shape = type == enumControlType.ContourElevationError ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPoint;
            List<IFeatureLayer> layers = CandidateLayers(shape, !plane);
            if (layers.Count == 0)
            {
                DevMessageUtil.ShowMessageDialog(plane ? "地图中没有可比对的点图层！" : "地图中没有带高程字段的图层！");
                return false;
            }
            // All earlier results under this code are deleted before adding, even when no point
            // matches afterwards. A quote in the code is doubled for the SQL literal.
            CheckErrorDAL.Delete(string.Format("{0}='{1}'", CheckErrorDAL.F_CHECKITEMCODE, code.Replace("'", "''")));
            int added = 0;
            foreach (KeyValuePair<IPoint, DataRow> dot in dicPoint)
            {
                // Column 0 of the point's row holds the point's name.
                string name = Convert.ToString(dot.Value[0]);
                IFeatureLayer layer;
                IFeature feature = Match(layers, dot.Key, name, out layer);
                // A point is skipped only when no candidate layer has a feature with a shape,
                // because Match otherwise falls back to the nearest feature, however far away.
                if (feature == null) continue;
                CheckError error = new CheckError();
                error.CheckItemCode = code;
                error.CheckItemName = itemName;
                error.LayerName = ((IDataset)layer.FeatureClass).Name;
                error.ErrorFeatureOID = feature.OID;
                error.Classify = enumCheckErrorType.ArticialCheck;
                // For a point feature this is its own point; for a line it is the nearest point on
                // the line.
                IPoint mapPoint = NearestPoint(feature.Shape, dot.Key);
                if (plane)
                {
                    var p = new PlanePositionPrecision { DotMark = name, ReferenceX = dot.Key.X, ReferenceY = dot.Key.Y, MapX = mapPoint.X, MapY = mapPoint.Y };
                    // Differences are map minus reference; e.g. reference (100, 200) and map (103,
                    // 204) give ΔX 3, ΔY 4 and a distance of 5.
                    p.ErrorX = p.MapX - p.ReferenceX;
                    p.ErrorY = p.MapY - p.ReferenceY;
                    p.DistanceError = Math.Sqrt(p.ErrorX * p.ErrorX + p.ErrorY * p.ErrorY);
                    error.PositionPrecisionInfo = p;
                    error.ErrorInValue = p.DistanceError;
                    error.ErrorDescription = string.Format("检查点{0}平面位置较差{1:F3}米（ΔX={2:F3}，ΔY={3:F3}）", name, p.DistanceError, p.ErrorX, p.ErrorY);
                }
                else
                {
                    // The reference Z comes from column 3 of the row when the table has more than
                    // three columns, else from the point's Z.
                    double refZ = dot.Value.Table.Columns.Count > 3 ? Convert.ToDouble(dot.Value[3]) : dot.Key.Z;
                    // The map elevation is read from the first elevation field present in the
                    // feature class.
                    double mapZ = Convert.ToDouble(feature.get_Value(ElevationField(layer.FeatureClass)));
                    if (type == enumControlType.ContourElevationError)
                        error.ContourElevationErrorInfo = new ContourElevationError { DotMark = name, ReferenceX = dot.Key.X, ReferenceY = dot.Key.Y, ReferenceZ = refZ, InterpolateZ = mapZ, ElevationError = mapZ - refZ };
                    else
                        error.ElevationPointErrorInfo = new ElevationPointError { DotMark = name, ReferenceElevationValue = refZ, MapElevationValue = mapZ, DValue = mapZ - refZ };
                    // Map minus measured, so a map value of 105.2 against a measured 105.0 gives
                    // about +0.200.
                    error.ErrorInValue = mapZ - refZ;
                    error.ErrorDescription = string.Format("检查点{0}高程较差{1:F3}米（图上{2:F3}，实测{3:F3}）", name, mapZ - refZ, mapZ, refZ);
                }
                // Counts the records actually stored; the method returns true only if at least one
                // was stored.
                if (error.Add()) added++;
            }
            // The list is refilled from the database, not from the records just built.
            ShowErrors(code, enumCheckErrorType.ArticialCheck);
            if (item != null) InitCheckErrors(item);
            ShowPrecision(type);
            return added > 0;
        }

        /// <summary>
        /// Tried in this order; the first field present in the class is used.
        /// </summary>
        private static readonly string[] ElevationFields = { "GCZ", "ELEV", "ELEVATION", "HEIGHT", "Z", "高程" };

        private static int ElevationField(IFeatureClass fc)
        {
            foreach (string f in ElevationFields)
            {
                int i = fc.Fields.FindField(f);
                if (i >= 0) return i;
            }
            return -1;
        }

        private List<IFeatureLayer> CandidateLayers(esriGeometryType shape, bool needElevation)
        {
            var list = new List<IFeatureLayer>();
            for (int i = 0; i < Map.LayerCount; i++)
            {
                // Only visible feature layers whose class has the wanted shape type are
                // candidates.
                if (!(Map.get_Layer(i) is IFeatureLayer fl) || fl.FeatureClass == null || !fl.Visible) continue;
                if (fl.FeatureClass.ShapeType != shape) continue;
                if (needElevation && ElevationField(fl.FeatureClass) < 0) continue;
                list.Add(fl);
            }
            return list;
        }

        private static IFeature Match(List<IFeatureLayer> layers, IPoint point, string name, out IFeatureLayer matchLayer)
        {
            IFeature best = null;
            matchLayer = null;
            double bestDistance = double.MaxValue;
            foreach (IFeatureLayer layer in layers)
            {
                // A feature whose DM field equals the point's name wins at once and ends the
                // search over all layers; otherwise every feature of every layer is scanned and
                // the nearest is kept.
                int dm = layer.FeatureClass.Fields.FindField(MemberConst.ATTR_DOTMARK);
                IFeatureCursor cursor = layer.FeatureClass.Search(null, false);
                for (IFeature f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                {
                    if (f.Shape == null || f.Shape.IsEmpty) continue;
                    if (dm >= 0 && !string.IsNullOrEmpty(name) && Convert.ToString(f.get_Value(dm)) == name)
                    {
                        matchLayer = layer;
                        return f;
                    }
                    double d = ((IProximityOperator)f.Shape).ReturnDistance(point);
                    // Only a strictly smaller distance replaces the best, so on a tie the feature
                    // found first stays.
                    if (d < bestDistance) { bestDistance = d; best = f; matchLayer = layer; }
                }
            }
            return best;
        }

        private static IPoint NearestPoint(IGeometry shape, IPoint point)
        {
            if (shape is IPoint p) return p;
            return ((IProximityOperator)shape).ReturnNearestPoint(point, esriSegmentExtension.esriNoExtension);
        }

        /// <summary>Shows the mean square error of the listed results: sqrt(Σd²/n).</summary>
        private void ShowPrecision(enumControlType type)
        {
            // Each error contributes its first available difference, in the order plane, point
            // elevation, contour elevation; errors with none are left out.
            var values = new List<double>();
            foreach (ICheckError e in _errors)
            {
                if (e.PositionPrecisionInfo != null) values.Add(e.PositionPrecisionInfo.DistanceError);
                else if (e.ElevationPointErrorInfo != null) values.Add(e.ElevationPointErrorInfo.DValue);
                else if (e.ContourElevationErrorInfo != null) values.Add(e.ContourElevationErrorInfo.ElevationError);
            }
            ucPlanePositionError.ShowResult(type, values);
        }

        #endregion
    }

    /// <summary>平面位置（高程）精度结果: count and mean square error of the checked points.</summary>
    public class UCPlanePositionError : UserControl
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

        public UCPlanePositionError()
        {
            Height = 24;
            Controls.Add(_label);
        }

        public enumPositionCheckMethod PositionCheckMethod { get; set; }
        /// <summary>The scanned map image the points were read from (check by image).</summary>
        public string BitImagePath { get; set; }
        public double MeanSquareError { get; private set; }
        public int PointCount { get; private set; }

        public void ShowResult(enumControlType type, IList<double> errors)
        {
            // PointCount is the number of values passed in.
            PointCount = errors.Count;
            double sum = 0;
            foreach (double d in errors) sum += d * d;
            // Root mean square of the differences: e.g. 3, 4 and 5 give sqrt((9+16+25)/3) ≈ 4.082;
            // an empty list gives 0.
            MeanSquareError = errors.Count == 0 ? 0 : Math.Sqrt(sum / errors.Count);
            // Plane checks are labelled 平面位置精度 and every other kind 高程精度.
            _label.Text = string.Format("{0}：检查点{1}个，中误差 ±{2:F3} 米", type == enumControlType.PlanePositionPrecision ? "平面位置精度" : "高程精度", PointCount, MeanSquareError);
            // The panel is hidden when there are no values.
            Visible = errors.Count > 0;
        }
    }
}
