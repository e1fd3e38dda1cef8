/*
 * A Cluster with a Visible flag that defaults to true and reports ClusterType.UserCluster. The
 * constructors assign the inherited properties after the base default constructor has run.
 * FromBase turns any ICluster into a UserCluster.
 */
using System;
using System.Drawing;

namespace CybeNix.Common
{
    [Serializable]
    public class UserCluster : Cluster
    {
        #region members

        /// <summary>
        /// Visible is not part of the inherited equality or hash, so two user clusters that differ
        /// only in visibility compare equal.
        /// </summary>
        private bool visible;

        #endregion

        #region properties

        public bool Visible { get { return visible; } set { visible = value; } }

        #endregion

        #region Constructors

        public UserCluster()
        {
            Name = "";
            Color = Color.Empty;
            Chs = new ChCoord[0];
            visible = true;
        }

        public UserCluster(String name, Color color)
        {
            Name = name;
            Color = color;
            Chs = new ChCoord[0];
            visible = true;
        }

        /// <summary>
        /// Stores the given array without copying it.
        /// </summary>
        public UserCluster(String name, Color color, ChCoord[] chCoords, bool visible)
        {
            Name = name;
            Color = color;
            Chs = chCoords;
            this.visible = visible;
        }

        /// <summary>
        /// Shares the source's channel array rather than copying it.
        /// </summary>
        public UserCluster(UserCluster cluster)
        {
            Name = cluster.Name;
            Color = cluster.Color;
            Chs = cluster.Chs;
            visible = cluster.Visible;
        }

        #endregion
        #region ICluster Members

        public override ClusterType ClusterType
        {
            get { return ClusterType.UserCluster; }
        }

        #endregion

        /// <summary>
        /// Create a UserCluster out of ICluster
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static UserCluster FromBase(ICluster c)
        {
            // An existing UserCluster is returned as the same instance, not a copy. Any other
            // ICluster becomes a new, visible UserCluster that shares its channel array.
            if (c is UserCluster)
                return (UserCluster)c;
            else
                return new UserCluster(c.Name, c.Color, c.Chs, true);
        }
    }
}
