using System;
using System.Collections.Generic;

namespace VALLEVEX.IO.NR_Recorder.Record.Section6
{
    /// <summary>
    /// The events of an event signal packet, 16 bytes each: sample number (4), type code (2,
    /// signed), 7 data bytes and 3 reserved. For a lead connection change data byte 0 is
    /// non-zero when the cable is connected; for a clock event the data bytes are day, month,
    /// century, year, hour, minute, second.
    /// </summary>
    public class NR_Events
    {
        public const int EventSize = 16;

        public List<NR_Event> EventsSamplesArray { get; private set; }

        public NR_Events()
        {
            EventsSamplesArray = new List<NR_Event>();
        }

        internal void Parse(byte[] data)
        {
            for (int offset = 0; offset + EventSize <= data.Length; offset += EventSize)
            {
                var ev = new NR_Event();
                ev.SampleNumber = BitConverter.ToUInt32(data, offset);
                ev.EventsTypesCode = (EventsTypesCodes)BitConverter.ToInt16(data, offset + 4);
                if (ev.EventsTypesCode == EventsTypesCodes.AutomaticLeadConnectionStatusChange)
                {
                    ev.IsCableConnected = data[offset + 6] != 0;
                }
                else if (ev.EventsTypesCode == EventsTypesCodes.AutomaticDateTimeRealTimeClockEvent)
                {
                    ev.RTCDateTime = new DateTime(data[offset + 8] * 100 + data[offset + 9], data[offset + 7], data[offset + 6],
                                                  data[offset + 10], data[offset + 11], data[offset + 12]);
                }
                EventsSamplesArray.Add(ev);
            }
        }
    }

    public class NR_Event
    {
        public uint SampleNumber { get; internal set; }
        public EventsTypesCodes EventsTypesCode { get; internal set; }
        public bool IsCableConnected { get; internal set; }
        public DateTime RTCDateTime { get; internal set; }
    }
}
