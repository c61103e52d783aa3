/*
 * Base class for lead state: it fixes a twelve-entry lead-off counter array that ReadECG exchanges
 * with the driver.
 */
namespace VALLEVEX.IO.NVECGWrapper
{
    public abstract class AbstractLeadsState
    {
        public readonly int[] _leadOffCountersNotSorted;

        public AbstractLeadsState()
        {
            _leadOffCountersNotSorted = new int[12];
        }
        public abstract int GetLeadOffCounter(int index);
        public abstract void ZeroLeadOffCounter(int index);
        public abstract int LeadOffCountersAmount { get; }
    }
}
