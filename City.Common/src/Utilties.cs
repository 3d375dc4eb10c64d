/*
 * Static helpers over Module1 for colour conversion, class-handle release, managed-state
 * allocation and symbol previews. BitmapFromSymbol picks a method by the runtime type's full name
 * and calls BitmapFromPoint, Line or RegionSymbol. Each of these creates a 32-bit ARGB bitmap,
 * takes its device context, draws through a private Draw method with the symbol kind, calls
 * _uiFreeKerdrv on the context and then releases it. The colour helpers convert between
 * System.Drawing.Color and an engine colour number by way of separate R, G and B values.
 */
namespace City.Common;

public partial class Utilties
{
	public unsafe static int CSGetXClsIDByPtr(nint pXCls)
	{
		return Module1.CSGetXClsIDByPtr((void*)pXCls);
	}

	public static int AllocAfxManagedState()
	{
		return Module1._uiAllocAfxManagedState();
	}

	public static void FreeAfxManagedState(int state)
	{
		Module1._uiFreeAfxManagedState(state);
	}

	public unsafe static int UIShowColorPicker(int initColor)
	{
		// The three trailing arguments are always 0 here.
		return Module1._uiShowColorPicker(initColor, 0, 0, 0);
	}

	/// <summary>
	/// The engine colour number of an RGB colour.
	/// </summary>
	public unsafe static int GetColorNoByCOLORREF(int r, int g, int b)
	{
		return Module1.ColorNoFromRGB(r, g, b);
	}

	/// <summary>
	/// The RGB parts of an engine colour number.
	/// </summary>
	public unsafe static void GetCOLORREFByColorNo(int colorNo, out int r, out int g, out int b)
	{
		int red;
		int green;
		int blue;
		// The native call writes into three locals through their addresses; the values are then
		// copied to the out parameters.
		Module1.ColorNoToRGB(colorNo, &red, &green, &blue);
		r = red;
		g = green;
		b = blue;
	}

