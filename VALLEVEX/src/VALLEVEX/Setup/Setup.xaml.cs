/*
 * Hosts a settings window whose pages are kept in a dictionary keyed by their tree items, and
 * shows the page of the selected tree item. OK and Apply have every page check its preconditions
 * and apply itself, in dictionary order. A failure stops this at once and is shown to the user;
 * otherwise the settings are saved and changes are requested. A restart flag is gathered from the
 * pages, and OK offers a restart. On closing, the signal-processing settings are compared with the
 * values captured at construction, and the analysis is rerun only when a recording is loaded,
 * filters are enabled and something changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Report;
using VALLEVEX.IO.Serialization;
using VALLEVEX.IO.Serialization.DefaultSettings;
using VALLEVEX.Setup.SetupItems;

namespace VALLEVEX.Setup
{
    /// <summary>
    /// Interaction logic for Setup.xaml
    /// </summary>
    public partial class Setup
    {
        #region Fields

        /// <summary>
        /// Shared by every instance: the constructor sets it true and Window_Closed sets it false.
        /// </summary>
        static bool isOpen;

        /// <summary>
        /// Sticky: it is only assigned while false, so once any page reports a restart it stays
        /// true for the life of this window.
        /// </summary>
        bool isRestartRequierd;

        bool dirtyEMG = false;

        /// <summary>
        /// Same encoding as the noise value built in Window_Closing: 0 when Noise is off, otherwise
        /// 60 or 50 depending on Noise60.
        /// </summary>
        int dirtyNoise = 0;

        bool dirtyBLF = false;

        /// <summary>
        /// Each tree item maps to exactly one page; every loop in this class visits all pages in
        /// the order they were added.
        /// </summary>
        readonly Dictionary<TreeViewItem, ISetupItem> contentDictionary = new Dictionary<TreeViewItem, ISetupItem>();

        /// <summary>
        /// Setting this property runs CurrentSetupPropertyCallback, which puts the new page into
        /// setupViewContent.
        /// </summary>
        public static readonly DependencyProperty CurrentSetupItemProperty = DependencyProperty.Register("CurrentSetupItemProperty", typeof(ISetupItem), typeof(Setup), new UIPropertyMetadata(null, CurrentSetupPropertyCallback));

        /// <summary>
        /// Defaults to false; SerializeSetup passes it to IOSettingsSerializer.Save.
        /// </summary>
        public static readonly DependencyProperty IsAdminModeProperty = DependencyProperty.Register("IsAdminMode", typeof(bool), typeof(Setup), new PropertyMetadata(false));

        #endregion Fields

        public Setup()
        {
            // Must run first, because the tree items used as dictionary keys are created by the
            // XAML load.
            InitializeComponent();

            // The pages, under their tree items.
            contentDictionary.Add(MainItem, new MainSetupItem());
            contentDictionary.Add(AlgorithmItem, new AlgorithmSetupItem());
            contentDictionary.Add(ViewItem, new ViewSetupItem());
            contentDictionary.Add(DataItem, new DataSetupItem());
            contentDictionary.Add(SaveItem, new SaveSetupItem());
            contentDictionary.Add(GDTItem, new GDTSetupItem());
            contentDictionary.Add(PrintReportGeneratorItem, new PrintReportGeneratorSetupItem());

            // The signal-processing settings as the window opens; Window_Closing compares against
            // them, with Noise encoded the same way.
            dirtyEMG = ProgramData.CurrentSetup.EMG;
            // Example: Noise true, Noise60 false gives 50; Noise false gives 0 whatever Noise60
            // holds.
            dirtyNoise = ProgramData.CurrentSetup.Noise ? ProgramData.CurrentSetup.Noise60 ? 60 : 50 : 0;
            dirtyBLF = ProgramData.CurrentSetup.BLF;

            // Closing reruns filtering while the window still exists; Closed then does the final
            // reset.
            this.Closing += Window_Closing;
            this.Closed += Window_Closed;
            Setup.IsOpen = true;
        }

        #region Properties

        public static bool IsOpen
        {
            get
            {
                return isOpen;
            }
            set
            {
                isOpen = value;
            }
        }

        public ISetupItem CurrentSetupItem
        {
            get
            {
                return (ISetupItem)GetValue(CurrentSetupItemProperty);
            }
            set
            {
                this.SetValue(CurrentSetupItemProperty, value);
            }
        }

        /// <summary>
        /// The new value is cast to UserControl, so each page object must be one; a null value
        /// leaves the host empty.
        /// </summary>
        private static void CurrentSetupPropertyCallback(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var setup = (Setup)sender;
            setup.setupViewContent.Child = (UserControl)args.NewValue;
        }

        public bool IsAdminMode
        {
            get
            {
                return (bool)GetValue(IsAdminModeProperty);
            }
            set
            {
                SetValue(IsAdminModeProperty, value);
            }
        }
        #endregion

        #region EventHandler

        /// <summary>
        /// Shows the page whose key equals the new selection, and on every selection change also
        /// polls the restart flag of all pages, not just the selected one.
        /// </summary>
        private void setup_tv_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            foreach (var element in contentDictionary.Keys)
            {
                if ((TreeViewItem)e.NewValue == element)
                {
                    this.CurrentSetupItem = contentDictionary[element];
                }
                if (!this.isRestartRequierd)
                {
                    this.isRestartRequierd = contentDictionary[element].IsRestartRequierd;
                }
            }
        }

        /// <summary>
        /// Does the same work as OK but leaves the window open and asks nothing about a restart;
        /// the restart flag it gathers is kept for a later OK.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var element in contentDictionary.Keys)
                {
                    // The loop checks and applies one page at a time, so when a later page throws,
                    // the pages before it have already applied.
                    contentDictionary[element].CheckSavePreconditions();

                    contentDictionary[element].Apply();

                    if (!this.isRestartRequierd)
                    {
                        this.isRestartRequierd = contentDictionary[element].IsRestartRequierd;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("ExceptionInfo"), ex.Message));
                DispatherMessageBox.Show(ex.Message, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                // Returns focus to this window after the message box, and the return skips saving.
                Focus();
                return;
            }

            this.SerializeSetup();
        }

        /// <summary>
        /// Every page reverts its edits and nothing is saved; Window_Closing still runs on Close.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (var element in contentDictionary.Keys)
            {
                contentDictionary[element].Cancel();
            }
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var element in contentDictionary.Keys)
                {
                    contentDictionary[element].CheckSavePreconditions();

                    contentDictionary[element].Apply();

                    if (!this.isRestartRequierd)
                    {
                        this.isRestartRequierd = contentDictionary[element].IsRestartRequierd;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("ExceptionInfo"), ex.Message));
                DispatherMessageBox.Show(ex.Message, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                Focus();
                return;
            }
            System.Diagnostics.Trace.WriteLine("Preview Apply button");

            // Close raises Closing and Closed before it returns, so any filtering rerun finishes
            // before the restart prompt appears.
            SerializeSetup();
            this.Close();

            if (this.isRestartRequierd)
            {
                string restartInfoString = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("RestartMustBeDone_1");
                string restartReason = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("RestartMustBeDone_2");
                // The two localized parts are joined with no separator between them.
                string restartInstruction = string.Format("{0}{1}", restartInfoString, restartReason);
                if (DispatherMessageBox.Show(restartInstruction, VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("RestartRequired"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    MainWindow.Instance.IsAnalysisRunning = true;
                    MainWindow.Instance.Close();
                }
            }
        }

        /// <summary>
        /// The admin flag passed to Save comes straight from IsAdminMode.
        /// </summary>
        private void SerializeSetup()
        {
            if (!this.IsAdminMode)
            {
                IOSettingsSerializer.Save(false);
            }
            else
            {
                IOSettingsSerializer.Save(true);
            }
            // Open editors reload what the applied settings point at.
            ProgramData.RequestApplyingChanges();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Snapshot of the settings after the pages applied. Noise uses the constructor's
                // encoding, while mainsFrequency is always 50 or 60. Example: Noise false, Noise60
                // true gives noise 0 and mainsFrequency 60.
                var localWindowData = new { emg = ProgramData.CurrentSetup.EMG, noise = ProgramData.CurrentSetup.Noise ? ProgramData.CurrentSetup.Noise60 ? 60 : 50 : 0, blf = ProgramData.CurrentSetup.BLF, mainsFrequency = ProgramData.CurrentSetup.Noise60 ? 60 : 50 };
                MainWindow.Instance.ProgressPercent = localWindowData.mainsFrequency;

                // apply filter only, when a current measurement is present
                if (FileData.IsInitialized)
                {
                    try
                    {
                        if (ProgramData.CurrentSetup.IsFiltersEnabled())
                        {
                            // apply filter only if any change in signal processing
                            if (localWindowData.emg != this.dirtyEMG || localWindowData.noise != this.dirtyNoise || localWindowData.blf != this.dirtyBLF)
                            {
                                // The wait adorner is placed over contentGrid, and RunAnalysis is
                                // run through it with the values from the snapshot.
                                var waitShaderAdorner = new WaitShaderAdorner(contentGrid);
                                var adornerLayer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(contentGrid);
                                adornerLayer.Add(waitShaderAdorner);
                                waitShaderAdorner.RunSynchronously(() =>
                                                                    {
                                                                        try
                                                                        {
                                                                            MainWindow.Instance.RunAnalysis(localWindowData.emg, localWindowData.noise, localWindowData.blf, localWindowData.mainsFrequency);
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            // Errors from the analysis are traced inside the
                                                                            // lambda, so they never reach the finally or the
                                                                            // outer catch below.
                                                                            System.Diagnostics.Trace.WriteLine(VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("ExceptionInfo") + ex.ToString());
                                                                        }
                                                                    }
                                , false);
                            }
                        }
                        else
                        {
                            // otherwise the shallow copy of the buffer will persist what
                            // would cause a wrong print or restore of an old measurement
                            FileData.FilteredFBuffer = null;
                        }
                    }
                    finally
                    {
                        // Runs whether or not filtering ran or threw, so the main window's wait
                        // decoration is always cleared once a recording is loaded, and the
                        // signal is drawn from the samples now in place.
                        MainWindow.Instance.DecorationPleaseWait(false);
                        MainWindow.Instance.RedrawSignal();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, and e.Cancel is never set, so the window always closes.
                System.Diagnostics.Trace.WriteLine(LocalizationHelper.GetLocalizedValue("Information") + ex.ToString());
            }
        }

        /// <summary>
        /// Runs after Window_Closing: it marks the window closed and reinitialises GDTHelper so the
        /// settings now in force are used.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Setup.IsOpen = false;
            GDTHelper.Initialize();
            // The closed page's editor no longer reopens its template on later applies.
            ((PrintReportGeneratorSetupItem)contentDictionary[PrintReportGeneratorItem]).summaryTemplateEditor.TemplateViewer.FileManager.ClearSummaryTemplateFileName();
        }
        #endregion

        private void LoadDefaultsButton_Click(object sender, RoutedEventArgs e)
        {
            // The common settings file is loaded into CurrentSetup first, and each page's Cancel
            // then reloads that state. The shipped defaults are loaded over it afterwards, and
            // Cancel runs again. Nothing is written to disk here.
            var settingsObject = IOSettingsSerializer.ValidateSettingFile(IOSettingsSerializer.CommonSettingsFileName, false);
            var defaultSettingsObject = IOSettingsSerializer.ReadShippedDefaults();
            SerializationHelper.LoadPropertyDictionary(settingsObject.setupPropertiesDictionary, ProgramData.CurrentSetup);
            foreach (var element in this.contentDictionary.Keys)
            {
                this.contentDictionary[element].Cancel();
            }
            SerializationHelper.LoadPropertyDictionary(defaultSettingsObject.setupPropertiesDictionary, ProgramData.CurrentSetup);
            // The pages then show the defaults, which OK or Apply keep.
            foreach (var element in this.contentDictionary.Keys)
            {
                this.contentDictionary[element].Cancel();
            }
        }

        /// <summary>
        /// A password dialog owned by this window must succeed before the box stays checked;
        /// otherwise the box is unchecked again. Unchecking raises Unchecked, not Checked, so the
        /// dialog does not reopen, and clearing the box needs no password.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var checkAdminPasswordWindow = new CheckAdminPasswordWindow();
            checkAdminPasswordWindow.Owner = Window.GetWindow(this);
            var result = checkAdminPasswordWindow.ShowDialog();
            if (!result.Value)
            {
                (sender as CheckBox).IsChecked = false;
            }
        }
    }
}
