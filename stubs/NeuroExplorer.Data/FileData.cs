// Stand-in for the NeuroExplorer.Data library, which no registry serves: only the members CybeNix
// calls, written from the public description of the .nex file format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NeuroExplorer.Data
{
    /// <summary>
    /// The contents of a .nex file: a 544-byte file header, one 208-byte header per variable, then
    /// each variable's data (int32 time stamps, and for waveforms the int16 values).
    /// </summary>
    public class FileData
    {
        private const int nexMagicNumber = 827868494; // "NEX1"
        private const int eventType = 1;
        private const int waveformType = 3;
        private const int fileHeaderSize = 544;
        private const int varHeaderSize = 208;

        /// <summary>The file format version (100 to 106).</summary>
        public int Version { get; set; }

        public string Comment { get; set; }

        /// <summary>Time stamp ticks per second.</summary>
        public double TimestampFrequency { get; set; }

        /// <summary>Beginning of the data, in ticks.</summary>
        public int Beg { get; set; }

        /// <summary>End of the data, in ticks.</summary>
        public int End { get; set; }

        public List<Event> EventVariables { get; set; }

        public List<Waveform> WaveformVariables { get; set; }

        /// <summary>Writes the file, events first, then waveforms.</summary>
        public void WriteDataToFile(string fileName)
        {
            List<Event> variables = new List<Event>();
            if (EventVariables != null)
                variables.AddRange(EventVariables);
            if (WaveformVariables != null)
                variables.AddRange(WaveformVariables);

            using (BinaryWriter writer = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.Write)))
            {
                writer.Write(nexMagicNumber);
                writer.Write(Version);
                WriteText(writer, Comment, 256);
                writer.Write(TimestampFrequency);
                writer.Write(Beg);
                writer.Write(End);
                writer.Write(variables.Count);
                writer.Write(0);                // next file header
                writer.Write(new byte[256]);    // padding

                long dataOffset = fileHeaderSize + (long)varHeaderSize * variables.Count;
                foreach (Event variable in variables)
                {
                    Waveform waveform = variable as Waveform;
                    int count = variable.Timestamps.Count;
                    writer.Write(waveform == null ? eventType : waveformType);
                    writer.Write(Version);
                    WriteText(writer, variable.Name, 64);
                    writer.Write((int)dataOffset);
                    writer.Write(count);
                    writer.Write(0);            // wire number
                    writer.Write(0);            // unit number
                    writer.Write(0);            // gain
                    writer.Write(0);            // filter
                    writer.Write(0.0);          // x position
                    writer.Write(0.0);          // y position
                    writer.Write(waveform == null ? 0.0 : waveform.WFrequency);
                    writer.Write(waveform == null ? 0.0 : waveform.ADtoMV);
                    writer.Write(waveform == null ? 0 : waveform.NPointsWave);
                    writer.Write(0);            // number of markers
                    writer.Write(0);            // marker length
                    writer.Write(waveform == null ? 0.0 : waveform.MVOfffset);
                    writer.Write(0.0);          // pre-threshold time
                    writer.Write(new byte[52]); // padding
                    dataOffset += 4L * count;
                    if (waveform != null)
                        dataOffset += 2L * waveform.Values.Count;
                }
                if (dataOffset > int.MaxValue)
                    throw new InvalidOperationException("The data is too large for a .nex file.");

                foreach (Event variable in variables)
                {
                    foreach (int ts in variable.Timestamps)
                        writer.Write(ts);
                    Waveform waveform = variable as Waveform;
                    if (waveform != null)
                        foreach (short value in waveform.Values)
                            writer.Write(value);
                }
            }
        }

        /// <summary>Writes the text as ASCII in a zero-padded field of the given length, cut to leave a final zero.</summary>
        private static void WriteText(BinaryWriter writer, string text, int length)
        {
            byte[] field = new byte[length];
            byte[] bytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
            Array.Copy(bytes, field, Math.Min(bytes.Length, length - 1));
            writer.Write(field);
        }
    }
}
