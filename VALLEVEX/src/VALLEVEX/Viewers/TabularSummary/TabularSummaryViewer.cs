using System.Linq;
using System.Windows.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers.TabularSummary
{
    /// <summary>
    /// The tabular summary of the study: one row per event type with the number of its events,
    /// as in the report's tabular events section. The rows are those of the study shown when the
    /// viewer is shown (the Tabular tab, after each analysis or edit).
    /// </summary>
    public class TabularSummaryViewer : UserControl
    {
        public TabularSummaryViewer()
        {
            DataGrid table = new DataGrid();
            table.IsReadOnly = true;
            Loaded += (sender, e) => table.ItemsSource = Collections.GlobalEventCollectionList
                .Select(events => new { Type = events.eventType, events.Count })
                .ToList();
            Content = table;
        }
    }
}
