/*
 * Wraps a FlowDocument's paginator so that each printed page gets a header band, a footer band,
 * thin divider lines and, in demo mode, a diagonal outlined watermark around the flowed report
 * body. The Definition describes the page geometry; the constructor shrinks the flow document to
 * that geometry's content area, so the inner paginator lays out only the body. GetPage then takes
 * each inner page, shifts it into the content area and stacks header, footer and watermark visuals
 * on top. The header and footer are drawn by DoHeaderStuff and DoFooterStuff through the
 * DrawHeaderFooter delegates, which read the current patient and study from ReportData at render
 * time.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using EcgReport.Data;
using VALLEVEX.Data.Tools;
using VALLEVEX;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using System.Windows.Interop;

namespace EcgReport.Viewers.Reporting
{
    public partial class ReportPaginator : DocumentPaginator
    {
        /// <summary>
        /// Callback that paints a header or footer; pageNr is the zero-based page index and
        /// pageCount is the total supplied to the constructor.
        /// </summary>
        public delegate void DrawHeaderFooter(DrawingContext context, Rect bounds, int pageNr, int pageCount);

        #region Definition
        /// <summary>
        /// Page geometry in device-independent units: the page is split top to bottom into margin,
        /// header, splitter, content, splitter, footer and margin, and every rectangle below is
        /// derived from these few settings.
        /// </summary>
        public class Definition
        {
            private Size _PageSize;
            private Thickness _Margins;
            private double _HeaderHeight;
            private double _FooterHeight;
            public DrawHeaderFooter Header;
            public DrawHeaderFooter Footer;
            private bool _RepeatTableHeaders;
            /// <summary>
            /// Height of each divider band; it is counted twice in ContentSize, once above and once
            /// below the content.
            /// </summary>
            private double _SplitterHeight;
            private Typeface _HeaderFooterTypeface;
            private double _HeaderFooterFontsize;

            public Size PageSize { get => this._PageSize; set => this._PageSize = value; }
            public Thickness Margins { get => this._Margins; set => this._Margins = value; }
            public double HeaderHeight { get => this._HeaderHeight; set => this._HeaderHeight = value; }
            public double FooterHeight { get => this._FooterHeight; set => this._FooterHeight = value; }
            public bool RepeatTableHeaders { get => this._RepeatTableHeaders; set => this._RepeatTableHeaders = value; }

            /// <summary>
            /// Example: page 816x1056, margins 48 on all sides, header 80, footer 40, splitter 10
            /// gives width 816-96=720 and height 1056-(48+48+80+40+20)=820. A negative result is
            /// not guarded against when the bands exceed the page.
            /// </summary>
            internal Size ContentSize
            {
                get
                {
                    Size size = this.PageSize;
                    return new Size(size.Width - (this.Margins.Left + this.Margins.Right), this.PageSize.Height - (this.Margins.Top + this.Margins.Bottom + this.HeaderHeight + this.FooterHeight + (this.SplitterHeight * 2d)));
                }
            }
            /// <summary>
            /// With the sample values this is (48, 48+80+10) = (48, 138), just below the header and
            /// its splitter.
            /// </summary>
            internal Point ContentOrigin
            {
                get
                {
                    Thickness thickness = this.Margins;
                    return new Point(thickness.Left, this.Margins.Top + this.HeaderRect.Height + this.SplitterHeight);
                }
            }
            internal Rect HeaderRect
            {
                get
                {
                    Thickness thickness = this.Margins;
                    return new Rect(thickness.Left, this.Margins.Top, this.ContentSize.Width, this.HeaderHeight);
                }
            }
            /// <summary>
            /// Footer top is content bottom plus one splitter: 138+820+10 = 968, so the footer ends
            /// at 1008, exactly the page height minus the bottom margin.
            /// </summary>
            internal Rect FooterRect
            {
                get
                {
                    return new Rect(this.Margins.Left, this.ContentOrigin.Y + this.ContentSize.Height + this.SplitterHeight, this.ContentSize.Width, this.FooterHeight);
                }
            }

            public double SplitterHeight { get => this._SplitterHeight; set => this._SplitterHeight = value; }

            /// <summary>
            /// Divider band directly under the header; DoHeaderStuff draws its line through the
            /// vertical middle of this band.
            /// </summary>
            internal Rect HeaderSplitterRect
            {
                get
                {
                    return new Rect(this.Margins.Left, this.HeaderRect.Bottom, this.ContentSize.Width, this.SplitterHeight);
                }
            }
            /// <summary>
            /// Divider band starting at the content bottom (958 with the sample values) and ending
            /// where FooterRect begins.
            /// </summary>
            internal Rect FooterSplitterRect
            {
                get
                {
                    return new Rect(this.Margins.Left, this.ContentOrigin.Y + this.ContentSize.Height, this.ContentSize.Width, this.SplitterHeight);
                }
            }
           
            public Typeface HeaderFooterTypeFace { get => this._HeaderFooterTypeface; set => this._HeaderFooterTypeface = value; }
            public double HeaderFooterFontSize { get => this._HeaderFooterFontsize; set => this._HeaderFooterFontsize = value; }
        }
        #endregion Definition
        
        #region slots
        string sHeaderTitle;
        string sHeaderSubTitlePatient;
        string sHeaderSubTitleID;
        string sHeaderSubTitleAge;
        string sHeaderSubTitleSex;
        string sFooterCaption;
        string sDemoText;
        string sHeaderSubTitleAcquisitionStart;
        string sHeaderSoftwareVersion;
        string sHeaderSoftwareUser;
        string sDisclaimerLongString;
        /// <summary>
        /// Resolves display strings for the Genders enum used in the header's sex field.
        /// </summary>
        EnumDisplayer EnumresourceDisplayer;
        FormattedText theFormattedHeaderLeft;
        FormattedText theFormattedHeaderRight;
        FormattedText theFormattedFooterMiddle;
        FormattedText theFormattedFooterRight;
        DocumentPaginator innerPaginator;
        Definition def;
        private bool useFirstPageHeader;
        private bool SkipFirstPageHeader;
        /// <summary>
        /// Total page count printed in the footer; it is independent of PageCount, which comes from
        /// the inner paginator.
        /// </summary>
        public int _totalPages;
        #endregion


        /// <summary>
        /// Loads the localized labels once, then reshapes the document so its own pagination
        /// produces pages exactly the size of the content area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReportPaginator(FlowDocument document, Definition def, int TotalPages = 0, bool SkipFirstPageHeader = false)
        {
            sHeaderTitle = (string)LocalizationHelper.GetLocalizedValue("string-4e537461-20d5-4e58-993b-e0d69750c9d6", "string-07c002e6-191d-493a-b854-961cee68d4c0");
            sDisclaimerLongString = (string)LocalizationHelper.GetLocalizedValue("string-a40a359e-038a-487b-8b6c-cf4d47fb6e2e", "string-c3f1d9a5-d44b-4331-9c2e-38948c673cb1");
            sHeaderSubTitlePatient = (string)LocalizationHelper.GetLocalizedValue("string-ee0f0296-ea28-4ecd-be7c-8412b5ef2499", "string-7fe2bb89-afda-4e32-8835-22ead53c97dc");
            sHeaderSubTitleID = (string)LocalizationHelper.GetLocalizedValue("string-9a8fa119-c254-495e-b082-8eec3948e898", "string-8318ede5-616c-4642-b4df-caec23cc2de0");
            sHeaderSubTitleAge = (string)LocalizationHelper.GetLocalizedValue("string-64ac3df7-9e81-4f1b-9ea0-0050defbbb87", "string-d37401dd-371d-482b-bf6c-236be189da07");
            sHeaderSubTitleSex = (string)LocalizationHelper.GetLocalizedValue("string-7c33901e-90ff-4b94-b828-e14881d98998", "string-cb7eb92c-12c8-4c93-8d1f-79fac25551f7");
            sFooterCaption = (string)LocalizationHelper.GetLocalizedValue("string-15f9b718-b685-4f3f-8932-1f131c5b605b", "string-72c63ccd-f1a6-4e3a-ba13-00a659823e77");
            sDemoText = (string)LocalizationHelper.GetLocalizedValue("string-ed8be431-f221-4b30-971b-05828c5eb26a", "string-01e1db70-a127-4a80-9e04-8316e9fac910");
            sHeaderSubTitleAcquisitionStart = (string)LocalizationHelper.GetLocalizedValue("string-e3c7fca7-075d-4801-9649-facf79e1a7c2", "string-183504bd-2272-40df-9942-2c93d3ec5475");
            sHeaderSoftwareVersion = (string)LocalizationHelper.GetLocalizedValue("string-ff9c5b41-af50-492c-87d7-158001e0aefa", "string-b8e4918a-3c54-468e-b7ae-c5eb1144a753");
            sHeaderSoftwareUser = (string)LocalizationHelper.GetLocalizedValue("string-63807f0a-4850-4b7a-afbc-cf26d60580ac", "string-6c8489c9-4bc2-49eb-a85f-e7f73a78a420");

            this.EnumresourceDisplayer = new EnumDisplayer(typeof(Genders));
            oft(this);
            this.useFirstPageHeader = false;
            this.innerPaginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            this.def = def;
            // The inner paginator must lay out only the content area, leaving room for header,
            // footer and splitters that GetPage adds around it.
            this.innerPaginator.PageSize = def.ContentSize;
            // An unbounded column width keeps the flow document in a single column spanning the
            // full content width.
            document.ColumnWidth = double.MaxValue;
            document.PageWidth = def.ContentSize.Width;
            document.PageHeight = def.ContentSize.Height;
            // Zero padding makes the flowed content fill the content area up to its edges, since
            // the margins are applied by the Definition instead.
            document.PagePadding = new Thickness(0.0);
            // Any header or footer callbacks already present on def are replaced here, and def is
            // shared, so the caller's Definition now points at this instance's drawing methods.
            def.Header = new DrawHeaderFooter(DoHeaderStuff);
            def.Footer = new DrawHeaderFooter(DoFooterStuff);
            
            this.SkipFirstPageHeader = SkipFirstPageHeader;
            this._totalPages = TotalPages;
        }

        /// <summary>
        /// Builds a full page from the inner content page; layers are added bottom to top: optional
        /// debug outline, content, header, footer, then the demo watermark.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage page = innerPaginator.GetPage(pageNumber);
            Visual visual = page.Visual;
            // Pages past the end come back as DocumentPage.Missing and are passed through without
            // decoration.
            if (page == DocumentPage.Missing)
            {
                return page;
            }

            ContainerVisual containerVisual = new ContainerVisual();
            ContainerVisual containerVisual2 = new ContainerVisual();
            // When the first page has no header, its content is moved up to the top margin and
            // stretched vertically over the freed header and splitter space.
            if (SkipFirstPageHeader && pageNumber == 0)
            {
                // Ratio of the enlarged height to the normal content height; with content 820,
                // splitter 10 and header 80 this is 910/820 ≈ 1.11. Only Y is scaled, so the width
                // stays unchanged.
                double num = (def.ContentSize.Height + def.SplitterHeight + def.HeaderHeight) / def.ContentSize.Height;
                TransformGroup transformGroup = new TransformGroup();
                var transformScaleY = new ScaleTransform();
                transformScaleY.ScaleY = num;
                // TransformGroup applies children in order, so the content is scaled first and
                // then moved, and the offset itself is not stretched.
                transformGroup.Children.Add(transformScaleY);
                transformGroup.Children.Add(new TranslateTransform(def.ContentOrigin.X, def.Margins.Top));
                containerVisual2.Transform = transformGroup;
            } else
            {
                // Normal pages simply shift the content page, whose own origin is (0,0), to the
                // content origin.
                containerVisual2.Transform = new TranslateTransform(def.ContentOrigin.X, def.ContentOrigin.Y);
            }

            // Diagnostic outline of the content area, drawn only when useFirstPageHeader is set;
            // the header and footer painters use the same flag for their coloured band outlines.
            if (useFirstPageHeader)
            {
                DrawingVisual drawingVisual = new DrawingVisual();
                using (DrawingContext drawingContext = drawingVisual.RenderOpen())
                {
                    drawingContext.DrawRectangle(null, new Pen(Brushes.Gray, 1.0), new Rect(def.ContentOrigin, def.ContentSize));
                }
                containerVisual.Children.Add(drawingVisual);
            }
            containerVisual2.Children.Add(visual);
            containerVisual.Children.Add(containerVisual2);
            // The header is omitted on page zero in exactly the case where the content was
            // stretched into its space above.
            if (def.Header != null && (!SkipFirstPageHeader || pageNumber != 0))
            {
                containerVisual.Children.Add(CreatingHeaderFooter(def.Header, def.HeaderRect, pageNumber, _totalPages));
            }
            if (def.Footer != null)
            {
                containerVisual.Children.Add(CreatingHeaderFooter(def.Footer, def.FooterRect, pageNumber, _totalPages));
            }
            if (MainWindow.Demo)
            {
                // The watermark visual is added to the untransformed outer container, so its box
                // starts at the page's top-left corner while taking the content area's width and
                // height.
                containerVisual.Children.Add(CreatingHeaderFooter(innerPaginator.PageSize.Width, innerPaginator.PageSize.Height, "string-01e1db70-a127-4a80-9e04-8316e9fac910"));
            }
            // The bleed box covers the whole page and the content box is the area given to the
            // flowed text.
            return new DocumentPage(containerVisual, def.PageSize, new Rect(new Point(), def.PageSize), new Rect(def.ContentOrigin, def.ContentSize));
        }

        /// <summary>
        /// Every header and footer text uses the typeface and size from the Definition, black, laid
        /// out for the current culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormattedText GetFormatedText(string text)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, def.HeaderFooterTypeFace, def.HeaderFooterFontSize, Brushes.Black);
        }

        /// <summary>
        /// Rebuilds both header texts on every call, so the printed date and time reflect when each
        /// page is rendered. The bounds argument is only used for the diagnostic outline; the text
        /// is placed using def.HeaderRect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoHeaderStuff(DrawingContext context, Rect bounds, int pageNr, int pageCount)
        {
            // Looks up the display attribute by reflecting on the enum field whose name matches
            // the patient's gender value; that value must be a declared member of Genders for
            // GetField to find it.
            DisplayStringAttribute[] genderAttributes = typeof(Genders).GetField(ReportData.CurrentPatient.Gender.ToString()).GetCustomAttributes(typeof(DisplayStringAttribute), true) as DisplayStringAttribute[];
            this.theFormattedHeaderLeft = this.GetFormatedText(String.Format(
                "{0}  {1}  –  {2}\r\n{3}{4}{5}{6}{7}{8}",
                this.sHeaderSubTitlePatient,
                ReportData.CurrentPatient.LastName,
                ReportData.CurrentPatient.FirstName,
                this.sHeaderSubTitleID,
                ReportData.CurrentPatient.ID,
                this.sHeaderSubTitleAge,
                ReportData.CurrentPatient.Age,
                this.sHeaderSubTitleSex,
                EnumresourceDisplayer.GetDisplayString(genderAttributes)));
            this.theFormattedHeaderRight = this.GetFormatedText(String.Format(
                "{0}\r\n{1} {2} {3}\r\n{4}\r\n{5}", 
                sDisclaimerLongString, 
                DateTime.Now.ToShortDateString(), 
                DateTime.Now.ToShortTimeString(), 
                sHeaderSubTitleAcquisitionStart, 
                ReportData.CurrentStudy.RecordStart.ToShortDateString(), 
                ReportData.CurrentStudy.RecordStart.ToShortTimeString()));
            // Right-to-left flow makes the drawing origin the right edge of the text, so the point
            // passed below anchors this block to the header's right border.
            this.theFormattedHeaderRight.FlowDirection = FlowDirection.RightToLeft;
            if (useFirstPageHeader)
            {
                context.DrawRectangle(Brushes.LightBlue, new Pen(Brushes.LightSeaGreen, 2.0), bounds);
            }
            context.DrawText(this.theFormattedHeaderLeft, this.def.HeaderRect.TopLeft);
            // Subtracting the block height from the header bottom makes the multi-line right block
            // sit on the header's lower edge, whatever its line count.
            context.DrawText(this.theFormattedHeaderRight, new Point(this.def.HeaderRect.Right, this.def.HeaderRect.Bottom - this.theFormattedHeaderRight.Height));
            if (useFirstPageHeader)
            {
                context.DrawRectangle(Brushes.LightGreen, new Pen(Brushes.Green, 1.0), this.def.HeaderSplitterRect);
            }
            // A 1.5-unit black rule across the full content width through the middle of the header
            // splitter band.
            context.DrawLine(new Pen(Brushes.Black, 1.5), new Point(this.def.HeaderSplitterRect.Left, this.def.HeaderSplitterRect.Top + this.def.HeaderSplitterRect.Height / 2d), new Point(this.def.HeaderSplitterRect.Right, this.def.HeaderSplitterRect.Top + this.def.HeaderSplitterRect.Height / 2d));
        }

        /// <summary>
        /// Paints the footer: title on the left, a centred page line, and caption plus program
        /// version on the right, then the rule above the footer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DoFooterStuff(DrawingContext context, Rect bounds, int pageNr, int pageCount)
        {
            if (useFirstPageHeader)
            {
                context.DrawRectangle(Brushes.LightBlue, new Pen(Brushes.LightSeaGreen, 2.0), bounds);
            }
            context.DrawText(theFormattedFooterMiddle, def.FooterRect.TopLeft);
            // The page index is zero-based, so one is added for the printed number; pageCount is
            // the total passed to the constructor.
            FormattedText formattedPageText = GetFormatedText(string.Format("string-327e2f80-b094-44e7-8997-321234d71a74", new object[] { sHeaderSoftwareVersion, pageNr + 1, sHeaderSoftwareUser, pageCount }));
            this.theFormattedFooterRight = GetFormatedText(string.Concat(new string[]
            {
                "string-41463553-d7e5-4c06-a718-e05ff9471d0a",
                sFooterCaption,
                "string-3f70b450-174c-46c7-ae4f-d62314f4d352",
                ProgramData.VersionString,
                ((!MainWindow.Demo) ? string.Empty : string.Concat("string-3f70b450-174c-46c7-ae4f-d62314f4d352", sDemoText)),
                "string-45475c14-eb25-49ca-8183-ff6de80ce2d3"
            }));
            // Right alignment without a maximum width makes the text end at its drawing origin, so
            // drawing at FooterRect.Right aligns it with the right border.
            this.theFormattedFooterRight.TextAlignment = TextAlignment.Right;
            theFormattedFooterMiddle = GetFormatedText(sHeaderTitle);
            context.DrawText(theFormattedFooterMiddle, def.FooterRect.TopLeft);
            context.DrawText(theFormattedFooterRight, new Point(def.FooterRect.Right, def.FooterRect.Top));
            // Centred horizontally: the footer's midpoint minus half the measured text width.
            context.DrawText(formattedPageText, new Point(def.FooterRect.Left + def.FooterRect.Width / 2 - formattedPageText.Width / 2, def.FooterRect.Top));
            if (useFirstPageHeader)
            {
                context.DrawRectangle(Brushes.LightGreen, new Pen(Brushes.Green, 1.0), def.FooterSplitterRect);
            }
            context.DrawLine(new Pen(Brushes.Black, 1.5), new Point(def.FooterSplitterRect.Left, def.FooterSplitterRect.Top + def.FooterSplitterRect.Height / 2), new Point(def.FooterSplitterRect.Right, def.FooterSplitterRect.Top + def.FooterSplitterRect.Height / 2));
        }

        /// <summary>
        /// Runs a header or footer callback into a fresh DrawingVisual; the finally block closes
        /// the drawing context so the recorded content is committed even if the callback throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Visual CreatingHeaderFooter(DrawHeaderFooter func, Rect bounds, int pageNr, int pageCount)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext context = drawingVisual.RenderOpen();
            try
            {
                func(context, bounds, pageNr, pageCount);
                return drawingVisual;
            }
            finally
            {
                if (context != null)
                    ((IDisposable)context).Dispose();
            }
        }

        /// <summary>
        /// Page count validity and the count itself come straight from the inner paginator, since
        /// one content page always maps to one decorated page.
        /// </summary>
        public override bool IsPageCountValid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.innerPaginator.IsPageCountValid;
            }
        }

        public override int PageCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.innerPaginator.PageCount;
            }
        }

        /// <summary>
        /// Reading returns the Definition's full page size, while setting resizes only the inner
        /// content layout and leaves the Definition unchanged.
        /// </summary>
        public override Size PageSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.def.PageSize;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.innerPaginator.PageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.innerPaginator.Source;
            }
        }

        /// <summary>
        /// Draws the demo watermark: the text is centred in the given area and rotated about that
        /// centre so it runs along the diagonal from top-left to bottom-right, as an outline only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Visual CreatingHeaderFooter(double width, double height, string text)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            try
            {
                // num is the diagonal length; num5 and num2 below are the cosine and sine of the
                // diagonal's angle. For a 3x4 area the diagonal is 5, cos 0.6 and sin 0.8.
                double num = Math.Sqrt(width * width + height * height);
                double x = width / 2.0;
                double y = height / 2.0;
                double num2 = height / num;
                FormattedText formattedText = new FormattedText(
                    text, 
                    CultureInfo.CurrentCulture, 
                    FlowDirection.LeftToRight, 
                    new Typeface("string-6b669824-71ff-4e4e-8877-2af83fe9e9c6"), 
                    200.0 * (4.0 / 3.0), 
                    new SolidColorBrush(System.Windows.Media.Color.FromScRgb(1f, 1f, 0f, 0f)));
                double num3 = (width - formattedText.Width) / 2.0;
                double num4 = (height - formattedText.Height) / 2.0;
                double num5 = width / num;
                // Offsets make the rotation pivot on the centre (x, y): dx = x(1-cos) + y·sin and
                // dy = y(1-cos) - x·sin. For the 3x4 case, centre (1.5, 2) gives dx = 0.6+1.6 =
                // 2.2 and dy = 0.8-1.2 = -0.4.
                double num6 = x * (1.0 - num5) + y * num2;
                double num7 = y * (1.0 - num5) - x * num2;
                MatrixTransform matrixTransform = new MatrixTransform(num5, num2, -num2, num5, num6, num7);
                drawingContext.PushTransform(matrixTransform);
                // A null fill with a 3-unit pen draws only the outline of the glyph geometry,
                // leaving the page content visible through the letters.
                drawingContext.DrawGeometry(null, new Pen(new SolidColorBrush(System.Windows.Media.Color.FromScRgb(1f, 1f, 0f, 0f)), 3.0), formattedText.BuildGeometry(new Point(num3, num4)));
                // Pop removes the rotation pushed above before the drawing context is closed.
                drawingContext.Pop();
            }
            finally
            {
                if (drawingContext != null)
                {
                    ((IDisposable)drawingContext).Dispose();
                }
            }
            return drawingVisual;
        }
    }
}
