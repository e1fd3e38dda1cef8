/*
 * Describes a named, colored group of channel coordinates, with value equality over name, color
 * and the ordered channel list. A single pairwise Equals(x, y) backs IEquatable, Equals(object)
 * and the == operators. GetHashCode folds in the same three parts, so equal clusters hash alike.
 * Cloning and CopyTo come from the serialization base class, and ClusterType lets callers holding
 * an ICluster tell this class from Roi and UserCluster.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Drawing;

namespace CybeNix.Common
{
    [Serializable]
    public class Cluster : ClonableEquatableSerializableClass<Cluster>, ICluster, IEqualityComparer<Cluster>, IEquatable<Cluster>
    {
        #region members
        private Color color;
        private String name;
        private ChCoord[] channelsCoords;

        #endregion

        #region properties
        public Color Color { get { return color; } set { color = value; } }
        public String Name { get { return name; } set { name = value; } }
        /// <summary>
        /// Gets or sets the coordinates of the channels which compose the cluster.
        /// </summary>
        public ChCoord[] Chs { get { return channelsCoords; } set { channelsCoords = value; } }
        #endregion

        #region Constructors

        /// <summary>
        /// The defaults give a usable empty cluster: the name "Cluster", Color.Empty and a
        /// zero-length channel array, so Chs.Length can always be read after this constructor.
        /// </summary>
        public Cluster()
        {
            this.name = "Cluster";
            this.color = Color.Empty;
            this.channelsCoords = new ChCoord[0];
        }

        public Cluster(String name, Color color)
            : this()
        {
            this.name = name;
            this.color = color;
        }

        public Cluster(String name, Color color, ChCoord[] chCoords)
            : this(name, color)
        {
            // Stores the given array itself, not a copy.
            this.channelsCoords = chCoords;
        }

        /// <summary>
        /// Shares the source's channel array, so writing an element through one cluster is seen by
        /// the other. Clone gives a deep copy.
        /// </summary>
        public Cluster(Cluster cluster)
        {
            name = cluster.name;
            color = cluster.color;
            channelsCoords = cluster.channelsCoords;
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
        ///
        public static bool operator ==(Cluster x, Cluster y)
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
        public static bool operator !=(Cluster x, Cluster y)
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

        public override bool Equals(Object obj)
        {
            if ((obj is Cluster) == false)
            {
                return false;
            }
            return this.Equals((Cluster)obj);
        }

        #endregion

        #region GetHashCode

        /// <summary>
        /// Starts from name and color, then mixes in the channel count and each coordinate in order
        /// with a factor of 17. The same channels in another order usually hash differently, and a
        /// null element adds only the multiplication.
        /// </summary>
        public override int GetHashCode()
        {
            int hc = name.GetHashCode() * 17 + color.GetHashCode();
            if (channelsCoords != null)
            {
                hc = hc * 17 + channelsCoords.Length;
                for (int i = 0; i < channelsCoords.Length; i++)
                {
                    hc = hc * 17;
                    if (this.channelsCoords[i] != null)
                    {
                        hc = hc + this.channelsCoords[i].GetHashCode();
                    }
                }
            }

            return hc;
        }

        #endregion

        #region Tostring methods
        /// <summary>
        /// Shows name, color and channel count, e.g. "Left; Color [Red]; 4 Chs".
        /// </summary>
        public override String ToString()
        {
            StringBuilder retVal = new StringBuilder();
            retVal.Append(Name + "; ");
            retVal.Append(this.Color.ToString() + "; ");
            retVal.Append(this.Chs.Length.ToString() + " Chs");
            return retVal.ToString();
        }

        #endregion

        #region IEqualityComparer<Cluster> Members

        /// <summary>
        /// Two clusters are equal when their names, colors and channel lists match element by
        /// element, in order. SequenceEqual compares the ChCoord elements by row and column. The
        /// null test uses the == operator, which returns before calling back here.
        /// </summary>
        public bool Equals(Cluster x, Cluster y)
        {
            if (Object.ReferenceEquals(x, y))
                return true;

            if (x == null || y == null)
                return false;

            if (x.name.Equals(y.name) == false)
                return false;
            if (x.color.Equals(y.color) == false)
                return false;
            if (x.channelsCoords.Length != y.channelsCoords.Length)
                return false;
            return x.channelsCoords.SequenceEqual(y.channelsCoords);
        }

        /// <summary>
        /// Null maps to 0 rather than throwing.
        /// </summary>
        public int GetHashCode(Cluster obj)
        {
            if (obj == null)
                return 0;
            return obj.GetHashCode();
        }

        #endregion

        #region IEquatable<Cluster> Members

        /// <summary>
        /// Compares through the pairwise Equals, with this instance as the first argument.
        /// </summary>
        public bool Equals(Cluster other)
        {
            return this.Equals(this, other);
        }

        #endregion

        #region ICluster Members

        /// <summary>
        /// Reports the kind of cluster; Roi and UserCluster override it.
        /// </summary>
        public virtual ClusterType ClusterType
        {
            get { return ClusterType.Cluster; }
        }

        #endregion
    }
}
