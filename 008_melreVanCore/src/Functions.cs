namespace _melreVan.Core
{
    /// <summary>
    /// Holds no state; its only member is an empty constructor.
    /// </summary>
    public class Functions
    {
        public Functions()
        { }
    }
}
