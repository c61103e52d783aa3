using System.Collections.Generic;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Static;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: the HR and RR maxima and minima come from the beats until the user sets them.</summary>
    public class HrRrTests
    {
        // Intervals of 1 s, then one of 2 s (ending at 2750), then one of 0.5 s (ending at 3250).
        private static readonly long[] Beats = { 250, 500, 750, 1000, 1250, 1500, 1750, 2000, 2250, 2750, 3000, 3125, 3375 };

        [Fact]
        public void LongestAndShortestIntervalGiveMaximumAndMinimumRr()
        {
            Recording.Open(Beats);
            var rr = new RrCollection(true);
            rr.Init();

            Assert.Equal(2750, rr.GetMaxRR(true));
            Assert.Equal(2000, rr.GetCurrentRR(false).rrInMs);
            Assert.Equal(3125, rr.GetMinRR(true));
            Assert.Equal(500, rr.GetCurrentRR(false).rrInMs);
        }

        [Fact]
        public void BrowsingStepsToTheNextLongerOrShorterIntervalAndStopsAtTheEnds()
        {
            // Intervals of 1 s (ending at 250), 0.5 s (375), 2 s (875) and 1.5 s (1250).
            Recording.Open(new long[] { 0, 250, 375, 875, 1250 });
            var rr = new RrCollection(true);
            rr.Init();

            Assert.Equal(375, rr.GetMinRR(true));
            Assert.Equal(375, rr.NextRR(false));
            Assert.Equal(new long[] { 250, 1250, 875, 875 }, new[] { rr.NextRR(true), rr.NextRR(true), rr.NextRR(true), rr.NextRR(true) });
            Assert.Equal(1250, rr.NextRR(false));

            // Recalculated after beats went (undo, relabel): browsing starts again from the shortest.
            rr.GetMaxRR(true);
            Recording.Open(new long[] { 0, 250, 375 });
            rr.Init();
            Assert.Equal(375, rr.NextRR(true));
            Assert.Equal(500, rr.GetCurrentRR(false).rrInMs);
        }

        [Fact]
        public void WithoutAbnormalRrModeOnlyIntervalsBetweenNormalBeatsCount()
        {
            var labels = new List<Annotation>();
            foreach (long b in Beats)
                labels.Add(b == 2750 ? Annotation.V : Annotation.N);
            Recording.Open(Beats, labels.ToArray());
            var rr = new RrCollection(false);
            rr.Init();

            Assert.Equal(1000, rr[rr.Count - 1].rrInMs);
        }

        [Fact]
        public void MaximumRrEventSpansTheLongestIntervalUntilTheUserSetsAnother()
        {
            Recording.Open(Beats);
            var rr = new RrCollection(true);
            rr.Init();

            var evt = rr.GetMaximumRREvent();
            Assert.Equal(EventType.Max_RR, evt.eventTypeValue);
            Assert.Equal(2250, evt.startSample);
            Assert.Equal(2750, evt.endSample);
            Assert.Equal(2000, evt.value);

            // Without beats 1000 and 1250 the longest interval ends at 1500; Init takes it.
            Collections.DeleteBeatsInRange(1000, 1250, false, false);
            rr.Init();
            Assert.Equal(1500, rr.GetMaxRREventIndex(false));

            rr.SetMaximum(500);
            rr.Init();
            Assert.Equal(500, rr.GetMaxRREventIndex(false));
        }

        [Fact]
        public void ExtremesFillTheirRowsAfterTheRecalculation()
        {
            Recording.Open(Beats);

            // As the report recalculates: HR and RR, then the shown events.
            Collections.GlobalHRCollection.Init();
            Collections.GlobalRRCollection.Init();
            Collections.InitializeEventCollections();

            EventCollection Row(EventType type) => Collections.GlobalEventCollectionList.Find(c => c.eventType == type);
            Assert.Equal(2750, Assert.Single(Row(EventType.Max_RR)).interesSample);
            Assert.Equal(3125, Assert.Single(Row(EventType.Min_RR)).interesSample);
            Assert.Single(Row(EventType.Max_HR));
            Assert.Single(Row(EventType.Min_HR));

            // Taken off the report, the maximum stays off when the RR is computed again.
            Row(EventType.Max_RR)[0].print = false;
            Nerves.KeepEvents();
            Collections.GlobalRRCollection.Init();
            Assert.False(Collections.GlobalKeptEventCollectionList[EventType.Max_RR][0].print);
        }

        [Fact]
        public void HeartRateIsOneValuePerStepAndItsExtremesAreTheEvents()
        {
            // First minute: a beat every second (60/min); second minute: every half second (120/min).
            var samples = new List<long>();
            for (long s = 0; s < 60 * 250; s += 250) samples.Add(s);
            for (long s = 60 * 250; s < 120 * 250; s += 125) samples.Add(s);
            Recording.Open(samples.ToArray());
            var hr = Collections.GlobalHRCollection;
            hr.Init();

            Assert.Equal(10, hr.Count);
            Assert.Equal(60, hr[0].hr);
            Assert.Equal(120, hr[1].hr);
            Assert.Equal(60 * 250, hr.GetMaxHR(true));
            Assert.Equal(60 * 250, hr.GetMaxHREvent(false));
            Assert.Equal(120, hr.GetMaximumHREvent().value);

            // Without the beats of the second minute the first minute is the highest.
            Collections.DeleteBeatsInRange(60 * 250 + 1, 120 * 250, false, false);
            hr.Init();
            Assert.Equal(0, hr.GetMaxHREvent(false));
        }
    }
}
