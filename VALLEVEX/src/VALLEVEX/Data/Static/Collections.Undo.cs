using VALLEVEX.Data.Tools.Undo;

namespace VALLEVEX.Data.Static
{
    public static partial class Collections
    {
        static partial void RecordUndoSnapshot()
        {
            UndoManager.Instance.RecordSnapshot();
        }
    }
}
