using System.Collections.Generic;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using Xunit;

// The model is static state of the open recording: the tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALLEVEX.Tests.Data
{
    /// <summary>Opens a made-up recording: 250 Hz, 10 minutes, beats with the given samples and labels.</summary>
    internal static class Recording
    {
        public const int Rate = 250;

        public static void Open(long[] samples, Annotation[] labels = null)
        {
            Collections.ClearAll();
            Nerves.ReCalculateEventsFlag = false;
            FileData.SampleRate = Rate;
            FileData.ChannelLength = Rate * 600L;
            FileData.Channels = 1;
            FileData.IsInitialized = true;
            var beats = new BeatCollection();
            for (int i = 0; i < samples.Length; i++)
                beats.Add(new Beat(samples[i], 0L, labels == null ? Annotation.N : labels[i], 1));
            for (int i = 0; i < beats.Count; i++)
                beats.InitBeat(i);
            Collections.GlobalBeatsList = beats;
            // One analysis template per label, as the analysis makes them.
            var templates = new Dictionary<Annotation, Template>();
            foreach (Beat beat in beats)
            {
                if (!templates.ContainsKey(beat.annotation))
                {
                    templates[beat.annotation] = new Template(beat.annotation, templates.Count, Template.TemplateStatus.Default);
                    Collections.GlobalTemplatesList.Add(templates[beat.annotation]);
                }
                templates[beat.annotation].AddBeat(beat);
            }
        }

        /// <summary>Beats every interval samples from first on.</summary>
        public static long[] Regular(long first, long interval, int count)
        {
            var samples = new long[count];
            for (int i = 0; i < count; i++)
                samples[i] = first + i * interval;
            return samples;
        }

        public static List<long> Samples()
        {
            return Collections.GlobalBeatsList.ConvertAll(b => b.refSample);
        }
    }
}
