using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using EcgReport.Viewers.Reporting;
using Graphics.BitmapExtensions;

namespace VALLEVEX.Viewers.Reporting
{
    /// <summary>
    /// Page layout of the printed report (an A4 page) and the full-disclosure pages that are laid
    /// out on it.
    /// </summary>
    public class ReportViewerDecoration
    {
        ReportPaginator.Definition paginatorDefinition;

        public ReportViewerDecoration()
        {
            paginatorDefinition = new ReportPaginator.Definition();
            // A4 (210 x 297 mm) in 1/96 inch units, with 10 mm margins.
            paginatorDefinition.PageSize = new Size(793.92, 1122.24);
            paginatorDefinition.Margins = new Thickness(37.8);
            paginatorDefinition.HeaderHeight = 60;
            paginatorDefinition.FooterHeight = 20;
            paginatorDefinition.SplitterHeight = 10;
            paginatorDefinition.HeaderFooterTypeFace = new Typeface("Arial");
            paginatorDefinition.HeaderFooterFontSize = 10;
        }

        public ReportPaginator.Definition PaginatorDefinition
        {
            get { return paginatorDefinition; }
        }

        /// <summary>
        /// One page of full disclosure: the caption, the remark (if any) and sampleCount samples of
        /// the channel from startSample, printFormat minutes to the page, at the given gain in
        /// mm/mV.
        /// </summary>
        public void AddFullDisclosureBlock(BlockCollection blockToAddTo, Size pageSize, int channel, int startSample, int sampleCount,
            PrintFormats printFormat, string remark, string caption, double gain)
        {
            const double vertical = 2;
            const double captionHeight = 26.456692913385822;

            Paragraph captionParagraph = new Paragraph(new Run(caption));
            captionParagraph.FontSize = 20.0;
            captionParagraph.BreakPageBefore = blockToAddTo.Count > 0;
            captionParagraph.TextAlignment = TextAlignment.Center;
            captionParagraph.LineHeight = 1d;
            blockToAddTo.Add(captionParagraph);

            WrapPanel page = new WrapPanel();
            page.Width = pageSize.Width;
            page.Height = pageSize.Height;
            page.Orientation = Orientation.Horizontal;

            double remarkHeight = 0;
            if (String.IsNullOrEmpty(remark) == false)
            {
                TextBlock remarkText = new TextBlock();
                remarkText.Text = remark;
                remarkText.TextWrapping = TextWrapping.Wrap;
                remarkText.Width = pageSize.Width - vertical * 2;
                remarkText.Margin = new Thickness(vertical);
                remarkText.Measure(new Size(remarkText.Width, double.PositiveInfinity));
                remarkHeight = remarkText.DesiredSize.Height;
                page.Children.Add(remarkText);
            }

            // The full-disclosure control lays out the page by its format: 60 or 30 rows of a minute,
            // or 30 rows of half a minute for 15-minute pages.
            FullDisclosureWpfControl strip = new FullDisclosureWpfControl();
            strip.Channel = channel;
            strip.StartDrawSample = startSample;
            strip.Length = sampleCount;
            strip.FormatSec = (int)printFormat;
            strip.Gain = gain;
            strip.Width = pageSize.Width - vertical * 2;
            strip.Height = pageSize.Height - (captionHeight + remarkHeight + vertical * 4);
            page.Children.Add(strip);

            blockToAddTo.Add(new BlockUIContainer(page));
        }
    }
}
