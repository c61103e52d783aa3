/*
 * Builds the record's start DateTime from seven raw bytes of the header buffer. StartDateTime
 * keeps DateTime's default value until ParseStartDateTime is called.
 */
using System;

namespace VALLEVEX.IO.NR_Recorder.Record.Section0
{
    public class RecordStart
    {
        byte[] _dataBuffer;
        private int _realTimeClockBufIndex;
        private int _startTimeBufIndex;
        DateTime _StartDateTime;

        public DateTime StartDateTime
        {
            get { return _StartDateTime; }
            private set { _StartDateTime = value; }
        }

        /// <summary>
        /// The date (day, month, century, year) sits at bytes 149 to 152, right after the
        /// password, and the time (hour, minute, second) at 153 to 155.
        /// </summary>
        public RecordStart(byte[] dataBuffer)
        {
            _dataBuffer = dataBuffer;
            _realTimeClockBufIndex = 149;
            _startTimeBufIndex = 153;
        }
        /// <summary>
        /// Each byte is used as a plain binary number, and the year combines two bytes; for
        /// example, century 20 and year 7 give 20 * 100 + 7 = 2007. Out-of-range values such as
        /// month 0 or hour 24 make the DateTime constructor throw ArgumentOutOfRangeException, and
        /// the buffer must hold at least 156 bytes.
        /// </summary>
        internal void ParseStartDateTime()
        {
            byte[] dateByteArray = new byte[4], timeByteArray = new byte[3];
            Array.Copy(_dataBuffer, _realTimeClockBufIndex, dateByteArray, 0, dateByteArray.Length);
            Array.Copy(_dataBuffer, _startTimeBufIndex, timeByteArray, 0, timeByteArray.Length);
            StartDateTime = new DateTime(year: dateByteArray[2] * 100 + dateByteArray[3],
                                        month: dateByteArray[1],
                                        day: dateByteArray[0],
                                        hour: timeByteArray[0],
                                        minute: timeByteArray[1],
                                        second: timeByteArray[2]);
        }
    }
}
