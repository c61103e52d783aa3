using System.Windows.Controls;
using VALLEVEX.Data.Tools.Undo;

namespace VALLEVEX.Viewers
{
    public partial class EventViewer : UserControl
    {
        /// <summary>The undo history the event edits record their steps in.</summary>
        internal UndoManager UnDoManager => UndoManager.Instance;
    }
}
