/*
 * Drives automatic scanning through the recording. The forward and back toggle buttons start a
 * DispatcherTimer that moves the bound ActualSample toward the next or previous beat in
 * Collections.GlobalBeatsList at the selected speed. Init seeds the shared position fields and the
 * end beat index. TimerTick advances one step per tick and reschedules itself by the time that
 * step should take. ScanStop unchecks both buttons and stops the timer. Loading a file, deleting
 * beats, a recalculation flag, unloading or a visibility change each stop the scan.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for ScanControl.xaml
    /// </summary>
    public partial class ScanControl : UserControl
    {
        /// <summary>
        /// Seconds the last redraw took, set from outside through LastDrawTime. Each tick widens
        /// interval to at least this value, so steps grow when drawing is slow.
        /// </summary>
        double lastDrawTime;

        public double LastDrawTime
        {
            set { lastDrawTime = value; }
        }

        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(int), typeof(ScanControl), new UIPropertyMetadata(1));
        public static readonly DependencyProperty ActualSampleProperty = DependencyProperty.Register("ActualSample", typeof(Int64), typeof(ScanControl), new FrameworkPropertyMetadata((Int64)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// interval and deltaTime only grow during a scan, through Math.Max, and Init resets them.
        /// interval sets the distance within which beats are skipped, and deltaTime sets the length
        /// of a free step.
        /// </summary>
        double interval = 1.0/60.0;
        Int64 deltaSample;
        double deltaTime = 0.5;
        Int64 deltaSampleFiltered;
        /// <summary>
        /// +1 scans toward higher beat indices, -1 toward lower ones.
        /// </summary>
        int direction;
        double speed = 1;
        /// <summary>
        /// sample is where the current tick starts, and targetSample is the position the next tick
        /// publishes. beatId is the beat being approached, and targetId is the end beat in the scan
        /// direction.
        /// </summary>
        Int64 sample;
        Int64 targetSample;
        int beatId;
        int targetId;
        DispatcherTimer Timer;
        public int Speed
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (int)GetValue(SpeedProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(SpeedProperty, value); }
        }

        public Int64 ActualSample
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (Int64)GetValue(ActualSampleProperty); }
            [System.Diagnostics.DebuggerStepThrough]
            set { SetValue(ActualSampleProperty, value); }
        }

        public ScanControl()
        {
            InitializeComponent();

            direction = -1;

            // Removing each handler before adding it keeps one instance from being attached twice.
            Data.Nerves.NewFileLoading -= new EventHandler(ParameterChanged);
            Data.Nerves.BeatDeletedEventHandler -= new EventHandler(ParameterChanged);
            Data.Nerves.ReCalculateEventsFlagSetHandler -= new EventHandler(ParameterChanged);
            this.Unloaded -= new RoutedEventHandler(ParameterChanged);
            this.IsVisibleChanged -= new DependencyPropertyChangedEventHandler(ParameterChanged);

            Data.Nerves.NewFileLoading += new EventHandler(ParameterChanged);
            this.Unloaded += new RoutedEventHandler(ParameterChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ParameterChanged);
            Data.Nerves.BeatDeletedEventHandler += new EventHandler(ParameterChanged);
            Data.Nerves.ReCalculateEventsFlagSetHandler += new EventHandler(ParameterChanged);
        }

        private void ParameterChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ScanStop();
        }

        private void ParameterChanged(object sender, EventArgs e)
        {
            ScanStop();
        }

        private void ParameterChanged(object sender, RoutedEventArgs e)
        {
            ScanStop();
        }

        /// <summary>
        /// Only an enabled timer is stopped and released; a disabled one is kept.
        /// </summary>
        private void TimerStop()
        {
            if (Timer != null)
            {
                if (Timer.IsEnabled)
                {
                    Timer.Stop();

                    Timer = null;
                }
            }
        }
        public void ScanStop()
        {
            scanStop_Click(null, null);
        }

        private void ScanForward()
        {
            direction = 1;
            TimerStop();
            Init();
        }

        private void ScanBack()
        {
            direction = -1;
            TimerStop();
            Init();
        }

        /// <summary>
        /// The toggles are exclusive: checking one unchecks the other before scanning restarts in
        /// the new direction.
        /// </summary>
        private void scanBack_Click(object sender, RoutedEventArgs e)
        {
            if (scanForward.IsChecked.Value)
                scanForward.IsChecked = false;
            ScanBack();
        }

        private void scanStop_Click(object sender, RoutedEventArgs e)
        {
            // ScanStop may be called off the control's thread, so the reset runs on its
            // dispatcher, and Invoke waits until it finishes.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(ResetScan));
                return;
            }

            ResetScan();
        }

        private void ResetScan()
        {
            if (scanForward.IsChecked.Value)
                scanForward.IsChecked = false;
            if (scanBack.IsChecked.Value)
                scanBack.IsChecked = false;

            if (Timer != null)
                if (Timer.IsEnabled)
                    TimerStop();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Without an analysed and initialized file there is no beat list to walk, so the scan
            // ends.
            if (!FileData.IsAnalised || !FileData.IsInitialized)
                { ScanStop();
                    return;
                }


            // A changed ActualSample means the position was moved elsewhere, so the scan resumes
            // from there. Otherwise last tick's target is published now, which is what moves the
            // position.
            if (sample != ActualSample)
            {
                targetSample = ActualSample;
                beatId = Collections.GlobalBeatsList.IndexOf(targetSample);
                if (direction < 0 && beatId > 0)
                    beatId--;
            }
            else
                ActualSample = targetSample;

            sample = targetSample;
            speed = SpeedSelector.Speed;

            // Example with SampleRate 1000 and speed 1: interval 1/60 gives deltaSample 16, and
            // deltaTime 0.5 gives deltaSampleFiltered 500.
            interval = Math.Max(interval, lastDrawTime);
            deltaSample = (Int64)(interval * speed * FileData.SampleRate);
            deltaTime = Math.Max(deltaTime, interval);
            deltaSampleFiltered = (Int64)(deltaTime * speed * FileData.SampleRate);

            // Beats closer than deltaSample are passed over. Reaching targetId (the last index
            // forward, 0 backward) ends the scan with the position snapped to that beat.
            while (Math.Abs(Collections.GlobalBeatsList[beatId].refSample - sample) < deltaSample)
            {
                if (direction * beatId >= direction * targetId)
                {
                    ScanStop();
                    ActualSample = Collections.GlobalBeatsList[targetId].refSample;
                    return;
                }
                beatId += direction;
            }

            // Continuing the example, a beat 1200 samples away exceeds 1000, so the target moves
            // 500 samples toward it. A beat 800 away becomes the target itself.
            if (Math.Abs(Collections.GlobalBeatsList[beatId].refSample - sample) > deltaSampleFiltered * 2)
                targetSample = sample + direction * deltaSampleFiltered;
            else
                targetSample = Collections.GlobalBeatsList[beatId].refSample;

            // The next tick fires when the target would be reached at the set speed: 500 samples
            // take 0.5 s, and 800 samples take 0.8 s.
            Timer.Interval = TimeSpan.FromSeconds(Math.Abs(targetSample - sample) / (speed * FileData.SampleRate));
        }

        private void scanForward_Click(object sender, RoutedEventArgs e)
        {
            if (scanBack.IsChecked.Value)
                scanBack.IsChecked = false;
            ScanForward();
        }

        /// <summary>
        /// Unchecking a toggle only stops the timer; the other button is left as it is.
        /// </summary>
        private void scanForward_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Timer != null)
                if (Timer.IsEnabled)
                    TimerStop();
        }

        private void Init()
        {
            if (FileData.IsAnalised)
            {
                if (FileData.IsInitialized)
                {
                    // With sample equal to ActualSample, the first tick publishes no movement and
                    // only chooses the first step.
                    sample = targetSample = ActualSample;

                    beatId = Collections.GlobalBeatsList.IndexOf(targetSample);
                    // A backward scan starts searching from the beat before the current index.
                    if (direction > 0)
                        targetId = Collections.GlobalBeatsList.Count - 1;
                    else
                    {
                        if (beatId > 0)
                            beatId--;
                        targetId = 0;
                    }

                    // Restores the step sizes that grew during the previous scan.
                    interval = 1.0 / 60.0;
                    deltaTime = 0.5;
                    Timer = new DispatcherTimer();
                    // Raises the priority of the thread that owns this dispatcher, which is the
                    // thread that created the timer.
                    Timer.Dispatcher.Thread.Priority = System.Threading.ThreadPriority.AboveNormal;
                    Timer.Tick -= new EventHandler(TimerTick);
                    Timer.Tick += new EventHandler(TimerTick);
                    // A zero interval lets the first tick run as soon as the dispatcher reaches
                    // it.
                    Timer.Interval = TimeSpan.FromSeconds(0);
                    Timer.Start();
                }
            }
        }

        private void scanBack_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Timer != null)
                if (Timer.IsEnabled)
                    TimerStop();
        }
    }
}
