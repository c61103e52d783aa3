/*
 * Converts between WPF screen units and millimetres on the primary monitor, and builds tiled grid
 * brushes for screen and print. The static constructor reads the main device mode once into
 * _mainDeviceLimits. Each conversion derives a millimetres-per-pixel pitch from that physical
 * resolution, or from the WPF screen size when it is absent, and from the configured display size,
 * then scales it per axis by the physical-to-WPF ratio. The screen grid brush is rebuilt on each
 * access through those conversions, while the two print brushes are built once with fixed
 * dimensions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;

namespace DisplayMetrics
{
	internal static class ScreenMetrics
	{
		/// <summary>
		/// Set only by the static constructor; when it is null, both delta ratios are 1.0 and the
		/// pitch uses the WPF screen size.
		/// </summary>
		private static NativeMethods.DEVMODE? _mainDeviceLimits;
		private static DrawingBrush _gridBrushForPrintFrozen;
		private static DrawingBrush _gridBrushForPrintNotFrozen;

		public static double DotPidthWhidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				double Diagonal;
				if (ScreenMetrics._mainDeviceLimits != null)
					//всегда физическое разрешение, вместо виртуального
					Diagonal = Math.Sqrt(Math.Pow((double)ScreenMetrics._mainDeviceLimits.Value.dmPelsWidth, 2.0) + Math.Pow(ScreenMetrics._mainDeviceLimits.Value.dmPelsHeight, 2.0));
				else
					//по умолчанию - виртуальное разрешение
					Diagonal = Math.Sqrt(Math.Pow(SystemParameters.PrimaryScreenWidth, 2.0) + Math.Pow(SystemParameters.PrimaryScreenHeight, 2.0));

				// The 25.4 factor makes DisplaySize a diagonal in inches; for example, at
				// 1920x1080 physical the diagonal is about 2202.9, which gives about 91.79 pixels
				// per inch for 24 and a result of 0.277 mm per pixel.
				double pernDip = Diagonal / ProgramData.CurrentSetup.DisplaySize;
				return Math.Round((25.4 / pernDip), 3); //для перевода dip в мм
			}
		}

		private static double _dotPidthWhidth
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Turns the pitch per physical pixel into a pitch per WPF unit; for example, 0.277
				// times 1.25 gives about 0.346 mm.
				return ScreenMetrics.DotPidthWhidth * ScreenMetrics.Width_delta;
			}
		}

		private static double _dotPidthHeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ScreenMetrics.DotPidthWhidth * ScreenMetrics.Height_delta;
			}
		}

		public static double Width_delta
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (ScreenMetrics._mainDeviceLimits != null)
				{
					// Physical width over WPF width; for example, 1920 physical pixels over a WPF
					// width of 1536 gives 1.25, while equal values give 1.0.
					return ((double)ScreenMetrics._mainDeviceLimits.Value.dmPelsWidth) / SystemParameters.PrimaryScreenWidth;
				}
				return 1.0;
			}
		}

		public static double Height_delta
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (ScreenMetrics._mainDeviceLimits != null)
				{
					return ((double)ScreenMetrics._mainDeviceLimits.Value.dmPelsHeight) / SystemParameters.PrimaryScreenHeight;
				}
				return 1.0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double ScaleByDotPitch(double mmx, int zoom)
		{
			// Converts a length in millimetres to WPF units and divides by zoom as well; for
			// example, 10 mm at a pitch of 0.346 and a zoom of 2 gives about 14.4.
			return mmx / (ScreenMetrics._dotPidthWhidth * (double)zoom);
		}

		public static double Width_pix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SystemParameters.PrimaryScreenWidth;
			}
		}

		public static double Height_pix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return SystemParameters.PrimaryScreenHeight;
			}
		}

		public static Size Resolution
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Size(ScreenMetrics.Width_pix, ScreenMetrics.Height_pix);
			}
		}

		public static double Width_mm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// WPF width times the scaled pitch gives the physical screen width; for example,
				// 1536 times 0.346 gives about 532 mm.
				return ScreenMetrics._dotPidthWhidth * ScreenMetrics.Width_pix;
			}
		}

		public static double Height_mm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ScreenMetrics._dotPidthHeight * ScreenMetrics.Height_pix;
			}
		}

		public static Size ScreemSize_in_mm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new Size(ScreenMetrics.Width_mm, ScreenMetrics.Height_mm);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double WidthPixelsToMillimeters(double m)
		{
			return m * ScreenMetrics._dotPidthWhidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double HeightPixelsToMillimeters(double m)
		{
			return m * ScreenMetrics._dotPidthHeight;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double WidthMillimetersToPixels(double pix)
		{
			return pix / ScreenMetrics._dotPidthWhidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double HeightMillimetersToPixels(double piy)
		{
			return piy / ScreenMetrics._dotPidthHeight;
		}

		public static DrawingBrush GridBrushForWPF
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A new frozen brush on every read, so it follows the current DisplaySize instead
				// of a cached value.
				return ScreenMetrics.CreateScreenGridBrush();
			}
		}

		public static DrawingBrush GridBrushForPrintFrozen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ScreenMetrics._gridBrushForPrintFrozen;
			}
		}

		public static DrawingBrush GridBrushForPrintNotFrozen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ScreenMetrics._gridBrushForPrintNotFrozen;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static DrawingBrush CreatePrintGridBrush(bool frozen)
		{
			// Fixed tile size that does not depend on the screen pitch, so printed cells keep the
			// same size whatever monitor is attached.
			double num = 37.79527559055118;
			double width = num * 0.5;
			double height = num * 0.5;
			DrawingGroup drawingGroup = new DrawingGroup();
			GeometryDrawing geometryDrawing = new GeometryDrawing();

			GeometryDrawing backgroundDrawing = new GeometryDrawing();
			// The white background is added first so that the lines added after it are drawn on
			// top.
			drawingGroup.Children.Add(backgroundDrawing);
			GeometryGroup backgroundGroup = new GeometryGroup();
			backgroundDrawing.Geometry = backgroundGroup;
			backgroundDrawing.Brush = Brushes.White;
			RectangleGeometry rectangleGeometry = new RectangleGeometry();
			rectangleGeometry.Rect = new Rect(0.0, 0.0, width, height);
			backgroundGroup.Children.Add(rectangleGeometry);
			drawingGroup.Children.Add(geometryDrawing);

			Pen pen = new Pen();
			pen.Thickness = 0.5;
			pen.Brush = new SolidColorBrush(Color.FromRgb(236, 195, 174));
			geometryDrawing.Pen = pen;
			GeometryGroup geometryGroup = new GeometryGroup();
			geometryDrawing.Geometry = geometryGroup;
			double stepX = width / 5.0;
			double stepY = height / 5.0;
			// Four interior lines per axis split the tile into five strips, each shifted by a
			// tenth of a step.
			for (int i = 1; i < 5; i++)
			{
				geometryGroup.Children.Add(new LineGeometry(new Point(stepX * i + stepX / 10.0, 0.0), new Point(stepX * i + stepX / 10.0, height)));
				geometryGroup.Children.Add(new LineGeometry(new Point(0.0, stepY * i + stepY / 10.0), new Point(width, stepY * i + stepY / 10.0)));
			}

			pen = new Pen();
			pen.Thickness = 1.0;
			// The square start cap extends each border line back over the origin, so the tile
			// corner is filled.
			pen.StartLineCap = PenLineCap.Square;
			pen.Brush = new SolidColorBrush(Color.FromArgb(255, 235, 179, 144));
			GeometryDrawing borderDrawing = new GeometryDrawing();
			drawingGroup.Children.Add(borderDrawing);
			GeometryGroup borderGroup = new GeometryGroup();
			borderDrawing.Geometry = borderGroup;
			borderDrawing.Pen = pen;
			// Only the left and top edges are drawn; when the tile repeats, each tile's left and
			// top edges also serve as the right and bottom edges of its neighbours.
			borderGroup.Children.Add(new LineGeometry(new Point(0.0, 0.0), new Point(0.0, height)));
			borderGroup.Children.Add(new LineGeometry(new Point(0.0, 0.0), new Point(width, 0.0)));

			DrawingBrush drawingBrush = new DrawingBrush(drawingGroup);
			drawingBrush.TileMode = TileMode.Tile;
			drawingBrush.Viewport = new Rect(0.0, 0.0, width, height);
			drawingBrush.ViewportUnits = BrushMappingMode.Absolute;
			// The unfrozen brush can still be modified by callers; the frozen copy from
			// GetAsFrozen cannot be changed and can be used across threads.
			if (!frozen)
			{
				return drawingBrush;
			}
			return drawingBrush.GetAsFrozen() as DrawingBrush;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static DrawingBrush CreateScreenGridBrush()
		{
			// The cell size comes from the screen pitch, so each cell spans 5 mm on the monitor;
			// for example, at 0.346 mm per unit that is about 14.4 units, with minor lines about
			// 2.9 units apart.
			double num = ScreenMetrics.WidthMillimetersToPixels(5.0);      //Ширина клетки
			double num2 = ScreenMetrics.HeightMillimetersToPixels(5.0);    //Высота клетки
			DrawingGroup drawingGroup = new DrawingGroup();
			GeometryDrawing geometryDrawing = new GeometryDrawing();
			GeometryDrawing geometryDrawing2 = new GeometryDrawing();
			drawingGroup.Children.Add(geometryDrawing2);
			GeometryGroup geometryGroup = new GeometryGroup();
			geometryDrawing2.Geometry = geometryGroup;
			geometryDrawing2.Brush = Brushes.White;
			RectangleGeometry rectangleGeometry = new RectangleGeometry();
			rectangleGeometry.Rect = new Rect(0.0, 0.0, num, num2);
			geometryGroup.Children.Add(rectangleGeometry);
			drawingGroup.Children.Add(geometryDrawing);

			Pen pen = new Pen();
			pen.Thickness = 0.5;
			// The pen brushes are frozen here, and the whole drawing group is frozen below, so
			// that the brush returned at the end can be fully frozen.
			pen.Brush = (SolidColorBrush)new SolidColorBrush(Color.FromArgb(255, 236, 195, 174)).GetAsFrozen();
			geometryDrawing.Pen = pen;
			GeometryGroup geometryGroup2 = new GeometryGroup();
			geometryDrawing.Geometry = geometryGroup2;
			double num3 = num / 5.0;
			double num4 = num2 / 5.0;
			for (int i = 1; i < 5; i++)
			{
				geometryGroup2.Children.Add(new LineGeometry(new Point(num3 * i + num3 / 10.0, 0.0), new Point(num3 * i + num3 / 10.0, num2)));
				geometryGroup2.Children.Add(new LineGeometry(new Point(0.0, num4 * i + num4 / 10.0), new Point(num, num4 * i + num4 / 10.0)));
			}

			pen = new Pen();
			pen.Thickness = 1.0;
			pen.StartLineCap = PenLineCap.Square;
			pen.Brush = (SolidColorBrush)new SolidColorBrush(Color.FromArgb(255, 235, 179, 144)).GetAsFrozen();
			GeometryDrawing geometryDrawing3 = new GeometryDrawing();
			drawingGroup.Children.Add(geometryDrawing3);
			GeometryGroup geometryGroup3 = new GeometryGroup();
			geometryDrawing3.Geometry = geometryGroup3;
			geometryDrawing3.Pen = pen;
			geometryGroup3.Children.Add(new LineGeometry(new Point(0.0, 0.0), new Point(0.0, num2)));
			geometryGroup3.Children.Add(new LineGeometry(new Point(0.0, 0.0), new Point(num, 0.0)));

			DrawingBrush drawingBrush = new DrawingBrush((DrawingGroup)drawingGroup.GetAsFrozen());
			drawingBrush.TileMode = TileMode.Tile;
			drawingBrush.Viewport = new Rect(0.0, 0.0, num, num2);
			drawingBrush.ViewportUnits = BrushMappingMode.Absolute;
			return drawingBrush.GetAsFrozen() as DrawingBrush;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ScreenMetrics()
		{
			// Runs before the brushes are built; the print brushes do not read it, but every pitch
			// and delta property does.
			ScreenMetrics._mainDeviceLimits = NativeMethods.TryGetMainDeviceMaxMode();
			ScreenMetrics._gridBrushForPrintFrozen = ScreenMetrics.CreatePrintGridBrush(true);
			ScreenMetrics._gridBrushForPrintNotFrozen = ScreenMetrics.CreatePrintGridBrush(false);
		}
	}
}
