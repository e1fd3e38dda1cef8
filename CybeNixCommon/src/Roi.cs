/*
 * Region of interest: a Cluster that also records a RecMode, which takes part in equality, hashing
 * and ToString. Equality is layered on Cluster: the pairwise Equals checks the mode, then the base
 * comparison of name, color and channels. Equals(object), Equals(Roi) and the == operators all
 * route to that method. ClusterType reports Roi, so callers holding an ICluster can tell the kinds
 * apart.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace CybeNix.Common
{
    [Serializable]
    public class Roi : Cluster, IEqualityComparer<Roi>, IEquatable<Roi>
    {
        #region Members
        RecMode userRecType;

        #endregion

        #region Constructors
        /// <summary>
        /// The base default constructor runs first and names it "Cluster". This one then replaces
        /// the name with an empty string and sets the mode to the RecMode default.
        /// </summary>
        public Roi()
        {
            Name = "";
            Color = Color.Empty;
            Chs = new ChCoord[0];
            userRecType = default(RecMode);
        }

        public Roi (string name, Color color, RecMode userRecType)
            : base (name, color)
        {
            this.userRecType = userRecType;
        }

        public Roi(string name, Color color, RecMode userRecType, ChCoord[] chs)
            : base(name, color, chs)
        {
            this.userRecType = userRecType;
        }

        /// <summary>
        /// Without an explicit mode, the region uses RecMode.Raw.
        /// </summary>
        public Roi(string name, Color color, ChCoord[] chs)
            : this(name, color, RecMode.Raw, chs)
        {
        }

        /// <summary>
        /// Copies name, color and the channel array reference from any ICluster. The mode is always
        /// RecMode.Raw, even when the source is itself a Roi.
        /// </summary>
        public Roi(ICluster cluster)
            : this(cluster.Name, cluster.Color, cluster.Chs)
        {
        }

        #endregion 

        #region Properties

        public RecMode UserRecType { get { return userRecType; } set { userRecType = value; } }

        #endregion

        #region ICluster Members

        public override ClusterType ClusterType
        {
            get { return ClusterType.Roi; }
        }

        #endregion

        #region Operators and casts

        /// <summary>
        /// The == operator.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// true/ false
        /// </returns>
        public static bool operator ==(Roi x, Roi y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return true;
            }

            if ((Object.ReferenceEquals(x, null)) || (Object.ReferenceEquals(y, null)))
            {
                return false;
            }

            return x.Equals(y);
        }

        /// <summary>
        /// The != operator.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// true/ false
        /// </returns>
        public static bool operator !=(Roi x, Roi y)
        {
            if (Object.ReferenceEquals(x, y))
            {
                return false;
            }

            if ((Object.ReferenceEquals(x, null)) || (Object.ReferenceEquals(y, null)))
            {
                return true;
            }

            return !x.Equals(y);
        }


        #endregion

        #region Equals

        /// <summary>
        /// Through this override, a Roi can be equal only to another Roi.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if ((obj is Roi) == false)
            {
                return false;
            }
            return this.Equals((Roi)obj);
        }

        #endregion

        #region GetHashCode

        /// <summary>
        /// Combines the mode's hash with the Cluster hash, so two regions that differ only in mode
        /// usually hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            int hc = userRecType.GetHashCode() * 17 + base.GetHashCode();
            return hc;
        }
        #endregion

        #region Tostring methods
        public override String ToString()
        {
            StringBuilder retVal = new StringBuilder();
            retVal.Append(Name + "; ");
            retVal.Append(this.Color.ToString() + "; ");
            retVal.Append(userRecType.ToString() + "; ");
            retVal.Append(this.Chs.Length.ToString() + " Chs");
            return retVal.ToString();
        }

        #endregion

        #region IEqualityComparer<Roi> Members

        /// <summary>
        /// Checks the mode first, then defers to Cluster.Equals(x, y) for name, color and channels.
        /// </summary>
        public bool Equals(Roi x, Roi y)
        {
            return x.userRecType == y.userRecType && base.Equals(x, y);
        }

        public int GetHashCode(Roi obj)
        {
            if (obj == null)
                return 0;
            return obj.GetHashCode();
        }

        #endregion

        #region IEquatable<Roi> Members

        public bool Equals(Roi other)
        {
            return this.Equals(this, other);
        }

        #endregion
    }
}
