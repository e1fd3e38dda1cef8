/*
 * Holds default parameter values for the processing algorithms as static members of nested
 * structs, one struct per algorithm or topic. Three kinds of member appear: const fields fixed at
 * compile time, static readonly fields with initializers, and static readonly fields filled in a
 * static constructor. Such a constructor runs once, before the struct's first static member is
 * read. Settings classes such as NetBurstDetSettings copy these values in their constructors.
 */
namespace CybeNix.DataProcessing
{
   public class ConstAlgorithms
   {
      public struct PeakDetDefault
      {
         /// <summary>
         /// Reading BIN_SIZE_MS runs StdAndMeanDefault's static constructor first, so this
         /// evaluates to (int)(100 * 4) = 400 rather than 0.
         /// </summary>
         public static readonly int MIN_DURATION_MS = (int)(StdAndMeanDefault.BIN_SIZE_MS * 4);
      }
      public struct StdAndMeanDefault
      {
         /// <summary>
         /// Runs once, on first access to any static member of the struct; readonly statics can be
         /// assigned only here or in their own initializer.
         /// </summary>
         static StdAndMeanDefault()
         {
            BIN_SIZE_MS = 100;
            OFFLINE_NUMBER_OF_TRIALS = 5;
            ONLINE_NUMBER_OF_TRIALS = 3;
            ONLINE_OUTLIERS_THR = 2.5;
            // 5e3 is the double literal 5000, matching the field type.
            ONLINE_REFRESH_PERIOD_MS = 5e3;
            ONLINE_NOISE_VALIDITY_S = 30;

            // Stored as float; the two bounds set below, 10 and 50, lie within this 2 to 200
            // range.
            ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN = 2;
            ONLINE_MANUALNOISE_DISP_RANGE_STD_MAX = 200;
            ONLINE_MANUALNOISE_DISP_RANGE_STD_LOWER_BOUND = 10;
            ONLINE_MANUALNOISE_DISP_RANGE_STD_UPPER_BOUND = 50;
            MAX__FURTHER_ATTEMPTS = 5;
         }
         public static readonly double BIN_SIZE_MS;
         public static readonly int OFFLINE_NUMBER_OF_TRIALS;
         public static readonly int ONLINE_NUMBER_OF_TRIALS;
         public static readonly double ONLINE_OUTLIERS_THR;
         public static readonly double ONLINE_REFRESH_PERIOD_MS;
         public static readonly double ONLINE_NOISE_VALIDITY_S;

         public static readonly float ONLINE_MANUALNOISE_DISP_RANGE_STD_MIN;
         public static readonly float ONLINE_MANUALNOISE_DISP_RANGE_STD_MAX;
         public static readonly float ONLINE_MANUALNOISE_DISP_RANGE_STD_LOWER_BOUND;
         public static readonly float ONLINE_MANUALNOISE_DISP_RANGE_STD_UPPER_BOUND;
         public static readonly int MAX__FURTHER_ATTEMPTS;
      }

      public struct ArtifactDetDefault
      {
         /// <summary>
         /// The static constructor assigns nothing, so SCHEDULED stays false and DEFAULT_ALGORITHM
         /// stays 0.
         /// </summary>
         static ArtifactDetDefault()
         {
         }
         public static readonly bool SCHEDULED;
         public static readonly byte DEFAULT_ALGORITHM;
         /// <summary>
         /// Unlike the static readonly fields, const values are copied into calling code when it is
         /// compiled, so a change here reaches other assemblies only after they are rebuilt.
         /// </summary>
         public const int AUTO_ARTIFACT_DETECTION_NUMBER_OF_ATTEMPTS = 5;
         public const int AUTO_ARTIFACT_DETECTION_STD_DEV_FACTOR = 70;
         public const byte STD_FACTOR_FOR_ARTIFACT_ZONE = 3;
         public const float OVERSTEP_BACKWARD_FOR_ARTIFACT_ZONE = 0.5f; //s
         public const float OVERSTEP_FORWARD_FOR_ARTIFACT_ZONE = 1f; //s
         public const float AUTO_ARTIFACT_DETECTION_MIN_FACTOR = 0.75f; //s
         public const int MAX_SECONDS_OF_RAW_PREVIEW = 30;
         public const int NUMBER_OF_STEPS = 100;
      }
      public struct SpikeDetDefault
      {
         static SpikeDetDefault()
         {
            SCHEDULED = true;
            // Enum members are stored as byte, so their values must fit in 0 to 255; a reader
            // casts them back to the enum, as NetBurstDetSettings does for the network-burst
            // algorithm.
            DEFAULT_ALGORITHM_OFFLINE = (byte)SpikeDetectionAlgorithm.Swdt;
            DEFAULT_ALGORITHM_ONLINE = (byte)SpikeDetectionAlgorithm.Ptsd;
            ASSIGNMENT_RULE = (byte)SpikeAssignmentRule.NegPeak;
            STANDARD_DEVIATION_FACTOR = 8.0f;
            HT_INSPECTION_WINDOW_LENGTH = 0.5f;
            SWDT_SLIDING_WINDOW_LENGTH = 2.0f;
            PTSD_PEAK_LIFETIME_PERIOD = 2.0f;
            PTSD_OVERSHOOT = 0.7f;
            IS_ACCURATE = false;
            SKIP_SAMPLES_WHEN_SATURATION = 2;
            UPDATE_RATE_FOR_NOISE_INFO = 0.2f;
            REFRACTORY_PERIOD = 1.0f;
         }
         public static readonly bool SCHEDULED;
         public static readonly byte DEFAULT_ALGORITHM_OFFLINE;
         public static readonly byte DEFAULT_ALGORITHM_ONLINE;
         public static readonly byte ASSIGNMENT_RULE;
         public static readonly float STANDARD_DEVIATION_FACTOR;
         public static readonly float HT_INSPECTION_WINDOW_LENGTH;
         public static readonly float SWDT_SLIDING_WINDOW_LENGTH;
         public static readonly float PTSD_PEAK_LIFETIME_PERIOD;
         public static readonly float REFRACTORY_PERIOD;
         public static readonly float PTSD_OVERSHOOT;
         public static readonly bool IS_ACCURATE;
         public static readonly int SKIP_SAMPLES_WHEN_SATURATION;
         public static readonly double UPDATE_RATE_FOR_NOISE_INFO;

