/*
 * Implements DoChange with an empty body, so calling it leaves the selected events untouched.
 */
using System.Collections.Generic;
using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	public class NullChangeHandler : IChangeHandler

	{
		public void DoChange(List<Data.Objects.EventObj> selectedEvents, bool shallChangeEventType = true, bool isEventNewlyCreated = false)
		{
			//just do nothing
		}
	}
}
