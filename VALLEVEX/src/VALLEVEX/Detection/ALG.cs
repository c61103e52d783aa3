using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using ECGalgProc.Detection;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Detection
{
    /// <summary>
    /// The analysis library (ECGalg.dll) inside the program. The beats come from the analysis
    /// helper (Collections.UpdateCollectionsFromObject); here ECGalg finds the events of the
    /// global beats, computes their variability and reads annotation files. ECGalg pulls the
    /// samples of the open recording (FileData) through GetData, channel after channel. A
    /// non-zero ECGalg answer is thrown as an exception named after its ECGalgErrors code.
    /// </summary>
    public static partial class ALG
    {
        /// <summary>The variability series: RR, QT and corrected QT of the beats.</summary>
        public enum HRV_Mode
        {
            variability_of_RR_HRV = 0,
            variability_of_QT = 1,
            variability_of_QTc = 2
        }

        /// <summary>Setup.EventsAutoExclude for the analysis that runs.</summary>
        public static bool _isEventsAutoExclude;

        // The channels and samples (first to last, both included) the calculations work on.
        static bool[] analysedChannels = new bool[0];
        static uint firstSample;
        static uint lastSample;

        // ECGalg calls these while it runs, so they stay referenced here.
        static readonly ECGalg.alg_log_delegate log = Log;
        static readonly unsafe ECGalg.get_data_delegate getData = GetData;

        /// <summary>The library's version text, "name:version\n".</summary>
        public static string Version
        {
            get
            {
                IntPtr version = IntPtr.Zero;
                Check(ECGalg_version(ref version));
                return Marshal.PtrToStringAnsi(version);
            }
        }

        /// <summary>
        /// Takes the channels and the samples that the calculations work on and starts the library
        /// with its log. ECGalg takes no mains frequency.
        /// </summary>
        public static void INIT_ALG(bool[] channels, uint first, uint last, double mainsFrequency)
        {
            analysedChannels = channels;
            firstSample = first;
            lastSample = last;
            Check(ECGalg_init_with_log(log, Leads().Length));
        }

        /// <summary>
        /// Finds the events of the global beats in the range INIT_ALG took; parameters goes to
        /// ECGalg as it is. The events of the analysis are replaced by those found, the others
        /// stay, in the kept events (the study's), from which the shown ones are rebuilt; without
        /// save in those shown at once too.
        /// </summary>
        public static unsafe void CalculateEvents(bool save, string parameters)
        {
            List<Beat> beats = Collections.GlobalBeatsList.GetBeatsInRange(firstSample, lastSample);
            uint[] positions = beats.Select(b => (uint)(b.refSample - firstSample)).ToArray();
            byte[] labels = beats.Select(b => (byte)b.annotation).ToArray();
            uint[] leads = Leads();
            IntPtr handle = IntPtr.Zero, classes = IntPtr.Zero, level = IntPtr.Zero, features = IntPtr.Zero, hr = IntPtr.Zero, marks = IntPtr.Zero;
            List<EventObj> events = new List<EventObj>();

            int result = Create(ref handle, leads);
            if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                fixed (uint* p = positions, l = leads)
                fixed (byte* a = labels)
                    result = ECGalg_calculate_events(handle, (uint)positions.Length, p, a, (uint)leads.Length, l, parameters, ref classes, ref level, ref features, ref hr, ref marks);

            // Marks are (type, first beat, last beat) triples; a (0, 0, 0) triple ends them.
            if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                for (uint* m = (uint*)marks; m[0] != 0 || m[1] != 0 || m[2] != 0; m += 3)
                    events.Add(Collections.AnalysisEvent((EventType)m[0], beats[(int)m[1]], beats[(int)m[2]]));

            foreach (IntPtr array in new[] { classes, level, features, hr, marks })
                ECGalg_delete_array(array);
            ECGalg_Dtor(handle);
            Check(result);

            Collections.PutAnalysisEvents(events, true);
            if (!save)
                Collections.PutAnalysisEvents(events, false);
        }

        /// <summary>
        /// Computes the variability of the global beats in the range for each series; ECGalg gets
        /// the value of every beat that has an RR, and its figures go to StoreVariability.
        /// </summary>
        public static void CalculateAllVariability()
        {
            List<Beat> beats = Collections.GlobalBeatsList.GetBeatsInRange(firstSample, lastSample).FindAll(b => b.rr != 0);
            IntPtr handle = IntPtr.Zero;

            int result = Create(ref handle, Leads());
            foreach (HRV_Mode mode in Enum.GetValues(typeof(HRV_Mode)))
                if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                    result = Variability(handle, mode, beats);
            ECGalg_Dtor(handle);
            Check(result);
        }

        /// <summary>
        /// The figures are SDNN, SDANN, RMSSD, triangular index, ULF, VLF, LF and HF, or none
        /// (null) when ECGalg gives no list.
        /// </summary>
        static unsafe int Variability(IntPtr handle, HRV_Mode mode, List<Beat> beats)
        {
            uint[] positions = beats.Select(b => (uint)(b.refSample - firstSample)).ToArray();
            byte[] labels = beats.Select(b => (byte)b.annotation).ToArray();
            int[] values = beats.Select(b => mode == HRV_Mode.variability_of_RR_HRV ? (int)b.rr : mode == HRV_Mode.variability_of_QT ? b.qt : (int)(b.qt / Math.Sqrt((double)b.rr / FileData.SampleRate))).ToArray();
            IntPtr sections = IntPtr.Zero, starts = IntPtr.Zero, symbols = IntPtr.Zero, figures = IntPtr.Zero;
            double hr30 = 0, hrSpread = 0, hr30Filtered = 0, hrSpreadFiltered = 0;
            uint maxBeat = 0, maxBeatFiltered = 0;
            int result;

            fixed (uint* p = positions)
            fixed (byte* a = labels)
            fixed (int* v = values)
                result = ECGalg_variability(handle, (uint)positions.Length, p, a, v, 1, mode.ToString(), ref sections, ref starts, ref hr30, ref hrSpread, ref maxBeat, ref symbols, ref hr30Filtered, ref hrSpreadFiltered, ref maxBeatFiltered, ref figures);

            if (result == (int)ECGalgErrors.ECGalg_NO_ERROR && figures != IntPtr.Zero)
            {
                double[] list = new double[8];
                Marshal.Copy(figures, list, 0, list.Length);
                StoreVariability(mode, list);
            }

            foreach (IntPtr array in new[] { sections, starts, symbols, figures })
                ECGalg_delete_array(array);
            return result;
        }

        /// <summary>Puts the figures of a series into the study (ALG.Study.cs).</summary>
        static partial void StoreVariability(HRV_Mode mode, double[] figures);

        /// <summary>
        /// The pacer spikes of an annotation file: ECGalg answers one code per sample of the
        /// channel (0 for none), and every marked sample is a spike.
        /// </summary>
        public static uint[] ReadAnnotation(string fileName, long channelLength)
        {
            IntPtr codes = IntPtr.Zero, usedIds = IntPtr.Zero, auxNotes = IntPtr.Zero, subtypes = IntPtr.Zero, channels = IntPtr.Zero, numbers = IntPtr.Zero;
            byte[] marks = new byte[channelLength];

            int result = ECGalg_rdannot(fileName, ref codes, 0, ref usedIds, string.Empty, ref auxNotes, ref subtypes, ref channels, ref numbers, 1);
            if (result == (int)ECGalgErrors.ECGalg_NO_ERROR)
                Marshal.Copy(codes, marks, 0, marks.Length);

            foreach (IntPtr array in new[] { codes, usedIds, auxNotes, subtypes, channels, numbers })
                ECGalg_delete_array(array);
            Check(result);

            return Enumerable.Range(0, marks.Length).Where(i => marks[i] != 0).Select(i => (uint)i).ToArray();
        }

        /// <summary>Stops the calculation that runs; ECGalg then answers ECGalg_ABORT_BY_USER.</summary>
        public static void Cancel()
        {
            ECGalg_cancel();
        }

        /// <summary>
        /// Sets again each beat's segment and RR from its neighbours, after beats were added or
        /// removed; the list is in sample order.
        /// </summary>
        public static void InitBeats(BeatCollection beats)
        {
            for (int i = 0; i < beats.Count; i++)
                beats.InitBeat(i);
        }

        /// <summary>Computes again the HR and RR series, which follow the beats and their labels.</summary>
        public static void UpdateBaseHypnogramInVM()
        {
            Collections.GlobalHRCollection.Init();
            Collections.GlobalRRCollection.Init();
        }

        static uint[] Leads()
        {
            return Enumerable.Range(0, analysedChannels.Length).Where(c => analysedChannels[c]).Select(c => (uint)c).ToArray();
        }

        /// <summary>An ECGalg instance over the range, reading every channel, detecting on the leads.</summary>
        static unsafe int Create(ref IntPtr handle, uint[] leads)
        {
            fixed (uint* present = leads)
                return ECGalg_Ctor(ref handle, FileData.SampleRate, FileData.Range_mV, analysedChannels.Length, 0.5, 0.1, (uint)FileData.SampleRate * 60, lastSample - firstSample + 1, 0, IntPtr.Zero, analysedChannels.Length, IntPtr.Zero, 0, getData, IntPtr.Zero, leads.Length, present, 0, null, IntPtr.Zero, 0);
        }

        static void Check(int result)
        {
            if (result != (int)ECGalgErrors.ECGalg_NO_ERROR)
                throw new Exception(((ECGalgErrors)result).ToString());
        }

        /// <summary>
        /// Channel c of the recording starts at sample c * ChannelLength; ECGalg gets the samples
        /// of every channel from firstSample + first on. Exceptions must not reach native code.
        /// </summary>
        static unsafe int GetData(IntPtr info, int first, int samplesPerChannel, ushort* ecg)
        {
            try
            {
                ushort[] part = new ushort[samplesPerChannel];
                for (int c = 0; c < analysedChannels.Length; c++)
                {
                    FileData.BufferCopyTo(part, FileData.ChannelLength * c + firstSample + first);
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

        static int Log(string text)
        {
            Trace.WriteLine(text);
            return 0;
        }

        // The imports of ECGalg.dll that this class uses; their callbacks are the delegates of ECGalg.

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_version", CallingConvention = CallingConvention.Cdecl)]
        static extern int ECGalg_version(ref IntPtr version);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_Ctor", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe int ECGalg_Ctor(ref IntPtr handle, int sfreq, double att_fullscale, int channels, double high_pass_max_frequency, double high_pass_precission, uint batch_size, uint max_detection_length, int use_custom_filter, IntPtr custom_filter, int leads_count, IntPtr leads_enum, double QT_R_min, ECGalg.get_data_delegate get_ecg_data, IntPtr info_for_get_data, int leads_for_ecg_selection, uint* present_ecg_leads, uint leads_names_count, ECGalg.report_progress_delegate status_callback, IntPtr info_for_status_callback, int block_signal);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_init_with_log", CallingConvention = CallingConvention.Cdecl)]
        static extern int ECGalg_init_with_log(ECGalg.alg_log_delegate log, int leads_count);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_Dtor", CallingConvention = CallingConvention.Cdecl)]
        static extern int ECGalg_Dtor(IntPtr handle);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_delete_array", CallingConvention = CallingConvention.Cdecl)]
        static extern int ECGalg_delete_array(IntPtr array);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_cancel", CallingConvention = CallingConvention.Cdecl)]
        static extern void ECGalg_cancel();

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_calculate_events", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern unsafe int ECGalg_calculate_events(IntPtr handle, uint positions_count, uint* positions, byte* labels, uint fiducials_leads_for_selection_count, uint* fiducials_leads_for_ecg_selection, [MarshalAs(UnmanagedType.LPStr)] string annotation_file_name, ref IntPtr event_classification, ref IntPtr signal_quality_vector_cposp_level, ref IntPtr signal_quality_vector_cposp_features, ref IntPtr hr_vector, ref IntPtr mark_type);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_rdannot", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int ECGalg_rdannot([MarshalAs(UnmanagedType.LPStr)] string file_name, ref IntPtr byte_array, uint used_ids_count, ref IntPtr used_ids, [MarshalAs(UnmanagedType.LPStr)] string additional_info, ref IntPtr pAuxNotes, ref IntPtr pSubtype, ref IntPtr pChan, ref IntPtr pNum, int use_annot_files);

        [DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_variability", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern unsafe int ECGalg_variability(IntPtr handle, uint qrs_count, uint* qrs_positions, byte* qrs_class, int* qrs_amplitudes, byte is_construct_parameters_list, [MarshalAs(UnmanagedType.LPStr)] string str_addon_info, ref IntPtr num_of_found_sections, ref IntPtr indx_start_sections, ref double avgHR30sec, ref double avgHRmaxdelt, ref uint qrs_numMax, ref IntPtr symvol_of_period, ref double avgHR30sec_f, ref double avgHRmaxdelt_f, ref uint qrs_numMax_f, ref IntPtr prop_varia_guideline);
    }
}
