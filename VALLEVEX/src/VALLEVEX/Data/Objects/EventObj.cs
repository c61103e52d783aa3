/*
 * EventObj holds one event as a range of samples, with a point of interest, a value, a print flag,
 * a label, a type, a tag and a source; it is marked serializable, and the Selected flag is
 * excluded from serialization. The constructors put the point of interest at the middle of the
 * range unless the caller supplies one. CompareTo orders events by start sample, then by end
 * sample. GetOrderIndex gives each event type a fixed rank, and sortByEventCollectionByType uses
 * that rank to order whole event collections by their type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using VALLEVEX.Data.Collections;

namespace VALLEVEX.Data.Objects
{
    /// <summary>
    /// Definition of a 301 event
    /// This class allows to create an object of EventObj type, holding all informations known about an event.
    /// It is used by the EventCollection class to create a list of events
    /// </summary>
    [Serializable]
    public class EventObj : IComparable<EventObj>
    {
        private long _startSample;
        private long _endSample;
        /// <summary>
        /// Starts at -1, but every public constructor and Clone overwrite it, so an event built
        /// through them never keeps this default.
        /// </summary>
        private long _interesSample = -1;
        /// <summary>
        /// Stays -1 unless the eight-argument constructor or the setter supplies a value.
        /// </summary>
        private double _value = -1;
        private bool _print;
        private string _label = String.Empty;
        private EventType _eventTypeValue = EventType.Not_Event;
        private string _tag = String.Empty;
        private EventSources _eventSource = EventSources.Events;

        #region Properties
        public long startSample
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _startSample;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _startSample = value;
            }
        }
        public long endSample
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _endSample;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _endSample = value;
            }
        }
        public long interesSample
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _interesSample;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _interesSample = value;
            }
        }
        public double value
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _value = value;
            }
        }

        public bool print
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _print;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _print = value;
            }
        }
        /// <summary>
        /// Derived from the range with no check on order: start 100 and end 250 give 150, and an
        /// end below the start gives a negative duration.
        /// </summary>
        public long durationSamples
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return endSample - startSample;
            }
        }
        public string label
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _label;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _label = value;
            }
        }
        public EventType eventTypeValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _eventTypeValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _eventTypeValue = value;
            }
        }
        public string tag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _tag;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _tag = value;
            }
        }
        public EventSources eventSource
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _eventSource;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _eventSource = value;
            }
        }

        #endregion

        /// <summary>Other names the viewers use for the fields above.</summary>
        public long StartSample
        {
            get { return startSample; }
            set { startSample = value; }
        }

        public long EndSample
        {
            get { return endSample; }
            set { endSample = value; }
        }

        public long sample
        {
            get { return interesSample; }
            set { interesSample = value; }
        }

        public EventType eventType
        {
            get { return eventTypeValue; }
            set { eventTypeValue = value; }
        }

        /// <summary>Marked in the event list (not saved).</summary>
        [field: NonSerialized]
        public bool Selected { get; set; }

        #region Constructors
        /// <summary>
        /// Used only by Clone, which sets every field itself and so skips the midpoint step of the
        /// public constructors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EventObj()
        {
        }

        /// <summary>
        /// Creates an event with all known information.
        /// </summary>
        /// <param name="StartSample">start sample of the event</param>
        /// <param name="EndSample">end sample of the event</param>
        /// <param name="Print">if it should be printed</param>
        /// <param name="Label">label used for the event (i.e./ Max HR, Min SPO2)</param>
        /// <param name="EventTypeValue">type of the event</param>
        /// <param name="EventSource">source of the event</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventObj(long StartSample, long EndSample, bool Print, string Label, EventType EventTypeValue, EventSources EventSource)
        {
            startSample = StartSample;
            endSample = EndSample;
            // Integer division truncates, so start 100 and end 251 give 175. This uses the values
            // just assigned, so it must follow the two lines above.
            interesSample = (startSample + endSample) / 2;
            print = Print;
            label = Label;
            eventTypeValue = EventTypeValue;
            eventSource = EventSource;
        }
        /// <summary>
        /// Creates an event the user made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventObj(long StartSample, long EndSample, bool Print, string Label, EventType EventTypeValue)
            : this(StartSample, EndSample, Print, Label, EventTypeValue, EventSources.User)
        {
        }

        /// <summary>
        /// Creates an event with its point of interest and value given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventObj(long StartSample, long EndSample, long InteresSample, double Value, bool Print, string Label, EventType EventTypeValue, EventSources EventSource)
            : this(StartSample, EndSample, Print, Label, EventTypeValue, EventSource)
        {
            interesSample = InteresSample;
            value = Value;
        }
        #endregion

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventObj Clone()
        {
            EventObj returnValue = new EventObj();
            returnValue.startSample = startSample;
            returnValue.endSample = endSample;
            returnValue.interesSample = interesSample;
            returnValue.value = value;
            returnValue.label = label;
            returnValue.eventTypeValue = eventTypeValue;
            returnValue.tag = tag;
            returnValue.print = print;
            returnValue.eventSource = eventSource;
            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetOrderIndex(EventType evt)
        {
            switch(evt)
            {
                case EventType.Pause:
                    return 0;
                case EventType.Symptoms_Button:
                    return 1;
                case EventType.VPB_Fibrillation:
                    return 2;
                case EventType.VPB_Tachycardia:
                    return 3;
                case EventType.VPB_Flutter:
                    return 4;
                case EventType.Triplet_VPB:
                    return 5;
                case EventType.Couplet_VPB:
                    return 6;
                case EventType.VPB_Bigeminy:
                    return 7;
                case EventType.VPB_Trigeminy:
                    return 8;
                case EventType.VPB:
                    return 9;
                case EventType.Atrial_Fibrillation:
                    return 10;
                case EventType.SVE_Run:
                    return 11;
                case EventType.Couplet_SVE:
                    return 12;
                case EventType.SVE:
                    return 13;
                case EventType.Paced_Beat:
                    return 14;
                case EventType.Unconducted_Pacer:
                    return 15;
                case EventType.ST:
                    return 16;
                case EventType.Tachycardia:
                    return 17;
                case EventType.Bradycardia:
                    return 18;
                case EventType.Max_RR:
                    return 19;
                case EventType.Min_RR:
                    return 20;
                case EventType.Max_HR:
                    return 21;
                case EventType.Min_HR:
                    return 22;
            }

            // Default - Any other event
            return 99;
        }
        #endregion

        #region IComparable<EventObj> Members

        /// <summary>
        /// The explicit interface member forwards to the public CompareTo, so sorting through
        /// IComparable and calling CompareTo directly give the same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        int IComparable<EventObj>.CompareTo(EventObj other)
        {
            return CompareTo(other);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(EventObj other)
        {
            // return 1 if current comes after the comparand
            if (startSample > other.startSample)
            {
                return 1;
            }

            // return -1 incase current comes before comparand object
            else if (startSample < other.startSample)
            {
                return -1;
            }
            else
            {
                if (endSample > other.endSample)
                {
                    return 1;
                }
                else if (endSample < other.endSample)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

    }

    /// <summary>
    /// Comparer class used to sort events by type
    /// used to print the summary report
    /// </summary>
    public class sortByEventCollectionByType : IComparer<EventCollection>
    {
        /// <summary>
        /// Sorts collections by the rank of their eventType; collections whose types are both
        /// unlisted tie at 0. The rank is computed again for each comparison in the condition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(EventCollection x, EventCollection y)
        {
            if (EventObj.GetOrderIndex(x.eventType) > EventObj.GetOrderIndex(y.eventType))
                return 1;
            else if (EventObj.GetOrderIndex(x.eventType) < EventObj.GetOrderIndex(y.eventType))
                return -1;
            else
                return 0;
        }
    }
}
