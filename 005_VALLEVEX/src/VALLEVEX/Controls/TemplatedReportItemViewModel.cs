using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
namespace VALLEVEX.Controls
{
	public class TemplatedReportItemViewModel
	{
		readonly ICommand _command;

		public TemplatedReportItemViewModel()
		{
			_command = new CommandViewModel(delegate()
			{
				// Both handlers may be set; the parameterized one runs first and receives this
				// item, so one command can serve many menu items.
				if (HandlerParameterized != null) HandlerParameterized.Invoke(this);
				if (HandlerEmpty != null) HandlerEmpty();
			});
		}

		public string Description { get; set; }
		public string Code { get; set; }
		/// <summary>
		/// Child items let an entry act as a submenu.
		/// </summary>
		public ObservableCollection<TemplatedReportItemViewModel> MenuItems{ get; set; }
		public Action<TemplatedReportItemViewModel> HandlerParameterized { get; set; }
		public Action HandlerEmpty { get; set; }

		public ICommand Command { get { return _command; } }
	}

	
}
