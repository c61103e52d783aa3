/*
 * Block marker codes start at 1; no member has the default 0.
 */
namespace VALLEVEX.IO.NR_Recorder.Record.Section5
{
    public enum MarkerTypes
    {
        ValidBlock = 1,
        ValidLastBlock = 2,
        InvalidBlock = 3
    }
}
