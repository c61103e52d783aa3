/*
 * Loads and saves the RTF content of one RichTextBox as report summary template files, and deletes
 * template files the user picks. The file dialogs set OpenedSummaryTemplateFileName and then call
 * the load or save step, which reads or writes the whole document range through a FileStream. The
 * remembered file name is the shared state: saving with no name first opens the save dialog, and
 * an applying-changes request from ProgramData reloads the current file. Deletions and saves are
 * announced through two static events, so subscribers hear about files from every instance.
 */
using Microsoft.Win32;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VALLEVEX.Controls
{
    public class ReportFileManger
    {
        /// <summary>
        /// The box whose whole document is replaced on load and written out on save.
        /// </summary>
        RichTextBox rtb;

        /// <summary>
        /// Path of the current template; null until a dialog or OpenSummaryTemplateFile sets it,
        /// and null again after ClearSummaryTemplateFileName.
        /// </summary>
        public string OpenedSummaryTemplateFileName { get; private set; }

        public delegate void TemplatesAmountChangedEventHandler (FileInfo fi);

        /// <summary>
        /// Static events, so one handler receives notifications from every instance; both pass the
        /// affected file.
        /// </summary>
        public static event TemplatesAmountChangedEventHandler TemplatesAmountReduced;
        public static event TemplatesAmountChangedEventHandler TemplatesAmountIncreased;

        public ReportFileManger(RichTextBox richTextBox)
        {
            rtb = richTextBox;
            ProgramData.ApplyingChangesRequested += ProgramData_ApplyingChangesRequested;
        }

        void ProgramData_ApplyingChangesRequested(object sender, EventArgs e)
        {
            // With no template opened there is nothing to reload, so the request is ignored.
            if (OpenedSummaryTemplateFileName!=null)
                OpenSummaryTemplateFile(OpenedSummaryTemplateFileName);
        }

        internal bool ShowOpenTemplateDialog()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = LocalizationHelper.GetGlobalString(Strings.OpenFile);
            ofd.Multiselect = false;

            // The localized filter text is a format string into which the template extension is
            // inserted.
            ofd.Filter = string.Format(LocalizationHelper.GetGlobalString(Strings.FilesFilter),
                TemplateFileExtention);
            ofd.InitialDirectory = ReportSummaryTemplateDirectory;

            bool? success = ofd.ShowDialog();
            // The name is replaced only on confirmation, so cancelling keeps the previously opened
            // template and the box's content.
            if (success.HasValue && success.Value)
            {
                OpenedSummaryTemplateFileName = ofd.FileName;
                LoadSummaryTemplate();
            }

            return success.Value;
        }

        internal void ShowSaveTemplateDialog()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = LocalizationHelper.GetGlobalString(Strings.SaveFile);
            sfd.Filter = string.Format(LocalizationHelper.GetGlobalString(Strings.FilesFilter),
                TemplateFileExtention);
            sfd.InitialDirectory = ReportSummaryTemplateDirectory;

            bool? success = sfd.ShowDialog();
            if (success.HasValue && success.Value)
            {
                // The chosen path becomes the current template before saving, so later plain saves
                // write to it without asking.
                OpenedSummaryTemplateFileName = sfd.FileName;
                SaveSummaryTemplate();
            }
        }

        /// <summary>
        /// Lets the user pick one template file, asks for confirmation, and on Yes deletes it from
        /// disk.
        /// </summary>
        internal void PromptAndSaveTemplate()
        {
            string msg;
            MessageBoxResult r;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = string.Format(LocalizationHelper.GetGlobalString(Strings.FilesFilter),
                TemplateFileExtention);
            ofd.InitialDirectory = ReportSummaryTemplateDirectory;
            ofd.Multiselect = false;
            ofd.Title = LocalizationHelper.GetGlobalString(Strings.SelectFileToDelete);

            bool? success = ofd.ShowDialog();
            FileInfo f;

            if (success.HasValue && success.Value)
            {
                f = new FileInfo(ofd.FileName);
            }
            else
                return;

            msg = LocalizationHelper.GetGlobalString(Strings.DeleteFile);
            r = DispatherMessageBox.Show(msg, LocalizationHelper.GetGlobalString(Strings.ConfirmFileDeletion), MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
            // No and Cancel both leave the file in place; only Yes deletes it and raises
            // TemplatesAmountReduced with the FileInfo built before deletion.
            if (r == MessageBoxResult.Yes)
            {
                File.Delete(ofd.FileName);
                if (TemplatesAmountReduced != null)
                    TemplatesAmountReduced(f);
            }
        }

        internal void OpenSummaryTemplateFile(string filename)
        {
            OpenedSummaryTemplateFileName = filename;
            LoadSummaryTemplate();
        }

        internal void LoadSummaryTemplate()
        {
            // Existing blocks are cleared first, so the loaded RTF replaces the content rather
            // than adding to it.
            rtb.Document.Blocks.Clear();
            // OpenOrCreate means a path that does not exist yet is created as an empty file
            // instead of failing to open.
            using (FileStream fileStream = new FileStream(OpenedSummaryTemplateFileName, FileMode.OpenOrCreate))
            {
                // The range spans the whole document, so Load puts the file's RTF in as the entire
                // content.
                TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                range.Load(fileStream, DataFormats.Rtf);
            }
        }

        internal void SaveSummaryTemplate()
        {
            // Example: with no name set, the save dialog runs; on OK it sets the name and calls
            // this method again, which now writes the file; on Cancel nothing is written.
            if (OpenedSummaryTemplateFileName == null)
            {
                ShowSaveTemplateDialog();
                return;
            }

            // FileMode.Create truncates an existing file, so the saved RTF fully replaces the old
            // content.
            using (FileStream fileStream = new FileStream(OpenedSummaryTemplateFileName, FileMode.Create))
            {
                TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                range.Save(fileStream, DataFormats.Rtf);
            }
            // Raised after each save, including overwrites of an existing template.
            if (TemplatesAmountIncreased != null)
                TemplatesAmountIncreased(new FileInfo(OpenedSummaryTemplateFileName));

        }

        /// <summary>
        /// Returns directory path, where all report templates are located
        /// </summary>
        public static string ReportSummaryTemplateDirectory
        {
            get
            {
                // Stored in ProgramData.CurrentSetup, so the path is shared by all instances and
                // is the start folder of every dialog here.
                return ProgramData.CurrentSetup.ReportSummaryTemplatesDirectoryPath;
            }
            set
            {
                ProgramData.CurrentSetup.ReportSummaryTemplatesDirectoryPath = value;
            }
        }

        /// <summary>
        /// Returns extention of report template files
        /// </summary>
        public static string TemplateFileExtention
        {
            get
            {
                // The extension comes from the localized strings rather than a constant.
                return LocalizationHelper.GetGlobalString(Strings.ReportTemplateFileExtension);
            }
        }

        internal void ClearSummaryTemplateFileName()
        {
            // Afterwards the next SaveSummaryTemplate asks for a path, and applying changes no
            // longer reloads a file.
            OpenedSummaryTemplateFileName = null;
        }
    }
}
