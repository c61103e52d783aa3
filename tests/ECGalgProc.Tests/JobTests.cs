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
    /// Each test plays 005's part in this process (Mono shares a named map only inside the process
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
            // Two channels of 10 s at 250 Hz; the beats are in channel 1, channel 0 is flat.
            uint[] beats = { 200, 400, 600, 800, 1500, 2200 };
            ushort[] samples = Enumerable.Repeat((ushort)2048, 5000).ToArray();
            foreach (uint beat in beats)
                for (int i = -4; i <= 4; i++)
                    samples[2500 + beat + i] = (ushort)(2848 - 200 * Math.Abs(i));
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
            // 75 bpm, then 21 bpm twice: one bradycardia event (code 10) over beats 4 and 5.
            Assert.Equal(new byte[] { 10 }, result.eventTypeArray);
            Assert.Equal(new uint[] { 4 }, result.eventStartBeatIndexArray);
            Assert.Equal(new uint[] { 5 }, result.eventEndBeatIndexArray);
            File.Delete(file);
        }

        [Fact]
        public void FilterJobFiltersTheChannelFile()
        {
            // Mains-like hum of +-300 on a flat line; the EMG low-pass leaves the line.
            ushort[] samples = Enumerable.Range(0, 1000).Select(i => (ushort)(2048 + (i % 2 == 0 ? 300 : -300))).ToArray();
            string file = WriteSignal(samples);
            var container = new FilterOfflineResultsContainer(new SignalParameters(1, 1000L, 1, new[] { true }, DateTime.Now, new uint[0], 20.0, 12, new uint[0], 0), new FilterParameters(0, 1000, file, true, 0, false, 50), new AnalysisParameters(new bool[1], 0, 999, string.Empty, 50));

            using (var map = MemoryMappedFile.CreateNew(f.ResourceTable.ne(2956) + 3, 1 << 16))
            {
                WriteFramed(map, container.ToByteArray());

                Assert.Equal(ExitCodes.Success, RunHelper(f.ResourceTable.ne(2956), "3"));
            }

            byte[] filtered = File.ReadAllBytes(file);
            Assert.Equal(2000, filtered.Length);
            Assert.All(Enumerable.Range(0, 1000), i => Assert.InRange(BitConverter.ToUInt16(filtered, 2 * i), 2038, 2058));
            File.Delete(file);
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
    }
}
