/*
 * Event data carrying a sampling rate as a public readonly double field.
 */
using System;

namespace CybeNix.Acquisition
{
	public class AcqBoardDependingSettingsChangedEventArgs : EventArgs
	{
		public readonly double SamplingRate;

		public AcqBoardDependingSettingsChangedEventArgs(double samplingRate)
		{
			this.SamplingRate = samplingRate;
		}
	}
}
