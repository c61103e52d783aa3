using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityVPB_Trigeminy : BaseCompatibilityEventType
	{
		public CompatibilityVPB_Trigeminy()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.VPB_Trigeminy);
		}
	}
}
