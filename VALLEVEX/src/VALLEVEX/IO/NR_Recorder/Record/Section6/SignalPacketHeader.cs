/*
 * Reads the fixed fields of one signal packet header from a byte buffer into properties. The
 * offset overload reads at a given position and reports where the next packet begins, so a caller
 * can walk packets one after another. The single-argument overload reads a header placed at index
 * 0 and rejects declared sizes under 21. A header size byte of 0 marks an allocation-table block
 * rather than a packet. Multi-byte fields are read with BitConverter in the machine's byte order.
 */
using System;
using System.Runtime.CompilerServices;

namespace VALLEVEX.IO.NR_Recorder.Record.Section6
{
	public class SignalPacketHeader
	{
		/// <summary>
		/// This is the byte position of the data-size field within the header: 1 (ID) + 1 (header
		/// size) + 2 (sample count) + 4 (packet number) + 4 (sample number) = 12.
		/// </summary>
		public const int SignalPacketDataSizeOffset = 12;

		public byte SignalID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public byte SignalPacketHeaderSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// Read from a 16-bit field, so the value lies between 0 and 65535.
		/// </summary>
		public int NumberOfSamplesInPacket
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public uint PacketNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public uint SampleNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public int SignalPacketDataSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public int VoiceRecordNumber
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public uint SignalPacketDataCRC32
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public byte SignalPacketPaddingDataSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// Holds the header bytes that follow the 21 fixed ones, up to SignalPacketHeaderSize.
		/// </summary>
		public byte[] ReservedBytes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// Set when the header size byte is 0; on that path no field after the size is read.
		/// </summary>
		public bool IsAllocationTableBlockMarker
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Parse(byte[] dataBuffer, int nextOffset, out int nextSignalPacketOffset)
		{
			int analyzeStartOffset, dataOffset, reservedBytesSize;

			// Kept so the number of header bytes consumed by the fixed fields can be measured
			// later.
			analyzeStartOffset = nextOffset;

			this.SignalID = dataBuffer[nextOffset];

			nextOffset++;

			this.SignalPacketHeaderSize = dataBuffer[nextOffset];

			nextOffset++;

			// A size of 0 ends packet parsing: the caller gets -1 instead of a next offset.
			// Properties other than SignalID, the header size and this flag keep their earlier
			// values.
			if (this.SignalPacketHeaderSize == 0)
			{
				this.IsAllocationTableBlockMarker = true;

				nextSignalPacketOffset = -1;

				return;
			}

			this.NumberOfSamplesInPacket = BitConverter.ToUInt16(dataBuffer, nextOffset);

			nextOffset += sizeof(UInt16);

			this.PacketNumber = BitConverter.ToUInt32(dataBuffer, nextOffset);

			nextOffset += sizeof(UInt32);

			this.SampleNumber = BitConverter.ToUInt32(dataBuffer, nextOffset);

			nextOffset += sizeof(UInt32);

			this.SignalPacketDataSize = BitConverter.ToUInt16(dataBuffer, nextOffset);

			nextOffset += sizeof(UInt16);

			this.VoiceRecordNumber = BitConverter.ToUInt16(dataBuffer, nextOffset);

			nextOffset += sizeof(UInt16);

			this.SignalPacketDataCRC32 = BitConverter.ToUInt32(dataBuffer, nextOffset);

			nextOffset += sizeof(UInt32);

			this.SignalPacketPaddingDataSize = dataBuffer[nextOffset];

			nextOffset++;

			// The fixed fields take 21 bytes here, so a header size of 24 leaves 3 reserved bytes.
			dataOffset = nextOffset - analyzeStartOffset;

			reservedBytesSize = this.SignalPacketHeaderSize - dataOffset;

			this.ReservedBytes = new byte[reservedBytesSize];

			Array.Copy(dataBuffer, nextOffset, this.ReservedBytes, 0, reservedBytesSize);

			// Skips the rest of the header, then the payload and its padding. A packet at 100 with
			// header size 24, data size 300 and padding 2 gives a next offset of 426.
			nextOffset += reservedBytesSize;

			nextOffset += this.SignalPacketDataSize;

			nextOffset += this.SignalPacketPaddingDataSize;

			nextSignalPacketOffset = nextOffset;

			this.IsAllocationTableBlockMarker = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Parse(byte[] dataBuffer)
		{
			int headerDataOffset, paddedBlockHeaderSize = 0;

			headerDataOffset = 0;

			this.SignalID = dataBuffer[headerDataOffset];
			headerDataOffset++;

			this.SignalPacketHeaderSize = dataBuffer[headerDataOffset];
			headerDataOffset++;

			if (this.SignalPacketHeaderSize == 0)
			{
				this.IsAllocationTableBlockMarker = true;
				return;
			}

			// Sizes 1 to 20 cannot hold the 21 bytes of fixed fields, so they are rejected with a
			// looked-up error message.
			if (this.SignalPacketHeaderSize < 21)
				throw new Exception((string)LookUpErrorMessage(52958));

			this.NumberOfSamplesInPacket = BitConverter.ToUInt16(dataBuffer, headerDataOffset);
			headerDataOffset += sizeof(UInt16);
			this.PacketNumber = BitConverter.ToUInt32(dataBuffer, headerDataOffset);
			headerDataOffset += sizeof(UInt32);

			this.SampleNumber = BitConverter.ToUInt32(dataBuffer, headerDataOffset);
			headerDataOffset += sizeof(UInt32);

			this.SignalPacketDataSize = BitConverter.ToUInt16(dataBuffer, headerDataOffset);
			headerDataOffset += sizeof(UInt16);
			this.VoiceRecordNumber = BitConverter.ToUInt16(dataBuffer, headerDataOffset);
			headerDataOffset += sizeof(UInt16);
			this.SignalPacketDataCRC32 = BitConverter.ToUInt32(dataBuffer, headerDataOffset);
			headerDataOffset += sizeof(UInt32);

			this.SignalPacketPaddingDataSize = dataBuffer[headerDataOffset];
			headerDataOffset++;
			// headerDataOffset is 21 here and counts from index 0, so it also serves as the
			// fixed-field length.
			paddedBlockHeaderSize = this.SignalPacketHeaderSize - headerDataOffset;

			this.ReservedBytes = new byte[paddedBlockHeaderSize];

			Array.Copy(dataBuffer, headerDataOffset, this.ReservedBytes, 0, paddedBlockHeaderSize);
			// No next-packet position is computed in this overload, and the payload and padding
			// are not read.
			this.IsAllocationTableBlockMarker = false;
		}

		/// <summary>
		/// Fetches the error text for a numeric id from Resources2.StringTable and returns it as an
		/// object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookUpErrorMessage(int resourceId)
		{
			return Resources2.StringTable.ubw(resourceId);
		}
	}
}
