namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Every other type is allowed, with the handler the base assigns to that target type.
	/// </summary>
	public class CompatibilityAtrial_Fibrillation : BaseCompatibilityEventType
	{
		public CompatibilityAtrial_Fibrillation()
		{
			AllowAllExcept(VALLEVEX.Data.EventType.Atrial_Fibrillation);
		}
	}
}
