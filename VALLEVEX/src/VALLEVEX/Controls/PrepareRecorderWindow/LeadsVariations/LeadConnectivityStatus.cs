/*
 * Two-state lead flag; OFF is 0, so a default value reads as OFF.
 */
namespace VALLEVEX.Controls.PrepareRecorderWindow.LeadsVariations
{
    public enum LeadConnectivityStatus
    {
        OFF = 0,
        ON = 1
    }
}
