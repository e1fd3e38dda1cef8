using System;
using System.Collections.Generic;
using CybeNix.Common;

namespace CybeNix.Devices
{
	[Serializable]
	public class MeaSystem : EqualityComparer<MeaSystem>, IEquatable<MeaSystem>
	{
		public static readonly MeaSystem Unknown = new MeaSystem{Provider = MeaProvider.Unknown,
		                                                        Model = MeaModelBase.Unknown};
		
		private MeaProvider provider;
		public MeaProvider Provider {get { return provider;} set { provider = value;}}
		
		private MeaModelBase model;
		public MeaModelBase Model {get { return model;} set { model = value;}}
		
		/// <summary>
		/// _melreVan chips are full grids rebuilt from the system alone; any other layout is stored
		/// with the chip.
		/// </summary>
		public MeaTopography Topography
		{
			get { return (Provider == MeaProvider._melreVan) ? MeaTopography.Grid : MeaTopography.Independent; }
		}
		
		/// <summary>
		/// Rebuilds a system from the packed value: the provider comes from the bits above 16, and
		/// the model is built only for _melreVan. For any other provider, Model is MeaModelBase.Unknown.
		/// </summary>
		public static MeaSystem FromBinary(int value)
		{
			var result = new MeaSystem();
			result.Provider = (MeaProvider) (value >> 16);
			short meaId = (short) (value & 0xFF);
			
			if(result.Provider == MeaProvider._melreVan)
				result.Model = new MeaModel3Brain{ MeaId = meaId };
			else
				result.Model = MeaModelBase.Unknown;
			
			return result;
		}
		
		public int ToBinary()
		{
			// Provider goes in the high 16 bits and MeaId in the low 16. For example, _melreVan (1)
			// with BioChip4096E (3) packs to 1<<16 | 3 = 65539.
			return ((short) Provider) << 16 | (Model.MeaId & 0xFFFF);
		}
		
		public override bool Equals(Object obj)
		{
			if (!(obj is MeaSystem))
				return false;
			
			return Equals((MeaSystem) obj);
		}
		
		public override int GetHashCode()
		{
			// Uses the same two fields that Equals compares, so equal systems hash alike.
			return (Provider.GetHashCode() + 17 * Model.GetHashCode());
		}
		
		public override String ToString()
		{
			return "{ Provider: " + Provider.GetDescription() + "; Model: " + Model.ToString() + "}";
		}
	
		/// <summary>
		/// The reference and null checks come first so that a null left operand returns a result
		/// instead of calling Equals on null.
		/// </summary>
		public static bool operator == (MeaSystem x, MeaSystem y) 
		{
			if (ReferenceEquals(x, y))
				return true;
			if (ReferenceEquals(x, null))
				return false;
			return (x.Equals(y));  
		}
	
		public static bool operator != (MeaSystem x, MeaSystem y) 
		{
			return (!(x == y));  
		}

		#region IEqualityComparer implementation
		public override bool Equals (MeaSystem x, MeaSystem y)
		{
			return x.Equals(y);
		}

		public override int GetHashCode (MeaSystem obj)
		{
			return obj.GetHashCode();
		}
		#endregion

		#region IEquatable implementation
		public bool Equals (MeaSystem other)
		{
			if (ReferenceEquals(other, null))
				return false;
			return (Provider == other.Provider &&
			        Model == other.Model);
		}
		#endregion
	}
}
