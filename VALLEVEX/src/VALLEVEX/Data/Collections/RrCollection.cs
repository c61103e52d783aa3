using System.Collections.Generic;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Collections
{
    /// <summary>
    /// The RR intervals of the global beats, from shortest to longest (beatIndex = the beat that
    /// ends the interval), with the maximum and minimum RR events. Without abnormalRRMode only
    /// intervals between two N beats count. The browse position walks the list.
    /// </summary>
    public class RrCollection : List<RrInterval>
    {
        private readonly bool abnormalRRMode;
        private long maximumSample = -1;
        private long minimumSample = -1;
        // Set by SetMaximum and SetMinimum; until then Init takes the extremes from the beats.
        private bool maximumSetByUser, minimumSetByUser;
        private int current = -1;

        public RrCollection(bool abnormalRRMode)
        {
            this.abnormalRRMode = abnormalRRMode;
        }

        public void Init()
        {
            Init(Static.FileData.ChannelLength, 0, 0);
        }

        /// <summary>
        /// Takes the intervals of the beats before endSample; minRrInMs and maxRrInMs, when not 0,
        /// leave out shorter and longer ones. The extremes that follow the beats become their
        /// kept events.
        /// </summary>
        public void Init(double endSample, int minRrInMs, int maxRrInMs)
        {
            Clear();
            current = -1;
            BeatCollection beats = Static.Collections.GlobalBeatsList;
            for (int i = 1; i < beats.Count && beats[i].refSample < endSample; i++)
            {
                if (!abnormalRRMode && (beats[i].annotation != Annotation.N || beats[i - 1].annotation != Annotation.N))
                    continue;
                long rr = beats[i].rrINmS;
                if ((minRrInMs != 0 && rr < minRrInMs) || (maxRrInMs != 0 && rr > maxRrInMs))
                    continue;
                Add(new RrInterval(rr, i));
            }
            Sort();
            if (Count == 0)
                return;
            if (!maximumSetByUser)
                maximumSample = beats[this[Count - 1].beatIndex].refSample;
            if (!minimumSetByUser)
                minimumSample = beats[this[0].beatIndex].refSample;
            Static.Collections.KeepExtremes(maximumSetByUser ? null : GetMaximumRREvent(), minimumSetByUser ? null : GetMinimumRREvent());
        }

        public void SetMaximum(long sample)
        {
            maximumSample = sample;
            maximumSetByUser = true;
        }

        public void SetMinimum(long sample)
        {
            minimumSample = sample;
            minimumSetByUser = true;
        }

        /// <summary>Sample of the beat ending the longest interval; browse moves the browse position there.</summary>
        public long GetMaxRR(bool browse)
        {
            return Browse(Count - 1, browse);
        }

        public long GetMinRR(bool browse)
        {
            return Browse(0, browse);
        }

        /// <summary>Sample of the maximum RR event; browse moves the browse position there.</summary>
        public long GetMaxRREventIndex(bool browse)
        {
            if (browse)
                current = FindIndex(r => Static.Collections.GlobalBeatsList[r.beatIndex].refSample == maximumSample);
            return maximumSample;
        }

        public long GetMinRREventIndex(bool browse)
        {
            if (browse)
                current = FindIndex(r => Static.Collections.GlobalBeatsList[r.beatIndex].refSample == minimumSample);
            return minimumSample;
        }

        /// <summary>The interval at the browse position (isReverseWay: the position counts from the longest).</summary>
        public RrInterval GetCurrentRR(bool isReverseWay)
        {
            int index = current < 0 ? 0 : current;
            return this[isReverseWay ? Count - 1 - index : index];
        }

        /// <summary>Sample of the next longer (up) or shorter interval from the browse position.</summary>
        public long NextRR(bool up)
        {
            int next = current + (up ? 1 : -1);
            if (next < 0 || next >= Count)
                next = current;
            return Browse(next, true);
        }

        public EventObj GetMaximumRREvent()
        {
            return CreateEvent(maximumSample, EventType.Max_RR);
        }

        public EventObj GetMinimumRREvent()
        {
            return CreateEvent(minimumSample, EventType.Min_RR);
        }

        private long Browse(int index, bool browse)
        {
            if (index < 0 || index >= Count)
                return 0;
            if (browse)
                current = index;
            return Static.Collections.GlobalBeatsList[this[index].beatIndex].refSample;
        }

        /// <summary>The event spans the interval that ends at the beat of the sample; its value is the RR in ms.</summary>
        private EventObj CreateEvent(long sample, EventType type)
        {
            BeatCollection beats = Static.Collections.GlobalBeatsList;
            int index = beats.IndexOf(sample);
            long start = index > 0 ? beats[index - 1].refSample : sample;
            EventObj evt = new EventObj(start, sample, true, string.Empty, type, EventSources.RR);
            evt.interesSample = sample;
            if (index >= 0 && index < beats.Count)
                evt.value = beats[index].rrINmS;
            return evt;
        }
    }
}
