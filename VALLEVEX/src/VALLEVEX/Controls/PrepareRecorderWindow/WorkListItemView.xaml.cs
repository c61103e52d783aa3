/*
 * Shows work items in a list whose column headers sort it through a sort helper, and exposes the
 * selected row as a RecordData.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.PatientManager;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
	/// <summary>
	/// WorkListItemView.xaml에 대한 상호 작용 논리
	/// </summary>
	public partial class WorkListItemView : UserControl
	{
        private ListViewSortHelper sortHelper = new ListViewSortHelper();

		public WorkListItemView()
		{
			this.InitializeComponent();
		}

        private void CommonGridViewHeaderClick(object sender, RoutedEventArgs e)
        {
            sortHelper.Sort(worklistListView, sender);
        }

        /// <summary>
        /// Null when nothing is selected or the selected item is not a RecordData, because the as
        /// cast yields null instead of throwing.
        /// </summary>
        public RecordData SelectedData
        {
            get
            {
                return worklistListView.SelectedItem as RecordData;
            }
        }
	}
}
