using System.Windows.Controls;

namespace VALLEVEX.Viewers
{
	public partial class ChangeEventView: UserControl
	{
		/// <summary>
		/// Lists the EventTypesAllowed of its ChangeEventViewModel (the DataContext) as menu items.
		/// </summary>
		public ChangeEventView()
		{
			InitializeComponent();
		}
	}
}
