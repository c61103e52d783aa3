using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityUserEvent : BaseCompatibilityEventType
	{
		public CompatibilityUserEvent()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.UserDefined);
		}
	}
}
