/*
 * Lists chip suppliers as 16-bit values: Unknown 0, _melreVan 1, MultiChannelSystem 2.
 */
using System;
using System.ComponentModel;

namespace CybeNix.Devices
{
	public enum MeaProvider : Int16
	{
		Unknown = 0,
		
		[Description("melreVan")]
		_melreVan,
		MultiChannelSystem,
	}
}
