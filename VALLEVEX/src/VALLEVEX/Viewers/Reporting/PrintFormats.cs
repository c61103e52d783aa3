/*
 * Print formats whose numeric values equal their span in minutes, each with display text.
 */
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers.Reporting
{
    public enum PrintFormats
    {
        [DisplayString("1 hour", ResourceKey = "Hour1")]
        min60 = 60,

        [DisplayString("30 minutes", ResourceKey = "Minutes30")]
        min30 = 30,

        [DisplayString("15 minutes", ResourceKey = "Minutes15")]
        min15 = 15
    }
}
