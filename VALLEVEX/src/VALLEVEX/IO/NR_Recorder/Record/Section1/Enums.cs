/*
 * Section 1 descriptor kinds and signal name codes, each with Unspecified as 0 and the default.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section1
{
    public enum Section1DescriptorType
    {
        Unspecified = 0,
        ECG = 1,
        Accelerometer = 2,
        Voice = 3,
        Event = 4,
        PaceMakerDetection = 5,
        Respiration = 6
    }

    /// <summary>
    /// Codes 1 to 9 name three, five and seven lead channels, 10 to 12 accelerometer axes, 13 to 16
    /// voice, event, pacemaker and respiration, and 17 to 24 lead pairs.
    /// </summary>
    public enum SignalNameStringCode
    {
        Unspecified = 0,
        ThreeLead_CH1 = 1,
        ThreeLead_CH2 = 2,
        ThreeLead_CH3 = 3,
        FiveLead_CH1 = 4,
        FiveLead_CH2 = 5,
        FiveLead_CH3 = 6,
        SevenLead_CH1 = 7,
        SevenLead_CH2 = 8,
        SevenLead_CH3 = 9,
        Accelerometer_X = 10,
        Accelerometer_Y = 11,
        Accelerometer_Z = 12,
        Voice = 13,
        Event = 14,
        PaceMaker_Detection_Trigger = 15,
        Respiration_Thoracic = 16,
        LL_RA = 17,
        LA_RA = 18,
        V6_RA = 19,
        V5_RA = 20,
        V4_LA = 21,
        V3_LL = 22,
        V2_LL = 23,
        V1_LA = 24
    }
}
