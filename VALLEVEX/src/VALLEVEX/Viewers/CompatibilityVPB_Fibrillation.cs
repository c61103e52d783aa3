namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityVPB_Fibrillation : BaseCompatibilityEventType
	{
		public CompatibilityVPB_Fibrillation()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.VPB_Fibrillation);
		}
	}
}
