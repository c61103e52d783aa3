/*
 * Gathers the current patient, study, setup and analysis figures into named groups of
 * description/value pairs for filling a report template. Every read of Groups puts a new
 * dictionary into the shared static field. It then runs four Add methods in a fixed order. Each
 * method builds one or more lists and stores each list under its own CodePairsGroup key. Values
 * are read at that moment from ReportData, ProgramData, FileData and the global HR and RR
 * collections, so a later read reflects any changes made to them. Event times are turned into
 * clock times by dividing a position in the recording by the sample rate and adding the
 * recording's base time.
 */
using System;
using System.Collections.Generic;
using EcgReport.Data.Converters;
using VALLEVEX.Data.Converters;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using static VALLEVEX.Data.Static.Collections;

namespace VALLEVEX.Controls
{

    /// <summary>
    /// Has only static members. The static field below is a working store that the Add methods
    /// write into directly, so it only holds a usable dictionary after the Groups getter has
    /// replaced it.
    /// </summary>
    public class TemplatedReportItemsDecoding
    {
        /// <summary>
        /// The list of code pairs according to groups.
        /// </summary>
        private static Dictionary<CodePairsGroup, List<CodedPair>> _theirCodePairsByGroup;
        /// <summary>
        /// Not cached: each get allocates new lists and reads every source again. Reading it twice
        /// therefore gives two separate dictionaries, and they can differ if the patient, study or
        /// setup data changed in between.
        /// </summary>
        public static Dictionary<CodePairsGroup, List<CodedPair>> Groups
        {
            get
            {
                // The field must be replaced before the Add calls, because they add straight into
                // it. If the previous dictionary were kept, Dictionary.Add would throw
                // ArgumentException on the first group key that is already present.
                _theirCodePairsByGroup = new Dictionary<CodePairsGroup, List<CodedPair>>();
                // This call order sets the insertion order: Patient, Study, the six Analysis
                // groups, then HRVQT last, even though HRVQT has enum value 2.
                AddPatientGroup();
                AddStudyGroup();
                AddAnalysisGroup();
                AddHrvqtgroup();

                return _theirCodePairsByGroup;
            }
        }
        /// <summary>
        /// Builds fourteen patient pairs, each keyed by the description text of a ReportItem.
        /// Values are passed as read, except that DOB and Gender are turned into strings first.
        /// </summary>
        private static void AddPatientGroup()
        {
            List<CodedPair> myPatientCodePairs = new List<CodedPair>();
            myPatientCodePairs.Add(new CodedPair(ReportItem.Address.GetDescription(), ReportData.CurrentPatient.Address));
            myPatientCodePairs.Add(new CodedPair(ReportItem.Age.GetDescription(), ReportData.CurrentPatient.Age));
            // ToShortDateString drops the time part and uses the current culture's short date
            // pattern, so the text varies with the machine's culture.
            myPatientCodePairs.Add(new CodedPair(ReportItem.DOB.GetDescription(), ReportData.CurrentPatient.DOB.ToShortDateString()));
            myPatientCodePairs.Add(new CodedPair(ReportItem.FirstName.GetDescription(), ReportData.CurrentPatient.FirstName));
            myPatientCodePairs.Add(new CodedPair(ReportItem.FullName.GetDescription(), ReportData.CurrentPatient.FullName));
            myPatientCodePairs.Add(new CodedPair(ReportItem.Gender.GetDescription(),
                    ReportData.CurrentPatient.Gender.ToString())); //Created as string
            myPatientCodePairs.Add(new CodedPair(ReportItem.Height.GetDescription(), ReportData.CurrentPatient.Height));
            myPatientCodePairs.Add(new CodedPair(ReportItem.ID.GetDescription(), ReportData.CurrentPatient.ID));
            myPatientCodePairs.Add(new CodedPair(ReportItem.LastName.GetDescription(), ReportData.CurrentPatient.LastName));
            myPatientCodePairs.Add(new CodedPair(ReportItem.Medications.GetDescription(), ReportData.CurrentPatient.Medications));
            // Indications is read from the current study, though it is placed in the patient list.
            myPatientCodePairs.Add(new CodedPair(ReportItem.Indications.GetDescription(), ReportData.CurrentStudy.Indications));
            myPatientCodePairs.Add(new CodedPair(ReportItem.ReferringDepartment.GetDescription(), ReportData.CurrentPatient.ReferringDepartment));
            myPatientCodePairs.Add(new CodedPair(ReportItem.ReferringPhysician.GetDescription(),
                    ReportData.CurrentPatient.ReferringPhysician));
            myPatientCodePairs.Add(new CodedPair(ReportItem.Weight.GetDescription(), ReportData.CurrentPatient.Weight));
            // The Patient key is added once per build; a second call on the same dictionary would
            // throw on the duplicate key.
            _theirCodePairsByGroup.Add(CodePairsGroup.Patient, myPatientCodePairs);
        }

