/*
 * Holds a titled table of eight numeric measures for data binding, and raises PropertyChanged on
 * every property set. Three loader methods fill the same eight properties from the current study,
 * each from its own family of fields (HRV, QT or QTc), and set the title to a matching resource
 * string. Only the last family loaded is kept, because each loader overwrites the title and every
 * value. Nothing is loaded at construction, so until a loader runs the numbers read as zero and
 * the title as null.
 */
using System;
using System.ComponentModel;
using VALLEVEX.Data.Static;

namespace EcgReport.Viewers.HRV.Controls
{
    public class TimeAndFrequencyDomainTableVM : INotifyPropertyChanged
    {
        #region Fields
        string tableName;

        /// <summary>
        /// Backing fields for the bound properties. Which family a value belongs to depends only on
        /// the last loader called.
        /// </summary>
        double sdnn;
        double sdann;
        double rmssd;
        double ti;
        double ulf;
        double vlf;
        double lf;
        double hf;
        #endregion

        #region properties
        public string TableName
        {
            get { return tableName; }
            set
            {
                tableName = value;
                // The string passed must match the property name exactly, or bound views will not
                // refresh this value.
                NotifyPropertyChanged("TableName");
            }
        }
        public double SDNN
        {
            get { return sdnn; }
            set
            {
                // Setters raise the event even when the value is unchanged, so each loader call
                // sends nine notifications, one per property.
                sdnn = value;
                NotifyPropertyChanged("SDNN");
            }
        }

        public double SDANN
        {
            get { return sdann; }
            set
            {
                sdann = value;
                NotifyPropertyChanged("SDANN");
            }
        }

        /// <summary>
        /// Root Mean Squared of the Successive Difference
        /// </summary>
        public double RMSSD
        {
            get { return rmssd; }
            set
            {
                rmssd = value;
                NotifyPropertyChanged("RMSSD");
            }
        }

        public double TI
        {
            get { return ti; }
            set
            {
                ti = value;
                NotifyPropertyChanged("TI");
            }
        }

        /// <summary>
        /// Ultra Low Frequency
        /// </summary>
        public double ULF
        {
            get { return ulf; }
            set
            {
                ulf = value;
                NotifyPropertyChanged("ULF");
            }
        }

        /// <summary>
        /// Very Low Frequency
        /// </summary>
        public double VLF
        {
            get { return vlf; }
            set
            {
                vlf = value;
                NotifyPropertyChanged("VLF");
            }
        }

        public double LF
        {
            get { return lf; }
            set
            {
                lf = value;
                NotifyPropertyChanged("LF");
            }
        }

        public double HF
        {
            get { return hf; }
            set
            {
                hf = value;
                NotifyPropertyChanged("HF");
            }
        }
        #endregion

        #region functions
        /// <summary>
        /// Copies the HRV_ values of ReportData.CurrentStudy as they are at call time. Later
        /// changes to the study appear only after a loader is called again.
        /// </summary>
        public void InsertUpdatedHRVData()
        {
            // The title is set first, so listeners briefly see the new title with the previous
            // numbers until the eight setters below run.
            TableName = SeldaNor.Resources.Main.Main.HRV;
            SDNN = ReportData.CurrentStudy.HRV_SDNN;
            SDANN = ReportData.CurrentStudy.HRV_SDANN;
            RMSSD = ReportData.CurrentStudy.HRV_RMSSD;
            TI = ReportData.CurrentStudy.HRV_TI;
            ULF = ReportData.CurrentStudy.HRV_ULF;
            VLF = ReportData.CurrentStudy.HRV_VLF;
            LF = ReportData.CurrentStudy.HRV_LF;
            HF = ReportData.CurrentStudy.HRV_HF;
        }

        /// <summary>
        /// Same steps as the HRV loader, reading the QT_ fields instead.
        /// </summary>
        public void InsertUpdatedQTData()
        {
            TableName = SeldaNor.Resources.Main.Main.QT;
            SDNN = ReportData.CurrentStudy.QT_SDNN;
            SDANN = ReportData.CurrentStudy.QT_SDANN;
            RMSSD = ReportData.CurrentStudy.QT_RMSSD;
            TI = ReportData.CurrentStudy.QT_TI;
            ULF = ReportData.CurrentStudy.QT_ULF;
            VLF = ReportData.CurrentStudy.QT_VLF;
            LF = ReportData.CurrentStudy.QT_LF;
            HF = ReportData.CurrentStudy.QT_HF;
        }

        /// <summary>
        /// Same steps again, reading the QTC_ fields with the QTc title.
        /// </summary>
        public void InsertUpdatedQTCData()
        {
            TableName = SeldaNor.Resources.Main.Main.QTc;
            SDNN = ReportData.CurrentStudy.QTC_SDNN;
            SDANN = ReportData.CurrentStudy.QTC_SDANN;
            RMSSD = ReportData.CurrentStudy.QTC_RMSSD;
            TI = ReportData.CurrentStudy.QTC_TI;
            ULF = ReportData.CurrentStudy.QTC_ULF;
            VLF = ReportData.CurrentStudy.QTC_VLF;
            LF = ReportData.CurrentStudy.QTC_LF;
            HF = ReportData.CurrentStudy.QTC_HF;
        }

        void NotifyPropertyChanged(String info)
        {
            // With no subscribers, a set only stores the value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Interface implementations.
        /// <summary>
        /// Raised by every property setter through NotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
