/*
 * A map tool that lets the user sketch a polygon by clicking vertices and double-clicking to
 * finish, then adds it as a filled graphic to the active view and raises OnDrawElemntFinishEvent.
 * The mouse and keyboard overrides all route into DrawPolygon with an action code. Between calls,
 * a rubber-band feedback object and a parallel point collection hold the sketch, and both are
 * reset to null once it finishes. OnCreate must assign the hook before any handler runs, because
 * every path reads the hook helper's ActiveView.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.MIS.Utility.Log;

namespace Valralia.ADF.GIS.CheckerCore
{
	public class DrawPolygonTool : BaseTool, IGwDrawMessageEvents
	{
		/// <summary>
		/// ActiveView and FocusMap only resolve after OnCreate sets Hook on this helper.
		/// </summary>
		private IHookHelper _hookHelper = new HookHelperClass();

		/// <summary>
		/// Non-null exactly while a sketch is in progress; DrawPolygon uses this to tell a first
		/// click from later ones.
		/// </summary>
		private INewPolygonFeedback _newPolygonFeedback;
		/// <summary>
		/// Receives only clicked vertices, not mouse-move positions, so its PointCount is the
		/// number of real vertices checked on finish.
		/// </summary>
		private IPointCollection _pointColn;

		private Color _shapeColor = Color.Red;
		private Color _textColor = Color.Black;

		private bool _clearOnDeactivate;
		private bool _clearAllElementsOnEnd;

		private IElement _TextElement;
		private IElement _ShapeElement;
		/// <summary>
		/// Built once from ShapeColor on the first finished polygon and reused, so a later
		/// ShapeColor change does not recolour new shapes.
		/// </summary>
		private ISymbol _fillSymbol;

		public event OnDrawElementFinishEventHandler OnDrawElemntFinishEvent;

		public event OnSelectedFeatureEventHandler OnSelectedFeatureEvent;

		public DrawPolygonTool()
		{
			m_name = "DrawAreaTool";
			m_caption = "绘制面要素";
			m_message = "绘制面要素";
			m_toolTip = "绘制面要素";
		}

		/// <summary>
		/// 几何要素填充色
		/// </summary>
		public Color ShapeColor
		{
			get { return _shapeColor; }
			set { _shapeColor = value; }
		}
		/// <summary>
		/// 文本要素字体色
		/// </summary>
		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		/// <summary>
		/// 失去激活状态的时候是否清除所有外挂节点
		/// </summary>
		public bool ClearOnDeactivate
		{
			get { return _clearOnDeactivate; }
			set { _clearOnDeactivate = value; }
		}
		/// <summary>
		/// 结束操作后是否清除所有自有的元素
		/// </summary>
		public bool ClearAllElementsOnEnd
		{
			get { return _clearAllElementsOnEnd; }
			set { _clearAllElementsOnEnd = value; }
		}
		/// <summary>
		/// Each call either starts a sketch, extends it, moves its rubber band or finishes it,
		/// depending on the action code and whether a sketch exists. Example: click A, click B,
		/// double-click gives PointCount 2 and nothing happens; click C then double-click gives 3
		/// and the polygon is drawn.
		/// </summary>
		private void DrawPolygon(int x, int y, int mouseAction)//mouseAction==1 鼠标左键按下 mouseAction==2 鼠标移动 mouseAction==3 鼠标双击
		{
			object missing = Type.Missing;
			// Converts screen pixels to map coordinates; the finish branch never reads this point,
			// which is why OnDblClick can pass 0,0.
			IPoint pPoint = _hookHelper.ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(x, y);
			if (mouseAction == 1 && _newPolygonFeedback == null)
			{
				_newPolygonFeedback = new NewPolygonFeedbackClass();
				_newPolygonFeedback.Start(pPoint);
				_newPolygonFeedback.Display = _hookHelper.ActiveView.ScreenDisplay;
				_pointColn = new PolygonClass();
				_pointColn.AddPoint(pPoint, ref missing, ref missing);
			}
			else
			{
				if (_newPolygonFeedback == null)
				{
					// Moves and double-clicks with no sketch under way are ignored.
					return;
				}
				switch (mouseAction)
				{
					case 1: //mouse down
						_newPolygonFeedback.AddPoint(pPoint);
						_pointColn.AddPoint(pPoint, ref missing, ref missing);
						break;
					case 2: //mouse move
						_newPolygonFeedback.MoveTo(pPoint);
						break;//mouse double click
					case 3:
						// With fewer than three vertices, finishing is refused and the sketch
						// stays live, so further clicks keep adding to it.
						if (_pointColn.PointCount < 3)
						{
							return;
						}
						IPolygon polygon = _newPolygonFeedback.Stop();
						if (!polygon.IsEmpty)
						{
							IElement pElement = null;
							this.DrawElementOnActiveView(polygon, ref pElement);
							if (pElement != null && OnDrawElemntFinishEvent != null)
							{
								DrawElementEventArgs eventArgs = new DrawElementEventArgs();
								eventArgs.ElementType = enumElementType.PolygonElement;
								eventArgs.Element = pElement;
								eventArgs.Geometry = polygon;
								OnDrawElemntFinishEvent(eventArgs);
							}
						}
						// Cleared even when the returned polygon is empty, so the next left click
						// always starts a fresh sketch.
						_newPolygonFeedback = null;
						_pointColn = null;
						_hookHelper.ActiveView.Refresh();
						break;
					default:
						break;
				}
			}
		}
		/// <summary>
		/// Reads TextColor on every call, so colour changes apply to the next text symbol; the font
		/// is fixed at bold size 12.
		/// </summary>
		private ITextSymbol GetDisplayTextSymbol()
		{
			ITextSymbol textSymbol = new TextSymbolClass();
			//颜色  
			IRgbColor color = new RgbColorClass();
			color.Red = _textColor.R;
			color.Green = _textColor.G;
			color.Blue = _textColor.B;
			textSymbol.Color = color;
			//字体 
			stdole.IFontDisp font = new stdole.StdFontClass() as stdole.IFontDisp;
			font.Name = "宋体";
			font.Size = 12;
			font.Bold = true;
			textSymbol.Font = font;
			return textSymbol;
		}

		/// <summary>
		/// Returns the element through pElement, which is set to null for empty geometry. The
		/// caller's value is kept when the envelope width is zero or an exception is caught and
		/// logged.
		/// </summary>
		private void DrawElementOnActiveView(IGeometry geom, ref IElement pElement)
		{
			try
			{
				if (geom.IsEmpty)
				{
					pElement = null;
					return;
				}

				if (_fillSymbol == null)
				{
					_fillSymbol = ToolHelper.MakeNewSimpleFillSymbol(_shapeColor, 1, esriSimpleFillStyle.esriSFSSolid);
				}

				// A zero envelope width rejects degenerate shapes, for example three clicks
				// stacked on one vertical line.
				if (geom != null && !geom.IsEmpty && geom.Envelope.Width != 0)
				{
					IActiveView pAV = _hookHelper.ActiveView;
					_ShapeElement = ToolHelper.AddCreateElement2(geom, ref pAV, _fillSymbol);
					IElementProperties elementProperties = _ShapeElement as IElementProperties;
					// Tags the element with the tool's Name, the same tag used by AddElement and
					// ShowText.
					elementProperties.Name = Name;

					pElement = _ShapeElement;
					// Redraws only the graphics phase, not the whole map.
					_hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, _ShapeElement, pAV.Extent);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Error.Append(ex);
			}
		}

		/// <summary>
		/// Only polygons get the text placed at their centroid and added to the container; for
		/// other geometry the element is returned without geometry and is not added.
		/// </summary>
		private IElement ShowText(string sText, IGeometry pGeo)
		{
			ITextElement pTxtElement = new TextElementClass();
			ITextSymbol pSymbol = GetDisplayTextSymbol();
			pTxtElement.Symbol = pSymbol;
			pTxtElement.Text = sText;

			if (pGeo.GeometryType == esriGeometryType.esriGeometryPolygon)
			{
				IArea pTempArea = (IArea)pGeo;
				IElementProperties pElementRoperties = pTxtElement as IElementProperties;
				if (pElementRoperties != null)
					pElementRoperties.Name = Name;
				((IElement)pTxtElement).Geometry = pTempArea.Centroid;
				IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)_hookHelper.ActiveView;
				pGraphicsContainer.AddElement((IElement)pTxtElement, 0);
			}
			return (IElement)pTxtElement;
		}

		/// <summary>
		/// Only the most recently drawn shape is tracked, because each finished polygon overwrites
		/// _ShapeElement, so earlier shapes stay on the map.
		/// </summary>
		public void ClearAllSelfElements()
		{
			ClearElement(_TextElement);
			ClearElement(_ShapeElement);
			_hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
		}
		private void AddElement(IElement element)
		{
			IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)_hookHelper.ActiveView;
			if (element != null && pGraphicsContainer != null)
			{
				try
				{
					IElementProperties pElementProperties = element as IElementProperties;
					if (pElementProperties != null)
					{
						pElementProperties.Name = Name;
					}
					// Index 0 is passed as the z-order for the inserted element; failures here are
					// silently swallowed.
					pGraphicsContainer.AddElement(element, 0);
				}
				catch { }
			}
		}
		private void ClearElement(IElement element)
		{
			IGraphicsContainer pGraphicsContainer = (IGraphicsContainer)_hookHelper.ActiveView;
			if (element != null && pGraphicsContainer != null)
			{
				try
				{
					// A delete that throws, for example for an element no longer in the container,
					// is swallowed.
					pGraphicsContainer.DeleteElement(element);
				}
				catch { }
			}
		}
		/// <summary>
		/// 当工具被加载到系统上的时回调函数
		/// </summary>
		/// <param name="hook"></param>
		public override void OnCreate(object hook)
		{
			_hookHelper.Hook = hook;
		}

		#region Overriden Class Methods

		/// <summary>
		/// 双击最后一个点添加一个要素
		/// </summary>
		public override void OnDblClick()
		{
			// Coordinates are irrelevant here because finishing uses the feedback's own points.
			DrawPolygon(0, 0, 3);
		}
		/// <summary>
		/// 当鼠标按键按下时的触发函数
		/// </summary>
		/// <param name="Button"></param>
		/// <param name="Shift"></param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		public override void OnMouseDown(int Button, int Shift, int X, int Y)
		{
			switch (Button)
			{
				// Only the left button (1) adds vertices; other buttons do nothing.
				case 1:
					DrawPolygon(X, Y, 1);
					break;
				case 2:
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// 当鼠标键抬起时执行
		/// </summary>
		/// <param name="Button"></param>
		/// <param name="Shift"></param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		public override void OnMouseUp(int Button, int Shift, int X, int Y)
		{
		}
		/// <summary>
		/// 当鼠标在活动的视图窗口移动时触发
		/// </summary>
		/// <param name="Button"></param>
		/// <param name="Shift"></param>
		/// <param name="X"></param>
		/// <param name="Y"></param>
		public override void OnMouseMove(int Button, int Shift, int X, int Y)
		{
			DrawPolygon(X, Y, 2);
		}
		/// <summary>
		/// 当键盘按键抬起时被触发
		/// </summary>
		/// <param name="keyCode"></param>
		/// <param name="Shift"></param>
		public override void OnKeyUp(int keyCode, int Shift)
		{
			if (keyCode == Convert.ToInt32(Keys.Escape))//退出整个工具
			{
				// Escape abandons the sketch without adding an element. _pointColn is left as is,
				// but a fresh one replaces it on the next first click.
				if (_newPolygonFeedback != null)
				{
					_newPolygonFeedback.Stop();
					_newPolygonFeedback = null;
				}
			}
			base.OnKeyUp(keyCode, Shift);
		}

		/// <summary>
		/// 工具是否可用
		/// </summary>
		public override bool Enabled
		{
			get
			{
				// The tool stays disabled until the hook exposes a focus map.
				if (_hookHelper.FocusMap == null)
				{
					return false;
				}
				return true;
			}
		}

		#endregion
	}
}
