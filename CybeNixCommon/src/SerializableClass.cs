using System;
using System.IO;
using System.Runtime.Serialization;

namespace CybeNix.Common
{
    /// <summary>
    /// A ClonableEquatableSerializableClass that saves itself to a file and loads from one. A
    /// derived class decides the file layout by overriding SerializeTo and DeSerializeFrom for a
    /// file name, and writes its payload with the binary (SerializeTo/DeSerializeFrom on a stream)
    /// or the data contract (DCSerializeTo/DCDeSerializeFrom) forms.
    /// </summary>
    [Serializable]
    public class SerializableClass<T> : ClonableEquatableSerializableClass<T>
    {
        #region Constructors

        public SerializableClass()
        {
        }

        #endregion

        #region Protected methods

        protected virtual void SerializeTo(string filename)
        {
            SerializeObjectToFile(filename);
        }

        protected virtual T DeSerializeFrom(string filename)
        {
            return DeSerializeObjectFromFile(filename);
        }

        protected void SerializeTo(Stream stream)
        {
            SerializeObjectToStream(stream);
        }

        protected T DeSerializeFrom(Stream stream)
        {
            return DeSerializeObjectFromStream(stream);
        }

        protected void DCSerializeTo(Stream stream)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(stream, this);
        }

        protected T DCDeSerializeFrom(Stream stream)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(stream);
        }

        #endregion
    }
}
