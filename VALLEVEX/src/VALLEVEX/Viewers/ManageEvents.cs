/*
 * Creates a user event from a sample range and inserts it, in sorted position, into every kept
 * collection of the same event type. Both duration and heart rate are derived from the range up
 * front, and the event's value is one of them, depending on its type.
 */
namespace VALLEVEX.Viewers
{
    using VALLEVEX.Data;
    using VALLEVEX.Data.Collections;
    using VALLEVEX.Data.Objects;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using System;
    using System.Xml.Serialization;

    public class ManageEvents
    {
        public static EventObj AddUserEventEx(long startSample, long endSample, bool printCheckIsChecked, string labelTextBox, EventType selectedEventType)
        {
            TimeSpan duration = CalculateDurationFromStartEndSamples(startSample, endSample);
            int hR = CalculateHRFromStartEndSamples(startSample, endSample);
            EventObj ob = null;
            // Only a forward range gets a midpoint and a value, e.g. 1000 and 3000 give midpoint
            // 2000; UserDefined stores the duration in milliseconds, other types the rounded heart
            // rate, and both are clamped at 0.
            if (startSample < endSample)
            {
                switch (selectedEventType)
                {
                    case EventType.UserDefined:
                        ob = new EventObj(startSample, endSample, (startSample + endSample) / 2, (duration.TotalMilliseconds > 0 ? duration.TotalMilliseconds : 0), printCheckIsChecked, labelTextBox, selectedEventType, EventSources.User);
                        break;
                    default:
                        ob = new EventObj(startSample, endSample, (startSample + endSample) / 2, hR > 0 ? hR : 0, printCheckIsChecked, labelTextBox, selectedEventType, EventSources.User);
                        break;
                }
            }
            else
            {
                ob = new EventObj(startSample, endSample, printCheckIsChecked, labelTextBox, selectedEventType, EventSources.User);
            }
            // ST events always carry value 0, whichever branch built them.
            if (ob.eventTypeValue == EventType.ST)
            {
                ob.value = 0;
            }
            foreach (var collection in Collections.GlobalKeptEventCollectionList.Values)
            {
                if (collection.eventType != ob.eventTypeValue)
                {
                    continue;
                }
                // A negative result is the bitwise complement of the insertion point, so ~index
                // keeps the collection's order; a match inserts at its own index.
                int index = collection.BinarySearch(ob);
                if (index <= -1)
                {
                    index = ~index;
                }
                collection.Insert(index, ob);
            }
            return ob;
        }

		public static TimeSpan CalculateDurationFromStartEndSamples(long startSample, long endSample)
        {
            // Samples divided by the rate give seconds, e.g. 500 samples at 250 Hz is 2 s, or 2000
            // ms.
            return TimeSpan.FromSeconds((double)(endSample - startSample) / (double)FileData.SampleRate);
        }

		public static int CalculateHRFromStartEndSamples(long startSample, long endSample)
        {
            // Passes the sample count, not the end sample; Math.Round with 0 digits rounds halves
            // to even, so 72.5 becomes 72.
            return (int)Math.Round(HeartRateCalculator.GetHrForSampleRange(startSample, endSample - startSample), 0);
        }
    }
}
