/*
 * Changes event type and beat annotation together by delegating to ChangeEventType and then
 * ChangeBeatAnnotation. DoChange does nothing for an empty selection.
 */
using VALLEVEX.Data.Objects;
using System.Collections.Generic;

namespace VALLEVEX.Viewers
{
    public class ChangeEventTypeAndBeatAnnotation : IChangeHandler
    {
        private VALLEVEX.Data.EventType newEventType;
        private VALLEVEX.Data.Annotation newAnnotation;

        /// <summary>
        /// ChangeBeatAnnotation reads this to choose its S-to-N path when the new type is
        /// Atrial_Fibrillation.
        /// </summary>
        public VALLEVEX.Data.EventType NewEventType
        {
            get { return newEventType; }
        }

        public ChangeEventTypeAndBeatAnnotation(VALLEVEX.Data.EventType newEventType, VALLEVEX.Data.Annotation newAnnotation)
        {
            this.newEventType = newEventType;
            this.newAnnotation = newAnnotation;
        }

        /// <summary>
        /// ChangeBeatAnnotation to =newAnnotation=, in all beats that are fully under the selected events in =selectedEvents= list.
        /// </summary>
        public void DoChange(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            if (selectedEvents.Count != 0)
            {
                DoChangeEventTypeAndBeatAnnotation(selectedEvents, shallChangeEventType, isEventNewlyCreated);
            }

        }

        public void DoChangeEventTypeAndBeatAnnotation(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            // When false, events keep their type and only beat annotations change.
            if (shallChangeEventType)
            {
                ChangeEventType changeEventType = new ChangeEventType(newEventType);
                changeEventType.DoChangeEventType(selectedEvents, true, false);
            }

            ChangeBeatAnnotation changeBeatAnnotation = new ChangeBeatAnnotation(newAnnotation);
            // Passing this lets the annotation step see the new event type; undo saving is off and
            // BeatDeletedTrigger fires at its end.
            changeBeatAnnotation.DoChangeBeatAnnotation(selectedEvents, this, false, true, shallChangeEventType, isEventNewlyCreated);
        }
    }
}
