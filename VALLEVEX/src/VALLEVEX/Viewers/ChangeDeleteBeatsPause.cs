/*
 * Deletes the beats under each selected event and records the gap as a user Pause event, unless
 * the event was just created. A user-sourced event is first removed from the kept collection for
 * its type. If one lookup fails, the method stops without firing BeatDeletedTrigger. The trigger
 * fires once, after all events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using Static = VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers
{
    public class ChangeDeleteBeatsPause : IChangeHandler
    {
        public void DoChange(List<EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
        {
            if (selectedEvents.Count != 0)
            {
                foreach (var evt in selectedEvents)
                {
                    if (evt.eventSource == EventSources.User && Static.Collections.GlobalKeptEventCollectionList[evt.eventTypeValue] != null && !isEventNewlyCreated)
                    {
                        // BinarySearch needs the kept list sorted by the EventObj ordering; a miss
                        // logs and returns, abandoning the remaining events.
                        int ind = Static.Collections.GlobalKeptEventCollectionList[evt.eventTypeValue].BinarySearch(evt);
                        if (ind<0)
                        {
                            Trace.WriteLine("Error 654654(fd6fdfh)");
                            return;
                        }
                        Static.Collections.GlobalKeptEventCollectionList[evt.eventTypeValue].RemoveAt(ind);
                    }
                    int fromI=-1, toI=-1;
                    var beatsInRange = Static.Collections.GlobalBeatsList.GetBeatsInRange(evt.startSample, evt.endSample, out fromI, out toI);
                    int beatsInRangeCount = beatsInRange.Count;
                    // Example: with 10 beats and 9 in range, only 1 would be left, so the span is
                    // narrowed to lie strictly between the first and last beats' reference
                    // samples, which keeps those two.
                    bool tooFewBeatsLeft = Static.Collections.GlobalBeatsList.Count - beatsInRangeCount < 2;
                    Beat firstBT = Static.Collections.GlobalBeatsList[0];
                    Beat lastBT = Static.Collections.GlobalBeatsList[Static.Collections.GlobalBeatsList.Count-1];
                    if(tooFewBeatsLeft)
                    {
                        evt.startSample = firstBT.refSample + 1;
                        evt.endSample = lastBT.refSample - 1;
                    }
                    Static.Collections.DeleteBeatsInRange(evt.startSample, evt.endSample, false, false);
                    if (!isEventNewlyCreated)
                    {
                        ManageEvents.AddUserEventEx(evt.startSample, evt.endSample, false, string.Empty, EventType.Pause);
                    }
                }

                Nerves.BeatDeletedTrigger();
            }
        }
    }
}
