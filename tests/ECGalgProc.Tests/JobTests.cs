using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using ECGalgProc;
using ECGalgProc.Detection.Data;
using ECGalgProc.Detection.Data.Analysis;
using ECGalgProc.Detection.Data.Filter;
using ECGalgProc.Job;
using Xunit;

namespace ECGalgProc.Tests
{
    /// <summary>
    /// Each test plays VALLEVEX's part in this process (Mono shares a named map only inside the process
    /// that made it): it makes the job's map, runs the helper's own entry with the mode and job id,
    /// and reads what the job left.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// On a thread of its own, as a started helper would be: Program names its thread, which
        /// a thread allows only once.
        /// </summary>
        static int RunHelper(params string[] args)
        {
            int exitCode = -1;
            var helper = new Thread(() => exitCode = AppDomain.CurrentDomain.ExecuteAssembly(typeof(AnalyseOfflineJob).Assembly.Location, args));
            helper.Start();
            helper.Join();
            // Program also leaves its answer in Environment.ExitCode, which would end the test host.
            Environment.ExitCode = 0;
            return exitCode;
        }

        static string WriteSignal(ushort[] samples)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, samples.SelectMany(BitConverter.GetBytes).ToArray());
            return file;
        }

        static void WriteFramed(MemoryMappedFile map, byte[] data)
        {
            using (var writer = new BinaryWriter(map.CreateViewStream()))
            {
                writer.Write(data.Length);
                writer.Write(data);
            }
        }

        [Fact]
        public void AnalysisJobFindsTheBeatsOfTheSignal()
        {
            // Two channels of 10 s at 250 Hz; the beats are in channel 1, channel 0 is flat. Each
            // beat rises above the threshold 1 sample before its peak, and its T wave peaks 60 after.
            uint[] beats = { 200, 400, 600, 800, 1500, 2200 };
            ushort[] samples = Enumerable.Repeat((ushort)2048, 5000).ToArray();
            foreach (uint beat in beats)
                for (int i = -4; i <= 4; i++)
                {
                    samples[2500 + beat + i] = (ushort)(2848 - 200 * Math.Abs(i));
                    samples[2560 + beat + i] = (ushort)(2248 - 20 * Math.Abs(i));
                }
            string file = WriteSignal(samples);
            var collection = new AnalyseOfflineResultsCollection(new SignalParameters(0.005, 2500, 0, false, file, 0, 20.0, 12, new uint[0], 250), new AnalysisParameters(new[] { false, true }, 100, 2400, string.Empty, 50), 0);
            AnalyseOfflineResultsContainer result;

            using (var progress = MemoryMappedFile.CreateNew("analysis_progress", 8))
            using (var map = MemoryMappedFile.CreateNew(Resources2.StringTable.ubw(133308) + 5, 1 << 20))
            {
                WriteFramed(map, collection[0].ToByteArray());

                Assert.Equal(ExitCodes.Success, RunHelper(f.ResourceTable.ne(2946), "5"));

                using (var reader = new BinaryReader(map.CreateViewStream()))
                    result = AnalyseOfflineResultsContainer.FromByteArray(reader.ReadBytes(reader.ReadInt32()));
                using (var view = progress.CreateViewAccessor())
                    Assert.Equal(100, view.ReadByte(5));
            }

            Assert.Equal(beats.Select(beat => (int)beat), result.refSampleArray);
            Assert.Equal(beats.Select(beat => 61), result.qtArray);
            // 75 bpm, then 21 bpm twice: one bradycardia event (code 10) over beats 4 and 5.
            Assert.Equal(new byte[] { 10 }, result.eventTypeArray);
            Assert.Equal(new uint[] { 4 }, result.eventStartBeatIndexArray);
            Assert.Equal(new uint[] { 5 }, result.eventEndBeatIndexArray);
            File.Delete(file);
        }

        /// <summary>A filter job on one channel file of the samples, as VALLEVEX hands it over; gives the samples it leaves.</summary>
        static ushort[] RunFilterJob(ushort[] samples, uint sampleRate, bool emg, int noise)
        {
            string file = WriteSignal(samples);
            var container = new FilterOfflineResultsContainer(new SignalParameters(1, samples.Length, 1, new[] { true }, DateTime.Now, new uint[0], 20.0, 12, new uint[0], sampleRate), new FilterParameters(0, samples.Length, file, emg, noise, false, noise), new AnalysisParameters(new bool[1], 0, (uint)samples.Length - 1, string.Empty, noise));

            using (var map = MemoryMappedFile.CreateNew(f.ResourceTable.ne(2956) + 3, 1 << 16))
            {
                WriteFramed(map, container.ToByteArray());

                Assert.Equal(ExitCodes.Success, RunHelper(f.ResourceTable.ne(2956), "3"));
            }

            byte[] filtered = File.ReadAllBytes(file);
            File.Delete(file);
            return Enumerable.Range(0, filtered.Length / 2).Select(i => BitConverter.ToUInt16(filtered, 2 * i)).ToArray();
        }

        [Fact]
        public void FilterJobFiltersTheChannelFile()
        {
            // Hum of +-300 at half the sampling rate on a flat line; the EMG low-pass leaves the line.
            // At 100 Hz the 50 Hz mains band is out of reach, so the job skips it and still succeeds.
            ushort[] filtered = RunFilterJob(Enumerable.Range(0, 1000).Select(i => (ushort)(2048 + (i % 2 == 0 ? 300 : -300))).ToArray(), 100, true, 50);

            Assert.Equal(1000, filtered.Length);
            Assert.All(filtered, sample => Assert.InRange(sample, 2038, 2058));
        }

        [Fact]
        public void MainsFilterTakesTheMainsOutOf4096Samples()
        {
            // 50 Hz mains of +-300 at 250 Hz on a slow wave; the mains filter, placed by the sampling
            // rate, leaves the wave (checked beyond half the filter's 501 taps from the ends).
            Func<int, double> wave = i => 2048 + 200 * Math.Sin(2 * Math.PI * i / 250);
            ushort[] filtered = RunFilterJob(Enumerable.Range(0, 4096).Select(i => (ushort)Math.Round(wave(i) + 300 * Math.Sin(2 * Math.PI * 50 * i / 250))).ToArray(), 250, false, 50);

            Assert.Equal(4096, filtered.Length);
            Assert.All(Enumerable.Range(250, 4096 - 500), i => Assert.InRange(filtered[i], wave(i) - 5, wave(i) + 5));
        }

        // "2946" is the analysis mode ne(2946) as the stand-in table gives it.
        [Theory]
        [InlineData("")]
        [InlineData("2946")]
        [InlineData("2946 one")]
        [InlineData("-zz 1")]
        public void UsageErrorsAnswerUnrecognizedCommand(string args)
        {
            Assert.Equal(ExitCodes.UnrecognizedCommand, RunHelper(args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        [Fact]
        public void JobWithoutItsMapAnswersNothingSucceeded()
        {
            Assert.Equal(ExitCodes.NothingSucceeded, RunHelper(f.ResourceTable.ne(2946), "404"));
        }

        [Fact]
        public void AFirstChunkWithoutBeatsMergesWithTheNext()
        {
            // Two forced chunks of a 10 s channel; the first found no beats, the second one beat of template 1.
            var collection = new AnalyseOfflineResultsCollection(new SignalParameters(0.005, 2500, 0, false, "signal.dat", 0, 20.0, 12, new uint[0], 250), new AnalysisParameters(new[] { true }, 0, 2500, string.Empty, 50), 2);
            collection[1].refSampleArray = new[] { 1500 };
            collection[1].templateIDArray = new uint[] { 1 };

            AnalyseOfflineResultsContainer result = collection.GetFinalResultsContainer();

            Assert.Equal(new[] { 1500 }, result.refSampleArray);
            Assert.Equal(new uint[] { 1 }, result.templateIDArray);
        }

        [Fact]
        public void SignalCopyToInChunksFillsATargetShorterThanAChunk()
        {
            string file = WriteSignal(Enumerable.Range(0, 10).Select(i => (ushort)(100 + i)).ToArray());
            ushort[] target = new ushort[4];

            using (var signal = new Signal(file))
                signal.CopyTo(target, 2, 4096);

            Assert.Equal(new ushort[] { 102, 103, 104, 105 }, target);
            File.Delete(file);
        }
    }
}
