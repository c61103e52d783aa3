/*
 * Orders VisualEvent objects by their current event's start sample, earliest first, through
 * IComparer<object>.
 */
using VALLEVEX.Test.Old;
using System.Collections.Generic;

namespace Sorting.ByStartSample
{
   class EventStartSampleComparer : IComparer<object>
    {
       public int Compare(object a, object b)
       {
           // A later start returns 1, so it sorts after earlier ones; ties give 0.
           if (((VisualEvent)a).CurrentEvent.startSample > ((VisualEvent)b).CurrentEvent.startSample) return 1;
           if (((VisualEvent)a).CurrentEvent.startSample < ((VisualEvent)b).CurrentEvent.startSample) return -1;
           return 0;
       }
    }
}
