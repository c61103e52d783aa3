/*
 * Splits one offline analysis range into a list of per-chunk result containers, and later folds
 * them back into one. The constructor stores the signal and analysis parameters. It then builds
 * the chunks from the sample rate, the number of selected channels and the range length, giving
 * each chunk its own AnalyseOfflineResultsContainer with a start and end sample. After processing,
 * GetFinalResultsContainer merges every later container into the first and returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ECGalgProc.Detection.Data.Analysis
{
    [Serializable]
    public class AnalyseOfflineResultsCollection : List<AnalyseOfflineResultsContainer>
    {
        private readonly uint splittingNoisyRegionDurationInSamples;
        //Samples which constitute a whole day.
        private uint oneDayInSamples;
        private SignalParameters signalParameters;
        private AnalysisParameters analysisParameters;

        public AnalyseOfflineResultsCollection(SignalParameters signalParameters, AnalysisParameters analysisParameters, uint forcedChunksNumber)
        {
            this.signalParameters = signalParameters;
            this.analysisParameters = analysisParameters;
            // One second of signal is left out at each split between chunks.
            splittingNoisyRegionDurationInSamples = signalParameters.SampleRate;
            // This must run after the fields above are set, because InitializeContainers reads
            // signalParameters, analysisParameters and the noisy-region length.
            InitializeContainers(forcedChunksNumber);
        }

        private void InitializeContainers(uint forcedChunksNumber)
        {
            uint durationToAnalyzInSamples = analysisParameters.SamplesToAnalyze;
            uint startAnalysisSample = default(uint);
            uint portionEndSample = default(uint);
            uint analysisChunksNumber = default(uint);
            uint oneDayInSamples = 86400 * signalParameters.SampleRate;
            double numberOfActiveChannels = analysisParameters.AnalysisSelectedChannels.Count(ch => ch);
            // These factors depend only on the count of selected channels, which is treated as at
            // least 3 here. With 3 channels: 3*3-4=5, then 20/5=4, so 1.04*5=5.2 days may be
            // analysed as a single container. More channels shrink this limit; with 4 channels it
            // is 3.64 days.
            double multiplyingFactorToCalculateFinalChunkDuration = 1.04 * (1 + 20 / (3 * Math.Max(numberOfActiveChannels, 3) - 4));
            // With 3 or fewer channels a chunk spans about 3 days. Each extra channel takes 0.4
            // day off, down to 1 day from 8 channels on.
            double multiplyingFactorToCalculateChunkDuration = 3 - 0.4 * Math.Min(Math.Max(numberOfActiveChannels - 3, 0), 5);
            double multiplyingFactorToCalculateChunksNumber = Math.Max(2 - multiplyingFactorToCalculateChunkDuration, multiplyingFactorToCalculateChunkDuration / 3);

            if (forcedChunksNumber == 0 && durationToAnalyzInSamples <= multiplyingFactorToCalculateFinalChunkDuration*oneDayInSamples)
            {
                Add(new AnalyseOfflineResultsContainer(signalParameters, new AnalysisContainerParameters(analysisParameters, analysisParameters.StartAnalysisSample, analysisParameters.StartAnalysisSample + analysisParameters.SamplesToAnalyze)));
                return;
            }

            if (forcedChunksNumber > 0)
            {
                analysisChunksNumber = forcedChunksNumber;
            }
            else
            {
                // Example with 3 channels and 7 days: the chunks factor is max(-1, 1)=1, so there
                // are ceil((7-1)/3)=2 chunks of 3.5 days each.
                analysisChunksNumber = (uint)Math.Ceiling((durationToAnalyzInSamples - multiplyingFactorToCalculateChunksNumber * oneDayInSamples) / (multiplyingFactorToCalculateChunkDuration * oneDayInSamples));
            }

            // This is integer division. The remainder goes into the last chunk, which always runs
            // to the end of the whole range.
            uint chunkSamplesToAnalyzeInSamples = durationToAnalyzInSamples / analysisChunksNumber;

            for (int i = 0; i < analysisChunksNumber-1; i++)
            {
                startAnalysisSample = analysisParameters.StartAnalysisSample + (uint)i * chunkSamplesToAnalyzeInSamples;
                portionEndSample = startAnalysisSample + chunkSamplesToAnalyzeInSamples - splittingNoisyRegionDurationInSamples;

                Add(new AnalyseOfflineResultsContainer(signalParameters, new AnalysisContainerParameters(analysisParameters, startAnalysisSample, portionEndSample)));
            }

            startAnalysisSample = analysisParameters.StartAnalysisSample + (analysisChunksNumber - 1) * chunkSamplesToAnalyzeInSamples;
            portionEndSample = analysisParameters.StartAnalysisSample + analysisParameters.SamplesToAnalyze;

            Add(new AnalyseOfflineResultsContainer(signalParameters, new AnalysisContainerParameters(analysisParameters, startAnalysisSample, portionEndSample)));
        }

        public AnalyseOfflineResultsContainer GetFinalResultsContainer()
        {
            // Containers are merged in list order, and the first container is changed in place.
            // That same container is returned as the combined result. An empty list throws.
            if (this.Count > 0)
            {
                for (int i = 1; i < this.Count; i++)
                {
                    this[0].MergeWith(this[i]);
                }

                return this[0];
            }

            throw new Exception(f.ResourceTable.ne(74));
        }
    }
}
