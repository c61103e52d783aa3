using System.Windows.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// Whether the events list hides empty types, and how many atrial fibrillation beats are
    /// marked for print after an analysis; the tree's Data item shows it.
    /// </summary>
    public partial class DataSetupItem : UserControl, ISetupItem
    {
        bool isRestartRequierd;

        public DataSetupItem()
        {
            InitializeComponent();
            Cancel();
        }

        public SetupItemType Type
        {
            get { return SetupItemType.Events; }
        }

        public bool IsRestartRequierd
        {
            get { return this.isRestartRequierd; }
            set { this.isRestartRequierd = value; }
        }

        public void Cancel()
        {
            this.hideEmptyEventsCheckBox.IsChecked = ProgramData.CurrentSetup.HideEmptyEvents;
            this.printAutoAmountUpDown.Value = ProgramData.CurrentSetup.EventsPrintAutoAmount;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.HideEmptyEvents = this.hideEmptyEventsCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.EventsPrintAutoAmount = (int)this.printAutoAmountUpDown.Value;
        }

        public void CheckSavePreconditions() { }
    }
}
