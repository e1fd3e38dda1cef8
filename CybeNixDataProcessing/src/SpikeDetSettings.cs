/*
 * Defines the available spike detection algorithms and the serializable settings that group
 * whether detection is scheduled, which channels it covers and a nested Parameters block.
 * Parameters starts from ConstAlgorithms.SpikeDetDefault values. Two shared instances give offline
 * and online defaults that differ only in the selected algorithm. Equality and hashing are
 * algorithm-aware: they compare and hash only a per-algorithm subset of fields. As a result, two
 * Parameters objects that differ solely outside the subset of their algorithm count as equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// The attribute pairs this enum with EnumToStringUsingDescription for components that look up
    /// converters through TypeDescriptor.
    /// </summary>
    [TypeConverter(typeof(EnumToStringUsingDescription))]
    public enum SpikeDetectionAlgorithm : byte
    {
        [Description("PTSD (Precise Timing Spike Detection)")]
        Ptsd = 0,

        [Description("SWDT (Sliding Window Differential Threshold)")]
        Swdt = 1,

        [Description("HT (Hard Threshold)")]
        HardThr = 2,

        [Description("QBD (Quantile Based Detection)")]
        Qbd = 3,

        /// <summary>
        /// The explicit 255 keeps this value apart from the sequential 0 to 3. Equals and
        /// GetHashCode treat it through their default branch.
        /// </summary>
        [Description("Detection of Saturation Values")]
        SaturationDetection = 255
    }

    // Settings
    [Serializable()]
    public class SpikeDetSettings : ClonableEquatableSerializableClass<SpikeDetSettings>
    {
        private bool isScheduled;
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        private ChCoord[] chs;
        private Parameters parameters;
        public bool IsScheduled
        {
            get { return isScheduled; }
            set { isScheduled = value; }
        }

        public ChCoord[] Chs
        {
            get { return chs; }
            set { chs = value; }
        }

        public Parameters Params
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// Each new settings object gets its own freshly built Parameters rather than a reference
        /// to DefaultOffline or DefaultOnline.
        /// </summary>
        public SpikeDetSettings() : base()
        {
            isScheduled = ConstAlgorithms.SpikeDetDefault.SCHEDULED;
            chs = new ChCoord[0];
            parameters = new Parameters();
        }

        // Parameters
        [Serializable()]
        public class Parameters : ClonableEquatableSerializableClass<Parameters>, IEqualityComparer<Parameters>,
            IEquatable<Parameters>
        {
            /// <summary>
            /// readonly fixes only the reference. The public setters still change these shared
            /// objects for every user of the fields.
            /// </summary>
            public static readonly Parameters DefaultOffline = new Parameters(true);
            public static readonly Parameters DefaultOnline = new Parameters(false);
            
            // General Parameters
            private SpikeDetectionAlgorithm algorithm;
            private float stdDevFactor;
            private SpikeAssignmentRule assignmentRule;
            private float htInspectionWindowLength;
            private float swdtSlidingWindowLength;
            private float ptsdPeakLifetimePeriod;
            private float refractoryPeriod;
            private float ptsdOvershoot;
            /// <summary>
            /// Initialised from IS_ACCURATE. It takes part in equality and hashing for every
            /// algorithm except Qbd.
            /// </summary>
            private bool isNoiseUpdated;

            // QBD Parameters
            private float qbdThreshold;
            private float qbdMinAvgAmp;
            private float qbdMaxLenght;
            private float qbdMinLenght;
            private float qbdRepolarizationThreshold;


            // Properties
            #region Public Propeties

            public SpikeDetectionAlgorithm Algorithm
            {
                get { return algorithm; }
                set { algorithm = value; }
            }

            public float StdDevFactor
            {
                get { return stdDevFactor; }
                set { stdDevFactor = value; }
            }

            public float RefractoryPeriod
            {
                get { return refractoryPeriod; }
                set { refractoryPeriod = value; }
            }

            public SpikeAssignmentRule AssignmentRule
            {
                get { return assignmentRule; }
                set { assignmentRule = value; }
            }

            public float HtInspectionWindowLength
            {
                get { return htInspectionWindowLength; }
                set { htInspectionWindowLength = value; }
            }

            public float SwdtSlidingWindowLength
            {
                get { return swdtSlidingWindowLength; }
                set { swdtSlidingWindowLength = value; }
            }

            public float PtsdPeakLifetimePeriod
            {
                get { return ptsdPeakLifetimePeriod; }
                set { ptsdPeakLifetimePeriod = value; }
            }

            public float PtsdOvershoot
            {
                get { return ptsdOvershoot; }
                set { ptsdOvershoot = value; }
            }

            public bool IsNoiseUpdated
            {
                get { return isNoiseUpdated; }
                set { isNoiseUpdated = value; }
            }
            
            public float QbdThreshold
            {
                get { return qbdThreshold; }
                set { qbdThreshold = value; }
            }

            public float QbdMinAvgAmp
            {
                get { return qbdMinAvgAmp; }
                set { qbdMinAvgAmp = value; }
            }

            public float QbdMaxLenght
            {
                get { return qbdMaxLenght; }
                set { qbdMaxLenght = value; }
            }

            public float QbdMinLenght
            {
                get { return qbdMinLenght; }
                set { qbdMinLenght = value; }
            }

            public float QbdRepolarizationThreshold
            {
                get { return qbdRepolarizationThreshold; }
                set { qbdRepolarizationThreshold = value; }
            }

            #endregion


            public Parameters()
            {
                // Constants are cast to the enum types. A value outside the defined members still
                // produces an undefined enum value without an error.
                algorithm = (SpikeDetectionAlgorithm)ConstAlgorithms.SpikeDetDefault.DEFAULT_ALGORITHM_OFFLINE;
                assignmentRule = (SpikeAssignmentRule)ConstAlgorithms.SpikeDetDefault.ASSIGNMENT_RULE;
                stdDevFactor = ConstAlgorithms.SpikeDetDefault.STANDARD_DEVIATION_FACTOR;
                htInspectionWindowLength = ConstAlgorithms.SpikeDetDefault.HT_INSPECTION_WINDOW_LENGTH;
                swdtSlidingWindowLength = ConstAlgorithms.SpikeDetDefault.SWDT_SLIDING_WINDOW_LENGTH;
                ptsdPeakLifetimePeriod = ConstAlgorithms.SpikeDetDefault.PTSD_PEAK_LIFETIME_PERIOD;
                refractoryPeriod = ConstAlgorithms.SpikeDetDefault.REFRACTORY_PERIOD;
                ptsdOvershoot = ConstAlgorithms.SpikeDetDefault.PTSD_OVERSHOOT;
                isNoiseUpdated = ConstAlgorithms.SpikeDetDefault.IS_ACCURATE;
                qbdThreshold = ConstAlgorithms.SpikeDetDefault.OLIVER_THR;
                qbdMinAvgAmp = ConstAlgorithms.SpikeDetDefault.OLIVER_MIN_AVG_AMP;
                qbdMaxLenght = ConstAlgorithms.SpikeDetDefault.OLIVER_MAX_LENGHT;
                qbdMinLenght = ConstAlgorithms.SpikeDetDefault.OLIVER_MIN_LENGHT;
                qbdRepolarizationThreshold = ConstAlgorithms.SpikeDetDefault.OLIVER_REP_THR;
            }

            /// <summary>
            /// Runs the full default initialisation first, then overrides only the algorithm. As a
            /// result, the offline and online defaults share every other value.
            /// </summary>
            private Parameters(bool offline) : this()
            {
                algorithm = (SpikeDetectionAlgorithm)(offline
                                ? ConstAlgorithms.SpikeDetDefault.DEFAULT_ALGORITHM_OFFLINE
                                : ConstAlgorithms.SpikeDetDefault.DEFAULT_ALGORITHM_ONLINE);
            }

            // Operator Overload ==
            public static bool operator ==(Parameters x, Parameters y)
            {
                // The null checks use ReferenceEquals so that this operator is not re-entered.
                if (Object.ReferenceEquals(x, y))
                    return true;
                if (Object.ReferenceEquals(x, null))
                    return false;
                if (Object.ReferenceEquals(y, null))
                    return false;

                return x.Equals(y);
            }

            // Operator Overload !=
            public static bool operator !=(Parameters x, Parameters y)
            {
                if (Object.ReferenceEquals(x, y))
                    return false;
                if (Object.ReferenceEquals(x, null))
                    return true;
                if (Object.ReferenceEquals(y, null))
                    return true;

                return !x.Equals(y);
            }

            public override bool Equals(Object obj)
            {
                // Any object that is not Parameters, including null, gives false. Otherwise the
                // two-argument comparer does the field comparison.
                if (!(obj is Parameters))
                    return false;

                return this.Equals((Parameters) obj);
            }

            public override int GetHashCode()
            {
                // Starts from the algorithm, then for each case multiplies by 17 and adds, over
                // the same field subset that Equals compares for that algorithm. For example, Swdt
                // chains algorithm, stdDevFactor, assignmentRule and swdtSlidingWindowLength, then
                // isNoiseUpdated after the switch. A change to one method's subset needs the same
                // change in the other.
                int hash = algorithm.GetHashCode();
                switch (algorithm)
                {
                    case SpikeDetectionAlgorithm.Ptsd:
                        hash = hash*17 + stdDevFactor.GetHashCode();
                        hash = hash*17 + assignmentRule.GetHashCode();
                        hash = hash*17 + ptsdPeakLifetimePeriod.GetHashCode();
                        hash = hash*17 + refractoryPeriod.GetHashCode();
                        hash = hash*17 + ptsdOvershoot.GetHashCode();
                        break;
                    case SpikeDetectionAlgorithm.Swdt:
                        hash = hash*17 + stdDevFactor.GetHashCode();
                        hash = hash*17 + assignmentRule.GetHashCode();
                        hash = hash*17 + swdtSlidingWindowLength.GetHashCode();
                        break;
                    case SpikeDetectionAlgorithm.HardThr:
                        hash = hash*17 + stdDevFactor.GetHashCode();
                        hash = hash*17 + assignmentRule.GetHashCode();
                        hash = hash*17 + htInspectionWindowLength.GetHashCode();
                        hash = hash*17 + refractoryPeriod.GetHashCode();
                        break;
                    case SpikeDetectionAlgorithm.Qbd:
                        hash = hash*17 + qbdThreshold.GetHashCode();
                        hash = hash*17 + qbdMinAvgAmp.GetHashCode();
                        hash = hash*17 + qbdMinLenght.GetHashCode();
                        hash = hash*17 + qbdMaxLenght.GetHashCode();
                        hash = hash*17 + qbdRepolarizationThreshold.GetHashCode();
                        // Qbd returns here and skips isNoiseUpdated, matching Equals, which
                        // ignores that flag for Qbd.
                        return hash;
                    // Covers SaturationDetection and any undefined enum value.
                    default:
                        hash = hash*17 + stdDevFactor.GetHashCode();
                        hash = hash*17 + assignmentRule.GetHashCode();
                        break;
                }
                hash = hash*17 + isNoiseUpdated.GetHashCode();
                return hash;
            }

            public override string ToString()
            {
                // Shows only the algorithm, so unequal Parameters can print identically.
                return "Algo: " + algorithm;
            }

            #region IEquatable<SpikeDetSettings.Parameters> and IEqualityComparer<SpikeDetSettings.Parameters> members

            /// <summary>
            /// The algorithm must match first, then each branch compares its fields with float ==.
            /// A NaN in a compared field therefore makes a copy unequal, although the same
            /// reference is caught as equal above.
            /// </summary>
            public bool Equals(Parameters x, Parameters y)
            {
                if (Object.ReferenceEquals(x, y))
                    return true;
                // If one is null, but not both, return false.
                if (x == null)
                    return false;
                if (y == null)
                    return false;

                // Check whether the settings' properties are equal.
                if (x.algorithm != y.algorithm)
                    return false;
                // The algorithms are already equal here, so switching on x covers both sides.
                switch (x.algorithm)
                {
                    case SpikeDetectionAlgorithm.Ptsd:
                        return x.stdDevFactor == y.stdDevFactor && x.assignmentRule == y.assignmentRule &&
                               x.ptsdPeakLifetimePeriod == y.ptsdPeakLifetimePeriod &&
                               x.refractoryPeriod == y.refractoryPeriod && x.ptsdOvershoot == y.ptsdOvershoot &&
                               x.isNoiseUpdated == y.isNoiseUpdated;
                    case SpikeDetectionAlgorithm.Swdt:
                        return x.stdDevFactor == y.stdDevFactor && x.assignmentRule == y.assignmentRule &&
                               x.swdtSlidingWindowLength == y.swdtSlidingWindowLength &&
                               x.isNoiseUpdated == y.isNoiseUpdated;
                    case SpikeDetectionAlgorithm.HardThr:
                        return x.stdDevFactor == y.stdDevFactor && x.assignmentRule == y.assignmentRule &&
                               x.htInspectionWindowLength == y.htInspectionWindowLength && x.refractoryPeriod == y.refractoryPeriod && x.isNoiseUpdated == y.isNoiseUpdated;
                    case SpikeDetectionAlgorithm.Qbd:
                        return x.qbdThreshold == y.qbdThreshold && x.qbdMinAvgAmp == y.qbdMinAvgAmp &&
                               x.qbdMinLenght == y.qbdMinLenght &&
                               x.qbdMaxLenght == y.qbdMaxLenght && x.qbdRepolarizationThreshold == y.qbdRepolarizationThreshold;
                    default:
                        return x.stdDevFactor == y.stdDevFactor && x.assignmentRule == y.assignmentRule &&
                               x.isNoiseUpdated == y.isNoiseUpdated;
                }
            }

            public int GetHashCode(Parameters obj)
            {
                // A null argument hashes to 0 without a call on it.
                if (obj == null)
                    return 0;

                return obj.GetHashCode();
            }

            /// <summary>
            /// IEquatable entry point that routes through the two-argument comparer with this as x,
            /// so a null other gives false.
            /// </summary>
            public bool Equals(Parameters other)
            {
                return Equals(this, other);
            }

            #endregion
        }
    }
}
