namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityCouplet_SVE : BaseCompatibilityEventType
	{
		public CompatibilityCouplet_SVE()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Couplet_SVE);
		}
	}
}
