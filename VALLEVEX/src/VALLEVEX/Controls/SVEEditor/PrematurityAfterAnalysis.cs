/*
 * Turns isolated S beats in the shared Collections.GlobalBeatsList into N when their prematurity
 * lies outside the window set in ProgramData.CurrentSetup, but only while automatic mode is off.
 * ApplyPrematurityProcess runs the checks in a fixed order: beats 0, 1 and 2, then the inner
 * beats, then the last beat. Each check edits the list in place, so an earlier relabel changes
 * which neighbours later checks see as S.
 */
using System;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Controls.SVEEditor
{
    public class PrematurityAfterAnalysis
    {
        /// <summary>
        /// The settings are read before the early returns, and nothing changes when automatic mode
        /// is on or the list is null or empty.
        /// </summary>
        public void ApplyPrematurityProcess()
        {
            var isAutomatic = ProgramData.CurrentSetup.SVEPrematurityAutomatic;

            int minValue = ProgramData.CurrentSetup.SVEPrematurityPercentageFrom;
            int maxValue = ProgramData.CurrentSetup.SVEPrematurityPercentageTo;

            if (isAutomatic)
                return;

            if (Collections.GlobalBeatsList == null)
                return;

            if (Collections.GlobalBeatsList.Count <= 0)
                return;

            // Order matters: if beat 1 becomes N here, the third-beat check no longer sees an S
            // before beat 2 and may relabel it too.
            sve_A_Condition_IsFirstBeat(minValue, maxValue);
            sve_A_Condition_IsSecondBeat(minValue, maxValue);
            sve_A_Condition_IsThirdBeat(minValue, maxValue);
            sve_A_Condition_PreviousAndNextBeatNotAnomaly(minValue, maxValue);
            SVEA_Condition_LasteIsAnomaly(minValue, maxValue);
        }

        /// <summary>
        /// Indexes up to 3 score Maximum_Range. Beyond that, the score is the percentage by which
        /// rr falls below the mean of the previous three rr values, and it is then clamped to the
        /// Minimum_Range..Maximum_Range bounds. Example: previous rr 800, 800, 800 and a current rr
        /// of 600 give 100*(1-0.75)=25. Math.Round rounds halves to even, so 12.5 becomes 12.
        /// </summary>
        public static int CalculatePrematurity(int beatIndex)
        {
            var prematurityValue = ConstantPrematurityRanges.Maximum_Range;

            var predefinedBeats = 3;

            if (beatIndex > predefinedBeats)
            {
                double MeanOfPrevious3Beats = (Collections.GlobalBeatsList[beatIndex - 1].rr + Collections.GlobalBeatsList[beatIndex - 2].rr + Collections.GlobalBeatsList[beatIndex - 3].rr) / 3d;

                prematurityValue = (int)Math.Round(100 * (1 - ((double)Collections.GlobalBeatsList[beatIndex].rr / MeanOfPrevious3Beats)));
            }

            if (prematurityValue < ConstantPrematurityRanges.Minimum_Range)
            {
                prematurityValue = ConstantPrematurityRanges.Minimum_Range;
            }

            if (prematurityValue > ConstantPrematurityRanges.Maximum_Range)
            {
                prematurityValue = ConstantPrematurityRanges.Maximum_Range;
            }

            return prematurityValue;
        }

        private void sve_A_Condition_PreviousAndNextBeatNotAnomaly(int percentageFrom, int percentageTo)
        {
            int prematurityValue;
            var beatsCount = Collections.GlobalBeatsList.Count;

            // Stopping before the last beat keeps index+1 in range. Relabels made earlier in the
            // loop count as non-S previous beats for the indexes after them.
            for (var index = 3; index < beatsCount - 1; index++)
            {
                if (Collections.GlobalBeatsList[index].annotation != Annotation.S)
                    continue;

                if (Collections.GlobalBeatsList[index - 1].annotation == Annotation.S)
                    continue;

                if (Collections.GlobalBeatsList[index + 1].annotation == Annotation.S)
                    continue;

                prematurityValue = CalculatePrematurity(index);
                // The beat keeps S only when the value is at most percentageFrom and at least
                // percentageTo; any other value relabels it to N.
                if (prematurityValue <= percentageFrom && prematurityValue >= percentageTo)
                    continue;

                Collections.GlobalBeatsList[index].annotation = Annotation.N;
            }
        }

        private void SVEA_Condition_LasteIsAnomaly(int percentageFrom, int percentageTo)
        {
            var lastIndex = Collections.GlobalBeatsList.Count - 1;

            if (Collections.GlobalBeatsList[lastIndex].annotation != Annotation.S)
                return;

            if (Collections.GlobalBeatsList[lastIndex - 1].annotation == Annotation.S)
                return;

            var actualPrematurityValue = CalculatePrematurity(lastIndex);
            if (actualPrematurityValue <= percentageFrom && actualPrematurityValue >= percentageTo)
                return;

            Collections.GlobalBeatsList[lastIndex].annotation = Annotation.N;
        }

        private void sve_A_Condition_IsFirstBeat(int percentageFrom, int percentageTo)
        {
            if (Collections.GlobalBeatsList.Count < 1 || Collections.GlobalBeatsList[0].annotation != Annotation.S)
                return;

            if (Collections.GlobalBeatsList.Count >= 2 && Collections.GlobalBeatsList[1].annotation == Annotation.S)
                return;

            // The first beat has no preceding rr values, so it scores Maximum_Range, and the
            // outcome depends only on whether that constant fits the configured window.
            var preMatValue = ConstantPrematurityRanges.Maximum_Range;

            if (preMatValue <= percentageFrom && preMatValue >= percentageTo)
                return;

            Collections.GlobalBeatsList[0].annotation = Annotation.N;
        }

        private void sve_A_Condition_IsSecondBeat(int percentageFrom, int percentageTo)
        {
            if (Collections.GlobalBeatsList.Count < 2 || Collections.GlobalBeatsList[1].annotation != Annotation.S)
                return;

            if (Collections.GlobalBeatsList.Count >= 3 && Collections.GlobalBeatsList[2].annotation == Annotation.S)
                return;

            if (Collections.GlobalBeatsList[0].annotation == Annotation.S)
                return;

            var preMatValue = ConstantPrematurityRanges.Maximum_Range;

            if (preMatValue <= percentageFrom && preMatValue >= percentageTo)
                return;

            Collections.GlobalBeatsList[1].annotation = Annotation.N;
        }

        private void sve_A_Condition_IsThirdBeat(int percentageFrom, int percentageTo)
        {
            if (Collections.GlobalBeatsList.Count < 3 || Collections.GlobalBeatsList[2].annotation != Annotation.S)
                return;

            if (Collections.GlobalBeatsList.Count >= 4 && Collections.GlobalBeatsList[3].annotation == Annotation.S)
                return;

            if (Collections.GlobalBeatsList[1].annotation == Annotation.S)
                return;

            var preMatValue = ConstantPrematurityRanges.Maximum_Range;

            if (preMatValue <= percentageFrom && preMatValue >= percentageTo)
                return;

            Collections.GlobalBeatsList[2].annotation = Annotation.N;
        }
    }
}
