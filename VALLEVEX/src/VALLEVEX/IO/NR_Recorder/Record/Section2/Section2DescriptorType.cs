/*
 * Codes 1 to 6 for identity fields, with VoiceRecord set apart at 200.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section2
{
    public enum Section2DescriptorType
    {
        Unspecified = 0,
        ID = 1,
        FirstName = 2,
        LastName = 3,
        MiddleName = 4,
        BirthDay = 5,
        Email = 6,
        VoiceRecord = 200
    }
}
