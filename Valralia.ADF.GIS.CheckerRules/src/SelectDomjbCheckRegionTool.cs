/*
 * A map tool that selects a graphic element on the hooked map control by clicking, then notifies
 * subscribers through OnDecisionPointsSelected after every click. OnCreate must receive an
 * IMapControl2 hook before OnMouseDown is used. DecisionPoints is only stored and returned through
 * its property.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geometry;

namespace Valralia.ADF.GIS.CheckerRules
{
    public class SelectDomjbCheckRegionTool : BaseTool
    {
        private OnDecisionPointsChangeHandle decisionPointsSelectedHandler;
        private IHookHelper phookHelper = new HookHelperClass();
        private IMapControl2 pMapcontrol;
        private IGraphicsContainerSelect pGraphicsContainerSelect;
        private KeyEventArgs pKeyEventArgs;
        private Dictionary<string, IElement> _DecisionPoints;

        public event OnDecisionPointsChangeHandle OnDecisionPointsSelected
        {

            // MethodImplOptions.Synchronized locks on the tool instance, so concurrent subscribe
            // and unsubscribe calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                decisionPointsSelectedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                decisionPointsSelectedHandler -= value;
            }
        }

        public Dictionary<string, IElement> DecisionPoints
        {
            get
            {
                return _DecisionPoints;
            }
            set
            {
                _DecisionPoints = value;
            }
        }

        //构造函数
        public SelectDomjbCheckRegionTool()
        {
            try
            {
                m_cursor = System.Windows.Forms.Cursors.Default;
            }
            catch
            { }
        }

        //重载父类的方法
        public override void OnCreate(object hook)
        {
            phookHelper.Hook = hook;
            // pMapcontrol stays null when the hook is not an IMapControl2, and OnMouseDown then
            // fails on its first line.
            pMapcontrol = hook as IMapControl2;
        }

        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            #region 鼠标选择要素

            IActiveView pActiveView = pMapcontrol.ActiveView;
            IPoint pMapPoint = pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
            IGraphicsContainer pGraphicsContainer = pActiveView as IGraphicsContainer;
            pGraphicsContainerSelect = pGraphicsContainer as IGraphicsContainerSelect;
            // Hit-tests at the click point with a 0.0001 map-unit search tolerance; only the first
            // element returned is selected.
            IEnumElement pEnumElement = pGraphicsContainer.LocateElements(pMapPoint, 0.0001);
            IElement pElement = null;
            if (pEnumElement != null)
            {
                pEnumElement.Reset();

                pElement = pEnumElement.Next();
            }
            if (pElement != null)
            {
                // A Shift value of 1 or 2 (Shift or Ctrl held) adds to the current selection; any
                // other value replaces it.
                if (Shift != 1 && Shift != 2)
                    pGraphicsContainerSelect.UnselectAllElements();
                pGraphicsContainerSelect.SelectElement(pElement);
                pElement = pEnumElement.Next();
            }

            pActiveView.Refresh();
            // Subscribers are notified after every click, including clicks that hit no element.
            if (decisionPointsSelectedHandler != null)
            {
                decisionPointsSelectedHandler();
            }
            #endregion
        }
        public delegate void OnDecisionPointsChangeHandle();
    }
}
