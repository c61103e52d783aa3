/*
 * Orders VisualEvent objects by their current event's value, highest first by default.
 */
using VALLEVEX.Test.Old;
using System.Collections.Generic;

namespace Sorting.ByValue
{
   class EventValueComparer : IComparer<object>
    {
       private bool reverseOrder;

       public int Compare(object a, object b)
       {
           int result = 0;
           if (((VisualEvent)a).CurrentEvent.value > ((VisualEvent)b).CurrentEvent.value) result = -1;
           if (((VisualEvent)a).CurrentEvent.value < ((VisualEvent)b).CurrentEvent.value) result = 1;
           // Negating swaps the order: values 5 and 3 give -1, or 1 when reversed.
           return reverseOrder ? -result : result;
       }
    }
}
