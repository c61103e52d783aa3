/*
 * Builds the main window. The constructor loads the markup, which fills the named tab, button and
 * viewer fields. It then routes channel-selection changes to three strip viewers, sets up six
 * spinning dialogs on the main grid, and defers startup work to the Loaded event. Volatile busy
 * and closing flags, the analysis range and mask fields, the static Instance and Demo members, and
 * a lock-free analysis-done event are shared state for other parts of the class. Defining TRACE
 * makes System.Diagnostics.Trace calls in this file compile in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Management;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;
using VALLEVEX;
using VALLEVEX.Controls;
using VALLEVEX.Controls.SpinningDialog;
using VALLEVEX.Data;
using VALLEVEX.IO;
using VALLEVEX.Properties;
using VALLEVEX.Viewers;
using VALLEVEX.Viewers.AnalyzePropertiesVewer;
using VALLEVEX.Viewers.HRV;
using VALLEVEX.Viewers.Reporting;
using VALLEVEX.Viewers.StripViewer;
using VALLEVEX.Viewers.TemplatesViewer;
using ECGalgProc;
using Application = System.Windows.Application;
using EventHandler = System.EventHandler;
using TimeSpan = System.TimeSpan;

namespace VALLEVEX
{
    using System.Net.Sockets;
    using System.Windows.Automation.Provider;

    public sealed partial class MainWindow : Window, IComponentConnector
    {

        /// <summary>
        /// Two separate workers, so an analysis run and other background work can be tracked apart.
        /// </summary>
        private BackgroundWorker analysisWorker;
        private BackgroundWorker backgroundWorker;
        private DataReader dataReader;
        /// <summary>
        /// Volatile because these flags are meant to be read from worker threads while the UI
        /// thread writes them; it keeps each read fresh but does not make check-then-set sequences
        /// atomic.
        /// </summary>
        internal volatile bool isBusy;
        internal volatile bool IsClosing;
        private bool IsRecordLocked;
        private bool IsSessionActive;
        private bool IsCloseRequested;
        /// <summary>
        /// The mode, per-item mask and unsigned start/end bounds together describe one analysis
        /// request; they should be set as a group before a run starts.
        /// </summary>
        private int analysisMode;
        private bool[] analysisMask;
        private uint analysisStart;
        private uint analysisEnd;
        internal double ProgressPercent;
        private bool isLayoutReady;
        private Grid decorationGrid;
        private ProgressBar progressBar;
        private EventHandler analyzeDoneHandler;
        private String statusText;
        internal bool IsAnalysisRunning;
        private ISpinningDialog PrimarySpinner;
        private SpinningDialogUC SpinnerControl;
        private ISpinningDialog DownloadSpinner;
        private ISpinningDialog ValidationSpinner;
        private ISpinningDialog ReadSpinner;
        private ISpinningDialog FinishSpinner;

        /// <summary>
        /// Static, so every window shares one wait shader.
        /// </summary>
        public static WaitShaderAdorner PleaseWaitShader;


        public static MainWindow Instance;
        private static bool isInitialized;
        private Border ContentBorder;
        private Button FirstButton;
        private Button SecondButton;
        private Button ThirdButton;
        private Button FourthButton;
        private Button FifthButton;
        private FrameworkElement HeaderElement;
        private TextBlock titleText;
        private ComboBox channelComboBox;
        internal HeaderedContentControl HeaderContent;
        private bool IsShutdownRequested;
        private static Stopwatch analysisStopwatch;
        /// <summary>
        /// Ten fixed labels held as a linked list, with currentMessageNode as a cursor that can
        /// step node to node.
        /// </summary>
        private LinkedList<string> statusMessages;
        private LinkedListNode<string> currentMessageNode;
        private bool hasStartedNext;
        /// <summary>
        /// Static and volatile, so one flag is shared by all instances and seen across threads.
        /// </summary>
        private static volatile bool isLayoutPending;

        public MainWindow() : base()
        {
            // Set to 60 when the current setup's Noise60 flag is on, otherwise 50.
            ProgressPercent = Data.Static.ProgramData.CurrentSetup.Noise60 ? 60d : 50d;
            statusText = string.Empty;
            IsShutdownRequested = true;
            statusMessages = new LinkedList<string>(new string[] { "QRS", "NSR", "NQRS", "VT", "VE", "SVE", "QgeniStart", "SPAF", "AVBII", "AVBIII" });
            hasStartedNext = true;

            // Must come before any use of the named fields below; until it runs, analyzePropView,
            // mainGrid and the other markup elements are null.
            this.InitializeComponent();

            // Called after InitializeComponent so the template controls already exist, and before
            // the Loaded handlers are attached.
            InitializeTemplateControls();
            ShowPleaseWaitShader();

            this.Loaded += new RoutedEventHandler(OnRoutedEventReceived);
            // Initialized was raised inside InitializeComponent already; the startup work runs once the
            // window is shown (it needs the window's presentation source).
            this.Loaded += delegate(object sender, RoutedEventArgs e) { OnWindowLoaded(sender, e); };

            // Depends on InitializeComponent having filled analyzePropView; each channel change
            // goes through RefreshChannels to UpdateChannels.
            this.analyzePropView.channelsSelector.ChannelChangedEvent += new VALLEVEX.Controls.ChannelsSelectorControl.ChannelChangedEventHandler(OnChannelChanged);

            // Uses the private setter, so the record type starts as Other before any record is
            // opened.
            HolterRecordType = RecordType.Other;
            WindowState = System.Windows.WindowState.Maximized;

            // Each dialog is attached to mainGrid and gets a localized title and text pair looked
            // up by key, so all six require mainGrid from InitializeComponent.
            this.PrimarySpinner = new SpinningDialogUC(mainGrid, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("MainWindow_DecorationGrid_ScanningTitle", "MainWindow_DecorationGrid_ScanningText"));
            this.SpinnerControl = new SpinningDialogUC(mainGrid, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("MainWindow_DecorationGrid_AnalyzingTitle", "MainWindow_DecorationGrid_AnalyzingText"));
            this.DownloadSpinner = new SpinningDialogUC(mainGrid, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("MainWindow_DecorationGrid_DownloadingTitle", "MainWindow_DecorationGrid_DownloadingText"));
            ValidationSpinner = new SpinningDialogUC(mainGrid, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("MainWindow_DecorationGrid_ExportingTitle", "MainWindow_DecorationGrid_ExportingText"));
            ReadSpinner = new SpinningDialogUC(this.mainGrid, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("MainWindow_DecorationGrid_JOBScanningTitle", "MainWindow_DecorationGrid_JOBScanningText"));
            FinishSpinner = new SpinningDialogUC(this.mainGrid, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("MainWindow_DecorationGrid_JOBDownloadingTitle", "MainWindow_DecorationGrid_JOBDownloadingText"));

            // Hooks UpdateSpinnerMessages to the static culture-change event, so it runs every
            // time that event is raised.
            VALLEVEX.Data.Nerves.CultureChangeEventHandler += new EventHandler(UpdateSpinnerMessages);
        }

        private MainWindow.RecordType recordType;

        /// <summary>
        /// Readable inside the assembly, but only this class can change it through the private
        /// setter.
        /// </summary>
        internal MainWindow.RecordType HolterRecordType {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.recordType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set {
                this.recordType = value;
            }
        }

        /// <summary>
        /// Win32 console functions; SetLastError lets a failure code be read with
        /// Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [DllImport("kernel32", PreserveSig = true, SetLastError = true)]
        private static extern bool AllocConsole();

        [DllImport("KERNEL32.DLL", SetLastError = true)]
        private static extern bool AttachConsole(uint dwProcessId);

        [DllImport("KERNEL32.DLL", SetLastError = true)]
        private static extern bool FreeConsole();

        /// <summary>
        /// Custom add and remove let handlers be attached or detached from any thread without a
        /// lock.
        /// </summary>
        public event EventHandler _analyzeDoneEvent {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add {
                // Takes a snapshot of the current delegate list, builds a combined list from it,
                // and publishes that list only if the field still holds the snapshot.
                EventHandler eventHandler = this.analyzeDoneHandler;
                EventHandler eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    // CompareExchange returns the value that was in the field. If another thread
                    // changed the field after the snapshot, that value differs from the snapshot,
                    // so the loop retries with it. For example, if two threads add A and B at
                    // once, one swap fails and that thread re-combines on top of the list that
                    // already holds the other handler, so neither handler is lost.
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.analyzeDoneHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove {
                EventHandler eventHandler = this.analyzeDoneHandler;
                EventHandler eventHandler2;
                do {
                    eventHandler2 = eventHandler;
                    // Delegate.Remove removes the last matching entry and returns null once no
                    // handlers remain. The same retry loop keeps concurrent removals from undoing
                    // each other.
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.analyzeDoneHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        private static bool demoMode;

        /// <summary>
        /// Backed by a static field, so the flag applies to every MainWindow in the process.
        /// </summary>
        internal static bool Demo {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return MainWindow.demoMode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                MainWindow.demoMode = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnChannelChanged()
        {
            this.RefreshChannels();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshChannels()
        {
            this.UpdateChannels(analyzePropView.channelsSelector.ChannelsList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateChannels(List<bool> channelsState)
        {
            this.stripPageViewer.SetChannelCheckStates(channelsState);
            this.EventViewer.stripViewer.SetChannelCheckStates(channelsState);
            this.templatesViewer.stripViewer.SetChannelCheckStates(channelsState);
        }

        #region Start App

        /// <summary>
        /// Reports and sets the enabled state of FirstButton, treating a missing button as
        /// disabled.
        /// </summary>
        internal bool CloseRecordButtonIsEnabled {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Returns false while FirstButton is null instead of throwing.
                return this.FirstButton != null && this.FirstButton.IsEnabled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // A set is silently ignored while FirstButton is null.
                if (this.FirstButton != null) {
                    this.FirstButton.IsEnabled = value;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRoutedEventReceived(object a, RoutedEventArgs b)
        {
        }

        #endregion Start App

        /// <summary>
        /// Named elements from the window markup; InitializeComponent connects them by name, and
        /// each stays null until then.
        /// </summary>
        internal MainWindow NH300V4MainWindow;
        internal System.Windows.Controls.Grid mainGrid;
        internal System.Windows.Controls.DockPanel mainDock;
        internal System.Windows.Controls.Border statusBar;
        internal System.Windows.Controls.Grid tabGrid;
        internal System.Windows.Controls.TabControl mainTab;
        internal System.Windows.Controls.TabItem tabStart;
        internal System.Windows.Documents.Hyperlink lanriviaLinkIm;
        internal System.Windows.Media.Effects.DropShadowEffect shadowEffect;
        internal System.Windows.Controls.Button DownloadButton;
        internal System.Windows.Controls.Button StartNextButton;
        internal System.Windows.Controls.Image imageNext;
        internal System.Windows.Controls.Button OpenButton;
        internal System.Windows.Controls.Button setupBtn;
        public VALLEVEX.Controls.RecordsListControl RecordsList;
        internal System.Windows.Controls.TabItem tabPatient;
        internal VALLEVEX.Controls.PatientInformationControl patientInfoCtrl;
        internal System.Windows.Controls.Button PatientBackButton;
        internal System.Windows.Controls.Button PatientNextButton;
        internal System.Windows.Controls.TabItem tabAnalysis;
        internal System.Windows.Controls.Button btnCancel;
        internal System.Windows.Controls.Button btnResetSegments;
        internal System.Windows.Controls.Button btnPrepareAnalysis;
        internal System.Windows.Controls.Button btnBack;
        internal System.Windows.Controls.Button btnAnalyze;
        internal System.Windows.Controls.TextBlock AnalyzeButtonText;
        internal VALLEVEX.Viewers.AnalyzePropertiesVewer.AnalyzePropertiesView analyzePropView;
        internal System.Windows.Controls.GroupBox analysisTabEcgPreviewGBox;
        internal VALLEVEX.Viewers.PageEcgViewer analyzePageViewer;
        public System.Windows.Controls.TabItem tabTemplates;
        internal VALLEVEX.Viewers.TemplatesViewer.TemplatesViewer templatesViewer;
        internal System.Windows.Controls.TabItem tabEvents;
        internal VALLEVEX.Viewers.EventViewer EventViewer;
        internal System.Windows.Controls.TabItem tabPage;
        internal VALLEVEX.Viewers.PageEcgViewer pagePageViewer;
        internal VALLEVEX.Viewers.StripViewer.StripViewer stripPageViewer;
        internal System.Windows.Controls.TabItem tabGraphs;
        internal VALLEVEX.Viewers.HRV.HrvViewer graphsHrvView;
        internal System.Windows.Controls.TabItem tabTabular;
        internal System.Windows.Controls.TabItem tabReport;
        internal VALLEVEX.Viewers.Reporting.ReportViewer reportViewer;
        private bool isAnalysisReady;
    }
}
