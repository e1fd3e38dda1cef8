/*
 * Provides equality for serializable types by serializing both objects with BinaryFormatter and
 * comparing the resulting bytes. Unlike ClonableEquatableSerializableClass.Equals, it does no
 * runtime type check before serializing.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace CybeNix.Common
{
    /// <summary>
    /// Represents a serializable class whose instances are compared by their serialized form.
    /// </summary>
    [Serializable]
    public class EquatableClass<T> : IEquatable<T>
    {
        #region Constructors
        public EquatableClass()
        {
        }
        #endregion

        #region IEquatable<T> Members

        public bool Equals(T other)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, this);
            stream.Flush();
            stream.Position = 0;
            MemoryStream stream2 = new MemoryStream();
            formatter.Serialize(stream2, other);
            stream2.Flush();
            stream2.Position = 0;
            byte[] b1 = stream.ToArray();
            byte[] b2 = stream2.ToArray();

            // The objects are equal only when both serializations have the same length and
            // identical bytes.
            return b1.SequenceEqual(b2);
        }

        #endregion
    }
}
