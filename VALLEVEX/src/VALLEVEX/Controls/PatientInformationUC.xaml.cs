/*
 * Collects a patient's ID, names, birth date and gender through bindings on a shared RecordData,
 * then drives a three-page wizard in a hosting window: select connection, recorder settings, and
 * an optional live ECG check. The same page instances are created once in the constructor and keep
 * their selections, so later steps read the chosen device and settings straight from them. Device
 * work runs on BackgroundTaskManager while the UI thread calls MainWindow.Instance.Yield until the
 * completion callback clears a local flag, which makes each such step finish before the caller
 * goes on. Saving writes patient and recorder settings to the selected device, and the outcome is
 * reported through DialogResultEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VALLEVEX.Controls.PrepareRecorderWindow;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Tools;
using VALLEVEX.Controls.Validation;
using VALLEVEX.IO;
using VALLEVEX.IO.Tordalin;
using VALLEVEX.IO.NR_Recorder;
using VALLEVEX.IO.NR_Recorder.Record.Section2;
using VALLEVEX.IO.NR_Recorder.Setup;
using VALLEVEX.IO.NVECGWrapper;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for PatientInformationUC.xaml
    /// </summary>
    public partial class PatientInformationUC : UserControl
    {
        /// <summary>
        /// Raised with true only in SaveRecorderInformation after the success popup closes, and
        /// with false by the cancel handlers; back handlers and failed saves do not raise it.
        /// </summary>
        public delegate void DialogResultEventHandler(Boolean res);
        public event DialogResultEventHandler DialogResultEvent;

        /// <summary>
        /// Raised by nextButton_Click with null sender and null args, after PrepareRecorderTitle
        /// has been set, so handlers can read the new title.
        /// </summary>
        public event EventHandler PrepareRecorderTitleConstructed;

        /// <summary>
        /// The three wizard pages; they are created once and reused, so going back and forth keeps
        /// whatever each page last held.
        /// </summary>
        private SelectConnectionUC _selectConnectionUC;
        private RecorderInformationUC _recorderInformationUC;
        private CheckECGUC _checkECGUC;

        /// <summary>
        /// Chooses the required-field rules in UserInfoTextBox_Loaded: true makes the ID box
        /// required, false makes the first and last name boxes required instead.
        /// </summary>
        private Boolean _validateByID;

        /// <summary>
        /// The initial instance is replaced in the constructor by the caller's object, so bindings
        /// edit the caller's RecordData.
        /// </summary>
        private RecordData _recordData = new RecordData();

        /// <summary>
        /// Created once; PrepareRecorderTitle stores its value in this window rather than in a
        /// field here.
        /// </summary>
        private HostingWindowForUserControls _hostingWindowForUserControls;

        /// <summary>
        /// Set once in the constructor from the device count at that moment; it is not refreshed
        /// afterwards.
        /// </summary>
        private bool mIsDevicesToBeConnectedFoung;

        /// <summary>
        /// The setter also resets DataContext, so the bindings follow the new object; assigning the
        /// field alone would leave them on the old one.
        /// </summary>
        public RecordData RecorderRecordData
        {
            get { return _recordData; }
            set
            {
                _recordData = value;
                DataContext = _recordData;
            }
        }

        /// <summary>
        /// Has no storage of its own; reads and writes go to the hosting window's title.
        /// </summary>
        public String PrepareRecorderTitle
        {
            get { return _hostingWindowForUserControls.PrepareRecorderTitle; }
            private set { _hostingWindowForUserControls.PrepareRecorderTitle = value; }
        }

        public Boolean IsDevicesToBeConnectedFoung
        {
            get { return mIsDevicesToBeConnectedFoung; }
            private set { mIsDevicesToBeConnectedFoung = value; }
        }

        /// <summary>
        /// Stores the caller's RecordData reference, so edits made through the bindings reach the
        /// caller. The Initialized handler is attached before InitializeComponent, which loads the
        /// XAML and ends initialization, so the handler is in place when that event fires.
        /// </summary>
        public PatientInformationUC(ref RecordData recordData, bool validateByID)
        {
            _recordData = recordData;
            this._validateByID = validateByID;

            this.Initialized += UserInfoTextBox_Loaded;

            InitializeComponent();

            // -----------------------------------
            // Setup UserControls collection items for the creation of 'HostingWindowForUserControls'
            // -----------------------------------
            _selectConnectionUC = new SelectConnectionUC();
            // Counts the devices the selection page found when it was built.
            IsDevicesToBeConnectedFoung = _selectConnectionUC.DevicesToBeConnected.Count > 0;
            // Select connection page: Back closes the window, Cancel closes it and reports false,
            // Next opens the recorder settings page, and Proceed saves at once with whatever the
            // settings page currently holds.
            _selectConnectionUC.BackClicked += BackFromSelectConnectionEventHandler;
            _selectConnectionUC.CancelClicked += CancelAllEventHandler;
            _selectConnectionUC.NextClicked += ToRecorderInformationNextEventHandler;
            _selectConnectionUC.ProceedClicked += ProceedFromSelectConnectionEventHandler;

            // Recorder settings page: Back releases the connection and returns to device
            // selection, Cancel releases and reports false, Check ECG connects for a live test,
            // and Proceed checks flash space and saves.
            _recorderInformationUC = new RecorderInformationUC();
            _recorderInformationUC.BackClicked += BackFromRecorderInfomationEventHandler;
            _recorderInformationUC.CancelClicked += CancelFromRecorderInformationEventHandler;
            _recorderInformationUC.CheckECGClicked += TestECGNextEventHandler;
            _recorderInformationUC.ProceedClicked += NextFromRecorderInformationEventHandler;

            // Check ECG page: Proceed stops the device and saves, while Cancel and Back close the
            // device in the background first.
            _checkECGUC = new CheckECGUC();
            _checkECGUC.ProceedClicked += NextFromCheckECGEventHandler;
            _checkECGUC.CancelClicked += CancelFromCheckECGEventHandler;
            _checkECGUC.BackClicked += BackFromCheckECGEventHandler;
            // -------------------------

            _hostingWindowForUserControls = new HostingWindowForUserControls();
            // Whenever the hosting window closes, the ECG device is stopped and the native
            // connection released.
            _hostingWindowForUserControls.HostingWindowClosingEvent += HostingWindowForUserControlsClosingEventHandler;
        }

        /// <summary>
        /// Resolves a resource string by numeric id; the results are used below as localization
        /// keys, default texts, title pieces and format strings.
        /// </summary>
        private static string LookupString(int id)
        {
            return (string)Resources2.StringTable.ubw(id);
        }

        /// <summary>
        /// Stops the check device and releases the native connection under a wait dialog; the
        /// exception ReleaseDevice may return is ignored on this path.
        /// </summary>
        private void HostingWindowForUserControlsClosingEventHandler(object sender, EventArgs eventArgs)
        {
            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_Initializing, LocalizationTags.Msg_Initializing_DefaultValue);

            _hostingWindowForUserControls.ShowWaitDialog(msg);

            _checkECGUC.StopDevice();
            ReleaseDevice();

            _hostingWindowForUserControls.HideWaitDialog();
        }

        private void ToRecorderInformationNextEventHandler(object sender, EventArgs eventArgs)
        {
            ValidateAndToRecorderInformationPage();
        }

        /// <summary>
        /// The window is closed before saving, so the save popup appears over this control's
        /// mainDock and not over the wizard.
        /// </summary>
        private void ProceedFromSelectConnectionEventHandler(object sender, EventArgs eventArgs)
        {
            _hostingWindowForUserControls.CloseHostingWindow();
            SaveRecorderInformation(this);
        }

        /// <summary>
        /// A device or cable exception from the flash check is shown and the page stays open; too
        /// little space shows a localized message and also stays; only a compatible size saves and
        /// closes. The wait dialog is hidden on each exit path before a message box is shown.
        /// </summary>
        private void NextFromRecorderInformationEventHandler(object sender, EventArgs eventArgs)
        {
            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_ValidatingInformations, LocalizationTags.Msg_ValidatingInformations_DefaultValue);

            _hostingWindowForUserControls.ShowWaitDialog(msg);

            bool isFlashSizeCompatible;

            try
            {
                isFlashSizeCompatible = CheckFlashSizeCompatibility();
            }
            catch (Exception e)
            {
                _hostingWindowForUserControls.HideWaitDialog();
                DispatherMessageBox.Show(_hostingWindowForUserControls._hostingWindowForUserControls, e.Message);
                return;
            }

            if (!isFlashSizeCompatible)
            {
                _hostingWindowForUserControls.HideWaitDialog();
                msg = LocalizationHelper.GetLocalizedValue(LookupString(20466), LookupString(20584));
                DispatherMessageBox.Show(_hostingWindowForUserControls._hostingWindowForUserControls, msg);
                return;
            }

            SaveRecorderInformation(this);
            _hostingWindowForUserControls.HideWaitDialog();
            _hostingWindowForUserControls.CloseHostingWindow();
        }

        /// <summary>
        /// Runs the same flash check as saving, then connects a Bluetooth ECG device in the
        /// background and, on success, opens the check page with it. For a device that is not
        /// Bluetooth, isConnected stays false, so only the wait dialog is hidden.
        /// </summary>
        private void TestECGNextEventHandler(object sender, EventArgs eventArgs)
        {
            bool continueWait = true;
            // These locals are captured by the lambdas: the device is created in the background
            // delegate and read in the completion callback.
            AbstractECGDevice abstractECGDevice = null;
            BluetoothDeviceToBeConnected bluetoothDeviceToBeConnected = null;
            bool isFlashSizeCompatible = false;

            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_ValidatingInformations, LocalizationTags.Msg_ValidatingInformations_DefaultValue);

            _hostingWindowForUserControls.ShowWaitDialog(msg);

            try
            {
                isFlashSizeCompatible = CheckFlashSizeCompatibility();
            }
            catch (Exception e)
            {
                _hostingWindowForUserControls.HideWaitDialog();
                DispatherMessageBox.Show(_hostingWindowForUserControls._hostingWindowForUserControls, e.Message,
                    LocalizationHelper.GetLocalizedValue(LocalizationTags.Exception_CaptionDefaultValue, LocalizationTags.Exception_CaptionDefaultValue_DefaultValue),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (!isFlashSizeCompatible)
            {
                _hostingWindowForUserControls.HideWaitDialog();
                msg = LocalizationHelper.GetLocalizedValue(LookupString(20466), LookupString(20584));
                DispatherMessageBox.Show(_hostingWindowForUserControls._hostingWindowForUserControls, msg,
                    LocalizationHelper.GetLocalizedValue(LocalizationTags.Exception_CaptionDefaultValue, LocalizationTags.Exception_CaptionDefaultValue_DefaultValue),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            abstractECGDevice = null;
            // Read on the UI thread before the task starts; it is null when the selected device is
            // not Bluetooth, and the type test inside the delegate keeps it from being used then.
            bluetoothDeviceToBeConnected = _selectConnectionUC.SelectedDevice as BluetoothDeviceToBeConnected;

            BackgroundTaskManager.RunBackgroundTask<bool>(() =>
            {
                bool isConnected = false;

                if (_selectConnectionUC.SelectedDevice is BluetoothDeviceToBeConnected)
                {
                    try
                    {
                        // The live check uses a fixed 250 sample rate, independent of the rate
                        // chosen on the settings page.
                        abstractECGDevice = new BluetoothECGDevice(SampleRate.TwoHundredFifty, bluetoothDeviceToBeConnected.COMPort);
                        isConnected = true;
                    }
                    catch (DeviceException deviceException)
                    {
                        // A failed connect is reported here and leaves isConnected false, so the
                        // callback neither initializes nor starts the check.
                        DispatherMessageBox.Show((Window)_hostingWindowForUserControls._hostingWindowForUserControls,
                            new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name).Message,
                            LocalizationTags.Exception_CaptionDefaultValue_DefaultValue, MessageBoxButton.OK, MessageBoxImage.Hand);
                        isConnected = false;
                    }
                }

                return isConnected;
            }, (isSucceded) =>
            {
                // Clearing the flag ends the wait loop below; the check page is started from this
                // callback before the wait dialog is hidden.
                continueWait = false;

                if (isSucceded)
                {
                    _checkECGUC.InitDevice(abstractECGDevice);
                    StartCheckECG();
                }
            });

            // Keeps the UI responsive while waiting; the loop exits only after the completion
            // callback has run.
            while (continueWait)
                MainWindow.Instance.Yield(1000000L);

            _hostingWindowForUserControls.HideWaitDialog();
        }

        private void StartCheckECG()
        {
            // The title is built before the page is shown, and the live test starts only after the
            // page is the window's content.
            UpdateCheckECGTitle();
            _hostingWindowForUserControls.SetNewContentToHostingWindow(_checkECGUC);
            _checkECGUC.StartTestLiveECG();
        }

        /// <summary>
        /// Builds the check page title from localized labels and the current selections: device
        /// name, record time, sample rate, pacemaker detection and battery type. The pacemaker part
        /// picks one of two localized texts depending on the checkbox.
        /// </summary>
        private void UpdateCheckECGTitle()
        {
            StringBuilder title = new StringBuilder();

            title.Append(LocalizationHelper.GetLocalizedValue(LookupString(20910), LookupString(20986)));
            title.Append(LookupString(21006));
            title.Append(_selectConnectionUC.SelectedDevice.Name);
            title.Append(LookupString(21014));
            title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21022), LookupString(21108)));
            title.Append(LookupString(21006));
            title.Append(_recorderInformationUC.SelectedRecordTime);
            title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21138), LookupString(21200)));
            title.Append(LookupString(21206));
            // The int cast writes the sample rate's numeric value rather than its enum name.
            title.Append((int)_recorderInformationUC.SelectedSampleRate);
            title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21214), LookupString(21306)));
            title.Append(LookupString(21206));
            title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21320), LookupString(21390)));
            title.Append(LookupString(21404));

            if (_recorderInformationUC.IsCheckedPacemakerDetection)
                title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21410), LookupString(21474)));
            else
                title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21482), LookupString(21548)));

            title.Append(LookupString(21206));
            title.Append(LocalizationHelper.GetLocalizedValue(LookupString(21558), LookupString(21632)));
            title.Append(LookupString(21404));
            title.Append(_recorderInformationUC.SelectedBatteryType.ToString());

            _checkECGUC.CheckECGUCTitle = title.ToString();
        }

        /// <summary>
        /// No flash check runs here, since TestECGNextEventHandler ran it before this page opened;
        /// the device is stopped before the save writes to the recorder.
        /// </summary>
        private void NextFromCheckECGEventHandler(object sender, EventArgs eventArgs)
        {
            _hostingWindowForUserControls.ShowWaitDialog();

            _checkECGUC.StopDevice();
            SaveRecorderInformation(this);

            _hostingWindowForUserControls.HideWaitDialog();
            _hostingWindowForUserControls.CloseHostingWindow();
        }

        /// <summary>
        /// Stops the live test, closes the device in the background, then returns to the settings
        /// page. A close failure is caught in the delegate and rethrown translated after the page
        /// switch, so the switch happens even when closing fails.
        /// </summary>
        private void BackFromCheckECGEventHandler(object sender, EventArgs eventArgs)
        {
            DeviceException deviceException = null;
            bool continueWait;

            _checkECGUC.StopDevice();

            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_Initializing, LocalizationTags.Msg_Initializing_DefaultValue);
            _hostingWindowForUserControls.ShowWaitDialog(msg);

            deviceException = null;
            continueWait = true;

            BackgroundTaskManager.RunBackgroundTask<bool>(() =>
            {
                try
                {
                    _checkECGUC.CloseDevice();
                }
                catch (DeviceException e)
                {
                    deviceException = e;
                }
                return true;
            }, (isSucceded) => { continueWait = false; });

            while (continueWait)
                MainWindow.Instance.Yield(1000000L);

            _hostingWindowForUserControls.HideWaitDialog();
            _hostingWindowForUserControls.SetNewContentToHostingWindow(_recorderInformationUC);

            // Thrown only after the wait dialog is hidden and the settings page is shown again.
            if (deviceException != null)
                throw new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name);
        }

        /// <summary>
        /// Closes the device in the background and then the window. On a close failure the
        /// translated exception is thrown after the window closes, and DialogResultEvent(false) is
        /// then not raised.
        /// </summary>
        private void CancelFromCheckECGEventHandler(object sender, EventArgs eventArgs)
        {
            DeviceException deviceException = null;
            bool continueWait;

            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_Initializing, LocalizationTags.Msg_Initializing_DefaultValue);
            _hostingWindowForUserControls.ShowWaitDialog(msg);

            deviceException = null;
            continueWait = true;

            BackgroundTaskManager.RunBackgroundTask<bool>(() =>
            {
                try
                {
                    _checkECGUC.CloseDevice();
                }
                catch (DeviceException e)
                {
                    deviceException = e;
                }
                return true;
            }, (isSucceded) => { continueWait = false; });

            while (continueWait)
                MainWindow.Instance.Yield(1000000L);

            _hostingWindowForUserControls.HideWaitDialog();
            _hostingWindowForUserControls.CloseHostingWindow();

            if (deviceException != null)
                throw new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name);

            if (DialogResultEvent != null)
            {
                DialogResultEvent(false);
            }
        }

        /// <summary>
        /// Releases the native connection; on failure the exception is thrown before the page
        /// switch, so the settings page stays shown.
        /// </summary>
        private void BackFromRecorderInfomationEventHandler(object sender, EventArgs eventArgs)
        {
            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_Initializing, LocalizationTags.Msg_Initializing_DefaultValue);

            _hostingWindowForUserControls.ShowWaitDialog(msg);

            TranslatedDeviceException translatedDeviceException = ReleaseDevice();

            _hostingWindowForUserControls.HideWaitDialog();

            if (translatedDeviceException != null)
                throw translatedDeviceException;

            _hostingWindowForUserControls.SetNewContentToHostingWindow(_selectConnectionUC);
        }

        /// <summary>
        /// On a release failure the exception is thrown before the window closes and before
        /// DialogResultEvent(false), so neither happens.
        /// </summary>
        private void CancelFromRecorderInformationEventHandler(object sender, EventArgs eventArgs)
        {
            string msg = LocalizationHelper.GetLocalizedValue(LocalizationTags.Msg_Initializing, LocalizationTags.Msg_Initializing_DefaultValue);

            _hostingWindowForUserControls.ShowWaitDialog(msg);

            TranslatedDeviceException translatedDeviceException = ReleaseDevice();

            _hostingWindowForUserControls.HideWaitDialog();

            if (translatedDeviceException != null)
                throw translatedDeviceException;

            _hostingWindowForUserControls.CloseHostingWindow();

            if (DialogResultEvent != null)
            {
                DialogResultEvent(false);
            }
        }

        /// <summary>
        /// Returns the failure instead of throwing, so callers can hide their wait dialog first and
        /// then decide when to throw; null means the release succeeded.
        /// </summary>
        private TranslatedDeviceException ReleaseDevice()
        {
            DeviceException deviceException = null;
            bool continueWait = true;

            BackgroundTaskManager.RunBackgroundTask<bool>(() =>
            {
                try
                {
                    NativeMethodsWrapper.Instance.ReleaseConnection();
                }
                catch (DeviceException e)
                {
                    deviceException = e;
                }
                return true;
            }, (isSucceded) => { continueWait = false; });

            while (continueWait)
                MainWindow.Instance.Yield(1000000L);

            if (deviceException != null)
                return new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name);

            return null;
        }

        /// <summary>
        /// Closes the wizard and re-enables this control without raising DialogResultEvent; this is
        /// the only place in the class that sets IsEnabled back to true.
        /// </summary>
        private void BackFromSelectConnectionEventHandler(object sender, EventArgs eventArgs)
        {
            _hostingWindowForUserControls.CloseHostingWindow();
            this.IsEnabled = true;
        }

        private void CancelAllEventHandler(object sender, EventArgs eventArgs)
        {
            _hostingWindowForUserControls.CloseHostingWindow();

            if (DialogResultEvent != null)
            {
                DialogResultEvent(false);
            }
        }

        private void ShowSelectConnectionPage()
        {
            // Content is set before the window is shown, so it opens on the selection page.
            _hostingWindowForUserControls.SetNewContentToHostingWindow(_selectConnectionUC);
            _hostingWindowForUserControls.ShowHostingWindow();
        }

        /// <summary>
        /// Puts the selected device's name in place of a placeholder token in the localized title
        /// and passes the device to the page before showing it.
        /// </summary>
        private void ValidateAndToRecorderInformationPage()
        {
            string title = LocalizationHelper.GetLocalizedValue(LookupString(20074), LookupString(20182));
            title = title.Replace(LookupString(19106), _selectConnectionUC.SelectedDevice.Name);

            _recorderInformationUC.RecorderInformationTitle = title;
            _recorderInformationUC.UpdateCheckECGVisibility(_selectConnectionUC.SelectedDevice);
            _hostingWindowForUserControls.SetNewContentToHostingWindow(_recorderInformationUC);
        }

        #region Validations

        /// <summary>
        /// Reads the selections on the UI thread, runs the comparison in the background and waits
        /// for it. A device exception is rethrown translated with the device name; a cable
        /// exception is rethrown as it is. Only one of them can be set, since both come from the
        /// same try block.
        /// </summary>
        private Boolean CheckFlashSizeCompatibility()
        {
            double recordingDays;
            double ECGSampleRate;
            Boolean isFlashSizeComatibleWithSetupFileInformation;
            bool continueWait;
            DeviceException deviceException;
            CableException cableException;

            // SelectedRecordTime is hours. It is divided by 24 as a double, so partial days are
            // kept: 48 h gives 2 and 36 h gives 1.5.
            recordingDays = _recorderInformationUC.SelectedRecordTime / 24d;
            // The sample rate enum's numeric value is used, widened to double.
            ECGSampleRate = (int)_recorderInformationUC.SelectedSampleRate;
            isFlashSizeComatibleWithSetupFileInformation = false;
            continueWait = true;
            deviceException = null;
            cableException = null;

            BackgroundTaskManager.RunBackgroundTask<bool>(() =>
            {
                try
                {
                    isFlashSizeComatibleWithSetupFileInformation = IsNewFlashSizeComatibleWithSetupFileInformation(recordingDays, ECGSampleRate);
                }
                catch (DeviceException e)
                {
                    deviceException = e;
                }
                catch (CableException e)
                {
                    cableException = e;
                }
                return true;
            }, (isSucceded) => { continueWait = false; });

            while (continueWait)
                MainWindow.Instance.Yield(1000000L);

            if (deviceException != null)
                throw new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name);

            if (cableException != null)
                throw cableException;

            return isFlashSizeComatibleWithSetupFileInformation;
        }

        /// <summary>
        /// Compares the size needed by a record with the requested recording days and sample rate
        /// with the free flash memory of the recorder.
        /// </summary>
        /// <param name="recordingDays"></param>
        /// <param name="ECGSampleRate"></param>
        /// <returns></returns>
        private Boolean IsNewFlashSizeComatibleWithSetupFileInformation(double recordingDays, double ECGSampleRate)
        {
            // USB devices skip the check and count as compatible.
            if (_selectConnectionUC.SelectedDevice.Connection == DeviceConnection.USB)
                return true;

            // Only a starting value; ReadCableWiresAmount overwrites it through the out parameter.
            CableWiresAmount cableWiresAmount = CableWiresAmount.Ten;

            BluetoothDeviceToBeConnected bluetoothDeviceFound = _selectConnectionUC.SelectedDevice as BluetoothDeviceToBeConnected;

            // The connection is opened just to read the cable wire count and is closed again
            // before GetFreeSpaceOnDevice queries the COM port.
            NativeMethodsWrapper.Instance.OpenConnection(bluetoothDeviceFound.COMPort);
            NativeMethodsWrapper.Instance.ReadCableWiresAmount(bluetoothDeviceFound.COMPort, out cableWiresAmount);
            NativeMethodsWrapper.Instance.CloseConnection();

            ChannelsAmountConverter channelsAmountConverter = new ChannelsAmountConverter();
            // The wire count is converted to a channel count, and that number goes into the size
            // calculation.
            ChannelsAmount channelsAmount = channelsAmountConverter.Convert(cableWiresAmount);

            // Passed as it stands, like the fixed trailing arguments of the size calculation.
            double ecgCablesConfiguration = 12d;

            RecordSizeMathematics recordSizeMathematics = new RecordSizeMathematics(recordingDays, (int)channelsAmount, ECGSampleRate, ecgCablesConfiguration, 0d, 0d, 0d, 1d, 1d);

            double totalMaximumSizeOfRecordInMegaBytes = recordSizeMathematics.CalculateTotalMaximumSizeOfRecordInMegabytes();

            // Megabytes to bytes with 1024 times 1024, truncated by the cast: 150.5 MB gives
            // 157,810,688 bytes.
            long requiredSize = (long)(totalMaximumSizeOfRecordInMegaBytes * 1024d * 1024d);

            long freeSpace = GetFreeSpaceOnDevice();

            // Strictly greater, so free space equal to the requirement fails. GetFreeSpaceOnDevice
            // returns 0 after a failed query, so any positive requirement then fails too.
            return freeSpace > requiredSize;
        }

        /// <summary>
        /// On a device exception the message is shown and 0 is returned, so a failed query counts
        /// as no free space.
        /// </summary>
        private long GetFreeSpaceOnDevice()
        {
            long result = 0;

            BluetoothDeviceToBeConnected bluetoothDeviceToBeConnected = _selectConnectionUC.SelectedDevice as BluetoothDeviceToBeConnected;

            try
            {
                result = NativeMethodsWrapper.Instance.GetFreeMemory(bluetoothDeviceToBeConnected.COMPort);
            }
            catch (DeviceException deviceException)
            {
                DispatherMessageBox.Show(_hostingWindowForUserControls._hostingWindowForUserControls,
                    new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name).Message);
            }

            return result;
        }

        #endregion Validations

        /// <summary>
        /// Trims the text fields and then writes the patient and setup data to the recorder. NR301
        /// devices get a configuration file by USB or Bluetooth; other devices go through
        /// TordalinDataWriter on a USB drive. On success a blocking popup is shown and
        /// DialogResultEvent(true) is raised; otherwise an error popup is shown.
        /// </summary>
        private void SaveRecorderInformation(object sender)
        {
            bool isRecorderPrepared;
            bool isSendFailed = false;
            NR_RecorderSetupWriter setupWriter;

            // A field the request left out (a GDT 6302 request has no order number) is null and
            // becomes empty.
            RecorderRecordData.Order = (RecorderRecordData.Order ?? string.Empty).Trim();
            RecorderRecordData.FirstName = (RecorderRecordData.FirstName ?? string.Empty).Trim();
            RecorderRecordData.LastName = (RecorderRecordData.LastName ?? string.Empty).Trim();
            RecorderRecordData.ID = (RecorderRecordData.ID ?? string.Empty).Trim();

            // Starts false; each device branch below sets it.
            isRecorderPrepared = false;
            setupWriter = new NR_RecorderSetupWriter();

            // NR recorders get a configuration built from three parts: section 2 descriptors (last
            // name, first name, birthday, ID), user data (order number and sex), and recorder
            // settings as ushort values.
            if (_selectConnectionUC.SelectedDevice.Type == DeviceType.NRRecorder)
            {
                List<KeyValuePair<Section2DescriptorType, string>> section2Descriptors = new List<KeyValuePair<Section2DescriptorType, string>>();
                section2Descriptors.Add(new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.LastName, RecorderRecordData.LastName));
                section2Descriptors.Add(new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.FirstName, RecorderRecordData.FirstName));

                // The resource format string receives DOB as all three of its arguments.
                string birthDay = string.Format(LookupString(18594), RecorderRecordData.DOB, RecorderRecordData.DOB, RecorderRecordData.DOB);

                section2Descriptors.Add(new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.BirthDay, birthDay));
                section2Descriptors.Add(new KeyValuePair<Section2DescriptorType, string>(Section2DescriptorType.ID, RecorderRecordData.ID));

                List<UserData> userData = new List<UserData>();
                userData.Add(new UserData(DataType.OrderID, RecorderRecordData.Order));
                // Written as the Genders enum name.
                userData.Add(new UserData(DataType.Sex, RecorderRecordData.Gender.ToString()));

                setupWriter.RecorderSettings = new List<KeyValuePair<RecorderSettingsDescriptors, ushort>>();
                setupWriter.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.RecordTimeHours, _recorderInformationUC.SelectedRecordTime));
                // The enum goes through int to ushort, so its numeric value is stored.
                setupWriter.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.ECGRecordingSampleRate, (ushort)(int)_recorderInformationUC.SelectedSampleRate));
                setupWriter.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.BatteryType, (ushort)_recorderInformationUC.SelectedBatteryType));

                // The pacemaker checkbox is stored as 1 when checked and 0 otherwise.
                ushort pacemakerDetection = (ushort)(_recorderInformationUC.IsCheckedPacemakerDetection ? 1 : 0);
                setupWriter.RecorderSettings.Add(new KeyValuePair<RecorderSettingsDescriptors, ushort>(RecorderSettingsDescriptors.PacemakerDetection, pacemakerDetection));

                // USB writes the file straight to the recorder's drive. Bluetooth builds the
                // bytes, saves them to a temp file and uploads that file over the COM port.
                if (_selectConnectionUC.SelectedDevice.Connection == DeviceConnection.USB)
                {
                    DriveInfo drive = (_selectConnectionUC.SelectedDevice as USBDeviceToBeConnected).Drive;
                    setupWriter.WriteConfigurationFile(section2Descriptors, userData, drive);
                }
                else if (_selectConnectionUC.SelectedDevice.Connection == DeviceConnection.BT)
                {
                    byte[] configurationFile = setupWriter.CreateConfigurationFile(section2Descriptors, userData);

                    string userdataFileName = Path.Combine(FileHelper.GetTempFolderName(), NR_RecorderSetupWriter.FullFileName);

                    // Any file left from an earlier run is deleted before the new one is created
                    // under the same name.
                    if (File.Exists(userdataFileName))
                        File.Delete(userdataFileName);

                    FileStream fileStream = File.Create(userdataFileName);
                    fileStream.Write(configurationFile, 0, configurationFile.Length);
                    // The stream is closed before the upload starts, so the whole file is on disk
                    // when it is read.
                    fileStream.Close();

                    BluetoothDeviceToBeConnected bluetoothDeviceToBeConnected = _selectConnectionUC.SelectedDevice as BluetoothDeviceToBeConnected;
                    bool continueWait = true;

                    BackgroundTaskManager.RunBackgroundTask<bool>(() =>
                    {
                        try
                        {
                            try
                            {
                                // Override mode replaces the recorder's configuration. A failure
                                // is shown and sets isSendFailed; the finally block releases the
                                // connection on both paths.
                                NativeMethodsWrapper.Instance.UploadConfigurationFile(userdataFileName, bluetoothDeviceToBeConnected.COMPort, ConfigurationFileMode.Override);
                            }
                            catch (DeviceException deviceException)
                            {
                                DispatherMessageBox.Show((Window)_hostingWindowForUserControls._hostingWindowForUserControls,
                                    new TranslatedDeviceException(deviceException, _selectConnectionUC.SelectedDevice.Name).Message);
                                isSendFailed = true;
                            }
                        }
                        finally
                        {
                            NativeMethodsWrapper.Instance.ReleaseConnection();
                        }
                        return true;
                    }, (isSucceded) => { continueWait = false; });

                    // Waits until the upload and its release have finished before the result is
                    // judged.
                    while (continueWait)
                        MainWindow.Instance.Yield(1000000L);
                }

                // On NR301 this is false when the Bluetooth send failed, so the success popup does
                // not appear.
                isRecorderPrepared = !isSendFailed;
            }
            else
            {
                // Other device types are taken as USB drives; TordalinDataWriter returns whether
                // preparing succeeded.
                DriveInfo drive = (_selectConnectionUC.SelectedDevice as USBDeviceToBeConnected).Drive;
                isRecorderPrepared = TordalinDataWriter.PrepareRecorder(RecorderRecordData, drive);
            }

            if (isRecorderPrepared)
            {
                string message = string.Empty;

                // Bluetooth NR recorders get a message whose placeholder tokens are replaced with
                // the device name, ID, last name and first name; every other case uses a fixed
                // formatted message.
                if (_selectConnectionUC.SelectedDevice.Connection == DeviceConnection.BT && _selectConnectionUC.SelectedDevice.Type == DeviceType.NRRecorder)
                {
                    BluetoothDeviceToBeConnected bluetoothDevice = _selectConnectionUC.SelectedDevice as BluetoothDeviceToBeConnected;

                    message = LocalizationHelper.GetLocalizedValue(LookupString(18642), LookupString(18766));
                    message = message.Replace(LookupString(19106), bluetoothDevice.Name)
                                     .Replace(LookupString(19158), RecorderRecordData.ID)
                                     .Replace(LookupString(19204), RecorderRecordData.LastName)
                                     .Replace(LookupString(19262), RecorderRecordData.FirstName);
                }
                else
                {
                    message = string.Format(LookupString(4968), LocalizationHelper.GetLocalizedValue(LookupString(19322), LookupString(19438)));
                }

                // Builds the success popup in code: a green bordered panel with the theme gradient
                // holds an icon, the message and an OK button, centered on mainDock.
                FriendlyPopup codePopup = new FriendlyPopup();
                codePopup.StaysOpen = false;
                codePopup.PopupAnimation = PopupAnimation.Scroll;
                codePopup.AllowsTransparency = true;
                codePopup.Placement = PlacementMode.Center;
                codePopup.Focusable = true;
                codePopup.IsHitTestVisible = true;

                TextBlock tb = new TextBlock();
                tb.Margin = new Thickness(0, 10, 10, 10);
                tb.Text = message;
                tb.VerticalAlignment = VerticalAlignment.Center;
                tb.TextWrapping = TextWrapping.WrapWithOverflow;
                tb.FontSize = 14;

                // Reads the icon through reflection from a public static property and turns its
                // handle into a WPF BitmapSource.
                System.Drawing.Icon icon = (System.Drawing.Icon)typeof(UnmanagedImageSources)
                    .GetProperty("HighPriorityMessageIcon", BindingFlags.Static | BindingFlags.Public)
                    .GetValue(null, null);

                BitmapSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                            icon.Handle,
                            Int32Rect.Empty,
                            BitmapSizeOptions.FromEmptyOptions());

                Image img = new Image();
                img.Source = source;
                img.Margin = new Thickness(10);

                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;

                Border b1 = new Border();
                b1.BorderBrush = Brushes.Green;
                b1.BorderThickness = new Thickness(2);
                b1.Background = (GradientBrush)this.FindResource("ThemeColorGradient_Gr");
                b1.CornerRadius = new CornerRadius(4);

                Button b = new Button();
                b.Content = LocalizationTags.OneBottonOfFriendlyPopup_OkButton;
                b.FocusVisualStyle = null;
                b.VerticalAlignment = VerticalAlignment.Bottom;
                b.HorizontalAlignment = HorizontalAlignment.Center;
                b.VerticalContentAlignment = VerticalAlignment.Center;
                b.HorizontalContentAlignment = HorizontalAlignment.Center;
                b.Margin = new Thickness(4);
                b.FontSize = 14;

                sp.Children.Add(img);
                sp.Children.Add(tb);
                sp.Children.Add(b);

                codePopup.Child = b1;
                b1.Child = sp;
                codePopup.PlacementTarget = mainDock;

                // This control and mainDock are disabled, and mainDock is dimmed, while the popup
                // is open; this method does not restore either.
                this.IsEnabled = false;
                mainDock.IsEnabled = false;

                // The popup closes on an OK click, on any key pressed while the button has focus,
                // or on any mouse press inside it; StaysOpen false also lets an outside click
                // close it.
                b.Click += (ss, ee) => { codePopup.IsOpen = false; };
                b.PreviewKeyDown += (ss, ee) => { codePopup.IsOpen = false; };
                codePopup.PreviewMouseDown += (ss, ee) => { codePopup.IsOpen = false; };

                mainDock.Opacity = 0.3;
                codePopup.IsOpen = true;

                // The text width is mainDock's width minus a 50 margin, the image and button
                // widths and 8 more: a 600 wide dock with a 32 image and a 60 button gives 450.
                tb.Width = mainDock.ActualWidth - 50 - img.ActualWidth - b.ActualWidth - 8;

                // Pumps events until the popup closes, so DialogResultEvent(true) is raised only
                // after the user dismisses it.
                while (codePopup.IsOpen)
                {
                    MainWindow.Instance.DoEvents();
                }

                if (DialogResultEvent != null)
                {
                    DialogResultEvent(true);
                }
            }
            else
            {
                // A failed save shows an error popup anchored at sender and raises no
                // DialogResultEvent, so the caller can try again.
                string errorMessage = string.Format(LookupString(16804), LocalizationHelper.GetLocalizedValue(LookupString(19698), LookupString(19812)));

                CustomPopup customPopup = new CustomPopup(sender, (GradientBrush)this.FindResource("ThemeColorGradient_Gr"), 14d);
                customPopup.Show(errorMessage);
            }
        }

        /// <summary>
        /// Checks the radio button that matches the bound gender; a value outside the three cases
        /// leaves the buttons as they are. Checking a button fires radioGenderCheckedHandler, which
        /// writes the same gender back.
        /// </summary>
        public void UpdateControl()
        {
            switch (RecorderRecordData.Gender)
            {
                case Genders.Male:
                    radioMale.IsChecked = true;
                    return;
                case Genders.Female:
                    radioFemale.IsChecked = true;
                    return;
                case Genders.Undefined:
                    radioUndefined.IsChecked = true;
                    return;
            }
        }

        /// <summary>
        /// Wired to Initialized, not Loaded. It replaces any validation rules the XAML set on the
        /// bindings and installs the rules chosen by _validateByID.
        /// </summary>
        private void UserInfoTextBox_Loaded(object sender, EventArgs e)
        {
            if (_validateByID)
            {
                Binding bind = BindingOperations.GetBinding(IdTextBox, TextBox.TextProperty);
                bind.ValidationRules.Clear();
                bind.ValidationRules.Add(new IsRequiredFieldRule() { ValidatesOnTargetUpdated = true, ErrorMessage = LocalizationHelper.GetLocalizedValue(LocalizationTags.Controls_IdTextBox, LocalizationTags.Controls_IdTextBox_DefaultValue) });
            }
            else
            {
                Binding bindFirstName = BindingOperations.GetBinding(firstNameTextBox, TextBox.TextProperty);
                bindFirstName.ValidationRules.Clear();
                bindFirstName.ValidationRules.Add(new IsRequiredFieldRuleIncludeSlash() { ValidatesOnTargetUpdated = true, ErrorMessage = LocalizationHelper.GetLocalizedValue(LocalizationTags.Controls_FirstNameTextBox, LocalizationTags.Controls_FirstNameTextBox_DefaultValue) });

                Binding bindLastName = BindingOperations.GetBinding(lastNameTextBox, TextBox.TextProperty);
                bindLastName.ValidationRules.Clear();
                bindLastName.ValidationRules.Add(new IsRequiredFieldRuleIncludeSlash() { ValidatesOnTargetUpdated = true, ErrorMessage = LocalizationHelper.GetLocalizedValue(LocalizationTags.Controls_LastNameTextBox, LocalizationTags.Controls_LastNameTextBox_DefaultValue) });
            }

            // Set after the rules are installed, so rules with ValidatesOnTargetUpdated check the
            // values that first arrive from the data.
            DataContext = _recordData;

            UpdateControl();

            // The birth date binding gets DOBFieldRule in place of any rules it had before.
            Binding bindCalendar = BindingOperations.GetBinding(bodCalendar, DatePicker.SelectedDateProperty);
            bindCalendar.ValidationRules.Clear();
            bindCalendar.ValidationRules.Add(new DOBFieldRule() { ValidatesOnTargetUpdated = true, ErrorMessage = LocalizationHelper.GetLocalizedValue(LocalizationTags.Controls_DOBTextBox, LocalizationTags.Controls_DOBTextBox_DefaultValue) });

            // The calendar covers the last 120 years up to the moment the control initialized.
            bodCalendar.DisplayDateStart = DateTime.Now.AddYears(-120);
            bodCalendar.DisplayDateEnd = DateTime.Now;

            DatePickerHelper datePickerHelper = new DatePickerHelper();
            // A class handler applies to every DatePicker in the application, not only
            // bodCalendar, and each initialization of this control registers one more.
            EventManager.RegisterClassHandler(typeof(DatePicker), FrameworkElement.LoadedEvent, new RoutedEventHandler(datePickerHelper.DatePicker_Loaded));

            IdTextBox.Focus();
        }

        /// <summary>
        /// Builds the wizard title from the ID and names, notifies listeners, then opens the wizard
        /// on the device selection page.
        /// </summary>
        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            PrepareRecorderTitle = String.Format(LookupString(19890),
                LocalizationHelper.GetLocalizedValue(LookupString(19926), LookupString(20038)),
                RecorderRecordData.ID, RecorderRecordData.LastName, RecorderRecordData.FirstName);

            if (PrepareRecorderTitleConstructed != null)
                PrepareRecorderTitleConstructed(null, null);

            ShowSelectConnectionPage();
        }

        /// <summary>
        /// Maps the checked radio button to a gender by its name; any name other than the two
        /// listed sets Undefined.
        /// </summary>
        private void radioGenderCheckedHandler(Object sender, RoutedEventArgs e)
        {
            String senderName = (sender as RadioButton).Name;

            if (senderName.Equals("radioMale"))
            {
                RecorderRecordData.Gender = Genders.Male;
            }
            else if (senderName.Equals("radioFemale"))
            {
                RecorderRecordData.Gender = Genders.Female;
            }
            else
            {
                RecorderRecordData.Gender = Genders.Undefined;
            }
        }

        /// <summary>
        /// Moves the picker to the Disabled visual state when it is disabled and to Valid when it
        /// is enabled again.
        /// </summary>
        private void BodCalendar_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DatePicker picker = sender as DatePicker;

            if (picker.IsEnabled == false)
                VisualStateManager.GoToState(picker, "Disabled", true);
            else
                VisualStateManager.GoToState(picker, "Valid", true);
        }
    }
}
