using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CybeNix.Common;
using CybeNix.Diagnostic;

namespace CybeNix.Acquisition
{
    /// <summary>
    /// Finds the acquisition boards of the system, mounts them, and looks for a BioCAM on every
    /// mounted board. A board's Id is its index in <see cref="AcqBoardInfo"/>.
    /// </summary>
    public static class BioCamDiscoverer
    {
        #region Fields
        /// <summary>
        /// Milliseconds between two looks for a BioCAM on the mounted boards that have none.
        /// </summary>
        const int DISCOVERY_PERIOD_MS = 2000;

        static readonly object syncRoot = new object();
        static IAcqBoard[] acqBoards = new IAcqBoard[0];
        static AcqBoardInfo[] acqBoardInfo = new AcqBoardInfo[0];
        static IBioCam[] bioCams = new IBioCam[0];
        static bool isActivated;
        static Timer discoveryTimer;
        static int isDiscovering;
        #endregion

        #region Properties
        public static AcqBoardInfo[] AcqBoardInfo { get { return acqBoardInfo; } }

        public static int NAvailableBoards { get { return acqBoardInfo.Length; } }

        public static int NMountedBoards { get { return acqBoardInfo.Count(e => e.IsMounted); } }
        #endregion

        #region Public methods
        /// <summary>
        /// Finds the supported boards and mounts them; later calls do nothing.
        /// </summary>
        public static void Activate()
        {
            lock (syncRoot)
            {
                if (isActivated)
                    return;
                isActivated = true;

                var boards = new List<IAcqBoard>();
                int nLeonardo;
                try
                {
                    nLeonardo = AcqBoardLeonardo.NAvailable();
                }
                catch (DllNotFoundException)
                {
                    // No Leonardo driver on the system
                    nLeonardo = 0;
                }
                for (int i = 0; i < nLeonardo; i++)
                {
                    var board = new AcqBoardLeonardo(i);
                    if (board.IsAvailable(i))
                        boards.Add(board);
                }
                int nGrablink = AcqBoardGrablink.NAvailable();
                for (int i = 0; i < nGrablink; i++)
                {
                    var board = new AcqBoardGrablink(i);
                    if (board.IsAvailable(i))
                        boards.Add(board);
                }

                acqBoards = boards.ToArray();
                acqBoardInfo = acqBoards.Select((e, i) => new AcqBoardInfo { Id = i, Model = e.AcqBoardModel.ToString() }).ToArray();
                bioCams = new IBioCam[acqBoards.Length];
            }

            for (int id = 0; id < acqBoards.Length; id++)
                MountBoard(id);
            if (acqBoards.Length > 0)
                discoveryTimer = new Timer(DiscoverBioCams, null, DISCOVERY_PERIOD_MS, DISCOVERY_PERIOD_MS);
        }

        /// <summary>
        /// Opens the board and looks for a BioCAM on it; false when the board cannot be opened.
        /// </summary>
        public static bool MountBoard(int id)
        {
            IAcqBoard acqBoard;
            lock (syncRoot)
            {
                if (acqBoardInfo[id].IsMounted)
                    return true;
                acqBoard = acqBoards[id];
                if (!acqBoard.TryOpen())
                    return false;
                acqBoardInfo[id].IsMounted = true;
            }
            OnAcqBoardConfigurationChanged(new AcqBoardConfigurationChangeEventArgs(true, acqBoard));
            FindBioCam(id);
            return true;
        }

