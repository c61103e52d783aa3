using System.Windows.Controls;
using VALLEVEX.IO.NVECGWrapper;

namespace VALLEVEX.Controls.PrepareRecorderWindow.LeadsVariations
{
    /// <summary>
    /// Shows whether each lead of the recorder's cable is connected. Lead indexes are the display
    /// positions of the device's lead-off counters.
    /// </summary>
    public abstract class AbstractLeadsConnectivityUC : UserControl
    {
        public abstract int LeadsAmount { get; }

        public abstract void SetLeadOffStatus(int leadIndex, LeadConnectivityStatus status);
    }

    /// <summary>
    /// Builds the lead view for a cable's wire count and colour coding.
    /// </summary>
    public class AbstractLeadsConnectivityUCCreator
    {
        public AbstractLeadsConnectivityUC Create(CableWiresAmount wiresAmount, LeadColorCoding colorCoding)
        {
            return new LeadsConnectivityUC((int)wiresAmount, colorCoding);
        }
    }
}
