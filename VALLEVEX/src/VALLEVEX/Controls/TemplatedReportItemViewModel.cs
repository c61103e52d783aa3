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

		/// <summary>
		/// An entry of the report-template field menu: the placeholder text it inserts and the
		/// pack URI of its icon.
		/// </summary>
		public TemplatedReportItemViewModel(string code, string imagePath) : this()
		{
			Code = code;
			ImagePath = imagePath;
		}

		public string Description { get; set; }
		public string Code { get; set; }
		public string ImagePath { get; set; }
		/// <summary>
		/// Child items let an entry act as a submenu.
		/// </summary>
		public ObservableCollection<TemplatedReportItemViewModel> MenuItems{ get; set; }
		public Action<TemplatedReportItemViewModel> HandlerParameterized { get; set; }
		public Action HandlerEmpty { get; set; }

		public ICommand Command { get { return _command; } }
	}

	
}
