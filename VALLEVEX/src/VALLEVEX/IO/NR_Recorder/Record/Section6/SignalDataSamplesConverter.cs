/*
 * Turns raw section bytes into usable values. Event data is parsed by NR_Events and filtered into
 * lead-connection states, real-time-clock stamps or user-marked sample numbers. Waveform bytes are
 * unpacked into signed 12-bit samples. Each event method parses into its own NR_Events instance,
 * so calls share no state. Sample decoding runs from GetSamples through GetSampleXYZ or
 * GetSampleXZ into DecodeAmplitudeValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace VALLEVEX.IO.NR_Recorder.Record.Section6
{
	public class SignalDataSamplesConverter
	{
		/// <summary>
		/// Bit 11 is the sign bit of a 12-bit two's complement value; DecodeAmplitudeValue tests it
		/// to decide on sign extension.
		/// </summary>
		public const int FactorM = 0x800;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KeyValuePair<uint, bool>[] GetLeadConnectionStates(byte[] data)
		{
			NR_Events events = new NR_Events();

			events.Parse(data);

			// Keeps only lead-connection status changes and pairs each event's sample number with
			// its connected flag, in event order.
			return events.EventsSamplesArray
				.Where(a => this.IsCableEvent(a))
				.Select(a => new KeyValuePair<uint, bool>(a.SampleNumber, a.IsCableConnected))
				.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KeyValuePair<uint, DateTime>[] GetRealTimeClockSamples(byte[] data)
		{
			List<NR_Event> rtcEvents;

			NR_Events events = new NR_Events();

			events.Parse(data);

			// Filters to automatic real-time-clock events; each result pairs the event's sample
			// number with its RTCDateTime.
			rtcEvents = events.EventsSamplesArray
				.Where(a => a.EventsTypesCode == EventsTypesCodes.AutomaticDateTimeRealTimeClockEvent)
				.ToList();

			return rtcEvents
				.Select(a => new KeyValuePair<uint, DateTime>(a.SampleNumber, a.RTCDateTime))
				.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsCableEvent(NR_Event ritemEvent)
		{
			if (ritemEvent.EventsTypesCode == EventsTypesCodes.AutomaticLeadConnectionStatusChange)
				return true;

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal uint[] GetUserEventSampleNumbers(byte[] data)
		{
			uint[] userMarkedEventsSamples;

			NR_Events events = new NR_Events();
			events.Parse(data);

			// Any of the eight user-generated event codes counts as a user mark, and only the
			// sample numbers are kept.
			userMarkedEventsSamples = events.EventsSamplesArray
				.Where(a => this.IsUserMarkedEvent(a))
				.Select(a => a.SampleNumber)
				.ToArray();

			return userMarkedEventsSamples;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsUserMarkedEvent(NR_Event ritemEvent)
		{
			if (ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedDizzy ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedChestPressure ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedPalpitations ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedRapidHR ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedGeneral ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedChestPain ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedShortOfBreath ||
				ritemEvent.EventsTypesCode == EventsTypesCodes.UserGeneratedSkippedBeat)
			{
				return true;
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal uint[] ParseUInt32Values(byte[] data)
		{
			uint[] uints;
			int dataOffset, resultDataOffset;

			dataOffset = 0;
			resultDataOffset = 0;

			// Integer division drops a trailing partial word: a 10-byte buffer yields 2 values,
			// and its last 2 bytes are ignored.
			uints = new uint[data.Length / sizeof(uint)];

			while (dataOffset + sizeof(uint) <= data.Length)
			{
				// BitConverter reads the four bytes in the machine's byte order.
				uints[resultDataOffset] = BitConverter.ToUInt32(data, dataOffset);

				resultDataOffset++;
				dataOffset += sizeof(uint);
			}

			return uints;
		}

		/// <summary>
		/// Unpacks count 12-bit samples, two from each 3 bytes, as signed values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal short[] GetSamples(byte[] dataBuffer, int count)
		{
			short[] samples = new short[count];

			// Each pair of samples shares 3 bytes, so offset steps by 3 while i steps by 2. The
			// buffer needs 3 bytes for every started pair, even when count is odd. A count of 0
			// gives an empty array.
			for (int i = 0, offset = 0; i < count; i += 2, offset += 3)
			{
				samples[i] = DecodeAmplitudeValue(GetSampleXYZ(dataBuffer, offset));

				// With an odd count, the final pair has no second sample to store.
				if (i + 1 < count)
					samples[i + 1] = DecodeAmplitudeValue(GetSampleXZ(dataBuffer, offset));
			}

			return samples;
		}

		//decode a 2 byte waveform point to 12-bit two's compliment
		[MethodImpl(MethodImplOptions.NoInlining)]
		private short DecodeAmplitudeValue(short amplitude)
		{
			bool f00000800IsSet;

			f00000800IsSet = (amplitude & FactorM) > 0;

			// Keeps the 12 data bits and, with the sign bit set, fills the top four bits with
			// ones, so 0xA78 (2680) becomes -1416. Results span -2048 to 2047.
			amplitude &= 0x0fff;

			if (f00000800IsSet)
			{
				amplitude |= unchecked((short)0xf000);
			}

			return amplitude;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private short GetSampleXYZ(byte[] dataBuffer, int dataBufferOffset)
		{
			byte highByte1;
			byte lowByte1;

			short sample;

			lowByte1 = dataBuffer[dataBufferOffset];
			// For the first sample, byte 0 gives the low eight bits and the low nibble of byte 2
			// gives the top four. For example, the hex bytes 34 78 A5 give 0x534.
			highByte1 = dataBuffer[dataBufferOffset + 2];

			sample = (short)(((highByte1 << 8) & 0x0f00) + lowByte1);

			return sample;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private short GetSampleXZ(byte[] dataBuffer, int dataBufferOffset)
		{
			byte highByte1, lowByte1;
			short sample = 0;

			lowByte1 = dataBuffer[dataBufferOffset + 1];
			highByte1 = dataBuffer[dataBufferOffset + 2];

			// For the second sample, byte 1 gives the low eight bits, and the high nibble of byte
			// 2, moved into place by the shift of 4, gives the top four; the same bytes give
			// 0xA78.
			sample = (short)(((highByte1 << 4) & 0x0f00) + lowByte1);

			return sample;
		}
	}
}
