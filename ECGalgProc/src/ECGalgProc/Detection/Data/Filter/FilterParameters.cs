/*
 * Holds the settings for filtering one channel of a signal file: the channel index and length, the
 * file name, the emg and blf flags, the noise setting and the mains frequency.
 */
using System;

namespace ECGalgProc.Detection.Data.Filter
{
    /// <summary>
    /// Klasa serializowalna.
    /// </summary>
    [Serializable]
    public class FilterParameters
    {
        internal bool emg;
        internal int noise;
        internal bool blf;
        internal double mainsFrequency;
        internal int channel;
        internal int channelLength;
        /// <summary>
        /// The constructor always replaces this empty-string default with its argument, which may
        /// be null.
        /// </summary>
        internal string signalFileName = string.Empty;

        public FilterParameters(int channel, int channelLength, string signalFileName, bool emg, int noise, bool blf, double mainsFrequency)
        {
            this.emg = emg;
            this.noise = noise;
            this.blf = blf;
            this.mainsFrequency = mainsFrequency;
            this.channel = channel;
            this.channelLength = channelLength;
            this.signalFileName = signalFileName;
        }
    }
}
