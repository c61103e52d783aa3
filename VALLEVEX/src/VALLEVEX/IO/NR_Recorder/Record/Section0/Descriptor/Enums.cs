/*
 * Codes for cable type, display language and recorder model in the Section0 descriptor namespace;
 * the values are fixed numbers, so members must not be renumbered.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section0.Descriptor
{
    public enum Cable
    {
        USB = 0,
        RESERVED1 = 1,
        RESERVED2 = 2,
        /// <summary>
        /// The names begin with an underscore because a C# identifier cannot start with a digit.
        /// </summary>
        _10Lead = 3,
        _3Lead = 4,
        _5Lead = 5,
        _7Lead = 6,
        Unconnected = 7
    }

    public enum Language
    {
        English = 0,
        Spanish = 1,
        German = 2,
        French = 3,
        Italian = 4,
        Portuguese = 5,
        Swedish = 6,
        Dutch = 7,
        Finnish = 8,
        Danish = 9,
        Polish = 10,
        Russian = 11,
        Hebrew = 12,
        Greek = 13
    }

    public enum Model
    {
        Unspecified = 0,
        NR302 = 1,
        NR307 = 2,
        NR314 = 3,
        NR1207 = 4
    }
}
