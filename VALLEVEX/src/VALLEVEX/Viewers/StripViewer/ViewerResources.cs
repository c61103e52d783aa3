namespace VALLEVEX.Viewers.StripViewer
{
	using System.Windows;

	/// <summary>
	/// Resources of the strip viewer's drawing.
	/// </summary>
	internal static class ViewerResources
	{
		/// <summary>The font family of the caliper label: the system's message font.</summary>
		internal static string CVM
		{
			get { return SystemFonts.MessageFontFamily.Source; }
		}
	}
}
