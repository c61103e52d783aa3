using System.Collections.Generic;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Data.Collections
{
    /// <summary>
    /// The heart rate of the recording, one value per StepInSec seconds (sample = the start of
    /// the step), with the maximum and minimum HR events. The browse position walks
    /// sortedHRList (the values from lowest to highest).
    /// </summary>
    public class HrCollection : List<HR>
    {
        public int StepInSec = 60;
        public List<HR> sortedHRList = new List<HR>();

        private long maximumSample = -1;
        private long minimumSample = -1;
        // Set by SetMaximum and SetMinimum; until then Init takes the extremes from the beats.
        private bool maximumSetByUser, minimumSetByUser;
        private int current = -1;

        /// <summary>Computes the values again from the global beats, and the extremes' kept events.</summary>
        public void Init()
        {
            Clear();
            current = -1;
            long step = (long)StepInSec * FileData.SampleRate;
            for (long start = 0; step > 0 && start < FileData.ChannelLength; start += step)
                Add(new HR { hr = HeartRateCalculator.GetHrForSampleRange(start, step), sample = start, source = EventSources.HR });
            sortedHRList = new List<HR>(this);
            sortedHRList.Sort();
            if (sortedHRList.Count == 0)
                return;
            if (!maximumSetByUser)
                maximumSample = sortedHRList[sortedHRList.Count - 1].sample;
            if (!minimumSetByUser)
                minimumSample = sortedHRList[0].sample;
            Static.Collections.KeepExtremes(maximumSetByUser ? null : GetMaximumHREvent(), minimumSetByUser ? null : GetMinimumHREvent());
        }

        public void SetMaximum(long sample)
        {
            maximumSample = sample;
            maximumSetByUser = true;
        }

        public void SetMaximum(EventObj maximumEvent)
        {
            SetMaximum(maximumEvent.interesSample);
        }

        public void SetMinimum(long sample)
        {
            minimumSample = sample;
            minimumSetByUser = true;
        }

        public void SetMinimum(EventObj minimumEvent)
        {
            SetMinimum(minimumEvent.interesSample);
        }

        /// <summary>Sample of the highest value; browse moves the browse position there.</summary>
        public long GetMaxHR(bool browse)
        {
            return Browse(sortedHRList.Count - 1, browse);
        }

        public long GetMinHR(bool browse)
        {
            return Browse(0, browse);
        }

        /// <summary>Sample of the maximum HR event; browse moves the browse position there.</summary>
        public long GetMaxHREvent(bool browse)
        {
            if (browse)
                current = sortedHRList.FindIndex(h => h.sample == maximumSample);
            return maximumSample;
        }

        public long GetMinHREvent(bool browse)
        {
            if (browse)
                current = sortedHRList.FindIndex(h => h.sample == minimumSample);
            return minimumSample;
        }

        /// <summary>The value at the browse position (the lowest before browsing); null if none.</summary>
        public HR GetCurrentHR()
        {
            return sortedHRList.Count == 0 ? null : sortedHRList[current < 0 ? 0 : current];
        }

        /// <summary>Sample of the next higher (up) or lower value from the browse position.</summary>
        public long NextHR(bool up)
        {
            int next = current + (up ? 1 : -1);
            if (next < 0 || next >= sortedHRList.Count)
                next = current;
            return Browse(next, true);
        }

        public EventObj GetMaximumHREvent()
        {
            return CreateEvent(maximumSample, EventType.Max_HR);
        }

        public EventObj GetMinimumHREvent()
        {
            return CreateEvent(minimumSample, EventType.Min_HR);
        }

        private long Browse(int index, bool browse)
        {
            if (index < 0 || index >= sortedHRList.Count)
                return 0;
            if (browse)
                current = index;
            return sortedHRList[index].sample;
        }

        /// <summary>The event covers the step that holds the sample; its value is that HR.</summary>
        private EventObj CreateEvent(long sample, EventType type)
        {
            long step = (long)StepInSec * FileData.SampleRate;
            int index = step > 0 ? (int)(sample / step) : 0;
            EventObj evt = new EventObj(sample, sample + step, true, string.Empty, type, EventSources.HR);
            evt.interesSample = sample;
            if (index >= 0 && index < Count)
                evt.value = this[index].hr;
            return evt;
        }
    }
}
