using System.Windows.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The events the analysis gives: whether the events list hides the types found no time
    /// (EventList), and how many beats of the atrial fibrillation events are marked for print after
    /// an analysis (MainView). The tree's Data item has no type of its own; it shows the events.
    /// </summary>
    public partial class DataSetupItem : UserControl, ISetupItem
    {
        public DataSetupItem()
        {
            InitializeComponent();
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type => SetupItemType.Events;

        public bool IsRestartRequierd { get; set; }

        public void Cancel()
        {
            hideEmptyEventsCheckBox.IsChecked = ProgramData.CurrentSetup.HideEmptyEvents;
            printAutoAmountUpDown.Value = ProgramData.CurrentSetup.EventsPrintAutoAmount;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.HideEmptyEvents = hideEmptyEventsCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.EventsPrintAutoAmount = (int)printAutoAmountUpDown.Value;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }
    }
}