         /// <summary>
         /// This const shares its name with ArtifactDetDefault.NUMBER_OF_STEPS, which is 100; each
         /// is reached through its own struct name.
         /// </summary>
         public const int NUMBER_OF_STEPS = 16777216;
         public const float OLIVER_THR = 9.0f;
         public const float OLIVER_MIN_AVG_AMP = 5.0f;
         public const float OLIVER_MIN_LENGHT = 0.4f;
         public const float OLIVER_MAX_LENGHT = 1.5f;
         public const float OLIVER_REP_THR = 0.0f;
      }

      public struct WaveformExtractionDefault
      {
         public static readonly short FRAMES_BEFORE_TIMESTAMP = 9;
         public static readonly short FRAMES_AFTER_TIMESTAMP = 10;
      }

      public struct BurstDetDefault
      {
         static BurstDetDefault()
         {
            SCHEDULED = true;
            MINUMUN_INTRABURST_SPIKES = 5;
            MAXIMUM_INTRABURST_ISI = 30;
            BURSTING_RATE_THRESHOLD = 0.4f; //#spikes per channel in minimum tracking period
         }
         public static readonly bool SCHEDULED;
         public static readonly short MINUMUN_INTRABURST_SPIKES;
         public static readonly short MAXIMUM_INTRABURST_ISI; //ms
         public static readonly float BURSTING_RATE_THRESHOLD;
      }

      public struct WaveLetDetDefault
      {
         public static readonly double BIN_SIZE = 1; //in ms.
         public static readonly double MIN_DIM_CHUNK_FOR_ANALYSIS = 500d; //in sample number
      }

      public struct DenoisingDefault
      {
         public static readonly int MAX_DENOISING_LEVEL = 3;
      }

      public struct NetBurstDetDefault
      {
         static NetBurstDetDefault()
         {
            SCHEDULED = true;
            // NetBurstDetSettings casts this byte back to NetBurstDetectionAlgorithm, so the enum
            // and this default must stay in step.
            DEFAULT_ALGORITHM = (byte)NetBurstDetectionAlgorithm.SpikesSequence;
            ADMIT_RECURSIVENESS = false;
            AUTODET_NETBURST_END = true;
            // These fields are short, so any default here must stay within -32768 to 32767;
            // SPIKES_RATE_THR at 2000 is well inside.
            MINUMUN_ENGAGED_CHANNELS = 50;
            MAXIMUM_CROSS_EVENT_INTERVAL = 30; //ms
            SPIKES_RATE_THR = 2000;
            MIN_DURATION = 100; //in ms
            WAFR_BIN_SIZE = 10; //in ms
            WAFR_BLANKING_WINDOW = 4f; //in ms
         }
         public static readonly bool SCHEDULED;
         public static readonly byte DEFAULT_ALGORITHM;
         public static readonly bool ADMIT_RECURSIVENESS;
         public static readonly bool AUTODET_NETBURST_END;
         public static readonly short MINUMUN_ENGAGED_CHANNELS;
         public static readonly short MAXIMUM_CROSS_EVENT_INTERVAL; //ms
         public static readonly short SPIKES_RATE_THR;
         public static readonly short MIN_DURATION; //in ms
         public static readonly short WAFR_BIN_SIZE; //in ms
         public static readonly float WAFR_BLANKING_WINDOW; //in ms
      }

      /// <summary>
      /// Limits of the digital (12-bit) samples; a channel that reaches them is saturated.
      /// </summary>
      public struct MeaRecording
      {
         public const short CybeNixMinSignal = 0;
         /// <summary>
         /// 4095 is 2^12 - 1, the largest value a 12-bit sample can hold.
         /// </summary>
         public const short CybeNixMaxSignal = 4095;
      }

      public struct RawRangeOnSpikesDefault
      {
         /// <summary>
         /// These int values are widened to float when RawRangesOnSpikeSettings.Parameters copies
         /// them into PrePeriodMs and PostPeriodMs.
         /// </summary>
         public static readonly int PRE_PERIOD_MS = 10;
         public static readonly int POST_PERIOD_MS = 10;
      }

   }
}
