/*
 * Keeps the record header bytes given to its constructor; its one internal method does no work
 * with them.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section4
{
    public class Section4Manager
    {
        private byte[] recordHeaderData;

        /// <summary>
        /// Constructor
        /// </summary>
        public Section4Manager(byte[] recordHeaderData)
        {
            this.recordHeaderData = recordHeaderData;
        }

        internal void DoNothing()
        {
        }
    }
}
