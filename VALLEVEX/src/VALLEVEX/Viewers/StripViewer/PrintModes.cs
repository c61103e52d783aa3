/*
 * Strip print modes, plain print or print with remarks, each with localized display text.
 */
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers.StripViewer
{
    public enum PrintModes
    {
        [DisplayString("Print", ResourceKey = "PrintModeShort")]
        Short = 0,

        [DisplayString("Print with remarks", ResourceKey = "PrintModeShortRemarks")]
        ShortRemarks = 1
    }
}
