using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityST : BaseCompatibilityEventType
	{
		public CompatibilityST()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.ST);
		}
	}
}
