using System;
using System.Windows;
using System.Windows.Documents;
using VALLEVEX.Controls;

namespace VALLEVEX.Data
{
    /// <summary>
    /// A dialog window that shades its owner: while the dialog is shown, the owner's content is
    /// greyed out, and the shade is taken away when the dialog closes.
    /// </summary>
    public class ShaderWindow : Window
    {
        private GreyOutAdorner shade;
        private AdornerLayer shadedLayer;

        public ShaderWindow()
            : this(WindowStartupLocation.CenterOwner)
        {
        }

        public ShaderWindow(WindowStartupLocation startupLocation)
        {
            WindowStartupLocation = startupLocation;
            ShowInTaskbar = false;
            Loaded += OnShaderWindowLoaded;
            Closed += OnShaderWindowClosed;
        }

        public void SetOwner(Window owner)
        {
            Owner = owner;
        }

        private void OnShaderWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (shade != null || Owner == null)
                return;

            UIElement ownerContent = Owner.Content as UIElement;
            if (ownerContent == null)
                return;

            shadedLayer = AdornerLayer.GetAdornerLayer(ownerContent);
            if (shadedLayer == null)
                return;

            shade = new GreyOutAdorner(ownerContent);
            shadedLayer.Add(shade);
        }

        private void OnShaderWindowClosed(object sender, EventArgs e)
        {
            if (shade == null)
                return;

            shadedLayer.Remove(shade);
            shade = null;
            shadedLayer = null;
        }
    }
}
