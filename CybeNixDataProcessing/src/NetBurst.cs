/*
 * Holds one detected network burst as a serializable value type. It records the start and end,
 * channel count, channel indexes with per-channel spike counts, total spike count, amplitude in
 * microvolts, and two more float values, Inbi and Nbp. Every field is exposed through a plain
 * get/set property.
 */
using System;

namespace CybeNix.DataProcessing
{
   /// <summary>
   /// Contains data structures relative to the network burst extraction algorithm.
   /// </summary>
   
   [Serializable]
   public struct NetBurst
   {
      /// <summary>
      /// Inbi and Nbp have no parameters and are set to 0, because a struct constructor has to
      /// assign every field.
      /// </summary>
      public NetBurst(long start, long end, short noOfChs, UInt16[] chIndexes, int[] noOfspikesPerCh, 
         int totNoOfSpikes, float amplitude)
      {
         Start = start;
         End = end;
         NoOfChs = noOfChs;
         // The arrays are stored by reference, so copies of this struct share them with each other
         // and with the caller.
         this.chIndexes = chIndexes;
         this.noOfSpikesPerCh = noOfspikesPerCh;
         this.totNoOfSpikes = totNoOfSpikes;
         this.amplitude = amplitude;
         inbi = 0;
         nbp = 0;
      }

      long start;
      public long Start
      {
         get { return start; }
         set { start = value; }
      }

      long end;
      public long End
      {
         get { return end; }
         set { end = value; }
      }

      short noOfChs;
      public short NoOfChs
      {
         get { return noOfChs; }
         set { noOfChs = value; }
      }

      UInt16[] chIndexes;
      public UInt16[] ChIndexes
      {
         get { return chIndexes; }
         set { chIndexes = value; }
      }

      int[] noOfSpikesPerCh;
      public int[] NoOfSpikesPerCh
      {
         get { return noOfSpikesPerCh; }
         set { noOfSpikesPerCh = value; }
      }

      int totNoOfSpikes;
      public int TotNoOfSpikes
      {
         get { return totNoOfSpikes; }
         set { totNoOfSpikes = value; }
      }

      float amplitude;
      public float Amplitude  // in microVolts
      {
         get { return amplitude; }
         set { amplitude = value; }
      }

      float  inbi;
      public float Inbi
      {
         get { return inbi; }
         set { inbi = value; }
      }

      float nbp;
      public float Nbp
      {
         get { return nbp; }
         set { nbp = value; }
      }

   }
}
