/*
 * Holds the settings and outcome of one analysis run over a recorded multi-channel signal as WPF
 * dependency properties, so the UI can bind to them and derived text stays current. Setting a
 * marker sample converts it to an absolute marker time through FileData.BaseDateTime and
 * FileData.SampleTo_ms. Toggling UseStartMarker or UseEndMarker copies a marker sample, or a
 * whole-signal bound, into the analysis samples, whose callbacks then set the analysis times.
 * Changing AnalyzedStartSample or AnalyzedEndSample rebuilds the start, end and duration strings,
 * and most algorithm parameters rebuild AlgParametersString. Time values are absolute date ticks
 * held in TimeSpan, and every property change is also raised as PropertyChanged through a weak
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Objects;
using System.Globalization;
using System.Resources;
using System.ComponentModel;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Data.Report
{
    /// <summary>
    /// This class contains all the analysis results data
    /// and the parameters used to create it.
    /// </summary>
    [Serializable]
    public class AnalysisData : DependencyObject
    {
        /// <summary>
        /// Shared by every instance and first loaded when the type initializes; each instance's
        /// culture-change handler reloads it, so with several instances it is reassigned once per
        /// instance.
        /// </summary>
        static string strCh = LocalizationHelper.GetLocalizedValue("CommonStrs", "Ch");

        #region Dependency properties

        //state property
        public static readonly DependencyProperty ScreenStateProperty =
            DependencyProperty.Register("ScreenState", typeof(ScreenStates), typeof(AnalysisData), new UIPropertyMetadata(ScreenStates.Start));

        //minimum range property
        public static readonly DependencyProperty MinimumRangeProperty =
            DependencyProperty.Register("MinimumRange", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.FromMinutes(1)));

        //text for channels determined by analysis
        public static readonly DependencyProperty ChannelsStringProperty =
            DependencyProperty.Register("ChannelsString", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));

        //channels used and unused for analysis
        public static readonly DependencyProperty AnalysisChannelsProperty =
            DependencyProperty.Register("AnalysisChannels", typeof(List<bool>), typeof(AnalysisData), new UIPropertyMetadata(new List<bool>() { }, AnalysisChannelsPropertyChanged));

        /// <summary>
        /// Its change callback does nothing, so this list has no derived text; like the other list
        /// properties, only assigning a new list reference raises a change, and editing the list in
        /// place does not.
        /// </summary>
        public static readonly DependencyProperty AnalysisSelectedChannelsProperty =
            DependencyProperty.Register("AnalysisSelectedChannels", typeof(List<bool>), typeof(AnalysisData), new UIPropertyMetadata(new List<bool>() { }, AnalysisSelectedChannelsPropertyChanged));

        /// <summary>
        /// Each new list assigned here rebuilds AnalyzedChannelsString through
        /// OnAnalyzedChannelsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty AnalyzedChannelsProperty =
            DependencyProperty.Register("AnalyzedChannels", typeof(List<bool>), typeof(AnalysisData), new UIPropertyMetadata(new List<bool>() { }, OnAnalyzedChannelsPropertyChanged));

        /// <summary>
        /// Written by OnAnalyzedChannelsPropertyChanged and by the culture-change handler, so a
        /// value set from outside is overwritten the next time either runs.
        /// </summary>
        public static readonly DependencyProperty AnalyzedChannelsStringProperty =
            DependencyProperty.Register("AnalyzedChannelsString", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));

        //start sample of computational interval
        public static readonly DependencyProperty AnalyzedStartSampleProperty =
            DependencyProperty.Register("AnalyzedStartSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0, OnAnalyzedChanged));

        //end sample of computational interval
        public static readonly DependencyProperty AnalyzedEndSampleProperty =
            DependencyProperty.Register("AnalyzedEndSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0, OnAnalyzedChanged));

        //duration of computational interval
        public static readonly DependencyProperty AnalyzedDurationStringProperty =
            DependencyProperty.Register("AnalyzedDurationString", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));

        //start sample of computational interval presented as string
        public static readonly DependencyProperty AnalyzedStartStringProperty =
            DependencyProperty.Register("AnalyzedStartString", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));

        //end sample of computational interval presented as string
        public static readonly DependencyProperty AnalyzedEndStringProperty =
            DependencyProperty.Register("AnalyzedEndString", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));

        //time of the start marker
        public static readonly DependencyProperty StartMarkerTimeProperty =
            DependencyProperty.Register("StartMarkerTime", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.Zero, OnStartMarkerTimePropertyChanged));

        //time of the end marker
        public static readonly DependencyProperty EndMarkerTimeProperty =
            DependencyProperty.Register("EndMarkerTime", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.MaxValue, OnEndMarkerTimePropertyChanged));

        //start marker sample
        public static readonly DependencyProperty StartMarkerSampleProperty =
            DependencyProperty.Register("StartMarkerSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0, OnStartMarkerSamplePropertyChanged));

        //end marker sample
        public static readonly DependencyProperty EndMarkerSampleProperty =
            DependencyProperty.Register("EndMarkerSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0, OnEndMarkerSamplePropertyChanged));

        //time of the time node of the start of the recording(intended to be changed while the analysis progress is visible)
        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register("StartTime", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.Zero, OnStartTimePropertyChanged));

        //time of the time node of the end of the recording(intended to be changed while the analysis progress is visible)
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register("EndTime", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.MaxValue, OnEndTimePropertyChanged));

        //sample of the time node of the start of the recording(intended to be changed while the analysis progress is visible)
        public static readonly DependencyProperty StartSampleProperty =
            DependencyProperty.Register("StartSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0));

        //sample of the time node of the end of the recording(intended to be changed while the analysis progress is visible)
        public static readonly DependencyProperty EndSampleProperty =
            DependencyProperty.Register("EndSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0));

        //time of the analysis start
        public static readonly DependencyProperty StartAnalysisTimeProperty =
            DependencyProperty.Register("StartAnalysisTime", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.Zero, OnStartAnalysisTimePropertyChanged));

        //time of the analysis end
        public static readonly DependencyProperty EndAnalysisTimeProperty =
            DependencyProperty.Register("EndAnalysisTime", typeof(TimeSpan), typeof(AnalysisData), new UIPropertyMetadata(TimeSpan.Zero, OnEndAnalysisTimePropertyChanged));

        //analysis start sample
        public static readonly DependencyProperty StartAnalysisSampleProperty =
            DependencyProperty.Register("StartAnalysisSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0, OnStartAnalysisSamplePropertyChanged));

        //analysis end sample
        public static readonly DependencyProperty EndAnalysisSampleProperty =
            DependencyProperty.Register("EndAnalysisSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0, OnEndAnalysisSamplePropertyChanged));

        //whether to use start marker as the analysis start
        public static readonly DependencyProperty UseStartMarkerProperty =
            DependencyProperty.Register("UseStartMarker", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false, OnUseStartMarkerPropertyChanged, CoerceUseStartMarker));

        //whether to use end marker as the analysis end
        public static readonly DependencyProperty UseEndMarkerProperty =
            DependencyProperty.Register("UseEndMarker", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false, OnUseEndMarkerPropertyChanged, CoerceUseEndMarker));

        //Qt active property
        public static readonly DependencyProperty QtProperty = DependencyProperty.Register(
            "Qt", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false, OnAlgPropertyChanged));

        //Low and high HF boundaries

        public static readonly DependencyProperty LowerHRValueProperty = DependencyProperty.Register(
            "LowerHRValue", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(60, OnAlgPropertyChanged));
        /// <summary>
        /// Together with LowerHRValue this forms the first line of AlgParametersString; a change to
        /// either bound rebuilds that string.
        /// </summary>
        public static readonly DependencyProperty UpperHRValueProperty = DependencyProperty.Register(
            "UpperHRValue", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(100, OnAlgPropertyChanged));
        /// <summary>
        /// Stored in milliseconds; SetAlgParametersString divides by 1000, so the default 2000
        /// prints as "2 sec".
        /// </summary>
        public static readonly DependencyProperty PauseDurationProperty = DependencyProperty.Register(
            "PauseDuration", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(2000, OnAlgPropertyChanged));
        /// <summary>
        /// Changing this rebuilds AlgParametersString even though SetAlgParametersString does not
        /// print its value.
        /// </summary>
        public static readonly DependencyProperty StAbsoluteProperty = DependencyProperty.Register(
            "StAbsolute", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(true, OnAlgPropertyChanged));
        /// <summary>
        /// Printed divided by 10 and rounded to three decimals, so the default 1 prints as "0.1
        /// mV".
        /// </summary>
        public static readonly DependencyProperty STDeviationProperty = DependencyProperty.Register(
            "STDeviation", typeof(double), typeof(AnalysisData), new UIPropertyMetadata(1d, OnAlgPropertyChanged));
        /// <summary>
        /// Registered without a change callback, so assigning it leaves AlgParametersString as it
        /// was.
        /// </summary>
        public static readonly DependencyProperty AbnormalRRModeProperty = DependencyProperty.Register(
            "AbnormalRRMode", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));
        /// <summary>
        /// None of the sensitivity properties has a change callback; their values enter
        /// AlgParametersString only when another parameter change, or a direct call to
        /// SetAlgParametersString, rebuilds it.
        /// </summary>
        public static readonly DependencyProperty SensitivityVProperty = DependencyProperty.Register(
            "SensitivityV", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(3));
        /// <summary>
        /// Not printed by SetAlgParametersString, unlike the other sensitivities.
        /// </summary>
        public static readonly DependencyProperty SensitivityNProperty = DependencyProperty.Register(
            "SensitivityN", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(1));
        /// <summary>
        /// Printed under the label "AF" in the sensitivity line.
        /// </summary>
        public static readonly DependencyProperty SensitivityFProperty = DependencyProperty.Register(
            "SensitivityF", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(1));
        /// <summary>
        /// Printed under the label "SVEB" in the sensitivity line.
        /// </summary>
        public static readonly DependencyProperty SensitivitySProperty = DependencyProperty.Register(
            "SensitivityS", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(1));
        /// <summary>
        /// Printed as "QwaveAmplitudeThreshold" in the sensitivity line.
        /// </summary>
        public static readonly DependencyProperty SensitivityQProperty = DependencyProperty.Register(
            "SensitivityQ", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(1));
        /// <summary>
        /// Printed under the label "Pause" in the sensitivity line.
        /// </summary>
        public static readonly DependencyProperty SensitivityPProperty = DependencyProperty.Register(
            "SensitivityP", typeof(Int32), typeof(AnalysisData), new UIPropertyMetadata(1));
        /// <summary>
        /// Output only: SetAlgParametersString writes it, and it has no callback of its own.
        /// </summary>
        public static readonly DependencyProperty AlgParametersStringProperty = DependencyProperty.Register(
    "AlgParametersString", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));
        
        /// <summary>
        /// Appended as the last line of AlgParametersString, and any change to it rebuilds that
        /// string.
        /// </summary>
        public static readonly DependencyProperty AlgDebugParametersProperty = DependencyProperty.Register(
    "AlgDebugParameters", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty, OnAlgPropertyChanged));
        /// <summary>
        /// Plain storage with no callback; nothing in this class reads or derives it.
        /// </summary>
        public static readonly DependencyProperty LastAnalysisVersionProperty = DependencyProperty.Register(
    "LastAnalysisVersion", typeof(string), typeof(AnalysisData), new UIPropertyMetadata(string.Empty));

        //analysis range of the shown analysis results
        public static readonly DependencyProperty CurentAnalysisSampleProperty =
            DependencyProperty.Register("CurentAnalysisSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0));
        /// <summary>
        /// Pairs with CurentAnalysisSample to mark the shown range; neither has a callback, so
        /// callers keep the two consistent.
        /// </summary>
        public static readonly DependencyProperty CurentAnalysisEndSampleProperty =
            DependencyProperty.Register("CurentAnalysisEndSample", typeof(uint), typeof(AnalysisData), new UIPropertyMetadata((uint)0));

        //antialias state when the analysis started and now, and whether they differ
        public static readonly DependencyProperty AntialiasStartProperty =
            DependencyProperty.Register("AntialiasStart", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));
        /// <summary>
        /// AntialiasStart and AntialiasEnd are plain flags with no callbacks.
        /// </summary>
        public static readonly DependencyProperty AntialiasEndProperty =
            DependencyProperty.Register("AntialiasEnd", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));
        /// <summary>
        /// Not derived from AntialiasStart and AntialiasEnd inside this class; whoever compares
        /// them sets this flag.
        /// </summary>
        public static readonly DependencyProperty IsAntialiasChangedProperty =
            DependencyProperty.Register("IsAntialiasChanged", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));

        //AG state the analysis used and the one chosen now, and whether they differ
        public static readonly DependencyProperty AGEnabledProperty =
            DependencyProperty.Register("AGEnabled", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));
        /// <summary>
        /// AGEnabled and EnableAG are plain flags with no callbacks.
        /// </summary>
        public static readonly DependencyProperty EnableAGProperty =
            DependencyProperty.Register("EnableAG", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));
        /// <summary>
        /// Not computed from AGEnabled and EnableAG here; the caller sets it after comparing them.
        /// </summary>
        public static readonly DependencyProperty IsAGChangedProperty =
            DependencyProperty.Register("IsAGChanged", typeof(bool), typeof(AnalysisData), new UIPropertyMetadata(false));

        #endregion

        #region Class constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        public AnalysisData()
            : base()
        {
            // Created first because the PropertyChanged add and remove accessors and
            // OnPropertyChanged all go through this object; it keeps weak references to handler
            // targets, so subscribing alone does not keep a listener alive.
            _PropertyChanged = new SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler>();

            //Attach to culture change callback
            Nerves.CultureChangeEventHandler += new EventHandler(this.Nerves_CultureChangeEventHandler);

            //Culture attachment for event handlers
           System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Culture change event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Nerves_CultureChangeEventHandler(object sender, EventArgs e)
        {
            // Rebuilds both channel strings so the short channel names follow the new culture;
            // each text is recomputed from its own list, with the analyzed list possibly read
            // through the UI dispatcher by its getter.
            if (ChannelsString != null)
                ChannelsString = GetChannelsString(AnalysisChannels);

            // Null only if something assigned null directly, since the registered default is an
            // empty string.
            if (AnalyzedChannelsString != null)
                AnalyzedChannelsString = GetChannelsString(AnalyzedChannels);

            // Reloaded after the channel strings are rebuilt; GetChannelsString reads channel
            // names from ProgramData, not from this field.
            strCh = LocalizationHelper.GetLocalizedValue("CommonStrs", "Ch");

            return;
        }

        #endregion
 
        #region Properties

        /// <summary>
        /// Gets or sets the result file state.
        /// </summary>
        public ScreenStates ScreenState
        {
            get
            {
                // The registered default is ScreenStates.Start until a caller assigns another
                // state.
                return (ScreenStates)GetValue(ScreenStateProperty);
            }
            set
            {
                SetValue(ScreenStateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the minimum range duration.
        /// </summary>
        public TimeSpan MinimumRange
        {
            get
            {
                // Defaults to one minute; this class stores the value but does not enforce it
                // against the analysis range.
                return (TimeSpan)GetValue(MinimumRangeProperty);
            }
            set
            {
                SetValue(MinimumRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the channels string.
        /// </summary>
        public string ChannelsString
        {
            get
            {
                return (string)GetValue(ChannelsStringProperty);
            }
            set
            {
                SetValue(ChannelsStringProperty, value);
            }
        }

        /// <summary>
        /// Gets/sets AnalysisChannels list
        /// </summary>
        public List<bool> AnalysisChannels
        {
            get
            {
                return (List<bool>)GetValue(AnalysisChannelsProperty);
            }
            set
            {
                SetValue(AnalysisChannelsProperty, value);
            }
        }



        /// <summary>
        /// Callback method when the analysis channels propery is changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void AnalysisChannelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every new list reference regenerates ChannelsString; a null list would fail inside
            // GetChannelsString, which reads Count.
            AnalysisData obj = (AnalysisData)d;
            obj.ChannelsString = GetChannelsString((List<bool>)e.NewValue);
            return;
        }



        /// <summary>
        /// Gets/sets AnalysisSelectedChannels list
        /// </summary>
        public List<bool> AnalysisSelectedChannels
        {
            get
            {
                return (List<bool>)GetValue(AnalysisSelectedChannelsProperty);
            }
            set
            {
                SetValue(AnalysisSelectedChannelsProperty, value);
            }
        }



        /// <summary>
        /// Callback method when the analysis selected channels propery is changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void AnalysisSelectedChannelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Intentionally a no-op: the selected-channel list has no derived text to refresh.
            return;
        }



        /// <summary>
        /// Gets the analyzed channels.
        /// </summary>
        public List<bool> AnalyzedChannels
        {
            get
            {               
                // Falls back to the default value on any failure instead of throwing, so callers
                // on any thread always get a list.
                try
                {

                    // Dependency property reads must run on the owning thread, so a call from a
                    // worker thread is marshalled rather than read directly.
                    if (!this.Dispatcher.CheckAccess())
                    {
                        // Runs the read on the application's dispatcher at Background priority and
                        // blocks the caller until the UI thread has executed it; the property
                        // passed as the argument is not used by the delegate.
                        return (List<bool>)Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
                        {

                            return this.GetValue(AnalyzedChannelsProperty);
                        }), AnalyzedChannelsProperty);
                    }
                    else
                    {
                        return (List<bool>)GetValue(AnalyzedChannelsProperty);
                    }
                }
                catch 
                {
                    // Any exception, such as there being no current Application, yields the empty
                    // list held in the property metadata, shared by every instance that never set
                    // its own list.
                    return (List<bool>)AnalyzedChannelsProperty.DefaultMetadata.DefaultValue;

                }
                
                
            }
            set
            {
                // Unlike the getter, the setter does not marshal, so it must be called on the
                // object's own thread, where SetValue succeeds.
                SetValue(AnalyzedChannelsProperty, value);
            }
        }        




        /// <summary>
        /// Callback method when the analyzed channels property is changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnAnalyzedChannelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData obj = (AnalysisData)d;
            // A null list would throw here, because GetChannelsString reads Count before anything
            // else.
            obj.AnalyzedChannelsString = GetChannelsString((List<bool>)e.NewValue);
            return;
        }



        /// <summary>
        /// Get channels string
        /// </summary>
        /// <param name="channels">Passed channels</param>
        /// <returns></returns>
        static string GetChannelsString(List<bool> channels)
        {
            // Appends the localized short name of every channel whose flag is true, each followed
            // by a space; index i must exist in ShortNames. With names A, B, C and flags [true,
            // false, true] the loop yields "A C ".
            string channelsString = string.Empty;

            for (int i = 0; i < channels.Count; i++)
            {
                if (channels[i] == true)
                {
                    channelsString += String.Format("{0} ", ProgramData.LocalizedChnnelNames.ShortNames[i]);
                }
            }

            // Strips only leading commas and spaces, so the space after the last name stays.
            channelsString = channelsString.TrimStart(", ".ToCharArray());
            // The separator is always added: the example above becomes "A C , ", and an empty or
            // all-false list returns ", ".
            channelsString += ", ";

            return channelsString;
        }


        /// <summary>
        /// Gets or sets the analyzed channels string.
        /// </summary>
        public string AnalyzedChannelsString
        {
            get
            {
                return (string)GetValue(AnalyzedChannelsStringProperty);
            }
            set
            {
                SetValue(AnalyzedChannelsStringProperty, value);
            }
        }


        /// <summary>
        /// Start sample of the analyzed interval
        /// </summary>
        public uint AnalyzedStartSample
        {
            get
            {
                return (uint)GetValue(AnalyzedStartSampleProperty);
            }
            set
            {
                // Assigning this runs OnAnalyzedChanged, which refreshes the start, end and
                // duration strings once the end is past the start.
                SetValue(AnalyzedStartSampleProperty, value);
            }
        }



        /// <summary>
        /// End sample of the analyzed interval
        /// </summary>
        public uint AnalyzedEndSample
        {
            get
            {
                return (uint)GetValue(AnalyzedEndSampleProperty);
            }
            set
            {
                // Also runs OnAnalyzedChanged; set after the start sample, because the strings
                // update only when end exceeds start.
                SetValue(AnalyzedEndSampleProperty, value);
            }
        }


        /// <summary>
        /// String representation of the duration of the analyzed interval
        /// </summary>
        public string AnalyzedDurationString
        {
            get
            {
                return (string)GetValue(AnalyzedDurationStringProperty);
            }
            set
            {
                // Written by OnAnalyzedChanged from the raw sample span and overwritten by each
                // read of AnalyzedEnd with the span minus noisy samples, so its text depends on
                // which ran last.
                SetValue(AnalyzedDurationStringProperty, value);
            }
        }


        /// <summary>
        /// String representation of the recording time of the start of the analyzed interval
        /// </summary>
        public string AnalyzedStartString
        {
            get
            {
                return (string)GetValue(AnalyzedStartStringProperty);
            }
            set
            {
                SetValue(AnalyzedStartStringProperty, value);
            }
        }


        /// <summary>
        /// Date and time of the start of the analyzed interval
        /// </summary>
        public DateTime AnalyzedStart
        {
            get
            {
                // StartTime holds absolute date ticks in a TimeSpan, the same form the marker
                // callbacks build from FileData.BaseDateTime, so its ticks convert directly to a
                // DateTime.
                TimeSpan realStart = StartTime;
                // Adds the sample offset in seconds: at 250 samples per second,
                // AnalyzedStartSample 90000 lands 360 seconds, six minutes, after StartTime.
                return new DateTime(realStart.Ticks + TimeSpan.FromSeconds((double)AnalyzedStartSample / FileData.SampleRate).Ticks);
            }
        }


        /// <summary>
        /// Total Number of Samples of all NoisyRegions within Start, EndSample
        /// </summary>
        /// <returns></returns>
        long CalculateTotalNRSamplesWithinStartStop() 
        {
            // Sums the length of every noisy region from the global collection after clipping it
            // to the analyzed interval. With an interval of 1000 to 5000, a region 800 to 1200
            // adds 200 and one of 4900 to 6000 adds 100, for 300. Reads the interval through
            // dependency properties, so it must run on the owning thread.
            long TotalNRSamples = 0;
            long tempEndSample;
            long tempStartSample;
            
            // Iterates the shared static collection of noisy regions, so the result changes
            // whenever that collection changes.
            foreach (NoisyRegion nr in VALLEVEX.Data.Static.Collections.GlobalNoisyRegionCollection)
            {
                tempEndSample = nr.EndSample;
                tempStartSample = nr.StartSample;

                // A region ending before the interval starts, or starting after it ends,
                // contributes nothing; one ending exactly at the start passes these tests but adds
                // zero.
                if (tempEndSample < AnalyzedStartSample)
                    continue;
                if (tempStartSample > AnalyzedEndSample)
                    continue;

                // Clips the region to the interval so only its overlapping part is counted.
                if (tempEndSample > AnalyzedEndSample)
                    tempEndSample = AnalyzedEndSample;

                if (tempStartSample < AnalyzedStartSample)
                    tempStartSample = AnalyzedStartSample;

                // count this Noisy Region
                TotalNRSamples += tempEndSample - tempStartSample;
            }

            return TotalNRSamples;
        }

        /// <summary>
        /// Duration of the analyzed interval in samples (double)
        /// </summary>
        public double AnalyzedDurationInSamples
        {
            get
            {
                // The bounds are widened to long so an end before the start gives a negative count
                // instead of wrapping as uint. The +1 counts both ends: 1000 to 5000 with 300
                // noisy samples gives 3701.
                long AnalyzedActualDurationInSamples = (long)AnalyzedEndSample - (long)AnalyzedStartSample - CalculateTotalNRSamplesWithinStartStop() + 1;
                return AnalyzedActualDurationInSamples;
            }
        }

        /// <summary>
        /// Date and time of the end of the analyzed interval
        /// </summary>
        public DateTime AnalyzedEnd
        {
            get
            {
                // The duration excludes noisy samples, so with noise present the returned end lies
                // before the time of AnalyzedEndSample.
                TimeSpan duration = TimeSpan.FromSeconds((double)AnalyzedDurationInSamples / FileData.SampleRate);
                // Reading this property has a side effect: it overwrites AnalyzedDurationString.
                // Total hours and minutes join without padding, so 1 day, 2 hours and 5 minutes
                // print as "26:5" and seconds are dropped.
                AnalyzedDurationString = duration.Hours + (int)(duration.Days * 24) + 
                    ":" + (duration.Minutes);                               

                TimeSpan realStart = StartTime;
                // Same base as AnalyzedStart, with the noise-free duration added on top.
                return new DateTime(realStart.Ticks + TimeSpan.FromSeconds((double)AnalyzedStartSample / FileData.SampleRate).Ticks + duration.Ticks);
            }
        }


        /// <summary>
        /// String representation of the recording time of the end of the analyzed interval
        /// </summary>
        public string AnalyzedEndString
        {
            get
            {
                return (string)GetValue(AnalyzedEndStringProperty);
            }
            set
            {
                SetValue(AnalyzedEndStringProperty, value);
            }
        }


        /// <summary>
        /// Callback method when AnalyzedStartSample or AnalyzedEndSample is changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnAnalyzedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs when either bound changes, but updates nothing unless end is after start, so
            // setting the start while the end is still 0 leaves the old strings until the end is
            // set.
            AnalysisData analysisInfo = (AnalysisData)d;

            //invalid if the end sample is not after the start sample
            if ((long)analysisInfo.AnalyzedEndSample - (long)analysisInfo.AnalyzedStartSample > 0)
            {
                DateTime realStart = new DateTime(analysisInfo.StartTime.Ticks + TimeSpan.FromSeconds((double)analysisInfo.AnalyzedStartSample / FileData.SampleRate).Ticks);

                // The uint subtraction cannot wrap here because the check above guarantees end is
                // greater than start; unlike AnalyzedDurationInSamples, this span does not
                // subtract noisy regions or add one.
                TimeSpan duration = TimeSpan.FromSeconds((double)(analysisInfo.AnalyzedEndSample - analysisInfo.AnalyzedStartSample) / FileData.SampleRate);                
                // Same unpadded format as in AnalyzedEnd: 90 minutes prints as "1:30".
                analysisInfo.AnalyzedDurationString = duration.Hours + (int)(duration.Days * 24) + ":" + (duration.Minutes);

                DateTime realEnd = realStart + duration;

                // Short date and time follow the current culture, so these strings change format
                // with the thread culture.
                analysisInfo.AnalyzedStartString = realStart.ToShortDateString() + " " + realStart.ToShortTimeString();
                analysisInfo.AnalyzedEndString = realEnd.ToShortDateString() + " " + realEnd.ToShortTimeString();
            }

            return;
        }


        /// <summary>
        /// Time of the start marker
        /// </summary>
        public TimeSpan StartMarkerTime
        {
            get
            {
                return (TimeSpan)GetValue(StartMarkerTimeProperty);
            }
            set
            {
                SetValue(StartMarkerTimeProperty, value);
            }
        }

        /// <summary>
        /// No derived state depends on the start marker time, so the callback does nothing.
        /// </summary>
        static void OnStartMarkerTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            return;
        }



        /// <summary>
        /// Time of the end marker
        /// </summary>
        public TimeSpan EndMarkerTime
        {
            get
            {
                return (TimeSpan)GetValue(EndMarkerTimeProperty);
            }
            set
            {
                SetValue(EndMarkerTimeProperty, value);
            }
        }

        /// <summary>
        /// No derived state depends on the end marker time, so the callback does nothing.
        /// </summary>
        static void OnEndMarkerTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            return;
        }


        /// <summary>
        /// Start marker sample
        /// </summary>
        public uint StartMarkerSample
        {
            get
            {
                return (uint)GetValue(StartMarkerSampleProperty);
            }
            set
            {
                SetValue(StartMarkerSampleProperty, value);
            }
        }


        /// <summary>
        /// Converts the new marker sample to an absolute time: base date ticks plus SampleTo_ms in
        /// ticks, so a sample mapping to 1500 ms adds 15,000,000 ticks.
        /// </summary>
        static void OnStartMarkerSamplePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            AnalysisData analysisInfo = (AnalysisData)d;
            DateTime fileBaseTime;

            fileBaseTime = FileData.BaseDateTime;
           
            long newValue = fileBaseTime.Ticks + TimeSpan.FromMilliseconds(FileData.SampleTo_ms((uint)e.NewValue)).Ticks;
            analysisInfo.StartMarkerTime = TimeSpan.FromTicks(newValue);

            return;
        }


        /// <summary>
        /// End marker sample
        /// </summary>
        public uint EndMarkerSample
        {
            get
            {
                return (uint)GetValue(EndMarkerSampleProperty);
            }
            set
            {
                SetValue(EndMarkerSampleProperty, value);
            }
        }


        /// <summary>
        /// Same conversion as for the start marker, applied to the end marker sample.
        /// </summary>
        static void OnEndMarkerSamplePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
                                                
            DateTime fileBaseTime;            
            fileBaseTime = FileData.BaseDateTime;
            long newValue = fileBaseTime.Ticks + TimeSpan.FromMilliseconds(FileData.SampleTo_ms((uint)e.NewValue)).Ticks;
            analysisInfo.EndMarkerTime = TimeSpan.FromTicks(newValue);

            return;
        }

        /// <summary>
        /// Time of the time node of the start of the recording
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                return (TimeSpan)GetValue(StartTimeProperty);
            }
            set
            {
                SetValue(StartTimeProperty, value);
            }
        }


        /// <summary>
        /// A new recording start also becomes the analysis start time, and StartSample resets to 0
        /// because sample indices count from this time.
        /// </summary>
        static void OnStartTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
                        
            analysisInfo.StartAnalysisTime = (TimeSpan)e.NewValue;
            analysisInfo.StartSample = 0;

            return;
        }

        /// <summary>
        /// Time of the time node of the end of the recording
        /// </summary>
        public TimeSpan EndTime
        {
            get
            {
                return (TimeSpan)GetValue(EndTimeProperty);
            }
            set
            {
                SetValue(EndTimeProperty, value);
            }
        }


        /// <summary>
        /// The analysis end time always follows the new EndTime, while EndSample depends on
        /// UseEndMarker.
        /// </summary>
        static void OnEndTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
            uint tempTimeValue;

            analysisInfo.EndAnalysisTime = (TimeSpan)e.NewValue;
            TimeSpan endtimeSpan = (TimeSpan)e.NewValue;
            // Sample offset of EndTime from StartTime, rounded: 3600 seconds at 250 samples per
            // second gives 900000, so StartTime must be set before EndTime for this to be right.
            tempTimeValue = (uint)Math.Round(TimeSpan.FromTicks(endtimeSpan.Ticks - analysisInfo.StartTime.Ticks).TotalSeconds * FileData.SampleRate);
            if (analysisInfo.UseEndMarker)
            {
                // With the end marker in use the offset is clamped to the last sample index,
                // ChannelLength - 1.
                if (tempTimeValue < FileData.ChannelLength)
                    analysisInfo.EndSample = tempTimeValue;
                else
                    analysisInfo.EndSample = (uint)FileData.ChannelLength - 1;
                return;
            }
            // Without the end marker the recording end sample is always the last sample of the
            // channel.
            analysisInfo.EndSample = (uint)FileData.ChannelLength - 1;
            return;
        }        

        /// <summary>
        /// Sample of the time node of the start of the recording
        /// </summary>
        public uint StartSample
        {
            get
            {
                // Reset to 0 whenever StartTime changes; otherwise set only from outside.
                return (uint)GetValue(StartSampleProperty);
            }
            set
            {
                SetValue(StartSampleProperty, value);
            }
        }

        /// <summary>
        /// Sample of the time node of the end of the recording
        /// </summary>
        public uint EndSample
        {
            get
            {
                // Written by OnEndTimePropertyChanged, and changing it triggers no further
                // updates.
                return (uint)GetValue(EndSampleProperty);
            }
            set
            {
                SetValue(EndSampleProperty, value);
            }
        }

        /// <summary>
        /// Time of the analysis start
        /// </summary>
        public TimeSpan StartAnalysisTime
        {
            get
            {
                return (TimeSpan)GetValue(StartAnalysisTimeProperty);
            }
            set
            {
                SetValue(StartAnalysisTimeProperty, value);
            }
        }


        /// <summary>
        /// The analysis start time has no derived state, so the callback does nothing.
        /// </summary>
        static void OnStartAnalysisTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            return;
        }


        /// <summary>
        /// Time of the analysis end
        /// </summary>
        public TimeSpan EndAnalysisTime
        {
            get
            {
                return (TimeSpan)GetValue(EndAnalysisTimeProperty);
            }
            set
            {
                SetValue(EndAnalysisTimeProperty, value);
            }
        }

        /// <summary>
        /// The analysis end time has no derived state, so the callback does nothing.
        /// </summary>
        static void OnEndAnalysisTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Analysis start sample
        /// </summary>
        public uint StartAnalysisSample
        {
            get
            {
                return (uint)GetValue(StartAnalysisSampleProperty);
            }
            set
            {
                SetValue(StartAnalysisSampleProperty, value);
            }
        }


        /// <summary>
        /// Reads UseStartMarker at callback time; OnUseStartMarkerPropertyChanged sets the flag
        /// before it assigns the sample, so this callback sees the new flag.
        /// </summary>
        static void OnStartAnalysisSamplePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
            uint sampleNumber;
            long newValue;
            // With the marker in use the time is the base date plus the sample's offset; otherwise
            // it is the bare base date, whatever sample was set.
            if (analysisInfo.UseStartMarker)
            {
                sampleNumber = (uint)e.NewValue;
                newValue = FileData.BaseDateTime.Ticks + TimeSpan.FromMilliseconds(FileData.SampleTo_ms(sampleNumber)).Ticks;
            }
            else
                newValue = TimeSpan.FromTicks(FileData.BaseDateTime.Ticks).Ticks;
            // StartAnalysisTime is also written by OnStartTimePropertyChanged, so whichever of the
            // two runs last sets the value.
            analysisInfo.StartAnalysisTime = TimeSpan.FromTicks(newValue);

            return;
        }


        /// <summary>
        /// Analysis end sample
        /// </summary>
        public uint EndAnalysisSample
        {
            get
            {
                return (uint)GetValue(EndAnalysisSampleProperty);
            }
            set
            {
                SetValue(EndAnalysisSampleProperty, value);
            }
        }


        /// <summary>
        /// Mirrors the start-sample callback: with the end marker in use the sample's absolute time
        /// becomes the analysis end, otherwise EndTime is copied.
        /// </summary>
        static void OnEndAnalysisSamplePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
            uint sampleNumber = default(uint);
            DateTime tempDateTime;
            if (analysisInfo.UseEndMarker)
            {
                sampleNumber = (uint)e.NewValue;
                tempDateTime = FileData.BaseDateTime;
                long newValue = tempDateTime.Ticks + TimeSpan.FromMilliseconds(FileData.SampleTo_ms(sampleNumber)).Ticks;
                analysisInfo.EndAnalysisTime = TimeSpan.FromTicks(newValue);
            }
            else
            {
                analysisInfo.EndAnalysisTime = analysisInfo.EndTime;
            }
            return;
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the start marker
        /// is used as the start of the analysis.
        /// </summary>
        public bool UseStartMarker
        {
            get
            {
                return (bool)GetValue(UseStartMarkerProperty);
            }
            set
            {
                SetValue(UseStartMarkerProperty, value);
            }
        }

        /// <summary>
        /// Passes the value through unchanged; no coercion is applied.
        /// </summary>
        static object CoerceUseStartMarker(DependencyObject d, object value)
        {
            return value;
        }

        /// <summary>
        /// Turning the marker on copies StartMarkerSample and turning it off resets to 0. If that
        /// value equals the current one, WPF raises no change, so StartAnalysisTime is not
        /// recomputed.
        /// </summary>
        static void OnUseStartMarkerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
            if ((bool)e.NewValue)
                analysisInfo.StartAnalysisSample = analysisInfo.StartMarkerSample;
            else
                analysisInfo.StartAnalysisSample = 0;
            return;
        }



        /// <summary>
        /// Gets or sets a boolean value indicating whether the end marker
        /// is used as the end of the analysis.
        /// </summary>
        public bool UseEndMarker
        {
            get
            {
                return (bool)GetValue(UseEndMarkerProperty);
            }
            set
            {
                SetValue(UseEndMarkerProperty, value);
            }
        }

        /// <summary>
        /// Passes the value through unchanged; no coercion is applied.
        /// </summary>
        static object CoerceUseEndMarker(DependencyObject d, object value)
        {
            return value;
        }

        /// <summary>
        /// Turning the marker on copies EndMarkerSample; turning it off falls back to the last
        /// sample of the channel, the same bound SignalStopSamples returns.
        /// </summary>
        static void OnUseEndMarkerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalysisData analysisInfo = (AnalysisData)d;
            if ((bool)e.NewValue)
                analysisInfo.EndAnalysisSample = analysisInfo.EndMarkerSample;
            else
                analysisInfo.EndAnalysisSample = (uint)FileData.ChannelLength - 1;
            return;
        }

        /// <summary>
        /// The int and bool parameter properties below are thin wrappers; the change callbacks
        /// registered above decide which of them rebuild AlgParametersString.
        /// </summary>
        public int LowerHRValue
        {
            get { return (int)GetValue(LowerHRValueProperty); }
            set { SetValue(LowerHRValueProperty, value); }
        }
        public int UpperHRValue
        {
            get { return (int)GetValue(UpperHRValueProperty); }
            set { SetValue(UpperHRValueProperty, value); }
        }
        public int PauseDuration
        {
            get { return (int)GetValue(PauseDurationProperty); }
            set { SetValue(PauseDurationProperty, value); }
        }
        public bool StAbsolute
        {
            get { return (bool)GetValue(StAbsoluteProperty); }
            set { SetValue(StAbsoluteProperty, value); }
        }
        public double STDeviation
        {
            get { return (double)GetValue(STDeviationProperty); }
            set { SetValue(STDeviationProperty, value); }
        }
        public bool Qt
        {
            get { return (bool)GetValue(QtProperty); }
            set { SetValue(QtProperty, value); }
        }
        public bool AbnormalRRMode
        {
            get { return (bool)GetValue(AbnormalRRModeProperty); }
            set { SetValue(AbnormalRRModeProperty, value); }
        }
        public int SensitivityV
        {
            get { return (int)GetValue(SensitivityVProperty); }
            set { SetValue(SensitivityVProperty, value); }
        }
        public int SensitivityN
        {
            get { return (int)GetValue(SensitivityNProperty); }
            set { SetValue(SensitivityNProperty, value); }
        }
        public int SensitivityF
        {
            get { return (int)GetValue(SensitivityFProperty); }
            set { SetValue(SensitivityFProperty, value); }
        }
        public int SensitivityS
        {
            get { return (int)GetValue(SensitivitySProperty); }
            set { SetValue(SensitivitySProperty, value); }
        }
        public int SensitivityQ
        {
            get { return (int)GetValue(SensitivityQProperty); }
            set { SetValue(SensitivityQProperty, value); }
        }
        public int SensitivityP
        {
            get { return (int)GetValue(SensitivityPProperty); }
            set { SetValue(SensitivityPProperty, value); }
        }
        public string AlgParametersString
        {
            get { return (string)GetValue(AlgParametersStringProperty); }
            set { SetValue(AlgParametersStringProperty, value); }
        }
        public string AlgDebugParameters
        {
            get { return (string)GetValue(AlgDebugParametersProperty); }
            set { SetValue(AlgDebugParametersProperty, value); }
        }

        /// <summary>
        /// Callback method when one of the algorithm parameters is changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnAlgPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Shared by every parameter registered with this callback: each change rebuilds the
            // full text from current values.
            AnalysisData analysisInfo = (AnalysisData)d;
            analysisInfo.SetAlgParametersString();
        }

        /// <summary>
        /// Copies thirteen values from a Setup, and a null Setup throws on the first read. Each
        /// copied value that differs and has a callback rebuilds the text; the last rebuild happens
        /// at Qt, before AbnormalRRMode and the sensitivities are copied, so AlgParametersString
        /// shows those only after a later rebuild.
        /// </summary>
        public void ApplyALGDefaultSetupParams(Setup currentSetup)
        {
            LowerHRValue = currentSetup.LowerHRValue;
            UpperHRValue = currentSetup.UpperHRValue;
            PauseDuration = currentSetup.PauseDuration;
            StAbsolute = currentSetup.StAbsolute;
            STDeviation = currentSetup.STDeviation;
            Qt = currentSetup.Qt;
            AbnormalRRMode = currentSetup.AbnormalRRMode;
            SensitivityV = currentSetup.SensitivityV;
            SensitivityN = currentSetup.SensitivityN;
            SensitivityF = currentSetup.SensitivityF;
            SensitivityS = currentSetup.SensitivityS;
            SensitivityQ = currentSetup.SensitivityQ;
            SensitivityP = currentSetup.SensitivityP;
        }
        internal void SetAlgParametersString()
        {
            // A newly created NumberFormatInfo carries invariant settings, so the numbers
            // formatted with it print with a period as decimal point whatever the current culture
            // is.
            NumberFormatInfo numberFormat = new System.Globalization.NumberFormatInfo();
            numberFormat.NumberGroupSeparator = ".";
            string AlgHF = "HFLimits: " + LowerHRValue.ToString() + " - " + UpperHRValue.ToString() + " Hz";
            // Milliseconds to seconds with three decimals: 1500 prints as "1.5 sec".
            string PauseSettings = "Pause detection: PauseDuration: " + (System.Math.Round((double)PauseDuration / 1000, 3)).ToString(numberFormat) + " sec";
            // Divides by 10 before printing: 2.5 prints as "0.25 mV".
            string StDeviationString = "STDev: " + (System.Math.Round(STDeviation / 10, 3)).ToString(numberFormat) + " mV";
            string QtString = "Qt " + ((Qt == true) ? "active" : "inactive");
            // Fixed label order V, S, F, P, Q; SensitivityN does not appear in the text.
            string SensitivitiesString = new StringBuilder().Append("Sensitivity: VEB:").Append(SensitivityV).Append(", SVEB:").Append(SensitivityS)
                 .Append(", AF:").Append(SensitivityF).Append(", Pause:").Append(SensitivityP).Append(", QwaveAmplitudeThreshold:").Append(SensitivityQ).ToString();

            // Lines are joined with Environment.NewLine and the debug text comes last, so an empty
            // AlgDebugParameters leaves the text ending in a line break.
            AlgParametersString = AlgHF + Environment.NewLine + PauseSettings + Environment.NewLine + StDeviationString + Environment.NewLine + QtString + Environment.NewLine + SensitivitiesString + Environment.NewLine + AlgDebugParameters;
        }
        public string LastAnalysisVersion
        {
            // Plain storage; no callback and no derived text.
            get { return (string)GetValue(LastAnalysisVersionProperty); }
            set { SetValue(LastAnalysisVersionProperty, value); }
        }

        public uint CurentAnalysisSample
        {
            // Start of the range whose results are shown; stored only, with no callback.
            get { return (uint)GetValue(CurentAnalysisSampleProperty); }
            set { SetValue(CurentAnalysisSampleProperty, value); }
        }
        public uint CurentAnalysisEndSample
        {
            get { return (uint)GetValue(CurentAnalysisEndSampleProperty); }
            set { SetValue(CurentAnalysisEndSampleProperty, value); }
        }
        public bool AntialiasStart
        {
            // Antialias state recorded when the analysis started; stored only.
            get { return (bool)GetValue(AntialiasStartProperty); }
            set { SetValue(AntialiasStartProperty, value); }
        }
        public bool AntialiasEnd
        {
            get { return (bool)GetValue(AntialiasEndProperty); }
            set { SetValue(AntialiasEndProperty, value); }
        }
        public bool IsAntialiasChanged
        {
            // Set by the caller after comparing AntialiasStart and AntialiasEnd.
            get { return (bool)GetValue(IsAntialiasChangedProperty); }
            set { SetValue(IsAntialiasChangedProperty, value); }
        }
        public bool AGEnabled
        {
            // AG state the analysis used; stored only, with no callback.
            get { return (bool)GetValue(AGEnabledProperty); }
            set { SetValue(AGEnabledProperty, value); }
        }
        public bool EnableAG
        {
            get { return (bool)GetValue(EnableAGProperty); }
            set { SetValue(EnableAGProperty, value); }
        }
        public bool IsAGChanged
        {
            // Set by the caller after comparing AGEnabled and EnableAG.
            get { return (bool)GetValue(IsAGChangedProperty); }
            set { SetValue(IsAGChangedProperty, value); }
        }

        /// <summary>
        /// Last sample of the whole signal, the end the analysis range goes back to on reset.
        /// </summary>
        public uint SignalStopSamples
        {
            // Computed on each read from the current FileData channel length, not stored.
            get { return (uint)FileData.ChannelLength - 1; }
        }

        /// <summary>
        /// First sample the analysis covers: the analysis start, but not before the start node of
        /// the recording.
        /// </summary>
        public uint GetAnalysisMinStartPoint()
        {
            // The later of the recording start node and the analysis start: StartSample 0 and
            // StartAnalysisSample 1200 give 1200.
            return Math.Max(StartSample, StartAnalysisSample);
        }

        #region UI Logic

        /// <summary>
        /// Returns a boolean value indicating if selected analysis interval is more than one week(168 hours)
        /// </summary>
        /// <returns></returns>
        public bool IsRecordTimeMoreThanWeek()
        {            
            // Strictly greater than 604800 seconds, so exactly one week returns false. With the
            // default StartTime of zero and EndTime of TimeSpan.MaxValue this is true until real
            // times are set.
            return RecordTotalLengthInSeconds() > SecondsInWeek();
        }

        /// <summary>
        /// Record's analysis length in raw seconds
        /// </summary>
        /// <returns></returns>
        double RecordTotalLengthInSeconds()
        {
            // Measures from the recording start and end nodes, not from the analysis markers or
            // samples.
            return (EndTime - StartTime).TotalSeconds;
        }

        /// <summary>
        /// Simple definition of Week length in seconds
        /// </summary>
        /// <returns></returns>
        double SecondsInWeek()
        {
            // 7 × 24 × 3600 = 604800 seconds.
            return 7 * 24 * 3600;
        }

        #endregion
        #endregion


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Subscriptions go to the weak event created in the constructor instead of a plain
        /// delegate field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged.Add(value);
            }
            remove
            {
                _PropertyChanged.Remove(value);
            }
        }

        /// <summary>
        /// Runs for every dependency property change on this object, after base handling, and
        /// raises PropertyChanged with the registered property name. Changes made inside callbacks
        /// pass through here too, so one assignment such as AnalysisChannels raises several
        /// notifications.
        /// </summary>
        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            this._PropertyChanged.Raise(this, new PropertyChangedEventArgs(e.Property.Name));
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Assigned in the constructor and used by PropertyChanged and OnPropertyChanged.
        /// </summary>
        private SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler> _PropertyChanged;

        #endregion
    }
}
