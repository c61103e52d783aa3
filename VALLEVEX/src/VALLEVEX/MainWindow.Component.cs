using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using VALLEVEX.Data;

namespace VALLEVEX
{
    /// <summary>
    /// Loads MainWindow.xaml onto the window and connects its named elements to the fields that
    /// MainWindow.xaml.cs declares, with their handlers.
    /// </summary>
    public sealed partial class MainWindow : Window, IComponentConnector
    {
        private bool _contentLoaded;

        /// <summary>
        /// The named elements of MainWindow.xaml; the position of a name is its connection id.
        /// </summary>
        private static readonly string[] ComponentNames = new string[]
        {
            "NH300V4MainWindow", "mainGrid", "mainDock", "statusBar", "tabGrid", "mainTab", "tabStart",
            "lanriviaLinkIm", "shadowEffect", "DownloadButton", "StartNextButton", "imageNext", "OpenButton",
            "setupBtn", "RecordsList", "tabPatient", "patientInfoCtrl", "PatientBackButton", "PatientNextButton",
            "tabAnalysis", "btnCancel", "btnResetSegments", "btnPrepareAnalysis", "btnBack", "btnAnalyze",
            "AnalyzeButtonText", "analyzePropView", "analysisTabEcgPreviewGBox", "analyzePageViewer",
            "tabTemplates", "templatesViewer", "tabEvents", "EventViewer", "tabPage", "pagePageViewer",
            "stripPageViewer", "tabGraphs", "graphsHrvView", "tabTabular", "tabReport", "reportViewer"
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            Uri resourceLocater = new Uri("/VALLEVEX;component/src/vallevex/mainwindow.xaml", UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);

            for (int i = 0; i < ComponentNames.Length; i++)
            {
                ((IComponentConnector)this).Connect(i, FindName(ComponentNames[i]));
            }

            // The strip follows and moves the page: bound by property, as XAML can't name it.
            this.stripPageViewer.SetBinding(Viewers.StripViewer.StripViewer.ActualSampleProperty, new Binding { Source = this.pagePageViewer, Path = new PropertyPath(Viewers.PageEcgViewer.CurrentBeatRefSampleProperty), Mode = BindingMode.TwoWay });

            ConnectMainMenu();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, OnUndoExecuted));

            // A record read in (Nerves.NewFileLoaded) opens the start tab's Next button again,
            // which RunStartupSequence closed, and shows the record's channels.
            Nerves.NewFileLoaded += new EventHandler(this.OnNewFileLoaded);

