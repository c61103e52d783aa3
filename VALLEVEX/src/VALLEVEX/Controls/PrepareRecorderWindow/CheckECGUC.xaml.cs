/*
 * A WPF control that shows a live ECG preview and the connection state of each lead before a
 * recording starts. InitDevice takes a device, sets up the electrode placement view and the chart,
 * gives the chart one sample buffer per channel, and builds a lead viewer that fits the device's
 * wire count. StartTestLiveECG resets the lead-off state and starts a 100 ms timer. Each tick
 * copies the newly received samples into the chart, timestamps leads the device reported off, and
 * shows a lead as OFF while its last report is under 600 ms old. The Back, Proceed and Cancel
 * button handlers re-raise the clicks as this control's own events.
 */
namespace VALLEVEX.Controls.PrepareRecorderWindow {
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using VALLEVEX.Controls.PrepareRecorderWindow.LeadsVariations;
    using VALLEVEX.IO.NVECGWrapper;
    using System.Windows.Controls.Primitives;
    
    
    /// <summary>
    /// Interaction logic for CheckECGUC.xaml
    /// </summary>
    public partial class CheckECGUC : System.Windows.Controls.UserControl {
        
        private System.EventHandler CancelClickedEvent;
        
        private System.EventHandler BackClickedEvent;
        
        private System.EventHandler ProceedClickedEvent;
        
        private System.Windows.Threading.DispatcherTimer testLiveECGTimer;
        
        private VALLEVEX.IO.NVECGWrapper.AbstractECGDevice device;
        
        private int _iRecvSampAmount;
        
        private VALLEVEX.Controls.PrepareRecorderWindow.LeadsVariations.AbstractLeadsConnectivityUC leadsConnectivityUC;
        
        private DateTime[] notConnectedTimes;
        
        public static readonly System.Windows.DependencyProperty CheckECGUCTitleProperty;
        
