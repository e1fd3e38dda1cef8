/*
 * Empty marker attribute that carries no data or behaviour of its own.
 */
using System;

namespace CybeNix.Devices
{
    public class VolatileChipTagFieldAttribute : Attribute
    {
        public VolatileChipTagFieldAttribute() { }
    }
}
