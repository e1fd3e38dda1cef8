/*
 * Declares _ResClass, a public class with only an empty parameterless constructor.
 */
namespace FwUpgradeRes.Resources
{
    public class _ResClass
    {

        public _ResClass()
        { 
        }
    }
}
