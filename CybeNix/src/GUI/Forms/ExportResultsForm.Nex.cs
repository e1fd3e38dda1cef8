using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CybeNix.Acquisition;
using CybeNix.Common;
using CybeNix.Configurations;
using CybeNix.DataProcessing;
using CybeNix.DataStorage;
using CybeNix.Devices;
using CybeNix.Properties;
using csmatio.io;
using csmatio.types;
using NeuroExplorer.Data;

namespace CybeNix.GUI.Forms {
	/// <summary>Contains the functionality used to export experimental results\information</summary>
	public partial class ExportResultsForm : Form {
		#region Methods

		#region Public Methods

		/// <summary>Exports all the spike waveforms of the time intervals to export as Waveform Variables in .NEX files. This process might lead to the creation of more than 1 file if more than one time interval is exported or if the channels are not grouped.</summary>
		/// <param name="chs">The channels of interest.</param>
		/// <param name="testParams">If specified, the export is only tested and the detected problems are collected in here.</param>
		/// <param name="ct">The cancellation token.</param>
		/// <param name="progresses">The object responsible for tracking the progress of this specific operation.</param>
		public async Task NexExportWaveformsAsync(ChCoord[] chs, TestExportParams testParams, CancellationToken ct, IProgressNestable<double> progresses) {
			// The progress is split into one part per time interval.
			IProgressNestable<double> progress = null;
			if (progresses != null) {
				progress = progresses.GetNested(timeIntervals.Length);
			}
			string filenameFormat = IOUtilities.GetFileNumberFormat(timeIntervals.Length);
			string path = string.Empty;

			for (int i = 0; i < timeIntervals.Length; i++) {
				// One random id per interval groups all problems found for that interval.
				int exportId = new Random().Next();

				if (testParams != null) {
					// Beg and End are stored as int in the file, so frames above Int32.MaxValue
					// can't be represented there.
					string errorMessage = "The NEX file can't accept spikes which exceed " + Int32.MaxValue + " frames (" + meaRecInfo.FramesToSec(Int32.MaxValue).ToString("0.00") + " s).";
					if (timeIntervals[i].Begin > Int32.MaxValue || timeIntervals[i].End > Int32.MaxValue) {
						testParams.AddInvalidInterval(errorMessage, timeIntervals[i], exportId);
					}
				}

				if (UserSettings.Instance.exportResultsSettings.groupChsData) {
					// BuildFullPath is run on the UI thread through Invoke; path is assigned
					// inside the delegate.
					Invoke((MethodInvoker)(() => path = BuildFullPath(ResultItem.SpikesWaveforms, null, ".nex")));
					if (timeIntervals.Length != 1) {
						// With several intervals, the interval tag and index are added so each
						// interval gets its own file.
						path = IOUtilities.GetProgressiveFileNameFullPath(path, AppPreferences.Instance.exportSettings.timeIntervalTag, i, filenameFormat);
					}

					if (testParams != null) {
						if (File.Exists(path)) {
							testParams.AddExistingFile(path, exportId);
						}
					}
					else {
						// All channels of this interval go into one file.
						List<Waveform> waveforms = await ReadWaveformsAsync(chs, timeIntervals[i], ct, progress);

						FileData fd = new FileData {
							Version = 105,
							Beg = (int)timeIntervals[i].Begin,
							End = (int)timeIntervals[i].End,
							TimestampFrequency = meaRecInfo.SamplingRate,
							Comment = "Created from " + BWApp.ProductNameAndVersionFull + " on " + DateTime.Now.ToString("R"),
							WaveformVariables = waveforms
						};
						fd.WriteDataToFile(path);
					}
				}
				else {
					// Without grouping, every channel gets its own file for each interval.
					for (int j = 0; j < chs.Length; j++) {
						Invoke((MethodInvoker)(() => path = BuildFullPath(ResultItem.SpikesWaveforms, chs[j], ".nex")));
						if (timeIntervals.Length != 1) {
							path = IOUtilities.GetProgressiveFileNameFullPath(path, AppPreferences.Instance.exportSettings.timeIntervalTag, i, filenameFormat);
						}

						if (testParams != null) {
							if (File.Exists(path)) {
								testParams.AddExistingFile(path, exportId);
							}
							// A dry run only checks for existing files; nothing is read or written
							// and no channel progress is reported.
							continue;
						}

						if (progresses != null) {
							progress.GetNested(chs.Length);
						}

						List<Waveform> waveforms = await ReadWaveformsAsync(new[] { chs[j] }, timeIntervals[i], ct, progress);

						FileData fd = new FileData {
							Version = 105,
							Beg = (int)timeIntervals[i].Begin,
							End = (int)timeIntervals[i].End,
							TimestampFrequency = meaRecInfo.SamplingRate,
							Comment = "Created from " + BWApp.ProductNameAndVersionFull + " on " + DateTime.Now.ToString("R"),
							WaveformVariables = waveforms
						};
						fd.WriteDataToFile(path);

						progress?.Report((j + 1) / (double)chs.Length);
					}
				}

				// The outer progress advances once per finished interval.
				if (progresses != null) {
					progresses.Report((i + 1) / (double)timeIntervals.Length);
				}
			}
		}

