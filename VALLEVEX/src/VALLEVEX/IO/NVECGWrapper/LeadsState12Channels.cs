/*
 * Maps ten lead-off counter indices onto slots of the inherited _leadOffCountersNotSorted array.
 * Indices 0–5 go to slots 6–11, and indices 6–9 go to slots 0, 2, 1 and 3. GetLeadOffCounter and
 * ZeroLeadOffCounter repeat the same table, so a change to one must be made in the other.
 */
using System;

namespace VALLEVEX.IO.NVECGWrapper
{
    public sealed class LeadsState12Channels : AbstractLeadsState
    {
        /// <summary>
        /// This must equal the number of non-throwing switch arms, so that a loop from 0 to
        /// LeadOffCountersAmount−1 stays in range.
        /// </summary>
        public override Int32 LeadOffCountersAmount
        {
            get { return 10; }
        }

        /// <summary>
        /// Index 7 reads slot 2 and index 8 reads slot 1, so the order here is not the slot order.
        /// Negative indices and indices of 10 or more reach the throwing arm.
        /// </summary>
        public override Int32 GetLeadOffCounter(Int32 index)
        {
            return index switch
            {
                0 => _leadOffCountersNotSorted[6],
                1 => _leadOffCountersNotSorted[7],
                2 => _leadOffCountersNotSorted[8],
                3 => _leadOffCountersNotSorted[9],
                4 => _leadOffCountersNotSorted[10],
                5 => _leadOffCountersNotSorted[11],
                6 => _leadOffCountersNotSorted[0],
                7 => _leadOffCountersNotSorted[2],
                8 => _leadOffCountersNotSorted[1],
                9 => _leadOffCountersNotSorted[3],
                _ => throw new IndexOutOfRangeException("ERROR INDEX OUT OF RANGE"),
            };
        }

        /// <summary>
        /// This clears exactly the slot that GetLeadOffCounter reads for the same index. For
        /// example, ZeroLeadOffCounter(6) clears slot 0, so GetLeadOffCounter(6) then returns 0.
        /// </summary>
        public override void ZeroLeadOffCounter(Int32 index)
        {
            switch (index)
            {
                case 0:
                    _leadOffCountersNotSorted[6] = 0;
                    break;
                case 1:
                    _leadOffCountersNotSorted[7] = 0;
                    break;
                case 2:
                    _leadOffCountersNotSorted[8] = 0;
                    break;
                case 3:
                    _leadOffCountersNotSorted[9] = 0;
                    break;
                case 4:
                    _leadOffCountersNotSorted[10] = 0;
                    break;
                case 5:
                    _leadOffCountersNotSorted[11] = 0;
                    break;
                case 6:
                    _leadOffCountersNotSorted[0] = 0;
                    break;
                case 7:
                    _leadOffCountersNotSorted[2] = 0;
                    break;
                case 8:
                    _leadOffCountersNotSorted[1] = 0;
                    break;
                case 9:
                    _leadOffCountersNotSorted[3] = 0;
                    break;
                default:
                    // The exception type and message match GetLeadOffCounter, so callers see one
                    // error for a bad index whichever method they call.
                    throw new IndexOutOfRangeException("ERROR INDEX OUT OF RANGE");
            }
        }

    }
}
