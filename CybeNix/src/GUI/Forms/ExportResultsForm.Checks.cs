/*
 * Checks export settings before results are written, and builds the metadata variables that go
 * into each exported MAT file. CheckExportParams is static: it asks the user what to do about
 * invalid intervals and output files that already exist, and returns false if the user aborts.
 * AddExportMetadata adds the sampling rate, the frame range and, optionally, the AD-to-microvolt
 * conversion factors to a caller's list of MLArray values.
 */
using CybeNix.Common;
using CybeNix.DataStorage;
using csmatio.io;
using csmatio.types;
using NeuroExplorer.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows.Forms;
namespace CybeNix.GUI.Forms
{
	public partial class ExportResultsForm : Form
	{
		public static bool CheckExportParams(TestExportParams test, TimeInterval[] inIntervals, out TimeInterval[] outIntervals)
		{
			// outIntervals starts as a DeepClone of the input; the later filtering builds a new
			// array, so inIntervals itself is never changed.
			outIntervals = inIntervals.DeepClone();
			if (test.ContainsInvalidIntervals())
			{
				// This is true when every input interval is in InvalidIntervals. For example,
				// inputs {A,B} with invalid {A,B} leave nothing after Except.
				bool allInvalid = inIntervals.Except(test.InvalidIntervals).Count() == 0;
				if (allInvalid)
				{
					string message = string.Empty;
					if (inIntervals.Length == 1)
					{
						message = test.InvalidIntervalsByReason.Keys.ToArray()[0];
					}
					else if (test.InvalidIntervalsByReason.Keys.Count == 1)
					{
						message = test.InvalidIntervalsByReason.Keys.ToArray()[0] + " All the chosen intervals do not comply with this requirement.";
					}
					else
					{
						StringBuilder stringBuilder = new StringBuilder("All the chosen intervals do not comply with the following requirements:");
						foreach (string item in test.InvalidIntervalsByReason.Keys)
						{
							stringBuilder.Append(Environment.NewLine);
							stringBuilder.Append(Environment.NewLine);
							stringBuilder.Append(item);
						}
						message = stringBuilder.ToString();
					}
					MessageForm.Show("Warning", "The exporting can not continue", message, BWMessageIcon.Warning, BWMessageButtons.OK);
					outIntervals = new TimeInterval[0];
					return false;
				}
				// One Continue/Cancel dialog is shown per reason. Cancel on any reason aborts the
				// export with an empty outIntervals; Continue removes the files linked to that
				// reason before the next dialog.
				foreach (string key2 in test.InvalidIntervalsByReason.Keys)
				{
					StringBuilder stringBuilder2 = new StringBuilder();
					stringBuilder2.Append(key2);
					stringBuilder2.Append(" The following interval(s) do not comply with this requirement. ");
					stringBuilder2.Append("If you click \"Continue\" invalid interval(s) will be removed, while if you click \"Cancel\" the exporting procedure will be aborted.");
					BaseMessageForm.DialogAdvResult dialogAdvResult = ReportForm.Show("Warning", "", stringBuilder2.ToString(), test.InvalidIntervalsByReason[key2].ToArray(), BWMessageIcon.Warning, BWMessageButtons.ContinueCancel);
					if (string.Equals(dialogAdvResult.DialogTextResult, "Continue"))
					{
						test.RemoveExistingFilesLinkedToIntervals(key2);
						continue;
					}
					outIntervals = new TimeInterval[0];
					return false;
				}
				// Invalid intervals are dropped only after the user accepts every reason, so
				// {A,B,C} minus invalid {B} gives {A,C}.
				outIntervals = outIntervals.Except(test.InvalidIntervals).ToArray();
			}
			// Answering No to the overwrite prompt returns false, but outIntervals keeps the
			// already filtered set.
			if (test.ContainsExistingPaths())
			{
				bool result;
				using (ReportForm reportForm = new ReportForm("", "Warning", "The file(s) listed below already exist. Would you like to overwrite?", test.ExistingFiles, BWMessageIcon.Warning, BWMessageButtons.YesNo))
				{
					result = (reportForm.ShowDialog() == DialogResult.Yes);
				}
				return result;
			}
			return true;
		}

		/// <summary>
		/// Each value is stored as a 1x1 double.
		/// </summary>
		private void AddExportMetadata(List<MLArray> arrays, TimeInterval interval, bool includeConversion)
		{
			MLDouble item4 = new MLDouble("SamplingFrequency", new double[1]
			{
				meaRecInfo.SamplingRate
			}, 1);
			MLDouble item5 = new MLDouble("StartFrame", new double[1]
			{
				interval.Begin
			}, 1);
			MLDouble item6 = new MLDouble("StopFrame", new double[1]
			{
				interval.End
			}, 1);
			arrays.Add(item4);
			arrays.Add(item5);
			arrays.Add(item6);
			if (includeConversion)
			{
				MLDouble item3 = new MLDouble("MVOffset", new double[1]
				{
					meaRecInfo.GetMVOffset(true)
				}, 1);
				MLDouble item2 = new MLDouble("ADtoMV", new double[1]
				{
					meaRecInfo.GetADCCountsToMV(true)
				}, 1);
				// With val 100, ADtoMV 0.5 and MVOffset -10, the formula gives 40 microvolts.
				MLChar item = new MLChar("HowTo", "For converting to microvolt values use (val is the exported value): microvolt = val * ADtoMV + MVOffset");
				arrays.Add(item3);
				arrays.Add(item2);
				arrays.Add(item);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on explicit disposal, not from the finalizer
			// path.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
