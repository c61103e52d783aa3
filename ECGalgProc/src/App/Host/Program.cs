/*
 * A console entry point that picks one of two offline jobs from the command line, runs it for a
 * numeric job id and reports the outcome through the process exit code. The static constructor
 * runs first. It warms up the bootstrapper, resets the job id, hooks the unhandled-exception
 * handler and replaces console output, so every later write goes through ConsoleWriter. Run checks
 * the argument count, matches the first argument against two resource strings, parses the second
 * into the shared JobId and starts the matching job. Environment.ExitCode carries the result: each
 * branch sets it and Run returns it, while the catch block and the unhandled-exception handler set
 * NothingSucceeded instead.
 */
using System;
using System.Threading;
using ECGalgProc.Job;
using f;
using Logging;
using Bootstrap;

namespace App.Host
{
    class Program
    {
        /// <summary>
        /// Holds -1 until a job id is parsed. int.TryParse writes into it directly, so a failed
        /// parse leaves 0 here rather than -1.
        /// </summary>
        internal static int JobId;
        /// <summary>
        /// Becomes true only after the second argument parses as an integer, and stays false
        /// whenever Run rejects the arguments.
        /// </summary>
        internal static bool IsJobIdSet;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Program()
        {
            Bootstrapper.Warmup();
            JobId = -1;
            IsJobIdSet = false;
            ((AppDomain)GetCurrentAppDomain()).UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            // From here on, every console write in this class goes through ConsoleWriter instead
            // of the original output.
            Console.SetOut(new ConsoleWriter());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining), STAThread]
        static int Main(string[] a)
        {
            // Main returns int, so the value Run returns is the code the process ends with.
            return Run(a);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Run(string[] a)
        {
            try
            {
                // With no arguments, both the mode and the job id are missing.
                if (a == null || a.Length <= 0)
                {
                    Environment.ExitCode = ECGalgProc.ExitCodes.UnrecognizedCommand;
                    WriteLine(LoadResourceString(3532));
                }
                else if (a.Length <= 1)
                {
                    // Exactly one argument means a mode without a job id; it gets its own message,
                    // and any arguments after the second are ignored by the other branches.
                    Environment.ExitCode = ECGalgProc.ExitCodes.UnrecognizedCommand;
                    Console.WriteLine((string)LoadResourceString(3420));
                }
                else
                {
                    // The first argument selects the job. Comparison with == is ordinal and
                    // case-sensitive, so only an exact match with one of the two resource strings
                    // is accepted.
                    string mode = a[0];

                    if (mode != null && mode == (string)LoadResourceString(2946))
                    {
                        // Parses straight into the static JobId: an input of 42 makes JobId 42,
                        // while an input of x makes it 0 and no job is started.
                        if (int.TryParse(a[1], out JobId))
                        {
                            IsJobIdSet = true;
                            // The thread name is a resource prefix followed by the id, for example
                            // that prefix plus 42.
                            SetThreadName(GetCurrentThread(), ConcatStrings(ResourceTable.ne(2966), JobId.ToString()));
                            WriteLine(ConcatStrings(LoadResourceString(3016), JobId.ToString()));

                            AnalyseOfflineJob analyseJob;
                            analyseJob = new AnalyseOfflineJob(JobId);
                            // The value returned by the job's Start becomes the exit code that Run
                            // returns.
                            SetExitCode(analyseJob.Start());
                        }
                        else
                        {
                            // A non-numeric id sets UnrecognizedCommand without printing anything,
                            // unlike the argument-count branches.
                            SetExitCode(ECGalgProc.ExitCodes.UnrecognizedCommand);
                        }
                    }
                    else if (mode != null && mode == (string)LoadResourceString(2956))
                    {
                        if (int.TryParse(a[1], out JobId))
                        {
                            IsJobIdSet = true;
                            Thread.CurrentThread.Name = string.Concat((string)LoadResourceString(3120), JobId.ToString());
                            WriteLine(ConcatStrings(LoadResourceString(3200), JobId.ToString()));

                            FilterOfflineJob filterJob;
                            filterJob = new FilterOfflineJob(JobId);
                            // Follows the same flow as the analysis branch, but uses the filter
                            // job and its own thread-name and message resources.
                            SetExitCode(filterJob.Start());
                        }
                        else
                        {
                            SetExitCode(ECGalgProc.ExitCodes.UnrecognizedCommand);
                        }
                    }
                    else
                    {
                        // Any other mode is rejected without parsing the id, so JobId stays -1.
                        Environment.ExitCode = ECGalgProc.ExitCodes.UnrecognizedCommand;
                        Console.WriteLine((string)LoadResourceString(3302));
                    }
                }
            }
            catch (Exception ex_Catch2)
            {
                // An exception from resource lookup, parsing or the job itself lands here and
                // replaces whatever exit code was set earlier.
                Environment.ExitCode = ECGalgProc.ExitCodes.NothingSucceeded;

                // JobId is reported as it stood when the exception hit: -1 if nothing had been
                // parsed yet, otherwise the parsed id.
                WriteLine(string.Format((string)LoadResourceString(3634), (object)JobId, GetExceptionMessage(ex_Catch2)));
            }

            // Reads back the exit code set by whichever branch ran.
            return GetExitCode();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnUnhandledException(object o, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be any object, so ToString is used rather than an Exception
            // message.
            Console.WriteLine((string)ConcatStrings(LoadResourceString(3752), GetUnhandledExceptionObject(e).ToString()));

            // Environment.Exit ends the process from inside the handler with NothingSucceeded.
            ExitProcess(ECGalgProc.ExitCodes.NothingSucceeded);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Program()
        {
            // Creating an instance repeats the warmup that the static constructor already did; all
            // the other members shown are static and need no instance.
            InitializeRuntime();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentAppDomain()
        {
            return AppDomain.CurrentDomain;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LoadResourceString(int id)
        {
            // Every user-visible text in Run is looked up here by numeric id instead of being
            // written inline.
            return ResourceTable.ne(id);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentThread()
        {
            return Thread.CurrentThread;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            // Both arguments are cast to string, so a non-string argument throws
            // InvalidCastException, while a null string joins as empty.
            return string.Concat((string)first, (string)second);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetThreadName(object thread, object name)
        {
            ((Thread)thread).Name = (string)name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteLine(object text)
        {
            Console.WriteLine((string)text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetExitCode(int exitCode)
        {
            Environment.ExitCode = exitCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetExitCode()
        {
            return Environment.ExitCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUnhandledExceptionObject(object args)
        {
            return ((UnhandledExceptionEventArgs)args).ExceptionObject;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExitProcess(int exitCode)
        {
            Environment.Exit(exitCode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            Bootstrapper.Warmup();
        }
    }
}
