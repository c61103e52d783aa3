/*
 * Converts between a one-byte index and one of six Windows code pages; for those six values the
 * two GetCodePage overloads undo each other.
 */
using System.Text;

namespace VALLEVEX.IO.NR_Recorder
{
    public class NR_CodePage
    {
        public Encoding GetCodePage(byte[] decriptedInfo)
        {
            // Only byte 0 is read, and an empty array throws; for example, 2 selects code page
            // 1250.
            byte byPatientInfo_CodePageCountry = decriptedInfo[0];
            Encoding cp;
            switch (byPatientInfo_CodePageCountry)
            {
                case 0:
                    cp = Encoding.GetEncoding(1252);
                    break;
                case 1:
                    cp = Encoding.GetEncoding(1251);
                    break;
                case 2:
                    cp = Encoding.GetEncoding(1250);
                    break;
                case 3:
                    cp = Encoding.GetEncoding(1255);
                    break;
                case 4:
                    cp = Encoding.GetEncoding(1254);
                    break;
                case 5:
                    cp = Encoding.GetEncoding(1253);
                    break;
                // Any byte above 5 yields null, so callers must check the result before decoding
                // text.
                default:
                    cp = null;
                    break;
            }
            return cp;
        }

        public byte GetCodePage(int encoding)
        {
            byte codePage = 0;
            // An unlisted code page leaves codePage at 0, so 65001 is stored as 0 and read back as
            // 1252.
            switch (encoding)
            { 
              case 1252:
                  codePage = 0;
                  break;
              case 1251:
                  codePage = 1;
                  break;
              case 1250:
                  codePage = 2;
                  break;
              case 1255:
                  codePage = 3;
                  break;
              case 1254:
                  codePage = 4;
                  break;
              case 1253:
                  codePage = 5;
                  break;            
            }
            return codePage;
        }
    }
}
