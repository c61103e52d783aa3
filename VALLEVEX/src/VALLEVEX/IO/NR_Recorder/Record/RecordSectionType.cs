/*
 * Record section indices 0 to 6, followed by SectionUnknown as 7.
 */
namespace VALLEVEX.IO.NR_Recorder.Record
{
    public enum RecordSectionType
    {
        Section0 = 0,
        Section1 = 1,
        Section2 = 2,
        Section3 = 3,
        Section4 = 4,
        Section5 = 5,
        Section6 = 6,
        SectionUnknown = 7
    }
}
