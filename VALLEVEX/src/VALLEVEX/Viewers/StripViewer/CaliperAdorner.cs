namespace VALLEVEX.Viewers.StripViewer
{
	using System.Globalization;
	using System.Windows;
	using System.Windows.Documents;
	using System.Windows.Media;

	/// <summary>
	/// Adorner for displaying caliper.
	/// </summary>
	public partial class CaliperAdorner : Adorner
	{
		private readonly bool mbShowCaliper;
		private readonly string mstrLabelText;
		private readonly Point mstrPoint;

		/// <summary>
		/// A caliper label with the given text, its box's top left corner at the point.
		/// </summary>
		public CaliperAdorner( UIElement adornedElement, string labelText, Point point, bool showCaliper )
			: base( adornedElement )
		{
			this.mstrLabelText = labelText;
			this.mstrPoint = point;
			this.mbShowCaliper = showCaliper;
		}

		/// <summary>
		/// Draws the caliper.
		/// </summary>
		/// <param name="drawingContext">The DrawingContext used to draw the caliper.</param>
		protected override void OnRender( DrawingContext drawingContext )
		{
			if ( !this.mbShowCaliper )
			{
				return;
			}

			Rect rect = new Rect( base.AdornedElement.RenderSize );
			// Below 200 by 200 in either dimension nothing is drawn, so the fixed 140 by 60 box
			// never covers most of a small strip.
			if ( rect.Width < 200.0 || rect.Height < 200.0 )
			{
				return;
			}

			string text = this.mstrLabelText;
			FormattedText formattedText = new FormattedText( text, CultureInfo.GetCultureInfo( Resources2.StringTable.ubw( 5880 ) ), FlowDirection.LeftToRight, new Typeface( ViewerResources.CVM ), 11.0, Brushes.Black );
			// Text is capped at the box size, so a long label wraps and is trimmed instead of
			// spilling outside the rounded box.
			formattedText.MaxTextWidth = 140.0;
			formattedText.MaxTextHeight = 60.0;
			formattedText.SetFontWeight( FontWeights.Bold );

			// Alpha 180 of 255 leaves the trace faintly visible behind the box.
			drawingContext.DrawRoundedRectangle( new SolidColorBrush( Color.FromArgb( 180, 255, 255, 255 ) ), new Pen( Brushes.Black, 1.0 ), new Rect( this.mstrPoint, new Size( 140.0, 60.0 ) ), 5.0, 5.0 );
			// The 2-pixel shift keeps the text clear of the left border.
			drawingContext.DrawText( formattedText, new Point( this.mstrPoint.X + 2.0, this.mstrPoint.Y ) );
		}
	}
}
