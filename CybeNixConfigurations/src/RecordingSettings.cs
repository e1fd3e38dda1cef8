/*
 * expGeneralNotesFields holds experiment-note field names as one pipe-separated string, by default
 * Name|Phase|Comments.
 */
using System;

using CybeNix.DataManagement;
using CybeNix.EventMgmt;


namespace CybeNix.Configurations
{
    [Serializable]
    public struct RecordingSettings
    {
        #region Serializable fields

        public string expGeneralNotesFields;

        #endregion
    }
}
