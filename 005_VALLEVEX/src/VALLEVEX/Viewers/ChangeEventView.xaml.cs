using System.Windows.Controls;

namespace VALLEVEX.Viewers
{
	public partial class ChangeEventView: UserControl
	{
	}
}
