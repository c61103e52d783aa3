/*
 * Reads a version made of four consecutive unsigned 32-bit fields from a record buffer and formats
 * it as major.minor.revision.build. A subclass picks where the fields start, through the offset
 * constructor or by setting the four offset fields itself. ParseVersionFields must run before
 * ToString shows anything but 0.0.0.0.
 */
#region

using System;

#endregion

namespace VALLEVEX.IO.NR_Recorder.Record.Section0.Versions
{
    public abstract class VersionBase
    {
        private readonly byte[] _data;
        protected int MajorOffset;
        protected int MinorOffset;
        protected int RevisionOffset;
        protected int BuildOffset;

        protected uint _major { get; private set; }
        protected uint _minor { get; private set; }
        protected uint _revision { get; private set; }
        protected uint _build { get; private set; }

        /// <summary>
        /// Leaves all four offsets at 0, so unless a subclass sets them, each field is read from
        /// byte 0.
        /// </summary>
        public VersionBase(byte[] dataBuffer)
        {
            _data = dataBuffer;
        }

        /// <summary>
        /// The four 32-bit fields follow one another from fieldsOffset.
        /// </summary>
        protected VersionBase(byte[] dataBuffer, int fieldsOffset)
            : this(dataBuffer)
        {
            MajorOffset = fieldsOffset;
            MinorOffset = fieldsOffset + 4;
            RevisionOffset = fieldsOffset + 8;
            BuildOffset = fieldsOffset + 12;
        }

        internal void ParseVersionFields()
        {
            _major = BitConverter.ToUInt32(_data, MajorOffset);
            _minor = BitConverter.ToUInt32(_data, MinorOffset);
            _revision = BitConverter.ToUInt32(_data, RevisionOffset);
            _build = BitConverter.ToUInt32(_data, BuildOffset);
        }
        public override string ToString()
        {
            return String.Format("{0:D}.{1:D}.{2:D}.{3:D}", _major, _minor, _revision, _build);
        }
    }

    
        public class FileFormatVersion : VersionBase
        {
            /// <summary>
            /// The version fields occupy bytes 20 to 35 of the buffer.
            /// </summary>
            public FileFormatVersion(byte[] dataBuffer)
                : base(dataBuffer, 20)
            {
            }
        }
}