	/// <summary>
	/// Draws the symbol into rect of the device context; the three kinds are 1 point, 2 line and
	/// 3 region.
	/// </summary>
	private unsafe static void DrawPointSymbol(nint hdc, City.Data.PointSymbol pntSymbol, System.Drawing.Rectangle rect)
	{
		Module1._uiDrawSymbol(hdc, pntSymbol.Handle.ToPointer(), (int)SymbolType.Point, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	private unsafe static void DrawLineSymbol(nint hdc, City.Data.LineSymbol linSymbol, System.Drawing.Rectangle rect)
	{
		Module1._uiDrawSymbol(hdc, linSymbol.Handle.ToPointer(), (int)SymbolType.Line, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	private unsafe static void DrawRegionSymbol(nint hdc, City.Data.PolygonSymbol regSymbol, System.Drawing.Rectangle rect)
	{
		Module1._uiDrawSymbol(hdc, regSymbol.Handle.ToPointer(), (int)SymbolType.Region, rect.Left, rect.Top, rect.Width, rect.Height);
	}

	public static int GetColorNoByColor(System.Drawing.Color color)
	{
		// Alpha is dropped; only R, G and B are passed on.
		return GetColorNoByCOLORREF(color.R, color.G, color.B);
	}

	public static System.Drawing.Color GetColorByColorNo(int colorNo)
	{
		int g;
		int b;
		int r;
		GetCOLORREFByColorNo(colorNo, out r, out g, out b);
		// The three-argument FromArgb sets alpha to 255, so a translucent Color comes back opaque
		// after a round trip.
		return System.Drawing.Color.FromArgb(r, g, b);
	}

	public unsafe static System.Drawing.Bitmap BitmapFromPointSymbol(City.Data.PointSymbol pntSymbol, System.Drawing.Size size)
	{
		System.Drawing.Graphics graphics = null;
		System.Drawing.Bitmap bitmap = null;
		// A null symbol returns null and no bitmap is created.
		if (pntSymbol != null)
		{
			// Width and height must be positive, since the Bitmap constructor throws otherwise.
			bitmap = new System.Drawing.Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			graphics = System.Drawing.Graphics.FromImage(bitmap);
			System.IntPtr hdc = graphics.GetHdc();
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
			DrawPointSymbol(hdc, pntSymbol, rect);
			// _uiFreeKerdrv gets the context before ReleaseHdc hands it back to the Graphics.
			Module1._uiFreeKerdrv(hdc);
			graphics.ReleaseHdc();
			// graphics is non-null here, so both branches return the bitmap, which the caller then
			// owns and disposes.
			if (graphics != null)
			{
				graphics.Dispose();
				return bitmap;
			}

			return bitmap;
		}

		return null;
	}

	public unsafe static System.Drawing.Bitmap BitmapFromLineSymbol(City.Data.LineSymbol linSymbol, System.Drawing.Size size)
	{
		System.Drawing.Graphics graphics = null;
		System.Drawing.Bitmap bitmap = null;
		if (linSymbol != null)
		{
			bitmap = new System.Drawing.Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			graphics = System.Drawing.Graphics.FromImage(bitmap);
			System.IntPtr hdc = graphics.GetHdc();
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
			DrawLineSymbol(hdc, linSymbol, rect);
			Module1._uiFreeKerdrv(hdc);
			graphics.ReleaseHdc();
			if (graphics != null)
			{
				graphics.Dispose();
				return bitmap;
			}

			return bitmap;
		}

		return null;
	}

	public unsafe static System.Drawing.Bitmap BitmapFromRegionSymbol(City.Data.PolygonSymbol regSymbol, System.Drawing.Size size)
	{
		System.Drawing.Graphics graphics = null;
		System.Drawing.Bitmap bitmap = null;
		if (regSymbol != null)
		{
			bitmap = new System.Drawing.Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			graphics = System.Drawing.Graphics.FromImage(bitmap);
			System.IntPtr hdc = graphics.GetHdc();
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, size.Width, size.Height);
			DrawRegionSymbol(hdc, regSymbol, rect);
			Module1._uiFreeKerdrv(hdc);
			graphics.ReleaseHdc();
			if (graphics != null)
			{
				graphics.Dispose();
				return bitmap;
			}

			return bitmap;
		}

		return null;
	}

	public static System.Drawing.Bitmap BitmapFromSymbol(City.Data.IGeometrySymbol symbol, System.Drawing.Size size)
	{
		City.Data.PolygonSymbol polygonSymbol;
		City.Data.LineSymbol linSymbol;
		City.Data.PointSymbol pntSymbol = null;
		linSymbol = null;
		polygonSymbol = null;
		if (symbol != null)
		{
			// An exact full-name match, so a subclass of PointSymbol has a different name and
			// falls through to null.
			if (symbol.GetType().FullName == "City.Data.PointSymbol")
			{
				pntSymbol = (City.Data.PointSymbol)symbol;
				return BitmapFromPointSymbol(pntSymbol, size);
			}

			if (symbol.GetType().FullName == "City.Data.LineSymbol")
			{
				linSymbol = (City.Data.LineSymbol)symbol;
				return BitmapFromLineSymbol(linSymbol, size);
			}

			if (symbol.GetType().FullName == "City.Data.PolygonSymbol")
			{
				polygonSymbol = (City.Data.PolygonSymbol)symbol;
				return BitmapFromRegionSymbol(polygonSymbol, size);
			}

			// Any other symbol type returns null.
			return null;
		}

		return null;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public unsafe static bool FreeXClsByUrl(nint handleCls, int nXClsType)
	{
		// Any nonzero native result means true; unlike the CADImport release methods, this one
		// does not skip a zero handle.
		return Module1.CSFreeXClsPtr((void*)handleCls, nXClsType) != 0;
	}
}
