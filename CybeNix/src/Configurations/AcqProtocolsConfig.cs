using System;
using System.Runtime.Serialization;

namespace CybeNix.Configurations
{
    /// <summary>
    /// The acquisition protocols part of UserAcqSettings. The program keeps no protocol in it yet
    /// (nothing reads or fills it), so it holds no member.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AcqProtocolsConfig
    {
    }
}
