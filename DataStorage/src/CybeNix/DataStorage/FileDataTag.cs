using System;

namespace CybeNix.DataStorage
{
	/// <summary>
	/// Base class for all tag types (each raw data block tag, other tag like <c>PropertyValueTag</c>, ...).
	/// </summary>
	/// <remarks>It contains the tag information, mainly the tag type.</remarks>
	public class FileDataTag
	{
        /// <summary>Size in bytes of a tag header.</summary>
        /// <remarks>It's the only part that is always present. It contains information about tag type, tag version and tag size in bytes.</remarks>
        public const int TAG_SIZE = 32;
        /// <summary>Offset in bytes of the size field inside a tag header.</summary>
        public const int SIZE_FIELD_OFFSET = 0x4;

		/// <summary>Type of this tag.</summary>
		/// <remarks>It's one of the fields of every tag header.</remarks>
		protected short type = 0;

		/// <summary>Version of this tag.</summary>
		/// <remarks>It's one of the fields of every tag header.</remarks>
		protected short version;

		/// <summary>Size of this tag in bytes.</summary>
		/// <remarks>It's one of the fields of every tag header. The <c>FileDataTag.TAG_SIZE</c> is included in the count.
		/// That means that the minimum tag size is <c>FileDataTag.TAG_SIZE</c> bytes.</remarks>
		protected long size;

		/// <summary>
		/// Initializes a new instance of the <c>FileDataTag</c> class, copying the input parameters into the object itself.
		/// </summary>
		/// <param name="type">Type of the tag.</param>
		/// <param name="version">Version of the tag.</param>
		/// <param name="size">Size of this tag in bytes. The custom made data should be included in this.</param>
		internal FileDataTag(short type, short version, long size)
		{
			this.type = type;
			this.version = version;
			this.size = size;
		}

		/// <summary>
		/// Initializes a new instance of the <c>FileDataTag</c> class, using the byte array.
		/// </summary>
		/// <param name="tag">Array made up by the type of the tag (<c>short</c>), version of the tag (<c>short</c>) and size of the tag, including the array itself (<c>long</c>).</param>
		internal FileDataTag(byte[] tag)
		{
			// Header layout read here: bytes 0-1 type, 2-3 version, 4-11 size, all in the platform
			// byte order used by BitConverter. The array must hold at least 12 bytes or
			// BitConverter throws.
			this.type = BitConverter.ToInt16(tag, 0);
			this.version = BitConverter.ToInt16(tag, 2);
			// Size counts the whole tag including these TAG_SIZE header bytes, so a header-only
			// tag reads 32 here.
			this.size = BitConverter.ToInt64(tag, SIZE_FIELD_OFFSET);
		}

		/// <summary>
		/// Accesso alla proprietà Version.
		/// </summary>
		/// <remarks>Returns the version of this tag.</remarks>
		public short Version
		{
			get { return this.version; }
		}

		/// <summary>
		/// Accesso alla proprietà Size.
		/// </summary>
		/// <remarks>Returns the size of this tag in bytes. The <c>FileDataTag.TAG_SIZE</c> is included in the count.
		/// That means that the minimum tag size is <c>FileDataTag.TAG_SIZE</c> bytes.</remarks>
		public long Size
		{
			get { return this.size; }
		}

        /// <summary>Creates a byte array of all elements.</summary>
        /// <returns>Byte array.</returns>
        public virtual byte[] ToArray()
        {
            // Only the first 12 of the 32 bytes are filled below; the remaining bytes stay zero.
            // Derived classes that override this are expected to keep the same first 12 bytes.
            byte[] tag = new byte[FileDataTag.TAG_SIZE];
            byte[] b;

            b = BitConverter.GetBytes(this.type);
            Array.Copy(b, 0, tag, 0, 2);

            b = BitConverter.GetBytes(this.version);
            Array.Copy(b, 0, tag, 2, 2);

            b = BitConverter.GetBytes(this.size);
            // Offset 4 must match SIZE_FIELD_OFFSET and the read in the byte-array constructor, or
            // a written tag would not read back.
            Array.Copy(b, 0, tag, 4, 8);

            return tag;
        }

        /// <summary>Loads a data tag in memory.</summary>
        /// <param name="br">Stream of the file.</param>
        /// <returns>New <c>MemoryStream</c> containing all the data tag. You need to dispose this, if not used anymore.</returns>
        /// <exception cref="InvalidOperationException">The data block size is too big. Maximum 2GB, use other methods for larger data.</exception>
        public System.IO.MemoryStream LoadData(System.IO.BinaryReader br)
        {
            // MemoryStream and ReadBytes take an int count, so anything above Int32.MaxValue
            // (about 2 GB) cannot be loaded in one call.
            if (size > Int32.MaxValue)
            {
                throw new InvalidOperationException("Trying to load in a single operation too long data into the memory.");
            }

            // Reads size bytes from the current reader position; if the stream ends early
            // ReadBytes returns fewer bytes rather than throwing.
            return new System.IO.MemoryStream(br.ReadBytes((int)size)); // throws
        }
    }
}
