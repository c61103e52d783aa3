/*
 * Section 0 descriptor codes 1 to 21; with no member at 0, a default DescriptorType matches no
 * name.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section0
{
    public enum DescriptorType
    {
        RecordTimeHours = 1,
        ECGRecordingSampleRate = 2,
        PacemakerDetection = 3,
        AccelerometerRecording = 4,
        RespirationRecording = 5,
        MainsFrequency = 6,
        Dairy = 7,
        Reserved1 = 8,
        Language = 9,
        RTCSettings = 10,
        RecorderSerialNumber = 11,
        A2DPartNumber = 12,
        /// <summary>
        /// This single code covers both battery type and seconds since power-up.
        /// </summary>
        BatteryTypeSecondsPassSincePowerUp = 13,
        AutoStartTimeout = 14,
        LCDRotation = 15,
        LCDBrightness = 16,
        AutoRestartTimeLimit = 17,
        NumberOfECGChannelsAndCableType = 18,
        SDCardCIDRegister = 19,
        Reserved2 = 20,
        RecorderModel = 21
    }
}
