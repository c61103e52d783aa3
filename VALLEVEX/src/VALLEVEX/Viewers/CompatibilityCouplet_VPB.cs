namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityCouplet_VPB : BaseCompatibilityEventType
	{
		public CompatibilityCouplet_VPB()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Couplet_VPB);
		}
	}
}
