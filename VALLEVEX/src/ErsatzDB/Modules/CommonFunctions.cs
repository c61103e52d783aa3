using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;

namespace ErsatzDB.Modules
{
    /// <summary>
    /// Small event operations the event viewer uses when it rebuilds the HR/RR extreme events and
    /// edits labels.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>Set while deleting is turned off after the extreme events were rebuilt.</summary>
        public static bool IsDeletingDisabled { get; private set; }

        /// <summary>Drops the events of the collection (and so their colour marks).</summary>
        public static void RemoveEventColorVisual(EventCollection eventCollection)
        {
            eventCollection.Clear();
        }

        public static void DisableDeletin(bool disable)
        {
            IsDeletingDisabled = disable;
        }

        /// <summary>Whether the event is out for the report, i.e. its print flag.</summary>
        public static bool CheckBeatOut(EventObj eventObj)
        {
            return eventObj.print;
        }

        /// <summary>Marks the study changed and keeps the events shown.</summary>
        public static void CurrentEventClean()
        {
            Nerves.IsModified = true;
            Nerves.KeepEvents();
        }

        public static void AddNote(EventObj eventObj, string note)
        {
            eventObj.label = note;
        }

        public static EventSources GetEventSource(EventObj eventObj)
        {
            return eventObj.eventSource;
        }

        public static EventType GetCheckedType(EventObj eventObj)
        {
            return eventObj.eventTypeValue;
        }
    }
}
