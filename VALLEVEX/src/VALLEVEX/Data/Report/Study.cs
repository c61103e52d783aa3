/*
 * Holds the data of one study report as WPF dependency properties. These cover identity and file
 * fields, staff and site text, recording times, beat and event counts, percentages, ST values and
 * three groups of double measures. Callers fill an instance by setting properties, and most values
 * are stored exactly as given. A few change callbacks derive display strings: RecordStart feeds
 * RecordStartString, RecordDuration feeds RecordDurationString and RecordStopString, and the
 * atrial fibrillation span and time feed their string forms. Each effective value change passes
 * through the OnPropertyChanged override, which runs those callbacks and then raises the class's
 * own PropertyChanged event with the registered property name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;

namespace VALLEVEX.Data.Report
{
    /// <summary>
    /// Every property below keeps its value in the DependencyObject value store rather than in a
    /// field, so reading a property that was never set returns the default given in its
    /// registration. GetValue and SetValue check that the caller is on the thread that created the
    /// instance, so an instance built on one thread cannot be read or filled from another.
    /// </summary>
    [Serializable]
    public class Study : DependencyObject
    {
        /// <summary>
        /// Nothing is assigned here, so a new instance reports the registered defaults (empty
        /// strings, zero counts, TimeSpan.Zero, Status Downloaded) and no change callback has run
        /// yet, which leaves every derived string at its own default.
        /// </summary>
        public Study()
        {
        }

        #region реализация Dependency свойств

        #region Source file name

        /// <summary>
        /// The name passed to Register must equal the wrapper property's name, because bindings
        /// resolve the property by that string and OnPropertyChanged raises PropertyChanged with
        /// e.Property.Name, which is this registered name rather than the wrapper's.
        /// </summary>
        public static readonly DependencyProperty SourceFileNameProperty =
            DependencyProperty.Register("SourceFileName", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty, OnSourceFileNamePropertyChanged));

        /// <summary>
        /// Wrappers like this one only forward to GetValue and SetValue. Bindings and other WPF
        /// code can call SetValue directly and skip the wrapper, so any logic added to a setter
        /// would not run reliably; derived values in this class therefore live in change callbacks
        /// instead.
        /// </summary>
        public string SourceFileName
        {
            get
            {
                return (string)GetValue(SourceFileNameProperty);
            }
            set
            {
                SetValue(SourceFileNameProperty, value);
            }
        }

        private static void OnSourceFileNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region SourceFileMD5

        /// <summary>
        /// Holds whatever text a caller assigns; this class computes no hash itself and does not
        /// compare the value with SourceFileName or any file on disk.
        /// </summary>
        public static readonly DependencyProperty SourceFileMD5Property =
            DependencyProperty.Register("SourceFileMD5", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty, OnSourceFileMD5PropertyChanged));

        public string SourceFileMD5
        {
            get
            {
                return (string)GetValue(SourceFileMD5Property);
            }
            set
            {
                SetValue(SourceFileMD5Property, value);
            }
        }

        private static void OnSourceFileMD5PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region ID

        /// <summary>
        /// Identifier of the stored patient record of this study; 0 while the study has none.
        /// </summary>
        public static readonly DependencyProperty IDProperty =
            DependencyProperty.Register("ID", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int ID
        {
            get { return (int)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        #endregion

        #region ReportFileName

        /// <summary>
        /// No callback links SourceFileName, CurrentSourceFileName and ReportFileName, so changing
        /// one of the three file names leaves the other two as they were.
        /// </summary>
        public static readonly DependencyProperty ReportFileNameProperty =
            DependencyProperty.Register("ReportFileName", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string ReportFileName
        {
            get { return (string)GetValue(ReportFileNameProperty); }
            set { SetValue(ReportFileNameProperty, value); }
        }

        #endregion

        #region Status

        /// <summary>
        /// The default must be a value of the registered enum type, here its Downloaded member; a
        /// boxed int or any other type would make Register throw during type initialization, and
        /// every later use of Study would then fail.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(PatientManager.StudyStatus), typeof(Study), new UIPropertyMetadata(PatientManager.StudyStatus.Downloaded));

        public VALLEVEX.Data.PatientManager.StudyStatus Status
        {
            get { return (VALLEVEX.Data.PatientManager.StudyStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        #endregion

        #region CurrentSourceFileName

        public static readonly DependencyProperty CurrentSourceFileNameProperty =
            DependencyProperty.Register("CurrentSourceFileName", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty, OnCurrentSourceFileNamePropertyChanged));

        public string CurrentSourceFileName
        {
            get { return (string)GetValue(CurrentSourceFileNameProperty); }
            set { SetValue(CurrentSourceFileNameProperty, value); }
        }

        private static void OnCurrentSourceFileNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }


        #endregion

        #region Indications

        /// <summary>
        /// Indications, Category, Conclusion and Summary are free text kept exactly as assigned,
        /// with no length or content check; a change to any of them is visible to subscribers only
        /// through the PropertyChanged event.
        /// </summary>
        public static readonly DependencyProperty IndicationsProperty =
            DependencyProperty.Register("Indications", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty, OnIndicationsPropertyChanged));

        public string Indications
        {
            get
            {
                return (string)GetValue(IndicationsProperty);
            }
            set
            {
                SetValue(IndicationsProperty, value);
            }
        }

        private static void OnIndicationsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region OrderNumber

        /// <summary>
        /// Registered as string rather than a number, so any characters a caller supplies, such as
        /// leading zeros or letters, are kept unchanged.
        /// </summary>
        public static readonly DependencyProperty OrderNumberProperty =
            DependencyProperty.Register("OrderNumber", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string OrderNumber
        {
            get
            {
                return (string)GetValue(OrderNumberProperty);
            }
            set
            {
                SetValue(OrderNumberProperty, value);
            }
        }


        #endregion

        #region Category

        public static readonly DependencyProperty CategoryProperty =
            DependencyProperty.Register("Category", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty,OnCategoryPropertyChanged));

        public string Category
        {
            get
            {
                return (string)GetValue(CategoryProperty);
            }
            set
            {
                SetValue(CategoryProperty, value);
            }
        }

        private static void OnCategoryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region Conclusion

        public static readonly DependencyProperty ConclusionProperty =
            DependencyProperty.Register("Conclusion", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty,OnConclusionPropertyChanged));

        public string Conclusion
        {
            get
            {
                return (string)GetValue(ConclusionProperty);
            }
            set
            {
                SetValue(ConclusionProperty, value);
            }
        }

        private static void OnConclusionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region Summary

        public static readonly DependencyProperty SummaryProperty =
            DependencyProperty.Register("Summary", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty,OnSummaryPropertyChanged));

        public string Summary
        {
            get
            {
                return (string)GetValue(SummaryProperty);
            }
            set
            {
                SetValue(SummaryProperty, value);
            }
        }

        private static void OnSummaryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region ReportCounter

        /// <summary>
        /// Registered with typeof(Int32), the same type as the int wrapper, so the boxed default 0
        /// matches the registered type; nothing in this class increments or resets the counter.
        /// </summary>
        public static readonly DependencyProperty ReportCounterProperty =
            DependencyProperty.Register("ReportCounter", typeof(Int32), typeof(Study), new UIPropertyMetadata(0));

        public int ReportCounter
        {
            get { return (int)GetValue(ReportCounterProperty); }
            set { SetValue(ReportCounterProperty, value); }
        }

        #endregion

        #region ReportDate

        /// <summary>
        /// Defaults to a fixed date in the year 1800 rather than DateTime.MinValue, so an instance
        /// whose report date was never assigned returns exactly that date, and a check for an
        /// unassigned value has to compare against it.
        /// </summary>
        public static readonly DependencyProperty ReportDateProperty =
            DependencyProperty.Register("ReportDate", typeof(DateTime), typeof(Study), new UIPropertyMetadata(new System.DateTime(1800, 1, 1)));

        public DateTime ReportDate
        {
            get { return (DateTime)GetValue(ReportDateProperty); }
            set { SetValue(ReportDateProperty, value); }
        }



        #endregion

        #region ReportingPersonName

        /// <summary>
        /// ReportingPersonName through HookupSite are plain text fields with empty defaults; each
        /// is written and read only through its own wrapper, and none of them affects another
        /// property.
        /// </summary>
        public static readonly DependencyProperty ReportingPersonNameProperty =
            DependencyProperty.Register("ReportingPersonName", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string ReportingPersonName
        {
            get
            {
                return (string)GetValue(ReportingPersonNameProperty);
            }
            set
            {
                SetValue(ReportingPersonNameProperty, value);
            }
        }


        #endregion

        #region ReportingDepartment

        public static readonly DependencyProperty ReportingDepartmentProperty =
            DependencyProperty.Register("ReportingDepartment", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string ReportingDepartment
        {
            get
            {
                return (string)GetValue(ReportingDepartmentProperty);
            }
            set
            {
                SetValue(ReportingDepartmentProperty, value);
            }
        }


        #endregion

        #region ReportingDepartmentAddress

        public static readonly DependencyProperty ReportingDepartmentAddressProperty =
            DependencyProperty.Register("ReportingDepartmentAddress", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string ReportingDepartmentAddress
        {
            get
            {
                return (string)GetValue(ReportingDepartmentAddressProperty);
            }
            set
            {
                SetValue(ReportingDepartmentAddressProperty, value);
            }
        }


        #endregion

        #region StudyPhysician

        public static readonly DependencyProperty StudyPhysicianProperty =
            DependencyProperty.Register("StudyPhysician", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string StudyPhysician
        {
            get
            {
                return (string)GetValue(StudyPhysicianProperty);
            }
            set
            {
                SetValue(StudyPhysicianProperty, value);
            }
        }


        #endregion

        #region StudyTechnician

        public static readonly DependencyProperty StudyTechnicianProperty =
            DependencyProperty.Register("StudyTechnician", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string StudyTechnician
        {
            get
            {
                return (string)GetValue(StudyTechnicianProperty);
            }
            set
            {
                SetValue(StudyTechnicianProperty, value);
            }
        }


        #endregion

        #region AnalyzingTechnician

        public static readonly DependencyProperty AnalyzingTechnicianProperty =
            DependencyProperty.Register("AnalyzingTechnician", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string AnalyzingTechnician
        {
            get
            {
                return (string)GetValue(AnalyzingTechnicianProperty);
            }
            set
            {
                SetValue(AnalyzingTechnicianProperty, value);
            }
        }


        #endregion

        #region HookupTechnician

        public static readonly DependencyProperty HookupTechnicianProperty =
            DependencyProperty.Register("HookupTechnician", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string HookupTechnician
        {
            get
            {
                return (string)GetValue(HookupTechnicianProperty);
            }
            set
            {
                SetValue(HookupTechnicianProperty, value);
            }
        }


        #endregion

        #region HookupSite

        public static readonly DependencyProperty HookupSiteProperty =
            DependencyProperty.Register("HookupSite", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string HookupSite
        {
            get
            {
                return (string)GetValue(HookupSiteProperty);
            }
            set
            {
                SetValue(HookupSiteProperty, value);
            }
        }


        #endregion

        #region EstimatedDuration

        /// <summary>
        /// Registered with PropertyMetadata instead of the UIPropertyMetadata its neighbours use;
        /// both carry the TimeSpan.Zero default here. The value is not linked to RecordDuration, so
        /// the estimate and the recorded length can differ freely.
        /// </summary>
        public static readonly DependencyProperty EstimatedDurationProperty =
            DependencyProperty.Register("EstimatedDuration", typeof(TimeSpan), typeof(Study), new PropertyMetadata(TimeSpan.Zero));

        public TimeSpan EstimatedDuration
        {
            get
            {
                return (TimeSpan)GetValue(EstimatedDurationProperty);
            }
            set
            {
                SetValue(EstimatedDurationProperty, value);
            }
        }


        #endregion

        #region RecordStart

        /// <summary>
        /// DateTime.Now is evaluated once, when the static fields are initialized, so every Study
        /// that never sets RecordStart reports that same moment rather than its own creation time.
        /// A default value does not invoke OnRecordStartPropertyChanged, so RecordStartString stays
        /// empty until RecordStart is assigned a value different from the current one.
        /// </summary>
        public static readonly DependencyProperty RecordStartProperty =
            DependencyProperty.Register("RecordStart", typeof(DateTime), typeof(Study), new UIPropertyMetadata(DateTime.Now, OnRecordStartPropertyChanged));

        public DateTime RecordStart
        {
            get
            {
                return (DateTime)GetValue(RecordStartProperty);
            }
            set
            {
                SetValue(RecordStartProperty, value);
            }
        }

        /// <summary>
        /// Runs only when the effective value actually changes, and it reads e.NewValue, which
        /// equals the property's new value at this point. RecordStopString is not refreshed here,
        /// so changing RecordStart after RecordDuration leaves the stop text based on the earlier
        /// start.
        /// </summary>
        private static void OnRecordStartPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
            // Joins the current culture's short date and short time patterns with one space, so
            // the text follows the thread culture at the moment of the change, and seconds are not
            // shown under the usual short time patterns.
            study.RecordStartString = ((DateTime)e.NewValue).ToShortDateString() + " " + ((DateTime)e.NewValue).ToShortTimeString();
        }

        #endregion

        #region RecordStartString

        /// <summary>
        /// Written by OnRecordStartPropertyChanged. A direct assignment is accepted, but it is
        /// overwritten the next time RecordStart changes.
        /// </summary>
        public static readonly DependencyProperty RecordStartStringProperty =
            DependencyProperty.Register("RecordStartString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string RecordStartString
        {
            get
            {
                return (string)GetValue(RecordStartStringProperty);
            }
            set
            {
                SetValue(RecordStartStringProperty, value);
            }
        }

        #endregion

        #region RecordDuration

        /// <summary>
        /// The default TimeSpan.Zero does not run OnRecordDurationPropertyChanged, so
        /// RecordDurationString and RecordStopString stay empty until a nonzero duration is set.
        /// Setting zero after some other value does run the callback, since that counts as a
        /// change.
        /// </summary>
        public static readonly DependencyProperty RecordDurationProperty =
            DependencyProperty.Register("RecordDuration", typeof(TimeSpan), typeof(Study), new UIPropertyMetadata(TimeSpan.Zero, OnRecordDurationPropertyChanged));

        public TimeSpan RecordDuration
        {
            get
            {
                return (TimeSpan)GetValue(RecordDurationProperty);
            }
            set
            {
                SetValue(RecordDurationProperty, value);
            }
        }

        /// <summary>
        /// Derives two strings on each change of RecordDuration: the duration as hours and minutes,
        /// and the stop time from the start currently held plus the new duration. RecordStart
        /// should therefore already hold its final value when this runs.
        /// </summary>
        private static void OnRecordDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
            // Total hours are Hours plus Days times 24 because TimeSpan.Hours only covers 0 to 23.
            // Minutes are not zero-padded and seconds are dropped, so 1 day, 2 hours, 5 minutes
            // and 40 seconds gives "26:5". A negative span yields negative parts: minus 90 minutes
            // gives "-1:-30".
            study.RecordDurationString = string.Format("{0}:{1}", ((TimeSpan)e.NewValue).Hours + ((TimeSpan)e.NewValue).Days * 24, ((TimeSpan)e.NewValue).Minutes);
            // Uses the RecordStart value held at this moment. The addition throws
            // ArgumentOutOfRangeException if the sum leaves the DateTime range; that happens after
            // RecordDurationString is already updated, and the exception reaches the caller that
            // set RecordDuration.
            DateTime tmp = (study.RecordStart + (TimeSpan)e.NewValue);
            // Formatted the same way as RecordStartString, with short date and short time joined
            // by a space, so the start and stop texts line up in style.
            study.RecordStopString = tmp.ToShortDateString() + " " + tmp.ToShortTimeString();
        }
        #endregion

        #region RecordDurationString

        /// <summary>
        /// Written by OnRecordDurationPropertyChanged in hours:minutes form; nothing in this class
        /// parses it back into a TimeSpan.
        /// </summary>
        public static readonly DependencyProperty RecordDurationStringProperty =
            DependencyProperty.Register("RecordDurationString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string RecordDurationString
        {
            get
            {
                return (string)GetValue(RecordDurationStringProperty);
            }
            set
            {
                SetValue(RecordDurationStringProperty, value);
            }
        }

        #endregion

        #region RecordStopString

        /// <summary>
        /// Depends on both RecordStart and RecordDuration but is recomputed only when
        /// RecordDuration changes, so its correctness relies on the order in which the two are set.
        /// </summary>
        public static readonly DependencyProperty RecordStopStringProperty =
            DependencyProperty.Register("RecordStopString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string RecordStopString
        {
            get
            {
                return (string)GetValue(RecordStopStringProperty);
            }
            set
            {
                SetValue(RecordStopStringProperty, value);
            }
        }

        #endregion

        #region RecordStop

        /// <summary>
        /// A plain CLR property computed on each read from the two stored values, so unlike
        /// RecordStopString it always reflects the current RecordStart. It is not a dependency
        /// property, so OnPropertyChanged never raises PropertyChanged for it, and bound targets
        /// are not told when it changes. The addition throws if the sum leaves the DateTime range.
        /// </summary>
        public DateTime RecordStop
        {
            get
            {
                return RecordStart + RecordDuration;
            }
        }

        #endregion

        #region RecorderModel

        public static readonly DependencyProperty RecorderModelProperty =
            DependencyProperty.Register("RecorderModel", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty,OnRecorderModelPropertyChanged));

        public string RecorderModel
        {
            get
            {
                return (string)GetValue(RecorderModelProperty);
            }
            set
            {
                SetValue(RecorderModelProperty, value);
            }
        }

        private static void OnRecorderModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region RecorderSerial

        public static readonly DependencyProperty RecorderSerialProperty =
            DependencyProperty.Register("RecorderSerial", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty,OnRecorderSerialPropertyChanged));

        public string RecorderSerial
        {
            get
            {
                return (string)GetValue(RecorderSerialProperty);
            }
            set
            {
                SetValue(RecorderSerialProperty, value);
            }
        }

        private static void OnRecorderSerialPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;
        }

        #endregion

        #region PacerDetectionString

        /// <summary>
        /// Unlike the other text fields, its default is a fixed sentence rather than empty, so an
        /// instance that never receives a value still shows that sentence. Calling ToString on a
        /// string literal returns the same text.
        /// </summary>
        public static readonly DependencyProperty PacerDetectionStringProperty =
            DependencyProperty.Register("PacerDetectionString", typeof(string), typeof(Study), new UIPropertyMetadata("No Pacemarker Detected.".ToString()));

        public string PacerDetectionString
        {
            get
            {
                return (string)GetValue(PacerDetectionStringProperty);
            }
            set
            {
                SetValue(PacerDetectionStringProperty, value);
            }
        }

        #endregion

        #region TotalBeats

        /// <summary>
        /// The int counts from here on default to 0 and are stored as given; none is summed from or
        /// checked against another, so TotalBeats is not compared with TotalFusionBeats or
        /// TotalPacedBeats.
        /// </summary>
        public static readonly DependencyProperty TotalBeatsProperty =
            DependencyProperty.Register("TotalBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalBeats
        {
            get
            {
                return (int)GetValue(TotalBeatsProperty);
            }
            set
            {
                SetValue(TotalBeatsProperty, value);
            }
        }


        #endregion

        #region StudyDurationSec

        /// <summary>
        /// Seconds from the first to the last beat of the analysis.
        /// </summary>
        public static readonly DependencyProperty StudyDurationSecProperty =
            DependencyProperty.Register("StudyDurationSec", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        /// <summary>
        /// Held as whole seconds in an int and set independently of RecordDuration and RecordStart,
        /// so the stored study length and the recording span need not agree.
        /// </summary>
        public int StudyDurationSec
        {
            get { return (int)GetValue(StudyDurationSecProperty); }
            set { SetValue(StudyDurationSecProperty, value); }
        }

        #endregion

        #region TotalFusionBeats

        public static readonly DependencyProperty TotalFusionBeatsProperty =
            DependencyProperty.Register("TotalFusionBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalFusionBeats
        {
            get
            {
                return (int)GetValue(TotalFusionBeatsProperty);
            }
            set
            {
                SetValue(TotalFusionBeatsProperty, value);
            }
        }


        #endregion

        #region TotalPacedBeats

        public static readonly DependencyProperty TotalPacedBeatsProperty =
            DependencyProperty.Register("TotalPacedBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalPacedBeats
        {
            get
            {
                return (int)GetValue(TotalPacedBeatsProperty);
            }
            set
            {
                SetValue(TotalPacedBeatsProperty, value);
            }
        }
        #endregion

        #region AverageHR

        /// <summary>
        /// AverageHR, MaximumHR and MinimumHR each default to 0. Nothing here requires the minimum
        /// to be at most the average or the average at most the maximum.
        /// </summary>
        public static readonly DependencyProperty AverageHRProperty =
            DependencyProperty.Register("AverageHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int AverageHR
        {
            get
            {
                return (int)GetValue(AverageHRProperty);
            }
            set
            {
                SetValue(AverageHRProperty, value);
            }
        }


        #endregion

        #region MaximumHR

        public static readonly DependencyProperty MaximumHRProperty =
            DependencyProperty.Register("MaximumHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int MaximumHR
        {
            get
            {
                return (int)GetValue(MaximumHRProperty);
            }
            set
            {
                SetValue(MaximumHRProperty, value);
            }
        }


        #endregion


        #region MinimumHR

        public static readonly DependencyProperty MinimumHRProperty =
            DependencyProperty.Register("MinimumHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int MinimumHR
        {
            get
            {
                return (int)GetValue(MinimumHRProperty);
            }
            set
            {
                SetValue(MinimumHRProperty, value);
            }
        }


        #endregion


        #region MinimumHRTimeString

        /// <summary>
        /// The time of the minimum is kept only as text with an empty default; unlike RecordStart,
        /// no DateTime property exists from which this string is derived.
        /// </summary>
        public static readonly DependencyProperty MinimumHRTimeStringProperty =
            DependencyProperty.Register("MinimumHRTimeString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string MinimumHRTimeString
        {
            get
            {
                return (string)GetValue(MinimumHRTimeStringProperty);
            }
            set
            {
                SetValue(MinimumHRTimeStringProperty, value);
            }
        }


        #endregion

        #region MaximumHRTimeString

        public static readonly DependencyProperty MaximumHRTimeStringProperty =
            DependencyProperty.Register("MaximumHRTimeString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string MaximumHRTimeString
        {
            get
            {
                return (string)GetValue(MaximumHRTimeStringProperty);
            }
            set
            {
                SetValue(MaximumHRTimeStringProperty, value);
            }
        }


        #endregion

        #region MaximumRR

        /// <summary>
        /// MaximumRR and MinimumRR are ints defaulting to 0, stored as given with no link to the HR
        /// values above and no check that the minimum is not above the maximum.
        /// </summary>
        public static readonly DependencyProperty MaximumRRProperty =
            DependencyProperty.Register("MaximumRR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int MaximumRR
        {
            get
            {
                return (int)GetValue(MaximumRRProperty);
            }
            set
            {
                SetValue(MaximumRRProperty, value);
            }
        }


        #endregion

        #region MinimumRR

        public static readonly DependencyProperty MinimumRRProperty =
            DependencyProperty.Register("MinimumRR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int MinimumRR
        {
            get
            {
                return (int)GetValue(MinimumRRProperty);
            }
            set
            {
                SetValue(MinimumRRProperty, value);
            }
        }


        #endregion

        #region MinimumRRTimeString

        public static readonly DependencyProperty MinimumRRTimeStringProperty =
            DependencyProperty.Register("MinimumRRTimeString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string MinimumRRTimeString
        {
            get
            {
                return (string)GetValue(MinimumRRTimeStringProperty);
            }
            set
            {
                SetValue(MinimumRRTimeStringProperty, value);
            }
        }


        #endregion

        #region MaximumRRTimeString

        public static readonly DependencyProperty MaximumRRTimeStringProperty =
            DependencyProperty.Register("MaximumRRTimeString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string MaximumRRTimeString
        {
            get
            {
                return (string)GetValue(MaximumRRTimeStringProperty);
            }
            set
            {
                SetValue(MaximumRRTimeStringProperty, value);
            }
        }


        #endregion

        #region TotalVEvents

        /// <summary>
        /// TotalVEvents is its own stored count; it is not computed from the VPB, couplet, triplet,
        /// run, flutter or bigeminy counts below.
        /// </summary>
        public static readonly DependencyProperty TotalVEventsProperty =
            DependencyProperty.Register("TotalVEvents", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalVEvents
        {
            get
            {
                return (int)GetValue(TotalVEventsProperty);
            }
            set
            {
                SetValue(TotalVEventsProperty, value);
            }
        }


        #endregion

        #region TotalPause

        public static readonly DependencyProperty TotalPauseProperty =
            DependencyProperty.Register("TotalPause", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalPause
        {
            get
            {
                return (int)GetValue(TotalPauseProperty);
            }
            set
            {
                SetValue(TotalPauseProperty, value);
            }
        }


        #endregion

        #region TotalTachycardia

        /// <summary>
        /// TotalTachycardia is kept apart from TachycardiaBeats and TachycardiaBeatsPercentage
        /// further down; setting one does not change the others.
        /// </summary>
        public static readonly DependencyProperty TotalTachycardiaProperty =
            DependencyProperty.Register("TotalTachycardia", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalTachycardia
        {
            get
            {
                return (int)GetValue(TotalTachycardiaProperty);
            }
            set
            {
                SetValue(TotalTachycardiaProperty, value);
            }
        }


        #endregion

        #region LongestTachycardiaTimeString

        /// <summary>
        /// Defaults to the placeholder "--:--:--" instead of an empty string, so an unassigned
        /// value shows as dashes in three colon-separated groups. Nothing in this class writes it.
        /// </summary>
        public static readonly DependencyProperty LongestTachycardiaTimeStringProperty =
            DependencyProperty.Register("LongestTachycardiaTimeString", typeof(string), typeof(Study), new UIPropertyMetadata("--:--:--"));

        public string LongestTachycardiaTimeString
        {
            get
            {
                return (string)GetValue(LongestTachycardiaTimeStringProperty);
            }
            set
            {
                SetValue(LongestTachycardiaTimeStringProperty, value);
            }
        }


        #endregion

        #region TotalBradycardia

        public static readonly DependencyProperty TotalBradycardiaProperty =
            DependencyProperty.Register("TotalBradycardia", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalBradycardia
        {
            get
            {
                return (int)GetValue(TotalBradycardiaProperty);
            }
            set
            {
                SetValue(TotalBradycardiaProperty, value);
            }
        }


        #endregion

        #region LongestBradycardiaTimeString

        /// <summary>
        /// Shares the dash placeholder with LongestTachycardiaTimeString. The atrial fibrillation
        /// span further down instead uses an empty string when zero, so the two styles differ when
        /// shown side by side.
        /// </summary>
        public static readonly DependencyProperty LongestBradycardiaTimeStringProperty =
            DependencyProperty.Register("LongestBradycardiaTimeString",typeof(string), typeof(Study),new UIPropertyMetadata("--:--:--"));

        public string LongestBradycardiaTimeString
        {
            get
            {
                return (string)GetValue(LongestBradycardiaTimeStringProperty);
            }
            set
            {
                SetValue(LongestBradycardiaTimeStringProperty, value);
            }
        }


        #endregion

        #region BradycardiaBeats

        /// <summary>
        /// BradycardiaBeats and BradycardiaBeatsPercentage are stored separately; setting the count
        /// does not recompute the percentage, so the caller computes and assigns both.
        /// </summary>
        public static readonly DependencyProperty BradycardiaBeatsProperty =
            DependencyProperty.Register("BradycardiaBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int BradycardiaBeats
        {
            get
            {
                return (int)GetValue(BradycardiaBeatsProperty);
            }
            set
            {
                SetValue(BradycardiaBeatsProperty, value);
            }
        }


        #endregion

        #region BradycardiaBeatsPercentage

        /// <summary>
        /// The default is written as (double)0 because Register requires the boxed default to be
        /// exactly the registered type. A plain 0 would box as Int32, Register would throw
        /// ArgumentException during type initialization, and every later use of Study would fail.
        /// The same cast appears on every double property below.
        /// </summary>
        public static readonly DependencyProperty BradycardiaBeatsPercentageProperty =
            DependencyProperty.Register("BradycardiaBeatsPercentage", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double BradycardiaBeatsPercentage
        {
            get
            {
                return (double)GetValue(BradycardiaBeatsPercentageProperty);
            }
            set
            {
                SetValue(BradycardiaBeatsPercentageProperty, value);
            }
        }


        #endregion

        #region TotalVPB

        /// <summary>
        /// TotalVPB and TotalVPBPercentage are independent stored values, like the bradycardia
        /// pair; the percentage is not derived from TotalVPB and TotalBeats.
        /// </summary>
        public static readonly DependencyProperty TotalVPBProperty =
            DependencyProperty.Register("TotalVPB", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalVPB
        {
            get
            {
                return (int)GetValue(TotalVPBProperty);
            }
            set
            {
                SetValue(TotalVPBProperty, value);
            }
        }


        #endregion

        #region TotalVPBPercentage

        public static readonly DependencyProperty TotalVPBPercentageProperty =
            DependencyProperty.Register("TotalVPBPercentage", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double TotalVPBPercentage
        {
            get
            {
                return (double)GetValue(TotalVPBPercentageProperty);
            }
            set
            {
                SetValue(TotalVPBPercentageProperty, value);
            }
        }


        #endregion

        #region TotalCoupletVPB

        /// <summary>
        /// TotalCoupletVPB and TotalTripletVPB are separate counts with no relation enforced to
        /// TotalVPB; a caller updating the analysis sets each one itself.
        /// </summary>
        public static readonly DependencyProperty TotalCoupletVPBProperty =
            DependencyProperty.Register("TotalCoupletVPB", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalCoupletVPB
        {
            get
            {
                return (int)GetValue(TotalCoupletVPBProperty);
            }
            set
            {
                SetValue(TotalCoupletVPBProperty, value);
            }
        }


        #endregion

        #region TotalTripletVPB

        public static readonly DependencyProperty TotalTripletVPBProperty =
            DependencyProperty.Register("TotalTripletVPB", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalTripletVPB
        {
            get
            {
                return (int)GetValue(TotalTripletVPBProperty);
            }
            set
            {
                SetValue(TotalTripletVPBProperty, value);
            }
        }


        #endregion

        #region TotalVTachicardia

        public static readonly DependencyProperty TotalVTachicardiaProperty =
            DependencyProperty.Register("TotalVTachicardia", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalVTachicardia
        {
            get
            {
                return (int)GetValue(TotalVTachicardiaProperty);
            }
            set
            {
                SetValue(TotalVTachicardiaProperty, value);
            }
        }


        #endregion


        #region VPB_TachycardiaBeats

        /// <summary>
        /// The VPB_Tachycardia values describe a longest and a fastest run as separate beats, HR
        /// and time fields. No callback ties them together, so a caller updating one run must set
        /// all three of its fields.
        /// </summary>
        public static readonly DependencyProperty VPB_TachycardiaBeatsProperty =
            DependencyProperty.Register("VPB_TachycardiaBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int VPB_TachycardiaBeats
        {
            get
            {
                return (int)GetValue(VPB_TachycardiaBeatsProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaBeatsProperty, value);
            }
        }


        #endregion

        #region VPB_TachycardiaLongestHR

        public static readonly DependencyProperty VPB_TachycardiaLongestHRProperty =
            DependencyProperty.Register("VPB_TachycardiaLongestHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int VPB_TachycardiaLongestHR
        {
            get
            {
                return (int)GetValue(VPB_TachycardiaLongestHRProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaLongestHRProperty, value);
            }
        }


        #endregion

        #region VPB_TachycardiaLongestTime

        /// <summary>
        /// new DateTime() equals DateTime.MinValue, the same value LongestAtrialFibrillationTime
        /// maps to an empty string. Here there is no string form and no check, so consumers see
        /// that minimum date unless a time is assigned.
        /// </summary>
        public static readonly DependencyProperty VPB_TachycardiaLongestTimeProperty =
            DependencyProperty.Register("VPB_TachycardiaLongestTime", typeof(DateTime), typeof(Study), new UIPropertyMetadata(new DateTime()));

        public DateTime VPB_TachycardiaLongestTime
        {
            get
            {
                return (DateTime)GetValue(VPB_TachycardiaLongestTimeProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaLongestTimeProperty, value);
            }
        }


        #endregion

        #region VPB_TachycardiaLongestBeats

        public static readonly DependencyProperty VPB_TachycardiaLongestBeatsProperty =
            DependencyProperty.Register("VPB_TachycardiaLongestBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int VPB_TachycardiaLongestBeats
        {
            get
            {
                return (int)GetValue(VPB_TachycardiaLongestBeatsProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaLongestBeatsProperty, value);
            }
        }

        #endregion

        #region VPB_TachycardiaFastestBeats

        public static readonly DependencyProperty VPB_TachycardiaFastestBeatsProperty =
            DependencyProperty.Register("VPB_TachycardiaFastestBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int VPB_TachycardiaFastestBeats
        {
            get
            {
                return (int)GetValue(VPB_TachycardiaFastestBeatsProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaFastestBeatsProperty, value);
            }
        }


        #endregion

        #region VPB_TachycardiaFastestHR

        public static readonly DependencyProperty VPB_TachycardiaFastestHRProperty =
            DependencyProperty.Register("VPB_TachycardiaFastestHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int VPB_TachycardiaFastestHR
        {
            get
            {
                return (int)GetValue(VPB_TachycardiaFastestHRProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaFastestHRProperty, value);
            }
        }


        #endregion

        #region VPB_TachycardiaFastestTime

        public static readonly DependencyProperty VPB_TachycardiaFastestTimeProperty =
            DependencyProperty.Register("VPB_TachycardiaFastestTime", typeof(DateTime), typeof(Study), new UIPropertyMetadata(new DateTime()));

        public DateTime VPB_TachycardiaFastestTime
        {
            get
            {
                return (DateTime)GetValue(VPB_TachycardiaFastestTimeProperty);
            }
            set
            {
                SetValue(VPB_TachycardiaFastestTimeProperty, value);
            }
        }


        #endregion

        #region TachycardiaBeats

        /// <summary>
        /// TachycardiaBeats and TachycardiaBeatsPercentage are stored separately; neither is
        /// computed from the other or from TotalBeats.
        /// </summary>
        public static readonly DependencyProperty TachycardiaBeatsProperty =
            DependencyProperty.Register("TachycardiaBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TachycardiaBeats
        {
            get
            {
                return (int)GetValue(TachycardiaBeatsProperty);
            }
            set
            {
                SetValue(TachycardiaBeatsProperty, value);
            }
        }

        #endregion

        #region TachycardiaBeatsPercentage

        public static readonly DependencyProperty TachycardiaBeatsPercentageProperty =
            DependencyProperty.Register("TachycardiaBeatsPercentage", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double TachycardiaBeatsPercentage
        {
            get
            {
                return (double)GetValue(TachycardiaBeatsPercentageProperty);
            }
            set
            {
                SetValue(TachycardiaBeatsPercentageProperty, value);
            }
        }

        #endregion

        #region TotalVFlutter

        public static readonly DependencyProperty TotalVFlutterProperty =
            DependencyProperty.Register("TotalVFlutter", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalVFlutter
        {
            get
            {
                return (int)GetValue(TotalVFlutterProperty);
            }
            set
            {
                SetValue(TotalVFlutterProperty, value);
            }
        }


        #endregion

        #region TotalVBigeminy

        public static readonly DependencyProperty TotalVBigeminyProperty =
            DependencyProperty.Register("TotalVBigeminy", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalVBigeminy
        {
            get
            {
                return (int)GetValue(TotalVBigeminyProperty);
            }
            set
            {
                SetValue(TotalVBigeminyProperty, value);
            }
        }


        #endregion

        #region TotalVTrigeminy

        public static readonly DependencyProperty TotalVTrigeminyProperty = 
            DependencyProperty.Register("TotalVTrigeminy", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalVTrigeminy
        {
            get
            {
                return (int)GetValue(TotalVTrigeminyProperty);
            }
            set
            {
                SetValue(TotalVTrigeminyProperty, value);
            }
        }


        #endregion

        #region TotalSVEvents

        /// <summary>
        /// TotalSVEvents, TotalSVEBeats and TotalSVEPercentage are independent; the percentage is a
        /// stored double, not computed from beats over TotalBeats.
        /// </summary>
        public static readonly DependencyProperty TotalSVEventsProperty =
            DependencyProperty.Register("TotalSVEvents", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalSVEvents
        {
            get
            {
                return (int)GetValue(TotalSVEventsProperty);
            }
            set
            {
                SetValue(TotalSVEventsProperty, value);
            }
        }


        #endregion

        #region TotalSVEBeats

        public static readonly DependencyProperty TotalSVEBeatsProperty =
            DependencyProperty.Register("TotalSVEBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalSVEBeats
        {
            get
            {
                return (int)GetValue(TotalSVEBeatsProperty);
            }
            set
            {
                SetValue(TotalSVEBeatsProperty, value);
            }
        }


        #endregion

        #region TotalSVEPercentage

        public static readonly DependencyProperty TotalSVEPercentageProperty =
            DependencyProperty.Register("TotalSVEPercentage", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double TotalSVEPercentage
        {
            get
            {
                return (double)GetValue(TotalSVEPercentageProperty);
            }
            set
            {
                SetValue(TotalSVEPercentageProperty, value);
            }
        }


        #endregion

        #region ExcludedSegmentsPercentage

        /// <summary>
        /// A stored double with no range check, so values below 0 or above any maximum a caller
        /// assumes are kept as given.
        /// </summary>
        public static readonly DependencyProperty ExcludedSegmentsPercentageProperty =
            DependencyProperty.Register("ExcludedSegmentsPercentage", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double ExcludedSegmentsPercentage
        {
            get
            {
                return (double)GetValue(ExcludedSegmentsPercentageProperty);
            }
            set
            {
                SetValue(ExcludedSegmentsPercentageProperty, value);
            }
        }

        #endregion

        #region TotalSVPairEvents

        /// <summary>
        /// TotalSVPairEvents, TotalSVERun and SVERunBeats are separate counts; SVERunBeats is not
        /// summed from the run lengths below.
        /// </summary>
        public static readonly DependencyProperty TotalSVPairEventsProperty =
            DependencyProperty.Register("TotalSVPairEvents", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalSVPairEvents
        {
            get
            {
                return (int)GetValue(TotalSVPairEventsProperty);
            }
            set
            {
                SetValue(TotalSVPairEventsProperty, value);
            }
        }


        #endregion

        #region TotalSVERun

        public static readonly DependencyProperty TotalSVERunProperty =
            DependencyProperty.Register("TotalSVERun", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalSVERun
        {
            get
            {
                return (int)GetValue(TotalSVERunProperty);
            }
            set
            {
                SetValue(TotalSVERunProperty, value);
            }
        }


        #endregion

        #region SVERunBeats

        public static readonly DependencyProperty SVERunBeatsProperty =
            DependencyProperty.Register("SVERunBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int SVERunBeats
        {
            get
            {
                return (int)GetValue(SVERunBeatsProperty);
            }
            set
            {
                SetValue(SVERunBeatsProperty, value);
            }
        }


        #endregion

        #region SVE_RunLongestBeats

        /// <summary>
        /// Mirrors the VPB_Tachycardia group: the longest and the fastest run each have a beats
        /// count, an HR value and a DateTime defaulting to DateTime.MinValue, all set
        /// independently.
        /// </summary>
        public static readonly DependencyProperty SVE_RunLongestBeatsProperty = 
            DependencyProperty.Register("SVE_RunLongestBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int SVE_RunLongestBeats
        {
            get
            {
                return (int)GetValue(SVE_RunLongestBeatsProperty);
            }
            set
            {
                SetValue(SVE_RunLongestBeatsProperty, value);
            }
        }

        #endregion

        #region SVE_RunLongestHR

        public static readonly DependencyProperty SVE_RunLongestHRProperty =
            DependencyProperty.Register("SVE_RunLongestHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int SVE_RunLongestHR
        {
            get
            {
                return (int)GetValue(SVE_RunLongestHRProperty);
            }
            set
            {
                SetValue(SVE_RunLongestHRProperty, value);
            }
        }


        #endregion

        #region SVE_RunLongestTime

        public static readonly DependencyProperty SVE_RunLongestTimeProperty = 
            DependencyProperty.Register("SVE_RunLongestTime", typeof(DateTime), typeof(Study), new UIPropertyMetadata(new DateTime()));

        public DateTime SVE_RunLongestTime
        {
            get
            {
                return (DateTime)GetValue(SVE_RunLongestTimeProperty);
            }
            set
            {
                SetValue(SVE_RunLongestTimeProperty, value);
            }
        }


        #endregion

        #region SVE_RunFastestBeats

        public static readonly DependencyProperty SVE_RunFastestBeatsProperty =
            DependencyProperty.Register("SVE_RunFastestBeats", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int SVE_RunFastestBeats
        {
            get
            {
                return (int)GetValue(SVE_RunFastestBeatsProperty);
            }
            set
            {
                SetValue(SVE_RunFastestBeatsProperty, value);
            }
        }


        #endregion

        #region SVE_RunFastestHR

        public static readonly DependencyProperty SVE_RunFastestHRProperty =
            DependencyProperty.Register("SVE_RunFastestHR", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int SVE_RunFastestHR
        {
            get
            {
                return (int)GetValue(SVE_RunFastestHRProperty);
            }
            set
            {
                SetValue(SVE_RunFastestHRProperty, value);
            }
        }


        #endregion

        #region SVE_RunFastestTime

        public static readonly DependencyProperty SVE_RunFastestTimeProperty =
            DependencyProperty.Register("SVE_RunFastestTime", typeof(DateTime), typeof(Study), new UIPropertyMetadata(new DateTime()));

        public DateTime SVE_RunFastestTime
        {
            get
            {
                return (DateTime)GetValue(SVE_RunFastestTimeProperty);
            }
            set
            {
                SetValue(SVE_RunFastestTimeProperty, value);
            }
        }


        #endregion

        #region TotalAtrialFibrillation

        public static readonly DependencyProperty TotalAtrialFibrillationProperty =
            DependencyProperty.Register("TotalAtrialFibrillation", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalAtrialFibrillation
        {
            get
            {
                return (int)GetValue(TotalAtrialFibrillationProperty);
            }
            set
            {
                SetValue(TotalAtrialFibrillationProperty, value);
            }
        }


        #endregion

        #region AtrialFibrillationTimePrecent

        /// <summary>
        /// PropertyChanged reports this value under the registered name
        /// AtrialFibrillationTimePrecent, so subscribers matching on the name must use that exact
        /// string.
        /// </summary>
        public static readonly DependencyProperty AtrialFibrillationTimePrecentProperty =
            DependencyProperty.Register("AtrialFibrillationTimePrecent", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double AtrialFibrillationTimePrecent
        {
            get
            {
                return (double)GetValue(AtrialFibrillationTimePrecentProperty);
            }
            set
            {
                SetValue(AtrialFibrillationTimePrecentProperty, value);
            }
        }


        #endregion

        #region TotalLongestAtrialFibrillation

        /// <summary>
        /// The default TimeSpan.Zero is also the value the callback treats as none. Since the
        /// string default is empty too, the text reads the same before any assignment and after the
        /// span is reset to zero.
        /// </summary>
        public static readonly DependencyProperty TotalLongestAtrialFibrillationProperty = 
            DependencyProperty.Register("TotalLongestAtrialFibrillation", typeof(TimeSpan), typeof(Study), new UIPropertyMetadata(TimeSpan.Zero, OnTotalLongestAtrialFibrillationPropertyChanged));

        public TimeSpan TotalLongestAtrialFibrillation
        {
            get
            {
                return (TimeSpan)GetValue(TotalLongestAtrialFibrillationProperty);
            }
            set
            {
                SetValue(TotalLongestAtrialFibrillationProperty, value);
            }
        }

        /// <summary>
        /// Keeps TotalLongestAtrialFibrillationString in step with the span on each change,
        /// choosing between an empty string and an hours:minutes:seconds form.
        /// </summary>
        private static void OnTotalLongestAtrialFibrillationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;

            // Zero clears the text. Any other span becomes hours:minutes:seconds, with total hours
            // from Days times 24 plus Hours and no zero padding, so 1 day, 0 hours, 3 minutes and
            // 7 seconds gives "24:3:7". Fractions of a second are dropped, so half a second is
            // nonzero yet prints "0:0:0".
            if ((TimeSpan)e.NewValue == TimeSpan.Zero)
                study.TotalLongestAtrialFibrillationString = "";
            else
                study.TotalLongestAtrialFibrillationString = string.Format("{0}:{1}:{2}", ((TimeSpan)e.NewValue).Hours + ((TimeSpan)e.NewValue).Days * 24, ((TimeSpan)e.NewValue).Minutes, ((TimeSpan)e.NewValue).Seconds);
        }

        #endregion

        #region TotalLongestAtrialFibrillationString

        /// <summary>
        /// Written by OnTotalLongestAtrialFibrillationPropertyChanged. Assigning it directly works,
        /// but the value is replaced on the next change of the span.
        /// </summary>
        public static readonly DependencyProperty TotalLongestAtrialFibrillationStringProperty =
            DependencyProperty.Register("TotalLongestAtrialFibrillationString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string TotalLongestAtrialFibrillationString
        {
            get
            {
                return (string)GetValue(TotalLongestAtrialFibrillationStringProperty);
            }
            set
            {
                SetValue(TotalLongestAtrialFibrillationStringProperty, value);
            }
        }

        #endregion

        #region LongestAtrialFibrillationTime

        /// <summary>
        /// DateTime.MinValue is both the default and the value the callback maps to an empty
        /// string, so assigning it clears the text. Because the default does not run the callback,
        /// the text starts empty anyway.
        /// </summary>
        public static readonly DependencyProperty LongestAtrialFibrillationTimeProperty = 
            DependencyProperty.Register("LongestAtrialFibrillationTime", typeof(DateTime), typeof(Study), new UIPropertyMetadata(DateTime.MinValue, OnLongestAtrialFibrillationTimePropertyChanged));

        public DateTime LongestAtrialFibrillationTime
        {
            get
            {
                return (DateTime)GetValue(LongestAtrialFibrillationTimeProperty);
            }
            set
            {
                SetValue(LongestAtrialFibrillationTimeProperty, value);
            }
        }

        /// <summary>
        /// Formats like RecordStartString, with the culture's short date and short time joined by a
        /// space. The comparison with MinValue is exact, so any time even one tick later is
        /// formatted as a date.
        /// </summary>
        private static void OnLongestAtrialFibrillationTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Study study = (Study)d;

            if ((DateTime)e.NewValue == DateTime.MinValue)
                study.LongestAtrialFibrillationTimeString = "";
            else
                study.LongestAtrialFibrillationTimeString = ((DateTime)e.NewValue).ToShortDateString() + " " + ((DateTime)e.NewValue).ToShortTimeString();
        }

        #endregion

        #region LongestAtrialFibrillationTimeString

        public static readonly DependencyProperty LongestAtrialFibrillationTimeStringProperty =
            DependencyProperty.Register("LongestAtrialFibrillationTimeString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string LongestAtrialFibrillationTimeString
        {
            get
            {
                return (string)GetValue(LongestAtrialFibrillationTimeStringProperty);
            }
            set
            {
                SetValue(LongestAtrialFibrillationTimeStringProperty, value);
            }
        }

        #endregion

        #region TotalSymptomsButtonEvents

        public static readonly DependencyProperty TotalSymptomsButtonEventsProperty =
            DependencyProperty.Register("TotalSymptomsButtonEvents", typeof(int), typeof(Study), new UIPropertyMetadata(0));

        public int TotalSymptomsButtonEvents
        {
            get
            {
                return (int)GetValue(TotalSymptomsButtonEventsProperty);
            }
            set
            {
                SetValue(TotalSymptomsButtonEventsProperty, value);
            }
        }


        #endregion

        #region StMaxElevation

        /// <summary>
        /// StMaxElevation and StMaxDepression are doubles, while StMaxElevationString and
        /// StMaxDepressionString are separate text; no callback formats one from the other, so a
        /// caller sets both to keep them in step.
        /// </summary>
        public static readonly DependencyProperty StMaxElevationProperty =
            DependencyProperty.Register("StMaxElevation", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double StMaxElevation
        {
            get
            {
                return (double)GetValue(StMaxElevationProperty);
            }
            set
            {
                SetValue(StMaxElevationProperty, value);
            }
        }


        #endregion

        #region StMaxDepression
        public static readonly DependencyProperty StMaxDepressionProperty =
            DependencyProperty.Register("StMaxDepression", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double StMaxDepression
        {
            get
            {
                return (double)GetValue(StMaxDepressionProperty);
            }
            set
            {
                SetValue(StMaxDepressionProperty, value);
            }
        }


        #endregion

        #region StHeaderString

        /// <summary>
        /// StHeaderString and StRefsString are free text with empty defaults, stored as given and
        /// not built from the ST numbers.
        /// </summary>
        public static readonly DependencyProperty StHeaderStringProperty =
            DependencyProperty.Register("StHeaderString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string StHeaderString
        {
            get
            {
                return (string)GetValue(StHeaderStringProperty);
            }
            set
            {
                SetValue(StHeaderStringProperty, value);
            }
        }


        #endregion

        #region StMaxElevationString

        public static readonly DependencyProperty StMaxElevationStringProperty =
            DependencyProperty.Register("StMaxElevationString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string StMaxElevationString
        {
            get
            {
                return (string)GetValue(StMaxElevationStringProperty);
            }
            set
            {
                SetValue(StMaxElevationStringProperty, value);
            }
        }


        #endregion

        #region StMaxDepressionString

        public static readonly DependencyProperty StMaxDepressionStringProperty =
            DependencyProperty.Register("StMaxDepressionString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string StMaxDepressionString
        {
            get
            {
                return (string)GetValue(StMaxDepressionStringProperty);
            }
            set
            {
                SetValue(StMaxDepressionStringProperty, value);
            }
        }


        #endregion

        #region StRefsString

        public static readonly DependencyProperty StRefsStringProperty =
            DependencyProperty.Register("StRefsString", typeof(string), typeof(Study), new UIPropertyMetadata(string.Empty));

        public string StRefsString
        {
            get
            {
                return (string)GetValue(StRefsStringProperty);
            }
            set
            {
                SetValue(StRefsStringProperty, value);
            }
        }


        #endregion

        #region HRV_SDNN

        /// <summary>
        /// The HRV_, QT_ and QTC_ groups each hold the same eight double measures (SDNN, SDANN,
        /// RMSSD, TI, ULF, VLF, LF and HF), all defaulting to 0. They are stored as given, with no
        /// unit conversion or range check.
        /// </summary>
        public static readonly DependencyProperty HRV_SDNNProperty =
            DependencyProperty.Register("HRV_SDNN", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_SDNN
        {
            get
            {
                return (double)GetValue(HRV_SDNNProperty);
            }
            set
            {
                SetValue(HRV_SDNNProperty, value);
            }
        }


        #endregion

        #region HRV_SDANN

        public static readonly DependencyProperty HRV_SDANNProperty =
            DependencyProperty.Register("HRV_SDANN", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_SDANN
        {
            get
            {
                return (double)GetValue(HRV_SDANNProperty);
            }
            set
            {
                SetValue(HRV_SDANNProperty, value);
            }
        }


        #endregion

        #region HRV_RMSSD

        public static readonly DependencyProperty HRV_RMSSDProperty =
            DependencyProperty.Register("HRV_RMSSD", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_RMSSD
        {
            get
            {
                return (double)GetValue(HRV_RMSSDProperty);
            }
            set
            {
                SetValue(HRV_RMSSDProperty, value);
            }
        }


        #endregion

        #region HRV_TI

        public static readonly DependencyProperty HRV_TIProperty =
            DependencyProperty.Register("HRV_TI", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_TI
        {
            get
            {
                return (double)GetValue(HRV_TIProperty);
            }
            set
            {
                SetValue(HRV_TIProperty, value);
            }
        }


        #endregion

        #region HRV_ULF

        public static readonly DependencyProperty HRV_ULFProperty =
            DependencyProperty.Register("HRV_ULF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_ULF
        {
            get
            {
                return (double)GetValue(HRV_ULFProperty);
            }
            set
            {
                SetValue(HRV_ULFProperty, value);
            }
        }


        #endregion

        #region HRV_VLF

        public static readonly DependencyProperty HRV_VLFProperty =
            DependencyProperty.Register("HRV_VLF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_VLF
        {
            get
            {
                return (double)GetValue(HRV_VLFProperty);
            }
            set
            {
                SetValue(HRV_VLFProperty, value);
            }
        }


        #endregion

        #region HRV_LF

        public static readonly DependencyProperty HRV_LFProperty =
            DependencyProperty.Register("HRV_LF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_LF
        {
            get
            {
                return (double)GetValue(HRV_LFProperty);
            }
            set
            {
                SetValue(HRV_LFProperty, value);
            }
        }


        #endregion

        #region HRV_HF

        public static readonly DependencyProperty HRV_HFProperty =
            DependencyProperty.Register("HRV_HF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double HRV_HF
        {
            get
            {
                return (double)GetValue(HRV_HFProperty);
            }
            set
            {
                SetValue(HRV_HFProperty, value);
            }
        }


        #endregion

        #region QT_SDNN

        /// <summary>
        /// Same eight measures as the HRV_ group under the QT_ prefix. A value of 0 cannot be told
        /// apart from one never assigned, since 0 is also the default.
        /// </summary>
        public static readonly DependencyProperty QT_SDNNProperty =
            DependencyProperty.Register("QT_SDNN", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_SDNN
        {
            get
            {
                return (double)GetValue(QT_SDNNProperty);
            }
            set
            {
                SetValue(QT_SDNNProperty, value);
            }
        }


        #endregion

        #region QT_SDANN

        public static readonly DependencyProperty QT_SDANNProperty =
            DependencyProperty.Register("QT_SDANN", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_SDANN
        {
            get
            {
                return (double)GetValue(QT_SDANNProperty);
            }
            set
            {
                SetValue(QT_SDANNProperty, value);
            }
        }
        #endregion

        #region QT_RMSSD

        public static readonly DependencyProperty QT_RMSSDProperty = 
            DependencyProperty.Register("QT_RMSSD", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_RMSSD
        {
            get
            {
                return (double)GetValue(QT_RMSSDProperty);
            }
            set
            {
                SetValue(QT_RMSSDProperty, value);
            }
        }
        #endregion

        #region QT_TI

        public static readonly DependencyProperty QT_TIProperty =
            DependencyProperty.Register("QT_TI", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_TI
        {
            get
            {
                return (double)GetValue(QT_TIProperty);
            }
            set
            {
                SetValue(QT_TIProperty, value);
            }
        }


        #endregion

        #region QT_ULF

        public static readonly DependencyProperty QT_ULFProperty =
            DependencyProperty.Register("QT_ULF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_ULF
        {
            get
            {
                return (double)GetValue(QT_ULFProperty);
            }
            set
            {
                SetValue(QT_ULFProperty, value);
            }
        }


        #endregion

        #region QT_VLF

        public static readonly DependencyProperty QT_VLFProperty =
            DependencyProperty.Register("QT_VLF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_VLF
        {
            get
            {
                return (double)GetValue(QT_VLFProperty);
            }
            set
            {
                SetValue(QT_VLFProperty, value);
            }
        }


        #endregion

        #region QT_LF

        public static readonly DependencyProperty QT_LFProperty =
            DependencyProperty.Register("QT_LF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_LF
        {
            get
            {
                return (double)GetValue(QT_LFProperty);
            }
            set
            {
                SetValue(QT_LFProperty, value);
            }
        }


        #endregion

        #region QT_HF

        public static readonly DependencyProperty QT_HFProperty =
            DependencyProperty.Register("QT_HF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QT_HF
        {
            get
            {
                return (double)GetValue(QT_HFProperty);
            }
            set
            {
                SetValue(QT_HFProperty, value);
            }
        }


        #endregion

        #region QTC_SDNN

        /// <summary>
        /// Same eight measures again under the QTC_ prefix, independent of the QT_ values; nothing
        /// here derives one group from another.
        /// </summary>
        public static readonly DependencyProperty QTC_SDNNProperty =
            DependencyProperty.Register("QTC_SDNN", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_SDNN
        {
            get
            {
                return (double)GetValue(QTC_SDNNProperty);
            }
            set
            {
                SetValue(QTC_SDNNProperty, value);
            }
        }


        #endregion

        #region QTC_SDANN

        public static readonly DependencyProperty QTC_SDANNProperty =
            DependencyProperty.Register("QTC_SDANN", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_SDANN
        {
            get
            {
                return (double)GetValue(QTC_SDANNProperty);
            }
            set
            {
                SetValue(QTC_SDANNProperty, value);
            }
        }


        #endregion

        #region QTC_RMSSD

        public static readonly DependencyProperty QTC_RMSSDProperty =
            DependencyProperty.Register("QTC_RMSSD", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_RMSSD
        {
            get
            {
                return (double)GetValue(QTC_RMSSDProperty);
            }
            set
            {
                SetValue(QTC_RMSSDProperty, value);
            }
        }


        #endregion

        #region QTC_TI

        public static readonly DependencyProperty QTC_TIProperty =
            DependencyProperty.Register("QTC_TI", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_TI
        {
            get
            {
                return (double)GetValue(QTC_TIProperty);
            }
            set
            {
                SetValue(QTC_TIProperty, value);
            }
        }


        #endregion

        #region QTC_ULF

        public static readonly DependencyProperty QTC_ULFProperty =
            DependencyProperty.Register("QTC_ULF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_ULF
        {
            get
            {
                return (double)GetValue(QTC_ULFProperty);
            }
            set
            {
                SetValue(QTC_ULFProperty, value);
            }
        }


        #endregion

        #region QTC_VLF

        public static readonly DependencyProperty QTC_VLFProperty =
            DependencyProperty.Register("QTC_VLF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_VLF
        {
            get
            {
                return (double)GetValue(QTC_VLFProperty);
            }
            set
            {
                SetValue(QTC_VLFProperty, value);
            }
        }


        #endregion

        #region QTC_LF

        public static readonly DependencyProperty QTC_LFProperty =
            DependencyProperty.Register("QTC_LF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_LF
        {
            get
            {
                return (double)GetValue(QTC_LFProperty);
            }
            set
            {
                SetValue(QTC_LFProperty, value);
            }
        }


        #endregion

        #region QTC_HF

        public static readonly DependencyProperty QTC_HFProperty =
            DependencyProperty.Register("QTC_HF", typeof(double), typeof(Study), new UIPropertyMetadata((double)0));

        public double QTC_HF
        {
            get
            {
                return (double)GetValue(QTC_HFProperty);
            }
            set
            {
                SetValue(QTC_HFProperty, value);
            }
        }


        #endregion
        #endregion

        #region событие PropertyChanged

        /// <summary>
        /// Holds the subscribers of PropertyChanged. It is created by the field initializer for
        /// each instance, so every Study has its own subscriber list, and the list exists before
        /// any handler is added.
        /// </summary>
        private SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler> _PropertyChanged = 
            new SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler>();

        /// <summary>
        ///  Occurs when a property of this instance changes value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribing and unsubscribing go straight to the FastSmartWeakEvent container. Study
            // does not declare INotifyPropertyChanged, so WPF binding does not use this event;
            // only code that subscribes to Study.PropertyChanged directly receives it.
            add { _PropertyChanged.Add(value); }
            remove { _PropertyChanged.Remove(value); }
        }

        /// <summary>
        /// Contains the logic for calling the PropertyChanged event.
        /// </summary>
        /// <param name="e">Arguments of the event being raised.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs the PropertyChangedCallback from the property's metadata. For
            // RecordStart, the nested change of RecordStartString and its own event therefore
            // happen before the RecordStart event below is raised. Without this call, none of the
            // derived strings would update.
            base.OnPropertyChanged(e);
            // Raised once for each effective value change of any dependency property, using its
            // registered name. Setting RecordDuration raises RecordDurationString, then
            // RecordStopString, then RecordDuration. Setting a property to the value it already
            // holds changes nothing and raises nothing.
            _PropertyChanged.Raise(this, new PropertyChangedEventArgs(e.Property.Name));
        }
        #endregion

    }
}
