namespace VALLEVEX.IO.NR_Recorder.Record.Section1
{
    /// <summary>
    /// Shortened descriptor type, element of Section 1.
    /// </summary>
    public class Section1ShortenedDescriptorType
    {
        /// <summary>
        /// Section 1 Descriptor Type.
        /// </summary>
        public Section1DescriptorType DescriptorType { get; private set; }
        /// <summary>
        /// Signal identifier.
        /// </summary>
        public byte SignalID { get; private set; }
        /// <summary>
        /// Shortcode here.
        /// </summary>
        public SignalNameStringCode SignalNameCode { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Section1ShortenedDescriptorType(Section1DescriptorType descriptorType, byte signalID, SignalNameStringCode signalNameCode)
        {
            // The three values are stored exactly as passed and cannot change after construction,
            // since every setter is private.
            DescriptorType = descriptorType;
            SignalID = signalID;
            SignalNameCode = signalNameCode;
        }
    }
}
