using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using ECGalgProc.Detection;
using ECGalgProc.Detection.Data;
using ECGalgProc.Detection.Data.Analysis;
using Interop;

namespace ECGalgProc.Job
{
    /// <summary>
    /// Analyses one chunk for VALLEVEX (MainView.xaml.cs, RunExternalAnalysis). The chunk's container
    /// comes as [int32 length][serialized container] in the map named ubw(133308) + job id. ECGalg
    /// pulls the chunk's samples from the signal file through GetData, and the container, filled
    /// with the beats and events found, goes back into the same map in the same framing. Progress
    /// goes into this job's byte of the "analysis_progress" map, where VALLEVEX puts back its cancel flag.
    /// </summary>
    public class AnalyseOfflineJob
    {
        readonly int jobId;
        AnalyseOfflineResultsContainer container;
        Signal signal;
        MemoryMappedViewAccessor progress;
        byte lastProgress;

        // ECGalg calls these until ECGalg_Dtor, so they stay referenced here.
        NativeMethods.GetDataCallback getData;
        NativeMethods.ProgressCallback reportProgress;
        NativeMethods.LogCallback log;

        public AnalyseOfflineJob(int jobId)
        {
            this.jobId = jobId;
        }

        public int Start()
        {
            using (MemoryMappedFile map = MemoryMappedFile.OpenExisting(Resources2.StringTable.ubw(133308) + jobId))
            {
                using (MemoryMappedViewStream stream = map.CreateViewStream())
                {
                    BinaryReader reader = new BinaryReader(stream);
                    container = AnalyseOfflineResultsContainer.FromByteArray(reader.ReadBytes(reader.ReadInt32()));
                }

                int result = Analyse();

                if (result == ExitCodes.NothingSucceeded)
                    return result;

                byte[] data = container.ToByteArray();
                using (MemoryMappedViewStream stream = map.CreateViewStream())
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write(data.Length);
                    writer.Write(data, 0, data.Length);
                }

                return result;
            }
        }

        /// <summary>
        /// A cancelled run leaves the container as it came, with no results: PartialSuccess.
        /// </summary>
        unsafe int Analyse()
        {
            AnalysisContainerParameters parameters = container.analysysContainerParameters;
            SignalParameters signalParameters = container.signalParameters;
            bool[] channels = parameters.ContainerAnalysisSelectedChannels;
            uint[] leads = Enumerable.Range(0, channels.Length).Where(i => channels[i]).Select(i => (uint)i).ToArray();
            IntPtr handle = IntPtr.Zero, sinus = IntPtr.Zero, qrs = IntPtr.Zero, labels = IntPtr.Zero, quality = IntPtr.Zero, hrByBeats = IntPtr.Zero, fiducials = IntPtr.Zero, fiducialsClass = IntPtr.Zero, events = IntPtr.Zero, marks = IntPtr.Zero, hr = IntPtr.Zero, level = IntPtr.Zero, features = IntPtr.Zero, fiducialsLeads = IntPtr.Zero, qj = IntPtr.Zero, tj = IntPtr.Zero;
            uint sinusCount = 0, qrsCount = 0, markCount = 0;
            int fiducialsLeadsCount = 0, result;

            getData = GetData;
            reportProgress = ReportProgress;
            log = Log;

            // VALLEVEX holds this mutex until the progress map exists and is cleared.
            MemoryMappedFile progressMap;
            using (Mutex ready = new Mutex(false, "from_process_data"))
            {
                ready.WaitOne();
                progressMap = MemoryMappedFile.OpenExisting("analysis_progress");
                ready.ReleaseMutex();
            }

            using (progressMap)
            using (signal = new Signal(signalParameters.SignalFileName))
            {
                progress = progressMap.CreateViewAccessor(jobId, 1);

                NativeMethods.ECGalg_init_with_log(log, leads.Length);
                fixed (uint* present = leads)
                    result = NativeMethods.ECGalg_Ctor(ref handle, (int)signalParameters.SampleRate, signalParameters.Range_mV, channels.Length, 0.5, 0.1, signalParameters.SampleRate * 60, parameters.ContainerAnalysysEndSample - parameters.ContainerAnalysysStartSample, 0, IntPtr.Zero, channels.Length, IntPtr.Zero, 0, getData, IntPtr.Zero, leads.Length, present, 0, reportProgress, IntPtr.Zero, 0);

                if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                    result = NativeMethods.ECGalg_analyse_offline(handle, parameters.AnalysysParametersString, ref sinus, ref qrs, ref labels, ref quality, ref hrByBeats, ref fiducials, ref fiducialsClass, ref events, ref marks, ref sinusCount, ref qrsCount, ref markCount, ref hr, ref level, ref features, ref fiducialsLeadsCount, ref fiducialsLeads, ref qj, ref tj);

                if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                    SetResults(PointerArrays.PointerToUInt32Array((uint*)qrs, 0, (int)qrsCount), PointerArrays.PointerToByteArray((byte*)labels, 0, (int)qrsCount), PointerArrays.PointerToUInt32Array((uint*)marks, 0, 3 * (int)markCount), PointerArrays.PointerToUInt32Array((uint*)qj, 0, (int)qrsCount), PointerArrays.PointerToUInt32Array((uint*)tj, 0, (int)qrsCount));

                foreach (IntPtr array in new[] { sinus, qrs, labels, quality, hrByBeats, fiducials, fiducialsClass, events, marks, hr, level, features, fiducialsLeads, qj, tj })
                    NativeMethods.ECGalg_delete_array(array);
                NativeMethods.ECGalg_Dtor(handle);
                NativeMethods.ECGalg_terminate();
                progress.Dispose();
            }

            if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                return ExitCodes.Success;

            return result == (int)ECGalgErrors.ECGalg_ABORT_BY_USER ? ExitCodes.PartialSuccess : ExitCodes.NothingSucceeded;
        }

