/*
 * Starts each experiment-notes dictionary with one empty value for every field named in the
 * pipe-separated user-settings list, in that list's order.
 */
using System;
using System.Collections.Generic;
using CybeNix.Common;
using System.Runtime.Serialization;
using CybeNix.Configurations;

namespace CybeNix.DataStorage
{
    [DataContract(Name = "ExpNote01", Namespace = "http://vendor.example")]
    public class ExpNotes : OrderedDictionary<string, string>
    {
        public ExpNotes() : base()
        {
            string[] fields = UserSettings.Instance.recordingSettings.expGeneralNotesFields.Split(new char[] { '|' });
            foreach (string field in fields) base.Add(field, "");
        }

    }
}
