using System.Windows.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The screen's diagonal, which sizes the ECG grid in millimetres (ScreenMetrics), and the
    /// filters of the signal: EMG, mains at 50 or 60 Hz (the mains frequency the analysis takes
    /// too) and baseline. The recording is filtered again when the setup closes with a changed
    /// filter (Setup.Window_Closing).
    /// </summary>
    public partial class ViewSetupItem : UserControl, ISetupItem
    {
        public ViewSetupItem()
        {
            InitializeComponent();
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type => SetupItemType.View;

        public bool IsRestartRequierd { get; set; }

        public void Cancel()
        {
            displaySizeUpDown.Value = (decimal)ProgramData.CurrentSetup.DisplaySize;
            emgCheckBox.IsChecked = ProgramData.CurrentSetup.EMG;
            mainsCheckBox.IsChecked = ProgramData.CurrentSetup.Noise;
            mains60Radio.IsChecked = ProgramData.CurrentSetup.Noise60;
            mains50Radio.IsChecked = !ProgramData.CurrentSetup.Noise60;
            baseLineCheckBox.IsChecked = ProgramData.CurrentSetup.BLF;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.DisplaySize = (double)displaySizeUpDown.Value;
            ProgramData.CurrentSetup.EMG = emgCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.Noise = mainsCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.Noise60 = mains60Radio.IsChecked.Value;
            ProgramData.CurrentSetup.BLF = baseLineCheckBox.IsChecked.Value;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }
    }
}