            // The constructor goes on to use Instance and the template's parts: both are ready now.
            Instance = this;
            ApplyTemplate();
            ContentPresenter presenter = FindContentPresenter(this);
            if (presenter != null)
            {
                presenter.ApplyTemplate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 0: this.NH300V4MainWindow = (MainWindow)target; return;
                case 1: this.mainGrid = (Grid)target; return;
                case 2: this.mainDock = (DockPanel)target; return;
                case 3: this.statusBar = (Border)target; return;
                case 4: this.tabGrid = (Grid)target; return;
                case 5:
                    this.mainTab = (TabControl)target;
                    this.mainTab.SelectionChanged += new SelectionChangedEventHandler(this.OnMainTabSelectionChanged);
                    return;
                case 6: this.tabStart = (TabItem)target; return;
                case 7:
                    this.lanriviaLinkIm = (System.Windows.Documents.Hyperlink)target;
                    this.lanriviaLinkIm.RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.OnLinkRequestNavigate);
                    return;
                case 8: this.shadowEffect = (System.Windows.Media.Effects.DropShadowEffect)target; return;
                case 9:
                    this.DownloadButton = (Button)target;
                    this.DownloadButton.Click += new RoutedEventHandler(this.OnDownloadClick);
                    return;
                case 10:
                    this.StartNextButton = (Button)target;
                    this.StartNextButton.Click += new RoutedEventHandler(this.OnStartNextClick);
                    return;
                case 11: this.imageNext = (Image)target; return;
                case 12:
                    this.OpenButton = (Button)target;
                    this.OpenButton.Click += new RoutedEventHandler(this.OnLoadEcgClicked);
                    return;
                case 13:
                    this.setupBtn = (Button)target;
                    this.setupBtn.Click += new RoutedEventHandler(this.OnSetupClick);
                    return;
                case 14: this.RecordsList = (VALLEVEX.Controls.RecordsListControl)target; return;
                case 15: this.tabPatient = (TabItem)target; return;
                case 16: this.patientInfoCtrl = (VALLEVEX.Controls.PatientInformationControl)target; return;
                case 17:
                    this.PatientBackButton = (Button)target;
                    this.PatientBackButton.Click += new RoutedEventHandler(this.OnPatientBackClick);
                    return;
                case 18:
                    this.PatientNextButton = (Button)target;
                    this.PatientNextButton.Click += new RoutedEventHandler(this.OnPatientNextClick);
                    return;
                case 19: this.tabAnalysis = (TabItem)target; return;
                case 20:
                    this.btnCancel = (Button)target;
                    this.btnCancel.Click += new RoutedEventHandler(this.OnCancelButtonClick);
                    return;
                case 21:
                    this.btnResetSegments = (Button)target;
                    this.btnResetSegments.Click += new RoutedEventHandler(this.OnResetAnalysisClick);
                    return;
                case 22:
                    this.btnPrepareAnalysis = (Button)target;
                    this.btnPrepareAnalysis.Click += new RoutedEventHandler(this.OnEnableEditClick);
                    return;
                case 23:
                    this.btnBack = (Button)target;
                    this.btnBack.Click += new RoutedEventHandler(this.OnDisableEditClick);
                    return;
                case 24:
                    this.btnAnalyze = (Button)target;
                    this.btnAnalyze.Click += new RoutedEventHandler(this.OnAnalyzeClick);
                    return;
                case 25: this.AnalyzeButtonText = (TextBlock)target; return;
                case 26: this.analyzePropView = (VALLEVEX.Viewers.AnalyzePropertiesVewer.AnalyzePropertiesView)target; return;
                case 27: this.analysisTabEcgPreviewGBox = (GroupBox)target; return;
                case 28: this.analyzePageViewer = (VALLEVEX.Viewers.PageEcgViewer)target; return;
                case 29: this.tabTemplates = (TabItem)target; return;
                case 30: this.templatesViewer = (VALLEVEX.Viewers.TemplatesViewer.TemplatesViewer)target; return;
                case 31: this.tabEvents = (TabItem)target; return;
                case 32: this.EventViewer = (VALLEVEX.Viewers.EventViewer)target; return;
                case 33: this.tabPage = (TabItem)target; return;
                case 34: this.pagePageViewer = (VALLEVEX.Viewers.PageEcgViewer)target; return;
                case 35: this.stripPageViewer = (VALLEVEX.Viewers.StripViewer.StripViewer)target; return;
                case 36: this.tabGraphs = (TabItem)target; return;
                case 37: this.graphsHrvView = (VALLEVEX.Viewers.HRV.HrvViewer)target; return;
                case 38: this.tabTabular = (TabItem)target; return;
                case 39: this.tabReport = (TabItem)target; return;
                case 40: this.reportViewer = (VALLEVEX.Viewers.Reporting.ReportViewer)target; return;
            }
            this._contentLoaded = true;
        }

        /// <summary>
        /// The menu of MainWindow.xaml is kept under the resource key the template part's content
        /// is looked up by, and its items get their handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectMainMenu()
        {
            Menu menu = (Menu)Resources["mainMenuResource"];
            Resources.Remove("mainMenuResource");
            Resources.Add(Resources2.StringTable.ubw(126566), menu);

            ((MenuItem)LogicalTreeHelper.FindLogicalNode(menu, "fileMenuItem")).SubmenuOpened += new RoutedEventHandler(this.UpdateMenuVisibility);
            ConnectMenuItem(menu, "openEcgMenuItem", this.OnLoadEcgClicked);
            ConnectMenuItem(menu, "importMenuItem", this.OnOpenFileClicked);
            ConnectMenuItem(menu, "downloadMenuItem", this.OnDownloadClick);
            ConnectMenuItem(menu, "exportMenuItem", this.OnExportClick);
            ConnectMenuItem(menu, "analysisMenuItem", this.OnAnalyzeClick);
            ConnectMenuItem(menu, "saveMenuItem", this.OnWindowClosing);
            ConnectMenuItem(menu, "exitMenuItem", this.OnCloseClicked);
            ConnectMenuItem(menu, "downloadRecordMenuItem", this.OnDownloadRecordClick);
            ConnectMenuItem(menu, "demoMenuItem", this.OnShowShaderClick);
            ConnectMenuItem(menu, "settingsMenuItem", this.OnSetupClick);
            ConnectMenuItem(menu, "englishMenuItem", this.OnCultureMenuItemClick);
            ConnectMenuItem(menu, "russianMenuItem", this.OnCultureMenuItemClick);
            ConnectMenuItem(menu, "aboutMenuItem", this.OnAboutClick);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ConnectMenuItem(Menu menu, string name, RoutedEventHandler handler)
        {
            ((MenuItem)LogicalTreeHelper.FindLogicalNode(menu, name)).Click += handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ContentPresenter FindContentPresenter(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ContentPresenter presenter = child as ContentPresenter ?? FindContentPresenter(child);
                if (presenter != null)
                {
                    return presenter;
                }
            }
            return null;
        }
    }
}
