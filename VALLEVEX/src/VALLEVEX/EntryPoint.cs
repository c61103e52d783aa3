/*
 * Starts the WPF application: before Main runs, the static constructor reserves a large unmanaged
 * memory block, then Main reads the first command-line argument into static flags and runs App.
 * The flags, the token array and the block handle are shared internal state. A splash window can
 * run on its own STA thread with its own dispatcher, and ReleaseUnmanagedBlock frees the block.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using VALLEVEX.Data.Tools;
using VALLEVEX.Controls;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace VALLEVEX
{
    public class EntryPoint
    {
        static EntryPoint()
        {
            // Runs before Main, because Main belongs to this class, so the block is reserved
            // before any argument parsing or UI startup.
            bufferHandle = AllocateUnmanagedBlock();

            _splashThread = new Thread(_splashThreadFun);

            isSplashEnabled = false;
            argsMatched = false;
            isFilterApplied = false;
        }

        static internal volatile IntPtr bufferHandle;
        static private Thread _splashThread;
        static internal string[] filterTokens;
        static internal bool isSplashEnabled = false;
        static internal bool argsMatched = false;
        static internal bool isFilterApplied = false;

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized | MethodImplOptions.NoOptimization)]
        internal static IntPtr AllocateUnmanagedBlock()
        {
            // StopGDTImport runs before allocating and GDTHelper.Initialize runs after freeing, so
            // the two calls come in pairs.
            GDTHelper.StopGDTImport();

            // Starts at 1610612736 bytes (1536 MiB) and drops 1 << 25 (32 MiB) after each failed
            // attempt, so after 48 failures the size reaches zero and IntPtr.Zero is returned.
            int memorySize = 1610612736;

            while (true)
            {
                IntPtr buff;

                try
                {
                    unchecked
                    {
                        buff = Marshal.AllocHGlobal(memorySize);
                    }

                    return buff;
                }
                catch
                {
                    memorySize -= 1 << 25;
                }

                if (memorySize <= 0)
                {
                    break;
                }
            }

            return IntPtr.Zero;
        }

        internal static void ReleaseUnmanagedBlock()
        {
            try
            {
                try
                {
                    Thread.BeginCriticalRegion();
                    Marshal.FreeHGlobal(bufferHandle);
                    // Zeroing the handle makes a repeated call pass IntPtr.Zero, which FreeHGlobal
                    // ignores.
                    bufferHandle = IntPtr.Zero;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("ReleaseUnmanagedBlock: " + ex.Message);
                }
            }
            finally
            {
                // Runs even if freeing throws, so the critical region is closed and GDTHelper is
                // reinitialised either way.
                Thread.EndCriticalRegion();
                GDTHelper.Initialize();
            }
        }

        [STAThread]
        public static void Main()
        {
            App app = null;

            checkAppStartArgs();

            app = new App();

            app.InitializeComponent();

            app.Run();
        }

        private static void checkAppStartArgs()
        {
            // Splash defaults to on, and if reading the arguments throws, the empty catch leaves
            // these defaults in place.
            isSplashEnabled = true;
            argsMatched = false;
            isFilterApplied = false;

            try
            {
                string[] args = (string[])Environment.GetCommandLineArgs();

                if (args.Length > 1)
                {
                    // Index 0 holds the program path, so the first user argument is split on '|';
                    // for example, "RESTART_VALLEVEX|EXIT_VALLEVEX" gives two tokens.
                    filterTokens = args[1].Split(new char[] { '|' });

                    // Restart Command
                    if (filterTokens.Any(s => s.Equals("RESTART_VALLEVEX", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        argsMatched = true;
                        isSplashEnabled = true;
                    }

                    // Checked after the restart token, so when both tokens are present the splash
                    // ends up disabled while argsMatched stays true.
                    if (filterTokens.Any(s => s.Equals("EXIT_VALLEVEX", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        isFilterApplied = true;
                        isSplashEnabled = false;
                    }
                }
            }
            catch { }
        }

        internal static void StartSplashThread(int data)
        {
            // The apartment state must be set before Start, and a thread starts only once, so a
            // second call throws.
            _splashThread.SetApartmentState(ApartmentState.STA);
            _splashThread.IsBackground = true;
            _splashThread.Start(data);
        }

        private static void _splashThreadFun(object data)
        {
            SplashWindow wndSplash;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
            wndSplash = new SplashWindow((int)data);
            // The handler runs on the splash thread, so this shuts down the splash dispatcher,
            // which ends Dispatcher.Run and lets the thread finish.
            wndSplash.Closed += (sender, evt) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
            wndSplash.Show();

            Dispatcher.Run();
        }
    }
}
