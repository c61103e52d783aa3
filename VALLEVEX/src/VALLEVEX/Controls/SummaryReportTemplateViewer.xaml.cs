/*
 * Hosts a rich text box holding a report template, lets callers open a template through a file
 * manager tied to that box, and rewrites the whole document with its codes replaced by values. The
 * replacement round-trips the document as RTF text: the full content is saved to a string,
 * converted with the code groups, then loaded back over a select-all selection. Pastes are limited
 * to text, RTF and XAML formats, and the text-change and lost-focus handlers re-raise those events
 * with this control as sender.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;

namespace VALLEVEX.Controls
{
	/// <summary>
	/// Interaction logic for SummaryReportTemplateViewer.xaml
	/// </summary>
	public partial class SummaryReportTemplateViewer : UserControl
	{
		public event EventHandler LostFocusRichTextBox;
		public event EventHandler TextChangedRichTextBox;
		public CodeConvertor Convertor { get; set; }

		public ReportFileManger FileManager { get; set; }

		public RichTextBox TemplateRTB
		{
			get { return templateBox; }
		}


		public SummaryReportTemplateViewer()
		{
			InitializeComponent();
			Convertor = new CodeConvertor();
			// The file manager is handed the same box, so opened templates land in the document
			// this control converts.
			FileManager = new ReportFileManger(TemplateRTB);
			AssignKeyBindingsToRichTextBox();
		}

		private void AssignKeyBindingsToRichTextBox()
		{
			DataObject.AddPastingHandler(TemplateRTB, OnRichTextBox_Copy_Callback);
		}

		/// <summary>
		/// Runs on every paste into the box; any format outside the six listed, such as a bitmap,
		/// cancels the paste.
		/// </summary>
		private void OnRichTextBox_Copy_Callback(object sender, DataObjectPastingEventArgs e)
		{
			// Disable Undesired Formatting/Datatype
			if ((string)e.FormatToApply != DataFormats.Text
				&& (string)e.FormatToApply != DataFormats.UnicodeText
				&& e.FormatToApply != DataFormats.Rtf
				&& e.FormatToApply != DataFormats.Xaml
				&& e.FormatToApply != DataFormats.XamlPackage
				&& e.FormatToApply != DataFormats.OemText)
			{
				e.CancelCommand();
			}
		}

		public void OpenExistingReportTemplate(string fileName)
		{
			FileManager.OpenSummaryTemplateFile(fileName);
		}


		public void ConvertCodesToValues()
		{
			var codesCollection = TemplatedReportItemsDecoding.Groups;
			if (IsBlank())
			{
				return;
			}
			string rtfContent = Convertor.ConvertCodesToValues(GetRTFContent(), codesCollection);
			WriteOutValidRTFContentToRichTextBox(rtfContent);
		}

		private void WriteOutValidRTFContentToRichTextBox(string rtfContent)
		{
			// Encoding.Default must match the one used in GetRTFContent, or non-ASCII bytes would
			// not round-trip.
			using (MemoryStream stream = new MemoryStream(System.Text.Encoding.Default.GetBytes(rtfContent)))
			{
				// Selecting everything first makes Load replace the entire document rather than
				// insert at the caret.
				TemplateRTB.SelectAll();
				TemplateRTB.Selection.Load(stream, DataFormats.Rtf);
			}
		}

		private string GetRTFContent()
		{
			TextRange range;
			using (MemoryStream stream = new MemoryStream())
			{
				range = new TextRange(TemplateRTB.Document.ContentStart, TemplateRTB.Document.ContentEnd);
				range.Save(stream, DataFormats.Rtf);
				string rtf = string.Empty;
				rtf = System.Text.Encoding.Default.GetString(stream.ToArray());
				return rtf;
			}
		}

		private bool IsBlank()
		{
			var contentStart = TemplateRTB.Document.ContentStart;
			var contentEnd = TemplateRTB.Document.ContentEnd;
			// Counts symbols, not characters: a document holding just one empty paragraph gives 2,
			// so only a document with no blocks counts as blank.
			var contentLength = contentStart.GetOffsetToPosition(contentEnd);
			return contentLength == 0;
		}

		#region Event Raising

		private void OnRichTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (TextChangedRichTextBox != null)
			{
				TextChangedRichTextBox(this, e);
			}
		}

		private void OnRichTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			if (LostFocusRichTextBox != null)
			{
				LostFocusRichTextBox(this, e);
			}
		}

		#endregion Event Raising
	}
}
