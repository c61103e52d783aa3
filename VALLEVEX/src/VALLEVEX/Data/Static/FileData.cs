using System;
using VALLEVEX.IO;
using VALLEVEX.IO.Serialization;

namespace VALLEVEX.Data.Static
{
    /// <summary>
    /// The open recording: its samples (all channels one after another, each ChannelLength long),
    /// layout, rate, start time and the state of its analysis.
    /// </summary>
    public static class FileData
    {
        public static bool IsInitialized;
        public static bool IsAnalised;
        /// <summary>The record was opened from a saved session (header) file.</summary>
        public static bool IsHeaderFile;
        public static bool IsNRRecordLoaded;

        public static string FileName;
        public static string FileMD5;
        /// <summary>The name the study is saved under, when it differs from FileName.</summary>
        public static string StrongFileName;

        public static int Channels;
        /// <summary>Which channels the record holds.</summary>
        public static bool[] ChannelsSource;
        public static int SampleRate;
        public static long ChannelLength;
        public static DateTime BaseDateTime;

        public static uint[] Pacer;
        public static double ADU2mV;
        public static double Min_mV;
        public static double Range_mV;
        public static int Resolution;

        /// <summary>Lead on/off times, where the record gives them.</summary>
        public static uint[] LeadOnOffTimestamps;

        public static ushort[] Buffer;
        public static FileBuffer FBuffer;
        private static FileBuffer filteredFBuffer;

        /// <summary>
        /// The filtered samples, when a filter ran; the buffer it replaces is disposed, which
        /// deletes its record-sized temporary file.
        /// </summary>
        public static FileBuffer FilteredFBuffer
        {
            get { return filteredFBuffer; }
            set
            {
                FileBuffer replaced = filteredFBuffer;
                filteredFBuffer = value;
                if (replaced != null && replaced != value)
                    replaced.Dispose();
            }
        }

        /// <summary>
        /// Takes the range and channels an analysis ran on, so the event calculations that follow
        /// work on the same samples.
        /// </summary>
        public static void SetAnalysisRange(bool[] channels, uint first, uint last, double mainsFrequency)
        {
            VALLEVEX.Detection.ALG.INIT_ALG(channels, first, last, mainsFrequency);
        }

        public static bool IsStrongFileNameSet
        {
            get { return !string.IsNullOrEmpty(StrongFileName); }
        }

        /// <summary>Takes the recording the reader found; the record is not analysed yet.</summary>
        public static void IniTialize(DataReader reader)
        {
            FileName = reader.FileName;
            FileMD5 = SerializationHelper.GetMd5String(reader.FileName);
            Channels = reader.Channels;
            ChannelsSource = new bool[reader.Channels];
            for (int i = 0; i < ChannelsSource.Length; i++)
                ChannelsSource[i] = true;
            SampleRate = reader.SampleRate;
            ChannelLength = reader.ChannelLength;
            BaseDateTime = reader.BaseDateTime;
            Pacer = reader.Pacer;
            ADU2mV = reader.ADU2mV;
            Min_mV = reader.Min_mV;
            Range_mV = reader.Range_mV;
            Resolution = reader.Resolution;
            Buffer = reader.Buffer;
            FBuffer = reader.FBuffer;
            FilteredFBuffer = null;
            IsAnalised = false;
            IsInitialized = true;
        }

        /// <summary>Milliseconds of the given number of samples: 250 samples at 250 Hz are 1000 ms.</summary>
        public static long SampleTo_ms(long samples)
        {
            return samples * 1000 / SampleRate;
        }

        public static ushort GetSampleAt(long index)
        {
            if (FBuffer == null)
                return Buffer[index];
            return (FilteredFBuffer ?? FBuffer)[index];
        }

        /// <summary>Fills target with the samples from startIndex on.</summary>
        public static void BufferCopyTo(ushort[] target, long startIndex)
        {
            if (FBuffer == null)
                Array.Copy(Buffer, startIndex, target, 0, target.Length);
            else
                (FilteredFBuffer ?? FBuffer).CopyTo(target, startIndex);
        }

        /// <summary>The same, reading the file in chunks of bufferSize bytes.</summary>
        public static void BufferCopyTo(ushort[] target, long startIndex, int bufferSize)
        {
            if (FBuffer == null)
                Array.Copy(Buffer, startIndex, target, 0, target.Length);
            else
                (FilteredFBuffer ?? FBuffer).CopyTo(target, startIndex, bufferSize);
        }
    }
}
