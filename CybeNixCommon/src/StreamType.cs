/*
 * Defines attributes that attach metadata to enum members and classes, with static helpers that
 * read it back by reflection. StreamTypeAttribute carries four flags for StreamType members.
 * InfoAttribute carries display text and optional extra data for members of any enum, and
 * ClassVersionAttribute carries an identifier and version number for a class. Each helper finds
 * the declaration for the given value or object, fetches the attribute and returns one property.
 * The target must actually carry the attribute, or the lookup fails with an exception.
 */
using System.Runtime;
using System;
using System.Reflection;

namespace CybeNix.Common
{
	/// <summary>
	/// Flags describing a kind of stream. All default to false, so a member only needs to set the
	/// ones that apply.
	/// </summary>
	public class StreamTypeAttribute : Attribute
    {
		bool meaStream = false;
        bool rawStream = false;
        bool spikeStream = false;
        bool discontinuousStream = false;

        public bool MEAstream
        {
            get { return this.meaStream; }
            set { this.meaStream = value; }
        }

        public bool RawStream
        {
            get { return this.rawStream; }
            set { this.rawStream = value; }
        }

        public bool SpikeStream
        {
            get { return this.spikeStream; }
            set { this.spikeStream = value; }
        }

        public bool DiscontinuousStream
        {
            get { return this.discontinuousStream; }
            set { this.discontinuousStream = value; }
        }

        /// <summary>
        /// Looks up the StreamType field whose name equals the value's ToString text and returns
        /// its flag. A value that is not a single named member, or a member without this attribute,
        /// makes the lookup fail with an exception.
        /// </summary>
        public static bool IsMEAstream(StreamType streamType)
        {
            FieldInfo fi = streamType.GetType().GetField(streamType.ToString());
            StreamTypeAttribute attr = (StreamTypeAttribute)StreamTypeAttribute.GetCustomAttribute(fi, typeof(StreamTypeAttribute));
            return attr.MEAstream;
        }

        /// <summary>
        /// Same lookup as IsMEAstream, returning RawStream.
        /// </summary>
        public static bool IsRawStream(StreamType streamType)
        {
            FieldInfo fi = streamType.GetType().GetField(streamType.ToString());
            StreamTypeAttribute attr = (StreamTypeAttribute)StreamTypeAttribute.GetCustomAttribute(fi, typeof(StreamTypeAttribute));
            return attr.RawStream;
        }

        /// <summary>
        /// Same lookup, returning SpikeStream.
        /// </summary>
        public static bool IsSpikeStream(StreamType streamType)
        {
            FieldInfo fi = streamType.GetType().GetField(streamType.ToString());
            StreamTypeAttribute attr = (StreamTypeAttribute)StreamTypeAttribute.GetCustomAttribute(fi, typeof(StreamTypeAttribute));
            return attr.SpikeStream;
        }

        /// <summary>
        /// Same lookup, returning DiscontinuousStream.
        /// </summary>
        public static bool IsDiscontinuousStream(StreamType streamType)
        {
            FieldInfo fi = streamType.GetType().GetField(streamType.ToString());
            StreamTypeAttribute attr = (StreamTypeAttribute)StreamTypeAttribute.GetCustomAttribute(fi, typeof(StreamTypeAttribute));
            return attr.DiscontinuousStream;
        }

    }

	/// <summary>
	/// Describes an enum member with required text, which only the constructor sets. ExtraText and
	/// Info are optional and are set as named attribute arguments.
	/// </summary>
	public class InfoAttribute : System.Attribute
    {
		protected string text;
        protected string extraText;
        protected object info;

        public string Text
        {
            get { return this.text; }
        }

        public string ExtraText
        {
            get { return extraText; }
            set { extraText = value; }
        }

        public object Info
        {
            get { return info; }
            set { info = value; }
        }

        public InfoAttribute(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Intended for enum values: the member name from ToString identifies the field carrying
        /// the attribute. GetExtraText and GetInfo follow the same rule.
        /// </summary>
        public static string GetText(object obj)
        {
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            InfoAttribute attr = (InfoAttribute)InfoAttribute.GetCustomAttribute(fi, typeof(InfoAttribute));
            return attr.Text;
        }

        public static string GetExtraText(object obj)
        {
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            InfoAttribute attr = (InfoAttribute)InfoAttribute.GetCustomAttribute(fi, typeof(InfoAttribute));
            return attr.ExtraText;
        }

        public static object GetInfo(object obj)
        {
            FieldInfo fi = obj.GetType().GetField(obj.ToString());
            InfoAttribute attr = (InfoAttribute)InfoAttribute.GetCustomAttribute(fi, typeof(InfoAttribute));
            return attr.Info;
        }
    }

    // Add a custom attribute to a class.
	public class ClassVersionAttribute : System.Attribute
    {
		protected string classId;
        protected int classVersion;

        public string ClassId
        {
            get { return classId; }
            set { classId = value; }
        }

        public int ClassVersion
        {
            get { return this.classVersion; }
            set { this.classVersion = value; }
        }

        /// <summary>
        /// Reads the first ClassVersionAttribute on the object's runtime type, including one
        /// inherited from a base class. A type without one throws when index 0 is taken.
        /// </summary>
        public static string GetClassId(object obj)
        {
            ClassVersionAttribute a = (ClassVersionAttribute)obj.GetType().GetCustomAttributes(typeof(ClassVersionAttribute), true)[0];
            return a.ClassId;
        }

        /// <summary>
        /// Same lookup as GetClassId, returning the version number.
        /// </summary>
        public static int GetClassVersion(object obj)
        {
            ClassVersionAttribute a = (ClassVersionAttribute)obj.GetType().GetCustomAttributes(typeof(ClassVersionAttribute), true)[0];
            return a.ClassVersion;
        }
    }
}
