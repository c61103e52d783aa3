using System.Collections.Generic;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Holds the table of event types that an event may be changed to, each paired with its change
	/// handler.
	/// </summary>
	public abstract class BaseCompatibilityEventType
	{
		private List<AllowableEventType> _rowElements;

		public List<AllowableEventType> GetRowElements()
		{
			return _rowElements;
		}

		/// <summary>
		/// Replaces only the first row whose type matches, keeping its position. It throws if the
		/// type is not already in the table.
		/// </summary>
		protected void AssignChangeBeatHandler(Data.EventType eventType, IChangeHandler handler)
		{
			for (int i = 0; i < _rowElements.Count; i++)
			{
				if (_rowElements[i].EventType.Equals(eventType))
				{
					_rowElements[i] = new AllowableEventType(eventType, handler);
					return;
				}
			}
			throw new System.Exception(string.Format("Type {0} does not found in the compatibility list",eventType));
		}

		/// <summary>
		/// Assigns a handler that changes only the event type.
		/// </summary>
		protected void AssignChangeEventHandler(Data.EventType eventType)
		{
			AssignChangeBeatHandler(eventType, new ChangeEventType(eventType));
		}

		protected void AssignChangeEventAndBeatHandler(Data.EventType eventType,
			Data.Annotation annotation)
		{
			AssignChangeBeatHandler(eventType, new ChangeEventTypeAndBeatAnnotation(eventType,
				annotation));
		}

		/// <summary>
		/// Beats are re-labelled only for user events holding at most amountOfBeats inner beats.
		/// </summary>
		protected void AssignChangeEventAndBeatOrOnlyEventHandler(Data.EventType eventType,
			Data.Annotation annotation, int amountOfBeats)
		{
			AssignChangeBeatHandler(eventType, new ChangeEventTypeAndBeatAnnotationOrOnlyEventType(eventType,
				annotation, amountOfBeats));
		}
	}
}
