/*
 * Orders VisualEvent objects by duration, longest first, through the IComparer<object> contract.
 */
using VALLEVEX.Test.Old;
using System.Collections;
using System.Collections.Generic;

namespace Sorting.ByDuration
{
   class EventDurationComparer : IComparer<object>
    {
       public int Compare(object a, object b)
       {
           // A larger duration returns -1, so it sorts before shorter ones.
           if (((VisualEvent)a).duration > ((VisualEvent)b).duration) return -1;
           if (((VisualEvent)a).duration < ((VisualEvent)b).duration) return 1;
           return 0;          
           }
        
    }
}
