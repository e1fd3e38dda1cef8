using System;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.Devices;

namespace CybeNix.Tests
{
    /// <summary>
    /// Level-0 recordings written by the tests with the program's own BrwFileLevel0.
    /// </summary>
    static class TestRecordings
    {
        /// <summary>
        /// Notes holding exactly Name, Phase and Comments (the three the BRW footer reads back),
        /// whatever fields the user settings name.
        /// </summary>
        public static ExpNotes Notes(string name, string phase, string comments)
        {
            ExpNotes notes = new ExpNotes();
            while (notes.Count > 0)
                notes.Remove(notes[0].Item1);
            notes.Add("Name", name);
            notes.Add("Phase", phase);
            notes.Add("Comments", comments);
            return notes;
        }

        /// <summary>
        /// Writes the samples, frame after frame with one sample per recorded channel.
        /// </summary>
        public static void Write(string path, MeaRecInfo info, ExpNotes notes, short[] samples, int nFrames)
        {
            using (BrwFileLevel0 file = new BrwFileLevel0(path, info, notes))
            {
                file.InitWriting();
                byte[] data = new byte[samples.Length * 2];
                Buffer.BlockCopy(samples, 0, data, 0, data.Length);
                file.WriteRawData(0, data, nFrames);
                file.FinishWriting();
            }
        }

        /// <summary>
        /// A 10 kHz, 12-bit recording of the channels on the 64x64 chip.
        /// </summary>
        public static void Write(string path, ChCoord[] chs, short[] samples)
        {
            MeaRecInfo info = new MeaRecInfo(DataFileFormat.Brw, new[] { path }, new[] { "" }, 0, new ApsMeaChip(), 10000, 0, 12, -4125, 4125, -1);
            info.SetRawStream(chs);
            Write(path, info, Notes("", "", ""), samples, samples.Length / chs.Length);
        }

        /// <summary>
        /// Noise of ±20 counts around mid-range, the same on every run.
        /// </summary>
        public static short[] Noise(int nFrames, int nChs)
        {
            Random random = new Random(1);
            short[] samples = new short[nFrames * nChs];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (short)(2048 + random.Next(-20, 21));
            return samples;
        }
    }
}
