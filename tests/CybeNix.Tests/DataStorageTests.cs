/*
 * Round-trips the storage formats through temporary files: BRW recordings (samples, volt
 * conversion, notes, clusters, file hash, and recordings split into parts), loading channels in
 * chunks from a BRW, the writer's rules on which streams it records, BXR analysis results, and
 * BWCL channel groups. Recordings are written through the TestRecordings helpers, or through
 * BrwFileLevel0 directly in the order InitWriting, WriteRawData, FinishWriting, and are then
 * reopened with IOUtilities.LoadBrwSourceMeaDataFile. The sample values are built so that each
 * value read back shows the frame and channel it came from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.DataSupport;
using CybeNix.Devices;
using Xunit;

namespace CybeNix.Tests
{
    /// <summary>
    /// Reading a BRW builds its notes from the user settings, which the settings tests replace:
    /// run apart from them.
    /// </summary>
    [CollectionDefinition("DataStorage", DisableParallelization = true)]
    public class DataStorageCollection
    {
    }

    [Collection("DataStorage")]
    public class DataStorageTests : IDisposable
    {
        /// <summary>
        /// These are three channels, including the corner (64, 64), and their order is the column
        /// order of every frame that WriteBrw writes.
        /// </summary>
        static readonly ChCoord[] Chs = { new ChCoord(1, 1), new ChCoord(2, 5), new ChCoord(64, 64) };
        /// <summary>
        /// xUnit builds a new instance for each test, and each instance takes a new GUID, so no two
        /// tests write into the same directory.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "cybenix-ds-" + Guid.NewGuid().ToString("N"));

        public DataStorageTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The delete is recursive, so every file a test wrote is removed with the directory.
            Directory.Delete(dir, true);
        }

        static MeaRecInfo NewRecInfo(MeaChip chip)
        {
            // The assertions below read this back as a sampling rate of 10000, the 12-bit range
            // -4125..4125 and the source hash "HASH". Setting the raw stream to Chs makes files
            // written from this info hold three channels.
            MeaRecInfo info = new MeaRecInfo(DataFileFormat.Brw, new[] { "src.brw" }, new[] { "HASH" }, 0, chip,
                10000, 0, 12, -4125, 4125, -1);
            info.SetRawStream(Chs);
            return info;
        }

        /// <summary>
        /// Writes frames (one row of samples per frame, a column per channel of Chs).
        /// </summary>
        static void WriteBrw(string path, MeaRecInfo info, ExpNotes notes, short[][] frames)
        {
            // The frames are flattened one after another, so sample k of frame f lands at index f
            // * channels + k.
            TestRecordings.Write(path, info, notes, frames.SelectMany(f => f).ToArray(), frames.Length);
        }

        static short[][] Frames(int n, int first)
        {
            // Frame i holds i, 1000 + i and 4095 - i, so with first = 0, frame 2 is {2, 1002,
            // 4093}.
            return Enumerable.Range(first, n).Select(i => new short[] { (short)i, (short)(1000 + i), (short)(4095 - i) }).ToArray();
        }

        [Fact]
        public void Brw_WrittenAndReadBack_GivesTheSamplesVoltsNotesAndClusters()
        {
            string path = Path.Combine(dir, "rec.brw");
            Cluster[] clusters = { new Cluster("Left", Color.FromArgb(255, 10, 20, 30)) { Chs = new[] { Chs[0], Chs[1] } } };
            short[][] frames = Frames(5, 0);
            WriteBrw(path, NewRecInfo(new ApsMeaChip(clusters)), TestRecordings.Notes("mouse 3", "baseline", "drug at 2 min"), frames);

            using (ISrcMeaFile file = IOUtilities.LoadBrwSourceMeaDataFile(path))
            {
                MeaRecInfo info = file.GetMeaRecInfo(0);
                Assert.Equal(5, file.GetRecNFrames(0));
                Assert.Equal(2, file.GetNBytesPerChSample(0));
                Assert.Equal(10000d, info.SamplingRate);
                Assert.Equal(Chs, file.GetRecChs(0, StreamType.Raw));
                Assert.Equal(Chs, info.RawRecChs);

                // Digital samples come back flipped on 12 bits; a subset in any order.
                short[][] digital = file.GetRawDigitalData(0, new[] { Chs[2], Chs[0] }, 1, 3);
                // Frames 1..3 (start 1, count 3) of (64, 64) were written as 4094, 4093 and 4092,
                // which flip to 1, 2 and 3. The rows follow the requested channel order, not the
                // order of Chs.
                Assert.Equal(new short[] { 4095 - 4094, 4095 - 4093, 4095 - 4092 }, digital[0]);
                Assert.Equal(new short[] { 4095 - 1, 4095 - 2, 4095 - 3 }, digital[1]);

                // Volts: inverted 12-bit range -4125..4125, so 0 -> 4125 and 2048 -> 0; the
                // recording info gives the same conversion.
                double[][] analog = file.GetRawAnalogData(0, new[] { Chs[1] }, 0, 5);
                // The value 1002 written at frame 2 gives 4125 - 1002 * 8250 / 4096, about 2106.8.
                Assert.Equal(frames.Select(f => 4125 - f[1] * 8250d / 4096).ToArray(), analog[0]);
                // The info's factor and offset apply to the count as it was written, not to the
                // flipped count.
                Assert.Equal(analog[0][2], frames[2][1] * info.GetADCCountsToMV(true) + info.GetMVOffset(true), 9);

                // Reads past the end are clipped to the recorded frames.
                Assert.Equal(2, file.GetRawDigitalData(0, Chs, 3, 10)[0].Length);
                // A channel that was not recorded has index -1.
                Assert.Equal(-1, file.GetChIndex(0, StreamType.Raw, new ChCoord(3, 3)));

                Assert.Equal("mouse 3", file.ExpNotes["Name"]);
                Assert.Equal("baseline", file.ExpNotes["Phase"]);
                Assert.Equal("drug at 2 min", file.ExpNotes["Comments"]);

                Cluster read = Assert.Single(info.MeaChip.Clusters);
                Assert.Equal("Left", read.Name);
                // Colors are compared by their ARGB value, because Color equality also takes into
                // account how the color was created.
                Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), read.Color.ToArgb());
                Assert.Equal(new[] { Chs[0], Chs[1] }, read.Chs);
            }

            // A recording of a single channel (e.g. one exported channel).
            string single = Path.Combine(dir, "single.brw");
            MeaRecInfo one = NewRecInfo(new ApsMeaChip());
            // This replaces the three-channel raw stream set by NewRecInfo with a single channel.
            one.SetRawStream(new[] { Chs[1] });
            WriteBrw(single, one, TestRecordings.Notes("", "", ""), new[] { new short[] { 7 }, new short[] { 2048 } });
            using (ISrcMeaFile file = IOUtilities.LoadBrwSourceMeaDataFile(single))
            {
                // 7 and 2048 flip to 4088 and 2047. In volts, 2048 is 4125 - 2048 * 8250 / 4096 =
                // 0.
                Assert.Equal(new short[] { 4095 - 7, 4095 - 2048 }, file.GetRawDigitalData(0, new[] { Chs[1] }, 0, 2)[0]);
                Assert.Equal(0d, file.GetRawAnalogData(0, new[] { Chs[1] }, 1, 1)[0][0]);
            }
        }

        [Fact]
        public void ChunkLoader_AChannelAddedToTheBufferedOnes_ComesBackOverTheRequestedFrames()
        {
            string path = Path.Combine(dir, "rec.brw");
            TestRecordings.Write(path, Chs, TestRecordings.Noise(4000, Chs.Length));
            using (ISrcMeaFile file = IOUtilities.LoadBrwSourceMeaDataFile(path))
            {
                var loader = new ChunkLoader<short>(new Device(0, file));
                object finished = null;
                // AutoResetEvent clears after each successful wait, so the second WaitOne waits
                // for the second LoadingFinished. finished holds the arguments of the latest
                // event.
                var done = new AutoResetEvent(false);
                loader.LoadingFinished += e => { finished = e; done.Set(); };
                loader.StartLoading(new[] { Chs[0] }, 0, 4000);
                Assert.True(done.WaitOne(10000));
                // The second request adds (2, 5) to the buffered (1, 1) over frames 1000 to 2000.
                // The reference reads 1000 frames starting at 1000, which shows that the end frame
                // is excluded.
                loader.StartLoading(new[] { Chs[0], Chs[1] }, 1000, 2000);
                Assert.True(done.WaitOne(10000));
                // ChannelData is not public on the event arguments, so it is read by reflection as
                // a map from each channel to its samples.
                var data = (Dictionary<ChCoord, short[]>)finished.GetType()
                    .GetProperty("ChannelData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(finished);
                short[][] expected = file.GetRawDigitalData(0, new[] { Chs[0], Chs[1] }, 1000, 1000);
                Assert.Equal(expected[0], data[Chs[0]]);
                Assert.Equal(expected[1], data[Chs[1]]);
            }
        }

        [Fact]
        public void Brw_Level0TakesARecordingOfTheRawStreamOnly()
        {
            MeaRecInfo info = NewRecInfo(new ApsMeaChip());
            info.SetSpikeStream(new[] { Chs[0] }, new SpikeDetSettings.Parameters());
            ExpNotes notes = TestRecordings.Notes("", "", "");
            // With a spike stream set alongside the raw stream, creating the writer throws.
            Assert.Throws<ArgumentException>(() => new BrwFileLevel0(Path.Combine(dir, "both.brw"), info, notes));

            // Recording raw only: the spike stream stays set but is not recorded.
            info.OnRecordingStreamsEnabledState(RecMode.Raw);
            Assert.True(info.IsSetSpikeStream);
            Assert.False(info.IsRecSpikeStream);
            // Only the raw stream is listed for recording, and all of Chs are its channels.
            Assert.Equal(new[] { StreamType.Raw }, info.RecStreamTypes);
            Assert.Equal(Chs, info.AllRecChs);
            WriteBrw(Path.Combine(dir, "raw.brw"), info, notes, Frames(2, 0));
            // A file that cannot be created is an error for the caller.
            Assert.Throws<DirectoryNotFoundException>(() => new BrwFileLevel0(Path.Combine(dir, "none", "raw.brw"), info, notes));

            // In spike-only mode there is no raw stream to record, and the writer refuses this
            // too.
            info.OnRecordingStreamsEnabledState(RecMode.Spk);
            Assert.False(info.IsRecRawStream);
            Assert.Throws<ArgumentException>(() => new BrwFileLevel0(Path.Combine(dir, "spikes.brw"), info, notes));
        }

        [Fact]
        public void Recording_AcquiredFramesMaskedToTheRawChannels_AreReadBackUnderTheirChannels()
        {
            // Frames of two acquired groups: (1,1) (1,2) (1,3) then (2,1) (2,2).
            ChCoord[][] acqChs =
            {
                new[] { new ChCoord(1, 1), new ChCoord(1, 2), new ChCoord(1, 3) },
                new[] { new ChCoord(2, 1), new ChCoord(2, 2) },
            };
            MeaRecInfo info = new MeaRecInfo(0, new ApsMeaChip(), acqChs, null);
            info.OnRecordingSetDestPath(Path.Combine(dir, "live.brw"));
            info.OnRecordingSetDuration(2, TimeUnitMeasures.Seconds);
            AcqSettings settings = new AcqSettings();
            settings.SetSamplingRate(8000);
            info.OnRecordingSetAcqBoardSettings(settings);
            // 2 s at 8000 frames per second is 16000 frames. An acquired frame is 5 channels of 2
            // bytes each, so it is 10 bytes.
            Assert.Equal(16000, info.NRecFrames);
            Assert.Equal(10, info.OnRecordingGetNBytesPerAcqFrame());

            // Raw channels in another order than acquired.
            ChCoord[] raw = { new ChCoord(2, 2), new ChCoord(1, 2), new ChCoord(1, 3) };
            info.SetRawStream(raw);
            MeaAcqMask mask = info.OnRecordingGetAcqMask(raw);
            // (1, 2) maps to 1, which is its place both in the acquired frame and in raw.
            Assert.Equal(1, mask.ChLookup[raw[1]]);

            // Sample value = 10 * frame + position in the acquired frame.
            short[] acquired = Enumerable.Range(0, 3 * 5).Select(i => (short)(10 * (i / 5) + i % 5)).ToArray();
            // Element i belongs to frame i / 5 at position i % 5, so 14 is frame 1, position 4.
            // BlockCopy lays the shorts out as bytes in memory order.
            byte[] data = new byte[acquired.Length * 2];
            Buffer.BlockCopy(acquired, 0, data, 0, data.Length);
            BrwFileLevel0 file = new BrwFileLevel0(info.SourceFilePaths[0], info, TestRecordings.Notes("", "", ""));
            file.InitWriting();
            // Three frames of 10 bytes each are reduced to the raw channels before they are
            // written.
            file.WriteRawData(0, mask.GetMaskedBytes(data, 0, 3), 3);
            file.FinishWriting();

            using (ISrcMeaFile read = IOUtilities.LoadBrwSourceMeaDataFile(info.SourceFilePaths[0]))
            {
                Assert.Equal(8000d, read.GetSamplingRate(0));
                short[][] samples = read.GetRawDigitalData(0, new[] { raw[0], raw[2] }, 0, 3);
                // (2, 2) sits at position 4 of each acquired frame, giving 4, 14 and 24 before the
                // flip. (1, 3) sits at position 2, giving 2, 12 and 22.
                Assert.Equal(new short[] { 4095 - 4, 4095 - 14, 4095 - 24 }, samples[0]);
                Assert.Equal(new short[] { 4095 - 2, 4095 - 12, 4095 - 22 }, samples[1]);
            }
        }

        [Fact]
        public void Brw_HashIdentifiesTheRecordingAndSurvivesSavedNotes()
        {
            string a = Path.Combine(dir, "a.brw"), b = Path.Combine(dir, "b.brw");
            WriteBrw(a, NewRecInfo(new ApsMeaChip()), TestRecordings.Notes("x", "", ""), Frames(4, 0));
            WriteBrw(b, NewRecInfo(new ApsMeaChip()), TestRecordings.Notes("x", "", ""), Frames(4, 7));
            string hash = IOUtilities.GetBrwFileHash(a);
            // The two files differ only in their samples, with frames starting at 0 in one and at
            // 7 in the other, and their hashes differ.
            Assert.NotEqual(hash, IOUtilities.GetBrwFileHash(b));

            using (BrwFileLevel0 file = new BrwFileLevel0(a))
            {
                // The hash stored in the file's recording info equals the one computed from the
                // file itself.
                Assert.Equal(hash, file.GetMeaRecInfo(0).SourceFileHashes[0]);
                file.StoreAdditionalInformation(TestRecordings.Notes("x", "", "edited later"), -1, StreamType.Null);
                file.SaveExperimentNotes();
            }
            // After the edited notes are saved, the hash stays the same.
            Assert.Equal(hash, IOUtilities.GetBrwFileHash(a));
            using (ISrcMeaFile file = IOUtilities.LoadBrwSourceMeaDataFile(a))
                Assert.Equal("edited later", file.ExpNotes["Comments"]);

            // Relinking the info to moved source files needs them to exist.
            MeaRecInfo info = NewRecInfo(new ApsMeaChip());
            // A path to a file that does not exist makes the update fail and leaves IsInfoUpdated
            // false.
            Assert.False(info.UpdateSourceFilePaths(new[] { Path.Combine(dir, "missing.brw") }));
            Assert.False(info.IsInfoUpdated);
            Assert.True(info.UpdateSourceFilePaths(new[] { b }));
            Assert.True(info.IsInfoUpdated);
            Assert.Equal(new[] { b }, info.SourceFilePaths);
        }

        [Fact]
        public void Brw_RecordingSplitInParts_OpensAsOne()
        {
            string part0 = Path.Combine(dir, "exp.part0.brw"), part1 = Path.Combine(dir, "exp.part1.brw");
            WriteBrw(part0, NewRecInfo(new ApsMeaChip()), TestRecordings.Notes("split", "", ""), Frames(4, 0));
            WriteBrw(part1, NewRecInfo(new ApsMeaChip()), TestRecordings.Notes("split", "", ""), Frames(3, 4));
            // Each file is written as part 0 of a set with an empty label; number the second one
            // 1 in its footer (flag, empty label, part number).
            using (FileStream fs = new FileStream(part1, FileMode.Open))
            {
                BinaryReader reader = new BinaryReader(fs);
                // Byte 10 holds the footer offset as a 64-bit integer. Skipping 1 byte of flag and
                // 4 bytes of empty label reaches the part number, which is then overwritten with a
                // 32-bit 1.
                fs.Position = 10;
                long footerOffset = reader.ReadInt64();
                fs.Position = footerOffset + 1 + 4;
                new BinaryWriter(fs).Write(1);
            }

            using (ISrcMeaFile file = IOUtilities.LoadBrwSourceMeaDataFile(part1))
            {
                // Opening the second part finds the whole set in part order, and the frame counts
                // add up to 4 + 3 = 7.
                Assert.Equal(new[] { part0, part1 }, file.DataFilePaths);
                Assert.Equal(7, file.GetRecNFrames(0));
                // One read across the boundary between the parts.
                short[][] digital = file.GetRawDigitalData(0, new[] { Chs[0] }, 2, 4);
                // Channel (1, 1) gives 2 and 3 from part 0, and 4 and 5 from part 1, whose frames
                // start at 4.
                Assert.Equal(new short[] { 4095 - 2, 4095 - 3, 4095 - 4, 4095 - 5 }, digital[0]);
                Assert.Equal("split", file.ExpNotes["Name"]);
            }

            // A copy of a part under another name holds the same part number, which is read once.
            File.Copy(part1, Path.Combine(dir, "exp.part01.brw"));
            // The open runs on a task that is waited for at most 10 s, so an open that never
            // returns fails the assertion instead of blocking the run.
            var opening = System.Threading.Tasks.Task.Run(() => IOUtilities.LoadBrwSourceMeaDataFile(part1));
            Assert.True(opening.Wait(10000));
            using (ISrcMeaFile file = opening.Result)
                Assert.Equal(new[] { part0, part1 }, file.DataFilePaths);
        }

        [Fact]
        public void Bxr_WrittenFromResultsAndReadBack_GivesTheSameEvents()
        {
            string path = Path.Combine(dir, "res.bxr");
            MeaRecInfo info = NewRecInfo(new ApsMeaChip());
            info.DeviceName = "Dev A";
            info.NRecFrames = 50000;
            SpikeDetSettings.Parameters spikeParams = new SpikeDetSettings.Parameters { StdDevFactor = 7.5f };
            info.SetSpikeStream(new[] { Chs[0], Chs[1] }, spikeParams);
            // A stream that another writer stores (an aggregated one) comes first in the list.
            ((List<MeaStream>)typeof(MeaRecInfo).GetField("streams", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(info))
                .Insert(0, new MeaStream(StreamType.Aggregated, new[] { Chs[2] }));

            MeaResults results = new MeaResults();
            // The spike at 49999 lies in the last of the 50000 recorded frames.
            results.SpikeTrains = new Dictionary<ChCoord, Spike[]>
            {
                { Chs[0], new[] { new Spike(10) { Isi = 0 }, new Spike(250) { Isi = 24 } } },
                { Chs[1], new[] { new Spike(49999) { Isi = 0 } } },
            };
            results.BurstTrains = new Dictionary<ChCoord, Burst[]>
            {
                { Chs[0], new[] { new Burst(10, 250, 2, 80.5f) { Ibi = 1.5f, Bp = 0.25f } } },
            };
            results.NetBursts = new[] { new NetBurst(5, 300, 2, new ushort[] { 0, 1 }, new[] { 2, 1 }, 3, 40f) };
            // Only these three analyses are marked as performed, and artifact detection is checked
            // below as not performed.
            results.NewAnalysisResults(new[] { AnalysesType.SpikeDetection, AnalysesType.BurstDetection, AnalysesType.NetBurstDetection });

            new BxrFile(path, results, info).WriteExperimentResults();

            // A second BxrFile reads the file back. DevResults and DevInfo are indexed by device,
            // and device 0 is the only one here.
            BxrFile bxr = new BxrFile(path);
            Assert.True(bxr.CanRead);
            Assert.Equal(ProcessResult.Successful, bxr.ReadExperimentResults());
            MeaResults read = bxr.DevResults[0];
            MeaRecInfo readInfo = bxr.DevInfo[0];

            Assert.True(read.IsAnalysisPerformed(AnalysesType.SpikeDetection));
            Assert.Equal(new long[] { 10, 250 }, read.SpikeTrains[Chs[0]].Select(s => s.Time));
            Assert.Equal(new float[] { 0, 24 }, read.SpikeTrains[Chs[0]].Select(s => s.Isi));
            Assert.Equal(new long[] { 49999 }, read.SpikeTrains[Chs[1]].Select(s => s.Time));
            Burst burst = Assert.Single(read.BurstTrains[Chs[0]]);
            // The burst fields are compared as one array of boxed values, so each must keep its
            // exact type: long, short or float.
            Assert.Equal(new object[] { 10L, 250L, (short)2, 80.5f, 1.5f, 0.25f }, new object[] { burst.Start, burst.End, burst.NoOfSpikes, burst.Amplitude, burst.Ibi, burst.Bp });
            NetBurst netBurst = Assert.Single(read.NetBursts);
            Assert.Equal(new ushort[] { 0, 1 }, netBurst.ChIndexes);
            Assert.Equal(new[] { 2, 1 }, netBurst.NoOfSpikesPerCh);
            Assert.Equal(3, netBurst.TotNoOfSpikes);
            Assert.False(read.IsAnalysisPerformed(AnalysesType.ArtifactDetection));

            Assert.Equal("Dev A", readInfo.DeviceName);
            Assert.Equal(new[] { "HASH" }, readInfo.SourceFileHashes);
            Assert.Equal(50000, readInfo.NRecFrames);
            Assert.Equal(Chs, readInfo.RawRecChs);
            Assert.Equal(new[] { Chs[0], Chs[1] }, readInfo.SpikeRecChs);
            Assert.Equal(7.5f, readInfo.SpikeDetParams.StdDevFactor);
            // 500 ms at 10000 frames per second is 5000 frames, which shows that the sampling rate
            // was stored as well.
            Assert.Equal(5000, readInfo.MsToFrames(500));

            // A file cut short is a failure, not fewer results.
            using (FileStream fs = new FileStream(path, FileMode.Open))
                fs.SetLength(fs.Length - 10);
            Assert.Equal(ProcessResult.UnableToAccomplish, new BxrFile(path).ReadExperimentResults());
        }

        [Fact]
        public void Bwcl_ChannelGroupsWrittenAndReadBack()
        {
            string path = Path.Combine(dir, "groups.bwcl");
            ICluster[] groups =
            {
                new UserCluster("Left", Color.Red, new[] { Chs[0], Chs[1] }, true),
                new UserCluster("Right", Color.Blue, new[] { Chs[2] }, false),
            };
            // The groups are written for a 64 by 64 layout, and reading them needs the same
            // dimensions.
            BwclFile.WriteData(path, 64, 64, groups);

            ICluster[] read = null;
            // The groups come back through the ref argument in written order, with their names,
            // colors, channels and visibility.
            BwclFile.ReadData(path, 64, 64, ref read);
            Assert.Equal(new[] { "Left", "Right" }, read.Select(c => c.Name));
            Assert.Equal(new[] { Color.Red, Color.Blue }, read.Select(c => c.Color));
            Assert.Equal(new[] { Chs[0], Chs[1] }, read[0].Chs);
            Assert.Equal(new[] { true, false }, read.Cast<UserCluster>().Select(c => c.Visible));

            // Lists drawn for another layout are refused.
            ICluster[] other = null;
            Assert.Throws<InvalidDataException>(() => BwclFile.ReadData(path, 32, 32, ref other));
        }
    }
}
