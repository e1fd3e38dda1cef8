using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CybeNix.GUI
{
    public static class GenericExtensions
    {
        /// <summary>
        /// Returns a copy of a serializable object that shares nothing with it, made by
        /// serializing the object and reading it back.
        /// </summary>
        public static T DeepClone<T>(this T source)
        {
            if (source == null)
                return default(T);

            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
