/*
 * Hosts a patient information form beside a worklist of records so that a picked record can be
 * loaded into the form. The form is built around the given record data, its title event sets this
 * window's title, and its result event ends the dialog with that result after both handlers are
 * detached.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Controls.PrepareRecorderWindow;
using VALLEVEX.Data.Static;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


namespace VALLEVEX.Controls
{
    public partial class PrepareRecorderWorklistShaderWindow : ShaderWindow
    {
        private PatientInformationUC patientInformationUC;
        public bool IsDevicesToBeConnectedFoung { get; private set; } = false;
        private RecordData myRecordData;

        /// <summary>
        /// The worklist beside the patient form; the form drives the recorder preparation for
        /// recordData and closes this window with its result.
        /// </summary>
        public PrepareRecorderWorklistShaderWindow(bool validateByID, RecordData recordData)
        {
            InitializeComponent();

            // Building this view model reads the patient INI file at once, so the list is filled
            // before the window shows.
            worklistListView.DataContext = new WoklistItemVM();

            myRecordData = recordData;
            patientInformationUC = new PatientInformationUC(ref myRecordData, validateByID);
            patientInformationUC.PrepareRecorderTitleConstructed += OnPrepareRecorderWindowConstructed;
            patientInformationUC.DialogResultEvent += closeWindow;
            patientInformationUCDockPanel.Children.Add(patientInformationUC);

            // Copied once here; later changes in the form do not reach this property or
            // HasRecords.
            IsDevicesToBeConnectedFoung = patientInformationUC.IsDevicesToBeConnectedFoung;
        }

        /// <summary>
        /// True when a recorder to prepare was found.
        /// </summary>
        public bool HasRecords
        {
            get { return IsDevicesToBeConnectedFoung; }
        }

        private void OnPrepareRecorderWindowConstructed(object sender, EventArgs e)
        {
            Title = patientInformationUC.PrepareRecorderTitle;
        }
        /// <summary>
        /// Handlers are removed before the result is set so the form no longer calls back into this
        /// window once it is done.
        /// </summary>
        void closeWindow(bool result)
        {
            if (patientInformationUC != null)
            {
                patientInformationUC.PrepareRecorderTitleConstructed -= OnPrepareRecorderWindowConstructed;
                patientInformationUC.DialogResultEvent -= closeWindow;
            }
            this.DialogResult = result;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        private void UpdateControl_button_Click(object sender, RoutedEventArgs e)
        {
            // With no selection this cast yields null and overwrites the stored record data, while
            // the form keeps the record it was last given; a selected item that is not RecordData
            // makes the cast throw.
            myRecordData = (RecordData)worklistListView.SelectedData;

            if (myRecordData != null)
            {
                patientInformationUC.RecorderRecordData = myRecordData;
                // The form must be given the new record before UpdateControl runs, since the
                // update works from RecorderRecordData.
                patientInformationUC.UpdateControl();
            }
            else
            {
                // Nothing Selected
                System.Diagnostics.Trace.WriteLine("From Update Controls, Calling RecorderRecordData");
            }
        }
    }


}
