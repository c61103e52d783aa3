using System;
using System.Collections.Generic;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Collections
{
    [Serializable]
    public class EventCollection : List<EventObj>, ICloneable
    {
        /// <summary>
        /// Marker meaning ModifiedValue has not been set; both constructors start with it.
        /// </summary>
        public const int NOT_MODIFIED_VALUE = -1;

        private int m_OriginalMarkID;
        public EventType eventType;

        public int ModifiedValue
        {
            get { return m_OriginalMarkID; }
            set { m_OriginalMarkID = value; }
        }

        public EventCollection(EventType eventType)
        {
            this.ModifiedValue = NOT_MODIFIED_VALUE;
            this.eventType = eventType;
        }

        public EventCollection(EventType eventType, int capacity)
            : base(capacity)
        {
            this.ModifiedValue = NOT_MODIFIED_VALUE;
            this.eventType = eventType;
        }
        
        /// <summary>
        /// Hides List.Clear so clearing also releases capacity. Calls through a
        /// List&lt;EventObj&gt; reference reach the base Clear and keep capacity.
        /// </summary>
        new public void Clear()
        {
            base.Clear();
            this.TrimExcess();
        }


        /// <summary>
        /// Drops the events gathered in from other types (an event whose own type is not this
        /// collection's), keeping the collection's own events.
        /// </summary>
        public void ClearUnselected()
        {
            RemoveAll(evn => evn.eventTypeValue != eventType);
        }

        /// <summary>
        /// The number of global beats inside the events of this collection, each event counted
        /// from its start to its end sample.
        /// </summary>
        public int GetTotalBeatsAmount()
        {
            int total = 0;
            foreach (EventObj evn in this)
                total += VALLEVEX.Data.Static.Collections.GlobalBeatsList.GetBeatsInRange(evn.startSample, evn.endSample).Count;
            return total;
        }

        #region ICloneable Members

        /// <summary>
        /// Deep copy of the items, but ModifiedValue is not copied: the clone always starts as
        /// NOT_MODIFIED_VALUE.
        /// </summary>
        public object Clone()
        {
            EventCollection list = new EventCollection(this.eventType);
            foreach (var obj in this)
            {
                list.Add(obj.Clone());
            }
            return list;
        }

        #endregion
    }
}
