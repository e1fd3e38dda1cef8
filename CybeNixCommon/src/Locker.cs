/*
 * Hands out one shared lock object, created on first access; CompareExchange keeps only the first
 * instance when threads race.
 */
namespace CybeNix.Common
{
    public static class Locker
    {
        private static object lockerObj;
        public static object LockerObj
        {
            get
            {
                if (lockerObj == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref lockerObj, new object(), null);
                }
                return lockerObj;
            }
        }
    }
}
