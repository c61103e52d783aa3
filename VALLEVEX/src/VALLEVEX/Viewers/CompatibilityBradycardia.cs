namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityBradycardia : BaseCompatibilityEventType
	{
		public CompatibilityBradycardia()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Bradycardia);
		}
	}
}
