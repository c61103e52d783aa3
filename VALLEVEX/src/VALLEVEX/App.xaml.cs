using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization.DefaultSettings;

namespace VALLEVEX
{
    /// <summary>
    /// The application: loads the settings, chooses the mode they ask for, and shows the main
    /// window with the window template and brushes it looks up.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Where the studies are kept: local files (stand-alone) or the DALLEDOR database. Taken
        /// from the setup at start; a change in the setup takes effect after a restart.
        /// </summary>
        public enum ApplicationMode
        {
            StandAlone,
            DALLEDOR
        }

        internal static ApplicationMode Mode;

        /// <summary>
        /// Mode 3 accepts recordings from any recorder (Datrix downloads, unencrypted Tordalin
        /// records). Nothing in the program sets it.
        /// </summary>
        internal static int AppMode;

        /// <summary>The record being read has 12 channels.</summary>
        internal static bool IsTwelveChannelRecord;

        /// <summary>Quick prints put one strip on a page whatever the channel count.</summary>
        internal static bool SingleStripReport;

        /// <summary>Runs from the first use of App until the main window has finished loading.</summary>
        internal static readonly Stopwatch StartupStopwatch = Stopwatch.StartNew();

        /// <summary>When set, the main window closes without asking to save.</summary>
        internal static bool IsClosingHandled;

        internal static bool dataToolIsUsing;

        /// <summary>
        /// Stops the analysis that runs (the window is closing while it still works).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopAnalysis()
        {
            VALLEVEX.Detection.ALG.Cancel();
        }

        /// <summary>
        /// Frees what the closed documents left behind, finalizers included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The main window's load ends the indented startup block of the trace.
            Trace.Indent();

            // The readers' sample cache and the filter's split files are written into the
            // temporary folder, which each start makes anew.
            VALLEVEX.IO.FileHelper.CleanTemporaryFiles();

            // Personal settings first; the shared file then overrides the settings it holds.
            IOSettingsSerializer.LoadPersonalSettings();
            IOSettingsSerializer.LoadCommonSettings();

            Mode = ProgramData.CurrentSetup.IsStandAlone ? ApplicationMode.StandAlone : ApplicationMode.DALLEDOR;

            AddWindowResources();

            VALLEVEX.MainWindow window = new VALLEVEX.MainWindow();
            MainWindow = window;

            // Stand-alone studies are files in the records folder: the records list is opened
            // once here, as the setup does after a change of the folders, and rebuilt from the
            // folder when it names studies that are gone.
            if (Mode == ApplicationMode.StandAlone)
            {
                window.RecordsList.InitializeList();

                if (!window.RecordsList.patientRecordsManager.ValidateRecords(false))
                {
                    window.RecordsList.ReloadList();
                }
            }

            window.Show();
        }

        /// <summary>
        /// The resources the main window and its overlays find by hidden keys and part names: the
        /// window style with its template, and the two gradient brushes of messages and overlays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddWindowResources()
        {
            LinearGradientBrush background = new LinearGradientBrush(Colors.White, Colors.LightSteelBlue, 90d);
            LinearGradientBrush border = new LinearGradientBrush(Colors.SteelBlue, Colors.DarkSlateGray, 90d);
            Resources[Resources2.StringTable.ubw(4548)] = background;
            Resources[Resources2.StringTable.ubw(4572)] = border;

            Style style = new Style(typeof(VALLEVEX.MainWindow));
            style.Setters.Add(new Setter(Control.TemplateProperty, CreateMainWindowTemplate()));
            Resources[typeof(VALLEVEX.MainWindow)] = style;
        }

        /// <summary>
        /// The window frame: a title row (title, debug label, menu and the five buttons the window
        /// wires by name) above the content, which sits in an adorner layer for the wait shader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ControlTemplate CreateMainWindowTemplate()
        {
            FrameworkElementFactory frame = new FrameworkElementFactory(typeof(Border), "MainWindowTemplate");
            frame.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            frame.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            frame.SetValue(Border.BorderThicknessProperty, new Thickness(1));

            FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
            frame.AppendChild(dock);

            FrameworkElementFactory header = new FrameworkElementFactory(typeof(DockPanel));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(Panel.BackgroundProperty, Brushes.WhiteSmoke);
            dock.AppendChild(header);

            // Right-hand buttons, outermost first: close, maximize, minimize, undo, close record.
            AddHeaderButton(header, Resources2.StringTable.ubw(126354), "X");
            AddHeaderButton(header, Resources2.StringTable.ubw(126486), "[ ]");
            AddHeaderButton(header, Resources2.StringTable.ubw(126514), "_");
            AddHeaderButton(header, Resources2.StringTable.ubw(126378), "Undo");
            AddHeaderButton(header, Resources2.StringTable.ubw(126450), "Close record");

            FrameworkElementFactory logo = new FrameworkElementFactory(typeof(TextBlock), "LogoImg");
            logo.SetValue(DockPanel.DockProperty, Dock.Left);
            logo.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(Window.TitleProperty));
            logo.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            logo.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 6, 0));
            logo.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            header.AppendChild(logo);

            FrameworkElementFactory debugText = new FrameworkElementFactory(typeof(Label), "debugText");
            debugText.SetValue(DockPanel.DockProperty, Dock.Left);
            debugText.SetValue(Control.ForegroundProperty, Brushes.Transparent);
            header.AppendChild(debugText);

            FrameworkElementFactory menu = new FrameworkElementFactory(typeof(HeaderedContentControl), "MainMenu");
            menu.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            header.AppendChild(menu);

            FrameworkElementFactory adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            dock.AppendChild(adorner);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            adorner.AppendChild(content);

            ControlTemplate template = new ControlTemplate(typeof(VALLEVEX.MainWindow));
            template.VisualTree = frame;
            return template;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddHeaderButton(FrameworkElementFactory header, string name, string text)
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button), name);
            button.SetValue(DockPanel.DockProperty, Dock.Right);
            button.SetValue(ContentControl.ContentProperty, text);
            button.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            button.SetValue(FrameworkElement.MinWidthProperty, 28d);
            header.AppendChild(button);
        }
    }
}