        /// <summary>
        /// The add and remove accessors use a compare-exchange loop, so a subscriber can be added
        /// or removed from any thread without a lock. If another thread changed the delegate
        /// between the read and the swap, CompareExchange returns that newer value and the loop
        /// tries again with it.
        /// </summary>
        public event System.EventHandler CancelClicked {
            add {
                System.EventHandler handler2;
                System.EventHandler cancelClickedEvent = this.CancelClickedEvent;
                do {
                    handler2 = cancelClickedEvent;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Combine(handler2, value)));
                    cancelClickedEvent = System.Threading.Interlocked.CompareExchange(ref this.CancelClickedEvent, handler3, handler2);
                }
                while ((object)cancelClickedEvent != (object)handler2);
            }
            remove {
                System.EventHandler handler2;
                System.EventHandler cancelClickedEvent = this.CancelClickedEvent;
                do {
                    handler2 = cancelClickedEvent;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Remove(handler2, value)));
                    cancelClickedEvent = System.Threading.Interlocked.CompareExchange(ref this.CancelClickedEvent, handler3, handler2);
                }
                while ((object)cancelClickedEvent != (object)handler2);
            }
        }
        
        public event System.EventHandler BackClicked {
            add {
                System.EventHandler handler2;
                System.EventHandler backClickedEvent = this.BackClickedEvent;
                do {
                    handler2 = backClickedEvent;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Combine(handler2, value)));
                    backClickedEvent = System.Threading.Interlocked.CompareExchange(ref this.BackClickedEvent, handler3, handler2);
                }
                while ((object)backClickedEvent != (object)handler2);
            }
            remove {
                System.EventHandler handler2;
                System.EventHandler backClickedEvent = this.BackClickedEvent;
                do {
                    handler2 = backClickedEvent;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Remove(handler2, value)));
                    backClickedEvent = System.Threading.Interlocked.CompareExchange(ref this.BackClickedEvent, handler3, handler2);
                }
                while ((object)backClickedEvent != (object)handler2);
            }
        }
        
        public event System.EventHandler ProceedClicked {
            add {
                System.EventHandler handler2;
                System.EventHandler proceedClickedEvent = this.ProceedClickedEvent;
                do {
                    handler2 = proceedClickedEvent;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Combine(handler2, value)));
                    proceedClickedEvent = System.Threading.Interlocked.CompareExchange(ref this.ProceedClickedEvent, handler3, handler2);
                }
                while ((object)proceedClickedEvent != (object)handler2);
            }
            remove {
                System.EventHandler handler2;
                System.EventHandler proceedClickedEvent = this.ProceedClickedEvent;
                do {
                    handler2 = proceedClickedEvent;
                    System.EventHandler handler3 = ((System.EventHandler)(System.Delegate.Remove(handler2, value)));
                    proceedClickedEvent = System.Threading.Interlocked.CompareExchange(ref this.ProceedClickedEvent, handler3, handler2);
                }
                while ((object)proceedClickedEvent != (object)handler2);
            }
        }
        
        public string CheckECGUCTitle {
            get {
                return ((string)(this.GetValue(VALLEVEX.Controls.PrepareRecorderWindow.CheckECGUC.CheckECGUCTitleProperty)));
            }
            set {
                this.SetValue(VALLEVEX.Controls.PrepareRecorderWindow.CheckECGUC.CheckECGUCTitleProperty, value);
            }
        }
        
        public CheckECGUC() {
            // A DispatcherTimer created here is tied to the dispatcher of the thread that builds
            // the control, so Tick runs on the UI thread and can touch the chart and the lead
            // views directly.
            testLiveECGTimer = new System.Windows.Threading.DispatcherTimer();
            InitializeControl(this);
            this.InitializeComponent();
            // Bindings in the XAML that name no source resolve against this control's own
            // properties.
            this.DataContext = this;
        }
        
        private void buildLeadsViewer() {
            AbstractLeadsConnectivityUCCreator creator = new AbstractLeadsConnectivityUCCreator();
            // The creator picks a viewer from the wire count and colour coding, and its result is
            // cast to the abstract lead viewer type that the status methods call.
            this.leadsConnectivityUC = ((AbstractLeadsConnectivityUC)(creator.Create(device.WiresAmount, device.ColorCoding)));
            // Clearing the host first means a second InitDevice replaces the viewer instead of
            // adding another one.
            this._leadConnectionUC.Children.Clear();
            this._leadConnectionUC.Children.Add(leadsConnectivityUC);
            // One timestamp per lead-off counter. checkLeadsConnectionsState indexes this array up
            // to leadsConnectivityUC.LeadsAmount, so that count must not exceed
            // LeadOffCountersAmount.
            this.notConnectedTimes = new DateTime[device.LeadsState.LeadOffCountersAmount];
        }
        
        private void initLiveECGChart() {
            // One row per channel name. Each row holds OffsetBetweenChannels samples, the same
            // stride that separates channels in device.ECGData.
            this._liveECGChart.SamplesBuffer = new short[this._liveECGChart.ShortChannelNames.Length][];
            for (int i = 0; (i < this._liveECGChart.SamplesBuffer.Length); i++) {
                this._liveECGChart.SamplesBuffer[i] = new short[device.OffsetBetweenChannels];
            }
        }
        
        /// <summary>
        /// Safe to call more than once: the timer is kept for the next start, without the Tick
        /// handler that start adds, and the device is stopped only if one was set.
        /// </summary>
        public void StopDevice() {
            if ((this.testLiveECGTimer != null)) {
                this.testLiveECGTimer.Stop();
                this.testLiveECGTimer.Tick -= new EventHandler(this.testLiveECGTimer_Tick);
            }
            if ((this.device != null)) {
                this.device.StopDevice();
            }
        }
        
        /// <summary>
        /// Unlike StopDevice, this needs device to be set, because CloseDevice is called on it
        /// without a null check.
        /// </summary>
        public void CloseDevice() {
            this.StopDevice();
            this.device.CloseDevice();
        }
        
        /// <summary>
        /// The order matters. ChannelNames must be set before initLiveECGChart because the buffer
        /// count comes from ShortChannelNames.Length. buildLeadsViewer creates the lead viewer and
        /// notConnectedTimes, which StartTestLiveECG needs.
        /// </summary>
        public void InitDevice(AbstractECGDevice abstractECGDevice) {
            this.device = abstractECGDevice;
            this._electrodesPlacementUC.SetUP(this.device.ChannelsAmount, this.device.WiresAmount);
            this._liveECGChart.ShortChannelNames = ((string[])(this.device.ChannelNames));
            this._liveECGChart.SampleRate = ((int)(this.device.SampleRate));
            this.initLiveECGChart();
            this.buildLeadsViewer();
        }

        private static void InitializeControl(CheckECGUC control) {
        }

        /// <summary>
        /// The property is registered with empty metadata, so CheckECGUCTitle is null until it is
        /// set.
        /// </summary>
        static CheckECGUC() {
            CheckECGUC.CheckECGUCTitleProperty = DependencyProperty.Register("CheckECGUCTitle", typeof(string), typeof(CheckECGUC), new UIPropertyMetadata());
        }
        
        /// <summary>
        /// The button's routed click is passed on with this control as sender, so listeners see the
        /// control rather than the button.
        /// </summary>
        private void backClickedHandler(object sender, RoutedEventArgs e) {
            if ((this.BackClickedEvent != null)) {
                this.BackClickedEvent(this, e);
            }
        }
        
        private void proceedClickedHandler(object sender, RoutedEventArgs e) {
            if ((this.ProceedClickedEvent != null)) {
                this.ProceedClickedEvent(this, e);
            }
        }
        
        private void cancelClickedHandler(object sender, RoutedEventArgs e) {
            if ((this.CancelClickedEvent != null)) {
                this.CancelClickedEvent(this, e);
            }
        }
        
        /// <summary>
        /// InitDevice must be called first, since this relies on device, leadsConnectivityUC and
        /// notConnectedTimes. The Tick handler added here is removed by StopDevice, so each start
        /// after a stop attaches it once.
        /// </summary>
        public void StartTestLiveECG() {
            this.refreshLeadsStateView();
            testLiveECGTimer.Interval = TimeSpan.FromMilliseconds(DEVICE_UPDATE_INTERVAL);
            testLiveECGTimer.Tick += new EventHandler(this.testLiveECGTimer_Tick);
            device.StartDevice();
            this.testLiveECGTimer.Start();
        }

        private const int DEVICE_UPDATE_INTERVAL = 100;

        private const double DISCONNECTION_TIME_THRESHOLD_MS = 600;
        
        /// <summary>
        /// ReadECG reports how many samples are in the device buffer so far, and only the range
        /// from the previous count up to that number is copied.
        /// </summary>
        private void testLiveECGTimer_Tick(object sender, EventArgs e) {
            int recvSampAmount;
            device.ReadECG(out recvSampAmount);
            // If the count drops below the previous one, the device buffer has started again from
            // the beginning, so copying restarts at index 0. For example, with a previous count of
            // 950 and a new count of 40, samples 0 to 39 are copied.
            if ((recvSampAmount < _iRecvSampAmount)) {
                _iRecvSampAmount = 0;
            }
            for (int i = 0; (i < this._liveECGChart.ShortChannelNames.Length); i++) {
                // With a previous count of 200, a new count of 250 and an offset of 1000, channel
                // 1 copies ECGData[1200..1249] into SamplesBuffer[1][200..249]. recvSampAmount
                // must stay within OffsetBetweenChannels, or the index runs past the row.
                for (int currSamp = _iRecvSampAmount; (currSamp < recvSampAmount); currSamp++) {
                    this._liveECGChart.SamplesBuffer[i][currSamp] = ((short[])(device.ECGData))[(currSamp + (device.OffsetBetweenChannels * i))];
                }
            }
            // The timestamps are updated before the state check, so a lead reported off on this
            // tick shows OFF on this same tick.
            this.tickNotConnectedTimestamps();
            this.checkLeadsConnectionsState();
            _iRecvSampAmount = recvSampAmount;
            // CurrentSample tells the chart how far its buffers are filled.
            this._liveECGChart.CurrentSample = recvSampAmount;
        }

        /// <summary>
        /// A non-zero counter means the device saw the lead off since the counter was last zeroed.
        /// The time is recorded and the counter is zeroed, so only new reports stamp the lead
        /// again.
        /// </summary>
        private void tickNotConnectedTimestamps() {
            for (int i = 0; (i < this.notConnectedTimes.Length); i++) {
                if ((this.device.LeadsState.GetLeadOffCounter(i) != 0)) {
                    this.notConnectedTimes[i] = DateTime.Now;
                    this.device.LeadsState.ZeroLeadOffCounter(i);
                }
            }
        }
        
        /// <summary>
        /// A lead stays OFF until 600 ms pass with no new report, about six 100 ms ticks. For
        /// example, a lead stamped at time t shows OFF on a tick at t+500 and ON on a tick at
        /// t+700.
        /// </summary>
        private void checkLeadsConnectionsState() {
            for (int i = 0; (i < leadsConnectivityUC.LeadsAmount); i++) {
                TimeSpan span = DateTime.Now - this.notConnectedTimes[i];
                if ((span.TotalMilliseconds < DISCONNECTION_TIME_THRESHOLD_MS)) {
                    this.leadsConnectivityUC.SetLeadOffStatus(i, LeadConnectivityStatus.OFF);
                }
                else {
                    this.leadsConnectivityUC.SetLeadOffStatus(i, LeadConnectivityStatus.ON);
                }
            }
        }

        /// <summary>
        /// Zeroing clears counts gathered before the start, so earlier reports do not stamp leads
        /// on the first tick.
        /// </summary>
        private void zeroLeadsOffCounters() {
            for (int i = 0; (i < this.device.LeadsState.LeadOffCountersAmount); i++) {
                this.device.LeadsState.ZeroLeadOffCounter(i);
            }
        }

        private void resetNotConnectedTimes() {
            for (int i = 0; (i < this.notConnectedTimes.Length); i++) {
                this.notConnectedTimes[i] = DateTime.Now;
            }
        }

        /// <summary>
        /// All timestamps are set to now, so on ticks within the first 600 ms every lead is shown
        /// OFF, even though this method shows them ON first.
        /// </summary>
        private void refreshLeadsStateView() {
            this.zeroLeadsOffCounters();
            this.resetNotConnectedTimes();
            this.setAllLeadViewStatus(LeadConnectivityStatus.ON);
        }

        private void setAllLeadViewStatus(LeadConnectivityStatus status) {
            for (int i = 0; (i < this.leadsConnectivityUC.LeadsAmount); i++) {
                this.leadsConnectivityUC.SetLeadOffStatus(i, status);
            }
        }
    }
}
