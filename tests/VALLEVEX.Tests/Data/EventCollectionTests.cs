using System.Collections.Generic;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: the shown events are one collection per event type, in report order, rebuilt from the kept events;
    /// All lists the counted types' events; the selected events let go of the events gathered in from other types.</summary>
    public class EventCollectionTests
    {
        [Fact]
        public void OneCollectionPerEventTypeInReportOrder()
        {
            Recording.Open(Recording.Regular(250, 250, 4));

            Collections.InitializeEventCollections();

            var types = Collections.GlobalEventCollectionList.Select(c => c.eventType).ToList();
            Assert.Equal(types.Distinct().Count(), types.Count);
            Assert.Contains(EventType.Selected, types);
            Assert.Equal(EventType.Pause, types[0]);
            Assert.Equal(EventType.Symptoms_Button, types[1]);
            Assert.True(types.IndexOf(EventType.VPB) < types.IndexOf(EventType.SVE));
        }

        [Fact]
        public void KeptEventsAreShownUnderTheirTypeByStart()
        {
            Recording.Open(Recording.Regular(250, 250, 4));
            var late = new EventObj(900, 1000, true, "", EventType.SVE, EventSources.User);
            var early = new EventObj(100, 200, true, "", EventType.SVE, EventSources.User);
            Collections.GlobalKeptEventCollectionList[EventType.SVE] = new EventCollection(EventType.SVE) { late, early };

            Collections.InitializeEventCollections();

            Assert.Equal(new[] { early, late }, Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.SVE));
            Assert.Empty(Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.VPB));
        }

        [Fact]
        public void KeepingWritesTheShownEventsBack()
        {
            Recording.Open(Recording.Regular(250, 250, 4));
            Collections.InitializeEventCollections();
            var added = new EventObj(100, 200, true, "", EventType.VPB, EventSources.Editor);
            EventCollection shown = Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.VPB);
            shown.Add(added);
            shown.ModifiedValue = 3;

            Nerves.KeepEvents();

            Assert.Equal(new[] { added }, Collections.GlobalKeptEventCollectionList[EventType.VPB]);
            Assert.Equal(3, Collections.GlobalKeptEventCollectionList[EventType.VPB].ModifiedValue);
        }

        [Fact]
        public void NewUserEventSurvivesAMark()
        {
            Recording.Open(Recording.Regular(250, 250, 8));
            Collections.InitializeEventCollections();

            // A new event from the caliper, as EventViewer.AddUserEvent adds it, then marked for the report.
            var added = new EventObj(500, 1500, false, "", EventType.Tachycardia, EventSources.User);
            new ChangeEventType(EventType.Tachycardia).DoChange(new List<EventObj> { added }, false, true);
            Assert.Single(Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.Tachycardia)).print = true;
            Nerves.KeepEvents();

            EventObj kept = Assert.Single(Collections.GlobalKeptEventCollectionList[EventType.Tachycardia]);
            Assert.True(kept.print);
        }

        [Fact]
        public void AllListsTheEventsOfTheTypesItCountsOnce()
        {
            Recording.Open(Recording.Regular(250, 250, 4));
            var vpb = new EventObj(900, 1000, true, "", EventType.VPB, EventSources.User);
            var sve = new EventObj(100, 200, false, "", EventType.SVE, EventSources.User);
            Collections.GlobalKeptEventCollectionList[EventType.VPB] = new EventCollection(EventType.VPB) { vpb };
            Collections.GlobalKeptEventCollectionList[EventType.SVE] = new EventCollection(EventType.SVE) { sve };
            Collections.GlobalKeptEventCollectionList[EventType.Selected] = new EventCollection(EventType.Selected) { vpb };

            Collections.InitializeEventCollections();
            Nerves.KeepEvents();
            Collections.InitializeEventCollections();

            Assert.Equal(new[] { sve, vpb }, Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.All));
        }

        [Fact]
        public void SelectedEventsLetGoOfTheEventsGatheredFromOtherTypes()
        {
            var own = new EventObj(100, 200, true, "", EventType.Selected, EventSources.User);
            var gathered = new EventObj(300, 400, true, "", EventType.SVE, EventSources.Analysis);
            var selected = new EventCollection(EventType.Selected) { gathered, own };

            selected.ClearUnselected();

            Assert.Equal(new[] { own }, selected);
        }
    }
}
