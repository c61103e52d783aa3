/*
 * Provides non-generic IComparer orderings for EventObj items, and each one casts both arguments
 * to EventObj, so any other type throws InvalidCastException. Most of them break ties with
 * StartSampleComparer, which orders equal keys by start sample ascending. The beat comparer
 * instead compares the rr of the beats found for each start sample and has no tie-break.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using VALLEVEX.Data.Static;
using StartSampleSorting;

namespace EventTypeSorting
{
	class EventTypeComparer : IComparer
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public int Compare(object x, object y)
        {
            // Orders by the underlying integer of the event type, so groups follow the enum's
            // numeric values.
            if ((int)((EventObj)x).eventTypeValue > (int)((EventObj)y).eventTypeValue)
                return 1;
            if ((int)((EventObj)x).eventTypeValue < (int)((EventObj)y).eventTypeValue)
                return -1;
            return new StartSampleComparer().Compare(x, y);
        }
    }
}

namespace EventValueSorting
{
    class ValueComparer : IComparer
    {
        private bool desc;

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public ValueComparer(bool desc)
        {
            this.desc = desc;
        }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public int Compare(object x, object y)
        {
            // With desc set, the larger value returns 1 and so sorts after the smaller; equal
            // values use the start-sample result negated, which puts the later start first.
            if (desc)
            {
                if (((EventObj)x).value > ((EventObj)y).value)
                    return 1;
                if (((EventObj)x).value < ((EventObj)y).value)
                    return -1;
                return -new StartSampleComparer().Compare(x, y);
            }
            // Without desc, the larger value sorts first; once x is known not to be larger, >=
            // holds only for equal values, which fall back to start sample ascending.
            if (((EventObj)x).value > ((EventObj)y).value)
                return -1;
            if (((EventObj)x).value >= ((EventObj)y).value)
            {
                return new StartSampleComparer().Compare(x, y);
            }
            return 1;
        }
    }
}

namespace StartSampleSorting
{
    class StartSampleComparer : IComparer
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public int Compare(object x, object y)
        {
            if (((EventObj)x).startSample > ((EventObj)y).startSample)
                return 1;
            if (((EventObj)x).startSample < ((EventObj)y).startSample)
                return -1;
            return 0;
        }
    }
}

namespace DurationSorting
{
    class DurationComparer : IComparer
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public int Compare(object x, object y)
        {
            // Longer durations sort first, e.g. 500 samples before 200; equal durations go by
            // start sample.
            if (((EventObj)x).durationSamples > ((EventObj)y).durationSamples)
                return -1;
            if (((EventObj)x).durationSamples < ((EventObj)y).durationSamples)
                return 1;
            return new StartSampleComparer().Compare(x, y);
        }
    }
}

namespace BeatSorting
{
    class BeatAlignedComparer : IComparer
    {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public int Compare(object x, object y)
        {
            int xInd, yInd;
            // Each start sample is resolved to an index in the global beats list through the az
            // comparer; the rr values of those beats then decide the order, smaller first.
            xInd = Collections.GlobalBeatsList.IndexOf(((EventObj)x).startSample, new az.BeatStartComparer());
            yInd = Collections.GlobalBeatsList.IndexOf(((EventObj)y).startSample, new az.BeatStartComparer());
            var dur1 = Collections.GlobalBeatsList[xInd].rr;
            var dur2 = Collections.GlobalBeatsList[yInd].rr;
            if (dur1 < dur2)
                return -1;
            if (dur1 > dur2)
                return 1;
            return 0;
        }
    }
}
