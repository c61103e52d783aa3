using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Shows the application's name, version and copyright, taken from the assembly.
    /// </summary>
    public class AboutBox : Window
    {
        public AboutBox()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyName name = assembly.GetName();
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));

            Title = name.Name;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(12);
            panel.Children.Add(new TextBlock { Text = name.Name, FontWeight = FontWeights.Bold });
            panel.Children.Add(new TextBlock { Text = name.Version.ToString() });
            if (copyright != null)
                panel.Children.Add(new TextBlock { Text = copyright.Copyright });

            Button okButton = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 75, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (sender, e) => Close();
            panel.Children.Add(okButton);

            Content = panel;
        }
    }
}
