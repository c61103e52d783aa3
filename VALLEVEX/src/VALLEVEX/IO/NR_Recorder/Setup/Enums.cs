/*
 * Recorder setting descriptor codes and setup section indices 0 to 4.
 */
namespace VALLEVEX.IO.NR_Recorder.Setup
{
    public enum RecorderSettingsDescriptors
    {
        RecordTimeHours = 1,
        ECGRecordingSampleRate = 2,
        PacemakerDetection = 3,
        AccelerometerRecording = 4,
        RespirationRecording = 5,
        /// <summary>
        /// Codes jump from 5 to 13 and 22, so treat them as identifiers, not indexes.
        /// </summary>
        BatteryType = 13,
        DeviceModeAfterBT = 22
    }

    internal enum SetupSectionType
    {
        Section0 = 0,
        Section1 = 1,
        Section2 = 2,
        Section3 = 3,
        Section4 = 4
    }
}