        /// <summary>
        /// Beats are ECGalg's positions from the chunk start; a beat starts halfway from the beat
        /// before, and beats of one ECGalg class share a template. Marks are (type, first beat,
        /// last beat) triples. A beat's QT, in samples, runs from its Q point to its T point.
        /// </summary>
        void SetResults(uint[] beats, byte[] labels, uint[] marks, uint[] qPoints, uint[] tPoints)
        {
            uint start = container.analysysContainerParameters.ContainerAnalysysStartSample;
            int count = beats.Length;

            container.refSampleArray = beats.Select(beat => (int)(start + beat)).ToArray();
            container.beatStartArray = beats.Select((beat, i) => i == 0 ? 0 : (beats[i - 1] + beat) / 2).ToArray();
            container.annotationArray = labels;
            container.templateIDArray = labels.Select(label => (uint)label).ToArray();
            container.numberOfTemplates = (uint)labels.Distinct().Count();
            container.hShiftInTemlateArray = new int[count];
            container.vShiftInTemplateArray = new double[count];
            container.stArray = new double[count];
            container.stSlopeArray = new double[count];
            container.qtArray = tPoints.Select((t, i) => (int)(t - qPoints[i])).ToArray();
            container.eventTypeArray = Enumerable.Range(0, marks.Length / 3).Select(e => (byte)marks[3 * e]).ToArray();
            container.eventStartBeatIndexArray = Enumerable.Range(0, marks.Length / 3).Select(e => marks[3 * e + 1]).ToArray();
            container.eventEndBeatIndexArray = Enumerable.Range(0, marks.Length / 3).Select(e => marks[3 * e + 2]).ToArray();
        }

        /// <summary>
        /// Channel c of the file starts at sample c * ChannelLength; ECGalg gets the chunk's
        /// samples channel after channel.
        /// </summary>
        unsafe int GetData(IntPtr info, int firstSample, int samplesPerChannel, ushort* ecg)
        {
            try
            {
                ushort[] part = new ushort[samplesPerChannel];
                long first = container.analysysContainerParameters.ContainerAnalysysStartSample + (long)firstSample;

                for (int c = 0; c < container.analysysContainerParameters.ContainerAnalysisSelectedChannels.Length; c++)
                {
                    signal.CopyTo(part, container.signalParameters.ChannelLength * c + first);
                    for (int i = 0; i < samplesPerChannel; i++)
                        ecg[c * samplesPerChannel + i] = part[i];
                }

                return (int)ECGalgErrors.ECGalg_NO_ERROR;
            }
            catch (Exception)
            {
                return (int)ECGalgErrors.ECGalg_ECG_READ_FAILURE;
            }
        }

        /// <summary>
        /// VALLEVEX reads this byte every second and writes its cancel flag over it, so a byte that is
        /// no longer the last percentage written is that flag.
        /// </summary>
        void ReportProgress(IntPtr info, double percentage)
        {
            if (progress.ReadByte(0) != lastProgress && progress.ReadBoolean(0))
                NativeMethods.ECGalg_cancel();

            lastProgress = (byte)percentage;
            progress.Write(0, lastProgress);
        }

        int Log(string text)
        {
            Console.WriteLine(text);
            return 0;
        }
    }
}
