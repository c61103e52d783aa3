using System;
using System.IO;
using System.Linq;
using ECGalgProc.Detection.Data;
using ECGalgProc.Detection.Data.Analysis;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Detection;
using VALLEVEX.IO;
using Xunit;

namespace VALLEVEX.Tests.Detection
{
    /// <summary>The in-process ECGalg (the stand-in libECGalg.so) on a recording the test writes.</summary>
    public class ALGTests
    {
        const int Rate = 250;

        // One channel of 20 s; beats every 200 samples (75 bpm), then two 700 samples apart (21 bpm).
        static readonly int[] BeatSamples = { 200, 400, 600, 800, 1000, 1700, 2400 };

        static string OpenRecording()
        {
            ushort[] samples = Enumerable.Repeat((ushort)2048, 20 * Rate).ToArray();
            foreach (int beat in BeatSamples)
                for (int i = -4; i <= 4; i++)
                    samples[beat + i] = (ushort)(2848 - 200 * Math.Abs(i));
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, samples.SelectMany(BitConverter.GetBytes).ToArray());

            Collections.ClearAll();
            FileData.SampleRate = Rate;
            FileData.ChannelLength = samples.Length;
            FileData.Channels = 1;
            FileData.Range_mV = 20;
            FileData.FBuffer = new FileBuffer(file);
            FileData.IsInitialized = true;
            return file;
        }

        /// <summary>The helper's answer for the recording: its beats, all N, of one template.</summary>
        static AnalyseOfflineResultsContainer Results()
        {
            var results = new AnalyseOfflineResultsContainer(new SignalParameters(0.005, (uint)FileData.ChannelLength, 0, false, string.Empty, 0, 20.0, 12, new uint[0], Rate), null);
            int count = BeatSamples.Length;
            results.refSampleArray = BeatSamples;
            results.annotationArray = Enumerable.Repeat((byte)Annotation.N, count).ToArray();
            results.templateIDArray = new uint[count];
            results.hShiftInTemlateArray = new int[count];
            results.vShiftInTemplateArray = new double[count];
            results.stArray = new double[count];
            results.qtArray = new int[count];
            return results;
        }

        /// <summary>The analysis as the program runs it: the helper's results taken in, then the events calculated and kept.</summary>
        static void Analyse()
        {
            Collections.UpdateCollectionsFromObject(Results());
            ALG.INIT_ALG(new[] { true }, 0, (uint)FileData.ChannelLength - 1, 50);
            ALG.CalculateEvents(true, string.Empty);
        }

        [Fact]
        public void AnalysisResultsAndCalculatedEventsFillTheCollections()
        {
            string file = OpenRecording();

            Analyse();
            Collections.InitializeEventCollections();

            Assert.Equal(BeatSamples.Select(s => (long)s), Collections.GlobalBeatsList.Select(b => b.refSample));
            Assert.Equal(700, Collections.GlobalBeatsList[6].rr);
            Template template = Assert.Single(Collections.GlobalTemplatesList);
            Assert.Equal(Annotation.N, template.TemplateAnnotation);
            Assert.Equal(BeatSamples.Length, template.BeatsNumber);
            // The two slow beats: one bradycardia event from beat 5 to beat 6.
            EventObj bradycardia = Assert.Single(Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.Bradycardia));
            Assert.Equal(1700, bradycardia.startSample);
            Assert.Equal(2400, bradycardia.endSample);
            Assert.Equal(EventSources.Analysis, bradycardia.eventSource);
            Assert.Equal(1, Collections.GlobalKeptEventCollectionList.Values.Sum(c => c.Count));

