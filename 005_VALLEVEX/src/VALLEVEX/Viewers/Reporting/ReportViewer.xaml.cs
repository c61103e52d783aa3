using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using VALLEVEX.Viewers.Holter;
using VALLEVEX.Data.Tools;
using System.IO;
using System.Printing;
using System.Reflection;
using VALLEVEX.Controls;
using System.Text;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.BaseClasses;
using VALLEVEX.Controls.NonTopMostPopup;


namespace VALLEVEX.Viewers.Reporting
{
	public partial class ReportViewer : UserControl
	{
		#region Fields

		private static int activeViewerCount = 0;
		static List<IXpsFixedPageReader> fixedPageReaders = null;
		static FieldInfo[] reflectedFields = null;

		private int refreshDepth = -1;
		private bool cancelRequested = false;
		private EventHandler reportViewerLoadedCompleteHandler = null;
		AllToggleButtonsUncheckPreventer toggleUncheckPreventer = null;
		bool isAnalysisLoaded = false;
		bool isEdited = false;
		XpsDocument xpsDocument;
		ReportViewerDecoration viewerDecoration;
		internal static string GeneratedReportPath;
		string studyName;
		string reportFilePath;
		PrintDocumentXPS printDocument;
		EventHandler reportPreviewDoneHandler = null;
		bool shouldRefreshSummaryTemplate;
		bool canReloadSummaryTemplate;
		bool isSummaryFirstLoad;

		#endregion Fields

        #region events
        /// <summary>
		/// The ReportViewerLoadedComplete event occurs when the ReportViewer Loaded is ended
		/// </summary>
        public event EventHandler ReportViewerLoadedComplete
        {
            add { reportViewerLoadedCompleteHandler += value; }
            remove { reportViewerLoadedCompleteHandler -= value; }
        }

        #endregion

		#region Properties

		public bool IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis
		{
			get { return shouldRefreshSummaryTemplate; }
			set { shouldRefreshSummaryTemplate = value; }
		}

		public bool IsSummaryReportTemplateCanBeReloaded
		{
			get { return canReloadSummaryTemplate; }
			set { canReloadSummaryTemplate = value; }
		}

		private bool IsSummaryReportFirstTimeLoaded
		{
			get { return isSummaryFirstLoad; }
			set { isSummaryFirstLoad = value; }
		}

        public bool IsEditedFlag
        {
            get { return isEdited; }
            set
            {
                // PDF saving is allowed only while the report is not marked as edited, so every
                // path that clears this flag re-enables the save button.
                btnSavePDF.IsEnabled = !value;
                isEdited = value;
            }
        }

		public event EventHandler _reportPreviewDoneEvent
		{
			add { reportPreviewDoneHandler += value; }
			remove { reportPreviewDoneHandler -= value; }
		}
		public bool SkipFirstPageHeader
		{
			get
			{
				// The first page header is skipped only when the summary section is included and a
				// predefined (non-custom) summary configuration is selected.
				return SummaryConfigurationSelection != SummaryReportConfigurationTypes.Custom && ShowSummary == true;
			}
		}

		public int PrintProgressPrecent
		{
			get { return (int)GetValue(PrintProgressPrecentProperty); }
			set { SetValue(PrintProgressPrecentProperty, value); }
		}

		
		public PrintFormats PrintFormat
		{
			get { return (PrintFormats)GetValue(PrintFormatProperty); }
			set { SetValue(PrintFormatProperty, value); }
		}

		public bool ShowSummary
		{
			get { return (bool)GetValue(ShowSummaryProperty); }
			set { SetValue(ShowSummaryProperty, value); }
		}

		public bool ShowEvents
		{
			get { return (bool)GetValue(ShowEventsProperty); }
			set { SetValue(ShowEventsProperty, value); }
		}

		public bool ShowTabularEvents
		{
			get { return (bool)GetValue(ShowTabularEventsProperty); }
			set { SetValue(ShowTabularEventsProperty, value); }
		}
		public bool ShowFullDisclosure
		{
			get { return (bool)GetValue(ShowFullDisclosureProperty); }
			set { SetValue(ShowFullDisclosureProperty, value); }
		}

		public bool ShowHRV
		{
			get { return (bool)GetValue(ShowHRVProperty); }
			set { SetValue(ShowHRVProperty, value); }
		}

		public bool ShowQT
		{
			get { return (bool)GetValue(ShowQTProperty); }
			set { SetValue(ShowQTProperty, value); }
		}
		public bool ShowQTc
		{
			get { return (bool)GetValue(ShowQTcProperty); }
			set { SetValue(ShowQTcProperty, value); }
		}
		public bool ShowST
		{
			get { return (bool)GetValue(ShowSTProperty); }
			set { SetValue(ShowSTProperty, value); }
		}
		public double FullDisclosureGain
		{
			get { return (double)GetValue(FullDisclosureGainProperty); }
			set { SetValue(FullDisclosureGainProperty, value); }
		}

