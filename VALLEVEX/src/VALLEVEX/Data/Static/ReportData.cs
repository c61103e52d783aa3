/*
 * Keeps one shared patient, study and analysis object that the report is built from, all created
 * once in the static constructor. Every property change on them goes through one handler. That
 * handler marks the document modified unless the property is in a fixed list of header and display
 * names, and a change to Comments also stops the summary report template from being reloaded.
 * ResetAll clears the locally set dependency property values on all three objects.
 */
using VALLEVEX.Data.Report;
namespace VALLEVEX.Data.Static
{
    public static class ReportData
    {
        /// <summary>
        /// These fields can be reassigned, but the handler is attached only to the instances the
        /// static constructor creates, so a replacement object would raise changes that nobody
        /// handles.
        /// </summary>
        public static Patient CurrentPatient;
        public static Study CurrentStudy;
        public static AnalysisData CurrentAnalysisData;
        static ReportData()
        {
            CurrentPatient = new Patient();
            CurrentStudy = new Study();
            CurrentAnalysisData = new AnalysisData();
            // All three objects share one handler, which tells them apart only by property name,
            // not by sender.
            CurrentPatient.PropertyChanged += OnPrintingPropertyChanged;
            CurrentStudy.PropertyChanged += OnPrintingPropertyChanged;
            CurrentAnalysisData.PropertyChanged += OnPrintingPropertyChanged;
        }
        private static void OnPrintingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change to a listed name returns early, so it neither sets IsModified nor reaches
            // the Comments check below.
            if (IsKeyPointProperty((string)e.PropertyName))
            {
                return;
            }
            Nerves.IsModified = true;
            // This runs after IsModified is set, so a Comments edit both marks the document
            // modified and blocks the template reload.
            if ((string)e.PropertyName == "Comments")
            {
                MainWindow.Instance.reportViewer.IsSummaryReportTemplateCanBeReloaded = false;
            }
        }
        /// <summary>
        /// The match is exact and case-sensitive. A null name falls to the default branch and gives
        /// false. For example, "Comments" is not in the list, so it counts as a change that marks
        /// the document modified.
        /// </summary>
        private static bool IsKeyPointProperty(string s)
        {
            switch (s)
            {
                case "Physician":
                case "HospitalName": 
                case "HospitalAddress": 
                case "TechnicianName": 
                case "BirthDate": 
                case "Gender": 
                case "ID":
                case "FirstName":
                case "LastName":
                case "MiddleInitial":
                case "RecordingBeginTime":
                case "RecordingLength":
                case "RecordingBeginTimeString":
                case "RecordingTotalLengthString":
                case "Sex":
                case "Age":
                case "AdmissionCode":
                case "DoctorCode":
                case "HospitalCode":
                case "AdditionalID":
                case "Accommodations":
                case "NotifyMethod":
                case "ShippingPickupNumber":
                case "ShippingTrackingNumber":
                case "ShippingServiceContractNumber":
                case "BatteryLife":
                case "ConnectivityCharge":
                case "OtherCharge":
                case "SyncFailCount":
                case "DisplayIdNumber":
                case "DisplayReferringDoctor":
                case "DisplayAdmittingDoctor":
                case "DisplayHospitalCode":
                case "DisplayVisitNumber":
                case "DisplayAdditionalId":
                case "DisplayAccommodation":
                case "DisplayNotifyMethod":
                case "DisplayShippingPickupNumber":
                case "DisplayShippingTrackingNumber":
                case "DisplayShippingServiceContractNumber":
                case "DisplayBatteryLife":
                case "DisplayConnectivityCharge":
                case "DisplayOtherCharge":
                case "DisplaySyncFailCount":
                    return true;
                default: break;
            }
            return false;
        }
        public static void ResetDpProperties(System.Windows.DependencyObject DpObj)
        {
            // Only values set locally on the object are visited and cleared, so each property
            // falls back to whatever value it would have without a local setting.
            for (System.Windows.LocalValueEnumerator Enumerator = DpObj.GetLocalValueEnumerator(); Enumerator.MoveNext();)
            {
                DpObj.ClearValue(Enumerator.Current.Property);
            }
        }
        /// <summary>
        /// Recalculates the SVE prematurity of the analysed beats with the setup's manual bounds
        /// (beats no longer premature enough lose their S label).
        /// </summary>
        public static void CalculateEventSVEPremature(AnalysisData analysisData)
        {
            // The work runs on a new PrematurityAfterAnalysis instance each call, and nothing is
            // passed to it.
            new VALLEVEX.Controls.SVEEditor.PrematurityAfterAnalysis().ApplyPrematurityProcess();
        }

        public static void ResetAll()
        {
            // The flag is set here directly, so the document is marked modified whatever the
            // clearing below does.
            Nerves.IsModified = true;
            System.Diagnostics.Trace.WriteLine("Reset in Reset: Deal with CurrentPatient");
            // The three objects are cleared in a fixed order (patient, study, then analysis data),
            // with a trace line before each.
            ResetDpProperties(CurrentPatient);
            System.Diagnostics.Trace.WriteLine("Reset in Reset: Deal with CurrentStudy");
            ResetDpProperties(CurrentStudy);
            System.Diagnostics.Trace.WriteLine("Reset in ReportData.Reset");
            ResetDpProperties(CurrentAnalysisData);
        }
    }
}
