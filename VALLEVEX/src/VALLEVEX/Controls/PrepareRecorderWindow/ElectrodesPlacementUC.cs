using System.Windows.Controls;
using VALLEVEX.IO.NVECGWrapper;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    /// <summary>
    /// Tells which cable and channel set the connected recorder uses, so the electrodes can be
    /// placed for it.
    /// </summary>
    public class ElectrodesPlacementUC : UserControl
    {
        private readonly TextBlock placementText = new TextBlock();

        public ElectrodesPlacementUC()
        {
            Content = placementText;
        }

        public ChannelsAmount ChannelsAmount { get; private set; }

        public CableWiresAmount WiresAmount { get; private set; }

        public void SetUP(ChannelsAmount channelsAmount, CableWiresAmount wiresAmount)
        {
            ChannelsAmount = channelsAmount;
            WiresAmount = wiresAmount;
            placementText.Text = string.Format("{0} / {1}", (int)wiresAmount, (int)channelsAmount);
        }
    }
}
