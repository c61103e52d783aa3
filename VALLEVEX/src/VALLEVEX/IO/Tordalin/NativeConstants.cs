/*
 * Integer constants mirroring a native ECG library: open flags, seek origins, error codes, codecs,
 * stream flags, encryption modes and beat or annotation type codes, plus a progress callback
 * delegate type.
 */
using System;

namespace VALLEVEX.IO.Tordalin
{
    public static class NativeConstants
    {
        /// <summary>
        /// Open mode values are distinct bits, so they combine with bitwise OR, for example READ,
        /// WRITE and CREAT together give 7; RECORD_DONOTINDEX is 128.
        /// </summary>
        public const int ECGLIB_READ = 1;
        public const int ECGLIB_WRITE = 2;
        public const int ECGLIB_CREAT = 4;
        public const int ECGLIB_RECORD_DONOTINDEX = 128;

        /// <summary>
        /// Seek origins start at 1, not 0.
        /// </summary>
        public const int ECGLIB_SEEK_SET = 1;
        public const int ECGLIB_SEEK_END = 2;
        public const int ECGLIB_SEEK_CUR = 3;

        /// <summary>
        /// ERROR_DONTCARE is -1, outside the 0 to 10 range of the error codes below.
        /// </summary>
        public const int ECGLIB_ERROR_DONTCARE = -1;

        public const int ECGLIB_CODEC_STOREONLY = 0;
        public const int ECGLIB_CODEC_ABSVS = 1;

        /// <summary>
        /// Stream flags are bits 1 and 2; both together give 3.
        /// </summary>
        public const int ECGLIB_FLAGS_SIGNALSTREAM = 1;
        public const int ECGLIB_FLAGS_ANNOTATIONSTREAM = 2;

        /// <summary>
        /// Error codes run from 0, ERROR_NONE, up to 10.
        /// </summary>
        public const int ECGLIB_ERROR_NONE = 0;
        public const int ECGLIB_ERROR_CANT_OPEN_FILE = 1;
        public const int ECGLIB_ERROR_CANT_REPAIR_RECORD = 2;
        public const int ECGLIB_ERROR_NOT_AN_ECGLIB_RECORD = 3;
        public const int ECGLIB_ERROR_CANT_READ_INDEX_INFO = 4;
        public const int ECGLIB_ERROR_CANT_OPEN_TEMP_INDEX_FILE = 5;
        public const int ECGLIB_ERROR_FORMAT_VERSION_TOO_HIGH = 6;
        public const int ECGLIB_ERROR_OPERATION_CANCELLED = 7;
        public const int ECGLIB_ERROR_WRONG_DECRYPTION_KEY = 8;
        public const int ECGLIB_ERROR_INVALID_KEY_STRING = 9;
        public const int ECGLIB_ERROR_KEY_TOO_LONG = 10;

        public const int ECGLIB_ENCRYPTIONMODE_NONE = 0;
        public const int ECGLIB_ENCRYPTIONMODE_TYPE1 = 1;

        /// <summary>
        /// Annotation type codes; the numbering skips 15 and 17, and two pairs share a value, WFON
        /// and PQ both 39, WFOFF and JPT both 40, so one switch statement cannot use both names of
        /// a pair as case labels.
        /// </summary>
        public const int ECGLIB_NOTQRS = 0;
        public const int ECGLIB_NORMAL = 1;
        public const int ECGLIB_LBBB = 2;
        public const int ECGLIB_RBBB = 3;
        public const int ECGLIB_ABERR = 4;
        public const int ECGLIB_PVC = 5;
        public const int ECGLIB_FUSION = 6;
        public const int ECGLIB_NPC = 7;
        public const int ECGLIB_APC = 8;
        public const int ECGLIB_SVPB = 9;
        public const int ECGLIB_VESC = 10;
        public const int ECGLIB_NESC = 11;
        public const int ECGLIB_PACE = 12;
        public const int ECGLIB_UNKNOWN = 13;
        public const int ECGLIB_NOISE = 14;
        public const int ECGLIB_ARFCT = 16;
        public const int ECGLIB_STCH = 18;
        public const int ECGLIB_TCH = 19;
        public const int ECGLIB_SYSTOLE = 20;
        public const int ECGLIB_DIASTOLE = 21;
        public const int ECGLIB_NOTE = 22;
        public const int ECGLIB_MEASURE = 23;
        public const int ECGLIB_PWAVE = 24;
        public const int ECGLIB_BBB = 25;
        public const int ECGLIB_PACESP = 26;
        public const int ECGLIB_TWAVE = 27;
        public const int ECGLIB_RHYTHM = 28;
        public const int ECGLIB_UWAVE = 29;
        public const int ECGLIB_LEARN = 30;
        public const int ECGLIB_FLWAV = 31;
        public const int ECGLIB_VFON = 32;
        public const int ECGLIB_VFOFF = 33;
        public const int ECGLIB_AESC = 34;
        public const int ECGLIB_SVESC = 35;
        public const int ECGLIB_LINK = 36;
        public const int ECGLIB_NAPC = 37;
        public const int ECGLIB_PFUS = 38;
        public const int ECGLIB_WFON = 39;
        public const int ECGLIB_PQ = 39;
        public const int ECGLIB_WFOFF = 40;
        public const int ECGLIB_JPT = 40;
        public const int ECGLIB_RONT = 41;
        public const int ECGLIB_PATIENT_EVENT = 50;
        public const int ECGLIB_COMPRESSION_INFO = 51;
        public const int ECGLIB_PACER_SPIKE = 52;
        public const int ECGLIB_PROFILESTRING = 53;
        public const int ECGLIB_CABLE_OUT = 54;
        public const int ECGLIB_CABLE_IN = 55;
        /// <summary>
        /// LAST_TYPE equals CABLE_IN, 55, the highest code listed.
        /// </summary>
        public const int ECGLIB_LAST_TYPE = 55;
    }

    /// <summary>
    /// Callback shape taking a context pointer and a percent as a byte, and returning a byte.
    /// </summary>
    public delegate byte ProgressCallbackDelegate(IntPtr Context, byte Percent);
}
