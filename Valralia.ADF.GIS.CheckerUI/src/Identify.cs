/*
 * An ArcGIS map tool that finds features under a click or a dragged rectangle and lists them in a
 * feature-info panel inside a window. OnMouseDown records the start point. OnMouseMove draws a
 * rubber-band rectangle while the button is held. OnMouseUp searches either a small tolerance
 * around the point or the rectangle, then fills the panel. ShowIdentity and ShowIdentitys put
 * given features into the same panel without a search. The panel and window are static, so all
 * instances share them, and they are rebuilt after being disposed.
 */
using System.Data;
using Valralia.ADF.MIS.FrameWork;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Catalog;
using Valralia.ADF.GIS.GeoDB;
using Valralia.ADF.GIS.Utility;
using Valralia.ADF.MIS.Utility.Core;

namespace Valralia.ADF.GIS.CheckerUI
{
    internal class Identify : BaseTool, IFormHost
    {
        /// <summary>
        /// OnCreate sets the hook, and every mouse and show method reads FocusMap from it, so
        /// OnCreate must run first.
        /// </summary>
        private IHookHelper _hookHelper = new HookHelperClass();
        /// <summary>
        /// Searches start on visible layers and switch to CurrentLayer once a layer is picked in
        /// the panel.
        /// </summary>
        private enumIdentifyType _identifyType = enumIdentifyType.VisibleLayer;
        public Identify()
        {
            m_cursor = ResourceBagUtil.CursorIdentify;
            _cursor = ResourceBagUtil.CursorIdentify;
            m_message = @"点击查看图形要素";
            m_caption = @"查看地图要素";
            m_toolTip = @"查看地图要素";
            m_name = @"Identify";
            m_category = @"工具";
        }

        private void _gwFeatureInfo_IdentifyLayerChanged(object sender, object @object)
        {
            // Picking a layer also forces the CurrentLayer mode, so the next search covers only
            // that layer.
            _layer = @object as ILayer;
            _identifyType = enumIdentifyType.CurrentLayer;
        }

        private void _gwFeatureInfo_IdentifyTypeChanged(object sender, object newIdentifyType)
        {
            _identifyType = (enumIdentifyType)newIdentifyType;
        }

        void pFrm_IdentifyTypeChanged(object sender, object newIdentifyType)
        {
            _identifyType = (enumIdentifyType)newIdentifyType;
        }

        void pFrm_IdentifyLayerChanged(object sender, object @object)
        {
            
            _layer = @object as ILayer;
            _identifyType = enumIdentifyType.CurrentLayer;
        }

        private void IdentifyMap(IPoint pSearchPt, out IArray pSelected)
        {
            IEnvelope pSearchEnv = pSearchPt.Envelope;
            // Eight screen pixels are converted to map units, so the hit tolerance stays the same
            // size on screen at any map scale.
            double pPixelToleranceInUnits = 8.0;
            pPixelToleranceInUnits = MapUtil.ConvertPixelsToMapUnits(_hookHelper.FocusMap as IActiveView, pPixelToleranceInUnits);
            GwIdentifyHelper.IdentifyMap(_hookHelper.FocusMap as IBasicMap, pSearchPt, pPixelToleranceInUnits, _layer, _identifyType, out pSelected);
        }

        private UCFeatureInfo _featInfoCtrl;
        private bool _bInUse;
        private INewEnvelopeFeedback _envelopFeedback;
        private Cursor _cursor;
        private IPoint _point;
        private ILayer _layer;
        private IWin32Window _ownerForm;
        private GwMapScheme _mapScheme;

        /// <summary>
        /// Static, so every Identify instance shows results in one shared panel and window.
        /// </summary>
        private static UCGwFeatureInfo _gwFeatureInfo;
        private static FormIdentity frmIdentify;

        #region IFormHost Member

        public IWin32Window Owner
        {
            get
            {
                return _ownerForm;
            }
            set
            {
                _ownerForm = value;
            }
        }

        public Form Form
        {
            get { return frmIdentify; }
        }

        #endregion

