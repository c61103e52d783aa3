/*
 * Runs one background thread per instance that loops on an AutoResetEvent with one-second timeouts
 * until Stop signals the event. Start always calls Stop first and then starts a fresh named
 * thread, so an instance has at most one running thread.
 */
using System.Threading;
namespace VALLEVEX.Data.Tools
{
    public partial class MemoryCleaner
    {
        /// <summary>
        /// The counter is static and shared by all instances, and Interlocked makes each thread
        /// name's number distinct even across threads.
        /// </summary>
        private static int _threadId;
        private Thread _thread;
        private AutoResetEvent _mreExitLoop;
        public MemoryCleaner()
        {
            // The event starts unsignaled, so a started loop keeps waiting until Stop sets it.
            _mreExitLoop = new AutoResetEvent(false);
            InitializeManagedThread(this);
        }
        public void Start()
        {
            Stop();
            _thread = new Thread(CollectOnce);
            _thread.Name = string.Format("FENRATIA Cleaner Thread {0}", Interlocked.Increment(ref _threadId));
            _thread.Priority = ThreadPriority.Normal;
            // As a background thread, it does not keep the process alive at exit.
            _thread.IsBackground = true;
            // Clears any signal left on the event, so the new loop does not end at once.
            _mreExitLoop.Reset();
            _thread.Start();
        }
        public void Stop()
        {
            if (_thread != null)
            {
                _mreExitLoop.Set();
                // Join blocks the caller until the loop sees the signal and returns.
                _thread.Join();
                _thread = null;
            }
        }
        private void CollectOnce()
        {
            // WaitOne returns false on each one-second timeout, which repeats the loop, and true
            // once the event is set, which ends the thread.
            do
            {
            } while (!_mreExitLoop.WaitOne(1000, false));
        }
    }
}
