/*
 * Holds beats in sample order, answers range and nearest-beat queries with binary searches, and
 * keeps each beat's derived fields consistent as beats are added or deleted. Every insertion or
 * removal is followed by InitBeat on the touched neighbours, in increasing index order, because
 * each beat's start depends on the previous beat's start and length. Range limits and the minimum
 * gap between beats come from FileData, which must be set up first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Data.Collections
{
	[Serializable]
	public class BeatCollection : List<Beat>, ICloneable
	{
		public BeatCollection() : base() { }
		public BeatCollection(int capacity) : base(capacity) { }

		public List<Beat> GetBeatsInRange(long startSample, long endSample)
		{
            int firsBeatIndex = -1, lastBeatIndex = -1;
			return GetBeatsInRange(startSample, endSample, out firsBeatIndex, out lastBeatIndex);
		}

		/// <summary>
		/// Returns a new list of the beats whose positions fall in startSample..endSample, after
		/// clamping endSample to the last channel sample. The outs give the slice bounds, or stay
		/// -1 when FileData is uninitialized, the start is negative or no beat is in range.
		/// </summary>
		public List<Beat> GetBeatsInRange(long startSample, long endSample, out int firsBeatIndex, out int lastBeatIndex)
		{
			firsBeatIndex = lastBeatIndex = -1;
			endSample = Math.Min(FileData.ChannelLength - 1, endSample);

			if (FileData.IsInitialized && startSample >= 0 && endSample < FileData.ChannelLength)
			{
				firsBeatIndex = this.FindFirsBeatIndexForRange(startSample, endSample);

				if (firsBeatIndex > -1)
				{
					lastBeatIndex = this.FindLastBeatIndexForRange(startSample, endSample);
                    int lenght = lastBeatIndex - firsBeatIndex + 1;
					return this.GetRange(firsBeatIndex, lenght);
				}
			}
			return new List<Beat>(0);
		}

		public int FindFirsBeatIndexForRange(long startSample, long endSample)
		{
			int firsBeatIndex;

			if (endSample - startSample > -1)
				firsBeatIndex = this.BinarySearch(new Beat(startSample), new BeatStartComparer());
			else
				return -1;

			if (firsBeatIndex >= 0)
				return firsBeatIndex;

			// On a miss, the complement is the first beat past startSample, which is in range only
			// if it exists and does not pass endSample.
			firsBeatIndex = ~firsBeatIndex;

			if (firsBeatIndex == this.Count || this[firsBeatIndex].refSample > endSample)
				return -1;

            return firsBeatIndex;
		}

		public int FindLastBeatIndexForRange(long startSample, long endSample)
		{
			int lastBeatIndex;

			if (endSample - startSample > -1)
				lastBeatIndex = this.BinarySearch(new Beat(endSample), new BeatStartComparer());
			else
				return -1;

			if (lastBeatIndex >= 0)
				return lastBeatIndex;

			// On a miss, one before the complement is the last beat preceding endSample; -1 when
			// none precedes it or it lies before startSample.
			lastBeatIndex = ~lastBeatIndex - 1;

            if (lastBeatIndex < 0 || this[lastBeatIndex].refSample < startSample)
                return -1;

            return lastBeatIndex;
		}

        public int IndexOf(long sample)
        {
            int result = this.BinarySearch(new Beat(sample));
            // Uses Beat's default ordering; a miss maps to the preceding beat, and a sample before
            // the first beat, or an empty list, gives 0 rather than -1.
            result = result < 0 ? ~result - 1 : result;

            if (result >= 0)
                return result;
            else
                return 0;
        }

        public int IndexOf(long sample, IComparer<Beat> comparer)
        {
            return this.IndexOf(new Beat(sample), comparer);
        }

		/// <summary>
		/// The index of the first beat at or after the sample (Count when there is none).
		/// </summary>
		public int BeatPositionIndex(long sample)
		{
			int index = this.BinarySearch(new Beat(sample), new BeatStartComparer());
			return index < 0 ? ~index : index;
		}

		/// <summary>
		/// The index of the beat nearest to the sample; -1 for an empty list.
		/// </summary>
		public int BinarySearchNearestIndex(long sample)
		{
			if (this.Count == 0)
				return -1;
			int index = BeatPositionIndex(sample);
			if (index == this.Count)
				return index - 1;
			// Ties go to the earlier beat because of the <= comparison.
			if (index > 0 && sample - this[index - 1].refSample <= this[index].refSample - sample)
				return index - 1;
			return index;
		}

		/// <summary>
		/// Returns the beat at or before the position, or -1 before the first beat; AddBeat and
		/// DeleteBeat depend on this.
		/// </summary>
		public int IndexOf(Beat beat, IComparer<Beat> comparer)
		{
			int index = this.BinarySearch(beat, comparer);
			index     = index < 0 ? ~index - 1 : index;
			return index;
		}

		/// <summary>
		/// Inserts only if the beat stays more than SampleRate / 10 samples (100 at 1000 Hz) from
		/// its neighbours, then re-derives the touched beats. Returns false, leaving the list
		/// unchanged, when rejected or when fewer than two beats exist.
		/// </summary>
		public virtual bool AddBeat(Beat newBeat)
		{
			int sampleMakeDelta = FileData.SampleRate / 10;
			int insertIndex;

			if (this.Count < 2)
				return false;

			if (newBeat.refSample > this[this.Count - 1].refSample)
			{
				if (this[Count - 1].refSample + sampleMakeDelta >= newBeat.refSample)
					return false;
                
				Add(newBeat);
				// The old last beat's length ran to the channel end, so it must be recomputed as a
				// middle beat.
				InitBeat(Count - 2);
				InitBeat(Count - 1);
			}
			else if (newBeat.refSample < this[0].refSample)
			{
				// This gap check only rejects when the first beat lies more than the gap past
				// sample 0.
				if (base[0].refSample - sampleMakeDelta <= newBeat.refSample && base[0].refSample - sampleMakeDelta > 0)
					return false;

				Insert(0, newBeat);
				InitBeat(0);
				InitBeat(1);
			}
			else 
			{
				// The beat lies between the first and last, so insertIndex + 1 exists, except when
				// it equals the last beat's sample, which the next check rejects first.
				insertIndex = IndexOf(newBeat.refSample, new BeatStartComparer());

				if (base[insertIndex].refSample + sampleMakeDelta >= newBeat.refSample)
					return false;

				if (base[insertIndex + 1].refSample - sampleMakeDelta <= newBeat.refSample)
					return false;

				Insert(insertIndex + 1, newBeat);
				InitBeat(insertIndex);
				InitBeat(insertIndex + 1);
				InitBeat(insertIndex + 2);
			}
            return true;

		}

		/// <summary>
		/// Looks the beat up by refSample, so the beat at or before that position is removed.
		/// </summary>
		public virtual void DeleteBeat(Beat beatToDelete)
		{
			DeleteBeat(this.IndexOf(beatToDelete.refSample, new BeatStartComparer()));
		}

        public virtual void DeleteBeat(int Index)
        {
            // At least two beats are kept because InitBeat reads a neighbour; an index outside the
            // list matches no branch and does nothing.
            if (this.Count <= 2)
                return;

            if (Index == 0)
            {
                RemoveAt(Index);
                InitBeat(Index);
            }
            else if (Index == this.Count - 1)
            {
                RemoveAt(Index);
                InitBeat(Index - 1);
            }
            else if (Index > 0 && Index < this.Count - 1)
            {
                RemoveAt(Index);
                InitBeat(Index - 1);
                InitBeat(Index);
            }
        }

		/// <summary>
		/// A first beat starts at 0 with rr 0. A middle beat starts where the previous ends, and
		/// its rr is the distance between refSamples. Its length ends halfway to the next beat. For
		/// beats at 100, 300 and 500, the starts are 0, 200 and 400, and the lengths are 200, 200
		/// and ChannelLength - 400.
		/// </summary>
		public void InitBeat(int Index)
		{
            int count = Count;
            if (Index == 0)
            {
                base[Index].refStartSample = 0;
                base[Index].rr = 0;
            }
            else if (Index >= count - 1)
            {
                base[count - 1].rr = base[count - 1].refSample - base[count - 2].refSample;
                base[count - 1].rrINmS = FileData.SampleTo_ms(base[count - 1].rr);
                
                base[count - 1].refStartSample = base[count - 2].refStartSample + base[count - 2].lenght;
                base[count - 1].lenght = FileData.ChannelLength - base[count - 1].refStartSample;
                

                return;
            }
            else
            {
                base[Index].refStartSample = base[Index - 1].refStartSample + base[Index - 1].lenght;
                base[Index].rr = base[Index].refSample - base[Index - 1].refSample;
            }

            base[Index].rrINmS = FileData.SampleTo_ms(base[Index].rr);
            base[Index].lenght = (base[Index].refSample + base[Index + 1].refSample) / 2 - base[Index].refStartSample;
		}

        #region ICloneable Members

        /// <summary>
        /// Each Beat is cloned into the new list rather than shared.
        /// </summary>
        public BeatCollection Clone()
        {
            BeatCollection newList = new BeatCollection();

            foreach (Beat beat in this)
		    {
                newList.Add((Beat)beat.Clone());	 
		    }
            
            return newList;
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
