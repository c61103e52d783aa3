using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
	/// <summary>
	/// Adds no members; its table and handlers come from the base.
	/// </summary>
	public class CompatibilityVPB_Trigeminy : BaseCompatibilityEventType
	{
	}
}
