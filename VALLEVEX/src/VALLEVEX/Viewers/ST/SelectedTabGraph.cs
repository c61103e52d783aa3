/*
 * Chooses the HR or RR graph tab; HR is default.
 */
namespace VALLEVEX.Viewers.ST
{
    public enum SelectedTabGraph
    {
        HR = 0,
        RR = 1
    }
}