        public override void OnCreate(object hook)
        {
            _hookHelper.Hook = hook;
        }

        public override void OnClick()
        {
            // This only makes sure the panel and window exist and brings the window forward;
            // results are filled in on mouse up.
            InitForm();
            frmIdentify.Activate();
            
        }

        /// <summary>
        /// 如果没发现可用的信息面板，只能重新创建
        /// </summary>
        private void PrepareInfoControl()
        {
            InitForm();
            // A rebuilt window starts empty and a rebuilt panel is a new control, so the panel is
            // added whenever the window does not already hold it.
            if (!frmIdentify.Controls.Contains(_gwFeatureInfo))
            {
                frmIdentify.Controls.Add(_gwFeatureInfo);
            }
            _gwFeatureInfo.MapScheme = _mapScheme;
            _gwFeatureInfo.GwDataset = _gwDataset;
            _gwFeatureInfo.BringToFront();
            // KeyPreview lets the window see Escape before its child controls do, so
            // frmIdentify_KeyDown can close it.
            frmIdentify.KeyPreview = true;
            // With an owner, Show is called only while the window is hidden. Without one, Show is
            // called on every use.
            if (Owner != null)
            {
                if (!Form.Visible)
                {
                    Form.Show(Owner);
                }
            }
            else
                Form.Show();
        }

        private void InitForm()
        {
            // The panel is built before the window because the window branch sets the panel's
            // Dock. A new panel takes the current layer and search mode and reports later changes
            // back through its events.
            if (_gwFeatureInfo == null || _gwFeatureInfo.IsDisposed)
            {
                _gwFeatureInfo = new UCGwFeatureInfo();
                _gwFeatureInfo.CurrentLayer = _layer;
                _gwFeatureInfo.IdentifyType = _identifyType;
                _gwFeatureInfo.IsIdentify = true;
                _gwFeatureInfo.IdentifyTypeChanged += _gwFeatureInfo_IdentifyTypeChanged;
                _gwFeatureInfo.IdentifyLayerChanged += _gwFeatureInfo_IdentifyLayerChanged;
            }
            if (frmIdentify == null || frmIdentify.IsDisposed)
            {
                frmIdentify = new FormIdentity();
                frmIdentify.Text = @"要素属性";
                // Dock is set only when the window is rebuilt, which always follows a rebuilt or
                // existing panel.
                _gwFeatureInfo.Dock = DockStyle.Fill;
                frmIdentify.Width = 480;
                frmIdentify.Height = 360;
                frmIdentify.KeyDown += frmIdentify_KeyDown;
            }
        }

