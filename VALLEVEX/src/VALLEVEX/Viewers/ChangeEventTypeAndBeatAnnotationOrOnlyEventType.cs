/*
 * Changes each selected event to one fixed type and, for user events with few enough beats, also
 * relabels those beats with one fixed annotation. DoChange skips an empty selection, runs the
 * per-event work and then fires one global trigger: BeatDeletedTrigger when any beat was
 * relabelled, otherwise UserEventAddedTrigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALLEVEX.Data;
using Static = VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers
{
	public class ChangeEventTypeAndBeatAnnotationOrOnlyEventType : IChangeHandler
	{
		private EventType newEventType;
		private Annotation newAnnotation;
		private int minimalAllowedAmountOfBeats;

		public ChangeEventTypeAndBeatAnnotationOrOnlyEventType(EventType newEventType,
			Annotation newAnnotation, int minimalAllowedAmountOfBeats)
		{
			this.newEventType = newEventType;
			this.newAnnotation = newAnnotation;
			this.minimalAllowedAmountOfBeats = minimalAllowedAmountOfBeats;
		}

		public void DoChangeEventTypeAndBeatAnnotationOrOnlyEventType(List<Data.Objects.EventObj> selectedEvents,
			out bool beatAnnotationCahnged, bool shallChangeEventType = true,
			bool isEventNewlyCreated = false)
		{
			// Set once and never reset, so one qualifying event in the selection is enough to
			// report true.
			beatAnnotationCahnged = false;
			foreach (var evObj in selectedEvents)
			{
				if (shallChangeEventType)
				{
					var change = new ChangeEventType(newEventType);
					change.DoChangeEventType(new List<Data.Objects.EventObj>() {evObj});
				}
				// Only beats strictly inside the event's bounds count; beats on the start or end
				// sample are excluded.
				var amountOfBeats =
					Static.Collections.GlobalBeatsList.Where(
						p => p.refSample > evObj.startSample && p.refSample < evObj.endSample).Count();
				// The limit is inclusive: with a limit of 2, an event holding 2 beats is
				// relabelled, while one holding 3 keeps its beats and only changes type.
				if (amountOfBeats <= minimalAllowedAmountOfBeats &&
				    evObj.eventSource == EventSources.User)
				{
					var changeAnn = new ChangeBeatAnnotation(newAnnotation);
					changeAnn.DoChangeBeatAnnotation(new List<Data.Objects.EventObj>() {evObj}, null,
						undoDoSave: false, triggerBeatDeleted:
						true, shallChangeEventType: shallChangeEventType,
						isEventNewlyCreated: isEventNewlyCreated);
					beatAnnotationCahnged = true;
				}
			}
		}

		public void DoChange(List<Data.Objects.EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
		{
			if (selectedEvents.Count == 0) return;
			bool beatAnnotationCahnged;
			DoChangeEventTypeAndBeatAnnotationOrOnlyEventType(selectedEvents, out beatAnnotationCahnged, shallChangeEventType,
				isEventNewlyCreated);
			if (beatAnnotationCahnged)
			{
				Data.Nerves.BeatDeletedTrigger();
			}
			else
			{
				Data.Nerves.UserEventAddedTrigger();
			}
		}

		
	}
}
