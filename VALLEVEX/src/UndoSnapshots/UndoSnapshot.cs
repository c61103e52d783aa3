/*
 * Holds one undo step as serializable copies of the templates-and-beats, events, deleted-events,
 * kept-events and noisy-regions collections. Undo writes the templates, beats and three event
 * collections back into the static Collections globals and then repairs the kept-events map.
 * CleanCollections releases the held data when a step is thrown away.
 */
using System;
using System.Runtime.CompilerServices;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization.Events;
using VALLEVEX.IO.Serialization.NoisyRegions;
using VALLEVEX.IO.Serialization.TemplatesAndBeats;

namespace UndoSnapshots
{
    internal class UndoSnapshot
    {
        //Undo Data
        private TemplatesAndBeatsSerializableCollection templatesAndBeatsData;
        private EventsSerializableCollection eventsData;
        private EventsSerializableCollection deletedEvents;
        private EventsSerializableCollection keptEventsData;
        private NoisyRegionsSerializableCollection noiseRegionsData;

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Undo()
        {
            templatesAndBeatsData.GetTemplateAndBeatsCollections(out Collections.GlobalTemplatesList, out Collections.GlobalBeatsList);
            deletedEvents.GetEventsCollection(out Collections.GlobalDeletedEventCollectionList);
            eventsData.GetEventsCollection(out Collections.GlobalEventCollectionList);
            keptEventsData.GetEventsCollection(out Collections.GlobalKeptEventCollectionList);
            // Every EventType value must have a kept-events entry before the next loop indexes the
            // map by type. Types missing from the restored map get a new empty EventCollection,
            // and existing entries are left as they are.
            foreach (EventType item in Enum.GetValues(typeof(EventType)))
            {
                if (Collections.GlobalKeptEventCollectionList.ContainsKey(item)) continue;
                Collections.GlobalKeptEventCollectionList.Add(item, new EventCollection(item));
            }
            foreach (EventCollection data in Collections.GlobalEventCollectionList)
            {
                // A ModifiedValue of -1 is skipped so it never overwrites the kept entry. Any
                // other value is copied onto the kept collection with the same eventType.
                if (data.ModifiedValue == -1) continue;
                Collections.GlobalKeptEventCollectionList[data.eventType].ModifiedValue = data.ModifiedValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CleanCollections()
        {
            templatesAndBeatsData.Clean();
            deletedEvents.Clean();
            eventsData.Clean();
            keptEventsData.Clean();
            noiseRegionsData.Clean();
        }
        #endregion
    }
}
