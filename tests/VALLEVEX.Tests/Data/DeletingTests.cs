using System.Collections.Generic;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: deleting takes beats out of the beat list and their templates, and events out of the shown and kept events.</summary>
    public class DeletingTests
    {
        [Fact]
        public void DeletedBeatsLeaveListAndTemplateAndNextRrSpansTheGap()
        {
            Recording.Open(Recording.Regular(250, 250, 6));

            Collections.DeleteBeatsInRange(700, 1100, false, false);

            Assert.Equal(new List<long> { 250, 500, 1250, 1500 }, Recording.Samples());
            Assert.Equal(4, Collections.GlobalTemplatesList[0].BeatsNumber);
            Assert.Equal(750, Collections.GlobalBeatsList[2].rr);
            Assert.Equal(3000, Collections.GlobalBeatsList[2].rrINmS);
        }

        [Fact]
        public void TemplateLeftEmptyIsDropped()
        {
            Recording.Open(Recording.Regular(250, 250, 5),
                new[] { Annotation.N, Annotation.N, Annotation.V, Annotation.N, Annotation.N });

            Collections.DeleteBeatsInRange(750, 750, false, false);

            Assert.DoesNotContain(Collections.GlobalTemplatesList, t => t.TemplateAnnotation == Annotation.V);
        }

        [Fact]
        public void TwoBeatsAlwaysStay()
        {
            Recording.Open(Recording.Regular(250, 250, 4));

            Collections.DeleteBeatsInRange(0, 2000, false, false);

            Assert.Equal(2, Collections.GlobalBeatsList.Count);
        }

        [Fact]
        public void DeletingBeatsTellsTheScreensWhenAsked()
        {
            Recording.Open(Recording.Regular(250, 250, 6));
            int told = 0;
            System.EventHandler handler = (s, e) => told++;
            Nerves.BeatDeletedEventHandler += handler;
            try
            {
                Collections.DeleteBeatsInRange(500, 500, false, false);
                Collections.DeleteBeatsInRange(750, 750, false, true);
            }
            finally
            {
                Nerves.BeatDeletedEventHandler -= handler;
            }

            Assert.Equal(1, told);
            Assert.True(Nerves.ReCalculateEventsFlag);
        }

        [Fact]
        public void DeletedEventLeavesShownAndKeptEventsAndIsListedAsDeleted()
        {
            Recording.Open(Recording.Regular(250, 250, 6));
            var pause = new EventObj(500, 1000, true, "", EventType.Pause, EventSources.Analysis);
            var other = new EventObj(1000, 1250, true, "", EventType.Pause, EventSources.Analysis);
            Collections.GlobalKeptEventCollectionList[EventType.Pause] = new EventCollection(EventType.Pause) { pause, other };
            Collections.InitializeEventCollections();

            Collections.DeleteEvents(new List<EventObj> { pause }, false, false);

            Assert.Equal(new[] { other }, Collections.GlobalKeptEventCollectionList[EventType.Pause]);
            Assert.Equal(new[] { other }, Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.Pause));
            Assert.Contains(pause, Collections.GlobalDeletedEventCollectionList.Find(c => c.eventType == EventType.Pause));
        }
    }
}
