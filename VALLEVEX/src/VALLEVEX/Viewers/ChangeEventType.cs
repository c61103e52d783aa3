/*
 * Changes event type by adding a new user event with each selected event's sample span and the new
 * type, then deleting all the originals in one call. DoChange fires UserEventAddedTrigger with
 * null once, after all events are processed.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using System.Collections.Generic;

namespace VALLEVEX.Viewers
{
    public class ChangeEventType : IChangeHandler
    {
        private VALLEVEX.Data.EventType newEventType;

        public ChangeEventType(VALLEVEX.Data.EventType newEventType)
        {
            this.newEventType = newEventType;
        }

        public void DoChange(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            if (selectedEvents.Count != 0)
            {
                DoChangeEventType(selectedEvents, shallChangeEventType, isEventNewlyCreated);
                VALLEVEX.Data.Nerves.UserEventAddedTrigger(null);
            }
        }

        public void DoChangeEventType(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            foreach (var evt in selectedEvents)
            {
                ManageEvents.AddUserEventEx(evt.startSample, evt.endSample, false, "", newEventType);
            }

            // The replacements are added before the originals are deleted.
            VALLEVEX.Data.Static.Collections.DeleteEvents(selectedEvents, false, false);
        }
    }
}
