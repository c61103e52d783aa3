using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using VALLEVEX.Data.Tools;
using System.IO;
using System.Printing;
using System.Reflection;
using VALLEVEX.Controls;
using System.Text;
using VALLEVEX.Data.Static;
using System.Linq;
using System.Windows.Markup;
using EcgReport.Viewers.Reporting;
using EcgReport.Viewers.HRV.Controls;
using System.Windows.Input;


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
		public static readonly DependencyProperty PrintFormatProperty = DependencyProperty.Register("PrintFormat", typeof(PrintFormats), typeof(ReportViewer), new PropertyMetadata(PrintFormats.min60, OnPrintFormatChanged));

		public static readonly DependencyProperty ShowSummaryProperty = DependencyProperty.Register("ShowSummary", typeof(bool), typeof(ReportViewer), new PropertyMetadata(true, OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowEventsProperty = DependencyProperty.Register("ShowEvents", typeof(bool), typeof(ReportViewer), new PropertyMetadata(true, OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowTabularEventsProperty = DependencyProperty.Register("ShowTabularEvents", typeof(bool), typeof(ReportViewer), new PropertyMetadata(true, OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowFullDisclosureProperty = DependencyProperty.Register("ShowFullDisclosure", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowHRVProperty = DependencyProperty.Register("ShowHRV", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowQTProperty = DependencyProperty.Register("ShowQT", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowQTcProperty = DependencyProperty.Register("ShowQTc", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));
		public static readonly DependencyProperty ShowSTProperty = DependencyProperty.Register("ShowST", typeof(bool), typeof(ReportViewer), new PropertyMetadata(OnDependencyPropertiesChange));

		public static readonly DependencyProperty FullDisclosureGainProperty = DependencyProperty.Register("FullDisclosureGain", typeof(double), typeof(ReportViewer), new PropertyMetadata(1.25, OnFullDisclosureGainChange));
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
			if (FileData.IsInitialized)
				StoreSummary();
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

			// Only one summary path runs per generation, before the preview is built so that it
			// holds the summary, in this priority: refresh after analysis, then first load, then
			// an optional reload prompt. The refresh is deferred through a ContextIdle timer of
			// 100 ms behind the wait shader, so the shader can show before the work starts.
			if (IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis)
			{
				MainWindow.PleaseWaitShader.Show = true;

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
                    StoreSummary();
                    documentViewer.Document = null;
                }

                IsEditedFlag = false;
                IsSummaryReportTemplateCanBeReloaded = false;
            }

			// Toggle-button uncheck prevention is suspended while the report is prepared and the
			// buttons are first registered, and resumed before the group is reset.
			toggleUncheckPreventer.DisableRestore();

			// After an analysis the refresh builds the preview, once the events and summary are new;
			// otherwise the events and HRV that edits left stale are calculated first.
			if (!IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis)
			{
				CalculateEvents();
				PrepareReport();
			}

			// Toggle buttons are registered only once per instance, on the first generation after
			// construction.
			if (!isAnalysisLoaded)
			{
				RegisterToggleButtons();
				isAnalysisLoaded = true;
			}

			toggleUncheckPreventer.EnableRestore();
			ResetToggleGroup();

			Trace.WriteLine("ReportViewer GenerateReport: elapsed " + s.Elapsed.ToString());

			if (reportViewerLoadedCompleteHandler != null)
			{
				reportViewerLoadedCompleteHandler(this, new EventArgs());
			}

			// Both one-shot flags are cleared after every visible generation, so the first-load
			// and reload paths run at most once until they are set again.
			IsSummaryReportTemplateCanBeReloaded = false;
			IsSummaryReportFirstTimeLoaded = false;

			// For recordings longer than a week, HRV, QT and QTc are disabled. Otherwise HRV, QT
			// and QTc are re-enabled.
			if (VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.IsRecordTimeMoreThanWeek())
			{
				chkHRV.IsEnabled = false;
				chkQT.IsEnabled = false;
				chkQTC.IsEnabled = false;
			}
			else
			{
				chkHRV.IsEnabled = true;
				chkQT.IsEnabled = true;
				chkQTC.IsEnabled = true;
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


		#region Construction

		static ReportViewer()
		{
			// One temp path per AppDomain: every ReportViewer writes its preview there, and the
			// PDF export and printing read it from there.
			GeneratedReportPath = VALLEVEX.IO.FileHelper.GetTempFullFileName();
		}

		public ReportViewer()
		{
			// Before InitializeComponent, so that this runs ahead of GenerateReport, the XAML's handler.
			Loaded += OnViewerLoaded;
			Unloaded += OnViewerUnloaded;

			InitializeComponent();

			printDocument = new PrintDocumentXPS();
			toggleUncheckPreventer = new AllToggleButtonsUncheckPreventer();
			IsSummaryReportFirstTimeLoaded = true;

			ReportFileManger.TemplatesAmountReduced += ClearSummaryReportTemplate;
			ReportFileManger.TemplatesAmountIncreased += LoadSummaryReportTemplate;

			// A typed summary leaves the preview behind it and is kept with the study as it is typed;
			// a field inserted from the editor's menu is kept when the editor loses the focus.
			summaryReportTemplateEditor.TemplateViewer.TextChangedRichTextBox += OnSummaryTextChanged;
			summaryReportTemplateEditor.TemplateViewer.LostFocusRichTextBox += OnSummaryLostFocus;

			// The viewer's own Print is the program's print.
			CommandBinding printBinding = new CommandBinding(ApplicationCommands.Print);
			AddPreviewExecutedHandler(printBinding, new ExecutedRoutedEventHandler(OnPrintExecuted));
			AddCanExecuteHandler(printBinding, new CanExecuteRoutedEventHandler(OnPrintCanExecute));
			documentViewer.CommandBindings.Add(printBinding);
		}

		/// <summary>
		/// Applied settings reload the open template file; the study's own summary is shown again.
		/// Only a shown viewer listens (the strip's quick print makes a viewer that is never shown),
		/// and the summary it missed while hidden is shown when it is shown again.
		/// </summary>
		void OnViewerLoaded(object sender, RoutedEventArgs e)
		{
			StudySummaryLoad();
			VALLEVEX.Data.Static.ProgramData.ApplyingChangesRequested += OnApplyingChangesRequested;
		}

		void OnViewerUnloaded(object sender, RoutedEventArgs e)
		{
			VALLEVEX.Data.Static.ProgramData.ApplyingChangesRequested -= OnApplyingChangesRequested;
		}

		void OnApplyingChangesRequested(object sender, EventArgs e)
		{
			StudySummaryLoad();
		}

		void OnSummaryTextChanged(object sender, EventArgs e)
		{
			IsEditedFlag = true;
			// What the user types (not a loaded summary) is the study's at once.
			if (summaryReportTemplateEditor.TemplateViewer.TemplateRTB.IsKeyboardFocusWithin)
				StoreSummary();
		}

		/// <summary>
		/// A field inserted from the editor's menu is not typed: it is kept when the editor loses the
		/// focus.
		/// </summary>
		void OnSummaryLostFocus(object sender, EventArgs e)
		{
			if (!StringEquals(SaveXaml(summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document), GetStudySummary(ReportData.CurrentStudy)))
				StoreSummary();
		}

		/// <summary>
		/// The summary in the editor is the study's: it is kept with the study, which is then modified.
		/// </summary>
		void StoreSummary()
		{
			SaveSummaryDocument();
			SaveSummaryTemplateText();
			VALLEVEX.Data.Nerves.IsModified = true;
		}

		#endregion

		/// <summary>
		/// Any change of a report section or setting invalidates the current preview, as a print
		/// format change does.
		/// </summary>
		static void OnDependencyPropertiesChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			ReportViewer repViwe = obj as ReportViewer;

			repViwe.IsEditedFlag = true;
			repViwe.documentViewer.Document = null;
			VALLEVEX.Data.Nerves.IsReportConfirmedInSession = false;
			repViwe.ClearMemory();
		}

		static void OnFullDisclosureGainChange(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			OnDependencyPropertiesChange(obj, e);
		}

		void ClearMemory()
		{
			documentViewer.Document = null;

			if (xpsDocument != null)
			{
				xpsDocument.Close();
				xpsDocument = null;
			}

			// Finalizers run after the collection, so memory released only by finalizers is freed
			// before the call returns.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
		}

		public void Clear()
		{
			ClearMemory();
			IsSummaryReportFirstTimeLoaded = true;
			IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis = false;
		}

		void ShowProgressIndeterminate()
		{
			decorationProgressBar.IsIndeterminate = true;
		}

		void ResetProgressBar()
		{
			decorationProgressBar.IsIndeterminate = false;
		}

		void OnRefreshTimerTick(object sender, EventArgs e)
		{
			try
			{
				(sender as DispatcherTimer).Stop();

				CalculateEventsReloadSummarySaveCurrentStudy();
				IsSummaryReportTemplateShouldBeRefreshedAfterAnalysis = false;
				PrepareReport();
				IsEditedFlag = false;
			}
			finally
			{
				// The shader is hidden even when the refresh fails.
				MainWindow.PleaseWaitShader.Show = false;
			}
		}

		/// <summary>
		/// Runs the pending event and HRV calculations before the summary is refreshed.
		/// </summary>
		void CalculateEvents()
		{
			AnalysisRunner runner = new AnalysisRunner();
			runner.Viewer = this;
			runner.algParameters = VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.AlgParametersString;
			runner.RunAnalysis();
		}

		void RefreshSummaryReportTemplateEditor()
		{
			summaryReportTemplateEditor.ReloadTemplate();
		}

		/// <summary>
		/// The report was changed elsewhere (an event it lists was replaced): the preview is
		/// dropped and has to be generated again.
		/// </summary>
		public void BindItems(bool invalidatePreview)
		{
			if (!invalidatePreview)
				return;

			IsEditedFlag = true;
			documentViewer.Document = null;
			VALLEVEX.Data.Nerves.IsReportConfirmedInSession = false;
		}

		public void EnableMainButtons(bool enable)
		{
			reportConfigurationPanel.IsEnabled = enable;
		}

		/// <summary>
		/// Builds the report of the chosen sections, writes it to GeneratedReportPath (the file the
		/// PDF export and printing use) and shows it.
		/// </summary>
		void PrepareReport()
		{
			if (!FileData.IsInitialized)
				return;

			if (viewerDecoration == null)
				viewerDecoration = new ReportViewerDecoration();

			ReportPaginator.Definition definition = viewerDecoration.PaginatorDefinition;
			Size pageSize = new Size(definition.ContentSize.Width, definition.ContentSize.Height - definition.Margins.Top);

			FlowDocument document = new FlowDocument();

			if (ShowSummary)
				AddSummarySection(document.Blocks);

			if (ShowTabularEvents)
				AddTabularEventsSection(document.Blocks);

			if (ShowEvents)
				AddEventsSection(document.Blocks, pageSize);

			TimeAndFrequencyDomainTableVM variability = new TimeAndFrequencyDomainTableVM();
			if (ShowHRV)
			{
				variability.InsertUpdatedHRVData();
				AddVariabilitySection(document.Blocks, variability);
			}
			if (ShowQT)
			{
				variability.InsertUpdatedQTData();
				AddVariabilitySection(document.Blocks, variability);
			}
			if (ShowQTc)
			{
				variability.InsertUpdatedQTCData();
				AddVariabilitySection(document.Blocks, variability);
			}

			if (ShowFullDisclosure)
				AddFullDisclosureSection(document.Blocks, pageSize);

			ReportPaginator paginator = new ReportPaginator(document, definition, 0, SkipFirstPageHeader);

			if (File.Exists(GeneratedReportPath))
				File.Delete(GeneratedReportPath);

			using (XpsDocument target = new XpsDocument(GeneratedReportPath, FileAccess.ReadWrite))
			{
				XpsDocument.CreateXpsDocumentWriter(target).Write(paginator);
			}

			xpsDocument = new XpsDocument(GeneratedReportPath, FileAccess.Read);
			documentViewer.Document = xpsDocument.GetFixedDocumentSequence();

			// The preview now shows the chosen sections again, so it may be saved (a changed
			// section had marked it as edited and disabled the PDF button).
			IsEditedFlag = false;

			if (reportPreviewDoneHandler != null)
				reportPreviewDoneHandler(this, EventArgs.Empty);
		}

		/// <summary>
		/// The summary is the text of the summary template editor.
		/// </summary>
		void AddSummarySection(BlockCollection blocks)
		{
			FlowDocument summary = (FlowDocument)XamlReader.Parse(XamlWriter.Save(summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document));

			foreach (Block block in summary.Blocks.ToList())
			{
				summary.Blocks.Remove(block);
				blocks.Add(block);
			}
		}

		/// <summary>
		/// One row per event type: the type and the number of its events.
		/// </summary>
		void AddTabularEventsSection(BlockCollection blocks)
		{
			Table table = new Table();
			table.BreakPageBefore = blocks.Count > 0;
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());

			TableRowGroup rows = new TableRowGroup();
			EnumDisplayer displayer = new EnumDisplayer(typeof(VALLEVEX.Data.EventType));
			foreach (VALLEVEX.Data.Collections.EventCollection events in Collections.GlobalEventCollectionList)
			{
				DisplayStringAttribute[] attributes = (DisplayStringAttribute[])typeof(VALLEVEX.Data.EventType).GetField(events.eventType.ToString()).GetCustomAttributes(typeof(DisplayStringAttribute), true);
				AddTableRow(rows, displayer.GetDisplayString(attributes), events.Count.ToString());
			}

			table.RowGroups.Add(rows);
			blocks.Add(table);
		}

		/// <summary>
		/// The HRV, QT or QTc figures the table holds: its name, then one row per figure.
		/// </summary>
		void AddVariabilitySection(BlockCollection blocks, TimeAndFrequencyDomainTableVM variability)
		{
			Table table = new Table();
			table.BreakPageBefore = blocks.Count > 0;
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());

			TableRowGroup rows = new TableRowGroup();
			AddTableRow(rows, variability.TableName, "");
			AddTableRow(rows, "SDNN", variability.SDNN.ToString());
			AddTableRow(rows, "SDANN", variability.SDANN.ToString());
			AddTableRow(rows, "RMSSD", variability.RMSSD.ToString());
			AddTableRow(rows, "TI", variability.TI.ToString());
			AddTableRow(rows, "ULF", variability.ULF.ToString());
			AddTableRow(rows, "VLF", variability.VLF.ToString());
			AddTableRow(rows, "LF", variability.LF.ToString());
			AddTableRow(rows, "HF", variability.HF.ToString());

			table.RowGroups.Add(rows);
			blocks.Add(table);
		}

		static void AddTableRow(TableRowGroup rows, string name, string value)
		{
			TableRow row = new TableRow();
			row.Cells.Add(new TableCell(new Paragraph(new Run(name))));
			row.Cells.Add(new TableCell(new Paragraph(new Run(value))));
			rows.Rows.Add(row);
		}

		/// <summary>
		/// A strip around each event marked for the report, four to a page.
		/// </summary>
		void AddEventsSection(BlockCollection blocks, Size pageSize)
		{
			double stripHeight = pageSize.Height / 4 - 30;
			int stripsOnPage = 0;

			foreach (VALLEVEX.Data.Collections.EventCollection events in Collections.GlobalEventCollectionList)
			{
				// All lists the events of the other types again.
				if (events.eventType == VALLEVEX.Data.EventType.All)
					continue;
				foreach (VALLEVEX.Data.Objects.EventObj eventObj in events)
				{
					if (!eventObj.print)
						continue;

					double sectionLength = 25d / (0.26458333333333334 * FileData.SampleRate);
					int samplesInRow = (int)(pageSize.Width / sectionLength);
					long start = Math.Max(0, eventObj.interesSample - samplesInRow / 2);

					string caption = events.eventType.ToString() + "  " + FileData.BaseDateTime.AddMilliseconds(FileData.SampleTo_ms(eventObj.interesSample)).ToLongTimeString();

					ReportVisualEcg strip = new ReportVisualEcg((int)start, caption);
					strip.Width = pageSize.Width;
					strip.Height = stripHeight;

					BlockUIContainer container = new BlockUIContainer(strip);
					container.BreakPageBefore = stripsOnPage == 0 && blocks.Count > 0;
					blocks.Add(container);

					stripsOnPage = (stripsOnPage + 1) % 4;
				}
			}
		}

		/// <summary>
		/// The whole recording of each chosen channel, PrintFormat minutes to a page.
		/// </summary>
		void AddFullDisclosureSection(BlockCollection blocks, Size pageSize)
		{
			string wincm = LocalizationHelper.GetLocalizedValue(Strings.StrWindowSize, "5 x 5\nсм");
			int sectionLength = FileData.SampleRate * (int)PrintFormat * 60;

			for (int channel = 0; channel < FileData.ChannelsSource.Length; channel++)
			{
				bool selected = FDChannels != null && channel < FDChannels.Count ? FDChannels[channel] : FileData.ChannelsSource[channel];
				if (!selected)
					continue;

				for (long start = 0; start < FileData.ChannelLength; start += sectionLength)
				{
					int sampleCount = (int)Math.Min(sectionLength, FileData.ChannelLength - start);
					viewerDecoration.AddFullDisclosureBlock(blocks, pageSize, channel, (int)start, sampleCount, PrintFormat, "", wincm, FullDisclosureGain);
				}
			}
		}

		void QuickPrint2(PrintDocumentXPS document, int sample, string remarks, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
		{
			document.QuickPrint(sample, remarks, fontStyle, fontWeight, fontStretch, fontSize);
		}

		void QuickPrintStandardSelection(PrintDocumentXPS document, int channel, int sampleStart, int sampleEnd, string remarks, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
		{
			document.QuickPrintStandartSelection(channel, sampleStart, sampleEnd, remarks, fontStyle, fontWeight, fontStretch, fontSize);
		}

		internal static object GetResourceName(int a)
		{
			return global::Resources2.StringTable.ubw(a);
		}

		internal static bool GetNervesIsModified()
		{
			return VALLEVEX.Data.Nerves.IsModified;
		}

		internal static object GetPhysicianEncryptedPassword(object a)
		{
			return ((VALLEVEX.Data.Report.Setup)a).PhysicianEncryptedPassword;
		}

		internal static DateTime GetCurrentDateTime()
		{
			return DateTime.Now;
		}

		internal static void SetStudyReportDate(object a, DateTime b)
		{
			((VALLEVEX.Data.Report.Study)a).ReportDate = b;
		}
		#endregion Methods
	}
}
