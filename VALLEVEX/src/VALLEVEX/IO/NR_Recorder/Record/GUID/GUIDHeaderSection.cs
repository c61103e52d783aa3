/*
 * Works out which record section a buffer starts with. It compares the buffer's first 16 bytes
 * with each of the seven 16-byte rows in Lookups.LookupTable.Table. The index of the first row
 * that matches in full maps to Section0 through Section6, and SectionUnknown is returned when no
 * row matches.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.GUID
{
    public class GUIDHeaderSection
    {
        public RecordSectionType ReadSectionGUID(byte[] dataBuffer)
        {
            RecordSectionType retVal = RecordSectionType.SectionUnknown;
            int equalCount = 0;
            int outLoop = 0;
            int inLoop = 0;
            int pos = 0;

            // Rows are tried in order from 0 to 6, and the loop stops at the first row where all
            // 16 bytes agree, so outLoop then holds that row's index. dataBuffer must hold at
            // least 16 bytes, or the indexing throws.
            for (outLoop = 0; outLoop < 7; ++outLoop)
            {
                equalCount = 0;
                for (inLoop = 0; inLoop < 16; ++inLoop)
                {
                    if (Lookups.LookupTable.Table[outLoop, inLoop] == dataBuffer[inLoop])
                        ++equalCount;
                }

                if (equalCount == 16)
                    break;
            }

            // When nothing matches, equalCount holds the last row's count, so any count below 16
            // ends here; for example, 15 matching bytes against row 6 still returns
            // SectionUnknown.
            if (equalCount != 16)
                return retVal;

            pos = outLoop;
            switch (pos)
            {
                case 0:
                    retVal = RecordSectionType.Section0;
                    break;
                case 1:
                    retVal = RecordSectionType.Section1;
                    break;
                case 2:
                    retVal = RecordSectionType.Section2;
                    break;
                case 3:
                    retVal = RecordSectionType.Section3;
                    break;
                case 4:
                    retVal = RecordSectionType.Section4;
                    break;
                case 5:
                    retVal = RecordSectionType.Section5;
                    break;
                case 6:
                    retVal = RecordSectionType.Section6;
                    break;
                default:
                    retVal = RecordSectionType.SectionUnknown;
                    break;
            }
            return retVal;
        }
    }
}
