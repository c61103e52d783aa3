/*
 * Rewrites the annotation of beats under selected events, widening each event's span by one sample
 * per side unless it touches a channel edge. DoChange resets the allowed range to the whole
 * channel and then runs DoChangeBeatAnnotation without saving undo state.
 * ChangeEventTypeAndBeatAnnotation also calls DoChangeBeatAnnotation and passes itself, so its new
 * event type can switch the work to an S-to-N transition. Events that cover a single sample, or
 * fall outside the range, instead have one beat found by its start sample and annotated directly.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using Static = VALLEVEX.Data.Static;
using System.Collections.Generic;

namespace VALLEVEX.Viewers
{
    public class ChangeBeatAnnotation : IChangeHandler
    {
        /// <summary>
        /// Sample bounds an event must lie within to get a range change; they also stop the
        /// one-sample widening at the channel edges.
        /// </summary>
        private long allowedActuatorStart, allowedActuatorEnd;
        private Annotation newAnnotation;

        public ChangeBeatAnnotation(Annotation newAnnotation)
        {
            allowedActuatorStart = 0;
            allowedActuatorEnd = VALLEVEX.Data.Static.FileData.ChannelLength;
            this.newAnnotation = newAnnotation;
        }

        /// <summary>
        /// ChangeBeatAnnotation to =newAnnotation=, in all beats that are fully under the selected events in =selectedEvents= list.
        /// </summary>
        public void DoChange(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            // ChannelLength is read again here, so the range follows the loaded data at call time
            // rather than at construction.
            allowedActuatorStart = 0;
            allowedActuatorEnd = VALLEVEX.Data.Static.FileData.ChannelLength;

            if (selectedEvents.Count != 0)
            {
                DoChangeBeatAnnotation(selectedEvents, null, false, true, shallChangeEventType, isEventNewlyCreated);
                VALLEVEX.Data.Nerves.BeatDeletedTrigger();
            }
        }

        public void DoChangeBeatAnnotation(List<EventObj> selectedEvents, ChangeEventTypeAndBeatAnnotation changeEventTypeAndBeatAnnotation = null, bool undoDoSave = true, bool triggerBeatDeleted = true, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            // With no companion handler this is false, so every event takes the plain annotation
            // path.
            var isNormalSinus = changeEventTypeAndBeatAnnotation != null && changeEventTypeAndBeatAnnotation.NewEventType == EventType.Atrial_Fibrillation;

            foreach (var evt in selectedEvents)
            {
                // When the flag is set and manual exclusion is off, the event is skipped entirely.
                if (VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsManualExclude || !isNormalSinus)
                {
                    // User events are dropped from the kept collection for their type, but newly
                    // created ones are left in place.
                    if (evt.eventSource == EventSources.User && Static.Collections.GlobalKeptEventCollectionList[evt.eventTypeValue] != null && !isEventNewlyCreated)
                    {
                        Static.Collections.GlobalKeptEventCollectionList[evt.eventTypeValue].Remove(evt);
                    }

                    if (IsAllowedToChange(evt))
                    {
                        if (isNormalSinus)
                        {
                            if (VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsAutoExclude || VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsManualExclude)
                            {
                                // Builds one transition from S to N over the widened span, applied
                                // through the transition changer rather than a direct annotation
                                // change.
                                var annotationTransitionChanger = new AnnotationTransitionChanger();
                                var newAnnotationTransition = new List<AnnotationTransition>();
                                newAnnotationTransition.Add(new AnnotationTransition(StartAnnotationInRange(evt), EndAnnotationInRange(evt), Annotation.S, Annotation.N));
                                annotationTransitionChanger.AnnotationsDoChange(newAnnotationTransition, false, false);
                            }
                        }
                        else
                        {
                            // Only this path passes undoDoSave on, so the undo behaviour depends
                            // on the caller's choice.
                            VALLEVEX.Data.Static.Collections.ChangeBeatsAnnotation(StartAnnotationInRange(evt), EndAnnotationInRange(evt), newAnnotation, undoDoSave, false);
                        }
                    }
                    else
                    {
                        // The lookup relies on IndexOf finding a beat located exactly at the
                        // event's start sample.
                        var beat = VALLEVEX.Data.Static.Collections.GlobalBeatsList[VALLEVEX.Data.Static.Collections.GlobalBeatsList.IndexOf(evt.startSample)];
                        beat.annotation = newAnnotation;
                    }
                }
            }

            if (triggerBeatDeleted)
            {
                VALLEVEX.Data.Nerves.BeatDeletedTrigger();
            }
        }

        /// <summary>
        /// Example: an event from 500 to 900 yields 499 here and 901 from EndAnnotationInRange; an
        /// event starting at 0 keeps 0.
        /// </summary>
        private long StartAnnotationInRange(EventObj evt)
        {
            long retStart;

            if (evt.startSample == allowedActuatorStart) // if event start is at the left edge
            {
                retStart = allowedActuatorStart;
            }
            else
            {
                retStart = evt.startSample - 1;
            }

            return retStart;
        }

        private long EndAnnotationInRange(EventObj evt)
        {
            long retEnd;

            if (evt.endSample == allowedActuatorEnd) // if event end is at the right edge
            {
                retEnd = allowedActuatorEnd;
            }
            else
            {
                retEnd = evt.endSample + 1;
            }

            return retEnd;
        }

        private bool IsAllowedToChange(EventObj evt)
        {
            return !IsSingleBeatEvent(evt) && IsInRange(evt);
        }

        private bool IsInRange(EventObj evt)
        {
            // Both bounds are inclusive, so an event ending exactly at ChannelLength still counts
            // as in range.
            return evt.startSample >= allowedActuatorStart && !(evt.endSample > allowedActuatorEnd);
        }

        private bool IsSingleBeatEvent(EventObj evt)
        {
            return evt.startSample == evt.endSample;
        }
    }
}
