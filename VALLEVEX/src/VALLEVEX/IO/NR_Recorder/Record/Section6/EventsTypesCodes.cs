/*
 * Event codes: negative values are user-generated, 0 is unspecified, and positive values are
 * automatic.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section6
{
    public enum EventsTypesCodes
    {
        UserGeneratedSkippedBeat = -8,
        UserGeneratedShortOfBreath = -7,
        UserGeneratedRapidHR = -6,
        UserGeneratedChestPressure = -5,
        UserGeneratedPalpitations = -4,
        UserGeneratedDizzy = -3,
        UserGeneratedChestPain = -2,
        UserGeneratedGeneral = -1,
        Unspecified = 0,
        AutomaticDateTimeRealTimeClockEvent = 1,
        AutomaticBatteryVoltage = 2,
        AutomaticReserved1 = 3,
        AutomaticReserved2 = 4,
        AutomaticReserved3 = 5,
        AutomaticResreved4 = 6,
        AutomaticLeadConnectionStatusChange = 7,
        AutomaticDcOffsetChange = 8,
        /// <summary>
        /// Pause and atrial fibrillation codes come in start and stop pairs that differ by 1024:
        /// 2048 and 3072, 2157 and 3181.
        /// </summary>
        AutomaticECGPauseStart = 2048,
        AutomaticECGPauseStop = 3072,
        AutomaticECGAtrialFibrillationStart = 2157,
        AutomaticECGAtrialFibrillationStop = 3181
    }
}
