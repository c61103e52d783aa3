using System;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using MatrixTransform = System.Windows.Media.MatrixTransform;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

namespace VALLEVEX.Viewers.Reporting
{
    public class DocumentPaginatorWrapper : DocumentPaginator
    {
        /// <summary>
        /// The document paginator we are wrapping with border handling.
        /// </summary>
        private DocumentPaginator wrapper;
        /// <summary>
        /// The typeface we will use.
        /// </summary>
        private Typeface typeFace;
        /// <summary>
        /// Emsize is the font size.
        /// </summary>
        private double emSize;

        private Thickness marginBorder;
        /// <summary>
        /// The formatted footer.
        /// </summary>
        private FormattedText leftFooter;
        /// <summary>
        /// The formatted header.
        /// </summary>
        private FormattedText header;
        /// <summary>
        /// The formatted footer.
        /// </summary>
        private FormattedText footer;
        /// <summary>
        /// The main formatted text.
        /// </summary>
        private FormattedText mainFooter;
        private FormattedText mainHeader;
        // We need to remember our header/footer rectangles
        private Rect pageRect, footerRect, mainHeaderRect;
        private Rect userRect;

        private double footerHeight, usableHeight;
        private Rect mainFooterRect, pageFooterRect, mainFooterLeftRect, imageFooterRect, pageHeaderRect;
        private bool doIteration;
	    public bool IsStandAlonePage;
	    public int UserPageCount;
	    public int StartPageOffset;

        private string leftFooterText;
        private string nameLabel;
        private string idLabel;
        private string ageLabel;
        private string genderLabel;
        private string programName;
        private string demoText;
        private string printDateLabel;
        private string recordDateLabel;
        private string pageLabel;
        private string ofLabel;
        private EnumDisplayer enumDisplayer;

        /// <summary>
        /// Wraps paginator with a header (patient, print and recording dates) and a footer (page
        /// number, program and version) on pages of pageSize with 10 mm margins; the wrapped
        /// content is laid out in the area between them. A stand-alone page shows the patient
        /// details on every page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Typeface typeface, double fontSize, bool isStandAlonePage)
        {
            wrapper = paginator;
            typeFace = typeface;
            emSize = fontSize;
            IsStandAlonePage = isStandAlonePage;

            marginBorder = new Thickness(37.8);
            pageRect = new Rect(marginBorder.Left, marginBorder.Top,
                pageSize.Width - (marginBorder.Left + marginBorder.Right), pageSize.Height - (marginBorder.Top + marginBorder.Bottom));
            footerHeight = emSize;
            usableHeight = emSize;

            // The patient labels, the record start and the demo mark are the report header's texts
            // of the localization dictionary.
            nameLabel = (string)LocalizationHelper.GetLocalizedValue("string-ee0f0296-ea28-4ecd-be7c-8412b5ef2499", "string-7fe2bb89-afda-4e32-8835-22ead53c97dc");
            idLabel = (string)LocalizationHelper.GetLocalizedValue("string-9a8fa119-c254-495e-b082-8eec3948e898", "string-8318ede5-616c-4642-b4df-caec23cc2de0");
            ageLabel = (string)LocalizationHelper.GetLocalizedValue("string-64ac3df7-9e81-4f1b-9ea0-0050defbbb87", "string-d37401dd-371d-482b-bf6c-236be189da07");
            genderLabel = (string)LocalizationHelper.GetLocalizedValue("string-7c33901e-90ff-4b94-b828-e14881d98998", "string-cb7eb92c-12c8-4c93-8d1f-79fac25551f7");
            printDateLabel = Strings.LabelPrintDate;
            recordDateLabel = (string)LocalizationHelper.GetLocalizedValue("string-e3c7fca7-075d-4801-9649-facf79e1a7c2", "string-183504bd-2272-40df-9942-2c93d3ec5475");
            pageLabel = Strings.LabelPage;
            ofLabel = Strings.LabelOf;
            programName = typeof(DocumentPaginatorWrapper).Assembly.GetName().Name;
            demoText = Locale.NoPrint;
            leftFooterText = string.Empty;
            enumDisplayer = new EnumDisplayer(typeof(Genders));

            wrapper.PageSize = pageSize;
        }