        void frmIdentify_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                ((Form)sender).Close();
            }
        }

        public override void OnMouseDown(int button, int shift, int x, int y)
        {
            // Button 2 is the right button in ArcGIS tool events. A right click starts no search.
            if (button != 2)
            {
                IActiveView pAv = (IActiveView)_hookHelper.FocusMap;
                // This map point is both the point searched on a plain click and the corner where
                // the drag rectangle starts.
                _point = pAv.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
                _bInUse = true;
            }
        }

        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            if (_bInUse)
            {
                IActiveView pAv = (IActiveView)_hookHelper.FocusMap;
                // The feedback is created on the first move after a press, so a click without
                // movement leaves it null and OnMouseUp does a point search.
                if (_envelopFeedback == null)
                {
                    _envelopFeedback = new NewEnvelopeFeedbackClass();
                    _envelopFeedback.Display = pAv.ScreenDisplay;
                    _envelopFeedback.Start(_point);
                }
                _envelopFeedback.MoveTo(pAv.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y));
            }
        }

        public void ShowIdentity(IFeature pFeature)
        {
            IActiveView pAv = (IActiveView)_hookHelper.FocusMap;
            // There is no click here, so the map point under screen pixel (0,0) is passed as the
            // info location.
            _point = pAv.ScreenDisplay.DisplayTransformation.ToMapPoint(0, 0);

            GwAeFeatureIdentifyObject gwIdFeature = new GwAeFeatureIdentifyObject();
            gwIdFeature.Feature = pFeature;
            gwIdFeature.BasicMap = _hookHelper.FocusMap as IBasicMap;
            IArray pSelected = new ESRI.ArcGIS.esriSystem.ArrayClass();
            pSelected.Add(gwIdFeature);
            PrepareInfoControl();
            _gwFeatureInfo.SetInfo(_point, pSelected);
            _gwFeatureInfo.FocusMap = _hookHelper.FocusMap as IBasicMap;
            _gwFeatureInfo.SetControl();
            frmIdentify.Activate();
            // The feedback is cleared so the next press starts a fresh rectangle.
            _envelopFeedback = null;
        }

        private IGwDataset _gwDataset;

        public void ShowIdentitys(List<IFeature> features)
        {
            IActiveView pAv = (IActiveView)_hookHelper.FocusMap;
            _point = pAv.ScreenDisplay.DisplayTransformation.ToMapPoint(0, 0);
            // An empty feature list yields an empty array, and the panel is still shown.
            IArray pSelected = new ESRI.ArcGIS.esriSystem.ArrayClass();
            foreach (IFeature feat in features)
            {
                GwAeFeatureIdentifyObject gwIdFeature = new GwAeFeatureIdentifyObject();
                gwIdFeature.Feature = feat;
                gwIdFeature.BasicMap = _hookHelper.FocusMap as IBasicMap;
                pSelected.Add(gwIdFeature);
            }
            PrepareInfoControl();
            _gwFeatureInfo.SetInfo(_point, pSelected);
            _gwFeatureInfo.FocusMap = _hookHelper.FocusMap as IBasicMap;
            _gwFeatureInfo.SetControl();
            frmIdentify.Activate();
            _envelopFeedback = null;
        }

        public override void OnMouseUp(int Button, int shift, int X, int Y)
        {
            if (_bInUse)
            {
                //不管如何，定位状态要恢复
                m_cursor = _cursor;
                _bInUse = false;
                IActiveView pAv = (IActiveView)_hookHelper.FocusMap;
                if (_featInfoCtrl != null && _mapScheme != null)
                {
                    _featInfoCtrl.MapScheme = _mapScheme;
                    GwIdentifyHelper.CurrentMapScheme = _mapScheme;
                }
                IArray pSelected = null;
                // A null feedback means the mouse did not move while pressed, so the point search
                // is used.
                if (_envelopFeedback == null)
                {
                    IdentifyMap(_point, out pSelected);
                }
                else
                {
                    IEnvelope pRectEnv = _envelopFeedback.Stop();
                    // A degenerate drag, with a null or empty rectangle, is treated as a plain
                    // click at the start point.
                    if (pRectEnv == null || pRectEnv.IsEmpty)
                    {
                        IdentifyMap(_point, out pSelected);
                    }
                    else
                    {
                        // The rectangle is turned into a polygon and searched on the same layer
                        // and mode as a point search.
                        IGeometry pGeom = GeometryUtil.Env2Polygon(pRectEnv);
                        GwIdentifyHelper.IdentifyMap(_hookHelper.FocusMap as IBasicMap, pGeom, _layer, _identifyType, out pSelected);
                    }
                }
                PrepareInfoControl();
                // The DtDic table reaches the panel only here, on mouse searches; the ShowIdentity
                // paths leave the panel's existing value in place.
                _gwFeatureInfo.DtDic = _dtDic;
                _gwFeatureInfo.SetInfo(_point, pSelected);
                _gwFeatureInfo.FocusMap = _hookHelper.FocusMap as IBasicMap;
                _gwFeatureInfo.SetControl();
                frmIdentify.Activate();
                _envelopFeedback = null;
            }
        }

        public override bool Enabled
        {
            get 
            {
                // The tool is enabled only after the hook provides a focus map.
                if (_hookHelper.FocusMap == null)
                    return false;
                else
                    return true;
            }
        }

        private DataTable _dtDic;

        public DataTable DtDic
        {
            get { return _dtDic; }
            set { _dtDic = value; }
        }
    }
}
