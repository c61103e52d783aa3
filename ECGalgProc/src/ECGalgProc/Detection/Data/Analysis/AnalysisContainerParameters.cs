/*
 * Carries the settings one analysis chunk needs. The selected channels, the parameter string and
 * the mains frequency are taken from the shared AnalysisParameters, and the chunk's own start and
 * end sample are added to them.
 */
using System;

namespace ECGalgProc.Detection.Data.Analysis
{
    /// <summary>
    /// Klasa serializowalna.
    /// </summary>
    [Serializable]
    public class AnalysisContainerParameters
    {
        public bool[] ContainerAnalysisSelectedChannels { get; private set; }
        public uint ContainerAnalysysStartSample { get; private set; }
        public uint ContainerAnalysysEndSample { get; private set; }

        public uint ContainerAnalysysNoisyRegionStartSample { get; private set; }
        public uint ContainerAnalysysNoisyRegionEndSample { get; private set; }
        
        public string AnalysysParametersString { get; private set; }

        public double MainsFrequency { get; private set; }
        
        public AnalysisContainerParameters(AnalysisParameters analysysParameters, uint containerStartSample, uint containerAnalysysEndSample)
        {
            ContainerAnalysisSelectedChannels = analysysParameters.AnalysisSelectedChannels;
            AnalysysParametersString = analysysParameters.AnalysisParametersString;
            MainsFrequency = analysysParameters.MainsFrequency;
            ContainerAnalysysStartSample = containerStartSample;
            // The caller sets the end sample. In AnalyseOfflineResultsCollection every chunk
            // except the last ends one sample rate's worth of samples before the next chunk
            // starts.
            ContainerAnalysysEndSample = containerAnalysysEndSample;
        }
    }
}
