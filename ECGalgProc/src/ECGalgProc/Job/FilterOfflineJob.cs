using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using ECGalgProc.Detection;
using ECGalgProc.Detection.Data;
using ECGalgProc.Detection.Data.Filter;

namespace ECGalgProc.Job
{
    /// <summary>
    /// Filters one channel for VALLEVEX (MainWindow.Ext.cs, RunExternalFilterProcess). The container
    /// comes as [int32 length][serialized container] in the map named by the mode argument
    /// ne(2956) + job id, and the channel's own file is filtered in place, since VALLEVEX merges those
    /// files afterwards. The EMG and baseline cut-offs are fractions of the sampling rate: the EMG
    /// filter passes below 0.1, the baseline filter above 0.002. The mains (noise) filter takes out
    /// the band of 2 Hz either side of mainsFrequency, which the sampling rate places; a band that
    /// reaches half the sampling rate (50 Hz mains at 100 Hz) is left in, and the other filters run.
    /// </summary>
    public class FilterOfflineJob
    {
        readonly int jobId;

        public FilterOfflineJob(int jobId)
        {
            this.jobId = jobId;
        }

        public int Start()
        {
            FilterOfflineResultsContainer container;

            using (MemoryMappedFile map = MemoryMappedFile.OpenExisting(f.ResourceTable.ne(2956) + jobId))
            using (MemoryMappedViewStream stream = map.CreateViewStream())
            {
                BinaryReader reader = new BinaryReader(stream);
                container = FilterOfflineResultsContainer.FromByteArray(reader.ReadBytes(reader.ReadInt32()));
            }

            FilterParameters parameters = container.filterParameters;
            double sampleRate = container.signalParameters.SampleRate;
            bool mains = parameters.noise != 0 && parameters.mainsFrequency + 2 < sampleRate / 2;

            if (!parameters.emg && !parameters.blf && !mains)
                return ExitCodes.Success;

            int result = (int)ECGalgErrors.ECGalg_NO_ERROR;
            using (Signal signal = new Signal(parameters.signalFileName))
            {
                ushort[] samples = signal.GetBuffer();

                if (parameters.emg || parameters.blf)
                    result = Filter(samples, parameters.blf, parameters.blf ? 0.002 : 0.1, parameters.emg ? 0.1 : 0.45, parameters.blf ? 501 : 31, false);
                if (mains && result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                    result = Filter(samples, true, (parameters.mainsFrequency - 2) / sampleRate, (parameters.mainsFrequency + 2) / sampleRate, 501, true);

                if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                    signal.SetFromTordalinBuffer(samples, 0, 1, samples.Length, (uint)samples.Length);
            }

            return result == (int)ECGalgErrors.ECGalg_NO_ERROR ? ExitCodes.Success : ExitCodes.NothingSucceeded;
        }

        /// <summary>
        /// Filters the samples in place through ECGalg's low-pass filter at f1, or its band-pass
        /// from f1 to f2; a notch takes the band out of the samples instead. The band-pass output
        /// lies around its own mean, which the notched samples keep.
        /// </summary>
        static unsafe int Filter(ushort[] samples, bool isBand, double f1, double f2, int taps, bool notch)
        {
            IntPtr filter = IntPtr.Zero;
            int result = NativeMethods.ECGalg_get_filter(IntPtr.Zero, isBand, f1, f2, taps, ref filter);
            if (result != (int)ECGalgErrors.ECGalg_NO_ERROR)
                return result;

            ushort[] output = new ushort[samples.Length];
            fixed (ushort* source = samples, target = output)
                result = NativeMethods.ECGalg_batch_filter(filter, 0, 1, samples.Length, source, target);
            NativeMethods.ECGalg_delete_filter(filter);

            double offset = notch ? output.Average(v => (double)v) : 0;
            for (int i = 0; i < samples.Length && result == (int)ECGalgErrors.ECGalg_NO_ERROR; i++)
                samples[i] = notch ? (ushort)Math.Max(0, Math.Min(65535, Math.Round(samples[i] - output[i] + offset))) : output[i];
            return result;
        }
    }
}
