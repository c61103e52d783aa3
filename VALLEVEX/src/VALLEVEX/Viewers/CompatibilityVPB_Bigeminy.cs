namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityVPB_Bigeminy : BaseCompatibilityEventType
	{
		public CompatibilityVPB_Bigeminy()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.VPB_Bigeminy);
		}
	}
}
