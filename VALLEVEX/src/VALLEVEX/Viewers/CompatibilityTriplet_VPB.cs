namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityTriplet_VPB : BaseCompatibilityEventType
	{
		public CompatibilityTriplet_VPB()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Triplet_VPB);
		}
	}
}
