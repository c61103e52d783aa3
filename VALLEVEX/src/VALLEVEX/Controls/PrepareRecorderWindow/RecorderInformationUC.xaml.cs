/*
 * A user control for the recorder setup page that collects the battery type, the record time,
 * pacemaker detection and the sample rate. The first three are dependency properties that the XAML
 * binds to, because the constructor makes the control its own DataContext. The sample rate is
 * tracked separately, from the radio buttons' Checked handlers. The page's buttons only raise
 * events, so the host decides what Cancel, Back, Check ECG and Proceed do. The host calls
 * UpdateCheckECGVisibility to show or hide the Check ECG button for a given device.
 */
using Microsoft.Win32;
using VALLEVEX.IO.NVECGWrapper;
using VALLEVEX.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using Xceed.Wpf.Toolkit;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    /// <summary>
    /// RecorderInformationUC.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class RecorderInformationUC : UserControl
    {
         /// <summary>
         /// The values are 0, 1 and 2 in declaration order; Enum.GetValues returns them sorted by
         /// value, so the battery list shows them in this order.
         /// </summary>
         public enum TypeOfBattery : ushort
        {
            Alkaline,
            Lithium,
            NiMH,      
        }

        #region Properties
        /// <summary>
        /// The page's choices, filled by the constructor: every battery type, and record times
        /// of whole days.
        /// </summary>
        public ObservableCollection<TypeOfBattery> BatteryType { get; private set; }
        public ObservableCollection<ushort> RecordTime { get; private set; }
        public string RecorderInformationTitle
        {
            get { return (string)GetValue(RecorderInformationTitleProperty); }
            set { SetValue(RecorderInformationTitleProperty, value); }
        }
        /// <summary>
        /// The registration gives no default, so the value is 0 until the constructor sets it.
        /// </summary>
        public ushort SelectedRecordTime
        {
            get { return (ushort)GetValue(SelectedRecordTimeProperty); }
            set { SetValue(SelectedRecordTimeProperty, value); }
        }
        public TypeOfBattery SelectedBatteryType
        {
            get { return (TypeOfBattery)GetValue(SelectedBatteryTypeProperty); }
            set { SetValue(SelectedBatteryTypeProperty, value); }
        }
        /// <summary>
        /// The registration gives no default, so pacemaker detection starts unchecked (false).
        /// </summary>
        public bool IsCheckedPacemakerDetection
        {
            get { return (bool)GetValue(IsCheckedPacemakerDetectionProperty); }
            set { SetValue(IsCheckedPacemakerDetectionProperty, value); }
        }
        /// <summary>
        /// Set by the checked radio button; the page starts with 250 Hz checked.
        /// </summary>
        public SampleRate SelectedSampleRate { get; private set; }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// The registration gives no default, so the title is null until the host sets it.
        /// </summary>
        public static readonly DependencyProperty RecorderInformationTitleProperty
          = DependencyProperty.Register("RecorderInformationTitle", typeof(String), typeof(RecorderInformationUC), new UIPropertyMetadata());

        /// <summary>
        /// Not checked against RecordTime.
        /// </summary>
        public static readonly DependencyProperty SelectedRecordTimeProperty
             = DependencyProperty.Register("SelectedRecordTime", typeof(ushort), typeof(RecorderInformationUC), new UIPropertyMetadata());

        /// <summary>
        /// The Alkaline default is also value 0, the first entry of BatteryType.
        /// </summary>
        public static readonly DependencyProperty SelectedBatteryTypeProperty
             = DependencyProperty.Register("SelectedBatteryType", typeof(TypeOfBattery), typeof(RecorderInformationUC), new UIPropertyMetadata(TypeOfBattery.Alkaline));

        public static readonly DependencyProperty IsCheckedPacemakerDetectionProperty
             = DependencyProperty.Register("IsCheckedPacemakerDetection", typeof(Boolean), typeof(RecorderInformationUC), new UIPropertyMetadata());
        #endregion

        /// <summary>
        /// The lists are filled before InitializeComponent so the page's bindings find them; the
        /// page starts with the shortest record time and 250 Hz, so a setup never gets 0 for them.
        /// </summary>
        public RecorderInformationUC()
        {
            BatteryType = new ObservableCollection<TypeOfBattery>((TypeOfBattery[])Enum.GetValues(typeof(TypeOfBattery)));
            // These are seven ascending multiples of 24, so RecordTime[0] is 24.
            RecordTime = new ObservableCollection<ushort> { 24, 48, 72, 96, 120, 144, 168 };
            InitializeComponent();
            SelectedRecordTime = RecordTime[0];
            // Setting IsChecked raises the 250 Hz Checked handler, which assigns
            // SelectedSampleRate; without this line the property keeps its type's default.
            sampleRate250.IsChecked = true;
            // Bindings made by InitializeComponent resolve against this control only once the
            // DataContext is set here.
            DataContext = this;
        }

        #region EventHandler

        public event EventHandler CancelClicked;
        public event EventHandler BackClicked;
        public event EventHandler CheckECGClicked;
        public event EventHandler ProceedClicked;
        

        /// <summary>
        /// Handlers of BackClicked receive the clicked button as sender, while the other three
        /// events pass this control.
        /// </summary>
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            if (BackClicked != null)
            {
                BackClicked(sender, e);
            }
        }       

        private void BtnCheckECG_Click(object sender, RoutedEventArgs e)
        {            
            // With no subscribers, the click does nothing.
            if (CheckECGClicked != null)
                CheckECGClicked(this, e);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelClicked != null)
            {
                CancelClicked(this, e);
            }
        }

        /// <summary>
        /// Raises ProceedClicked; reading the selected values is left to its handlers.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ProceedClicked != null)
            {
                ProceedClicked(this, e);
            }
        }

        #endregion

        #region SampleRate        
        /// <summary>
        /// Only Checked is handled, so SelectedSampleRate holds the last button checked; an uncheck
        /// alone does not change it.
        /// </summary>
        private void SampleRadioButton_250_Checked(object sender, RoutedEventArgs e)
        {
            SelectedSampleRate = SampleRate.TwoHundredFifty;
        }

        private void SampleRadioButton_500_Checked(object sender, RoutedEventArgs e)
        {
            SelectedSampleRate = SampleRate.FiveHundred;
        }

        private void SampleRadioButton_1000_Checked(object sender, RoutedEventArgs e)
        {
            SelectedSampleRate = SampleRate.OneThousand;
        }
        #endregion

        internal void UpdateCheckECGVisibility(DeviceToBeConnected device)
        {
            // The button shows only when both conditions hold; for example, an NRRecorder on any
            // other connection gets Collapsed, which also frees its layout space.
            if (device.Type == DeviceType.NRRecorder
                && device.Connection == DeviceConnection.BT)
            {
                BtnCheckECG.Visibility = Visibility.Visible;
                return;
            }
            BtnCheckECG.Visibility = Visibility.Collapsed;
        }
    }
}
