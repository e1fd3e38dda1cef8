using System.Collections.Generic;
using System.Linq;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.Devices;

namespace CybeNix.DataStorage
{
    /// <summary>
    /// The members of a recording being acquired that take the acquisition board settings.
    /// </summary>
    public partial class MeaRecInfo
    {
        private AcqSettings acqBoardSettings;

        /// <summary>
        /// Describes a recording about to be acquired: the chip's conversion, the sampling rate of
        /// the settings (the chip's full frame rate while there are none) and the channels
        /// acquired in each frame. The destination and duration are set afterwards.
        /// </summary>
        public MeaRecInfo(int deviceNumber, MeaChip meaChip, ChCoord[][] acqChs, AcqSettings acqBoardSettings)
            : this(DataFileFormat.Brw, new string[0], new string[0], deviceNumber, meaChip,
                acqBoardSettings != null ? acqBoardSettings.SamplingRate : meaChip.DefaultFullFrameSamplingRate,
                0, meaChip.BitDepth, meaChip.MinVolt, meaChip.MaxVolt, meaChip.InvertedSignal)
        {
            this.acqChs = acqChs;
            this.acqBoardSettings = acqBoardSettings;
        }

        /// <summary>
        /// Takes the settings and their sampling rate, keeping the recording duration.
        /// </summary>
        public void OnRecordingSetAcqBoardSettings(AcqSettings acqSettings)
        {
            double durationSec = RecDurationSec;
            acqBoardSettings = acqSettings;
            samplingRate = acqSettings.SamplingRate;
            nRecFrames = (long)System.Math.Round(durationSec * samplingRate);
        }

        public AcqSettings OnRecordingGetACqBoardSettings()
        {
            return acqBoardSettings;
        }

        /// <summary>
        /// The mask taking the given channels, in the given order, out of the acquired frames:
        /// runs of channels that follow each other in the frame make one section.
        /// </summary>
        public MeaAcqMask OnRecordingGetAcqMask(ChCoord[] chs)
        {
            ChCoord[] frameChs = acqChs.SelectMany(e => e).ToArray();
            Dictionary<ChCoord, int> framePositions = new Dictionary<ChCoord, int>();
            for (int i = 0; i < frameChs.Length; i++)
                framePositions[frameChs[i]] = i;

            int nBytesSample = meaChip.NBytesPerSample;
            List<MeaAcqMask.MaskSection> sections = new List<MeaAcqMask.MaskSection>();
            Dictionary<ChCoord, int> chLookup = new Dictionary<ChCoord, int>();
            for (int i = 0; i < chs.Length; i++)
            {
                int offset = framePositions[chs[i]] * nBytesSample;
                chLookup[chs[i]] = i;
                MeaAcqMask.MaskSection last = sections.LastOrDefault();
                if (sections.Count > 0 && last.StartBytesOffset + last.LengthBytes == offset)
                    sections[sections.Count - 1] = new MeaAcqMask.MaskSection { StartBytesOffset = last.StartBytesOffset, LengthBytes = last.LengthBytes + nBytesSample };
                else
                    sections.Add(new MeaAcqMask.MaskSection { StartBytesOffset = offset, LengthBytes = nBytesSample });
            }

            return new MeaAcqMask
            {
                NoMaskNeeded = chs.SequenceEqual(frameChs),
                NBytesAcqFrame = frameChs.Length * nBytesSample,
                MaskSections = sections.ToArray(),
                ChLookup = chLookup
            };
        }
    }
}
