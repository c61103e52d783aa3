using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VALLEVEX.IO.NVECGWrapper;

namespace VALLEVEX.Controls.PrepareRecorderWindow.LeadsVariations
{
    /// <summary>
    /// One numbered mark per wire of the cable, green while the lead is connected and red while
    /// it is off.
    /// </summary>
    public class LeadsConnectivityUC : AbstractLeadsConnectivityUC
    {
        private readonly Border[] leadMarks;

        public LeadsConnectivityUC(int leadsAmount, LeadColorCoding colorCoding)
        {
            ColorCoding = colorCoding;
            leadMarks = new Border[leadsAmount];

            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;

            for (int i = 0; i < leadsAmount; i++)
            {
                TextBlock label = new TextBlock();
                label.Text = (i + 1).ToString();
                label.HorizontalAlignment = HorizontalAlignment.Center;
                label.VerticalAlignment = VerticalAlignment.Center;

                Border mark = new Border();
                mark.Width = 28;
                mark.Height = 28;
                mark.Margin = new Thickness(2);
                mark.CornerRadius = new CornerRadius(14);
                mark.BorderBrush = Brushes.Gray;
                mark.BorderThickness = new Thickness(1);
                mark.Child = label;

                leadMarks[i] = mark;
                panel.Children.Add(mark);
            }

            Content = panel;
        }

        public LeadColorCoding ColorCoding { get; private set; }

        public override int LeadsAmount
        {
            get { return leadMarks.Length; }
        }

        public override void SetLeadOffStatus(int leadIndex, LeadConnectivityStatus status)
        {
            leadMarks[leadIndex].Background = status == LeadConnectivityStatus.ON ? Brushes.LightGreen : Brushes.Red;
        }
    }
}
