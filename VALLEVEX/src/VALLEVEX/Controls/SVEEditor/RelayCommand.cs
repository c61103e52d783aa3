using System;
using System.Windows.Input;

namespace VALLEVEX.Controls.SVEEditor
{
	/// <summary>
	/// A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The default return value for the CanExecute method is 'true'.
	/// </summary>
	public class RelayCommand : ICommand
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="RelayCommand"/>.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <exception cref="ArgumentNullException">If the execute argument is null.</exception>
		public RelayCommand(Action<Object> execute)
			: this(execute, null)
		{
		}

		/// <summary>
		/// Creates a new command.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <param name="canExecute">The execution status logic.</param>
		public RelayCommand(Action<Object> execute, Predicate<Object> canExecute)
		{
			// Rejecting a null execute here means Execute can call the delegate without checking
			// it.
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}
		#endregion // Constructors

		#region ICommand Members

		public bool CanExecute(object parameter)
		{
			// With no predicate, the command is always enabled.
			if (_canExecute == null)
				return true;
			if (_canExecute.Invoke(parameter))
				return true;
			return false;
		}

		/// <summary>
		/// Handlers are forwarded to CommandManager.RequerySuggested, so WPF re-queries CanExecute
		/// on its own requery cycle rather than when this command raises an event. To refresh the
		/// state manually, call CommandManager.InvalidateRequerySuggested.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(Object parameter)
		{
			_execute(parameter);
		}

		#endregion

		#region Fields

		readonly Action<Object> _execute;
		readonly Predicate<Object> _canExecute;
		#endregion // Fields
	}
}
