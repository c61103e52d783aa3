namespace VALLEVEX.Viewers
{
	/// <summary>
	/// The base table as it is: every type disabled.
	/// </summary>
	public class CompatibilityAllEventsDisabled : BaseCompatibilityEventType
	{
	}
}
