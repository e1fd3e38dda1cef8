/*
 * Publishes acquired data chunks to another process through a named shared memory map. The map is
 * laid out as a serialized header followed by a ring of equal slots, each holding an 8-byte chunk
 * index plus the chunk bytes. Mount builds the header from AcqSettings, creates or opens the map
 * and writes the header. SendData then fills slots in turn under a per-slot named mutex, publishes
 * the written slot's index at offset 4, and reads the reader's index at offset 8 to gauge how full
 * the ring is. Pause and Unmount write -1 at offset 4; Unmount also writes 1 at offset 0 and
 * clears the rest before disposing the map.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using CybeNix.Common;
using CybeNix.Devices;

namespace CybeNix.Acquisition
{
    public class ClosedLoopServer
    {
        /// <summary>
        /// SendData waits at most this long for a slot's mutex. On timeout the chunk is dropped
        /// unwritten and the ring position does not advance.
        /// </summary>
        private const int MUTEX_TIMEOUT = 4; // ms.
        private const int SLEEP_DURATION = 10; //ms
        /// <summary>
        /// While the measured fill level is above 0.75, SendData raises the status event for every
        /// chunk.
        /// </summary>
        private const double BUFFERFULLNESS_THRESHOLD = .75;

        /// <summary>
        /// Describes the current ring. Its SlotSize and BufferCount give every offset used by
        /// SendData, Reinit and Unmount, so it must match the mapped memory.
        /// </summary>
        private SharedHeader m_ConnectionData;
        private AcqSettings m_acqSettings;
        private MemoryMappedFile m_memoryMappedFile;
        private MemoryMappedViewAccessor m_accessor;
        private Status m_closedLoopStatus;
        /// <summary>
        /// Incremented only when the reader state is unchanged and the level is at or below the
        /// threshold; every tenth such chunk still raises the status event.
        /// </summary>
        private int m_statusCounter;
        /// <summary>
        /// Slot that receives the next chunk, kept in the range 0 to BufferCount - 1.
        /// </summary>
        private int m_currentBuffer;
        
        public bool Enabled { get { return m_closedLoopStatus.Enabled; } }
        /// <summary>
        /// Status is a struct, so callers get a copy, and changing that copy does not affect the
        /// server.
        /// </summary>
        public Status ClosedLoopStatus { get { return m_closedLoopStatus; } }

        /// <summary>
        /// Resets the status, and with it the frame and pass counters, on every call. When closed
        /// loop is enabled, it sizes and writes a fresh header, which also sets both ring indexes
        /// to -1; when disabled, it releases any existing map.
        /// </summary>
        public void Mount(AcqSettings acqSettings)
        {
            m_acqSettings = acqSettings;
            m_closedLoopStatus = Status.Empty;
            m_closedLoopStatus.Enabled = acqSettings.EnableClosedLoopMode;
            if (m_closedLoopStatus.Enabled)
            {
                // needed (at least) if you power-off your MEA and then power-on it. Then you don't need to restart Wv->
                m_currentBuffer = 0;
                // The header, and so the map size, is rebuilt on every mount; the map itself is
                // created only when none exists, and an earlier map too small for the new ring is released first.
                if (m_accessor != null && m_accessor.Capacity < SharedHeader.DataOffset + (long)(8 + acqSettings.AcqDataChunkLength) * acqSettings.ClosedLoopNBuffers)
                    Unmount();
                // Must run before the map is created, because the map size comes from the new
                // header's SlotSize and BufferCount.
                FillConnectionData(acqSettings.ClosedLoopNBuffers);
                if (m_memoryMappedFile == null)
                {
                    // The size equals TotalLength. For example, a 1000-byte chunk and 4 buffers
                    // give 17408 + 1008 * 4 = 21440 bytes.
                    m_memoryMappedFile = MemoryMappedFile.CreateOrOpen("CybeNix_closed-loop", SharedHeader.DataOffset + m_ConnectionData.SlotSize * m_ConnectionData.BufferCount, MemoryMappedFileAccess.ReadWrite);
                    m_accessor = m_memoryMappedFile.CreateViewAccessor();
                }
                using (Mutex initComm = new Mutex(false, "CybeNix_initcomm"))
                {
                    // The header is 60 bytes plus 4 per channel tag. It must stay below
                    // DataOffset, which allows at most 4337 tags before the header would reach
                    // slot 0.
                    byte[] refinfo = m_ConnectionData.Serialize();
                    m_accessor.WriteArray(0, refinfo, 0, refinfo.Length);
                }
            }
            else
                Unmount();
        }

        /// <summary>
        /// Does nothing when no map exists. Otherwise it signals the reader, waits briefly, clears
        /// the shared memory and disposes the view and the map.
        /// </summary>
        public void Unmount()
        {
            if (m_memoryMappedFile != null)
            {
                // Overwrites the 4-byte Version field at offset 0 with 1.
                m_accessor.Write(0, 1); // let the reader  know that the server is closing, and that it can exit right away
                int spinDownPeriod = 5; // ms
                // Gives the reader 5 ms to see the closing flag before the memory is cleared.
                Thread.Sleep(spinDownPeriod);
                // Uses the header from the last Mount, so the cleared range matches the map that
                // is being released.
                int length = m_ConnectionData.TotalLength - SharedHeader.HeaderSize;
                #region clean the kernel object
                m_accessor.Write(4, -1); // -1: no buffer written
                byte[] zero = new byte[length];
                // Zeroes from byte 12 to the end of the ring, covering the reader index, the rest
                // of the header and all slots. The flag at offset 0 and the -1 at offset 4 are
                // left intact.
                m_accessor.WriteArray(SharedHeader.HeaderSize, zero, 0, zero.Length);
                m_accessor.Dispose();
                #endregion clean the kernel object;
                m_memoryMappedFile.Dispose();
                m_accessor = null;
                m_memoryMappedFile = null;
                m_closedLoopStatus.AcqMode = AcqMode.Stopped;
            }
        }

        /// <summary>
        /// Does nothing unless Mount enabled closed loop. The data must be no longer than
        /// AcqDataChunkLength so that it fits in the slot after the 8-byte index.
        /// </summary>
        public void SendData(long dataChunkIndex, byte[] data)
        {
            if (m_closedLoopStatus.Enabled) 
            {
                // Each slot has its own named mutex, for example "CybeNix_buff3" for slot 3, which
                // the reader can lock while it reads that slot.
                using (Mutex writeFile = new Mutex(false, "CybeNix_buff" + m_currentBuffer))
                {
                    if (writeFile.WaitOne(MUTEX_TIMEOUT))
                    {
                        // For example, slot 2 with a SlotSize of 1008 starts at 17408 + 2 * 1008 =
                        // 19424.
                        int start = SharedHeader.DataOffset + m_currentBuffer * m_ConnectionData.SlotSize;
                        m_accessor.Write(start, dataChunkIndex);
                        // we add an index at the beginning of each data chunk
                        m_accessor.WriteArray(start + 8, data, 0, data.Length);
                        // Updates the header
                        m_accessor.Write(4, m_currentBuffer);
                        // Also brings the mode back from Paused after Pause.
                        m_closedLoopStatus.AcqMode = AcqMode.Running;
                        // Assumes two bytes per channel per frame. For example, 1000 bytes over 50
                        // channels count as 10 frames.
                        m_closedLoopStatus.AcquiredFramesNo += data.Length / (m_ConnectionData.ChannelCount * 2);
                        // A pass through the ring ends with its last slot.
                        if (m_currentBuffer == m_ConnectionData.BufferCount - 1)
                            m_closedLoopStatus.IterationSoFar++;
                        int readSpot;
                        // The reader process writes its own position at offset 8.
                        m_accessor.Read<int>(8, out readSpot); // readSpot=-1 for no reader.
                        bool isReaderOn = readSpot != -1;
                        // Counts the slots between the reader and the writer as a fraction of the
                        // ring. With 8 slots, reader 2 and writer 5 give (5 - 2 - 1) / 8 = 0.25;
                        // reader 6 and writer 1 give (8 - 5) / 8 = 0.375.
                        double bufferLevel = readSpot <= m_currentBuffer ? (double)(m_currentBuffer - readSpot - 1) / m_ConnectionData.BufferCount : (double)(m_ConnectionData.BufferCount - (readSpot - m_currentBuffer)) / m_ConnectionData.BufferCount;
                        // Because of short-circuit evaluation, the counter is incremented only
                        // when the first two conditions are false.
                        if(isReaderOn != m_closedLoopStatus.IsReaderOn || bufferLevel > BUFFERFULLNESS_THRESHOLD || ++m_statusCounter % 10 == 0)
                        {
                            m_closedLoopStatus.Set(isReaderOn, bufferLevel);
                            OnClosedLoopStatusChanged(new ClosedLoopStatusChangedEventArgs(m_closedLoopStatus));
                        }
                        // Wraps around, so with 8 slots the slot after 7 is 0.
                        m_currentBuffer = (m_currentBuffer + 1) % m_ConnectionData.BufferCount;
                        // The mutex is held until the event handlers return, so a slow handler
                        // keeps the slot locked for that time.
                        writeFile.ReleaseMutex();
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes every slot but leaves the header untouched. Does nothing when no map is mounted.
        /// </summary>
        public void Reinit()	
        {
            byte[] zero;
            if(m_memoryMappedFile!=null)
            {
                zero = new byte[m_ConnectionData.BufferCount * m_ConnectionData.SlotSize];
                m_accessor.WriteArray(SharedHeader.DataOffset, zero, 0, zero.Length);
            }
        }

        /// <summary>
        /// Marks the ring as having no written buffer and raises the status event. The slot
        /// contents and m_currentBuffer are kept, so the next SendData continues at the same slot.
        /// </summary>
        public void Pause()
        {
            if (m_memoryMappedFile != null)
            {
                m_accessor.Write(4, -1);
                m_closedLoopStatus.AcqMode = AcqMode.Paused;
                OnClosedLoopStatusChanged(new ClosedLoopStatusChangedEventArgs(m_closedLoopStatus));
            }
        }

        private void FillConnectionData(int nbuf)
        {
            m_ConnectionData = new SharedHeader();
            m_ConnectionData.Version = 0;
            m_ConnectionData.WriterIndex = -1; // -1 : inital value, no buffer has been written yet.
            m_ConnectionData.ReaderIndex = -1; // -1 : inital value, no buffer has been read yet.
            m_ConnectionData.BufferCount = nbuf;
            // Each slot holds an 8-byte chunk index followed by one data chunk.
            m_ConnectionData.SlotSize = 8 + m_acqSettings.AcqDataChunkLength;
            m_ConnectionData.SamplingRate = m_acqSettings.SamplingRate;
            m_ConnectionData.MVOffset = ApsMeaChipInfo.GetMVOffset();
            m_ConnectionData.AdcCountsToMv = ApsMeaChipInfo.GetADCCountsToMV();
            m_ConnectionData.DataTypeMode = 64;
            m_ConnectionData.DataTypeFlags = 64;
            m_ConnectionData.ChannelCount = m_acqSettings.AcqChsCount;
            ChCoord[] chsSequentiall = m_acqSettings.AcqChsSequentially;
            ApsMeaChip chip = new ApsMeaChip();
            // The tags follow the same sequential channel order as AcqChsSequentially, converted
            // from chip coordinates and cast to int.
            int[] channelTagsSequentiall = chip.ChsToTags(chsSequentiall).Select(t => (int)t).ToArray();
            m_ConnectionData.ChannelTags = channelTagsSequentiall;
        }

        #region event ClosedLoopStatusChanged
        public event EventHandler<ClosedLoopStatusChangedEventArgs> ClosedLoopStatusChanged;

        private void OnClosedLoopStatusChanged(ClosedLoopStatusChangedEventArgs e)
        {
            // Copying the delegate first means a handler that unsubscribes after the null check
            // cannot cause a null call.
            EventHandler<ClosedLoopStatusChangedEventArgs> temp = ClosedLoopStatusChanged;
            if (temp != null)
                temp(this, e);
        }
        #endregion event ClosedLoopStatusChanged

        /// <summary>
        /// Serialize writes the fields in this order, inserting the constant DataOffset at byte 12.
        /// BufferCount then sits at 16, SlotSize at 20, the three doubles at 24, 32 and 40, the
        /// mode, flags and count at 48, 52 and 56, and the tags from 60.
        /// </summary>
        private struct SharedHeader
        {
            /// <summary>
            /// The bytes up to this offset are what SendData, Pause and Unmount update in place:
            /// the version at 0, the writer index at 4 and the reader index at 8.
            /// </summary>
            public const int HeaderSize = 12; // version, writer index and reader index (4 bytes each)
            /// <summary>
            /// Slot 0 begins at this fixed offset, whatever the header length.
            /// </summary>
            public const int DataOffset = 17408;
            public int Version;
            public int WriterIndex;
            public int ReaderIndex;
            public int BufferCount;
            public int SlotSize;
            public double SamplingRate;
            public double MVOffset;
            public double AdcCountsToMv;
            public int DataTypeMode;
            public int DataTypeFlags;
            public int ChannelCount;
            public int[] ChannelTags;

            /// <summary>
            /// Matches the size passed to CreateOrOpen in Mount.
            /// </summary>
            public int TotalLength
            {
                get { return (DataOffset + BufferCount * SlotSize); }
            }

            public byte[] Serialize()
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // BinaryWriter writes each int as four little-endian bytes and each double as
                    // eight.
                    BinaryWriter writer = new BinaryWriter(ms);
                    writer.Write(Version);
                    writer.Write(WriterIndex);
                    writer.Write(ReaderIndex);
                    writer.Write(DataOffset);
                    writer.Write(BufferCount);
                    writer.Write(SlotSize);
                    writer.Write(SamplingRate);
                    writer.Write(MVOffset);
                    writer.Write(AdcCountsToMv);
                    writer.Write(DataTypeMode);
                    writer.Write(DataTypeFlags);
                    writer.Write(ChannelCount);
                    // ChannelTags must be non-null; FillConnectionData always sets it before
                    // Serialize is called.
                    for (int i = 0; i < ChannelTags.Length; i++)
                        writer.Write(ChannelTags[i]);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Running while chunks are written to the ring, Paused after <see cref="Pause"/>.
        /// </summary>
        public enum AcqMode
        {
            Stopped,
            Running,
            Paused
        }

        public struct Status
        {
            public bool Enabled;
            public bool IsReaderOn;
            public double BufferLevel;
            public AcqMode AcqMode;
            /// <summary>
            /// Frames written to the ring since it was mounted.
            /// </summary>
            public long AcquiredFramesNo;
            /// <summary>
            /// Complete passes through the ring since it was mounted.
            /// </summary>
            public int IterationSoFar;

            /// <summary>
            /// Changes only the reader flag and the fill level; the mode and the counters are left
            /// as they are.
            /// </summary>
            public void Set(bool isReaderOn, double bufferLevel)
            {
                IsReaderOn = isReaderOn;
                BufferLevel = bufferLevel;
            }

            /// <summary>
            /// Returns a new value on each read, with every flag false, every number zero and the
            /// mode Stopped.
            /// </summary>
            public static Status Empty
            {
                get
                {
                    Status status;
                    status.Enabled = false;
                    status.IsReaderOn = false;
                    status.BufferLevel = 0;
                    status.AcqMode = ClosedLoopServer.AcqMode.Stopped;
                    status.AcquiredFramesNo = 0;
                    status.IterationSoFar = 0;
                    return status;
                }
            }
        }
    }


    
}
