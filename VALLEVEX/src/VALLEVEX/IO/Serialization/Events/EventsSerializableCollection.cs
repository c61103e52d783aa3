using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.IO.Serialization.Events
{
    /// <summary>
    /// Event collections as parallel arrays: index i in each array describes collection i (its
    /// type, its ModifiedValue and its events).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public class EventsSerializableCollection
    {
        [DataMember]
        public int cnt;
        [DataMember]
        public EventType[] eventTypes;
        [DataMember]
        public int[] modifiedValues;
        [DataMember]
        public EventObj[][] events;

        public EventsSerializableCollection()
        {
        }

        /// <summary>Keeps copies of the events, so later edits of the collections do not reach it.</summary>
        public EventsSerializableCollection(List<EventCollection> collections)
        {
            cnt = collections.Count;
            eventTypes = new EventType[cnt];
            modifiedValues = new int[cnt];
            events = new EventObj[cnt][];
            for (int i = 0; i < cnt; i++)
            {
                eventTypes[i] = collections[i].eventType;
                modifiedValues[i] = collections[i].ModifiedValue;
                events[i] = collections[i].ConvertAll(e => e.Clone()).ToArray();
            }
        }

        public void GetEventsCollection(out List<EventCollection> collections)
        {
            collections = new List<EventCollection>(cnt);
            for (int i = 0; i < cnt; i++)
            {
                collections.Add(ToEventCollection(i));
            }
        }

        /// <summary>The collections keyed by their type (the kept events).</summary>
        public void GetEventsCollection(out Dictionary<EventType, EventCollection> collections)
        {
            collections = new Dictionary<EventType, EventCollection>(cnt);
            for (int i = 0; i < cnt; i++)
            {
                collections[eventTypes[i]] = ToEventCollection(i);
            }
        }

        private EventCollection ToEventCollection(int i)
        {
            EventCollection collection = new EventCollection(eventTypes[i], events[i].Length);
            collection.AddRange(events[i]);
            collection.ModifiedValue = modifiedValues[i];
            return collection;
        }

        /// <summary>Release resources.</summary>
        public void Clean()
        {
            eventTypes = null;
            modifiedValues = null;
            events = null;
            cnt = 0;
        }

        /// <summary>
        /// Reads the binary form of an older archive. Layout: count, then per collection its type
        /// name, ModifiedValue and event count, then per event its start, end and point of
        /// interest samples, value, print flag, label, tag and source name. The reader is not
        /// disposed, so the stream stays open for the next read.
        /// </summary>
        public static EventsSerializableCollection ReadFromStream(Stream from)
        {
            BinaryReader reader = new BinaryReader(from);
            EventsSerializableCollection toRead = new EventsSerializableCollection();
            toRead.cnt = reader.ReadInt32();
            toRead.eventTypes = new EventType[toRead.cnt];
            toRead.modifiedValues = new int[toRead.cnt];
            toRead.events = new EventObj[toRead.cnt][];
            for (int i = 0; i < toRead.cnt; i++)
            {
                toRead.eventTypes[i] = (EventType)Enum.Parse(typeof(EventType), reader.ReadString(), true);
                toRead.modifiedValues[i] = reader.ReadInt32();
                toRead.events[i] = new EventObj[reader.ReadInt32()];
                for (int k = 0; k < toRead.events[i].Length; k++)
                {
                    long start = reader.ReadInt64();
                    long end = reader.ReadInt64();
                    EventObj evt = new EventObj(start, end, false, string.Empty, toRead.eventTypes[i], EventSources.Events);
                    evt.interesSample = reader.ReadInt64();
                    evt.value = reader.ReadDouble();
                    evt.print = reader.ReadBoolean();
                    evt.label = reader.ReadString();
                    evt.tag = reader.ReadString();
                    evt.eventSource = (EventSources)Enum.Parse(typeof(EventSources), reader.ReadString(), true);
                    toRead.events[i][k] = evt;
                }
            }
            return toRead;
        }
    }
}
