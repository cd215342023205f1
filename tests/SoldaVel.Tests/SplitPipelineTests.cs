/*
 * Exercises SplitFileDispatcher directly, with no window involved. Each instance creates a
 * uniquely named temporary folder and deletes it recursively on Dispose. MakeFile writes seeded
 * random bytes to source.bin in that folder. StartSplit loads the dispatcher's Settings and starts
 * it, and WaitForEnd polls its progress until the run ends. Tests in this assembly run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Configuration;
using ProgressReporting;
using SplitFileDispatch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoldaVel.Tests
{
    public class SplitPipelineTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "soldavel-" + Guid.NewGuid());

        public SplitPipelineTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        internal string MakeFile(int size)
        {
            string path = Path.Combine(folder, "source.bin");
            byte[] bytes = new byte[size];
            // The fixed seed makes the file content the same on every run.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        private static SplitFileDispatcher StartSplit(string path, long partSize, long firstPartSize, long partCount)
        {
            // Passes the file's real length; the other overload lets a test declare a size that
            // does not match the file.
            return StartSplit(path, new FileInfo(path).Length, partSize, firstPartSize, partCount);
        }

        private static SplitFileDispatcher StartSplit(string path, long fileSize, long partSize, long firstPartSize, long partCount)
        {
            SplitFileDispatcher dispatcher = new SplitFileDispatcher();
            dispatcher.Settings[Settings2.SettingKeys.FileSizeKey] = fileSize;
            dispatcher.Settings[Settings2.SettingKeys.SourcePathKey] = path;
            dispatcher.Settings[Settings2.SettingKeys.PartSizeKey] = partSize;
            dispatcher.Settings[Settings2.SettingKeys.FirstPartSizeKey] = firstPartSize;
            dispatcher.Settings[Settings2.SettingKeys.ExpectedCountKey] = partCount;
            dispatcher.Start();
            return dispatcher;
        }

        private static DispatcherProgress WaitForEnd(SplitFileDispatcher dispatcher)
        {
            // At 50 ms per try, this waits at most about 30 seconds before throwing.
            for (int i = 0; i < 600; i++)
            {
                DispatcherProgress progress = (DispatcherProgress)dispatcher.ProgressInfo;
                // The run counts as over once StopTime is no earlier than StartTime.
                if (progress.StopTime >= progress.StartTime)
                    return progress;
                Thread.Sleep(50);
            }
            throw new TimeoutException("the split did not end");
        }

        private string[] Parts()
        {
            // Ordinal sorting puts the parts in name order, so their bytes can be joined in
            // sequence.
            return Directory.GetFiles(folder, "source.bin.seg*").OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void SplitWritesPartsThatJoinToTheSourceAndTheManifestAfterTheLast()
        {
            // 10485763 bytes in 3145728-byte parts gives three full parts and a 1048579-byte
            // remainder, so four parts in all.
            string path = MakeFile(10 * 1024 * 1024 + 3);
            DispatcherProgress progress = WaitForEnd(StartSplit(path, 3 * 1024 * 1024, 0, 4));

            string[] parts = Parts();
            Assert.Equal(new long[] { 3145728, 3145728, 3145728, 1048579 }, parts.Select(part => new FileInfo(part).Length));
            Assert.Equal(File.ReadAllBytes(path), parts.SelectMany(File.ReadAllBytes));
            string manifest = path + Memory.ProcessMemory.DecodeString(7708);
            Assert.Contains("source.bin", File.ReadAllText(manifest));
            // The manifest must be written no earlier than the last part.
            Assert.True(File.GetLastWriteTimeUtc(manifest) >= File.GetLastWriteTimeUtc(parts[3]));
            Assert.Equal(100, progress.Percent());
            // LastBytes is expected to end equal to the part count.
            Assert.Equal(4, progress.LastBytes);
        }

        [Fact]
        public void FirstPartTakesItsOwnSize()
        {
            string path = MakeFile(5 * 1024 * 1024);
            // A 1 MiB first part followed by two 2 MiB parts covers exactly the 5 MiB file.
            WaitForEnd(StartSplit(path, 2 * 1024 * 1024, 1024 * 1024, 3));

            Assert.Equal(new long[] { 1048576, 2097152, 2097152 }, Parts().Select(part => new FileInfo(part).Length));
        }

        [Fact]
        public void StopEndsTheRunAndDeleteLeavesNoParts()
        {
            string path = MakeFile(64 * 1024 * 1024);
            SplitFileDispatcher dispatcher = StartSplit(path, 1024 * 1024, 0, 64);
            // Waiting until two parts exist makes Stop land partway through a 64-part run.
            while (Parts().Length < 2)
                Thread.Sleep(1);

            dispatcher.Stop();
            dispatcher.DeleteOutputFiles();
            Thread.Sleep(300);

            Assert.Empty(Parts());
            // A LastBytes below 64 shows the run stopped before writing every part.
            Assert.True(((DispatcherProgress)dispatcher.ProgressInfo).LastBytes < 64);
        }

        [Fact]
        public void ACopyThatFailsStillEndsTheRun()
        {
            // The source file does not exist. It declares 2048 bytes in 1024-byte parts, so two
            // parts are expected.
            DispatcherProgress progress = WaitForEnd(StartSplit(Path.Combine(folder, "missing.bin"), 2048, 1024, 0, 2));

            Assert.Equal(2, progress.LastBytes);
            Assert.Empty(Directory.GetFiles(folder, "*.seg*"));
        }

        [Fact]
        public void ASourceShorterThanItsPartsStillEndsTheRun()
        {
            string path = MakeFile(1000);
            DispatcherProgress progress = WaitForEnd(StartSplit(path, 3000, 1024, 0, 3));

            Assert.Equal(3, progress.LastBytes);
            // The first part receives all 1000 real bytes, and the other two are created empty.
            Assert.Equal(new long[] { 1000, 0, 0 }, Parts().Select(part => new FileInfo(part).Length));
        }

        [Fact]
        public void ProgressFiguresTruncateAndCountKilobytesPerSecond()
        {
            DispatcherProgress progress = new DispatcherProgress();
            progress.TotalBytes = 1000;
            progress.SetBaseBytes(300);
            progress.CurrentState().BytesDone = 50;
            // (300 base + 50 done) / 1000 total gives 35 percent.
            Assert.Equal(35, progress.Percent());

            progress.SetBaseBytes(2097152);
            progress.CurrentState().Init();
            progress.Elapsed = TimeSpan.FromMilliseconds(2000);
            // 2097152 bytes over 2 seconds is 1048576 bytes per second, which is 1024 at 1024
            // bytes per kilobyte.
            Assert.Equal(1024, progress.TransferRate());
        }
    }
}