		/// <summary>This is an asynchronous task that extracts the stream of spike timestamps for a given time interval. The spikes are stored in a separate event for each channel.</summary>
		/// <param name="chs">The list of channels of interest.</param>
		/// <param name="interval">The time interval of interest.</param>
		/// <param name="ct">The cancellation token.</param>
		/// <param name="progresses">The object responsible for tracking the progress of this specific operation.</param>
		public async Task<List<Event>> ReadSpikesTimestampsAsync(ChCoord[] chs, TimeInterval interval, CancellationToken ct, IProgressNestable<double> progresses) {
			// Reading runs off the calling thread; cancellation is checked only between channels.
			return await Task.Run(() => {
				List<Event> events = new List<Event>(chs.Length);
				for (int j = 0; j < chs.Length; j++) {
					ct.ThrowIfCancellationRequested();
					List<int> spikesTs = meaResults.GetSpikesTimeStampsAsInt32List(chs[j], interval.Begin, interval.End);
					Event eventVariable = new Event {
						Name = "Ch" + chs[j].ToString("_", "00"),
						Timestamps = spikesTs
					};

					events.Add(eventVariable);
					progresses?.Report((j + 1) / (double)chs.Length);
				}
				return events;
			});
		}

		#endregion

		#region Private/Protected Methods

		/// <summary>Extracts the waveform vars from the experiment session.</summary>
		/// <param name="chs">The channels of interest.</param>
		/// <param name="interval">The time interval of interest.</param>
		/// <param name="ct">The cancellation token.</param>
		/// <param name="progresses">The object responsible for tracking the progress of this specific operation.</param>
		private async Task<List<Waveform>> ReadWaveformsAsync(ChCoord[] chs, TimeInterval interval, CancellationToken ct, IProgressNestable<double> progresses) {
			return await Task.Run(() => {
				int preTsWidthFrames = (int)meaRecInfo.MsToFrames(UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PreTsWidth);
				int postTsWidthFrames = (int)meaRecInfo.MsToFrames(UserSettings.Instance.exportResultsSettings.expMatSpkWfOptions.PostTsWidth);
				// Points per waveform include the timestamp sample itself; e.g. 10 pre frames and
				// 20 post frames give 31 points.
				int n = preTsWidthFrames + 1 + postTsWidthFrames;
				List<Waveform> waveforms = new List<Waveform>(chs.Length);
				for (int i = 0; i < chs.Length; i++) {
					ct.ThrowIfCancellationRequested();
					TimeInterval newInterval = new TimeInterval(interval);
					// Spikes too close to the recording edges are excluded so their windows stay
					// inside the recording; e.g. Begin 0 with a 10-frame pre-window starts the
					// search at frame 10.
					if (newInterval.Begin - preTsWidthFrames < 0) {
						newInterval.Begin += preTsWidthFrames;
					}
					if (newInterval.End + postTsWidthFrames > meaRecInfo.NRecFrames) {
						newInterval.End -= postTsWidthFrames;
					}
					List<int> spikesTs = meaResults.GetSpikesTimeStampsAsInt32List(chs[i], newInterval.Begin, newInterval.End);
					short[][] wfTemp = ProcessingManager.WaveformExtractionDigital(chs[i], spikesTs, device, preTsWidthFrames, postTsWidthFrames);
					// Values holds every spike's n points back to back, in timestamp order.
					Waveform waveform = new Waveform {
						Name = "Ch" + chs[i].ToString("_", "00"),
						WFrequency = meaRecInfo.SamplingRate,
						Timestamps = spikesTs,
						NPointsWave = n,
						Values = wfTemp.SelectMany(e => e.ToList()).ToList(),
						ADtoMV = meaRecInfo.GetADCCountsToMV(false) / 1000.0,
						MVOfffset = meaRecInfo.GetMVOffset(false) / 1000.0
					};
					// Offset in AD counts; e.g. an offset of 0.5 with ADtoMV 0.001 rounds to 500.
					short offset = (short)Math.Round(waveform.MVOfffset / waveform.ADtoMV);
					Parallel.For(0, wfTemp.Length, k => {
						for (int m = 0; m < wfTemp[k].Length; m++) {
							wfTemp[k][m] = (short)(wfTemp[k][m] - offset);
						}
					});

					waveforms.Add(waveform);
					progresses?.Report((i + 1) / (double)chs.Length);
				}
				return waveforms;
			});
		}

		#endregion

		#endregion
	}
}