        /// <summary>
        /// Closes the BioCAM of the board, if any, and then the board.
        /// </summary>
        public static bool UnmountBoard(int id)
        {
            IAcqBoard acqBoard;
            IBioCam bioCam;
            lock (syncRoot)
            {
                if (!acqBoardInfo[id].IsMounted)
                    return true;
                acqBoard = acqBoards[id];
                bioCam = bioCams[id];
                bioCams[id] = null;
                acqBoardInfo[id].HasBioCam = false;
                acqBoardInfo[id].IsMounted = false;
            }
            if (bioCam != null)
            {
                bioCam.BioCAMStatusChanged -= OnBioCamStatusChanged;
                bioCam.Close();
                OnDeviceStatusChanged(new DeviceStatusChangedEventArgs(false, false, bioCam));
            }
            bool closed = true;
            try
            {
                acqBoard.Close();
            }
            catch (AcqBoardException e)
            {
                AppMessagesManager.Instance.AddException(e);
                closed = false;
            }
            OnAcqBoardConfigurationChanged(new AcqBoardConfigurationChangeEventArgs(false, acqBoard));
            return closed;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Tries each BioCAM model at its serial port settings; the first whose hardware version
        /// range holds the version read is initialized.
        /// </summary>
        static void FindBioCam(int id)
        {
            IAcqBoard acqBoard = acqBoards[id];
            IBioCam bioCam = Connect(new BioCam2(), acqBoard) ?? Connect(new BioCamIdea(), acqBoard);
            if (bioCam == null)
                return;
            lock (syncRoot)
            {
                if (!acqBoardInfo[id].IsMounted || bioCams[id] != null)
                {
                    bioCam.Close();
                    return;
                }
                bioCams[id] = bioCam;
                acqBoardInfo[id].HasBioCam = true;
            }
            bioCam.BioCAMStatusChanged += OnBioCamStatusChanged;
            OnDeviceStatusChanged(new DeviceStatusChangedEventArgs(true, true, bioCam));
        }

        static IBioCam Connect<TConst>(BioCamBase<TConst> bioCam, IAcqBoard acqBoard) where TConst : BcConst, new()
        {
            BioCamVersion version;
            if (!BoardVersionReader.TryReadBoardVersion(acqBoard, bioCam.BcSerialPort, out version) || !bioCam.CheckHardwareVersion(version))
                return null;
            try
            {
                if (bioCam.Initialize(acqBoard, version))
                    return bioCam;
            }
            catch (AcqBoardException e)
            {
                AppMessagesManager.Instance.AddException(e);
            }
            bioCam.Close();
            return null;
        }

        /// <summary>
        /// Timer callback: looks for a BioCAM on the mounted boards that have none.
        /// </summary>
        static void DiscoverBioCams(object state)
        {
            if (Interlocked.Exchange(ref isDiscovering, 1) == 1)
                return;
            try
            {
                for (int id = 0; id < acqBoards.Length; id++)
                    if (acqBoardInfo[id].IsMounted && !acqBoardInfo[id].HasBioCam)
                        FindBioCam(id);
            }
            finally
            {
                isDiscovering = 0;
            }
        }

        static void OnBioCamStatusChanged(object sender, BioCamStatusChangedEventArgs e)
        {
            OnDeviceStatusChanged(new DeviceStatusChangedEventArgs(e.Connected, false, (IBioCam)sender));
        }

        static void OnDeviceStatusChanged(DeviceStatusChangedEventArgs e)
        {
            DeviceStatusChanged?.Invoke(typeof(BioCamDiscoverer), e);
        }

        static void OnAcqBoardConfigurationChanged(AcqBoardConfigurationChangeEventArgs e)
        {
            AcqBoardConfigurationChanged?.Invoke(typeof(BioCamDiscoverer), e);
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when a BioCAM is found, connects or disconnects.
        /// </summary>
        public static event EventHandler<DeviceStatusChangedEventArgs> DeviceStatusChanged;

        /// <summary>
        /// Occurs when a board is mounted or unmounted.
        /// </summary>
        public static event EventHandler<AcqBoardConfigurationChangeEventArgs> AcqBoardConfigurationChanged;

        public class DeviceStatusChangedEventArgs : EventArgs
        {
            public readonly bool IsBioCamConnected;
            /// <summary>
            /// True when the BioCAM has just been found, false when a known one connects again
            /// or disconnects.
            /// </summary>
            public readonly bool IsBioCamNew;
            public readonly IBioCam BioCam;

            public DeviceStatusChangedEventArgs(bool isBioCamConnected, bool isBioCamNew, IBioCam bioCam)
            {
                IsBioCamConnected = isBioCamConnected;
                IsBioCamNew = isBioCamNew;
                BioCam = bioCam;
            }
        }

        public class AcqBoardConfigurationChangeEventArgs : EventArgs
        {
            public readonly bool IsMounted;
            public readonly IAcqBoard AcqBoard;

            public AcqBoardConfigurationChangeEventArgs(bool isMounted, IAcqBoard acqBoard)
            {
                IsMounted = isMounted;
                AcqBoard = acqBoard;
            }
        }
        #endregion
    }
}
