using System;
using System.Threading;
using System.Runtime.CompilerServices;

namespace QUADEBEX.IO {
    /// <summary>
    /// The polling of the import and export managers: Start runs the scan at once and then every
    /// period while started (starting again only brings the next scan forward). A scan that is
    /// running when Stop is called finishes; no further scan starts.
    /// </summary>
    internal sealed class ScanTimer {
        private readonly object _SyncRoot = new object();
        private readonly Action _Scan;
        private readonly Func<uint> _PeriodInSeconds;
        private Timer _Timer;

        internal ScanTimer(Action scan, Func<uint> periodInSeconds) {
            _Scan = scan;
            _PeriodInSeconds = periodInSeconds;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void Start() {
            lock (_SyncRoot) {
                if (_Timer == null) { _Timer = new Timer(Run); }
                _Timer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void Stop() {
            lock (_SyncRoot) {
                if (_Timer != null) { _Timer.Dispose(); _Timer = null; }
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void Run(object timer) {
            // A callback queued before Stop finds its timer gone and scans no more.
            lock (_SyncRoot) {
                if (_Timer != timer) { return; }
            }
            _Scan();
            lock (_SyncRoot) {
                // Only the timer of the current start scans again.
                if (_Timer == timer) { _Timer.Change(TimeSpan.FromSeconds(_PeriodInSeconds()), Timeout.InfiniteTimeSpan); }
            }
        }
    }
}
