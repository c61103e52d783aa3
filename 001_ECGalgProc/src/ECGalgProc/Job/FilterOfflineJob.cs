using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using ECGalgProc.Detection;
using ECGalgProc.Detection.Data;
using ECGalgProc.Detection.Data.Filter;

namespace ECGalgProc.Job
{
    /// <summary>
    /// Filters one channel for 005 (MainWindow.Ext.cs, RunExternalFilterProcess). The container
    /// comes as [int32 length][serialized container] in the map named by the mode argument
    /// ne(2956) + job id, and the channel's own file is filtered in place, since 005 merges those
    /// files afterwards. A filter job is given no sampling rate, so the cut-offs are fractions of
    /// it: the EMG filter passes below 0.1, the baseline filter above 0.002. For the same reason
    /// the mains (noise) filter, whose notch lies at mainsFrequency, is not applied.
    /// </summary>
    public class FilterOfflineJob
    {
        readonly int jobId;

        public FilterOfflineJob(int jobId)
        {
            this.jobId = jobId;
        }

        public unsafe int Start()
        {
            FilterOfflineResultsContainer container;

            using (MemoryMappedFile map = MemoryMappedFile.OpenExisting(f.ResourceTable.ne(2956) + jobId))
            using (MemoryMappedViewStream stream = map.CreateViewStream())
            {
                BinaryReader reader = new BinaryReader(stream);
                container = FilterOfflineResultsContainer.FromByteArray(reader.ReadBytes(reader.ReadInt32()));
            }

            FilterParameters parameters = container.filterParameters;

            if (!parameters.emg && !parameters.blf)
                return ExitCodes.Success;

            IntPtr filter = IntPtr.Zero;
            int result = NativeMethods.ECGalg_get_filter(IntPtr.Zero, parameters.blf, parameters.blf ? 0.002 : 0.1, parameters.emg ? 0.1 : 0.45, parameters.blf ? 501 : 31, ref filter);

            if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
            {
                using (Signal signal = new Signal(parameters.signalFileName))
                {
                    ushort[] input = signal.GetBuffer();
                    ushort[] output = new ushort[input.Length];

                    fixed (ushort* source = input, target = output)
                        result = NativeMethods.ECGalg_batch_filter(filter, 0, 1, input.Length, source, target);

                    if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                        signal.SetFromTordalinBuffer(output, 0, 1, output.Length, (uint)output.Length);
                }

                NativeMethods.ECGalg_delete_filter(filter);
            }

            return result == (int)ECGalgErrors.ECGalg_NO_ERROR ? ExitCodes.Success : ExitCodes.NothingSucceeded;
        }
    }
}
