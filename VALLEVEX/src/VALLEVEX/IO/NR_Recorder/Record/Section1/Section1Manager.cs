/*
 * Parses the descriptor block of a record header byte array into Section1Descriptor objects and
 * then checks them. Load drives everything in a fixed order. It reads the descriptor count, walks
 * the variable-length descriptors, counts the ECG ones and builds the shortened lookup table. It
 * then runs the consistency, channel-count and preset checks, each of which throws a plain
 * Exception on failure. Later checks read state set by earlier steps (Section1Descriptors,
 * NumberOfECGChannels, SignalIDLookupTable), so the order in Load matters, and these properties
 * stay empty or default until Load has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALLEVEX.IO.NR_Recorder.Record.Section1
{
    public class Section1Manager
    {
        /// <summary>
        /// Filled in header order by LoadDescriptors. The constructor creates it empty and nothing
        /// clears it, so calling Load twice appends every descriptor a second time.
        /// </summary>
        public List<Section1Descriptor> Section1Descriptors { get; private set; }
        /// <summary>
        /// Read as an unsigned 16-bit value, so it ranges from 0 to 65535. Zero leaves the list
        /// empty and later makes the ECG channel-count check throw.
        /// </summary>
        private int NumberOfDescriptors { get; set; }
        public int NumberOfECGChannels { get; private set; }
        /// <summary>
        /// Holds one shortened entry per descriptor, in the same order as Section1Descriptors, with
        /// only type, signal ID and name code. The preset checks search this array rather than the
        /// full descriptors.
        /// </summary>
        public Section1ShortenedDescriptorType[] SignalIDLookupTable { get; private set; }

        private readonly byte[] recordHeaderData;
        /// <summary>
        /// Byte offset of the two-byte descriptor count, so the first descriptor starts at offset
        /// 22.
        /// </summary>
        private const int DescriptorStartPos = 20;

        /// <summary>
        /// Twelve names: eight are enum names passed through the same string replacement, and four
        /// come straight from the string table. Nothing in this class reads the array.
        /// </summary>
        public static readonly string[] UnipolarChannelNames = new string[]
        {
            SignalNameStringCode.LA_RA.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            SignalNameStringCode.LL_RA.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            Resources2.StringTable.ubw(51508),
            Resources2.StringTable.ubw(51518),
            Resources2.StringTable.ubw(51528),
            Resources2.StringTable.ubw(51538),
            SignalNameStringCode.V1_LA.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            SignalNameStringCode.V2_LL.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            SignalNameStringCode.V3_LL.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            SignalNameStringCode.V4_LA.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            SignalNameStringCode.V5_RA.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404)),
            SignalNameStringCode.V6_RA.ToString().Replace(Resources2.StringTable.ubw(6626), Resources2.StringTable.ubw(21404))
        };

        /// <summary>
        /// Only stores the buffer reference; no parsing happens until Load is called.
        /// </summary>
        public Section1Manager(byte[] recordHeaderData)
        {
            Section1Descriptors = new List<Section1Descriptor>();
            this.recordHeaderData = recordHeaderData;
        }

        private void SetNumberOfDescriptors()
        {
            // BitConverter reads in the machine's byte order, which is little-endian on the usual
            // .NET platforms. It throws if the buffer holds fewer than 22 bytes.
            NumberOfDescriptors = BitConverter.ToUInt16(recordHeaderData, DescriptorStartPos);
        }

        private void LoadDescriptors()
        {
            // Descriptors vary in size, so j advances by each one's own DescriptorSize rather than
            // by a fixed stride. For example, if the first descriptor reports size 40, the second
            // is read from offset 62.
            for (int i = 0, j = DescriptorStartPos + 2; i < NumberOfDescriptors; ++i)
            {
                var descriptor = new Section1Descriptor(recordHeaderData, j);
                Section1Descriptors.Add(descriptor);
                j += descriptor.DescriptorSize;
            }
        }

        private void CompressSignalDescriptionList()
        {
            // Sized from the list's Count, so it matches however many descriptors were actually
            // loaded.
            SignalIDLookupTable = new Section1ShortenedDescriptorType[Section1Descriptors.Count];
            int i = 0;
            foreach (var sd in Section1Descriptors)
                SignalIDLookupTable[i++] = new Section1ShortenedDescriptorType(sd.DescriptorType, sd.SignalID, sd.SignalNameCode);
        }

        private void ValidateSignalDescriptionConsistency()
        {
            // Only ECG descriptors take part. Comparing each one with its predecessor makes all of
            // them equal by chaining: if channels 1 and 2 match and 2 and 3 match, then 1 and 3
            // match. With zero or one ECG descriptor the loop does not run.
            var mndescriptors = Section1Descriptors.Where(a => a.DescriptorType == Section1DescriptorType.ECG).ToList();
            for (int i = 1; i < mndescriptors.Count; ++i)
            {
                var prevchannel = mndescriptors[i - 1];
                var desc = mndescriptors[i];
                if (prevchannel.A2DLSBScaleFactor != desc.A2DLSBScaleFactor ||
                    prevchannel.A2DLSBValue != desc.A2DLSBValue ||
                    prevchannel.A2DMaximum != desc.A2DMaximum ||
                    prevchannel.A2DMinimum != desc.A2DMinimum ||
                    prevchannel.A2DNumberOfBits != desc.A2DNumberOfBits ||
                    prevchannel.A2DRecordSampleRate != desc.A2DRecordSampleRate ||
                    prevchannel.A2DSaturationBottom != desc.A2DSaturationBottom ||
                    prevchannel.A2DSaturationTop != desc.A2DSaturationTop ||
                    prevchannel.PhysicalMaximum != desc.PhysicalMaximum ||
                    prevchannel.PhysicalMinimum != desc.PhysicalMinimum ||
                    prevchannel.PhysicalScaleFactor != desc.PhysicalScaleFactor ||
                    prevchannel.PhysicalUnitsCode != desc.PhysicalUnitsCode)
                    throw new Exception("Invalid signal header format.");
            }
        }

        private void ValidateNumberOfECGChannels()
        {
            // Accepts exactly 3 or 8 ECG descriptors; any other count, including zero, throws.
            // Passing this check also guarantees that ValidatePresets finds at least one ECG
            // entry.
            if (NumberOfECGChannels != 3 && NumberOfECGChannels != 8)
                throw new Exception("Number of unipolar ECG channels should be either 3 (EK305x) or 8 (NH301x).");
        }

        private void CountNumberOfECGChannels()
        {
            NumberOfECGChannels = Section1Descriptors.Where(a => a.DescriptorType == Section1DescriptorType.ECG).Count();
        }

        /// <summary>
        /// Each of the three name codes must appear exactly once anywhere in the lookup table,
        /// whether the entry is ECG or not. A missing code and a duplicated code both throw. The 5-
        /// and 7-lead methods follow the same pattern with their own codes.
        /// </summary>
        private void Validate3LeadPresets()
        {
            var desc = SignalIDLookupTable;
            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.ThreeLead_CH1).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.ThreeLead_CH2).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.ThreeLead_CH3).Count() != 1)
                throw new Exception("Invalid number of signals.");
        }
        private void Validate5LeadPresets()
        {
            var desc = SignalIDLookupTable;
            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.FiveLead_CH1).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.FiveLead_CH2).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.FiveLead_CH3).Count() != 1)
                throw new Exception("Invalid number of signals.");
        }
        private void Validate7LeadPresets()
        {
            var desc = SignalIDLookupTable;
            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.SevenLead_CH1).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.SevenLead_CH2).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.SevenLead_CH3).Count() != 1)
                throw new Exception("Invalid number of signals.");
        }
        /// <summary>
        /// Requires each of these eight codes exactly once, which lines up with the 8-channel case
        /// of the count check.
        /// </summary>
        private void Validate12LeadPresets()
        {
            var desc = SignalIDLookupTable;
            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.LA_RA).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.LL_RA).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.V1_LA).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.V2_LL).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.V3_LL).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.V4_LA).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.V5_RA).Count() != 1)
                throw new Exception("Invalid number of signals.");

            if (desc.Where(e => e.SignalNameCode == SignalNameStringCode.V6_RA).Count() != 1)
                throw new Exception("Invalid number of signals.");
        }
        private void ValidatePresets()
        {
            var desc = SignalIDLookupTable;
            // The first ECG entry in table order picks the lead family. For example, if it is
            // V2_LL, the 12-lead check runs and demands LA_RA, LL_RA and V1_LA through V6_RA once
            // each. First() would throw if there were no ECG entries, but the earlier count check
            // rules that out.
            switch (desc.Where(e => e.DescriptorType == Section1DescriptorType.ECG).Select(e => e.SignalNameCode).First())
            {
                case SignalNameStringCode.ThreeLead_CH1:
                case SignalNameStringCode.ThreeLead_CH2:
                case SignalNameStringCode.ThreeLead_CH3:
                    Validate3LeadPresets();
                    break;
                case SignalNameStringCode.FiveLead_CH1:
                case SignalNameStringCode.FiveLead_CH2:
                case SignalNameStringCode.FiveLead_CH3:
                    Validate5LeadPresets();
                    break;
                case SignalNameStringCode.SevenLead_CH1:
                case SignalNameStringCode.SevenLead_CH2:
                case SignalNameStringCode.SevenLead_CH3:
                    Validate7LeadPresets();
                    break;
                case SignalNameStringCode.LA_RA:
                case SignalNameStringCode.LL_RA:
                case SignalNameStringCode.V1_LA:
                case SignalNameStringCode.V2_LL:
                case SignalNameStringCode.V3_LL:
                case SignalNameStringCode.V4_LA:
                case SignalNameStringCode.V5_RA:
                case SignalNameStringCode.V6_RA:
                    Validate12LeadPresets();
                    break;
                // A first ECG name code outside the four families throws, even when the channel
                // count was valid.
                default:
                    throw new Exception("Unknown channel names.");
            }
        }
        /// <summary>
        /// Should run once per instance. Counting, table building and all three checks depend on
        /// the list built by LoadDescriptors, and ValidatePresets relies on both the lookup table
        /// and the channel-count check that runs just before it.
        /// </summary>
        internal void Load()
        {
            SetNumberOfDescriptors();
            LoadDescriptors();
            CountNumberOfECGChannels();
            CompressSignalDescriptionList();
            ValidateSignalDescriptionConsistency();
            ValidateNumberOfECGChannels();
            ValidatePresets();
        }
    }
}
