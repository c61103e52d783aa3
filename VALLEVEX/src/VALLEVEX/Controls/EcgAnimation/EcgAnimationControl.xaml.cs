using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VALLEVEX.Controls.EcgAnimation
{
    /// <summary>
    /// Animated ECG graphic.
    /// </summary>
    public partial class EcgAnimationControl : UserControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="EcgAnimationControl" /> class.
        /// </summary>
        public EcgAnimationControl()
        {
            // Builds the Canvas and Path declared in the XAML; the named fields AnimationLayer and
            // path stay null until this runs.
            InitializeComponent();
        }
    }
}
