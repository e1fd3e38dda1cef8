/*
 * Holds a chip model as a short id and treats two instances as equal when their runtime type and
 * id match; ==, both Equals overloads and both hash methods follow that rule. The class is also
 * its own EqualityComparer, and Unknown, with id 0, is the shared placeholder.
 */
using System;
using System.Collections.Generic;
using CybeNix.Common;

namespace CybeNix.Devices
{
	[Serializable]
	public class MeaModelBase: EqualityComparer<MeaModelBase>, IEquatable<MeaModelBase>
	{
		public static readonly MeaModelBase Unknown = new MeaModelBase{MeaId = 0};
		
		protected short meaId;
		public virtual short MeaId { get {return meaId;} set { meaId = value;} }
		
			
		public override bool Equals(Object obj)
		{
			if (!(obj is MeaModelBase))
				return false;
			
			return Equals((MeaModelBase) obj);
		}
		
		public override int GetHashCode()
		{
			// Hashing the type keeps hashes in step with Equals, which treats a base and a derived
			// model with the same id as different.
			return (GetType().GetHashCode() + 17 * meaId.GetHashCode());
		}
		
		public override String ToString()
		{
			return (meaId == Unknown.meaId) ? "Unknown" : meaId.ToString();
		}
		
		public static bool operator == (MeaModelBase x, MeaModelBase y) 
		{
			if (ReferenceEquals(x, y))
				return true;
			// Only x is null here, so the two differ.
			if (ReferenceEquals(x, null))
				return false;
			return (x.Equals(y));  
		}
		
		public static bool operator != (MeaModelBase x, MeaModelBase y) 
		{
			return (!(x == y));  
		}	
		
		#region IEqualityComparer implementation
		public override bool Equals (MeaModelBase x, MeaModelBase y)
		{
			return x.Equals(y);
		}

		public override int GetHashCode (MeaModelBase obj)
		{
			return obj.GetHashCode();
		}
		#endregion

		#region IEquatable implementation
		public bool Equals (MeaModelBase other)
		{
			if (ReferenceEquals(other, null))
				return false;
			return (GetType() == other.GetType() &&
			        meaId == other.meaId);
		}
		#endregion
	}
}
