using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilitySVE_Run : BaseCompatibilityEventType
	{
		public CompatibilitySVE_Run()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.SVE_Run);
		}
	}
}
