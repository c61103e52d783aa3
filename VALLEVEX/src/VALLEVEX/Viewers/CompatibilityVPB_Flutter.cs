namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityVPB_Flutter : BaseCompatibilityEventType
	{
		public CompatibilityVPB_Flutter()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.VPB_Flutter);
		}
	}
}
