/*
 * Write contract for BRW storage, named around a session that InitWriting opens and FinishWriting
 * closes. Raw frame blocks and discontinuous data, given as spike timestamp lists or sparse raw
 * ranges tagged by chTags, are written per device, and three flags report multi-stream,
 * multi-device and multi-file support.
 */
using System.Collections.Generic;
using CybeNix.Common;

namespace CybeNix.DataStorage
{
	public interface IStorageBrwFile
	{
		bool IsMultiStreamSupported { get; }
		bool IsMultiDeviceSupported { get; }
		bool IsMultiFileSupported { get; }

		void InitWriting();

		void WriteRawData(int meaDevNo, byte[] data, long nFrames);
		void WriteDiscontinuousData(int meaDevNo, long fromFrame, long toFrame,
				ushort[] chTags, List<long>[] chSpikeTS);

		void WriteDiscontinuousData(int meaDevNo, long fromFrame, long toFrame,
				ushort[] chTags, SparseRangeArray<short>[] chRawRangeVals);
		void SetDiscontinuousDataSettings(long maxNFramesLumpCanRepresent);
		void StoreAdditionalInformation(object info, short deviceOwnerNumber, StreamType streamType);

		void FinishWriting();

		long GetRecNFrames(int meaDevNo);
	}
}
