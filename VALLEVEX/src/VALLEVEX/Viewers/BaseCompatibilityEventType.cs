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

		/// <summary>
		/// The types an event can be changed to, in menu order.
		/// </summary>
		private static readonly Data.EventType[] changeableTypes =
		{
			Data.EventType.Pause, Data.EventType.Bradycardia, Data.EventType.Tachycardia,
			Data.EventType.Atrial_Fibrillation, Data.EventType.ST, Data.EventType.Paced_Beat,
			Data.EventType.Unconducted_Pacer, Data.EventType.VPB, Data.EventType.Couplet_VPB,
			Data.EventType.Triplet_VPB, Data.EventType.VPB_Tachycardia, Data.EventType.VPB_Flutter,
			Data.EventType.VPB_Fibrillation, Data.EventType.VPB_Bigeminy, Data.EventType.VPB_Trigeminy,
			Data.EventType.SVE, Data.EventType.Couplet_SVE, Data.EventType.SVE_Run,
			Data.EventType.Custom, Data.EventType.UserDefined
		};

		/// <summary>
		/// Starts the table with every changeable type disabled; the subclasses enable theirs.
		/// </summary>
		protected BaseCompatibilityEventType()
		{
			_rowElements = new List<AllowableEventType>(changeableTypes.Length);
			foreach (Data.EventType eventType in changeableTypes)
			{
				_rowElements.Add(new AllowableEventType(eventType));
			}
		}

		/// <summary>
		/// Enables every type but the event's own. Single-beat types relabel the beats (V, S, P);
		/// couplets and triplets relabel the beats of short user events only; atrial fibrillation
		/// turns its S beats into N (ChangeBeatAnnotation); a pause deletes the beats; the others
		/// change the event type only.
		/// </summary>
		protected void AllowAllExcept(Data.EventType ownType)
		{
			foreach (Data.EventType eventType in changeableTypes)
			{
				if (eventType == ownType)
				{
					continue;
				}
				switch (eventType)
				{
					case Data.EventType.VPB:
						AssignChangeEventAndBeatHandler(eventType, Data.Annotation.V);
						break;
					case Data.EventType.SVE:
						AssignChangeEventAndBeatHandler(eventType, Data.Annotation.S);
						break;
					case Data.EventType.Paced_Beat:
						AssignChangeEventAndBeatHandler(eventType, Data.Annotation.P);
						break;
					case Data.EventType.Atrial_Fibrillation:
						AssignChangeEventAndBeatHandler(eventType, Data.Annotation.N);
						break;
					case Data.EventType.Couplet_VPB:
						AssignChangeEventAndBeatOrOnlyEventHandler(eventType, Data.Annotation.V, 2);
						break;
					case Data.EventType.Triplet_VPB:
						AssignChangeEventAndBeatOrOnlyEventHandler(eventType, Data.Annotation.V, 3);
						break;
					case Data.EventType.Couplet_SVE:
						AssignChangeEventAndBeatOrOnlyEventHandler(eventType, Data.Annotation.S, 2);
						break;
					case Data.EventType.Pause:
						AssignChangeBeatHandler(eventType, new ChangeDeleteBeatsPause());
						break;
					default:
						AssignChangeEventHandler(eventType);
						break;
				}
			}
		}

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
