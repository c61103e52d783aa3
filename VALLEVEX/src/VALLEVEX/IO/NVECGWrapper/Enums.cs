/*
 * Cable, channel, file-mode, color-coding and sample-rate options whose values are their literal
 * counts or rates.
 */
namespace VALLEVEX.IO.NVECGWrapper
{
    /// <summary>
    /// Stored as short; Zero is listed last but is still the default value.
    /// </summary>
    public enum CableWiresAmount : short
    {
        Three = 3,
        Four = 4,
        Five = 5,
        Seven = 7,
        Ten = 10,
        Zero = 0
    }

    public enum ChannelsAmount
    {
        Three = 3,
        Twelve = 12
    }

    public enum ConfigurationFileMode
    {
        Override = 1,
        NotOverride = 0
    }

    public enum LeadColorCoding
    {
        AHA = 0,
        IEC = 1
    }

    public enum SampleRate
    {
        TwoHundredFifty = 250,
        FiveHundred = 500,
        OneThousand = 1000
    }
}
