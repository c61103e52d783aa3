/*
 * Provides the view model of an editor that shows a prematurity histogram of SVE events and counts
 * how many fall outside a chosen prematurity range. Either constructor wraps its source collection
 * in a matching FrequencyCalculation and passes it to CalculateHistogram. That method loads the
 * default range, fills HistogramPoints, and computes the original, converted and remaining totals,
 * in an order the totals depend on. Range setters keep From at or above To and recompute the
 * totals on every change. The refine command either raises RefineBeats (template source) or
 * relabels S beats of out-of-range events as N directly (event source).
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.Viewers.HRV;
using VALLEVEX.Viewers.TemplatesViewer.Controls;

#endregion

namespace VALLEVEX.Controls.SVEEditor
{
    public class SVEEditorVM : ViewModelBase
    {
        #region Delegates

        /// <summary>
        /// Handlers receive the upper bound (From) first and the lower bound (To) second, matching
        /// the order RefineCommand passes them.
        /// </summary>
        public delegate void SelectedPrematurityPercentageDelegate(int selectedPrematurityPercentageFrom, int selectedPrematurityPercentageTo);

        #endregion

        #region instance fields

        private ObservableCollection<XYData> _histogramPoints;
        private string _histogramTitle;
        private double _originalIsolatedSVE;
        private double _remainsIsolatedSVE;
        private double _convertedIsolatedSVEToN;
        private int _selectedPrematurityPercentageFrom;
        private int _selectedPrematurityPercentageTo;
        private bool _isPrematurityAutomatic;
        private ICommand _refineBeatsCommand;
        private ObservableCollection<EventObj> _itemsSourceListV2;
        private ObservableCollection<SingleVisualTemplate> _itemsSourceList;

        /// <summary>
        /// Backing delegate for the RefineBeats event; RefineCommand invokes it only when the
        /// instance was built from templates.
        /// </summary>
        private SelectedPrematurityPercentageDelegate SelectedPrematurityPercentage;

        #endregion

        #region event definitions

        public event SelectedPrematurityPercentageDelegate RefineBeats
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free subscribe: the combined delegate is stored only if the field still
                // holds the value that was read, and the loop retries if another thread changed it
                // in between.
                SelectedPrematurityPercentageDelegate oldHandler, currentHandler, newHandler;
                do {
                    oldHandler = SelectedPrematurityPercentage;
                    newHandler = (SelectedPrematurityPercentageDelegate)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<SelectedPrematurityPercentageDelegate>(ref SelectedPrematurityPercentage, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Lock-free unsubscribe using the same compare-and-retry loop as add, so
                // concurrent add and remove calls cannot lose a handler.
                SelectedPrematurityPercentageDelegate oldHandler, currentHandler, newHandler;
                do {
                    oldHandler = SelectedPrematurityPercentage;
                    newHandler = (SelectedPrematurityPercentageDelegate)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange<SelectedPrematurityPercentageDelegate>(ref SelectedPrematurityPercentage, newHandler, oldHandler);
                } while (currentHandler != oldHandler);
            }
        }
        #endregion

        //Ctor using ItemsSourceList
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SVEEditorVM(ObservableCollection<SingleVisualTemplate> itemsSourceList)
        {
            //Load itemsSource and main parameters
            _itemsSourceList = itemsSourceList;
            // Only one of the two source fields is set per instance; the other stays null, and
            // RefineCommand uses that to pick its path.
            FrequencyCalculation frequencyCalculation = new FrequencyCalculationSingleVisualTemplate(_itemsSourceList);

            CalculateHistogram(frequencyCalculation);
        }

        //Ctor using ItemsSourceListV2
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SVEEditorVM(ObservableCollection<EventObj> itemsSourceListV2)
        {
            //Load itemsSource and main parameters
            _itemsSourceListV2 = itemsSourceListV2;
            FrequencyCalculation frequencyCalculation = new FrequencyCalculationEventObj(_itemsSourceListV2);
            CalculateHistogram(frequencyCalculation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateHistogram(FrequencyCalculation frequencyCalculation)
        {
            // The range must be loaded before the totals are computed, because
            // CalculateConvertedIsolatedSVEValue reads SelectedPrematurityPercentageFrom and To.
            GetDefaultValues();

            HistogramPoints = frequencyCalculation.GetFrequencyData();

            // The two extra points have a Y of zero, so they extend the plotted axis to the full
            // range without changing any sum.
            AddLastPoint();

            HistogramTitle = (string)LocalizationHelper.GetLocalizedValue("SVEEditor_PrematurityHistogramTitle", "Prematurity Histogram");
            _refineBeatsCommand = new RelayCommand(RefineCommand, CanExecuteRefineAnnotationsCommand);

            // Must run before the converted total, since RemainsIsolatedSVE is computed as
            // OriginalIsolatedSVE minus the converted count.
            CalculateOriginalIsolatedSve();

            // The converted and remaining totals start from the range loaded in
            // GetDefaultValues.
            CalculateConvertedIsolatedSVEValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CalculateOriginalIsolatedSve()
        {
            // Sums every histogram bar; the zero-height end points add nothing.
            OriginalIsolatedSVE = HistogramPoints.Sum(a => a.ValueY);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanExecuteRefineAnnotationsCommand(object parameter)
        {
            // The refine button is disabled while prematurity is automatic.
            return !_isPrematurityAutomatic;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefineCommand(object parameter)
        {
            // A null event list means the instance was built from templates; the selected range is
            // handed to RefineBeats subscribers instead of being applied here.
            if (_itemsSourceListV2 == null)
            {
                if (SelectedPrematurityPercentage != null)
                {
                    SelectedPrematurityPercentage(SelectedPrematurityPercentageFrom, SelectedPrematurityPercentageTo);
                }

                return;
            }

            // The event-based path needs the hosting window as the command parameter; without it
            // the command does nothing.
            Window parentWnd = parameter as Window;
            if (parentWnd == null)
            {
                return;
            }

            WaitShaderAdorner waitShader = MainWindow.PleaseWaitShader;

            Action toRun = new Action(() =>
            {
                // change the visibility of the window to hidden
                // to prevent the user for additional clicks
                parentWnd.Visibility = Visibility.Hidden;

                RefineAnnotations(SelectedPrematurityPercentageFrom, SelectedPrematurityPercentageTo, Annotation.S, Annotation.N);

                // The editor window is closed only after the annotations have been changed.
                parentWnd.Close();
            });

            waitShader.RunSynchronously(toRun, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefineAnnotations(int prematurityFrom, int prematurityTo, Annotation sourceAnnotation, Annotation targetAnnotation)
        {
            // Fields are written directly, so no clamping, total recalculation or change
            // notification happens here.
            _selectedPrematurityPercentageFrom = prematurityFrom;
            _selectedPrematurityPercentageTo = prematurityTo;

            List<Beat> beatsToChange = new List<Beat>();

            foreach (EventObj eventObj in _itemsSourceListV2)
            {
                long start = eventObj.startSample;
                // Locates the global beat whose start sample equals the event's start, so the
                // event's prematurity can be judged by its first beat.
                int indexOfBeat = Collections.GlobalBeatsList.IndexOf(start, new BeatStartComparer());

                // calculate the prematurity percentage for the first beat of the event
                int prematurity = PrematurityAfterAnalysis.CalculatePrematurity(indexOfBeat);

                // Events inside the inclusive range [To, From] keep their labels. For example,
                // with To 20 and From 50, a prematurity of 50 is kept and 51 is converted. This
                // matches the histogram count, which uses strict less-than To and greater-than
                // From.
                if (prematurity >= prematurityTo && prematurity <= prematurityFrom)
                {
                    continue;
                }

                // get all beats in value range [start,end]
                List<Beat> beatsInRange = Collections.GlobalBeatsList.GetBeatsInRange(
                    eventObj.startSample,
                    eventObj.endSample);

                for (int i = 0; i < beatsInRange.Count; i++)
                {
                    if (beatsInRange[i].annotation != sourceAnnotation)
                    {
                        // skip the beats which does not match the required
                        // annotation
                        continue;
                    }

                    // Only beats carrying the source annotation (S from RefineCommand) are
                    // collected; beats with other labels in the same event are left unchanged.
                    beatsToChange.Add(beatsInRange[i]);
                }
            }

            // All collected beats from every out-of-range event are relabelled in one call after
            // the scan.
            Collections.ChangeBeatsAnnotation(beatsToChange, targetAnnotation, true, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetDefaultValues()
        {
            // The fields are set directly rather than through the properties, because those
            // setters call CalculateConvertedIsolatedSVEValue, which needs HistogramPoints, and
            // HistogramPoints is still unset at this point.
            _isPrematurityAutomatic = ProgramData.CurrentSetup.SVEPrematurityAutomatic;

            if (_isPrematurityAutomatic)
            {
                // In automatic mode the whole allowed range is selected, so no histogram bar
                // inside the limits counts as converted.
                _selectedPrematurityPercentageFrom = ConstantPrematurityRanges.Maximum_Range;
                _selectedPrematurityPercentageTo = ConstantPrematurityRanges.Minimum_Range;
                return;
            }

            _selectedPrematurityPercentageFrom = ProgramData.CurrentSetup.SVEPrematurityPercentageFrom;
            _selectedPrematurityPercentageTo = ProgramData.CurrentSetup.SVEPrematurityPercentageTo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddLastPoint()
        {
            HistogramPoints.Add(new XYData(ConstantPrematurityRanges.Minimum_Range, 0));
            HistogramPoints.Add(new XYData(ConstantPrematurityRanges.Maximum_Range, 0));
        }

        #region Public Properties

        public ICommand RefineBeatsCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _refineBeatsCommand; }
        }

        public ObservableCollection<XYData> HistogramPoints
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _histogramPoints; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _histogramPoints = value; NotifyPropertyChanged("HistogramPoints"); }
        }

        public string HistogramTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _histogramTitle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _histogramTitle = value; NotifyPropertyChanged("HistogramTitle"); }
        }

        public double OriginalIsolatedSVE
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _originalIsolatedSVE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _originalIsolatedSVE = value; NotifyPropertyChanged("OriginalIsolatedSVE"); }
        }

        public double RemainsIsolatedSVE
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _remainsIsolatedSVE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _remainsIsolatedSVE = value; NotifyPropertyChanged("RemainsIsolatedSVE"); }
        }

        public double ConvertedIsolatedSVEToN
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _convertedIsolatedSVEToN; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _convertedIsolatedSVEToN = value; NotifyPropertyChanged("ConvertedIsolatedSVEToN"); }
        }

        public int SelectedPrematurityPercentageFrom
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _selectedPrematurityPercentageFrom; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // The value is clamped to the allowed range first. If it drops below To, To is
                // pulled down to match through its own setter. That setter then finds To equal to
                // From and does not call back, so the mutual update stops after one step.
                _selectedPrematurityPercentageFrom = Math.Min(Math.Max(value, ConstantPrematurityRanges.Minimum_Range), ConstantPrematurityRanges.Maximum_Range);

                if (_selectedPrematurityPercentageFrom < SelectedPrematurityPercentageTo)
                {
                    SelectedPrematurityPercentageTo = _selectedPrematurityPercentageFrom;
                }

                CalculateConvertedIsolatedSVEValue();

                NotifyPropertyChanged("SelectedPrematurityPercentageFrom");
            }
        }

        public int SelectedPrematurityPercentageTo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _selectedPrematurityPercentageTo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                // The value is clamped, and From is raised to match if To now exceeds it. For
                // example, with From 40, setting To to 55 makes From 55. Both sides then recompute
                // the totals.
                _selectedPrematurityPercentageTo = Math.Min(Math.Max(value, ConstantPrematurityRanges.Minimum_Range), ConstantPrematurityRanges.Maximum_Range);

                if (_selectedPrematurityPercentageTo > SelectedPrematurityPercentageFrom)
                {
                    SelectedPrematurityPercentageFrom = _selectedPrematurityPercentageTo;
                }

                CalculateConvertedIsolatedSVEValue();

                NotifyPropertyChanged("SelectedPrematurityPercentageTo");
            }
        }

        public bool IsPrematurityAutomatic
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _isPrematurityAutomatic; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _isPrematurityAutomatic = value; NotifyPropertyChanged("IsPrematurityAutomatic"); }
        }

        #endregion Public Properties

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalculateConvertedIsolatedSVEValue()
        {
            // Bars strictly below To and strictly above From are counted as converted to N. For
            // example, bars (10,3), (30,5) and (60,2) with To 20 and From 50 give 3 + 2 = 5
            // converted.
            double lowerHistogramValues = HistogramPoints.Where(a => a.ValueX < SelectedPrematurityPercentageTo).Select(a => a.ValueY).Sum();
            double upperHistogramValues = HistogramPoints.Where(a => a.ValueX > SelectedPrematurityPercentageFrom).Select(a => a.ValueY).Sum();

            ConvertedIsolatedSVEToN = lowerHistogramValues + upperHistogramValues;

            // Continuing the example, the original total is 10, so the remaining count is 10 − 5 =
            // 5, which is the bar at 30 inside the kept range.
            RemainsIsolatedSVE = OriginalIsolatedSVE - ConvertedIsolatedSVEToN;
        }
    }
}
