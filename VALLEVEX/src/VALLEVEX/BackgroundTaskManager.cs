using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VALLEVEX
{
    /// <summary>
    /// Runs work off the calling thread and hands its result to a completion callback, which runs
    /// on the caller's synchronization context (the UI thread when called from the UI).
    /// </summary>
    public static class BackgroundTaskManager
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RunBackgroundTask<T>(Func<T> work, Action<T> completed)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = work();
            // Reading Result rethrows a fault of the work (wrapped) on the completing thread.
            worker.RunWorkerCompleted += (sender, e) => completed((T)e.Result);
            worker.RunWorkerAsync();
        }
    }
}
