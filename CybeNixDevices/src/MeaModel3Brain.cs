/*
 * Names chip models by a short id limited to the nested Model enum, with one shared instance per
 * defined chip; ToString prints the enum member name.
 */
using System;
using CybeNix.Common;

using MEA = CybeNix.Devices.MeaModel3Brain.Model;

namespace CybeNix.Devices
{
	[Serializable]
	public class MeaModel3Brain: MeaModelBase
	{
		public static readonly MeaModel3Brain BioChip4096S = new MeaModel3Brain{MeaId = (short) MEA.BioChip4096S};
		public static readonly MeaModel3Brain BioChip4096Splus = new MeaModel3Brain{MeaId = (short) MEA.BioChip4096Splus};
		public static readonly MeaModel3Brain BioChip4096E = new MeaModel3Brain{MeaId = (short) MEA.BioChip4096E};

		public enum Model: short
		{
			Unspecified = 0,
			BioChip4096S = 1,
			BioChip4096Splus,
			BioChip4096E,
		}

		public override short MeaId
		{
			get {return base.MeaId;}
			
			set
			{
				// Ids the enum does not define, such as 9, fall back to Unknown's id 0, which
				// ToString then shows as Unspecified.
				base.MeaId = Enum.IsDefined(typeof(MEA), value) ? value : Unknown.MeaId;
			}
		}

		public override String ToString()
		{
			return GetName().ToString();
		}

		private MEA GetName()
		{
			return (MEA) MeaId;
		}
	}
}