        /// <summary>
        /// Builds the Study list from the current study, plus the department, address and physician
        /// from the program setup. NoInlining keeps the JIT from inlining this method, so it keeps
        /// its own stack frame.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddStudyGroup()
        {
            List<CodedPair> myStudyCodePairs = new List<CodedPair>();

            myStudyCodePairs.Add(new CodedPair(ReportItem.OrderNumber.GetDescription(), ReportData.CurrentStudy.OrderNumber));

            myStudyCodePairs.Add(new CodedPair(ReportItem.PacerDetection.GetDescription(),
                    ReportData.CurrentStudy.PacerDetectionString));

            // Whole days are folded into the hour field, so a 27 h 05 m recording prints here as
            // 27:05:00. The total hour count is also added separately below.
            myStudyCodePairs.Add(new CodedPair(ReportItem.TotalDuration.GetDescription(), String.Format(@"{0:00}:{1:mm\:ss}", (int)ReportData.CurrentStudy.RecordDuration.TotalHours, ReportData.CurrentStudy.RecordDuration)));

            myStudyCodePairs.Add(new CodedPair(ReportItem.RecorderModel.GetDescription(), ReportData.CurrentStudy.RecorderModel));
            myStudyCodePairs.Add(new CodedPair(ReportItem.RecorderSerial.GetDescription(), ReportData.CurrentStudy.RecorderSerial));

            // Whole hours are counted from the Days and Hours parts, dropping minutes and seconds.
            // Example: 1 day 3 h 5 min 40 s gives 24 + 3 = 27. The next line then adds Minutes =
            // 5, so the two items read 27 and 5, and the 40 s is lost.
            int myTotalHours = ReportData.CurrentStudy.RecordDuration.Days * 24 + ReportData.CurrentStudy.RecordDuration.Hours;
            myStudyCodePairs.Add(new CodedPair(ReportItem.RecordDurationHours.GetDescription(), myTotalHours.ToString()));
            myStudyCodePairs.Add(new CodedPair(ReportItem.RecordDurationMinutes.GetDescription(), ReportData.CurrentStudy.RecordDuration.Minutes));

            // Start, stop and report date each use their type's default ToString, with no explicit
            // format.
            myStudyCodePairs.Add(new CodedPair(ReportItem.RecordStart.GetDescription(), ReportData.CurrentStudy.RecordStart.ToString()));

            myStudyCodePairs.Add(new CodedPair(ReportItem.RecordStop.GetDescription(), ReportData.CurrentStudy.RecordStop.ToString()));

            myStudyCodePairs.Add(new CodedPair(ReportItem.ReportDate.GetDescription(), ReportData.CurrentStudy.ReportDate.ToString()));

            myStudyCodePairs.Add(new CodedPair(ReportItem.Department.GetDescription(), ProgramData.CurrentSetup.Department));
            // Uses the same Address description as the patient list, but here the value comes from
            // the program setup. The lists are separate, so the repeat causes no key clash in the
            // dictionary.
            myStudyCodePairs.Add(new CodedPair(ReportItem.Address.GetDescription(), ProgramData.CurrentSetup.Address));

            // In stand-alone setups the physician named in the program setup is used; otherwise
            // the reporting person recorded on the study is used.
            string myReportingPhysician = (ProgramData.CurrentSetup.IsStandAlone ?
                    ProgramData.CurrentSetup.Physician : ReportData.CurrentStudy.ReportingPersonName);
            myStudyCodePairs.Add(new CodedPair(ReportItem.ReportingPhysician.GetDescription(), myReportingPhysician));

            _theirCodePairsByGroup.Add(CodePairsGroup.Study, myStudyCodePairs);
        }



