using System;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Strucutre for artifact
    /// </summary>
    [Serializable]
    public struct Artifact
    {
        /// <summary>
        /// Through the properties, all three times must be non-negative; a negative value throws
        /// ArgumentException and keeps the old value.
        /// </summary>
        private long actual;
        /// <summary>
        /// Gets or sets the actual artifact time
        /// </summary>
        public long Actual
        {
            get { return this.actual; }
            set
            {
                if (value >= 0) { this.actual = value; }
                else { throw new ArgumentException("The artifact actual time can't be negative"); }
            }
        }

        private long start;
        /// <summary>
        /// Gets or sets the artifact start time
        /// </summary>
        public long Start
        {
            get { return this.start; }
            set
            {
                if (value >= 0) { this.start = value; }
                else { throw new ArgumentException("The artifact start time can't be negative"); }
            }
        }

        private long end;
        /// <summary>
        /// Gets or sets the artifact end time
        /// </summary>
        public long End
        {
            get { return this.end; }
            set
            {
                if (value >= 0) { this.end = value; }
                else { throw new ArgumentException("The artifact end time can't be negative"); }
            }
        }

        private bool isReference;
        /// <summary>
        /// Gets or sets whether the artifact is detected based on reference channels or not
        /// </summary>
        public bool IsReference
        {
            get { return this.isReference; }
            set { this.isReference = value; }
        }

        /// <summary>
        /// Initializes new instance of <see cref="Artifact"/> structure
        /// </summary>
        /// <param name="actual"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public Artifact(long actual, long start, long end)
        {
            // The fields are assigned directly, so the constructor accepts negative times; the
            // non-negative rule only holds for later property assignments. No order between start,
            // actual and end is checked.
            this.actual = actual;
            this.start = start;
            this.end = end;

            // Only this constructor sets IsReference to true; default(Artifact) or a new array
            // element starts with false.
            this.isReference = true;
        }
    }
}
