namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityPaced_Beat : BaseCompatibilityEventType
	{
		public CompatibilityPaced_Beat()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Paced_Beat);
		}
	}
}
