/*
 * Shows a busy overlay built in code: a grid holding a rounded border with a spinner and a bold
 * message, added as a child of the host grid given to the constructor. ShowDialog builds a fresh
 * overlay and remembers it, HideDialog removes it from the host and forgets it, and UpdateMessage
 * edits the stored text and any overlay already shown.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using LanriLio.Controls;


namespace VALLEVEX.Controls.SpinningDialog
{
    public class SpinningDialogUC : UserControl, ISpinningDialog
    {
        /// <summary>
        /// Text placed in the overlay; set by the constructor and UpdateMessage, and swapped only
        /// for one call by ShowDialog(string).
        /// </summary>
        string message;
        /// <summary>
        /// The overlay now in the host, or null before ShowDialog and after HideDialog;
        /// UpdateMessage checks this to decide whether to edit the screen.
        /// </summary>
        Grid dialogGrid;
        Grid _hostGrid;
        Brush _dialogBackground = null;

        public Brush DialogBackGround
        {
            get { return _dialogBackground; }
            set { _dialogBackground = value; }
        }

        /// <summary>
        /// 다이얼로그창을 만든다 
        /// </summary>
        /// <param name="hostGrid">표시될 그리드</param>
        /// <param name="messageToShow">메시지</param>
        public SpinningDialogUC(Grid hostGrid, string messageToShow)
        {
            _hostGrid = hostGrid;
            message = messageToShow;
        }

        /// <summary>
        /// 다이얼로그창 표시 메시지 갱신 후 표시
        /// </summary>
        /// <param name="messageToShow"></param>
        public void ShowDialog(string messageToShow)
        {
            // The stored message is saved and restored afterwards, so the given text shows only in
            // this overlay and a later plain ShowDialog goes back to the constructor or
            // UpdateMessage text.
            string msg = message;
            message = messageToShow;
            ShowDialog();
            message = msg;
        }

        public void ShowDialog()
        {
            dialogGrid = new Grid();
            if (DialogBackGround != null)
            {
                dialogGrid.Background = DialogBackGround;
            }

            Border border = new Border();
            border.BorderThickness = new Thickness(2);
            border.BorderBrush = Brushes.Gray;
            border.CornerRadius = new CornerRadius(10);
            border.VerticalAlignment = VerticalAlignment.Center;
            border.HorizontalAlignment = HorizontalAlignment.Center;

            // If a lookup throws, the exception is swallowed and any property not yet assigned
            // keeps its earlier value, such as the gray border brush.
            try
            {
                border.Background = (GradientBrush)this.FindResource(MyResourceKey.DialogBorderBackground);
                border.BorderBrush = (GradientBrush)this.FindResource(MyResourceKey.DialogViewBackground);
            }
            catch { }
            
            WrapPanel wrapPanel = new WrapPanel();
            wrapPanel.Margin = new Thickness(10);
            wrapPanel.VerticalAlignment = VerticalAlignment.Center;
            wrapPanel.HorizontalAlignment = HorizontalAlignment.Center;
            wrapPanel.Height = 60;

            border.Child = wrapPanel;
            UIElementCollection children = wrapPanel.Children;

            Spinner spinner = new Spinner();
            spinner.VerticalAlignment = VerticalAlignment.Center;
            spinner.HorizontalAlignment = HorizontalAlignment.Center;
            spinner.Height = 60;
            spinner.Width = 60;
            children.Add(spinner);

            TextBlock textBlock = new TextBlock();
            textBlock.Text = message;
            textBlock.FontSize = 25;
            textBlock.FontWeight = FontWeights.Bold;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;

            children.Add(textBlock);
            dialogGrid.Children.Add(border);
            _hostGrid.Children.Add(dialogGrid);
        }

        public void HideDialog()
        {
            _hostGrid.Children.Remove(dialogGrid);
            dialogGrid = null;
        }

        public void UpdateMessage(string messageToShow)
        {
            // Changes what the next ShowDialog shows and the text of an overlay already on screen.
            message = messageToShow;
            if (dialogGrid != null)
            {
                // Relies on the layout built in ShowDialog: the border is the grid's first child
                // and the TextBlock is the wrap panel's second child, after the spinner.
                Border border = (Border)dialogGrid.Children[0];
                ((TextBlock)((WrapPanel)border.Child).Children[1]).Text = messageToShow;
            }
        }
    }
}