		public List<bool> FDChannels
		{
			get { return (List<bool>)GetValue(FDChannelsProperty); }
			set { SetValue(FDChannelsProperty, value); }
		}

		public SummaryReportConfigurationTypes SummaryConfigurationSelection
		{
			get { return (SummaryReportConfigurationTypes)GetValue(SummaryConfigurationSelectionProperty); }
			set { SetValue(SummaryConfigurationSelectionProperty, value); }
		}

		public VALLEVEX.Viewers.ST.SelectedTabGraph LineChartSelection
		{
			get { return (VALLEVEX.Viewers.ST.SelectedTabGraph)GetValue(LineChartSelectionProperty); }
			set { SetValue(LineChartSelectionProperty, value); }
		}


		public static readonly DependencyProperty PrintProgressPrecentProperty = DependencyProperty.Register("PrintProgressPrecent", typeof(int), typeof(ReportViewer), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));
		public static readonly DependencyProperty PrintFormatProperty = DependencyProperty.Register("PrintFormat", typeof(PrintFormats), typeof(ReportViewer), new PropertyMetadata(OnPrintFormatChanged));

		public static readonly DependencyProperty ShowSummaryProperty = DependencyProperty.Register("ShowSummary", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowEventsProperty = DependencyProperty.Register("ShowEvents", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowTabularEventsProperty = DependencyProperty.Register("ShowTabularEvents", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowFullDisclosureProperty = DependencyProperty.Register("ShowFullDisclosure", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowHRVProperty = DependencyProperty.Register("ShowHRV", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowQTProperty = DependencyProperty.Register("ShowQT", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowQTcProperty = DependencyProperty.Register("ShowQTc", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowSTProperty = DependencyProperty.Register("ShowST", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));

		public static readonly DependencyProperty FullDisclosureGainProperty = DependencyProperty.Register("FullDisclosureGain", typeof(double), typeof(ReportViewer), new PropertyMetadata(OnFullDisclosureGainChange));
		public static readonly DependencyProperty FDChannelsProperty = DependencyProperty.Register("FDChannels", typeof(List<bool>), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty SummaryConfigurationSelectionProperty = DependencyProperty.Register("SummaryConfigurationSelection", typeof(SummaryReportConfigurationTypes), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));

		public static readonly DependencyProperty LineChartSelectionProperty = DependencyProperty.Register("LineChartSelection", typeof(VALLEVEX.Viewers.ST.SelectedTabGraph), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));


		#endregion Properties

		#region Methods

		static void OnPrintFormatChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			ReportViewer repViwe = obj as ReportViewer;

			// Any change of print format invalidates the current preview: the flag disables PDF
			// saving, the shown document is dropped and the session's report confirmation is reset
			// before memory is cleared.
			repViwe.IsEditedFlag = true;
			repViwe.documentViewer.Document = null;
			VALLEVEX.Data.Nerves.IsReportConfirmedInSession = false;
			repViwe.ClearMemory();

			if (e.Property.Name == PrintFormatProperty.Name)
			{

				if ((PrintFormats)e.NewValue == PrintFormats.min30)
				{
					// Each print format selects a fixed gain entry by index: 30-minute picks item
					// 2, 60-minute item 1, 15-minute item 3. Any other format leaves the current
					// gain selection unchanged, and the items' order in the combo box must match
					// these indexes.
					repViwe.CBoxGainSelector.SelectedIndex = 2;
				}
				else if ((PrintFormats)e.NewValue == PrintFormats.min60)
				{
					repViwe.CBoxGainSelector.SelectedIndex = 1;
				}
				else if ((PrintFormats)e.NewValue == PrintFormats.min15)
				{
					repViwe.CBoxGainSelector.SelectedIndex = 3;
				}
			}
		}

		void ClearSummaryReportTemplate(FileInfo obj)
		{
			summaryReportTemplateEditor.UpdateFullDisclosure();
		}

		void LoadSummaryReportTemplate(FileInfo obj)
		{
			summaryReportTemplateEditor.LoadTemplate(obj);
		}

		void OnClearMemoryClick(object sender, RoutedEventArgs e)
		{
			ClearMemory();
		}

		/// <summary>
		/// This funtion finds and sets the "No summary part" text to localized value. This cant be done in
		/// Xaml, because it is inside of the control
		/// </summary>
		void LocalizeViewerControls()
		{
			try
			{
				// The find toolbar of the DocumentViewer template holds a status label and a find
				// box that are reached by private field names through reflection. If the template
				// part is absent the method returns early, and any other failure is only traced,
				// so the viewer still works without the localized text.
				ContentControl res = documentViewer.Template.FindName("PART_FindToolBarHost", documentViewer) as ContentControl;

				if (res == null)
					return;

				Type objT = res.Content.GetType();
				MemberInfo[] members = objT.GetMember("statusLabel", BindingFlags.NonPublic | BindingFlags.Instance);
				FieldInfo fInfo = members[0] as FieldInfo;

				Label notDocLabel = fInfo.GetValue(res.Content) as Label;
				notDocLabel.Content = LocalizationHelper.GetLocalizedValue("ReportViewerNoPreviewAvail", "No preview available");

				members = objT.GetMember("findTextBox", BindingFlags.NonPublic | BindingFlags.Instance);
				fInfo = members[0] as FieldInfo;

				MenuItem mi = fInfo.GetValue(res.Content) as MenuItem;

				// The value taken from "findTextBox" is cast to MenuItem and hidden; a failed cast
				// leaves it null, and the resulting exception is caught below.
				mi.Visibility = Visibility.Collapsed;

			}
			catch (Exception e)
			{
				Trace.WriteLine("ReportViewerv SetNoSummaryPartHeaderText: unhandled exception" + e.Message);
			}
		}
        #region Public Methods

        public void CalculateEventsReloadSummarySaveCurrentStudy()
		{
			try
			{
				// Events are recalculated before the summary editor is refreshed, so the template
				// is rebuilt from the new results; the document and template text are saved only
				// after that refresh. A failure at any step is traced and the remaining steps are
				// skipped.
				CalculateEvents();


				RefreshSummaryReportTemplateEditor();

				SaveSummaryDocument();
				SaveSummaryTemplateText();
			}
			catch (Exception e)
			{
				StringBuilder s = new StringBuilder();
				s.AppendLine("On CalculateEventsReloadSummarySaveCurrentStudy");
				s.AppendLine(e.Message);
				Trace.WriteLine(s.ToString());

			}
        }

        #endregion
        void GenerateReport(object sender, RoutedEventArgs e)
		{
			LocalizeViewerControls();

			// Localization is applied even when hidden, but the report is built only while the
			// control is visible.
			if (!IsVisible)
				return;

			Stopwatch s = Stopwatch.StartNew();
			ClearMemory();

			btnSaveXPS.Visibility = Visibility.Collapsed;

			// Toggle-button uncheck prevention is suspended while the report is prepared and the
			// buttons are first registered, and resumed before the group is reset.
			toggleUncheckPreventer.Suspend();

			PrepareReport();

			// Toggle buttons are registered only once per instance, on the first generation after
			// construction.
			if (!isAnalysisLoaded)
			{
				RegisterToggleButtons();
				isAnalysisLoaded = true;
			}

			toggleUncheckPreventer.Resume();
			ResetToggleGroup();

			Trace.WriteLine("ReportViewer GenerateReport: elapsed " + s.Elapsed.ToString());

			// Only one summary path runs per generation, in this priority: refresh after analysis,
			// then first load, then an optional reload prompt. The refresh is deferred through a
			// ContextIdle timer of 100 ms behind the wait shader, so the shader can show before
			// the work starts.
			if (IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis)
			{
				VALLEVEX.Controls.LoadingShader.Open(MainWindow.PleaseWaitShader, true);

				DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.ContextIdle);
				timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
				timer.Tick += OnRefreshTimerTick;
				timer.Start();
            }
            else if (IsSummaryReportFirstTimeLoaded)
            {

                StudySummaryLoad();

                IsEditedFlag = false;
            }
            else if (IsSummaryReportTemplateCanBeReloaded)
            {
                // Whatever the answer, the edit flag is cleared and the reload offer is withdrawn;
                // a Yes also discards the current preview.
                MessageBoxResult result = VALLEVEX.Controls.DispatherMessageBox.Show("Reload the summary report template?", "Summary report", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    RefreshSummaryReportTemplateEditor();
                    documentViewer.Document = null;
                }

                IsEditedFlag = false;
                IsSummaryReportTemplateCanBeReloaded = false;
            }

			if (reportViewerLoadedCompleteHandler != null)
			{
				reportViewerLoadedCompleteHandler(this, new EventArgs());
			}

			// Both one-shot flags are cleared after every visible generation, so the first-load
			// and reload paths run at most once until they are set again.
			IsSummaryReportTemplateCanBeReloaded = false;
			IsSummaryReportFirstTimeLoaded = false;

			// For recordings longer than a week, HRV, QT and QTc are disabled. Otherwise only HRV
			// is re-enabled, so QT and QTc stay in whatever enabled state they already had.
			if (VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.IsRecordTimeOverWeek)
			{
				chkHRV.IsEnabled = false;
				chkQT.IsEnabled = false;
				chkQTC.IsEnabled = false;
			}
			else
			{
				chkHRV.IsEnabled = true;
			}
        }

		void OnTemplateEditorSaved(object sender, EventArgs e)
		{
			IsEditedFlag = false;
		}

		void OnGainSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Each gain item's Tag must hold a boxed double. A missing selection or a Tag of
			// another type throws here.
			FullDisclosureGain = (double)(CBoxGainSelector.SelectedItem as ComboBoxItem).Tag;
		}

		#endregion Methods
	}
}
