using System.Windows;
using System.Windows.Controls;

namespace VALLEVEX.Test
{
    /// <summary>
    /// Interaction logic for TestUserControl1.xaml
    /// </summary>
    public partial class TestUserControl1 : UserControl
    {
        public TestUserControl1()
        {
            // Builds the named tables declared in the XAML; they start empty and are filled by
            // other code.
            InitializeComponent();
        }
    }
}
