/*
 * Maps seven lead-off counter indices onto slots of the inherited _leadOffCountersNotSorted array.
 * Indices 0–5 go to slots 6–11, and index 6 goes to slot 3. The getter and the zeroing method
 * repeat the same table, so both must change together.
 */
using System;

namespace VALLEVEX.IO.NVECGWrapper
{
    public sealed class LeadsState3Channels : AbstractLeadsState
    {
        /// <summary>
        /// This must match the seven non-throwing switch arms, indices 0 through 6.
        /// </summary>
        public override Int32 LeadOffCountersAmount
        {
            get { return 7; }
        }

        /// <summary>
        /// For example, index 6 reads slot 3, while index 5 reads slot 11. Index 7 or above, and
        /// any negative index, throws.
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
                6 => _leadOffCountersNotSorted[3],
                _ => throw new IndexOutOfRangeException("ERROR INDEX OUT OF RANGE"),
            };
        }

        /// <summary>
        /// This clears the same slot that GetLeadOffCounter returns for each index.
        /// ZeroLeadOffCounter(6) sets slot 3 to 0.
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
                    _leadOffCountersNotSorted[3] = 0;
                    break;
                default:
                    // An out-of-range index throws the same exception as GetLeadOffCounter.
                    throw new IndexOutOfRangeException("ERROR INDEX OUT OF RANGE");
            }
        }
    }
}