        /// <summary>
        /// Builds 24 pairs: HRV, QT and QTC values, each for the same eight measures (HF, LF,
        /// RMSSD, SDANN, SDNN, TI, ULF, VLF), passed as read from the current study.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddHrvqtgroup()
        {
            List<CodedPair> myHRVQTCodePairs;

            myHRVQTCodePairs = new List<CodedPair>();
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_HF.GetDescription(), ReportData.CurrentStudy.HRV_HF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_LF.GetDescription(), ReportData.CurrentStudy.HRV_LF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_RMSSD.GetDescription(), ReportData.CurrentStudy.HRV_RMSSD));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_SDANN.GetDescription(), ReportData.CurrentStudy.HRV_SDANN));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_SDNN.GetDescription(), ReportData.CurrentStudy.HRV_SDNN));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_TI.GetDescription(), ReportData.CurrentStudy.HRV_TI));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_ULF.GetDescription(), ReportData.CurrentStudy.HRV_ULF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.HRV_VLF.GetDescription(), ReportData.CurrentStudy.HRV_VLF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_HF.GetDescription(), ReportData.CurrentStudy.QT_HF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_LF.GetDescription(), ReportData.CurrentStudy.QT_LF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_RMSSD.GetDescription(), ReportData.CurrentStudy.QT_RMSSD));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_SDANN.GetDescription(), ReportData.CurrentStudy.QT_SDANN));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_SDNN.GetDescription(), ReportData.CurrentStudy.QT_SDNN));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_TI.GetDescription(), ReportData.CurrentStudy.QT_TI));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_ULF.GetDescription(), ReportData.CurrentStudy.QT_ULF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QT_VLF.GetDescription(), ReportData.CurrentStudy.QT_VLF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_HF.GetDescription(), ReportData.CurrentStudy.QTC_HF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_LF.GetDescription(), ReportData.CurrentStudy.QTC_LF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_RMSSD.GetDescription(), ReportData.CurrentStudy.QTC_RMSSD));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_SDANN.GetDescription(), ReportData.CurrentStudy.QTC_SDANN));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_SDNN.GetDescription(), ReportData.CurrentStudy.QTC_SDNN));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_TI.GetDescription(), ReportData.CurrentStudy.QTC_TI));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_ULF.GetDescription(), ReportData.CurrentStudy.QTC_ULF));
            myHRVQTCodePairs.Add(new CodedPair(ReportItem.QTC_VLF.GetDescription(), ReportData.CurrentStudy.QTC_VLF));

            // Groups calls this method last, so this list enters the dictionary after all analysis
            // lists.
            _theirCodePairsByGroup.Add(CodePairsGroup.HRVQT, myHRVQTCodePairs);
        }

        /// <summary>
        /// Builds six lists (General, HeartRate, RR, Ventricular, Supraventricular, ST). Each list
        /// is added to the dictionary as soon as it is filled, so an exception partway leaves the
        /// earlier groups already stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void AddAnalysisGroup()
        {
            // One decorator instance serves every percentage item in these lists. Each percentage
            // passes through Decorate before it is stored, while counts and times are stored as
            // read.
            SmallPercentageDecorator small = new SmallPercentageDecorator();

            // The six list variables start as null, and each is created just before it is filled.
            List<CodedPair> myAnalysisGeneralCodePairs = null;

            List<CodedPair> myAnalysisHeartRateCodePairs = null;

            List<CodedPair> myAnalysisRRCodePairs = null;

            List<CodedPair> myAnalysisVentricularCodePairs = null;

            List<CodedPair> myAnalysisSupraventricularCodePairs = null;

            List<CodedPair> myAnalysisSTCodePairs = null;

            string myChannels = ReportData.CurrentAnalysisData.AnalyzedChannelsString;

            // Only a trailing " / " triggers this step. Remove then deletes just the last
            // character, so "I / II / " becomes "I / II /".
            if (myChannels.EndsWith(" / "))
            {
                myChannels = myChannels.Remove(myChannels.Length - 1, 1);
            }

            myAnalysisGeneralCodePairs = new List<CodedPair>();
            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.AnalyzedChannels.GetDescription(), myChannels));

            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.AtrialFibrillationTimePercent.GetDescription(), ReportData.CurrentStudy.AtrialFibrillationTimePrecent));
            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.LongestAtrialFibrillation.GetDescription(), ReportData.CurrentStudy.LongestAtrialFibrillationTimeString));
            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.TotalAtrialFibrillation.GetDescription(), ReportData.CurrentStudy.TotalAtrialFibrillation));

            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.TotalBeats.GetDescription(), ReportData.CurrentStudy.TotalBeats));
            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.TotalPacedBeats.GetDescription(), ReportData.CurrentStudy.TotalPacedBeats));

            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.TotalSymptomsButtonEvents.GetDescription(), ReportData.CurrentStudy.TotalSymptomsButtonEvents));
            myAnalysisGeneralCodePairs.Add(new CodedPair(ReportItem.ExcludedSegmentsPercentage.GetDescription(), small.Decorate(ReportData.CurrentStudy.ExcludedSegmentsPercentage)));

            _theirCodePairsByGroup.Add(CodePairsGroup.AnalysisGeneral, myAnalysisGeneralCodePairs);


            //HeartRate
            myAnalysisHeartRateCodePairs = new List<CodedPair>();

            // The heart-rate list mixes study statistics, clock times worked out from the HR
            // collection, and two thresholds from the setup.
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.AverageHR.GetDescription(), ReportData.CurrentStudy.AverageHR));

            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalBradycardiaLongestBeat.GetDescription(), ReportData.CurrentStudy.LongestBradycardiaTimeString));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaLongestBeat.GetDescription(), ReportData.CurrentStudy.LongestTachycardiaTimeString));

            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.MaximumHR.GetDescription(), ReportData.CurrentStudy.MaximumHR));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaMaximumHRTime.GetDescription(), ReportData.CurrentStudy.MaximumHRTimeString));

            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.MinimumHR.GetDescription(), ReportData.CurrentStudy.MinimumHR));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalBradycardiaMaximumHRTime.GetDescription(), ReportData.CurrentStudy.MinimumHRTimeString));

            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalBradycardia.GetDescription(), ReportData.CurrentStudy.TotalBradycardia));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalTachycardia.GetDescription(), ReportData.CurrentStudy.TotalTachycardia));

            // Each helper looks up the extreme event again, so MaximumHRTime and MinimumHRTime
            // each run twice. One call gives the long time string, the other the short date, both
            // in the current culture.
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.MaximumHRTimeOfDay.GetDescription(), MaximumHRTime().ToLongTimeString()));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.MaximumHRDate.GetDescription(), MaximumHRTime().ToShortDateString()));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.MinimumHRTimeOfDay.GetDescription(), MinimumHRTime().ToLongTimeString()));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.MinimumHRDate.GetDescription(), MinimumHRTime().ToShortDateString()));

            // These two descriptions carry the setup's upper and lower HR values, not counts from
            // the study.
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalVEpisodesSuppressed.GetDescription(), ProgramData.CurrentSetup.UpperHRValue));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaSuppressedBeats.GetDescription(), ProgramData.CurrentSetup.LowerHRValue));

            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaBeats.GetDescription(), ReportData.CurrentStudy.TachycardiaBeats));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaBeatsPercentage.GetDescription(), small.Decorate(ReportData.CurrentStudy.TachycardiaBeatsPercentage)));

            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalBradycardiaBeats.GetDescription(), ReportData.CurrentStudy.BradycardiaBeats));
            myAnalysisHeartRateCodePairs.Add(new CodedPair(ReportItem.TotalBradycardiaBeatsPercentage.GetDescription(), small.Decorate(ReportData.CurrentStudy.BradycardiaBeatsPercentage)));

            _theirCodePairsByGroup.Add(CodePairsGroup.AnalysisHeartRate, myAnalysisHeartRateCodePairs);



            //RR
            myAnalysisRRCodePairs = new List<CodedPair>();
            // The RR extremes come with the study's stored time strings. Separate clock times and
            // dates are then worked out from the RR collection, the same way as for heart rate.
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MaximumRR.GetDescription(), ReportData.CurrentStudy.MaximumRR));
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MaximumRRTime.GetDescription(), ReportData.CurrentStudy.MaximumRRTimeString));

            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MinimumRR.GetDescription(), ReportData.CurrentStudy.MinimumRR));
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MinimumRRTime.GetDescription(), ReportData.CurrentStudy.MinimumRRTimeString));

            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MaximumRRTimeOfDay.GetDescription(), MaximumRRTime().ToLongTimeString()));
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MaximumRRDate.GetDescription(), MaximumRRTime().ToShortDateString()));
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MinimumRRTimeOfDay.GetDescription(), MinimumRRTime().ToLongTimeString()));
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.MinimumRRDate.GetDescription(), MinimumRRTime().ToShortDateString()));

            // The pause duration setting comes from the setup; the total pause count comes from
            // the study.
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.RecordPauseDuration.GetDescription(), ProgramData.CurrentSetup.PauseDuration));
            myAnalysisRRCodePairs.Add(new CodedPair(ReportItem.TotalPause.GetDescription(), ReportData.CurrentStudy.TotalPause));

            _theirCodePairsByGroup.Add(CodePairsGroup.AnalysisRR, myAnalysisRRCodePairs);


            //Ventricular
            myAnalysisVentricularCodePairs = new List<CodedPair>();

            // In the ventricular list, descriptions and source properties are worded differently
            // (Couplets with TotalCoupletVPB, PVC with TotalVPB, TachycardiaRuns with
            // TotalVTachicardia). Match items by these lines, not by name.
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalCouplets.GetDescription(), ReportData.CurrentStudy.TotalCoupletVPB));
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalFusionBeats.GetDescription(), ReportData.CurrentStudy.TotalFusionBeats));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTripletsRuns.GetDescription(), ReportData.CurrentStudy.TotalTripletVPB));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalVBigeminy.GetDescription(), ReportData.CurrentStudy.TotalVBigeminy));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalVEvents.GetDescription(), ReportData.CurrentStudy.TotalVEvents));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalVFlutter.GetDescription(), ReportData.CurrentStudy.TotalVFlutter));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalPVC.GetDescription(), ReportData.CurrentStudy.TotalVPB));
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalPVCTimePercent.GetDescription(), small.Decorate(ReportData.CurrentStudy.TotalVPBPercentage)));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaRuns.GetDescription(), ReportData.CurrentStudy.TotalVTachicardia));
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalVTrigeminy.GetDescription(), ReportData.CurrentStudy.TotalVTrigeminy));
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalVTachycardiaBeats.GetDescription(), ReportData.CurrentStudy.VPB_TachycardiaBeats));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaBeatsLongestRun.GetDescription(), ReportData.CurrentStudy.VPB_TachycardiaLongestBeats));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaLongestRunHR.GetDescription(), ReportData.CurrentStudy.VPB_TachycardiaLongestHR));

            // DateTime.MinValue stands for no value here and becomes an empty string, so the
            // report shows a blank instead of a year-one date. Any other time uses the default
            // DateTime.ToString, which follows the current culture.
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaLongestRun.GetDescription(),
                    (ReportData.CurrentStudy.VPB_TachycardiaLongestTime).Equals(DateTime.MinValue) ? String.Empty :
                    ReportData.CurrentStudy.VPB_TachycardiaLongestTime.ToString()));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaBeatsFastestRun.GetDescription(), ReportData.CurrentStudy.VPB_TachycardiaFastestBeats));

            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaFastestHR.GetDescription(), ReportData.CurrentStudy.VPB_TachycardiaFastestHR));

            // The fastest-run time follows the same rule: MinValue gives an empty string, and any
            // other time uses the default ToString.
            myAnalysisVentricularCodePairs.Add(new CodedPair(ReportItem.TotalTachycardiaFastestRun.GetDescription(),
                    (ReportData.CurrentStudy.VPB_TachycardiaFastestTime).Equals(DateTime.MinValue) ? String.Empty :
                    ReportData.CurrentStudy.VPB_TachycardiaFastestTime.ToString()));

            _theirCodePairsByGroup.Add(CodePairsGroup.AnalysisVentricular, myAnalysisVentricularCodePairs);

            // The supraventricular list follows the ventricular pattern: counts, a decorated
            // percentage, then the longest and fastest run. Each run time is blanked when it
            // equals DateTime.MinValue.
            myAnalysisSupraventricularCodePairs = new List<CodedPair>();
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVERun.GetDescription(), ReportData.CurrentStudy.TotalSVERun));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEvents.GetDescription(), ReportData.CurrentStudy.TotalSVEvents));

            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVPair.GetDescription(), ReportData.CurrentStudy.TotalSVPairEvents));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEBeats.GetDescription(), ReportData.CurrentStudy.TotalSVEBeats));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVETimePercent.GetDescription(), small.Decorate(ReportData.CurrentStudy.TotalSVEPercentage)));

            // TotalSVEBeatsLongestRun gets SVERunBeats, while TotalSVEBeatsLongestRunHR on the
            // next line gets SVE_RunLongestBeats. These pairings are set by these lines, not by
            // the names.
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEBeatsLongestRun.GetDescription(), ReportData.CurrentStudy.SVERunBeats));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEBeatsLongestRunHR.GetDescription(), ReportData.CurrentStudy.SVE_RunLongestBeats));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVELongestRunHR.GetDescription(), ReportData.CurrentStudy.SVE_RunLongestHR));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVELongestRun.GetDescription(),
                    (ReportData.CurrentStudy.SVE_RunLongestTime).Equals(DateTime.MinValue) ? String.Empty :
                    ReportData.CurrentStudy.SVE_RunLongestTime.ToString()));

            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEBeatsFastestRun.GetDescription(), ReportData.CurrentStudy.SVE_RunFastestBeats));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEFastestRunHR.GetDescription(), ReportData.CurrentStudy.SVE_RunFastestHR));
            myAnalysisSupraventricularCodePairs.Add(new CodedPair(ReportItem.TotalSVEFastestRun.GetDescription(),
                    (ReportData.CurrentStudy.SVE_RunFastestTime).Equals(DateTime.MinValue) ? String.Empty :
                    ReportData.CurrentStudy.SVE_RunFastestTime.ToString()));

            _theirCodePairsByGroup.Add(CodePairsGroup.AnalysisSupraventricular, myAnalysisSupraventricularCodePairs);

            // The ST list holds header text, maximum depression and elevation, and the reference
            // string from the study, then the deviation threshold from the setup.
            myAnalysisSTCodePairs = new List<CodedPair>();
            myAnalysisSTCodePairs.Add(new CodedPair(ReportItem.STHeader.GetDescription(), ReportData.CurrentStudy.StHeaderString));
            myAnalysisSTCodePairs.Add(new CodedPair(ReportItem.STMaximumDepression.GetDescription(), ReportData.CurrentStudy.StMaxDepression));

            myAnalysisSTCodePairs.Add(new CodedPair(ReportItem.STMaximumElevation.GetDescription(), ReportData.CurrentStudy.StMaxElevation));
            myAnalysisSTCodePairs.Add(new CodedPair(ReportItem.STReference.GetDescription(), ReportData.CurrentStudy.StRefsString));

            myAnalysisSTCodePairs.Add(new CodedPair(ReportItem.STDeviationThreshold.GetDescription(), ProgramData.CurrentSetup.STDeviation));

            _theirCodePairsByGroup.Add(CodePairsGroup.AnalysisST, myAnalysisSTCodePairs);
        }

        /// <summary>
        /// Asks the HR collection for the position of its maximum-HR event and turns that position
        /// into a clock time through TimeFromIndex.
        /// </summary>
        private static DateTime MaximumHRTime()
        {
            long index = GlobalHRCollection.GetMaxHREvent(false);
            return TimeFromIndex(index);
        }

        /// <summary>
        /// Same as MaximumHRTime, for the minimum-HR event.
        /// </summary>
        private static DateTime MinimumHRTime()
        {
            long index = GlobalHRCollection.GetMinHREvent(false);
            return TimeFromIndex(index);
        }

        /// <summary>
        /// Same pattern, using the RR collection's maximum-RR event index.
        /// </summary>
        private static DateTime MaximumRRTime()
        {
            long index = GlobalRRCollection.GetMaxRREventIndex(false);
            return TimeFromIndex(index);
        }

        /// <summary>
        /// Same pattern, using the RR collection's minimum-RR event index.
        /// </summary>
        private static DateTime MinimumRRTime()
        {
            long index = GlobalRRCollection.GetMinRREventIndex(false);
            return TimeFromIndex(index);
        }

        /// <summary>
        /// Dividing by SampleRate turns a sample position into seconds from BaseDateTime. Example:
        /// index 90,000 with SampleRate 250 gives 360 s, so the result is BaseDateTime plus 6
        /// minutes. If SampleRate is an integer type, the division is integral and drops fractions,
        /// so 90,100 also gives 360 s, not 360.4.
        /// </summary>
        private static DateTime TimeFromIndex(long index)
        {
            // Taking Ticks from the TimeSpan and passing them to AddTicks gives the same result as
            // adding the TimeSpan itself.
            DateTime myTime = FileData.BaseDateTime.AddTicks(TimeSpan.FromSeconds(index / FileData.SampleRate).Ticks);
            return myTime;
        }

        /// <summary>
        /// These are the dictionary keys, numbered 0 to 8, one for each of the nine lists built.
        /// Each key is added exactly once per read of Groups, and the insertion order differs from
        /// this numeric order.
        /// </summary>
        public enum CodePairsGroup
        {
            Patient = 0,
            Study = 1,
            HRVQT = 2,
            AnalysisGeneral = 3,
            AnalysisHeartRate = 4,
            AnalysisRR = 5,
            AnalysisVentricular = 6,
            AnalysisSupraventricular = 7,
            AnalysisST = 8,
        }
    }
}