            FileData.FBuffer.Dispose();
            File.Delete(file);
        }

        [Fact]
        public void AnalysisTemplatesAreListedWhenTheAnalysisIsAnnounced()
        {
            string file = OpenRecording();
            AnalyseOfflineResultsContainer results = Results();
            results.templateIDArray = new uint[] { 0, 0, 0, 0, 0, 1, 1 };
            results.annotationArray[5] = results.annotationArray[6] = (byte)Annotation.V;
            string[] listed = null;
            EventHandler templatesViewer = (s, e) => listed = Collections.GlobalTemplatesList.Select(t => t.TemplateId + ":" + t.TemplateAnnotation + ":" + t.BeatsNumber).ToArray();
            Nerves.FileAnalyzed += templatesViewer;

            // The end of an analysis: OnDoWork takes the results, OnWorkerCompleted announces them.
            Collections.UpdateCollectionsFromObject(results);
            Nerves.FileAnalyzedTrigger(true);
            Nerves.FileAnalyzed -= templatesViewer;

            Assert.Equal(new[] { "0:N:5", "1:V:2" }, listed);
            FileData.FBuffer.Dispose();
            File.Delete(file);
        }

        [Fact]
        public void EditedBeatsMakeTheEventsStaleAndTheNextRecalculationShowsTheirEvents()
        {
            string file = OpenRecording();
            Analyse();
            Nerves.ReCalculateEventsFlag = false;

            // One beat deleted: the slow run is then the last beat alone.
            Collections.DeleteBeatsInRange(1700, 1700, false, false);
            Assert.True(Nerves.ReCalculateEventsFlag);
            // The Events tab's recalculation (EventViewer.ReloadEvents).
            ALG.CalculateEvents(false, string.Empty);
            Collections.InitializeEventCollections();

            EventObj bradycardia = Assert.Single(Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.Bradycardia));
            Assert.Equal(2400, bradycardia.startSample);
            FileData.FBuffer.Dispose();
            File.Delete(file);
        }

        [Fact]
        public void RecalculatedEventsKeepTheUsersPrintMarkAndDeletion()
        {
            string file = OpenRecording();
            Analyse();
            Collections.InitializeEventCollections();
            Func<EventCollection> bradycardias = () => Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.Bradycardia);

            // Marked for the report, then found again by the Events tab's recalculation.
            bradycardias()[0].print = true;
            Nerves.KeepEvents();
            ALG.CalculateEvents(false, string.Empty);
            Collections.InitializeEventCollections();
            Assert.True(Assert.Single(bradycardias()).print);

            // A bradycardia the user added over it and deleted again does not hide it.
            Collections.DeleteEvents(new[] { new EventObj(1500, 3000, false, string.Empty, EventType.Bradycardia, EventSources.User) }.ToList(), false, false);
            ALG.CalculateEvents(false, string.Empty);
            Collections.InitializeEventCollections();
            Assert.Single(bradycardias());

            // Deleted by the user: the report's recalculation does not bring it back.
            Collections.DeleteEvents(bradycardias().ToList(), false, false);
            ALG.CalculateEvents(true, string.Empty);
            Collections.InitializeEventCollections();
            Assert.Empty(bradycardias());
            FileData.FBuffer.Dispose();
            File.Delete(file);
        }

        [Fact]
        public void MarkedEventWhoseRunGrowsAfterABeatEditIsCountedOnce()
        {
            string file = OpenRecording();
            Analyse();
            Collections.InitializeEventCollections();
            Func<EventCollection> bradycardias = () => Collections.GlobalEventCollectionList.Find(c => c.eventType == EventType.Bradycardia);

            // Marked in the Events tab (ApplyMarkAction): the event is the user's.
            EventObj marked = bradycardias()[0];
            marked.print = true;
            marked.eventSource = EventSources.Editor;
            Nerves.KeepEvents();
            // A beat added on the strip at 1350: the slow run now starts there.
            Collections.GlobalBeatsList.AddBeat(new Beat(1350, 0L, Annotation.N, 1));
            Nerves.BeatDeletedTrigger();
            ALG.CalculateEvents(false, string.Empty);
            Collections.InitializeEventCollections();

            Assert.Same(marked, Assert.Single(bradycardias()));
            FileData.FBuffer.Dispose();
            File.Delete(file);
        }

        [Fact]
        public void AnnotationReadGivesThePacerSpikesSamples()
        {
            // One code byte per sample; the load passes the channel's length.
            byte[] codes = new byte[1000];
            codes[120] = 1;
            codes[873] = 7;
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, codes);

            Assert.Equal(new uint[] { 120, 873 }, ALG.ReadAnnotation(file, codes.Length));

            File.Delete(file);
            Exception error = Assert.ThrowsAny<Exception>(() => ALG.ReadAnnotation(file, codes.Length));
            Assert.Equal("ECGalg_ECG_READ_FAILURE", error.Message);
        }
    }
}