        #region Headers/Footers

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializeHeadersFooters(int page)
        {
            string line0 = string.Empty;
            // Patient details appear only from the second page on, or on a stand-alone page; page
            // 0 of a multi-page report keeps an empty line.
            if (page != 0 || IsStandAlonePage)
            {
                // ReSharper disable once LocalVariableHidesMember
                var gender = ((Patient)ReportData.CurrentPatient).Gender;
                // Gender text comes from the DisplayStringAttribute on the matching Genders field
                // and is passed through the localizer.
                var descriptions = (DisplayStringAttribute[])typeof(Genders).GetField(gender.ToString()).GetCustomAttributes(typeof(DisplayStringAttribute), true);
                var genderString = enumDisplayer.GetLocalizedValue(descriptions);

                // Placeholders are used out of order so gender ({7}: {8}) comes before age ({5}:
                // {6}).
                line0 = string.Format("{0}: {1}, {2} - {3}: {4} - {7}: {8} - {5}: {6}",
                    nameLabel, ReportData.CurrentPatient.LastName, ReportData.CurrentPatient.FirstName,
                    idLabel, ReportData.CurrentPatient.ID,
                    ageLabel, ReportData.CurrentPatient.Age,
                    genderLabel, genderString);
            }
            mainFooter = GetFormatedText(line0);
            mainFooterRect = new Rect(0, 0, mainFooter.WidthIncludingTrailingWhitespace, mainFooter.Height);

            footer = GetFormatedText(string.Concat(programName, " ", ProgramData.VersionString,
                MainWindow.Demo ? " " + demoText : string.Empty));
            // Right alignment makes the version text end at footerRect.Right, the point it is
            // drawn at.
            footer.TextAlignment = TextAlignment.Right;

            // Page 0 of a multi-page report gets an empty header, with no print or recording
            // dates.
            if (page == 0 && !IsStandAlonePage)
            {
                header = GetFormatedText(string.Empty);
            }
            else
            {
                header = GetFormatedText(string.Format("{0} {1} @ {2} {3} {4} @ {5}",
                    printDateLabel, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString(),
                    recordDateLabel, ReportData.CurrentStudy.RecordStart.ToShortDateString(), ReportData.CurrentStudy.RecordStart.ToShortTimeString()));
                // With right-to-left flow, drawing at mainHeaderRect.Right in GetPage right-aligns
                // the dates against the page edge.
                header.FlowDirection = FlowDirection.RightToLeft;
            }

            // The header band is as tall as one line of mainFooter, which also gives the band its
            // height on page 0, where the text is empty.
            mainHeaderRect = new Rect(pageRect.TopLeft, new Point(pageRect.Right, pageRect.Top + mainFooter.Height));
            leftFooter = GetFormatedText(leftFooterText);
            footerRect = new Rect(new Point(pageRect.Left, pageRect.Bottom - footer.Height),
                new Point(pageRect.BottomRight.X, pageRect.BottomRight.Y));
            // The content area starts below the header band plus usableHeight on pages that show
            // patient details, and ends footerHeight above the footer text. Page 0 of a multi-page
            // report gets no gap, so its content starts right under the empty header band.
            userRect = new Rect(new Point(mainHeaderRect.Left, mainHeaderRect.Bottom + ((page != 0 || IsStandAlonePage) ? usableHeight : 0)),
                new Point(footerRect.Right, footerRect.Top - footerHeight));
        }

        /// <summary>
        /// This method returns formatted text for a paginator's headers/footers.  It should not be cached, as it's
        /// location should depend on width/height.
        /// </summary>
        /// <param name="text">The text to create.</param>
        /// <returns>The formatted text, which can be drawn.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormattedText GetFormatedText(string text)
        {
            // Create a formatted text object with the text and look being passed in
            return new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeFace,
                emSize,
                Brushes.Black);
        }

