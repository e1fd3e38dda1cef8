/*
 * Base class that gives derived types deep cloning, property copying and equality, all built on
 * BinaryFormatter serialization of the whole object graph. Clone serializes this instance into
 * memory and reads it back as a new graph, and Equals serializes both instances and compares the
 * bytes. CopyTo instead walks public properties by reflection. T is meant to be the deriving type
 * itself, as in Cluster, because results are cast to T. The protected helpers let derived types
 * save and load themselves through files or caller-supplied streams.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Reflection;

namespace CybeNix.Common
{
    /// <summary>
    ///  Represents a class that Serializable, Cloneable and Comperable.
    /// 1)
    /// Serialization is the process of converting an object into a stream of bytes in order to store the object or transmit it to memory, a database, or a file.
    /// Its main purpose is to save the state of an object in order to be able to recreate it when needed.
    /// The reverse process is called deserialization.
    /// 
    /// 2)
    /// Represents a type that can be cloned, which means that its instance can clone themselves.
    /// Use the System.ICloneable interface to enable an instance of a type to provide clone service to callers.
    /// Clone: deep copy via serialization.
    /// CopyTo: copies the readable and writable properties into another instance, cloning ICloneable values.
    /// 
    /// 3)
    /// Comparable - an object that can be utilized in performing comparisons between its instances.
    /// Base implementation compares the serialized forms of the instances.
    /// </summary>
    [Serializable]
    public class ClonableEquatableSerializableClass<T> : ICloneable, IEquatable<T>
    {
        #region Constructors

        public ClonableEquatableSerializableClass()
        {
        }
        #endregion


        #region ICloneable Members

        /// <summary>
        /// Explicit ICloneable implementation that forwards to the typed, overridable Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a deep copy of the object by serializing and deserializing it.
        /// The type must be serializable.
        /// </summary>
        /// <returns>a deep copy of the original object</returns>
        public virtual T Clone()
        {
            // Only T is checked here. If the runtime type has fields that cannot be serialized,
            // BinaryFormatter.Serialize throws instead.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, this);
                stream.Flush();
                // Rewinds before reading, since Serialize leaves the position at the end of the
                // written data.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        // performs deep copy (like clone = ICloneable, but defined by the inherited class
        public virtual void CopyTo(T destObject)
        {
            // Source and destination must have exactly the same runtime type, so a subclass
            // instance is rejected.
            if (destObject.GetType() != this.GetType())
                throw new ArgumentException("tried to copy to an object of a difference type.");

            PropertyInfo[] properties = destObject.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo p = properties[i];
                // Only public properties with both a getter and a setter are copied. Read-only
                // ones such as ClusterType are skipped.
                if (p.CanWrite && p.CanRead)
                {
                    // Values whose declared type implements ICloneable are copied through Clone.
                    // For an array such as ChCoord[] that is Array.Clone, which gives a new array
                    // holding the same ChCoord instances. A null value stays null, and other
                    // values, including Color, are assigned as they are.
                    Type t = p.PropertyType.GetInterface("ICloneable", true);
                    if (t != null)
                    {
                        ICloneable cloner = (ICloneable)p.GetValue(this, null);
                        properties[i].SetValue(destObject, cloner == null ? null : cloner.Clone(), null);
                    }
                    else
                    {
                        properties[i].SetValue(destObject, p.GetValue(this, null), null);
                    }
                }
            }
        }

        #endregion

        #region IEquatable<T> Members

        /// <summary>
        /// Objects are equal only if they have the same runtime type and serialize to identical
        /// bytes, so every serialized field counts, including private ones.
        /// </summary>
        public bool Equals(T other)
        {
            bool retVal = true;
            if (this.GetType() != other.GetType())
                return false;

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

            // Serializations of different lengths cannot match, so the byte-by-byte loop is
            // skipped.
            if (b1.Length != b2.Length)
                return false;

            for (int i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i])
                {
                    retVal = false;
                    break;
                }
            }
            return retVal;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// FileMode.Create makes a new file or overwrites an existing one with this object's
        /// serialized form.
        /// </summary>
        protected void SerializeObjectToFile(string filename)
        {
            Stream stream = File.Open(filename, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, this);
            stream.Close();
        }

        /// <summary>
        /// Reads an object written by SerializeObjectToFile and casts it to T. The file is closed
        /// even if deserialization fails.
        /// </summary>
        protected T DeSerializeObjectFromFile(string filename)
        {
            Stream stream = File.Open(filename, FileMode.Open);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                return (T)formatter.Deserialize(stream);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// The caller owns the stream: it is neither rewound nor closed, and its position ends
        /// after the written object.
        /// </summary>
        protected void SerializeObjectToStream(Stream stream)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, this);
        }

        /// <summary>
        /// Reads one object from the stream's current position. The caller must position the stream
        /// beforehand and close it afterwards.
        /// </summary>
        protected T DeSerializeObjectFromStream(Stream stream)
        {
            T retVal;
            BinaryFormatter formatter = new BinaryFormatter();
            retVal = (T)formatter.Deserialize(stream);
            return retVal;
        }

        #endregion
    }
}
