/*
 * Holds one analysis run's settings: which channels to analyze, the first sample, how many samples
 * to take, a parameter string and the mains frequency. The constructor passes each argument
 * through the private setters with no checks, so nulls and any numbers are kept as given. Being
 * marked Serializable lets runtime serialization write these private fields.
 */
using System;
using System.Runtime.CompilerServices;

namespace ECGalgProc.Detection.Data.Analysis
{
    /// <summary>
    /// All setters are private: the constructor sets these settings once, and code outside this
    /// class can read them but cannot assign them.
    /// </summary>
    [Serializable]
    public class AnalysisParameters
    {
        /// <summary>
        /// The getter returns this array itself, so callers can change its elements even though the
        /// setter is private.
        /// </summary>
        private bool[] analysisSelectedChannels;
        /// <summary>
        /// Being uint, the start sample and the sample count cannot be negative; nothing here
        /// checks them against each other or against a signal length.
        /// </summary>
        private uint startAnalysisSample;
        private uint samplesToAnalyze;
        private string analysisParametersString;
        private double mainsFrequency;

        /// <summary>
        /// The channel array is stored by reference, not copied, so later changes the caller makes
        /// to that array show through AnalysisSelectedChannels.
        /// </summary>
        public AnalysisParameters(bool[] analysisSelectedChannels, uint startAnalysisSample, uint samplesToAnalyze, string analysisParametersString, double mainsFrequency)
        {
            AnalysisSelectedChannels = analysisSelectedChannels;
            StartAnalysisSample = startAnalysisSample;
            SamplesToAnalyze = samplesToAnalyze;
            AnalysisParametersString = analysisParametersString;
            MainsFrequency = mainsFrequency;
        }

        public bool[] AnalysisSelectedChannels
        {
            // Each accessor is marked NoInlining, so the JIT keeps it as a separate call rather
            // than folding it into callers.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return analysisSelectedChannels; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { analysisSelectedChannels = value; }
        }

        public uint StartAnalysisSample
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return startAnalysisSample; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { startAnalysisSample = value; }
        }

        public uint SamplesToAnalyze
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return samplesToAnalyze; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { samplesToAnalyze = value; }
        }

        public string AnalysisParametersString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return analysisParametersString; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { analysisParametersString = value; }
        }

        public double MainsFrequency
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mainsFrequency; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { mainsFrequency = value; }
        }
    }
}
