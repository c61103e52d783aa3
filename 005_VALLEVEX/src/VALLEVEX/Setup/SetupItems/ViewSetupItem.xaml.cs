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
            // The controls start with the current setup.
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
            this.displaySizeUpDown.Value = (decimal)ProgramData.CurrentSetup.DisplaySize;
            this.emgCheckBox.IsChecked = ProgramData.CurrentSetup.EMG;
            this.mainsCheckBox.IsChecked = ProgramData.CurrentSetup.Noise;
            this.mains60Radio.IsChecked = ProgramData.CurrentSetup.Noise60;
            this.mains50Radio.IsChecked = !ProgramData.CurrentSetup.Noise60;
            this.baseLineCheckBox.IsChecked = ProgramData.CurrentSetup.BLF;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.DisplaySize = (double)this.displaySizeUpDown.Value;
            ProgramData.CurrentSetup.EMG = this.emgCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.Noise = this.mainsCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.Noise60 = this.mains60Radio.IsChecked.Value;
            ProgramData.CurrentSetup.BLF = this.baseLineCheckBox.IsChecked.Value;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }
    }
}
