/*
 * Estimates the largest size, in megabytes, that a recording can reach for a given length and
 * channel mix. The constructor stores the duration and the channel count for each data kind.
 * CalculateTotalMaximumSizeOfRecordInMegabytes is the only public entry point, and each private
 * helper recomputes its value from those fields on every call, so nothing is cached and no call
 * order matters after construction. Each data kind (ECG, ten-bit, twelve-bit, event, ten-hertz,
 * burst) is sized as a block count times a block size. The block size comes from sharing one
 * 65536-byte page among all channels, with two buffers each, and every block gives up a 32-byte
 * header. An index of one 16-byte record per block is added to the total.
 */
using System;
using System.Runtime.CompilerServices;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
	/// <summary>
	/// All inputs are doubles and none are validated. Channel counts are compared with &gt; 0.0 to
	/// switch whole kinds on or off, and fractional values pass through the arithmetic unchanged.
	/// </summary>
	public class RecordSizeMathematics
	{
		/// <summary>
		/// Length of the recording in days. RecordDurationInSeconds converts it to seconds, and
		/// burst sizing multiplies it by 96 segments per day.
		/// </summary>
		private double recordDurationInDays_;

		/// <summary>
		/// Scales the ECG block count and also decides whether twelve-bit channels count at all
		/// (see TwelveBitChannelCount).
		/// </summary>
		private double ecgChannelCount_;

		/// <summary>
		/// Nominal ECG rate in samples per second; EcgEffectiveSamplingFrequency raises it by 0.5%
		/// before use.
		/// </summary>
		private double ecgSamplingFrequency_;

		/// <summary>
		/// Bits per ECG sample, divided by 8, so a value that is not a multiple of 8 gives
		/// fractional bytes per sample.
		/// </summary>
		private double ecgSampleBits_;

		private double tenBitChannelCount_;

		/// <summary>
		/// Treated as zero whenever the ECG channel count is 8 or more.
		/// </summary>
		private double twelveBitChannelCount_;

		/// <summary>
		/// Enters the arithmetic inside BurstBytesPerSample rather than as a block multiplier, so
		/// all burst channels share one sequence of blocks.
		/// </summary>
		private double burstChannelCount_;

		/// <summary>
		/// Event sizing only tests this for being positive, but TotalChannelCount adds it in full,
		/// so extra event channels shrink every block without adding event blocks.
		/// </summary>
		private double eventChannelCount_;

		private double tenHertzChannelCount_;

		/// <summary>
		/// Stores the inputs as given; all sizes are derived from these fields when the total is
		/// requested.
		/// </summary>
		public RecordSizeMathematics(double recordDurationInDays, double ecgChannelCount, double ecgSamplingFrequency, double ecgSampleBits, double tenBitChannelCount, double twelveBitChannelCount, double burstChannelCount, double eventChannelCount, double tenHertzChannelCount)
		{
			recordDurationInDays_ = recordDurationInDays;
			ecgChannelCount_ = ecgChannelCount;
			ecgSamplingFrequency_ = ecgSamplingFrequency;
			ecgSampleBits_ = ecgSampleBits;
			tenBitChannelCount_ = tenBitChannelCount;
			twelveBitChannelCount_ = twelveBitChannelCount;
			burstChannelCount_ = burstChannelCount;
			eventChannelCount_ = eventChannelCount;
			tenHertzChannelCount_ = tenHertzChannelCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public double CalculateTotalMaximumSizeOfRecordInMegabytes()
		{
			double result = 0.0;
			// Adds the bytes of every data kind plus the index, then divides by 2^20. Example: 1
			// day with 3 ECG channels at 200 Hz and 16 bits gives a 10920-byte block and
			// ceil(34,732,800 / 10888) = 3191 blocks per channel. The 9573 blocks hold 104,537,160
			// bytes, plus 9573 × 16 = 153,168 index bytes, about 99.84 MB.
			result = (EcgSizeInBytes() + TenBitSizeInBytes() + TwelveBitSizeInBytes() + EventSizeInBytes() + TenHertzSizeInBytes() + BurstSizeInBytes() + IndexSizeInBytes()) / 1048576.0;
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetRecordDurationInDays()
		{
			return recordDurationInDays_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetEcgChannelCount()
		{
			return ecgChannelCount_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetEcgSamplingFrequency()
		{
			return ecgSamplingFrequency_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetEcgSampleBits()
		{
			return ecgSampleBits_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetTenBitChannelCount()
		{
			return tenBitChannelCount_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetTwelveBitChannelCount()
		{
			return twelveBitChannelCount_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetBurstChannelCount()
		{
			return burstChannelCount_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetEventChannelCount()
		{
			return eventChannelCount_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double GetTenHertzChannelCount()
		{
			return tenHertzChannelCount_;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgSizeInBytes()
		{
			// EcgBlockCount already covers every ECG channel, so this is the total ECG byte count;
			// with no ECG channels the block size is 0 and so is the product.
			return EcgBlockCount() * EcgBlockSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitSizeInBytes()
		{
			return TenBitBlockCount() * TenBitBlockSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitSizeInBytes()
		{
			return TwelveBitBlockCount() * TwelveBitBlockSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventSizeInBytes()
		{
			// With no event channels both EventBlockCount and EventBlockSize already return 0, so
			// this branch only short-circuits that case.
			if (EventChannelCount() > 0.0)
			{
				return EventBlockCount() * EventBlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzSizeInBytes()
		{
			return TenHertzBlockCount() * TenHertzBlockSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstSizeInBytes()
		{
			return BurstBlockCount() * BurstBlockSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexSizeInBytes()
		{
			// One index record is counted per block of every kind.
			return IndexRecordCount() * IndexRecordSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexRecordSize()
		{
			// 4 + 4 + 4 + 1 + 3 gives 16 bytes per index record.
			return IndexField1Size() + IndexField2Size() + IndexField3Size() + IndexField4Size() + IndexField5Size();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexField1Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexField2Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexField3Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexField4Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexField5Size()
		{
			return 3.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexRecordCount()
		{
			double num = 0.0;
			// IndexRecordsEnabled returns the constant 1, so this branch is always taken and the
			// index is always sized.
			if (IndexRecordsEnabled() > 0.0)
			{
				// The burst block count can be fractional when the duration in days is fractional,
				// because burst segments are not rounded; the ceiling below turns the sum into a
				// whole record count.
				num = EcgBlockCount() + TenBitBlockCount() + TwelveBitBlockCount() + EventBlockCount() + TenHertzBlockCount() + BurstBlockCount();
			}
			return Math.Ceiling(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double IndexRecordsEnabled()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventBlockCount()
		{
			double num = 0.0;
			// Event blocks do not scale with the event channel count; only its being positive
			// matters.
			if (EventChannelCount() > 0.0)
			{
				// Example: a 1-day record has 864,000 event periods. With a 5460-byte block, (5460
				// - 32) / 7 ≈ 775.43 entries fit per block, so 864,000 / 775.43 ≈ 1114.2, rounded
				// up to 1115 blocks.
				num = EventPeriodCount() / EventEntriesPerBlock();
			}
			return RoundUpUnits(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventEntriesPerBlock()
		{
			// The quotient is not floored, so per-block capacity can be fractional (775.43 for a
			// 5460-byte block); rounding happens only on the final block count.
			return (EventBlockSize() - EventBlockHeaderSize()) / EventEntrySize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventBlockHeaderSize()
		{
			// The ten fields sum to 32. Dividing by 4 and multiplying by 4 gives back 32, and the
			// ceiling leaves it unchanged, so the event header matches the 32-byte headers of the
			// other kinds.
			double num = (EventHeaderField1Size() + EventHeaderField2Size() + EventHeaderField3Size() + EventHeaderField4Size() + EventHeaderField5Size() + EventHeaderField6Size() + EventHeaderField7Size() + EventHeaderField8Size() + EventHeaderField9Size() + EventHeaderField10Size()) / 4.0 * 4.0;
			return Math.Ceiling(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField1Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField3Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField4Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField5Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField6Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField7Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField8Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField9Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventHeaderField10Size()
		{
			return 11.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventEntrySize()
		{
			// 2 + 1 + 4 + 0 gives 7 bytes per event entry.
			return EventEntryField1Size() + EventEntryField2Size() + EventEntryField3Size() + EventEntryField4Size();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventEntryField1Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventEntryField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventEntryField3Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventEntryField4Size()
		{
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventBlockSize()
		{
			// Gated like the other block sizes, so BlockSize is only evaluated while at least one
			// channel exists.
			if (EventChannelCount() > 0.0)
			{
				return BlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventPeriodCount()
		{
			// Dividing the record seconds by 0.1 s gives ten periods per second, or 864,000 for
			// one day.
			return RecordDurationInSeconds() / EventPeriodInSeconds();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventPeriodInSeconds()
		{
			return EventPeriodInMilliseconds() / 1000.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventPeriodInMilliseconds()
		{
			return 100.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzBlockCount()
		{
			// Blocks per channel times the ten-hertz channel count; with no such channels the data
			// size is 0 and the product is 0.
			return TenHertzBlocksPerChannel() * TenHertzChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzBlocksPerChannel()
		{
			// Rejects any layout that needs more than 2^32 blocks per channel, throwing an
			// exception with the message from LookupMessage(4098). The quotient is then recomputed
			// and rounded up.
			if (TenHertzDataSizePerChannel() / (TenHertzBlockSize() - TenHertzBlockHeaderSize()) > Math.Pow(2.0, 32.0))
			{
				throw new Exception((string)LookupMessage(4098));
			}
			double number = TenHertzDataSizePerChannel() / (TenHertzBlockSize() - TenHertzBlockHeaderSize());
			// Example: 1 day at 10 Hz and 4 bytes per sample is 3,456,000 bytes. With a 16384-byte
			// block, 3,456,000 / 16352 ≈ 211.35, so 212 blocks per channel.
			return RoundUpUnits(number);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzBlockSize()
		{
			// Returns 0 without channels, which keeps BlockSize from being reached when no channel
			// shares the page.
			if (TenHertzChannelCount() > 0.0)
			{
				return BlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzDataSizePerChannel()
		{
			if (TenHertzChannelCount() > 0.0)
			{
				// Bytes per sample × 10 samples per second × record seconds, so a 1-day record
				// stores 864,000 samples per channel.
				return TenHertzBytesPerSample() * TenHertzSamplingFrequency() * RecordDurationInSeconds();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzSamplingFrequency()
		{
			return 10.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzBytesPerSample()
		{
			return TenHertzSampleBits() / 8.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzSampleBits()
		{
			// A 4-byte value plus 0 bytes of flags, times 8, is 32 bits; TenHertzBytesPerSample
			// divides this back to 4 bytes.
			return (TenHertzSampleValueSize() + TenHertzSampleFlagsSize()) * 8.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzSampleFlagsSize()
		{
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzSampleValueSize()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzBlockHeaderSize()
		{
			// The ten fields sum to 32 bytes. Dividing by 4, rounding up and multiplying by 4 pads
			// the sum to a 4-byte multiple, which leaves 32.
			return RoundUpUnits((TenHertzHeaderField1Size() + TenHertzHeaderField2Size() + TenHertzHeaderField3Size() + TenHertzHeaderField4Size() + TenHertzHeaderField5Size() + TenHertzHeaderField6Size() + TenHertzHeaderField7Size() + TenHertzHeaderField8Size() + TenHertzHeaderField9Size() + TenHertzHeaderField10Size()) / 4.0) * 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField1Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField3Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField4Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField5Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField6Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField7Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField8Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField9Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzHeaderField10Size()
		{
			return 11.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBlockCount()
		{
			// Burst data is sized per segment, not per channel: whole blocks per segment times the
			// number of segments in the record.
			return BurstBlocksPerSegment() * BurstSegmentCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstSegmentCount()
		{
			// 96 segments per day, not rounded, so a fractional day count gives a fractional
			// segment count.
			return BurstSegmentsPerDay() * GetRecordDurationInDays();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstSegmentsPerDay()
		{
			return 96.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBlocksPerSegment()
		{
			// Rounds up within each segment, so a partial block is counted once per segment.
			// Example: one burst channel stores 16000 × 0.5 × 10 = 80,000 bytes per segment; with
			// a 16384-byte block (16,352-byte payload) that is 4.89, rounded up to 5 blocks.
			return RoundUpUnits(BurstDataSizePerSegment() / (BurstBlockSize() - BurstBlockHeaderSize()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBlockSize()
		{
			if (BurstChannelCount() > 0.0)
			{
				return BlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBlockHeaderSize()
		{
			// Same 32-byte padded header as the other kinds.
			return RoundUpUnits((BurstHeaderField1Size() + BurstHeaderField2Size() + BurstHeaderField3Size() + BurstHeaderField4Size() + BurstHeaderField5Size() + BurstHeaderField6Size() + BurstHeaderField7Size() + BurstHeaderField8Size() + BurstHeaderField9Size() + BurstHeaderField10Size()) / 4.0) * 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField1Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField3Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField4Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField5Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField6Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField7Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField8Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField9Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstHeaderField10Size()
		{
			return 11.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstDataSizePerSegment()
		{
			if (BurstChannelCount() > 0.0)
			{
				// Bytes per second already covers all burst channels, and each segment lasts 10
				// seconds.
				return BurstBytesPerSecond() * BurstDurationInSeconds();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstDurationInSeconds()
		{
			return 10.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBytesPerSecond()
		{
			return BurstSamplingFrequency() * BurstBytesPerSample();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBytesPerSample()
		{
			// The channel count enters here, so the burst data of all channels is packed into the
			// same blocks.
			return BurstChannelCount() * BurstBytesPerChannelSample();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstBytesPerChannelSample()
		{
			// 4 bits per sample gives half a byte per channel sample.
			return BurstSampleBits() / 8.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstSampleBits()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstSamplingFrequency()
		{
			return 16000.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitBlockCount()
		{
			// Zero when there are no twelve-bit channels or when 8 or more ECG channels mask them
			// out.
			return TwelveBitBlocksPerChannel() * TwelveBitChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitBlocksPerChannel()
		{
			// Same 2^32 limit and exception as the other per-channel block counts.
			if (TwelveBitDataSizePerChannel() / (TwelveBitBlockSize() - TwelveBitBlockHeaderSize()) > Math.Pow(2.0, 32.0))
			{
				throw new Exception((string)LookupMessage(4098));
			}
			double num = TwelveBitDataSizePerChannel() / (TwelveBitBlockSize() - TwelveBitBlockHeaderSize());
			// Example: 6,480,000 bytes per channel over a 16352-byte payload is about 396.3,
			// rounded up to 397 blocks.
			return RoundUpUnits(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitBlockSize()
		{
			if (TwelveBitChannelCount() > 0.0)
			{
				// TwelveBitRawBlockSize returns the shared BlockSize, so twelve-bit blocks are the
				// same size as every other kind's.
				return TwelveBitRawBlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitRawBlockSize()
		{
			return BlockSize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitBlockHeaderSize()
		{
			// Same 32-byte padded header as the other kinds.
			return RoundUpUnits((TwelveBitHeaderField1Size() + TwelveBitHeaderField2Size() + TwelveBitHeaderField3Size() + TwelveBitHeaderField4Size() + TwelveBitHeaderField5Size() + TwelveBitHeaderField6Size() + TwelveBitHeaderField7Size() + TwelveBitHeaderField8Size() + TwelveBitHeaderField9Size() + TwelveBitHeaderField10Size()) / 4.0) * 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField1Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField3Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField4Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField5Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField6Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField7Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField8Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField9Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitHeaderField10Size()
		{
			return 11.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitDataSizePerChannel()
		{
			if (TwelveBitChannelCount() > 0.0)
			{
				// Example: 1 day at 50 Hz and 12 bits (1.5 bytes) is 6,480,000 bytes per channel.
				return TwelveBitBytesPerSample() * TwelveBitSamplingFrequency() * RecordDurationInSeconds();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitSamplingFrequency()
		{
			return 50.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitBytesPerSample()
		{
			return TwelveBitSampleBits() / 8.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitSampleBits()
		{
			return 12.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitBlockCount()
		{
			// Blocks per channel times the ten-bit channel count.
			return TenBitBlocksPerChannel() * TenBitChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitBlocksPerChannel()
		{
			if (TenBitDataSizePerChannel() / (TenBitBlockSize() - TenBitBlockHeaderSize()) > Math.Pow(2.0, 32.0))
			{
				// Same 2^32 limit as the other kinds; the message comes from the string table
				// entry 4098 without going through LookupMessage.
				throw new Exception(Resources2.StringTable.ubw(4098));
			}
			double num = TenBitDataSizePerChannel() / (TenBitBlockSize() - TenBitBlockHeaderSize());
			// Math.Ceiling is what RoundUpUnits calls, so the rounding matches the other kinds.
			return Math.Ceiling(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitBlockHeaderSize()
		{
			// Same 32-byte padded header as the other kinds.
			return RoundUpUnits((TenBitHeaderField1Size() + TenBitHeaderField2Size() + TenBitHeaderField3Size() + TenBitHeaderField4Size() + TenBitHeaderField5Size() + TenBitHeaderField6Size() + TenBitHeaderField7Size() + TenBitHeaderField8Size() + TenBitHeaderField9Size() + TenBitHeaderField10Size()) / 4.0) * 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField1Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField3Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField4Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField5Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField6Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField7Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField8Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField9Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitHeaderField10Size()
		{
			return 11.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitBlockSize()
		{
			if (TenBitChannelCount() > 0.0)
			{
				return BlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitDataSizePerChannel()
		{
			if (TenBitChannelCount() > 0.0)
			{
				// Example: 1 day at 50 Hz and 10 bits (1.25 bytes) is 5,400,000 bytes per channel.
				return TenBitBytesPerSample() * TenBitSamplingFrequency() * RecordDurationInSeconds();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitSamplingFrequency()
		{
			return 50.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitBytesPerSample()
		{
			return TenBitSampleBits() / 8.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitSampleBits()
		{
			return 10.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgBlockCount()
		{
			// Blocks per channel times the ECG channel count; a zero count zeroes the product even
			// though the ECG data size itself is not gated.
			return EcgBlocksPerChannel() * EcgChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgBlocksPerChannel()
		{
			// RaiseToPower(2, 32) is the same 4,294,967,296-block limit used for the other kinds.
			if (EcgDataSizePerChannel() / (EcgBlockSize() - EcgBlockHeaderSize()) > RaiseToPower(2.0, 32.0))
			{
				throw new Exception((string)LookupMessage(4098));
			}
			double num = EcgDataSizePerChannel() / (EcgBlockSize() - EcgBlockHeaderSize());
			// Example: 34,732,800 bytes over a 10888-byte payload is about 3190.007, so partial
			// blocks still round up to 3191.
			return RoundUpUnits(num);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgBlockHeaderSize()
		{
			// Same 32-byte padded header as the other kinds.
			return RoundUpUnits((EcgHeaderField1Size() + EcgHeaderField2Size() + EcgHeaderField3Size() + EcgHeaderField4Size() + EcgHeaderField5Size() + EcgHeaderField6Size() + EcgHeaderField7Size() + EcgHeaderField8Size() + EcgHeaderField9Size() + EcgHeaderField10Size()) / 4.0) * 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField1Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField2Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField3Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField4Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField5Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField6Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField7Size()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField8Size()
		{
			return 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField9Size()
		{
			return 1.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgHeaderField10Size()
		{
			return 11.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgBlockSize()
		{
			if (EcgChannelCount() > 0.0)
			{
				return BlockSize();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BlockSize()
		{
			// Splits the page among all channels and their two buffers, rounds to the nearest
			// byte, then floors to a multiple of 4. Example: 6 channels give 65536 / 6 / 2 ≈
			// 5461.33, rounded to 5461, then 1365.25 floored to 1365, times 4 = 5460 bytes. Every
			// caller reaches this through a gate that requires its own channel count to be
			// positive, so the channel total here is never zero.
			return RoundDown(RoundToDigits(MemoryPerChannel() / BuffersPerChannel(), 0) / 4.0) * 4.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BuffersPerChannel()
		{
			return 2.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double MemoryPerChannel()
		{
			// Each channel's share shrinks whenever any kind gains a channel, including event
			// channels.
			return MemoryPageSize() / TotalChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TotalChannelCount()
		{
			// Goes through the wrapper methods, so twelve-bit channels drop out of the page split
			// when there are 8 or more ECG channels.
			return EcgChannelCount() + TenBitChannelCount() + TwelveBitChannelCount() + EventChannelCount() + TenHertzChannelCount() + BurstChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double BurstChannelCount()
		{
			return GetBurstChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenHertzChannelCount()
		{
			return GetTenHertzChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EventChannelCount()
		{
			return GetEventChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwelveBitChannelCount()
		{
			// With 8 or more ECG channels the twelve-bit count becomes 0, which removes twelve-bit
			// data and its index records and leaves those channels out of the page split.
			if (EcgChannelCount() < 8.0)
			{
				return GetTwelveBitChannelCount();
			}
			return 0.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TenBitChannelCount()
		{
			return GetTenBitChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgChannelCount()
		{
			return GetEcgChannelCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double MemoryPageSize()
		{
			return 65536.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgDataSizePerChannel()
		{
			// Not gated by the channel count. With no ECG channels this is still positive, the
			// per-channel quotient becomes negative over a 0 - 32 payload, and the zero count in
			// EcgBlockCount cancels it.
			return EcgBytesPerSample() * EcgEffectiveSamplingFrequency() * RecordDurationInSeconds();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double RecordDurationInSeconds()
		{
			// Days times 86,400 seconds per day.
			return GetRecordDurationInDays() * 24.0 * 60.0 * 60.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgEffectiveSamplingFrequency()
		{
			// Sizes ECG at 0.5% above the nominal rate; for example, 200 Hz becomes 201 samples
			// per second.
			return GetEcgSamplingFrequency() * 1.005;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgBytesPerSample()
		{
			return EcgSampleBits() / 8.0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private double EcgSampleBits()
		{
			return GetEcgSampleBits();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double RoundUpUnits(double x)
		{
			// Math.Ceiling, so any fractional block or record count becomes the next whole number.
			return Math.Ceiling(x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupMessage(int id)
		{
			// Returns the looked-up entry as object; the callers cast it to string for the
			// exception message.
			return Resources2.StringTable.ubw(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double RaiseToPower(double value, double exp)
		{
			return Math.Pow(value, exp);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double RoundToDigits(double value, int digits)
		{
			// Math.Round with its default midpoint mode, which rounds halves to the even
			// neighbour; BlockSize uses 0 digits.
			return Math.Round(value, digits);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double RoundDown(double x)
		{
			// Math.Floor, which BlockSize uses so the block never exceeds its exact share of the
			// page.
			return Math.Floor(x);
		}
	}
}
