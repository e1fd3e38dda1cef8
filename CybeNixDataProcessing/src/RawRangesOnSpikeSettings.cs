/*
 * Pairs an array of channel coordinates with spike detection parameters and a nested Parameters
 * class. That class holds a pre and a post period in milliseconds, taken from
 * ConstAlgorithms.RawRangeOnSpikesDefault.
 */
using System;

using CybeNix.Common;

namespace CybeNix.DataProcessing
{
   [Serializable]
   public class RawRangesOnSpikeSettings
   {
      public RawRangesOnSpikeSettings()
      {
         // Chs starts as an empty array rather than null, while Params is not set here and stays
         // null until assigned.
         chs = new ChCoord[0];
         spikeDetParameters = new SpikeDetSettings.Parameters();
      }

      ChCoord[] chs;
      public ChCoord[] Chs
      {
         get { return chs; }
         set { chs = value; }
      }

      SpikeDetSettings.Parameters spikeDetParameters;
      public SpikeDetSettings.Parameters SpikeDetParameters
      {
         get { return spikeDetParameters; }
         set { spikeDetParameters = value; }
      }

      Parameters parameters;
      public Parameters Params
      {
         get { return parameters; }
         set { parameters = value; }
      }

      [Serializable]
      public class Parameters : ClonableEquatableSerializableClass<Parameters>
      {
         /// <summary>
         /// One shared instance built with the defaults; its properties have setters, so a change
         /// made through Default is seen by every reader of it.
         /// </summary>
         public static readonly Parameters Default = new Parameters();

         public Parameters()
         {
            prePeriodMs = ConstAlgorithms.RawRangeOnSpikesDefault.PRE_PERIOD_MS;
            postPeriodMs = ConstAlgorithms.RawRangeOnSpikesDefault.POST_PERIOD_MS;
         }
         float prePeriodMs;
         public float PrePeriodMs
         {
            get { return prePeriodMs; }
            set { prePeriodMs = value; }
         }

         float postPeriodMs;
         public float PostPeriodMs
         {
            get { return postPeriodMs; }
            set { postPeriodMs = value; }
         }
      }
   }
}
