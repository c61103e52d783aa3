#region Using directives

using System;
using System.Windows.Input;
using System.Runtime.CompilerServices;

#endregion

namespace VALLEVEX.Controls
{
	/// <summary>
	/// CommandViewModel.
	/// </summary>
	public class CommandViewModel : ICommand
	{
		#region Private Members

		/// <summary>
		/// A simple action to run.
		/// </summary>
		private readonly Action action;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="action">Action to run on Execute.</param>
		public CommandViewModel(Action action)
		{
			this.action = action;
		}
		#endregion

		#region ICommand Members

		/// <summary>
		/// Execute method.
		/// </summary>
		/// <param name="o">Object.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(object o)
		{
			// Runs the stored action every time, and passes the command parameter nowhere, so
			// bindings that supply a parameter get the same behaviour as those that do not.
			action();
		}

		/// <summary>
		/// CanExecute method.
		/// </summary>
		/// <param name="o">Object.</param>
		/// <returns>True, if execute allowed; False, if not.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanExecute(object o)
		{
			// Always true, so a bound control is never disabled by this command.
			return true;
		}

		/// <summary>
		/// CanExecuteChange event.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			// The accessors store nothing, so no handler is ever kept or raised. With CanExecute
			// always true there is no state change to report.
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}

			// Removing a handler is likewise a no-op, which is harmless because none was kept.
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		#endregion
	}
}
