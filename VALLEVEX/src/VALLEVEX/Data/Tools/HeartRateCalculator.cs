/*
 * Turns the shared beat list (GlobalBeatsList) into heart rates and picks out single beats.
 * GetHrForSampleRange maps a sample window to two beat indices with a shared comparer and passes
 * them to GetHrForBeatRange, which averages the sample spacing between those beats. The three
 * GetRefSample methods scan the half-open index range [startIndex, endIndex). Each returns the
 * reference sample of the beat whose RR is longest, shortest or closest to a target.
 */
using System;
using VALLEVEX.Data.Static;
using static VALLEVEX.Data.Static.Collections;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Tools
{
    public static class HeartRateCalculator
    {
        /// <summary>
        /// One comparer instance is reused by every IndexOf call instead of being created per call.
        /// </summary>
        private static BeatStartComparer _globalBeatComparer  = new BeatStartComparer();

        public static double GetHrForSampleRange(long startSmp, long rangeInSmp)
        {
            int startIndex, endIndex;
            startIndex = GlobalBeatsList.IndexOf(startSmp, _globalBeatComparer);
            // The matched start index moves one beat forward unless it is already the last beat,
            // so the index never goes past the end of the list.
            if (startIndex != GlobalBeatsList.Count - 1)
            {
                startIndex++;
            }
            endIndex = GlobalBeatsList.IndexOf(startSmp + rangeInSmp, _globalBeatComparer);
            return GetHrForBeatRange(startIndex, endIndex);
        }

        public static double GetHrForBeatRange(int startIndex, int endIndex)
        {
            // This counts intervals, not beats: indices 10 and 14 give 4.
            int beatCount = endIndex - startIndex;
            // An end index at or before the start gives no interval, so the rate is 0.
            if (beatCount < 1)
            {
                return 0;
            }
            long samplesRangeForBeatRange = GlobalBeatsList[endIndex].refSample - GlobalBeatsList[startIndex].refSample;
            // Reference samples that do not increase from start to end would give a zero or
            // negative span, so 0 is returned and a trace line is written.
            if (samplesRangeForBeatRange <= 0)
            {
                System.Diagnostics.Trace.WriteLine("Index: " + endIndex + "endIndex is: ");
                return 0;
            }
            // Example: a 2000-sample span over 4 intervals is 500 samples per beat. At a 250 Hz
            // sample rate, 60 / 500 * 250 = 30 bpm, rounded to a whole number.
            return Math.Round(60.0 / ((double)samplesRangeForBeatRange / beatCount) * FileData.SampleRate);
        }

        internal static long GetRefSampleOfLongestRr(int startIndex, int endIndex)
        {
            int beatCount;
            double previousBeatRr, currentBeatRr;
            int lastNonZeroRrInfoIndex;
            beatCount = endIndex - startIndex;
            // With no interval in range, the start beat's reference sample is returned.
            if (beatCount < 1)
            {
                return GlobalBeatsList[startIndex].refSample;
            }
            // The running maximum starts at the lowest double, so the first beat in range replaces
            // it.
            previousBeatRr = double.MinValue;
            long lastRefSample = GlobalBeatsList[startIndex].refSample;
            for (lastNonZeroRrInfoIndex = startIndex; lastNonZeroRrInfoIndex < startIndex + beatCount; lastNonZeroRrInfoIndex++)
            {
                currentBeatRr = GlobalBeatsList[lastNonZeroRrInfoIndex].rr;
                // The strict comparison keeps the earliest beat when several share the longest RR.
                // The beat at endIndex itself is never examined.
                if (previousBeatRr < currentBeatRr)
                {
                    previousBeatRr = currentBeatRr;
                    lastRefSample = GlobalBeatsList[lastNonZeroRrInfoIndex].refSample;
                }
            }
            return lastRefSample;
        }

        internal static long GetRefSampleOfShortestRr(int startIndex, int endIndex)
        {
            int beatCount;
            double previousBeatRr, currentBeatRr;
            int lastNonZeroRrInfoIndex;
            beatCount = endIndex - startIndex;
            if (beatCount < 1)
            {
                return GlobalBeatsList[startIndex].refSample;
            }
            // The running minimum starts at the largest double. The strict comparison keeps the
            // earliest beat on ties.
            previousBeatRr = double.MaxValue;
            long lastRefSample = GlobalBeatsList[startIndex].refSample;
            for (lastNonZeroRrInfoIndex = startIndex; lastNonZeroRrInfoIndex < startIndex + beatCount; lastNonZeroRrInfoIndex++)
            {
                currentBeatRr = GlobalBeatsList[lastNonZeroRrInfoIndex].rr;
                if (previousBeatRr > currentBeatRr)
                {
                    previousBeatRr = currentBeatRr;
                    lastRefSample = GlobalBeatsList[lastNonZeroRrInfoIndex].refSample;
                }
            }
            return lastRefSample;
        }

        internal static long GetRefSampleClosestToRr(int startIndex, int endIndex, long targetRrInMs, int maxRrInMs)
        {
            int beatCount;
            long timeDifference;
            int lastNonZeroRrInfoIndex;
            beatCount = endIndex - startIndex;
            if (beatCount < 1)
            {
                return GlobalBeatsList[startIndex].refSample;
            }
            timeDifference = long.MaxValue;
            long lastRefSample = GlobalBeatsList[startIndex].refSample;
            for (lastNonZeroRrInfoIndex = startIndex; lastNonZeroRrInfoIndex < startIndex + beatCount; lastNonZeroRrInfoIndex++)
            {
                // Each beat's RR in ms is capped at maxRrInMs before its distance to the target is
                // measured. With target 800 and cap 1500, a 2000 ms beat scores 700 and a 900 ms
                // beat scores 100, so the 900 ms beat wins.
                long currentTimeDifference = Math.Abs(targetRrInMs - Math.Min(GlobalBeatsList[lastNonZeroRrInfoIndex].rrINmS, (long)maxRrInMs));
                // The strict comparison keeps the earliest beat when two are equally close.
                if (timeDifference > currentTimeDifference)
                {
                    timeDifference = currentTimeDifference;
                    lastRefSample = GlobalBeatsList[lastNonZeroRrInfoIndex].refSample;
                }
            }
            return lastRefSample;
        }
    }
}
