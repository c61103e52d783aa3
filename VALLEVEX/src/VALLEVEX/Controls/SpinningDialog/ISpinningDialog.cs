/*
 * Contract to show, hide and relabel a busy dialog with a message.
 */
namespace VALLEVEX.Controls.SpinningDialog
{
    public interface ISpinningDialog
    {
        void ShowDialog();
        void ShowDialog(string messageToShow);
        void HideDialog();
        void UpdateMessage(string messageToShow);
    }
}
