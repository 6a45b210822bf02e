/*
 * Places a 16-pixel picture marker at the map location of each left click and passes the new
 * element to subscribers of OnCheckRangeDrawed. OnCreate must run before any click, because it
 * sets the hook whose active view the mouse handler draws into. Screen pixels become map
 * coordinates through the active view's display transformation. A static helper also turns a
 * bitmap into a byte array, and RegionColor gets and sets a stored color.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.ADF.COMSupport;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using Valralia.ADF.GIS.Utility;
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
namespace Valralia.ADF.GIS.CheckerRules
{
	public class DrawDomjbCheckRegionTool : BaseTool
	{

		/// <summary>
		/// Signature for listeners that receive the element created by a click.
		/// </summary>
		public delegate void OnCheckRangeDrawedEventHandler(IElement element);
		/// <summary>
		/// Raised after each left click once the marker element has been added; nothing is raised
		/// when there are no subscribers.
		/// </summary>
		public event OnCheckRangeDrawedEventHandler OnCheckRangeDrawed;
		//当前地图
		IMapControl2 pMapcontrol;
		/// <summary>
		/// Created when the tool is constructed, so OnCreate only has to assign its Hook; its
		/// ActiveView is where markers are added.
		/// </summary>
		IHookHelper phookHelper = new HookHelperClass();
		private IColor _Color = null;

		public DrawDomjbCheckRegionTool()
		{
			//自身的构造函数
			try
			{
				// A crosshair cursor is shown while the tool is active.
				m_cursor = m_cursor = System.Windows.Forms.Cursors.Cross;        //设置光标
			}
			catch (System.Exception exception)
			{              
			}

		}

		/// <summary>
		/// Returns the encoded image bytes; the stream is closed in finally whether or not saving
		/// succeeds.
		/// </summary>
		public static byte[] BitmapToBytes(Bitmap Bitmap)
		{
			MemoryStream ms = null;
			try
			{
				ms = new MemoryStream();
				// Saving in the bitmap's own RawFormat keeps the bytes in the encoding it was
				// loaded from. Bitmaps created in memory have no such encoding and are saved as PNG.
				Bitmap.Save(ms, Bitmap.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid ? System.Drawing.Imaging.ImageFormat.Png : Bitmap.RawFormat);
				byte[] byteImage = new Byte[ms.Length];
				byteImage = ms.ToArray();
				return byteImage;
			}
			catch (ArgumentNullException ex)
			{
				throw ex;
			}
			finally
			{
				ms.Close();
			}
		}

		/// <summary>
		/// Keeps the hook in the hook helper, whose ActiveView the drawing code uses, and also as
		/// an IMapControl2 reference, which is null when the hook is not a map control.
		/// </summary>
		public override void OnCreate(object hook)
		{
			phookHelper.Hook = hook;
			pMapcontrol = hook as IMapControl2;
		}

		//鼠标按下，绘制方案成果范围可选区域
		public override void OnMouseDown(int Button, int Shift, int X, int Y)
		{

			// Only the left button (value 1) places a marker; right and middle clicks are ignored.
			if (Button != 1)
			{
				return;
			}

			IPoint pointScreen = new PointClass();
			pointScreen.PutCoords(X, Y);
			IPoint ptMap = GetMapCoordinatesFromScreenCoordinates(pointScreen, phookHelper.ActiveView);

			IPictureMarkerSymbol pPictureMarkerSymbol = new PictureMarkerSymbolClass();
			IRgbColor pColor1 = new RgbColorClass();
			pColor1.Red = 255;
			pColor1.Green = 255;
			pColor1.Blue = 255;
			// White pixels of the marker bitmap are drawn transparent.
			pPictureMarkerSymbol.BitmapTransparencyColor = pColor1;

			// The marker image is loaded from a path relative to the application's base directory.
			string filename = AppDomain.CurrentDomain.BaseDirectory + "Img\\PlanResultRegionTool\\default.bmp";
			pPictureMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureBitmap, filename);
			pPictureMarkerSymbol.Angle = 0.0;
			pPictureMarkerSymbol.Size = 16;
			pPictureMarkerSymbol.XOffset = 0;
			pPictureMarkerSymbol.YOffset = 0;

			IElement pElement = null;

			// A new GUID per click gives each created element its own identifier.
			string strGuid = System.Guid.NewGuid().ToString();

			// AddCreateElement returns the new element through pElement, which is then handed to
			// subscribers.
			DrawElementHelper.AddCreateElement(ptMap, phookHelper.ActiveView, pPictureMarkerSymbol as ISymbol, false, strGuid, out pElement);
			if (null != OnCheckRangeDrawed)
			{
				OnCheckRangeDrawed(pElement);
			}
		}

		/// <summary>
		/// 将设备坐标转化为地图坐标
		/// </summary>
		/// <param name="screenPoint"></param>
		/// <param name="activeView"></param>
		/// <returns></returns>
		public IPoint GetMapCoordinatesFromScreenCoordinates(IPoint screenPoint, IActiveView activeView)
		{
			// Returns null for a missing or empty point or a missing view instead of throwing.
			if (screenPoint == null || screenPoint.IsEmpty || activeView == null)
			{
				return null;
			}
			IScreenDisplay screenDisplay = activeView.ScreenDisplay;
			IDisplayTransformation displayTransformation = screenDisplay.DisplayTransformation;
			// Screen coordinates are truncated to whole pixels before mapping, e.g. 10.7 becomes
			// 10.
			return displayTransformation.ToMapPoint(((int)(screenPoint.X)), ((int)(screenPoint.Y)));
		}

		/// <summary>
		/// Converts a pixel position to map coordinates and adds it as a picture-marker geometry
		/// through DrawElementHelper.AddGeometryToMap.
		/// </summary>
		private void DrawPoint(IActiveView activeView, int x, int y)
		{
			if (activeView == null)
			{
				return;
			}
			IScreenDisplay screenDisplay = activeView.ScreenDisplay;
			IPictureMarkerSymbol pPictureMarkerSymbol = new PictureMarkerSymbolClass();
			IRgbColor pColor1 = new RgbColorClass();
			pColor1.Red = 255;
			pColor1.Red = 255;
			pColor1.Blue = 255;

			string filename = AppDomain.CurrentDomain.BaseDirectory + "Img\\PlanResultRegionTool\\default.bmp";
			pPictureMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureBitmap, filename);
			pPictureMarkerSymbol.Angle = 0.0;
			pPictureMarkerSymbol.Size = 16;
			pPictureMarkerSymbol.XOffset = 0;
			pPictureMarkerSymbol.YOffset = 0;

			ISymbol scrSymbol = (ISymbol)pPictureMarkerSymbol;
			IDisplayTransformation displayTransformation = screenDisplay.DisplayTransformation;
			IPoint point = displayTransformation.ToMapPoint(x, y);
			DrawElementHelper.AddGeometryToMap(point, phookHelper.ActiveView, false, true, scrSymbol);

		}

		public IColor RegionColor
		{
			get
			{
				return _Color;
			}
			set
			{
				_Color = value;
			}
		}




	}
}
