/*
 * Shows a busy overlay over an element: the ShaderAdorner rectangle plus a centered rounded box
 * holding a localized message. The Show dependency property sets Visibility through OnShowChanged,
 * and IsActive is another name for it. RunSynchronously sets Show, the wait cursor and the undo
 * and close-record flags around a caller's action on the calling thread. Its finally block
 * restores them even when the action throws. The message text, brushes and lock object are static,
 * so every instance shares them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Input;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Tools.Undo;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using Rendering;
using EcgReport;

namespace VALLEVEX
{
	public partial class WaitShaderAdorner : ShaderAdorner
	{
		/// <summary>
		/// Shared by all instances and rewritten whenever any instance's OnCultureChanged runs.
		/// </summary>
		static string message;	//窗口打开时弹出的提示框内容
		static Brush messageBackground;	//提示框颜色
		static Brush messageBorder;	//边框颜色
		// 可以添加显示属性
		public static readonly DependencyProperty ShowProperty;
		static object syncRoot;	// used for locking critical region

		public bool Show
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (bool)GetValue(ShowProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ShowProperty, value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WaitShaderAdorner wsa = d as WaitShaderAdorner;
			// For example, setting Show to true makes the overlay Visible, and false makes it
			// Collapsed, so it takes no layout space and is not drawn.
			wsa.Visibility = (bool)e.NewValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCultureChanged(object sender, EventArgs e)
		{
			message = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(2236), (string)Resources2.StringTable.ubw(2352));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static WaitShaderAdorner()
		{
			message = LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(2236), (string)Resources2.StringTable.ubw(2352));

			//注册绑定显示属性
			ShowProperty = DependencyProperty.Register((string)Resources2.StringTable.ubw(64682), typeof(bool), typeof(WaitShaderAdorner), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnShowChanged)));
			// Needs MainWindow.Instance to exist when this type is first used, and FindResource
			// throws if the key is not found.
			messageBackground = (Brush)MainWindow.Instance.FindResource(Resources2.StringTable.ubw(4548));
			messageBorder = Brushes.Gray;

			syncRoot = new object();
		}

		/// <summary>
		/// Starts hidden (Show false): the overlay appears only while IsActive/Show is on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WaitShaderAdorner(UIElement adornedElement) : base(adornedElement)
		{
			// Matches Show's default of false, since OnShowChanged runs only when the value
			// actually changes.
			Visibility = System.Windows.Visibility.Collapsed;
			VALLEVEX.Data.Nerves.CultureChangeEventHandler += OnCultureChanged;
		}

		/// <summary>
		/// The name the main window uses for Show.
		/// </summary>
		public bool IsActive
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Show;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				Show = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnRender(DrawingContext drawingContext)
		{
			FrameworkElement main;	// 主窗口
			Rect bounds;	// 调整窗口尺寸
			// typeface and glyphtypeface are used for measuring text size
			Typeface typeface;	// 指定字体
			GlyphTypeface glyphTypeface;	// glyph字体 
			int fontSize = 25;	// 字体大小
			Size textSize;	// 文字大小

			main = (FrameworkElement)AdornedElement;
			bounds = new Rect(0, 0, main.ActualWidth, main.ActualHeight);

			drawingContext.DrawRectangle(Background, StrokeBorder, bounds);

			typeface = new Typeface((FontFamily)((Control)MainWindow.Instance).FontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
			glyphTypeface = new GlyphTypeface();
			typeface.TryGetGlyphTypeface(out glyphTypeface);
			textSize = ChartRenderer.MeasureGlyphAdvances(typeface, glyphTypeface, message, fontSize);

			// Adds 20 units of padding on each side. A message measuring 200 by 30 gives a 240 by
			// 70 box, which on an 800 by 600 adorner sits at (280, 265).
			textSize.Width += 40;
			textSize.Height += 40;
			drawingContext.DrawRoundedRectangle(messageBackground, new Pen(messageBorder, 2), new Rect(new Point(this.ActualWidth / 2 - textSize.Width / 2, ActualHeight / 2 - textSize.Height / 2), textSize), 10, 10);

			// The +20 offsets place the text inside the padding, at (300, 285) in the example
			// above.
			drawingContext.DrawText(new FormattedText(
				message,
				CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				typeface,
				fontSize,
				Brushes.Black),
				new Point(this.ActualWidth / 2 - textSize.Width / 2 + 20,  // 居中对齐
				this.ActualHeight / 2 - textSize.Height / 2 + 20));

			base.OnRender(drawingContext);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RunSynchronously(Action action, bool hideShader = false)
		{
			// Turned off before anything else, so both flags are already off even if showing the
			// overlay throws.
			UndoManager.Instance.CanUndo = false;
			MainWindow.Instance.CloseRecordButtonIsEnabled = false;
			try
			{
				// With hideShader true, the action runs with no overlay or cursor change, but the
				// undo and close-record flags are still toggled.
				if (!hideShader)
				{
					lock (syncRoot)
					{
						Mouse.PrimaryDevice.SetCursor(Cursors.Wait);
						Mouse.PrimaryDevice.UpdateCursor();
						// Set after the wait cursor and before DoEvents, so the overlay is already
						// marked visible when the action starts.
						Show = true;
						MainWindow.Instance.DoEvents();
					}
				}
				action();
			}
			finally
			{
				if (!hideShader)
				{
					Mouse.PrimaryDevice.SetCursor(null);
					Mouse.PrimaryDevice.UpdateCursor();
					Show = false;
				}
				// Recomputed from the undo history rather than put back to its old value, so zero
				// Steps leaves CanUndo false.
				UndoManager.Instance.CanUndo = UndoManager.Instance.Steps > 0;
				MainWindow.Instance.CloseRecordButtonIsEnabled = true;
			}
		}
	}
}
