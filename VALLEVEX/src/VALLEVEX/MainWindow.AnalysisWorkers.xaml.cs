/*
 * Runs an offline analysis split into chunks and reports its progress. AnalysisRequest bundles the
 * BackgroundWorker, the window and the results collection with one slot per chunk. Each
 * ChunkProcessor runs the window's RunExternalAnalysis for one index, writes the result back into
 * that slot, and signals a shared CountdownEvent. MappedFileWorker, used as an event handler,
 * reads one progress byte per chunk from a named memory-mapped file and writes the worker's
 * cancellation flag back into each byte. CompletionHandler reacts to the worker's end by showing
 * an error or status message and turning off the initializing decoration.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;
using ECGalgProc.Detection;
using ECGalgProc.Detection.Data.Analysis;
using VALLEVEX.Controls;
using System.IO.MemoryMappedFiles;
using System.Diagnostics;

namespace VALLEVEX
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Reads the progress of every analysis chunk from the shared memory and passes the cancel flag back.
        /// </summary>
        private sealed partial class MappedFileWorker
        {
            public AnalysisRequest Owner;
            public string mmfName;

            public void DoWork(object sender, EventArgs e)
            {
                if (Owner.worker == null)
                    return;

                // One byte per chunk, so the shared memory must hold at least Count bytes laid out
                // in chunk order.
                byte[] progress = new byte[Owner.inputResultsCollection.Count];
                bool cancel = Owner.worker.CancellationPending;

                // The mapping must already exist under mmfName, because OpenExisting throws
                // instead of creating it.
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(mmfName, MemoryMappedFileRights.ReadWrite))
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                {
                    BinaryReader reader = new BinaryReader(stream);
                    BinaryWriter writer = new BinaryWriter(stream);
                    for (int i = 0; i < Owner.inputResultsCollection.Count; i++)
                    {
                        progress[i] = reader.ReadByte();
                        // Stepping back one byte makes the cancel flag overwrite the byte just
                        // read, and leaves the stream at the next chunk's byte.
                        stream.Seek(-1, SeekOrigin.Current);
                        writer.Write(cancel);
                    }
                }

                // Averages the per-chunk values: 4 chunks at 100, 50, 0 and 50 give 25 + 12.5 + 0
                // + 12.5 = 50. With no chunks the loop never runs and total stays 0.
                double weight = 1d / Owner.inputResultsCollection.Count;
                double total = 0d;
                foreach (byte value in progress)
                    total += value * weight;

                // The cast truncates, so 49.9 is reported as 49.
                Owner.worker.ReportProgress((int)total, string.Concat(Resources2.StringTable.ubw(70898), (int)total, Resources2.StringTable.ubw(70924)));
            }
        }

        /// <summary>
        /// One offline analysis run: its worker, the window and the chunks with their results.
        /// </summary>
        private sealed class AnalysisRequest
        {
            public BackgroundWorker worker;
            public MainWindow Owner;
            public AnalyseOfflineResultsCollection inputResultsCollection;
        }

        /// <summary>
        /// Analyses one chunk of the recording.
        /// </summary>
        private sealed class ChunkProcessor
        {
            public MappedFileWorker Worker;
            public AnalysisRequest Owner;
            public Exception Error;
            public CountdownEvent countdownEvent;

            public void ProcessChunk(object chunkContainerNumber)
            {
                try
                {
                    int index = (int)chunkContainerNumber;
                    // Each processor reads and replaces only its own index in the collection.
                    Owner.inputResultsCollection[index] = Owner.Owner.RunExternalAnalysis(index, Owner.inputResultsCollection[index]);
                }
                catch (Exception exception)
                {
                    // The exception is kept in Error instead of being rethrown, so the finally
                    // block still runs.
                    Error = exception;
                }
                finally
                {
                    // Signalling in finally counts a failed chunk too; without it, a Wait on the
                    // shared countdown would never return.
                    countdownEvent.Signal();
                }
            }
        }

        /// <summary>
        /// Handles the end of the analysis.
        /// </summary>
        private sealed class CompletionHandler
        {
            public MainWindow Owner;
            public bool mbox;
            public bool showInitializingDecoration;

            public void OnWorkerCompleted(object s, RunWorkerCompletedEventArgs args)
            {
                // A cancelled run shows no message.
                if (!args.Cancelled)
                {
                    if (args.Error != null)
                    {
                        DispatherMessageBox.Show(args.Error.Message, Owner.Title);
                        Trace.WriteLine(Resources2.StringTable.ubw(140008) + args.Error.ToString());
                    }
                    else if (mbox)
                    {
                        Owner.DecorationInitializeALG(false);
                        DispatherMessageBox.Show(Owner.statusText, Resources2.StringTable.ubw(10000));
                    }
                }

                // This runs whatever the outcome, so after a successful run with mbox set, the
                // decoration is turned off twice.
                if (showInitializingDecoration)
                    Owner.DecorationInitializeALG(false);
            }
        }

        /// <summary>
        /// String Record type.
        /// </summary>
        [DefaultValue(RecordType.Other)]
        internal enum RecordType
        {
            /// <summary>
            /// Tordalin recordings.
            /// </summary>
            Tordalin,
            /// <summary>
            ///  NR recordings.
            /// </summary>
            NR,
            /// <summary>
            /// Not tordalin or NR recordings. Tread as non Tordalin.
            /// </summary>
            Other
        }
    }
}
