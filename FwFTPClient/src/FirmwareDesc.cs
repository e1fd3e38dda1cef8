using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.ComponentModel;

namespace FwFTPClient
{
    /// <summary>
    /// Represents firmware description.
    /// </summary>
    [DataContract]
    public class FirmwareDesc
    {
        /// <summary>
        /// Returns short version of description.
        /// </summary>
        public override string ToString()
        {
            // Capacity 50 is only the initial buffer size; the builder grows as tags are appended.
            StringBuilder sb = new StringBuilder(50);
            foreach (string tag in description.Keys)
            {
                sb.Append(tag + ": ");
                for (int i = 0; i < description[tag].Count; i++)
                {
                    // Items of up to 25 characters are kept whole; longer ones are cut to 25 and
                    // marked with "...", so a 40-character item prints its first 25 characters
                    // then "...; ".
                    if (description[tag][i].Text.Length <= 25)
                    {
                        sb.Append(description[tag][i].Text + "; ");
                    }
                    else
                    {
                        sb.Append(description[tag][i].Text.Substring(0, 25) + "...; ");
                    }
                }
                // Every tag group ends with "-- ", including the last one, so the result always
                // ends with "-- " unless there are no tags.
                sb.Append("-- ");
            }
            // An empty dictionary yields an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// Returns long version of description.
        /// </summary>
        public string ToLongString()
        {
            StringBuilder sb = new StringBuilder(50);
            int j = 0;
            foreach (string tag in description.Keys)
            {
                sb.Append(tag + ": ");
                for (int i = 0; i < description[tag].Count; i++)
                {
                    sb.Append(description[tag][i].Text + "; ");
                }
                // j counts tags already written, so a line break goes between tags but not after
                // the last; three tags give two line breaks.
                if ((++j) < description.Count) sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Indexer used to access firmware decription
        /// </summary>
        /// <param name="category">Tag Name</param>
        /// <returns> List of items corresponding to a tag/param</returns>
        public List<CatItem> this[string category]
        {
            get
            {
                // Returns the stored list itself, so changes made by the caller alter this
                // description; a missing tag throws KeyNotFoundException.
                return description[category];
            }
        }

        /// <summary>
        /// Returns all firmware description tags/tag names
        /// </summary>
        public List<string> Categories
        {
            get
            {
                // Returns a new list, so adding or removing here does not touch the description.
                return description.Keys.ToList();
            }
        }

        /// <summary>
        /// Helper class
        /// </summary>
        public class CatItem
        {
            public string Text { get; set; }
        }

        /// <summary>
        /// Used to serialize data, not to be accessed directly
        /// </summary>
        [DataMember]
        Dictionary<string, List<CatItem>> description;

        /// <summary>
        /// Initializes an instance of the <see cref="FirmwareDesc"/> class
        /// with a specified firmware descriptionm
        /// </summary>
        /// <param name="description">
        /// A <see cref="Dictionary"/> containng tags
        /// and list of tag values</param>
        public FirmwareDesc(Dictionary<string, List<CatItem>> description)
        {
            this.description = description;
        }

        /// <summary>
        /// Copies each BindingList into a new List; the items themselves are shared, not cloned.
        /// </summary>
        public FirmwareDesc(Dictionary<string, BindingList<CatItem>> description)
        {
            Dictionary<string, List<CatItem>> d = new Dictionary<string, List<CatItem>>();
            foreach (string key in description.Keys)
            {
                d[key] = new List<CatItem>();
                // This assignment replaces the empty list created on the previous line.
                d[key] = description[key].ToList();
            }
            this.description = d;
        }

        /// <summary>
        /// Checks if firmware description doesnt't contain 
        /// tags without values.
        /// </summary>        
        public bool IsDescriptionValid()
        {
            // A description with no tags is treated as invalid, not as trivially valid.
            if (description.Count == 0) return false;
            foreach (string key in description.Keys)
            {
                if (description[key].Count == 0) return false;
                for (int i = 0; i < description[key].Count; i++)
                {
                    // Whitespace-only text counts as empty; a null item in the list would throw
                    // here rather than return false.
                    if (string.IsNullOrWhiteSpace(description[key][i].Text)) return false;
                }
            }
            return true;
        }      

        /// <summary>
        /// Builds a temporary instance only to reuse the instance check.
        /// </summary>
        public static bool IsDescriptionValid(Dictionary<string, BindingList<CatItem>> description)
        {
            FirmwareDesc fd = new FirmwareDesc(description);
            return fd.IsDescriptionValid();
        }

        public static bool IsDescriptionValid(Dictionary<string, List<CatItem>> description)
        {
            FirmwareDesc fd = new FirmwareDesc(description);
            return fd.IsDescriptionValid();
        }
    }
}
