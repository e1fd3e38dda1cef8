/*
 * Coordinates a camera acquisition session as a static controller. It keeps the camera, device
 * buffer, file manager and signal analyzer in static fields. It builds a pipeline of scheduler
 * workers and five threads that move each data chunk from the camera into the buffer, the file,
 * spike analysis and the display. Initialize attaches the discoverer events and
 * InitializeAcquisition supplies the control and device. SetAcqSettings then creates the storage
 * and analysis objects and builds the pipeline, which Play, RecOn, Run and Load then drive. Every
 * status change is made through ChangeAcqStatus, which raises the status events, and pipelineBuilt
 * guards each teardown and rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using CybeNix.GUI.Forms;
using CybeNix.Common;
using CybeNix.DataStorage;
using CybeNix.DataProcessing;
using CybeNix.DataProcessing.Scheduling;
using CybeNix.Configurations;
using CybeNix.GUI;
using CybeNix.GUI.UserControls;

namespace CybeNix.Acquisition {
	/// <summary>
	/// All state is static, so the process holds one acquisition controller, and every caller
	/// shares the same camera, pipeline and status.
	/// </summary>
	public static class AcqController {
		// Instances
		static IBioCam bioCam;
		static RecRepControl recRepControl;
		static Device meaDevice;
		static MeaRecInfo meaRecInfo;
		static AcqSettingsOnline acqSettingsOnline;
		static SignalAnalyzer signalAnalyzer;
		static FileManager fileManager;
		static AcqStatus acqStatus;

		// Private fields
		static bool pipelineBuilt = false;
		/// <summary>
		/// Streams chosen by the last RecOn call. OnStoreStarting adds them to the status, and
		/// OnStoreFinishedStoring checks whether they include spikes.
		/// </summary>
		static RecMode recMode;
		/// <summary>
		/// Set by Run when it launches the last protocol phase. OnStoreFinishedStoring reads it to
		/// report the protocol's completion, then clears it.
		/// </summary>
		static bool sucessfullyCompleted = false;

		// Multithreading -- Data flow
		static CancellationTokenSource cancelTokenSource;
		/// <summary>
		/// Built around bioCam.SWorker in PreparePipeline, handed to the camera in Play, and
		/// disposed in UnbufferResources.
		/// </summary>
		static Scheduler scheduler;
		/// <summary>
		/// Created once per pipeline build with the cancellation token and the camera's chunk
		/// length; the buffer and the file manager are its targets.
		/// </summary>
		static DataTransferProtocol<byte> protocol;
		static Thread fillBufferThr;
		static Thread framesConversionThr;
		static Thread saveFrameThr;
		static Thread signalAnalyzeThr;
		static Thread guiRefreshThr;
		/// <summary>
		/// Created per Run call. It is signalled by OnStoreFinishedStoring and by Stop, so the
		/// protocol loop waits until each phase has finished storing.
		/// </summary>
		static AutoResetEvent readyStateNotification;
		/// <summary>
		/// -1 means no buffered load is pending. Load sets it, and Load_AcquisitionProgressChanged
		/// resets it once the target is reached.
		/// </summary>
		static int nFramesToBuffer = -1;

		// Public properties
		public static IBioCam BioCam { get { return bioCam; } }
		public static RecRepControl RecRepControl { get { return recRepControl; } }
		public static Device MeaDevice { get { return meaDevice; } }
		public static SignalAnalyzer SignalAnalyzer { get { return signalAnalyzer; } }
		public static FileManager FileManager { get { return fileManager; } }
		public static AcqStatus AcqStatus { get { return acqStatus; } }
		public static bool IsClosedLoopMounted { get { return bioCam != null && bioCam.ClosedLoopStatus.Enabled; } }
		public static Scheduler Scheduler { get { return scheduler; } }
		public static int NFramesPerCycle { get { return bioCam == null ? 0 : bioCam.DataChunkNFrames; } }
		/// <summary>
		/// Chunk duration in milliseconds. For example, 4096 frames per chunk at 20000 Hz gives
		/// 4096 / 20000 × 1000 = 204.8 ms.
		/// </summary>
		public static double MsPerCycle {
			get {
				if (bioCam == null)
					return 0;
				// A chunk size of -1 is passed through as -1 rather than turned into a negative
				// duration.
				if (bioCam.DataChunkNFrames != -1)
					return bioCam.DataChunkNFrames / meaRecInfo.SamplingRate * 1000;
				else
					return -1;
			}
		}
		public static int ChNFramesMaxCapacity { get { return chNFramesMaxCapacity; } }
		/// <summary>
		/// Buffer length in milliseconds. At 20000 Hz a capacity of 100000 frames gives 5000 ms.
		/// </summary>
		public static double ChMsMaxCapacity { get {
				return chNFramesMaxCapacity / meaRecInfo.SamplingRate * 1000;
				
			}
		}
		/// <summary>
		/// Reports the pending frame target only while status is PlayRawBufferMode; in any other
		/// state it reports -1.
		/// </summary>
		public static long NFramesToBuffer { get { return acqStatus == AcqStatus.PlayRawBufferMode ? nFramesToBuffer : -1; } }
		public static bool CanPerformSignalnalysis { get { return signalAnalyzer != null && signalAnalyzer.CanPerformSignalAnalysis(); } }


		public static int SpikeDetMaxRemainderOnCycle { get; set; }
		public static bool CanOverwriteRecFile { get; set; } = false;

		/// <summary>
		/// Absolute frame index where the current chunk begins, computed as filled cycles times
		/// frames per chunk. For example, 10 cycles × 1024 frames gives 10240, and the end position
		/// is 11264. Both positions are -1 when not acquiring.
		/// </summary>
		public static long MeaStreamChunkStartPosition {
			get {
				if (!acqStatus.IsAcquiring())
					return -1;
				return meaDevice.BufferFillingCycleCount * NFramesPerCycle;
			}
		}
		public static long MeaStreamChunkEndPosition { get {
				if (!acqStatus.IsAcquiring())
					return -1;
				return MeaStreamChunkStartPosition + NFramesPerCycle;
			}
		}

		// Events
		public static event EventHandler<EventArgs> AcqStarted;
		public static event EventHandler<EventArgs> RecordingStarted;
		public static event EventHandler<EventArgs> AcqStopped;
		public class RecordingCompletedEventArgs : EventArgs {
			public readonly bool Successfull;
			public readonly string Error;
			public readonly bool IsProtocol;

			public RecordingCompletedEventArgs() {
				Successfull = true;
			}
			public RecordingCompletedEventArgs(string error) {
				Successfull = false;
				Error = error;
			}
			/// <summary>
			/// Copies only success and error from the storage result, so IsProtocol stays false;
			/// the four-argument constructor is used for protocol runs.
			/// </summary>
			public RecordingCompletedEventArgs(FileManager.FinishedStoringEventArgs e) {
				this.Successfull = e.Successfull;
				this.Error = e.Error;
			}
			public RecordingCompletedEventArgs(bool successfull, string error, bool isProtocol) {
				this.Successfull = successfull;
				this.Error = error;
				this.IsProtocol = isProtocol;
			}
		}
		public static event EventHandler<RecordingCompletedEventArgs> RecordingCompleted;
		public class AcqStatusChangedEventArgs : EventArgs {
			public readonly AcqStatus AcqStatus;

			public AcqStatusChangedEventArgs(AcqStatus acqStatus) {
				this.AcqStatus = acqStatus;
			}
		}
		public static event EventHandler<AcqStatusChangedEventArgs> AcqStatusChanged;
		public static event EventHandler<ProgressChangedEventArgs> UpdatingSettings;
		public static event EventHandler<LongProgressChangedEventArgs> AcquisitionProgressChanged;

		/// <summary>
		/// AcqController initialization.
		/// </summary>
		public static void Initialize() {
			// Terminate detaches these same two handlers. OnDeviceStatusChanged reattaches them
			// after it calls Terminate(false).
			BioCamDiscoverer.DeviceStatusChanged += OnDeviceStatusChanged;
			BioCamDiscoverer.AcqBoardConfigurationChanged += OnAcqBoardConfigurationChanged;
			BioCamDiscoverer.Activate();
		}
		/// <summary>
		/// Initializes acquisition on the acquisition controller. This must be called before any other method.
		/// </summary>
		/// <param name="recRepControl"></param>
		/// <param name="meaDevice"></param>
		public static void InitializeAcquisition(RecRepControl recRepControl, Device meaDevice) {
			// Both references must be set before SetAcqSettings, because SetAcqSettings and
			// PreparePipeline dereference the device and the control.
			AcqController.recRepControl	= recRepControl;
			AcqController.meaDevice		= meaDevice;

			CanOverwriteRecFile = false;
			// Resets status to Stop, and adds NoBioCam when the discoverer has not yet supplied a
			// camera.
			ChangeAcqStatus(AcqStatus.Stop.AddIf(AcqStatus.NoBioCam, bioCam == null));
		}
		/// <summary>
		/// Applyes the settings encoded in a given MeaRecInfo to acquisition.
		/// Changes cannot be applied during an ongoing acquisition.
		/// </summary>
		/// <param name="meaRecInfo"></param>
		/// <exception cref="System.InvalidOperationException">if attempted during an ongoing acquisition</exception>
		public static void SetAcqSettings(MeaRecInfo meaRecInfo) {
			if (acqStatus.IsAcquiring())
				throw new InvalidOperationException("Settings cannot be changed during an ongoing acquisition.");

			AcqController.meaRecInfo = meaRecInfo;
			// Needs a camera already set by OnDeviceStatusChanged.
			bioCam.SetAcqSettings(meaRecInfo.OnRecordingGetACqBoardSettings());
			meaDevice.Reinitialize(meaRecInfo);
			// A new FileManager and SignalAnalyzer are created on each call. The rebuild below
			// wires their workers, events and threads into the pipeline.
			fileManager = new FileManager();
			signalAnalyzer = new SignalAnalyzer(meaDevice, meaRecInfo.SpikeDetSettings);

			signalAnalyzer.SetNoiseEvaluation(
				meaRecInfo.OnRecordingGetNoiseEvaluation(),
				meaRecInfo.OnRecordingGetManualStdMean()
				);

			// Capacity is based on five seconds of frames at the sampling rate. For example, 20000
			// Hz gives 5 × 20000 = 100000 frames, which then passes through NearestMultipleUp with
			// 2.
			chNFramesMaxCapacity = Functions.NearestMultipleUp(2, (int)Math.Round(5 * meaRecInfo.SamplingRate));
			// Tears down the old pipeline and builds a new one, so the threads, protocol and
			// buffer use the new objects and capacity.
			CloseAcquisitionAndRebufferResources();
		}
		/// <summary>
		/// Unlike SetAcqSettings, this has no acquisition check and passes the settings straight to
		/// the camera.
		/// </summary>
		public static void SetAcqSettingsOnline(AcqSettingsOnline acqSettingsOnline) {
			AcqController.acqSettingsOnline = acqSettingsOnline;
			bioCam.SetAcqSettingsOnline(acqSettingsOnline);
		}
		/// <summary>
		/// Terminates the acquisition controller. This must be called on program exit.
		/// </summary>
		public static void Terminate(bool closeBioCam) {
			BioCamDiscoverer.DeviceStatusChanged -= OnDeviceStatusChanged;
			BioCamDiscoverer.AcqBoardConfigurationChanged -= OnAcqBoardConfigurationChanged;
			// Stops first, so any recording is closed and the camera halted before the threads are
			// joined.
			if (acqStatus.IsAcquiring())
				Stop();
			UnbufferResources();
			// OnDeviceStatusChanged passes false here, because it replaces the camera reference
			// instead of closing it.
			if (closeBioCam)
				if(bioCam != null) bioCam.Close();
			if(meaDevice != null) meaDevice.UnMountRawBuffer();
		}

		/// <summary>
		/// Activates the streaming of data to CameraView only, without storing it to file.
		/// Starts the acquisition if it is inactive.
		/// </summary>
		public static void Play() {
			// Acts only from a stopped state. RecOn and Run call it unconditionally, and it does
			// nothing when the stream is already running.
			if (acqStatus.IsStopped()) {
				if (!bioCam.IsConnected)
					MainForm.Instance.ShowMessageForm("Connection Problem", "The BioCAM does not appear to be connected.", "", BWMessageIcon.FatalError);
				else {
					// Does nothing if SetAcqSettings or Stop has already built the pipeline.
					PreparePipeline();
					if(!bioCam.Start())
						MainForm.Instance.ShowMessageForm("Error", "An error occurred while starting the acquisition.", "", BWMessageIcon.FatalError);
					else {
						// Data sending is attached only after Start succeeds. PlayRaw is the
						// status that Run and RecOn check afterwards to learn whether Play worked.
						bioCam.DataSendingOn(protocol, scheduler);
						ChangeAcqStatus(AcqStatus.PlayRaw);
					}
				}
			}
		}

		/// <summary>
		/// Runs a given AcquisitionProtocol.
		/// Recording will start and stop as specified by the protocol, and the entire session will be stored to single file.
		/// </summary>
		/// <param name="acqProtocol"></param>
		public static void Run(AcqProtocol acqProtocol) {
			// Needs a stopped state and at least one recording phase. The protocol runs on a
			// thread-pool task, so this call returns at once.
			if (acqStatus.IsStopped() && acqProtocol.NRecordingPhases > 0) {
				Task.Run(() => {
					readyStateNotification = new AutoResetEvent(false);

					Play();
					// Play reports failures only through message forms and leaves status stopped,
					// so the task ends here.
					if (!acqStatus.IsPlaying())
						return;

					AcqStatus newAcqStat = acqStatus.Add(AcqStatus.RunningProtocol);
					ChangeAcqStatus(newAcqStat);

					for (int phase = 0; phase < acqProtocol.NRecordingPhases; phase++) {
						// Converts the phase's scheduled time to a frame index, which FileManager
						// receives as the frame to start storing at.
						long startFrame = meaRecInfo.MsToFrames(acqProtocol.GetTimeToRecord(phase).TotalMilliseconds);

						RecOn(acqProtocol.RecMode, startFrame);
						// The flag is set before the wait, so the finished-storing handler of the
						// last phase reports the protocol as completed.
						if (phase == acqProtocol.NRecordingPhases - 1)
							sucessfullyCompleted = true;

						// Blocks until storing for this phase finishes or Stop sets the event.
						// Stop removes RunningProtocol first, so the check below ends the task.
						readyStateNotification.WaitOne();
						if (!acqStatus.IsRunningProtocol())
							return;
					}
					ChangeAcqStatus(acqStatus.Remove(AcqStatus.RunningProtocol));
					Stop();
				});
			}
		}

		/// <summary>
		/// Activates the spike detection routines.
		/// The spike detection routine will run until explicitly asked to stop.
		/// Stream is not activated if the acquisition is inactive.
		/// </summary>
		public static void SpikesOn() {
			// Only sets the analyzer flag and status bit, and does not start the stream.
			signalAnalyzer.SignalAnalysisEnabled = true;
			ChangeAcqStatus(acqStatus.Add(AcqStatus.Spikes));
		}
		/// <summary>
		/// Deactivates the spike detection routines. Stream is unaffected.
		/// </summary>
		public static void SpikesOff() {
			signalAnalyzer.SignalAnalysisEnabled = false;
			ChangeAcqStatus(acqStatus.Remove(AcqStatus.Spikes));
		}
		/// <summary>
		/// Activates the data storage routines. If acquisition is inactive, it will be activated via Play().
		/// Storing will start in a fmr file, saving the streams specified in recMode.
		/// The files will be saved in the file system folder defined in the acquisition settings.
		/// It is the user's responsibility to specify a valid file name before starting the acquisition.
		/// </summary>
		/// <param name="recMode"></param>
		public static void RecOn(RecMode recMode, long startFrame = -1) {
			// CheckRecOn may show dialogs about overwriting, creating the folder or disk space. A
			// refusal cancels recording before the stream is started.
			if (!CheckRecOn())
				return;
			Play();
			// Play does not report failure to its caller, so the status is checked before storing
			// begins.
			if (!acqStatus.IsPlayingButRecording())
				return;
			AcqController.recMode = recMode;
			meaRecInfo.OnRecordingStreamsEnabledState(recMode);
			// Spike analysis is enabled only when the chosen mode includes the spike stream.
			signalAnalyzer.SignalAnalysisEnabled = recMode.HasSpikeStream();
			fileManager.StartDataSaving(meaRecInfo, signalAnalyzer, startFrame);
			// LaunchingRec covers the gap until FileManager raises StartStoring. OnStoreStarting
			// then replaces it with the recMode flags.
			ChangeAcqStatus(acqStatus.Add(AcqStatus.LaunchingRec));
		}
		/// <summary>
		/// Deactivates storing, files are closed.
		/// </summary>
		public static void RecOff() {
			// The launching state is included, so a recording that has not begun storing can still
			// be cancelled.
			if (acqStatus.IsRecording() || acqStatus.IsLaunchingRecording()) {
				fileManager.StopDataSaving();
				ChangeAcqStatus(acqStatus.Remove(AcqStatus.Rec));
			}
		}
		/// <summary>
		/// Stops storing, spike detection and streaming. The acquisition stream itself is stopped.
		/// </summary>
		public static void Stop() {
			if (acqStatus.IsAcquiring()) {
				// RunningProtocol is removed before the event below is set, so a waiting protocol
				// task wakes, sees it gone, and exits instead of starting the next phase.
				AcqStatus newAcqStat = acqStatus.Remove(AcqStatus.RunningProtocol);
				ChangeAcqStatus(newAcqStat);
				RecOff();
				bioCam.DataSendingOff();
				bioCam.Stop();
				if (readyStateNotification != null)
					readyStateNotification.Set();
				if (meaRecInfo != null) {
					meaRecInfo.OnRecordingRawStreamEnabledState(false);
					meaRecInfo.OnRecordingSpikeStreamEnabledState(false);
				}
				// Re-arms the few-channels warning for the next acquisition.
				fewChannelsWarningArmed = true;
			} else {
				// No action required
				return;
			}
			// Rebuilds at once, so the next Play finds a ready pipeline and only needs to start
			// the camera.
			CloseAcquisitionAndRebufferResources();
			ChangeAcqStatus(AcqStatus.Stop);
		}
		/// <summary>
		/// Fills the raw buffer with a fixed number of frames, then stops on its own. The byte
		/// limit is frames times bytes per frame; for example, 1000 × 8192 = 8192000. The long cast
		/// keeps the product from overflowing int.
		/// </summary>
		public static void Load(int nFrames) {
			if (acqStatus.IsStopped()) {
				CloseAcquisitionAndRebufferResources();

				// Removing before adding keeps the handler attached at most once across repeated
				// calls. PreparePipeline and OnDeviceStatusChanged use the same pattern.
				meaDevice.AcquisitionProgressChanged -= Load_AcquisitionProgressChanged;
				meaDevice.AcquisitionProgressChanged += Load_AcquisitionProgressChanged;
				nFramesToBuffer = nFrames;
				meaDevice.RawBuffer.Register(typeof(AcqController));
				bioCam.EnableAutoSendingOff(nFrames * (long)meaRecInfo.OnRecordingGetNBytesPerAcqFrame());
				Play();
				if (acqStatus.IsPlaying())
					ChangeAcqStatus(AcqStatus.PlayRawBufferMode);
			}
		}
		private static void Load_AcquisitionProgressChanged(object obj, LongProgressChangedEventArgs e) {
			// Runs once progress reaches the target. It stops the camera, joins the pipeline
			// threads, registers the display and analyzer workers with the raw buffer, and sets
			// StopBufferMode.
			if (nFramesToBuffer != -1 && e.Progress >= nFramesToBuffer) {
				meaDevice.AcquisitionProgressChanged -= Load_AcquisitionProgressChanged;
				bioCam.Stop();
				bioCam.DisableAutoSendingOff();
				UnbufferResources();
				nFramesToBuffer = -1;
				meaDevice.RawBuffer.Register(recRepControl.DeviceImageRefreshSWorker);
				meaDevice.RawBuffer.Register(recRepControl.GraphsRefreshSWorker);
				meaDevice.RawBuffer.Register(signalAnalyzer.SWorker);
				ChangeAcqStatus(AcqStatus.StopBufferMode);
			}
		}
		public static void StopBufferMode() {
			// The XOR below clears BufferMode only because this check has already confirmed the
			// bit is set.
			if ((acqStatus & AcqStatus.BufferMode) != 0) {
				lock (acqControllerLock) {
					AcqController.BioCam.DisableAutoSendingOff();
					if (meaDevice.RawBuffer != null)
						meaDevice.RawBuffer.Unmount();
				}
				ChangeAcqStatus(acqStatus ^ AcqStatus.BufferMode);
			}
		}
		// Private methods
		static void CloseAcquisitionAndRebufferResources() {
			UnbufferResources();
			PreparePipeline();
		}
		/// <summary>
		/// Cancels the token first so the worker loops can end, then joins each thread. A thread is
		/// not joined from itself, so a handler running on that thread can call this without
		/// waiting on itself.
		/// </summary>
		static void UnbufferResources() {
			if (pipelineBuilt) {
				cancelTokenSource.Cancel();
				if (bioCam != null)
					bioCam.DataSendingOff();
				if (scheduler != null)
					scheduler.Dispose();
				if (Thread.CurrentThread != framesConversionThr)
					framesConversionThr.Join();
				if (guiRefreshThr != null)
					guiRefreshThr.Join();
				if (saveFrameThr != null)
					saveFrameThr.Join();
				if (signalAnalyzer != null)
					signalAnalyzeThr.Join();
				if (fillBufferThr != null) {
					if (Thread.CurrentThread != fillBufferThr)
						fillBufferThr.Join();
				}
				pipelineBuilt = false;
			}
		}
		static void PreparePipeline() {
			// This flag means the pipeline is built and running.
			// PreparePipeline builds only while it is false and sets it last; UnbufferResources
			// tears down only while it is true and clears it. Calling either twice in a row does
			// nothing the second time.
			if (!pipelineBuilt) {
				cancelTokenSource = new CancellationTokenSource();
				// Chains the workers: the camera feeds buffer filling and raw saving, and the
				// analyzer follows the buffer. Spike saving and both display refreshes follow the
				// analyzer, and spike saving leads back to the camera.
				scheduler = new Scheduler(bioCam.SWorker);

				// Buffer filling
				scheduler.PlaceAfter(bioCam.SWorker, meaDevice.SWorker);

				// Parsing frame backup to file
				scheduler.PlaceAfter(bioCam.SWorker, fileManager.SaveRawSWorker);

				// SignalAnalyzer worker SWorker
				scheduler.PlaceAfter(meaDevice.SWorker, signalAnalyzer.SWorker, 0);
				scheduler.PlaceAfter(signalAnalyzer.SWorker, fileManager.SaveSpikesSWorker);
				scheduler.PlaceAfter(signalAnalyzer.SWorker, recRepControl.DeviceImageRefreshSWorker, 6);
				scheduler.PlaceAfter(signalAnalyzer.SWorker, recRepControl.GraphsRefreshSWorker, 1);
				scheduler.PlaceAfter(fileManager.SaveSpikesSWorker, bioCam.SWorker);
				scheduler.SetRendezvousFor(fileManager.SaveRawSWorker, signalAnalyzer.SWorker);

				// Data transfer
				protocol = new DataTransferProtocol<byte>(cancelTokenSource.Token, false, bioCam.DataChunkLength);
				// With both targets registered, each received chunk goes to the device buffer and
				// to the file manager.
				protocol.AddTarget(meaDevice);
				protocol.AddTarget(fileManager);

				// Each handler is removed before it is added, so repeated rebuilds never attach it
				// twice.
				meaDevice.AcquisitionProgressChanged -= OnMeaAcqProgressChanged;
				meaDevice.AcquisitionProgressChanged += OnMeaAcqProgressChanged;
				fileManager.StartStoring -= OnStoreStarting;
				fileManager.StartStoring += OnStoreStarting;
				fileManager.StoreProgressChanged -= OnStoreProgressChanged;
				fileManager.StoreProgressChanged += OnStoreProgressChanged;
				fileManager.FinishedStoring -= OnStoreFinishedStoring;
				fileManager.FinishedStoring += OnStoreFinishedStoring;
				signalAnalyzer.NoiseEvaluationFinished -= OnNoiseEvaluationCompleated;
				signalAnalyzer.NoiseEvaluationFinished += OnNoiseEvaluationCompleated;
				signalAnalyzer.SpikeAnalysisCycleCompleted -= recRepControl.SignalAnalyzer_SpikeAnalysisCycleCompleted;
				signalAnalyzer.SpikeAnalysisCycleCompleted += recRepControl.SignalAnalyzer_SpikeAnalysisCycleCompleted;
				// The buffer is mounted before the fill thread starts, because that thread writes
				// into it.
				meaDevice.MountBuffer(chNFramesMaxCapacity, cancelTokenSource.Token);

				// Acquisition threads starts
				AutoResetEvent readyEvent = new AutoResetEvent(false);

				// Receives chunks through the protocol into the buffer and signals readyEvent. The
				// build waits for that signal below.
				fillBufferThr = new Thread(() => {
					meaDevice.StartDataReceiving(readyEvent, protocol);
				});
				fillBufferThr.Priority = ThreadPriority.Highest;
				fillBufferThr.Name = "ACQ - Fill Buffer";
				fillBufferThr.Start();

				// These delegates are cached on the first build. They read the static fields each
				// time they run, so later builds still use the current fileManager, protocol and
				// token.
				if (storeStart == null)
					storeStart = () => fileManager.StartDataReceiving(protocol);
				framesConversionThr = new Thread(storeStart);
				framesConversionThr.Priority = ThreadPriority.Normal;
				framesConversionThr.Name = "ACQ - Store Data";
				framesConversionThr.Start();

				if (startDetectSpikes == null)
					startDetectSpikes = () => signalAnalyzer.StartDetectingSpikes(NFramesPerCycle, cancelTokenSource.Token);
				signalAnalyzeThr = new Thread(startDetectSpikes);
				signalAnalyzeThr.Name = "ACQ - Signal Analyzer";
				signalAnalyzeThr.Priority = ThreadPriority.Highest;
				signalAnalyzeThr.Start();

				if (refreshCameraViewZoom == null)
					refreshCameraViewZoom = () => recRepControl.DeviceImageRefreshCycle(cancelTokenSource.Token);
				saveFrameThr = new Thread(refreshCameraViewZoom);
				saveFrameThr.Priority = ThreadPriority.Normal;
				saveFrameThr.Name = "ACQ - CameraView Display";
				saveFrameThr.Start();

				if (refreshGraphs == null)
					refreshGraphs = () => recRepControl.GraphsRefreshCycle(cancelTokenSource.Token);
				guiRefreshThr = new Thread(refreshGraphs);
				guiRefreshThr.Priority = ThreadPriority.Lowest;
				guiRefreshThr.Name = "ACQ - Graph Display";
				guiRefreshThr.Start();

				// Wait for fillBufferThr to be ready
				readyEvent.WaitOne();
				// The flag is set last, after the fill thread has signalled readiness, so a
				// half-built pipeline is never marked as built.
				pipelineBuilt = true;
			}
		}

		/// <summary>
		/// Cleared after the few-channels warning is shown and set again by Stop, so the warning
		/// appears at most once per acquisition.
		/// </summary>
		static bool fewChannelsWarningArmed = true;
		private static void OnMeaAcqProgressChanged(object sender, LongProgressChangedEventArgs e) {
			AcquisitionProgressChanged?.Invoke(typeof(AcqController), e);
		}

		/// <summary>
		/// Runs its checks in order, and any refusal or error returns false. The file is created or
		/// truncated only after the overwrite and folder checks pass.
		/// </summary>
		static bool CheckRecOn() {
			if (!CanOverwriteRecFile && File.Exists(meaRecInfo.SourceFilePaths[0])) {
				DialogResult confirm = MessageBox.Show(
					"The file " + meaRecInfo.SourceFilePaths[0] + " already exists.\nDo you want to overwrite it?",
					"Warning",
					MessageBoxButtons.YesNo);

				if (confirm == DialogResult.No)
					return false;
			}

			if (!Directory.Exists(IOUtilities.GetParentDirectory(meaRecInfo.SourceFilePaths[0]))) {
				if (MessageBox.Show(
					    "The directory " + IOUtilities.GetParentDirectory(meaRecInfo.SourceFilePaths[0]) +
					    " does not exist.\nWould you like to create it?", "",
					    MessageBoxButtons.YesNo) == DialogResult.No) {
					return false;
				}
				try {
					Directory.CreateDirectory(IOUtilities.GetParentDirectory(meaRecInfo.SourceFilePaths[0]));
				} catch (Exception) {
					MessageBox.Show("Unable to create the specified directory\nMake sure to have appropriate privileges on this machine.");
					return false;
				}
			}

			try {
				var f = new System.IO.FileStream(meaRecInfo.SourceFilePaths[0], FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				f.Close();
			} catch (Exception) {
				MessageBox.Show("Unable to record data at the current file position!\nMake sure no other program is using it or select another file");
				return false;
			}

			long nBytesFileSize = meaRecInfo.OnRecordingGetExpectedFileSize();
			DriveInfo drive = IOUtilities.GetDriveInfo(meaRecInfo.SourceFilePaths[0]);
			// Suggested space is the expected size plus a 1 GiB margin. For example, with 2 GiB
			// expected, 1.5 GiB free is refused, 2.5 GiB free asks the user, and 3.5 GiB free
			// passes.
			long nRequiredBytes = nBytesFileSize + 1024L * 1024 * 1024;
			if (nBytesFileSize >  drive.AvailableFreeSpace) {
				MessageBox.Show("No space to write the requested recording length is available on the selected drive!\n          Please choose another drive or free disk\n          Required free space: " + (nBytesFileSize / (1024 * 1024)).ToString("0.0") + " MB; Suggested free space: " + (nRequiredBytes / (1024 * 1024)).ToString("0.0"), "Unable to Recording");
				return false;
			} else if (nRequiredBytes > drive.AvailableFreeSpace) {
				DialogResult rt = MessageBox.Show("Less space than the suggested one to write the requested recording length on the selected drive\n Suggested free space: " + (nRequiredBytes / (1024 * 1024)).ToString("0.0") + " MB Would you like to continue the same?", "Unable to Recording", MessageBoxButtons.YesNo);
				if (rt == DialogResult.Yes) {
					return true;
				} else {
					return false;
				}
			} else {
				return true;
			}
		}

		/// <summary>
		/// Each call raises AcqStatusChanged and then either AcqStarted or AcqStopped, even when
		/// the acquiring state has not changed.
		/// </summary>
		private static void ChangeAcqStatus(AcqStatus acqStatus) {
			AcqController.acqStatus = acqStatus;
			
			AcqStatusChanged?.Invoke(typeof(AcqController), new AcqStatusChangedEventArgs(acqStatus));
			if (acqStatus.IsAcquiring() && AcqStarted != null) {
				AcqStarted(typeof(AcqController), EventArgs.Empty);
			}
			if (acqStatus.IsAcquiring() == false && AcqStopped != null) {
				AcqStopped(typeof(AcqController), EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clears the camera only when the unmounted board belongs to it, and closes the recorder
		/// document first. Status is not changed here.
		/// </summary>
		private static void OnAcqBoardConfigurationChanged(object sender, BioCamDiscoverer.AcqBoardConfigurationChangeEventArgs e) {
			if (!e.IsMounted)
				if (bioCam != null)
					if (e.AcqBoard == bioCam.AcqBoard) {
						MainForm.Instance.CloseRecorderTabbedDocument();
						bioCam = null;
					}
		}
		/// <summary>
		/// A new camera replaces the current one. Terminate(false) detaches the discoverer
		/// handlers, so they are reattached right after. Saved settings are reapplied only in a
		/// 64-bit process. A non-new connection adopts the camera only when none is held.
		/// </summary>
		private static void OnDeviceStatusChanged(object sender, BioCamDiscoverer.DeviceStatusChangedEventArgs e) {
			if (e.IsBioCamConnected) {
				if (e.IsBioCamNew) {
					if (bioCam != null) {
						Terminate(false);
						BioCamDiscoverer.DeviceStatusChanged += OnDeviceStatusChanged;
						BioCamDiscoverer.AcqBoardConfigurationChanged += OnAcqBoardConfigurationChanged;
					}
					bioCam = e.BioCam;
					bioCam.BioChipStatusChanged	-= OnBioCamStatusChanged;
					bioCam.BioChipStatusChanged	+= OnBioCamStatusChanged;
					bioCam.UpdatingSettings		-= OnBioCamUpdatingSettings;
					bioCam.UpdatingSettings		+= OnBioCamUpdatingSettings;
					if (meaRecInfo != null && Environment.Is64BitProcess)
						SetAcqSettings(meaRecInfo);
				} else if (bioCam == null)
					bioCam = e.BioCam;

				// Any connection event clears NoBioCam, and any disconnection event sets it.
				ChangeAcqStatus(acqStatus.Remove(AcqStatus.NoBioCam));
				return;
			} else
				ChangeAcqStatus(acqStatus.Add(AcqStatus.NoBioCam));
		}
		private static void OnBioCamStatusChanged(object sender, BioChipStatusChangedEventArgs e) {
			if(!e.Mounted)
				ChangeAcqStatus(acqStatus.Add(AcqStatus.NoBioChip));
			else
				ChangeAcqStatus(acqStatus.Remove(AcqStatus.NoBioChip));
		}
		private static void OnBioCamUpdatingSettings(object sender, ProgressChangedEventArgs e) {
			UpdatingSettings?.Invoke(typeof(AcqController), e);
		}
		private static void OnStoreStarting(object sender, CancelEventArgs e) {
			// During a protocol that needs spikes, storing is cancelled when analysis cannot run.
			// Status then keeps LaunchingRec.
			if (acqStatus.IsRunningProtocol() && recMode.HasSpikeStream() && CanPerformSignalnalysis == false) {
				e.Cancel = true;
				return;
			}
			ChangeAcqStatus(acqStatus.Remove(AcqStatus.LaunchingRec).Add(recMode));

			RecordingStarted?.Invoke(typeof(AcqController), EventArgs.Empty);
		}
		private static void OnStoreProgressChanged(object sender, FileManager.StoreProgressChangedEventArgs e) {
			// Converts stored frames to seconds. For example, 60000 frames at 20000 Hz gives 3 s.
			double storedSec = e.NStoredFrames / meaRecInfo.SamplingRate;
			recRepControl.UpdateTimeDisplay(storedSec, e.FileLength, e.AvailableFreeSpace);
		}
		private static void OnStoreFinishedStoring(object sender, FileManager.FinishedStoringEventArgs e) {
			AcqStatus newAcqStat = acqStatus.Remove(AcqStatus.Rec);
			ChangeAcqStatus(newAcqStat);
			// Outside a protocol, every finished recording is reported. Inside one, only the last
			// phase or a failure is reported, marked as a protocol.
			if (!acqStatus.IsRunningProtocol()) {
				RecordingCompleted?.Invoke(typeof(AcqController), new RecordingCompletedEventArgs(e));
			} else {
				if (sucessfullyCompleted || e.Successfull == false) {
					var recordingCompleted = AcqController.RecordingCompleted;
					// Cleared before reporting, so the next protocol run starts without the flag.
					sucessfullyCompleted = false;
					if (recordingCompleted != null) {
						String confirmString = "";
						if (!e.Successfull && recMode.HasSpikeStream())
							if (CanPerformSignalnalysis == false)
								confirmString = "The protocol has been aborted since the noise evaluation failed. This might be due to a wrongly connected or a faulty chip.";
						recordingCompleted(typeof(AcqController), new RecordingCompletedEventArgs(e.Successfull, confirmString, true));
					}
				}
			}

			// Releases the protocol loop waiting in Run, so the next phase can start.
			readyStateNotification?.Set();
		}
		private static void OnNoiseEvaluationCompleated(object sender, SignalAnalyzer.NoiseEvaluationFinishedEventArgs e) {
			// Ignored while recording. The warning fires when fewer than half the spike channels
			// are valid; for example, 400 of 1024 is below 512.
			if (!acqStatus.IsRecording()) {
				if (e.BaseStdMean.Count == 0)
					BottomToolStripManager.Instance.ShowLabel("No valid channels for performing spike detection", true);
				else
				if (fewChannelsWarningArmed && AppPreferences.Instance.warningPrompts.informOnFewSuitableChannelsForSpikeDetection && e.BaseStdMean.Count < meaRecInfo.SpikeNRecChs / 2) {
					MainForm.Instance.ShowMessageForm("Warning", "Few channels are suitable for spike detection", "Only " + e.BaseStdMean.Count + " channels have noise level in a valid range and will be used for spike detection." + Environment.NewLine + "This might indicate a wrongly connected or a faulty chip.", BWMessageIcon.FatalError, BWMessageButtons.OK, true, (r) => {
						AppPreferences.Instance.warningPrompts.informOnFewSuitableChannelsForSpikeDetection = r.PromptNextTime;
					});
					fewChannelsWarningArmed = false;
				}
				BottomToolStripManager.Instance.ShowLabel("Number of valid channels: " + e.BaseStdMean.Count, true);
				// Re-raises the status events with an unchanged status, so listeners refresh after
				// noise evaluation.
				ChangeAcqStatus(acqStatus);
			}
		}


		/// <summary>
		/// Thread entry points built lazily in PreparePipeline and reused on every rebuild.
		/// </summary>
		static ThreadStart refreshCameraViewZoom;
		static ThreadStart refreshGraphs;
		static ThreadStart storeStart;
		static ThreadStart startDetectSpikes;

		static readonly object acqControllerLock = new object();

		/// <summary>
		/// Set by SetAcqSettings, and read by MountBuffer and ChMsMaxCapacity.
		/// </summary>
		static int chNFramesMaxCapacity; // 5 sec data
	}
}
