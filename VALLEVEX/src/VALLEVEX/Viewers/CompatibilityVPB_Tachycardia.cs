namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityVPB_Tachycardia : BaseCompatibilityEventType
	{
		public CompatibilityVPB_Tachycardia()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.VPB_Tachycardia);
		}
	}
}
