using System;
using System.ComponentModel;
using System.Reflection;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// The fields a report template can hold. The description of each member is the placeholder
    /// text written in the template (TemplatedReportItemsIncoding) and replaced by the field's
    /// value (TemplatedReportItemsDecoding).
    /// </summary>
    public enum ReportItem
    {
        [Description("(Address)")]
        Address = 0,
        [Description("(Age)")]
        Age = 1,
        [Description("(Date of Birth)")]
        DOB = 2,
        [Description("(First Name)")]
        FirstName = 3,
        [Description("(Patient Name)")]
        FullName = 4,
        [Description("(Sex)")]
        Gender = 5,
        [Description("(Height)")]
        Height = 6,
        [Description("(Patient#)")]
        ID = 7,
        [Description("(Last Name)")]
        LastName = 8,
        [Description("(Medications)")]
        Medications = 9,
        [Description("(Indications)")]
        Indications = 10,
        [Description("(Referring Department)")]
        ReferringDepartment = 11,
        [Description("(Referring Physician)")]
        ReferringPhysician = 12,
        [Description("(Weight)")]
        Weight = 13,
        [Description("(Order Number)")]
        OrderNumber = 14,
        [Description("(Pacer Detection)")]
        PacerDetection = 15,
        [Description("(Total Duration)")]
        TotalDuration = 16,
        [Description("(Recorder Model)")]
        RecorderModel = 17,
        [Description("(Recorder Serial)")]
        RecorderSerial = 18,
        [Description("(Record Duration Hours)")]
        RecordDurationHours = 19,
        [Description("(Record Duration Minutes)")]
        RecordDurationMinutes = 20,
        [Description("(Record Start)")]
        RecordStart = 21,
        [Description("(Record Stop)")]
        RecordStop = 22,
        [Description("(Report Date)")]
        ReportDate = 23,
        [Description("(Department)")]
        Department = 24,
        [Description("(Reporting Physician)")]
        ReportingPhysician = 25,
        [Description("(HRV HF)")]
        HRV_HF = 26,
        [Description("(HRV LF)")]
        HRV_LF = 27,
        [Description("(HRV RMSSD)")]
        HRV_RMSSD = 28,
        [Description("(HRV SDANN)")]
        HRV_SDANN = 29,
        [Description("(HRV SDNN)")]
        HRV_SDNN = 30,
        [Description("(HRV TI)")]
        HRV_TI = 31,
        [Description("(HRV ULF)")]
        HRV_ULF = 32,
        [Description("(HRV VLF)")]
        HRV_VLF = 33,
        [Description("(QT HF)")]
        QT_HF = 34,
        [Description("(QT LF)")]
        QT_LF = 35,
        [Description("(QT RMSSD)")]
        QT_RMSSD = 36,
        [Description("(QT SDANN)")]
        QT_SDANN = 37,
        [Description("(QT SDNN)")]
        QT_SDNN = 38,
        [Description("(QT TI)")]
        QT_TI = 39,
        [Description("(QT ULF)")]
        QT_ULF = 40,
        [Description("(QT VLF)")]
        QT_VLF = 41,
        [Description("(QTC HF)")]
        QTC_HF = 42,
        [Description("(QTC LF)")]
        QTC_LF = 43,
        [Description("(QTC RMSSD)")]
        QTC_RMSSD = 44,
        [Description("(QTC SDANN)")]
        QTC_SDANN = 45,
        [Description("(QTC SDNN)")]
        QTC_SDNN = 46,
        [Description("(QTC TI)")]
        QTC_TI = 47,
        [Description("(QTC ULF)")]
        QTC_ULF = 48,
        [Description("(QTC VLF)")]
        QTC_VLF = 49,
        [Description("(Analyzed Channels)")]
        AnalyzedChannels = 50,
        [Description("(Atrial Fibrillation Time Percent)")]
        AtrialFibrillationTimePercent = 51,
        [Description("(Longest Atrial Fibrillation)")]
        LongestAtrialFibrillation = 52,
        [Description("(Total Atrial Fibrillation)")]
        TotalAtrialFibrillation = 53,
        [Description("(Total Beats)")]
        TotalBeats = 54,
        [Description("(Total Paced Beats)")]
        TotalPacedBeats = 55,
        [Description("(Total Symptoms Button Events)")]
        TotalSymptomsButtonEvents = 56,
        [Description("(Excluded Segments Percentage)")]
        ExcludedSegmentsPercentage = 57,
        [Description("(Average HR)")]
        AverageHR = 58,
        [Description("(Total Bradycardia Longest Beat)")]
        TotalBradycardiaLongestBeat = 59,
        [Description("(Total Tachycardia Longest Beat)")]
        TotalTachycardiaLongestBeat = 60,
        [Description("(Maximum HR)")]
        MaximumHR = 61,
        [Description("(Total Tachycardia Maximum HR Time)")]
        TotalTachycardiaMaximumHRTime = 62,
        [Description("(Minimum HR)")]
        MinimumHR = 63,
        [Description("(Total Bradycardia Maximum HR Time)")]
        TotalBradycardiaMaximumHRTime = 64,
        [Description("(Total Bradycardia)")]
        TotalBradycardia = 65,
        [Description("(Total Tachycardia)")]
        TotalTachycardia = 66,
        [Description("(Maximum HR Time Of Day)")]
        MaximumHRTimeOfDay = 67,
        [Description("(Maximum HR Date)")]
        MaximumHRDate = 68,
        [Description("(Minimum HR Time Of Day)")]
        MinimumHRTimeOfDay = 69,
        [Description("(Minimum HR Date)")]
        MinimumHRDate = 70,
        [Description("(Total V Episodes Suppressed)")]
        TotalVEpisodesSuppressed = 71,
        [Description("(Total Tachycardia Suppressed Beats)")]
        TotalTachycardiaSuppressedBeats = 72,
        [Description("(Total Tachycardia Beats)")]
        TotalTachycardiaBeats = 73,
        [Description("(Total Tachycardia Beats Percentage)")]
        TotalTachycardiaBeatsPercentage = 74,
        [Description("(Total Bradycardia Beats)")]
        TotalBradycardiaBeats = 75,
        [Description("(Total Bradycardia Beats Percentage)")]
        TotalBradycardiaBeatsPercentage = 76,
        [Description("(Maximum RR)")]
        MaximumRR = 77,
        [Description("(Maximum RR Time)")]
        MaximumRRTime = 78,
        [Description("(Minimum RR)")]
        MinimumRR = 79,
        [Description("(Minimum RR Time)")]
        MinimumRRTime = 80,
        [Description("(Maximum RR Time Of Day)")]
        MaximumRRTimeOfDay = 81,
        [Description("(Maximum RR Date)")]
        MaximumRRDate = 82,
        [Description("(Minimum RR Time Of Day)")]
        MinimumRRTimeOfDay = 83,
        [Description("(Minimum RR Date)")]
        MinimumRRDate = 84,
        [Description("(Record Pause Duration)")]
        RecordPauseDuration = 85,
        [Description("(Total Pause)")]
        TotalPause = 86,
        [Description("(Total Couplets)")]
        TotalCouplets = 87,
        [Description("(Total Fusion Beats)")]
        TotalFusionBeats = 88,
        [Description("(Total Triplets Runs)")]
        TotalTripletsRuns = 89,
        [Description("(Total V Bigeminy)")]
        TotalVBigeminy = 90,
        [Description("(Total V Events)")]
        TotalVEvents = 91,
        [Description("(Total V Flutter)")]
        TotalVFlutter = 92,
        [Description("(Total PVC)")]
        TotalPVC = 93,
        [Description("(Total PVC Time Percent)")]
        TotalPVCTimePercent = 94,
        [Description("(Total Tachycardia Runs)")]
        TotalTachycardiaRuns = 95,
        [Description("(Total V Trigeminy)")]
        TotalVTrigeminy = 96,
        [Description("(Total V Tachycardia Beats)")]
        TotalVTachycardiaBeats = 97,
        [Description("(Total Tachycardia Beats Longest Run)")]
        TotalTachycardiaBeatsLongestRun = 98,
        [Description("(Total Tachycardia Longest Run HR)")]
        TotalTachycardiaLongestRunHR = 99,
        [Description("(Total Tachycardia Longest Run)")]
        TotalTachycardiaLongestRun = 100,
        [Description("(Total Tachycardia Beats Fastest Run)")]
        TotalTachycardiaBeatsFastestRun = 101,
        [Description("(Total Tachycardia Fastest HR)")]
        TotalTachycardiaFastestHR = 102,
        [Description("(Total Tachycardia Fastest Run)")]
        TotalTachycardiaFastestRun = 103,
        [Description("(Total SVE Run)")]
        TotalSVERun = 104,
        [Description("(Total SV Events)")]
        TotalSVEvents = 105,
        [Description("(Total SV Pair)")]
        TotalSVPair = 106,
        [Description("(Total SVE Beats)")]
        TotalSVEBeats = 107,
        [Description("(Total SVE Time Percent)")]
        TotalSVETimePercent = 108,
        [Description("(Total SVE Beats Longest Run)")]
        TotalSVEBeatsLongestRun = 109,
        [Description("(Total SVE Beats Longest Run HR)")]
        TotalSVEBeatsLongestRunHR = 110,
        [Description("(Total SVE Longest Run HR)")]
        TotalSVELongestRunHR = 111,
        [Description("(Total SVE Longest Run)")]
        TotalSVELongestRun = 112,
        [Description("(Total SVE Beats Fastest Run)")]
        TotalSVEBeatsFastestRun = 113,
        [Description("(Total SVE Fastest Run HR)")]
        TotalSVEFastestRunHR = 114,
        [Description("(Total SVE Fastest Run)")]
        TotalSVEFastestRun = 115,
        [Description("(ST Header)")]
        STHeader = 116,
        [Description("(ST Maximum Depression)")]
        STMaximumDepression = 117,
        [Description("(ST Maximum Elevation)")]
        STMaximumElevation = 118,
        [Description("(ST Reference)")]
        STReference = 119,
        [Description("(ST Deviation Threshold)")]
        STDeviationThreshold = 120,
    }

    public static class ReportItemExtensions
    {
        /// <summary>
        /// The placeholder text of the field; a member without a description gives its name.
        /// </summary>
        public static string GetDescription(this ReportItem item)
        {
            FieldInfo field = typeof(ReportItem).GetField(item.ToString());
            if (field == null)
            {
                return item.ToString();
            }
            DescriptionAttribute attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute == null ? item.ToString() : attribute.Description;
        }
    }
}
