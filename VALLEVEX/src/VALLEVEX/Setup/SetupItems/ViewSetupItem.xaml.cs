using System.Windows.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The screen's diagonal (the millimetre grid of ScreenMetrics) and the signal filters: EMG,
    /// mains at 50 or 60 Hz, baseline; Setup.Window_Closing filters the recording again on a change.
    /// </summary>
    public partial class ViewSetupItem : UserControl, ISetupItem
    {
        bool isRestartRequierd;

        public ViewSetupItem()
        {
            InitializeComponent();
            Cancel();
        }

        public SetupItemType Type
        {
            get { return SetupItemType.View; }
        }

        public bool IsRestartRequierd
        {
            get { return this.isRestartRequierd; }
            set { this.isRestartRequierd = value; }
        }

        public void Cancel()
        {
            var setup = ProgramData.CurrentSetup;
            this.displaySizeUpDown.Value = (decimal)setup.DisplaySize;
            this.emgCheckBox.IsChecked = setup.EMG;
            this.mainsCheckBox.IsChecked = setup.Noise;
            this.mains60Radio.IsChecked = setup.Noise60;
            this.mains50Radio.IsChecked = !setup.Noise60;
            this.baseLineCheckBox.IsChecked = setup.BLF;
        }

        public void Apply()
        {
            var setup = ProgramData.CurrentSetup;
            setup.DisplaySize = (double)this.displaySizeUpDown.Value;
            setup.EMG = this.emgCheckBox.IsChecked.Value;
            setup.Noise = this.mainsCheckBox.IsChecked.Value;
            setup.Noise60 = this.mains60Radio.IsChecked.Value;
            setup.BLF = this.baseLineCheckBox.IsChecked.Value;
        }

        public void CheckSavePreconditions() { }
    }
}
