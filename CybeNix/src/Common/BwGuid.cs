using System;
using System.Collections.Generic;

namespace CybeNix.Common
{
    /// <summary>
    /// Equality and hashing use only the Guid, not Obj. They are reached only through
    /// IEqualityComparer&lt;BWGuid&gt;, and null arguments throw.
    /// </summary>
    public class BWGuid : IEqualityComparer<BWGuid>
    {
        #region Initial setting

        /// <summary>
        /// NotSpecif holds Guid.Empty. Every public constructor call gets a new Guid.
        /// </summary>
        public readonly static BWGuid NotSpecif = new BWGuid();

        // Guid
        Guid _guid = Guid.Empty;

        // object to keep the referente to the application. This way the service returns only the guid, but it keeps the reference to the object
        object obj;
        public object Obj
        {
            get { return obj; }
        }
        #endregion

        private BWGuid()
        {
            _guid = Guid.Empty;
        }

        public BWGuid(object obj)
        {
            this.obj = obj;
            _guid = Guid.NewGuid();
        }

        bool IEqualityComparer<BWGuid>.Equals(BWGuid x, BWGuid y)
        {
            return x._guid.Equals(y._guid);
        }

        int IEqualityComparer<BWGuid>.GetHashCode(BWGuid obj)
        {
            return obj._guid.GetHashCode();
        }
    }
}
