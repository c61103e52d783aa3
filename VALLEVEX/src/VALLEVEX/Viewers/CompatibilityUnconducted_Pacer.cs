using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityUnconducted_Pacer : BaseCompatibilityEventType
	{
		public CompatibilityUnconducted_Pacer()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Unconducted_Pacer);
		}
	}
}
