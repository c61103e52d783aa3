/*
 * Prints ECG report content through WPF. The quick-print methods build a FlowDocument from caption
 * paragraphs and UI containers holding ECG strips or full-disclosure blocks. They wrap its
 * paginator with the page size and header/footer settings, then either print at once through a
 * print dialog or go through a temporary XPS file. On the file route the paginator is written to
 * the file asynchronously, the code waits on the static PrintFinished flag, and the file is then
 * reopened and written to the queue the user picks, with a second wait. PrintFinished is cleared
 * when a tracked write starts and set again on the completion, cancel, dialog-dismiss and error
 * paths; being static, it is shared by every instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using System.Printing;
using VALLEVEX.IO;
using VALLEVEX.Data.Static;
using VALLEVEX.Controls;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Tools;
using System.Runtime.CompilerServices;
using Rendering;
using EcgStrip;

namespace VALLEVEX.Viewers.Reporting
{
	public partial class PrintDocumentXPS
	{
    /// <summary>
    /// Kept in fields rather than locals because the write to the temporary file finishes later, in
    /// WriteCompleted, which closes the document and clears both fields; CancelPendingWrite also
    /// reads the writer from here.
    /// </summary>
    private XpsDocument _xpsDocument;
    private XpsDocumentWriter _xpsWriter;
    private static Int32 _pageCount;
		/// <summary>
		/// True means no tracked write is in progress. PrintXpsDocumentToFile and
		/// QuikcPrintPaginatorSync clear it, and the wait loops in QuikcPrintPaginatorSync end only
		/// once some completion, cancel or error path sets it again.
		/// </summary>
		internal static bool PrintFinished;

    /// <summary>
    /// Поменять настройки печати
    /// </summary>
    /// <param name="src">настройки печати</param>
    /// <returns>изменённые настройки печати</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private PrintTicket ChangePrintTicketSettings(PrintQueue src)
    {
      // Builds a fresh ticket and copies each listed setting from the queue's current user ticket,
      // so any setting not listed keeps the PrintTicket default; PreparePrint assigns the result
      // back to the queue.
      PrintTicket oldPrintTicket = src.UserPrintTicket;
      PrintTicket newPrintTicket = new PrintTicket();

      newPrintTicket.Collation = oldPrintTicket.Collation;
      newPrintTicket.PhotoPrintingIntent = oldPrintTicket.PhotoPrintingIntent;
      newPrintTicket.OutputColor = oldPrintTicket.OutputColor;
      newPrintTicket.Stapling = oldPrintTicket.Stapling;
      newPrintTicket.CopyCount = oldPrintTicket.CopyCount;
      newPrintTicket.TrueTypeFontMode = oldPrintTicket.TrueTypeFontMode;
      newPrintTicket.DeviceFontSubstitution = oldPrintTicket.DeviceFontSubstitution;
      newPrintTicket.Duplexing = oldPrintTicket.Duplexing;
      newPrintTicket.InputBin = oldPrintTicket.InputBin;
      newPrintTicket.OutputQuality = oldPrintTicket.OutputQuality;

      newPrintTicket.PageBorderless = oldPrintTicket.PageBorderless;
      newPrintTicket.PageMediaSize = oldPrintTicket.PageMediaSize;
      newPrintTicket.PageMediaType = oldPrintTicket.PageMediaType;
      newPrintTicket.PageOrder = oldPrintTicket.PageOrder;
      newPrintTicket.PageOrientation = oldPrintTicket.PageOrientation;
      newPrintTicket.PageResolution = oldPrintTicket.PageResolution;
      newPrintTicket.PageScalingFactor = oldPrintTicket.PageScalingFactor;
      newPrintTicket.PagesPerSheet = oldPrintTicket.PagesPerSheet;
      newPrintTicket.PagesPerSheetDirection = oldPrintTicket.PagesPerSheetDirection;
      return newPrintTicket;
    }

    /// <summary>
    /// Подготовить к печати
    /// </summary>
    /// <param name="docFileName">Имя бинарного файла</param>
    /// <param name="printQueue">Очередь печати</param>
    /// <param name="docSequence">Последовательность документов</param>
    /// <param name="xpsDocWriter">Писатель XPS документов</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private void PreparePrint(String docFileName, PrintQueue printQueue, out FixedDocumentSequence docSequence, out XpsDocumentWriter xpsDocWriter)
    {
      // The job description on the queue becomes Strings.StrECG followed by the current patient's
      // full name.
      PrintTicket pt = null;
      ((PrintJobSettings)printQueue.CurrentJobSettings).Description = Strings.StrECG + ReportData.CurrentPatient.FullName;
      // The XPS file is loaded before the writer is created; a failure while loading propagates to
      // the caller, since nothing here catches it.
      docSequence = LoadDocSequenceFromFile(docFileName);
      xpsDocWriter = CreateDocumentWriter(printQueue);
      // Configure the job
      pt = ChangePrintTicketSettings(printQueue);
      // The queue's user ticket is replaced with the copy, so it carries only the copied settings.
      printQueue.UserPrintTicket = pt;
    }

    /// <summary>
    /// Печать последнего напечатанного документа асинхронно
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
		public void PrintLastGeneratedDocumentAsync(String docFileName, Boolean useDefaultPrinter = false)
    {
      PrintQueue qPrinter = null;
      // With useDefaultPrinter the local server's default queue is used and no dialog is shown;
      // otherwise a dismissed dialog ends the call without printing.
      if (useDefaultPrinter)
      {
        qPrinter = LocalPrintServer.GetDefaultPrintQueue();
      }
      else
      {
        PrintDialog pd = PrepareDialogWindow();
        if (pd == null)
          return;
        qPrinter = pd.PrintQueue;
      }
      if (qPrinter == null)
        return;

      FixedDocumentSequence docSequence;
      XpsDocumentWriter docWriter;
      PreparePrint(docFileName, qPrinter, out docSequence, out docWriter);
      if (docSequence == null)
      {
        Trace.WriteLine("Document to print could not be loaded");
        return;
      }
      // No completion or cancel handlers are attached on this path, so it never sets PrintFinished
      // and nothing here waits for the write to end.
      docWriter.WriteAsync(docSequence);
      return;
    }

    /// <summary>
    /// Напечатать xps файл
    /// </summary>
    /// <param name="docFileName">полное имя файла</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void PrintXpsDocumentAsync(String docFileName)
    {
      try
      {
        // A dismissed dialog still sets the flag, which releases the second wait in
        // QuikcPrintPaginatorSync even though nothing was sent to the printer.
        PrintDialog pd = PrepareDialogWindow();
        if (pd == null)
        {
          Trace.WriteLine("Successfully sent print job");
          PrintFinished = true;
          return;
        }
        XpsDocumentWriter writer;
        FixedDocumentSequence fixedDocSeq;
        PreparePrint(docFileName, pd.PrintQueue, out fixedDocSeq, out writer);
        // Both handlers set PrintFinished. They are attached before WriteAsync starts, so the
        // event that ends the caller's wait is raised with them in place.
        writer.WritingCompleted += new WritingCompletedEventHandler(WritingCompleted);
        writer.WritingCancelled += WritingCancelled;
        writer.WriteAsync(fixedDocSeq);
      }
      catch (Exception ex)
      {
        // The flag is set before rethrowing so a waiting loop is released; the exception still
        // reaches the caller.
        Trace.WriteLine("Printing Error. " + ex.Message);
				PrintFinished = true;
        throw;
      }
    }

    /// <summary>
    /// Записыватель на печать отменён
    /// </summary>
    /// <param name="sender">источник</param>
    /// <param name="e">параметры события</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
    private void WritingCancelled(object sender, WritingCancelledEventArgs e)
    {
      // Cancellation is handled like completion: the flag is set so the waiter moves on.
      Trace.WriteLine("Successfully sent print job");
      PrintFinished = true;
    }

    /// <summary>
    /// Записыватель на печать завершён
    /// </summary>
    /// <param name="sender">источник</param>
    /// <param name="e">параметры события</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
    private void WritingCompleted(object sender, WritingCompletedEventArgs e)
    {
      // Raised when the write to the chosen queue has finished; setting the flag ends the second
      // wait in QuikcPrintPaginatorSync.
      Trace.WriteLine(Strings.printing_success);
      PrintFinished = true;
    }

    /// <summary>
    /// Напечатать печатную поверхность
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
		public void PrintPaginator(DocumentPaginator paginator)
    {
      try
      {
        // Unlike the temp-file route, this prints synchronously through PrintDialog.PrintDocument
        // and leaves PrintFinished alone. Any exception thrown inside the try is shown in a
        // message box instead of being rethrown.
        PrintDialog printDialog = new PrintDialog();
        var dlgres = printDialog.ShowDialog();
				// A dismissed dialog returns without printing.
				if (dlgres.Value == false)
					return;
        printDialog.PrintDocument(paginator, Strings.StrECG + ReportData.CurrentPatient.FullName);
      }
      catch (Exception exc)
      {
        VALLEVEX.Controls.DispatherMessageBox.Show(exc.Message, exc.Source, MessageBoxButton.OK, MessageBoxImage.Hand);
      }
    }

    /// <summary>
    /// Подготовить документ для просмотра
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private FlowDocument PrepareFlowDocument()
    {
      // Fixed layout in WPF device-independent units. The column width is larger than the page
      // width, so content lays out in a single column. Callers set the name again after filling
      // the document.
      FlowDocument doc = new FlowDocument();
      doc.FontSize = 12.0;
      doc.FontFamily = new FontFamily("Courier New");
      doc.Name = "QPflowDoc";
      doc.ColumnWidth = 793.92;
      doc.PageWidth = 774.72;
      doc.PageHeight = 1013.0;
      return doc;
    }

    /// <summary>
    /// Подготовить поверхность для печати
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private DocumentPaginator PrepareDocumentPaginator(ref FontStyle stl1, ref FontWeight stl2, ref FontStretch stl3, Double fntSz, FlowDocument flDoc)
    {
			// A ReportViewerDecoration is created here only to read its PaginatorDefinition. The
			// page size, header/footer typeface and font size from it are handed to the wrapper,
			// which pages the flow document's own paginator.
			ReportViewerDecoration reportWrapper = new ReportViewerDecoration();
			DocumentPaginator paginate = ((IDocumentPaginatorSource)flDoc).DocumentPaginator;

			DocumentPaginatorWrapper paginatorWrapper = new DocumentPaginatorWrapper(paginate, reportWrapper.PaginatorDefinition.PageSize, reportWrapper.PaginatorDefinition.HeaderFooterTypeFace, reportWrapper.PaginatorDefinition.HeaderFooterFontSize, true);
      return paginatorWrapper;
    }

    /// <summary>
    /// Быстрая печать
    /// </summary>
    /// <param name="Sample">индекс семпла</param>
    /// <param name="Remarks">комментарий к печати</param>
    /// <param name="fontStyle">FontStyles</param>
    /// <param name="fontWeight">FontWeights</param>
    /// <param name="fontStretch">FontStretches</param>
    /// <param name="fontSize">размер шрифта</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void QuickPrint(int Sample, String Remarks, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
    {
      // Without initialized file data there is nothing to draw, so the call returns quietly.
      if (!FileData.IsInitialized)
        return;
      FlowDocument flDoc = PrepareFlowDocument();
      flDoc.Name = "QPflowDoc";
      // The document language follows the current culture's IETF tag.
      flDoc.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
      ReportViewerDecoration reportWrapper = new ReportViewerDecoration();

      // The usable page is the paginator's content width by its content height minus the top
      // margin; for example, content of 700 x 1000 with a top margin of 40 gives 700 x 960.
      Size pageSize = new Size(reportWrapper.PaginatorDefinition.ContentSize.Width, reportWrapper.PaginatorDefinition.ContentSize.Height - reportWrapper.PaginatorDefinition.Margins.Top);

      flDoc.Blocks.Clear();
      // Adds one page of strips centred on Sample; printing then goes through the dialog-based
      // PrintPaginator, not the temp-file route.
      this.AddQuickPrintStandardBlockToContainer(flDoc.Blocks, pageSize, Sample, Remarks);
      flDoc.Name = "QPflowDoc";

      DocumentPaginator paginate = PrepareDocumentPaginator(ref fontStyle, ref fontWeight, ref fontStretch, fontSize, flDoc);

      this.PrintPaginator(paginate);
    }

		/// <summary>
    /// Быстро напечатать выделенное
    /// </summary>
    /// <param name="channel">Канал</param>
    /// <param name="sampleStart">индекс семпла начала участка</param>
    /// <param name="sampleEnd">индекс семпла конца участка</param>
    /// <param name="remarks">комментарии к напечатанному</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
		public void QuickPrintSelection(int channel, int sampleStart, int sampleEnd, String remarks, PrintFormats printFormat,
    FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize,
      ReportViewerDecoration reportViewerDecoration, double fullDisclosureGain)
    {
			if (FileData.IsInitialized == false)
				return;
      // Quits early the same way as QuickPrint, and computes the page size the same way.
      FlowDocument flDoc = PrepareFlowDocument();
      ReportViewerDecoration reportWrapper = new ReportViewerDecoration();

      Size pageSize = new Size(reportWrapper.PaginatorDefinition.ContentSize.Width, reportWrapper.PaginatorDefinition.ContentSize.Height - reportWrapper.PaginatorDefinition.Margins.Top);
      flDoc.Blocks.Clear();

      // samplesInAA is the selection length. When sampleEnd is not after sampleStart, the loop
      // adds no blocks.
      var samplesInAA = sampleEnd - sampleStart;
      int currentSample = sampleStart;
      String wincm = LocalizationHelper.GetLocalizedValue(Strings.StrWindowSize, "5 x 5\nсм");

      for (int i = 0; i < samplesInAA; i++)
      {
        // Each block covers at most SampleRate * (int)printFormat * 60 samples, and the last block
        // takes whatever remains. For example, SampleRate 250 and a format value of 1 give 15000,
        // so a 10000-sample selection yields one block of 10000.
        var channelSectionLengthInSamples = FileData.SampleRate * (Int32)printFormat * 60;
        var sampleCount = i + channelSectionLengthInSamples >= samplesInAA ? samplesInAA - i : channelSectionLengthInSamples;
        // Blocks are built by the decoration passed in, while pageSize comes from the fresh one
        // created above.
        reportViewerDecoration.AddFullDisclosureBlock(flDoc.Blocks, pageSize,
                                                      channel,
                                                      currentSample, sampleCount, printFormat, remarks, wincm, fullDisclosureGain);

        i += channelSectionLengthInSamples;
        currentSample += channelSectionLengthInSamples;
      }

      flDoc.Name = "QPflowDoc";
      var paginate = PrepareDocumentPaginator(ref fontStyle, ref fontWeight, ref fontStretch, fontSize, flDoc);
      // Uses the temp-file route, which blocks until the write to the queue has ended.
      QuikcPrintPaginatorSync(paginate);
    }

    /// <summary>
    /// Печать указанного отрезка стандартного отчёта
    /// </summary>
    /// <param name="Channel">Канал</param>
    /// <param name="SampleStart">Начало участка</param>
    /// <param name="SampleEnd">Конец учатка</param>
    /// <param name="Remarks">Комментарий</param>
    /// <param name="fontStyle">FontStyle</param>
    /// <param name="fontWeight">FontWeight</param>
    /// <param name="fontStretch">FontStretch</param>
    /// <param name="fontSize">Размер шрифта</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void QuickPrintStandartSelection(Int32 Channel, Int32 SampleStart, Int32 SampleEnd, String Remarks, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
    {
			if (FileData.IsInitialized == false)
				return;

			// The stopwatches only time document building, paginator setup and printing, for the
			// trace log.
			var swFirst = Stopwatch.StartNew();
			FlowDocument flDoc = PrepareFlowDocument();
			ReportViewerDecoration reportWrapper = new ReportViewerDecoration();
			Size pageSize = new Size(reportWrapper.PaginatorDefinition.ContentSize.Width, reportWrapper.PaginatorDefinition.ContentSize.Height - reportWrapper.PaginatorDefinition.Margins.Top);
			flDoc.Blocks.Clear();

      Int32 length = SampleEnd - SampleStart;
      Int32 start = SampleStart;
      Int32 currentValue = length;
      // Each pass adds one page holding as many samples as the strip control fits, then advances
      // by the count it returns. Because this is a do-while, one page is always added, even for an
      // empty range. The loop ends only once the returned counts cover the length. For example,
      // 20000 samples at 7500 per page gives pages for 20000, 12500 and 5000 remaining.
      do
      {
        Int32 add = AddQuickPrintStandardBlock(flDoc.Blocks, pageSize, start, Remarks, currentValue, Channel);
        currentValue -= add;
        start += add;
      }
      while (currentValue > 0);
      flDoc.Name = "QPflowDoc";

			swFirst.Stop();
			Trace.WriteLine("Creating and Filling flowDocument obj lasted " + swFirst.Elapsed.ToString());
			var swSecond = Stopwatch.StartNew();
			var paginate = PrepareDocumentPaginator(ref fontStyle, ref fontWeight, ref fontStretch, fontSize, flDoc);
			swSecond.Stop();
			Trace.WriteLine("Creating and Filling flowDocument obj lasted " + swSecond.Elapsed.ToString());
			swSecond = Stopwatch.StartNew();
			QuikcPrintPaginatorSync(paginate);
			swSecond.Stop();
			Trace.WriteLine("Perfoming Printing op lasted " + swSecond.Elapsed.ToString());
    }

    /// <summary>
    /// Выполнить печать пагинатора
    /// </summary>
    /// <param name="paginator">печатная поверхность</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
		public void QuikcPrintPaginatorSync(DocumentPaginator paginator)
    {
      try
      {
        // Runs in two stages. The paginator is written to a temporary XPS file, then that file is
        // printed to the queue the user picks. Both stages are asynchronous, so after each the
        // method polls PrintFinished every 500 ms, passed as 5,000,000 ticks.
        String tempFileName = FileHelper.GetTempFullFileName();
        PrintXpsDocumentToFile(tempFileName, paginator);
        TimeSpan checkTime = TimeSpan.FromMilliseconds(500.0);
        while (PrintFinished == false)
        {
          Delay.Yield((Int64)checkTime.Ticks);
        }
        // Cleared between the stages so the second loop waits for the printer write rather than
        // seeing the flag left by the file write.
        PrintFinished = false;
        PrintXpsDocumentAsync(tempFileName);
        while (PrintFinished == false)
        {
          Delay.Yield((Int64)checkTime.Ticks);
        }
      }
      finally
      {
        // Whatever happens, including an exception from either stage, the flag ends up true and
        // the wait decoration is hidden.
        PrintFinished = true;
        MainWindow.Instance.DecorationPleaseWait(false);
      }
    }

    /// <summary>
    /// Напечатать в файл
    /// </summary>
    /// <param name="docFileName">Имя файла</param>
    /// <param name="paginator">печатная поверхность</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private void PrintXpsDocumentToFile(String docFileName, DocumentPaginator paginator)
    {
      try
      {
        // Cleared before the write starts so the caller's wait holds until WriteCompleted sets it.
        PrintFinished = false;
			  // The document stays open in the field after this method returns, because the
			  // asynchronous write still uses it; WriteCompleted closes it.
			  _xpsDocument = new XpsDocument(docFileName, FileAccess.ReadWrite);
			  _xpsWriter = XpsDocument.CreateXpsDocumentWriter(_xpsDocument);
			  _xpsWriter.WritingCompleted += WriteCompleted;
			  _pageCount = paginator.PageCount;
			  _xpsWriter.WriteAsync(paginator);
      }
      catch 
      {
        // If setup fails, no completion event will arrive, so the flag and the wait decoration are
        // reset here before rethrowing.
        PrintFinished = true;
        MainWindow.Instance.DecorationPleaseWait(false);
        throw;
      }
    }

    /// <summary>
    /// Выполняется после заполнения XPS
    /// </summary>
    /// <param name="sender">Источник события</param>
    /// <param name="e">Аргументы</param>
		private void WriteCompleted(Object sender, System.Windows.Documents.Serialization.WritingCompletedEventArgs e)
    {
      try
      {
        // In every outcome (cancelled, success or error) the package is closed if still open and
        // both references are dropped, so the next file write starts with new objects.
        if(e.Cancelled)
        {
          if (_xpsDocument != null)
          {
            _xpsDocument.Close();
            _xpsDocument = null;
          }
          _xpsWriter = null;
        }
        else
        {
          if (e.Error == null)
          {
            if (_xpsDocument != null)
            {
              _xpsDocument.Close();
              _xpsDocument = null;
            }
            _xpsWriter = null;
          }
          else
          {
            if (_xpsDocument != null)
              _xpsDocument.Close();
            _xpsDocument = null;
            _xpsWriter = null;
          }
        }
      }
      finally
      {
			  // The flag is set before any error is rethrown, which releases the wait loop. The
			  // error is then thrown from inside the event handler, and the completed trace is
			  // written only when there is no error.
			  PrintFinished = true;
        if (e.Error != null)
        {
          Trace.WriteLine(Strings.printing_error + e.Error.Message);
          throw e.Error;
        }
        Trace.WriteLine(Strings.StrCompleted);
      }
    }

    /// <summary>
    /// Add standard block
    /// </summary>
    /// <param name="blockToAddTo">Blocks to add to</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="Sample">Current sample</param>
    /// <param name="remark">Remark</param>
    /// <param name="TotalLengthInSamples">Total length in semples</param>
    /// <param name="Channel">Channel</param>
    /// <returns>Number of samples shown in the block</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int AddQuickPrintStandardBlock(BlockCollection blockToAddTo,
      Size pageSize, Int32 Sample, String remark, Int32 TotalLengthInSamples, Int32 Channel)
    {
      // Nine rows are requested from the strip control. Its EcgSizeInSamples is returned so
      // QuickPrintStandartSelection knows how far to advance.
      Int32 RowsToDrawInStandardPrint = 9;
      // Fixed height reserved for the caption, in layout units; a non-empty remark adds its
      // estimated height on top.
      const double firstLine = 26.456692913385822;
      var totalMarkHeight = firstLine;
      const double vertical = 2;

      var remarkBox = new TextBox {Text = remark, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(vertical)};

      if (String.IsNullOrEmpty(remark) == false)
      {
        var remarkTextBlock = new TextBlock {Text = remark};
        var headerSize = ChartRenderer.MeasureTextBlock(remarkTextBlock);
        var headerHeigh = headerSize.Height;

        // The remark's unwrapped width is divided by the usable line width to estimate the wrapped
        // line count. For example, a remark measuring 1000 x 16 on a 704-wide page has 700 usable,
        // so ceil(1000/700) is 2 lines, adding 2*16+4 = 36.
        var lines = (int) Math.Ceiling(headerSize.Width/(pageSize.Width - vertical*2));

        totalMarkHeight += headerHeigh*lines + vertical*2;
      }

      var markStack = new WrapPanel();
      markStack.Width = pageSize.Width;
      markStack.Height = pageSize.Height;
      markStack.Orientation = Orientation.Horizontal;

      // The caption is the localized window-size string, or the given literal when no localized
      // value is found.
      String wincm = LocalizationHelper.GetLocalizedValue(Strings.StrWindowSize, "5 x 5\nсм");

      Paragraph tempTextConainer = new Paragraph(new Run(wincm));
      tempTextConainer.FontSize = 20.0;
      // Each block starts a new column rather than a new page.
      tempTextConainer.BreakColumnBefore = true;
      tempTextConainer.BreakPageBefore = false;
      tempTextConainer.TextAlignment = TextAlignment.Center;
      tempTextConainer.LineHeight = 1d;

      blockToAddTo.Add(tempTextConainer);

      // The remark box is added only for a non-empty remark. It has no border of its own and is
      // wrapped in a one-unit black Border spanning the page width.
      if (String.IsNullOrEmpty(remark) == false)
      {
        remarkBox.Width = pageSize.Width - vertical*2;
        remarkBox.HorizontalAlignment = HorizontalAlignment.Stretch;
        remarkBox.VerticalAlignment = VerticalAlignment.Top;
        remarkBox.Style = null;
        remarkBox.BorderBrush = Brushes.White;
        remarkBox.BorderThickness = new Thickness(0d);

        var remarkBorder = new Border();
        remarkBorder.Child = remarkBox;
        remarkBorder.Width = pageSize.Width;
        remarkBorder.BorderBrush = Brushes.Black;
        remarkBorder.BorderThickness = new Thickness(1d);
        remarkBorder.HorizontalAlignment = HorizontalAlignment.Stretch;
        remarkBorder.VerticalAlignment = VerticalAlignment.Top;
        markStack.Children.Add(remarkBorder);
      }

			// The strip gets the page height minus the reserved height and margins, and the page
			// width minus margins. The 25 and 10 passed here are the same values shown in the
			// scale caption below.
			var enc = new EcgStripControl(Channel, Sample, RowsToDrawInStandardPrint, TotalLengthInSamples, pageSize.Height - (totalMarkHeight + vertical * 2), pageSize.Width - vertical * 2, 25d, 10d);
      markStack.Children.Add(enc);

      var armMark = new TextBlock();
      armMark.Width = pageSize.Width - vertical*2;
      // The scale caption repeats 25 and 10 with the localized units, so the printed label matches
      // the strip's settings.
      armMark.Text = String.Format(Strings.StrMarkFormat, 25, Strings.sec, 10, Strings.mm_sec);
      armMark.TextAlignment = TextAlignment.Right;
      markStack.Children.Add(armMark);

      blockToAddTo.Add(new BlockUIContainer(markStack));

      return enc.EcgSizeInSamples;
    }

    /// <summary>
    /// Add visual part of definition to block
    /// </summary>
    /// <param name="blockToAddTo">Where to add</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="sample">Current sample</param>
    /// <param name="remark">Remark</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
    private void AddQuickPrintStandardBlockToContainer(BlockCollection blockToAddTo, Size pageSize, Int32 sample, String remark)
    {
      // One strip per page is used in single-strip mode or when there are more than three
      // channels; otherwise three strips share one page.
      Int32 stripCount = 3;
      if (App.SingleStripReport || FileData.ChannelsSource.Length > 3)
        stripCount = 1;

      double totalMarkHeight = 26.456692913385822;
      double vertical = 2;
      double remarkHeight = 0d;

      TextBox remarkBox = new TextBox();
      remarkBox.Text = remark;
      remarkBox.TextWrapping = TextWrapping.Wrap;
      remarkBox.Margin = new Thickness(vertical);

      if (String.IsNullOrEmpty(remark) == false)
      {
        TextBlock remarkTextBlock = new TextBlock();
        remarkTextBlock.Text = remark;
        Size headerSize = ChartRenderer.MeasureTextBlock(remarkTextBlock);
        remarkHeight = headerSize.Height;
        Int32 lines = (Int32)Math.Ceiling(headerSize.Width / (pageSize.Width - vertical * 2));
        remarkHeight *= lines;
        remarkBox.Height = remarkHeight;
        totalMarkHeight += remarkHeight + vertical * 2;
      }

      double stripWidth = pageSize.Width - vertical * 2;
      // For example, a page height of 960 with no remark gives (960 - 26.46) / 3 - 4, about 307.2
      // per strip, while single-strip mode gives about 929.5.
      double stripHeight = (pageSize.Height - totalMarkHeight) / stripCount - vertical * 2;
      // sectionLength is layout width per sample. For example, SampleRate 500 gives 25 / 132.29,
      // about 0.189, so a 700-wide strip holds (int)(700 / 0.189) = 3704 samples per row.
      double sectionLength = 25d / (0.26458333333333334 * FileData.SampleRate);
      Int32 samplesInRow = (Int32)(stripWidth / sectionLength);

      Int32 firstRowStart;
      Int32 secondRowStart;
      // The three rows are consecutive windows of samplesInRow samples, placed so that sample
      // falls in the middle of the second row. Near the start the rows begin at 0, and near the
      // end they are shifted so the third row ends at the last sample. For example, 3704 per row
      // around sample 10000 gives rows starting at 4444, 8148 and 11852.
      if (sample - samplesInRow * 1.5 < 0d)
      {
        firstRowStart = 0;
        secondRowStart = samplesInRow;
      }
      else if (sample + samplesInRow * 0.5 > FileData.ChannelLength - 1L)
      {
        firstRowStart = (Int32)(FileData.ChannelLength - 1L) - samplesInRow * 3;
        secondRowStart = firstRowStart + samplesInRow;
      }
      else
      {
        firstRowStart = sample - (Int32)(samplesInRow * 1.5);
        secondRowStart = firstRowStart + samplesInRow;
      }
      Int32 thirdRowStart = secondRowStart + samplesInRow;

      WrapPanel markStack = new WrapPanel();
      markStack.Width = pageSize.Width;
      markStack.Height = pageSize.Height;
      markStack.Orientation = Orientation.Horizontal;

      String wincm = LocalizationHelper.GetLocalizedValue(Strings.StrWindowSize, "5 x 5\nсм");
      // The first caption stays on the current page; the later captions in single-strip mode force
      // page breaks.
      blockToAddTo.Add(CreateCaptionParagraph(wincm, false));

			if (String.IsNullOrEmpty(remark) == false)
			{
				remarkBox.Width = pageSize.Width - vertical * 2;
				remarkBox.Height = remarkHeight;
				remarkBox.HorizontalAlignment = HorizontalAlignment.Stretch;
				remarkBox.VerticalAlignment = VerticalAlignment.Top;
				markStack.Children.Add(remarkBox);
			}

      // In single-strip mode the first row shares a page with the caption and remark, and the
      // second and third rows each get their own page with a caption and a remark copy.
      if (App.SingleStripReport || FileData.ChannelsSource.Length > 3)
      {
        markStack.Children.Add(CreateReportStrip(firstRowStart, stripWidth, stripHeight, vertical));
        blockToAddTo.Add(new BlockUIContainer(markStack));

        foreach (Int32 rowStart in new[] { secondRowStart, thirdRowStart })
        {
          blockToAddTo.Add(CreateCaptionParagraph(wincm, true));

          WrapPanel pageStack = new WrapPanel();
          pageStack.Width = markStack.Width;
          pageStack.Height = markStack.Height + remarkHeight;
          pageStack.Orientation = Orientation.Horizontal;
          if (String.IsNullOrEmpty(remark) == false)
          {
            // A new TextBox is built for each page because a WPF element can have only one parent.
            // The copy repeats the remark's text, margin and height.
            TextBox remarkCopy = new TextBox();
            remarkCopy.Text = remarkBox.Text;
            remarkCopy.TextWrapping = TextWrapping.Wrap;
            remarkCopy.Margin = remarkBox.Margin;
            remarkCopy.Width = remarkBox.Width - vertical * 2;
            remarkCopy.Height = remarkHeight;
            remarkCopy.HorizontalAlignment = HorizontalAlignment.Stretch;
            remarkCopy.VerticalAlignment = VerticalAlignment.Top;
            pageStack.Children.Add(remarkCopy);
          }
          pageStack.Children.Add(CreateReportStrip(rowStart, stripWidth, stripHeight, vertical));
          blockToAddTo.Add(new BlockUIContainer(pageStack));
        }
      }
      else
      {
        markStack.Children.Add(CreateReportStrip(firstRowStart, stripWidth, stripHeight, vertical));
        markStack.Children.Add(CreateReportStrip(secondRowStart, stripWidth, stripHeight, vertical));
        markStack.Children.Add(CreateReportStrip(thirdRowStart, stripWidth, stripHeight, vertical));
        blockToAddTo.Add(new BlockUIContainer(markStack));
      }
    }

    /// <summary>
    /// Create a centered caption paragraph
    /// </summary>
    /// <param name="text">Caption text</param>
    /// <param name="breakPageBefore">Start a new page before the caption</param>
    private static Paragraph CreateCaptionParagraph(String text, Boolean breakPageBefore)
    {
      Paragraph caption = new Paragraph(new Run(text));
      caption.FontSize = 20.0;
      caption.BreakColumnBefore = false;
      // Only the captions used for later single-strip pages pass true, which forces a page break
      // before them.
      caption.BreakPageBefore = breakPageBefore;
      caption.TextAlignment = TextAlignment.Center;
      caption.LineHeight = 1d;
      return caption;
    }

    /// <summary>
    /// Create an ECG strip starting at the given sample
    /// </summary>
    /// <param name="startSample">First sample of the strip</param>
    /// <param name="width">Strip width</param>
    /// <param name="height">Strip height</param>
    /// <param name="margin">Strip margin</param>
    private static ReportVisualEcg CreateReportStrip(Int32 startSample, Double width, Double height, Double margin)
    {
      // Each strip is drawn from startSample; its size and margin come from the caller's layout.
      ReportVisualEcg strip = new ReportVisualEcg(startSample, "");
      strip.Width = width;
      strip.Height = height;
      strip.Margin = new Thickness(margin);
      return strip;
    }

    /// <summary>
    /// Создать диалоговое окно печати
    /// </summary>
    /// <returns>диалоговое окно печати</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private PrintDialog PrepareDialogWindow()
    {
      // Returns null when the dialog is dismissed, and callers treat null as "do not print".
      PrintDialog pd = null;
      var pd2 = new PrintDialog();
      var dlgres = pd2.ShowDialog();
      if (dlgres.Value == false)
        return null;
      pd = pd2;
      return pd;
    }

    /// <summary>
    /// Загрузить последовательность документов из файла
    /// </summary>
    /// <param name="FullFileName">полное имя файла</param>
    /// <returns>последовательность документов</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private FixedDocumentSequence LoadDocSequenceFromFile(String FullFileName)
    {
      String fname = FullFileName;
      // Opened read-only with the maximum compression option; the returned sequence is read from
      // this package.
      XpsDocument xpsDoc = new XpsDocument(fname, FileAccess.Read, CompressionOption.Maximum);
      FixedDocumentSequence fixedDocSeq = xpsDoc.GetFixedDocumentSequence();
      return fixedDocSeq;
    }

    /// <summary>
    /// Создать XpsWriter
    /// </summary>
    /// <param name="printQueue">Очередь для печати</param>
    /// <returns>XpsWriter</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
		private XpsDocumentWriter CreateDocumentWriter(PrintQueue printQueue)
    {
      // The writer sends its output to the given queue.
      XpsDocumentWriter docWriter = PrintQueue.CreateXpsDocumentWriter(printQueue);
      return docWriter;
    }

    /// <summary>
    /// Отменить действия с принтером
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void CancelPendingWrite()
    {
      // Only the temporary-file write is stored in _xpsWriter, so this cancels that stage alone.
      // Any exception from CancelAsync is ignored.
      if (_xpsWriter != null)
      {
        try
        {
          _xpsWriter.CancelAsync();
        }
        catch { }
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PrintDocumentXPS()
    {
      InitializeInstance(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static PrintDocumentXPS()
    {
      // The flag starts true, meaning no write is in progress before the first print.
      _pageCount = 0;
      PrintFinished = true;
    }
  }
}
