using System;

namespace ECGalgProc.Detection.Data
{
    /// <summary>
    /// The recording a job works on, as VALLEVEX describes it: for an analysis chunk the signal file
    /// and its scale (MainView.xaml.cs), for a filter job the lead layout (MainWindow.Ext.cs); both
    /// give the sampling rate. Each constructor sets what it is given; the other settings keep
    /// their defaults.
    /// </summary>
    [Serializable]
    public class SignalParameters
    {
        public double ADU2mV { get; private set; }
        public long ChannelLength { get; private set; }
        public uint BufferOffset { get; private set; }
        public bool InvData { get; private set; }
        public string SignalFileName { get; private set; }
        public long BufferStartPosition { get; private set; }
        public double Range_mV { get; private set; }
        public uint Resolution { get; private set; }
        public uint[] Pacer { get; private set; }
        public uint SampleRate { get; private set; }
        public int LeadCount { get; private set; }
        public uint ChannelCount { get; private set; }
        public bool[] LeadPresences { get; private set; }
        public DateTime RecordingDate { get; private set; }
        public uint[] LeadOnOffTimestamps { get; private set; }

        public SignalParameters(double adu2mV, uint channelLength, uint bufferOffset, bool invData, string signalFileName, long bufferStartPosition, double range_mV, uint resolution, uint[] pacer, uint sampleRate)
        {
            ADU2mV = adu2mV;
            ChannelLength = channelLength;
            BufferOffset = bufferOffset;
            InvData = invData;
            SignalFileName = signalFileName;
            BufferStartPosition = bufferStartPosition;
            Range_mV = range_mV;
            Resolution = resolution;
            Pacer = pacer;
            SampleRate = sampleRate;
        }

        public SignalParameters(int leadCount, long channelLength, uint channelCount, bool[] leadPresences, DateTime recordingDate, uint[] leadOnOffTimestamps, double range_mV, uint resolution, uint[] pacer, uint sampleRate)
        {
            LeadCount = leadCount;
            ChannelLength = channelLength;
            ChannelCount = channelCount;
            LeadPresences = leadPresences;
            RecordingDate = recordingDate;
            LeadOnOffTimestamps = leadOnOffTimestamps;
            Range_mV = range_mV;
            Resolution = resolution;
            Pacer = pacer;
            SampleRate = sampleRate;
        }
    }
}
