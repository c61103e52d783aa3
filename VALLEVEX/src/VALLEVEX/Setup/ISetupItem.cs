/*
 * Setup page contract: report its type and restart need, and cancel, apply or check save
 * preconditions.
 */
namespace VALLEVEX.Setup
{
    public interface ISetupItem
    {
        SetupItemType Type { get; }

        bool IsRestartRequierd { get; set; }

        void Cancel();

        void Apply();

        void CheckSavePreconditions();
    }

    public enum SetupItemType
    {
        Main = 0,
        View = 1,
        Save = 2,
        PrintGenerator = 3,
        Algorithm = 4,
        GDT = 5,
        Events = 6
    }
}
