/*
 * Shows a splash window that fades out rather than closing at once. Every close request is
 * cancelled in OnClosing and replaced by an opacity animation lasting fadeOutSeconds. When the
 * animation ends, a flag is set and Close runs again, and this time it goes through. The window
 * asks to close as soon as it is activated, when its link is followed, or when the computed load
 * progress reaches exactly 100. OnAssemblyLoad computes that progress from module counts and posts
 * it to the window's dispatcher.
 */
namespace VALLEVEX.Controls
{
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;
    using System.Windows.Threading;

    public partial class SplashWindow : System.Windows.Window
    {
        /// <summary>
        /// Seconds the fade-out animation lasts.
        /// </summary>
        private int fadeOutSeconds;
        /// <summary>
        /// Set only by FadeOut_Completed, so the second Close passes through OnClosing instead of
        /// starting another fade.
        /// </summary>
        private bool fadeOutCompleted;

        public SplashWindow()
        {
            this.InitializeComponent();
            this.Dispatcher.ShutdownStarted += new System.EventHandler(this.OnDispatcherOnShutdownStarted);
            // Activation requests a close right away, which in practice starts the fade.
            this.Activated += new System.EventHandler(this.this_Activated);
            return;
        }

        /// <summary>
        /// The parameterless constructor leaves fadeOutSeconds at 0, which gives a zero-length
        /// fade.
        /// </summary>
        public SplashWindow(int fadeOutSeconds)
            : this()
        {
            this.fadeOutSeconds = fadeOutSeconds;
        }

        private void this_Activated(object sender, System.EventArgs e)
        {
            Close();
            return;
        }

        private void OnDispatcherOnShutdownStarted(object sender, System.EventArgs e)
        {
            return;
        }

        private void OnAssemblyLoad(object sender, System.AssemblyLoadEventArgs args)
        {
            Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            int referencedAssemblies = Application.ResourceAssembly.GetReferencedAssemblies().Length;
            int loadedModules = 0;
            foreach (Assembly assembly in assemblies)
            {
                loadedModules += assembly.GetLoadedModules().Length;
            }

            // This equals loadedModules * 100 / referencedAssemblies, so 40 referenced assemblies
            // and 20 modules give 50, and the result can go above 100.
            double percentage = 100d / ((double)referencedAssemblies / (double)loadedModules);
            // Posted at Send priority so that the progress bar is set on the window's dispatcher
            // thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new System.Action(() => this.UpdateProgress(percentage)));
        }

        private void UpdateProgress(double percentage)
        {
            this.progressBar.Value = percentage;
            // Only an exact 100 closes the window, and larger values do not.
            if (percentage == 100d)
            {
                this.Close();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (this.fadeOutCompleted)
            {
                return;
            }

            // Cancels this first close request and animates opacity down to 0 in its place; the
            // animation's completion performs the real close.
            e.Cancel = true;
            System.Windows.Media.Animation.DoubleAnimation fadeOut = new System.Windows.Media.Animation.DoubleAnimation(0.0d, System.TimeSpan.FromSeconds((double)this.fadeOutSeconds));
            fadeOut.Completed += new System.EventHandler(this.FadeOut_Completed);
            this.BeginAnimation(System.Windows.UIElement.OpacityProperty, fadeOut);
        }

        private void FadeOut_Completed(object sender, System.EventArgs e)
        {
            this.fadeOutCompleted = true;
            this.Close();
            return;
        }

        private void lanriviaLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Opens the link's address with the system shell, marks the navigation as handled so
            // the window does not navigate, and then starts the fade-out close.
            string navigateUri = ((Hyperlink)sender).NavigateUri.ToString();
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(navigateUri));
            e.Handled = true;
            Close();
            return;
        }
    }
}
