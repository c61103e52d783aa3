using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Sorts a ListView with a GridView by the column whose header was clicked: a first click
    /// sorts ascending, a second click on the same column descending.
    /// </summary>
    public class ListViewSortHelper
    {
        private GridViewColumnHeader lastHeader;
        private ListSortDirection lastDirection = ListSortDirection.Ascending;

        public void Sort(ListView listView, object headerSender)
        {
            GridViewColumnHeader header = headerSender as GridViewColumnHeader;
            if (header == null || header.Column == null)
                return;

            string sortBy = GetSortPath(header.Column);
            if (string.IsNullOrEmpty(sortBy))
                return;

            ListSortDirection direction = ListSortDirection.Ascending;
            if (header == lastHeader && lastDirection == ListSortDirection.Ascending)
                direction = ListSortDirection.Descending;

            ICollectionView view = CollectionViewSource.GetDefaultView(listView.ItemsSource ?? listView.Items);
            using (view.DeferRefresh())
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(sortBy, direction));
            }

            lastHeader = header;
            lastDirection = direction;
        }

        /// <summary>
        /// The bound property of the column, or its header text when it has no binding.
        /// </summary>
        private static string GetSortPath(GridViewColumn column)
        {
            Binding binding = column.DisplayMemberBinding as Binding;
            if (binding != null && binding.Path != null)
                return binding.Path.Path;

            return column.Header as string;
        }
    }
}