        /// <summary>
        /// Each page, draw some headers and footers.
        /// </summary>
        /// <param name="pageNumber">The page number to retrieve.</param>
        /// <returns>The individual page.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DocumentPage GetPage(int pageNumber)
        {
            // int.MaxValue is answered with DocumentPage.Missing without asking the wrapped
            // paginator.
            if (pageNumber == int.MaxValue)
                return DocumentPage.Missing;

            // Get the original page
            DocumentPage original = wrapper.GetPage(pageNumber);
            // With doIteration false or a stand-alone page, the header and footer state is rebuilt
            // for every page. Otherwise the state left by the last InitializeHeadersFooters or
            // GetSmallPageSize call is reused, so page-0 and later-page layouts can carry over to
            // each other.
            if (!doIteration || IsStandAlonePage)
                InitializeHeadersFooters(pageNumber);

            var containerVisual = new ContainerVisual();
            DrawingVisual headerVisual = new DrawingVisual();

            // Page numbers are 1-based and shifted by StartPageOffset. The total is UserPageCount
            // when it is non-zero, else the wrapped page count; with offset 2 and UserPageCount
            // 10, page index 0 shows as 3 of 10.
            FormattedText PageNumberString = GetFormatedText(string.Format("{0} {1} {2} {3}", pageLabel,
                pageNumber + 1 + StartPageOffset, ofLabel, UserPageCount != 0 ? UserPageCount : wrapper.PageCount));

            // Get the DrawingContext to draw both the container and decorators.
            using (var ctx = headerVisual.RenderOpen())
            {
                // Draw a line below the header.
                if (pageNumber != 0 || IsStandAlonePage)
                    ctx.DrawLine(new Pen(Brushes.Black, 1.5d),
                        new Point(pageRect.Left,
                            userRect.Top - usableHeight / 2),
                        new Point(pageRect.Right,
                            userRect.Top - usableHeight / 2));
                ctx.DrawLine(new Pen(Brushes.Black, 1.5d),
                    new Point(pageRect.Left,
                        footerRect.Top - footerHeight / 2),
                    new Point(pageRect.Right,
                        footerRect.Top - footerHeight / 2));

                // Draw header and footer
                ctx.DrawText(mainFooter, mainHeaderRect.TopLeft);
                ctx.DrawText(leftFooter, footerRect.TopLeft);
                // Centred horizontally in the footer band.
                ctx.DrawText(PageNumberString, new Point(footerRect.Left + footerRect.Width / 2 - PageNumberString.Width / 2, footerRect.Top));
                ctx.DrawText(footer, new Point(footerRect.Right, footerRect.Top));
                ctx.DrawText(header, new Point(mainHeaderRect.Right,
                    mainHeaderRect.Bottom - header.Height));
            }

            // Create a wrapper visual for transformation and add the original
            var newpage = new ContainerVisual();
            // The wrapped page's visual gets its own container so the translation applies only to
            // it, not to the header visual.
            newpage.Children.Add(original.Visual);

            var m = new Matrix();
            // Moves the original content so its content box's top-left lands on userRect's
            // top-left, below the header and its gap.
            m.Translate(-original.ContentBox.Left + userRect.Left,
                    -original.ContentBox.Top + userRect.Top);
            newpage.Transform = new MatrixTransform(m);
            containerVisual.Children.Add(newpage);

            if (MainWindow.Demo)
            {
                //ALL PHOTOS WATERMARK
                containerVisual.Children.Add(CreateDemoVisualExp(wrapper.PageSize.Width, wrapper.PageSize.Height, Locale.NoPrint));
            }

            // Add the wrapping visual
            containerVisual.Children.Add(headerVisual);

            // Return the new page
            return new DocumentPage(containerVisual,
                wrapper.PageSize,
                pageRect, userRect);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Visual CreateDemoVisualExp(double width, double height, string text)
        {

	        var drawingVisual = new DrawingVisual();

            using (DrawingContext dc = drawingVisual.RenderOpen())
            {
                var t = new FormattedText(text,
                    System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Tahoma"), 266.66666666666663,
                    new SolidColorBrush(Color.FromScRgb(1.0f, 1.0f, 0.0f, 0.0f)));

                // get base
                double l = width / 2.0;
                double q = height / 2.0;
                // Width and height must not both be zero, or the ratios below divide by zero.
                double diagonal = System.Math.Sqrt((width * width) + (height * height));

                // get angle
                double hIo = height / diagonal;
                double wIo = width / diagonal;

                // Offsets that keep the centre (l, q) in place under the rotation: dx = l(1 - cos)
                // + q·sin, dy = q(1 - cos) - l·sin.
                var dx = l * (1.0 - wIo) + q * hIo;
                var dy = q * (1.0 - wIo) - l * hIo;
                // Rotates by the page diagonal's angle (cos = width/diagonal, sin =
                // height/diagonal) and translates so the page centre stays fixed, so the watermark
                // runs corner to corner. For an A4-like 794x1123 page the diagonal is about 1375
                // and the angle about 54.7 degrees.
                dc.PushTransform(new MatrixTransform(wIo, hIo, -hIo, wIo, dx, dy));

                // For Clipboard and printing, convert this to geometry
                dc.DrawGeometry(null, new Pen(new SolidColorBrush(Color.FromScRgb(1.0f, 1.0f, 0.0f, 0.0f)), 3),
                    t.BuildGeometry(new Point((width - t.Width) / 2, (height - t.Height) / 2)));

                dc.Pop();
            }

            return drawingVisual;
        }

        /// <summary>
        /// Returns the size of the area left for the page content between header and footer.
        /// </summary>
        /// <param name="pageNum">The page number.</param>
        /// <returns>The size of the content area.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Size GetSmallPageSize(int pageNum)
        {
            // Recomputes all header and footer state for pageNum, overwriting what was prepared
            // for the page last drawn.
            InitializeHeadersFooters(pageNum);          
            // Repeats the userRect formula from InitializeHeadersFooters; the two must stay in
            // step, or the size reported for layout will differ from the area GetPage places
            // content in.
            return new Rect(new Point(mainHeaderRect.Left, mainHeaderRect.Bottom + ((pageNum != 0 || IsStandAlonePage) ? usableHeight : 0)),
                new Point(footerRect.Right, footerRect.Top - footerHeight)).Size;
        }

        #endregion

        #region Properties

        /// <summary>
        /// When true, indicates the total page count is accurate, 
        /// and that the properties DocumentPaginator.PageCount and 
        /// DocumentPaginator.GetPage(System.Int32) will always return 
        /// the same respective values for the same input.
        /// </summary>
        public override bool IsPageCountValid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wrapper.IsPageCountValid; }
        }

        /// <summary>
        /// Gets a count of the number of pages currently formatted.
        /// </summary>
        public override int PageCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wrapper.PageCount; }
        }

        /// <summary>
        /// Gets or sets the suggested width or height of each page.
        /// </summary>
        public override Size PageSize
        {
            // Size changes go straight to the wrapped paginator, which owns page size; this
            // wrapper holds no copy of it.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wrapper.PageSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                wrapper.PageSize = value;
            }
        }

        /// <summary>
        /// The source of the paginator.
        /// </summary>
        public override IDocumentPaginatorSource Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return wrapper.Source; }
        }
        #endregion
    }
}
