using System;

using CybeNix.Common;

namespace CybeNix.DataProcessing
{
   /// <summary>
   /// Network burst detection settings; a new instance takes every value from
   /// ConstAlgorithms.NetBurstDetDefault.
   /// </summary>
   [Serializable]
   public class NetBurstDetSettings : ClonableEquatableSerializableClass<NetBurstDetSettings>
   {
      public NetBurstDetSettings()
      {
         isScheduled = ConstAlgorithms.NetBurstDetDefault.SCHEDULED;
         // The default is kept as a byte and converted to the enum here.
         algorithm = (NetBurstDetectionAlgorithm)ConstAlgorithms.NetBurstDetDefault.DEFAULT_ALGORITHM;
         autoDetermineEnd = ConstAlgorithms.NetBurstDetDefault.AUTODET_NETBURST_END;
         admitRecursiveness = ConstAlgorithms.NetBurstDetDefault.ADMIT_RECURSIVENESS;
         minNoOfEngagedChs = ConstAlgorithms.NetBurstDetDefault.MINUMUN_ENGAGED_CHANNELS;
         maxCrossEventInterval = ConstAlgorithms.NetBurstDetDefault.MAXIMUM_CROSS_EVENT_INTERVAL;
         spikeRateThr = ConstAlgorithms.NetBurstDetDefault.SPIKES_RATE_THR;
         minDuration = ConstAlgorithms.NetBurstDetDefault.MIN_DURATION;
         wafrBinSize = ConstAlgorithms.NetBurstDetDefault.WAFR_BIN_SIZE;
         wafrBlankingWindow = ConstAlgorithms.NetBurstDetDefault.WAFR_BLANKING_WINDOW;
      }
      bool isScheduled;
      public bool IsScheduled
      {
         get { return isScheduled; }
         set { isScheduled = value; }
      }

      NetBurstDetectionAlgorithm algorithm;
      public NetBurstDetectionAlgorithm Algorithm
      {
         get { return algorithm; }
         set { algorithm = value; }
      }

      bool autoDetermineEnd;
      /// <summary>
      /// If false the burst end is computed in a second phase after the burst provisional end
      /// has been determined
      /// Tracking to provisional end identifies the last spike before the stallto net burst response (NBR) 
      /// and the limits of the NBR; for the end, e.g., the deactivation of the rate tracker.
      /// The net burst end is finally determined by point the time that has passed since the last provisional end
      /// and digging back in time until a reference rate is reached.
      /// </summary>
      public bool AutoDetermineEnd
      {
         get { return autoDetermineEnd; }
         set { autoDetermineEnd = value; }
      }

      /// <summary>
      /// Refers to how the net burst start is located.
      /// </summary>
      bool admitRecursiveness; //on localization of net burst start
      /// <summary>
      /// If true the extraction procedure accepts the situation when the rate drops before
      /// the minimum duration of the net burst is reached and searches recursively within the net burst
      /// for the next network burst.
      /// </summary>
      public bool AdmitRecursiveness
      {
         get { return admitRecursiveness; }
         set { admitRecursiveness = value; }
      }
      short minNoOfEngagedChs;
      public short MinNoOfEngagedChs
      {
         get { return minNoOfEngagedChs; }
         set { minNoOfEngagedChs = value; }
      }

      short maxCrossEventInterval;
      /// <summary>
      /// Interval in milliseconds, kept as a short.
      /// </summary>
      public short MaxCrossEventInterval //ms
      {
         get { return maxCrossEventInterval; }
         set { maxCrossEventInterval = value; }
      }

      short spikeRateThr;
      public short SpikeRateThr
      {
         get { return spikeRateThr; }
         set { spikeRateThr = value; }
      }

      /// <summary>
      /// Duration and bin size are in milliseconds.
      /// </summary>
      short minDuration; //in ms
      public short MinDuration
      {
         get { return minDuration; }
         set { minDuration = value; }
      }

      short wafrBinSize; //in ms
      public short WafrBinSize
      {
         get { return wafrBinSize; }
         set { wafrBinSize = value; }
      }

      float wafrBlankingWindow; //in ms
      public float WafrBlankingWindow
      {
         get { return wafrBlankingWindow; }
         set { wafrBlankingWindow = value; }
      }
   }
}
