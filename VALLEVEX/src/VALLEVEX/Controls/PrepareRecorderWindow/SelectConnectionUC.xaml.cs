/*
 * Builds one step of a recorder preparation window in which the user picks how to reach a
 * recorder. On construction it gathers Bluetooth recorders mapped to COM ports and removable USB
 * drives into one observable list. It then shows the USB and Bluetooth detail areas only for
 * connection types that have at least one entry. The chosen SelectedDevice decides whether Next or
 * Proceed is shown and enabled. The buttons only raise public events, so the hosting window
 * subscribes to them to change steps, and the control makes itself its own DataContext so its XAML
 * bindings resolve against these properties.
 */
namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    using VALLEVEX.IO.Tordalin;
    using VALLEVEX.IO.NR_Recorder.Setup;
    using VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SelectConnectionUC.xaml
    /// </summary>
    public partial class SelectConnectionUC : UserControl, INotifyPropertyChanged
    {
        #region Public events

        /// <summary>
        /// Raised by the matching button handlers below. The host decides what each one does.
        /// </summary>
        public event EventHandler CancelClicked;
        public event EventHandler NextClicked;
        public event EventHandler BackClicked;
        public event EventHandler ProceedClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public properties

        /// <summary>
        /// Filled once by the constructor, with Bluetooth entries first and USB entries after.
        /// </summary>
        public ObservableCollection<DeviceToBeConnected> DevicesToBeConnected { get; set; }

        public DeviceToBeConnected SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                // Assigning the device that is already selected returns early, so no change event
                // is raised and the buttons are not recomputed.
                if (_selectedDevice == value)
                {
                    return;
                }

                // After the change notification, the button layout is recomputed so that Next or
                // Proceed matches the new device's type.
                _selectedDevice = value;
                NotifyPropertyChanged("Select connection");
                UpdateNextProceedButtons();
            }
        }

        #endregion

        #region USB and BT device details visibility

        public Visibility USBDetailesVisibility
        {
            get { return (Visibility)this.GetValue(USBDetailesVisibilityProperty); }
            set { this.SetValue(USBDetailesVisibilityProperty, value); }
        }


        public Visibility BTDetailesVisibility
        {
            get { return (Visibility)this.GetValue(BTDetailesVisibilityProperty); }
            set { this.SetValue(BTDetailesVisibilityProperty, value); }
        }

        /// <summary>
        /// Both visibility properties default to Collapsed, so the detail areas stay hidden until
        /// UpdateDetailsVisibility sets them from the filled list.
        /// </summary>
        public static readonly DependencyProperty USBDetailesVisibilityProperty =
            DependencyProperty.Register("USBDetailesVisibility",
            typeof(Visibility), typeof(SelectConnectionUC),
            new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty BTDetailesVisibilityProperty =
            DependencyProperty.Register("BTDetailesVisibility",
            typeof(Visibility), typeof(SelectConnectionUC),
            new UIPropertyMetadata(Visibility.Collapsed));

        #endregion


        #region Private variables & objects

        private DeviceToBeConnected _selectedDevice;


        #endregion

        public SelectConnectionUC()
        {
            // InitializeComponent must run first because UpdateNextProceedButtons touches btnNext
            // and btnProceed. With no device selected yet, that call leaves Next visible but
            // disabled and Proceed hidden.
            InitializeComponent();
            UpdateNextProceedButtons();
            // The collection must exist before FillDevicesList adds to it, and visibility is
            // computed only after filling because it counts the entries.
            DevicesToBeConnected = new ObservableCollection<DeviceToBeConnected>();
            FillDevicesList();
            UpdateDetailsVisibility();
            DataContext = this;
        }


        private void UpdateDetailsVisibility()
        {
            // Example: one USB drive and no Bluetooth pairs make the USB details Visible and the
            // Bluetooth details Collapsed.
            if (DevicesToBeConnected.Where(a => a.Connection == DeviceConnection.USB).Count() == 0)
            {
                USBDetailesVisibility = Visibility.Collapsed;
            }
            else
            {
                USBDetailesVisibility = Visibility.Visible;
            }

            if (DevicesToBeConnected.Where(a => a.Connection == DeviceConnection.BT).Count() == 0)
            {
                BTDetailesVisibility = Visibility.Collapsed;
            }
            else
            {
                BTDetailesVisibility = Visibility.Visible;
            }
        }


        private void FillBTDeviceList()
        {
            // A PlatformNotSupportedException is swallowed, so the list simply lacks Bluetooth
            // entries and FillDevicesList still goes on to the USB search. Any entries added
            // before the throw stay in the list.
            try
            {
                // Only these three models are handed to the pairs creator. Each name and COM port
                // pair it returns becomes a Bluetooth NR recorder entry.
                DeviceModelsFirmware[] deviceModels = new DeviceModelsFirmware[]
                {
                    new DeviceModel_NR314(),
                    new DeviceModel_NR1207(),
                    new DeviceModel_NR1207_3()
                };
                BluetoothCOMPortPairsCreator pairsCreator = new BluetoothCOMPortPairsCreator(deviceModels);
                List<BluetoothNameCOMPortPair> nameVsCOMmapping = pairsCreator.Create();

                foreach (BluetoothNameCOMPortPair pair in nameVsCOMmapping)
                {
                    DevicesToBeConnected.Add(new BluetoothDeviceToBeConnected(
                        DeviceType.NRRecorder,
                        DeviceConnection.BT,
                        pair.BluetoothName,
                        pair.Port));
                }
            }
            catch (PlatformNotSupportedException)
            {
            }
        }


        /// <summary>
        /// Tordalin setup-mode drives are added first, then drives ready for a new NR recorder
        /// setup. A drive returned by both searches is listed twice, once under each type.
        /// </summary>
        private void FillUSBDeviceList()
        {
            TordalinDataWriter tordalinDataWriter = new TordalinDataWriter();
            List<DriveInfo> drivesNNR = tordalinDataWriter.FindRemovableDrives();
            foreach (DriveInfo drive in drivesNNR)
            {
                DevicesToBeConnected.Add(new USBDeviceToBeConnected(
                    DeviceType.TordalinRecorder,
                    DeviceConnection.USB,
                    "Recorder setup mode",
                    drive));
            }

            NR_RecorderSetupWriter nrSetupWriter = new NR_RecorderSetupWriter();
            List<DriveInfo> drivesNRS = nrSetupWriter.GetDrivesReadyToWriteSetup();
            foreach (DriveInfo drive in drivesNRS)
            {
                DevicesToBeConnected.Add(new USBDeviceToBeConnected(
                    DeviceType.NRRecorder,
                    DeviceConnection.USB,
                    "New recorder",
                    drive));
            }
        }


        private void FillDevicesList()
        {
            // Bluetooth runs first, so Bluetooth entries come before the USB entries in the list.
            FillBTDeviceList();
            FillUSBDeviceList();
        }


        private void NotifyPropertyChanged(string info)
        {
            // The handler is copied to a local before the null check, so a subscriber removed
            // between the check and the call cannot cause a call through null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }


        /// <summary>
        /// The buttons are first reset to the Next-only layout, and then adjusted for the
        /// selection. With no selection, Next stays visible but disabled, so the user cannot leave
        /// this step. A Tordalin recorder swaps Next for Proceed. Every other type keeps Next,
        /// enabled.
        /// </summary>
        private void UpdateNextProceedButtons()
        {
            btnNext.Visibility = Visibility.Visible;
            btnProceed.IsEnabled = false;
            btnProceed.Visibility = Visibility.Collapsed;

            if (SelectedDevice != null)
            {
                btnNext.IsEnabled = true;
            }
            else
            {
                btnNext.IsEnabled = false;
                return;
            }

            // Example: picking a "Recorder setup mode" USB entry, which has the Tordalin type,
            // hides Next and shows an enabled Proceed. Picking a Bluetooth or "New recorder" entry
            // keeps Next visible and enabled.
            if (SelectedDevice.Type == DeviceType.TordalinRecorder)
            {
                btnNext.IsEnabled = false;
                btnNext.Visibility = Visibility.Collapsed;
                btnProceed.IsEnabled = true;
                btnProceed.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                btnNext.IsEnabled = true;
                btnNext.Visibility = Visibility.Visible;
                btnProceed.IsEnabled = false;
                btnProceed.Visibility = Visibility.Collapsed;
                return;
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber nothing happens. Otherwise the host receives this control as
            // sender, along with the button's routed arguments.
            if (CancelClicked != null)
            {
                CancelClicked(this, e);
            }
        }


        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next is enabled only for a selected device that is not of the Tordalin type, so the
            // host can count on SelectedDevice being set when this fires.
            if (NextClicked != null)
            {
                NextClicked(this, e);
            }
        }


        private void btnProceed_Click(object sender, RoutedEventArgs e)
        {
            // Proceed is enabled only while a Tordalin recorder is selected.
            if (ProceedClicked != null)
            {
                ProceedClicked(this, e);
            }
        }


        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back stays enabled whatever is selected, since UpdateNextProceedButtons never
            // touches it.
            if (BackClicked != null)
            {
                BackClicked(this, e);
            }
        }
    }
}
