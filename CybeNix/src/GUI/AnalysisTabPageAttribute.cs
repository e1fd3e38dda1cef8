/*
 * Attribute placed on fields, such as enum members, to describe how an analysis tab page behaves:
 * a channel coordinate type fixed at construction, plus optional flags and allowed graph item
 * types set as named arguments. The two static helpers read these settings back from a value. They
 * find the field of the value's own type whose name equals the value's ToString text, then fetch
 * this attribute from that field.
 */
using System;

using CybeNix.Common;

namespace CybeNix.GUI
{
    public class AnalysisTabPageAttribute : Attribute
    {
        /// <summary>
        /// Assigned only in the constructor and exposed through a getter with no setter, so it
        /// stays fixed for each annotated field.
        /// </summary>
        protected ChCoordsTypes chCoordsType;
        protected bool needArtifactInformation;
        protected bool xAxisCommandEnabled;
        protected bool yAxisCommandEnabled;
        protected bool filePathModifiable;
        protected bool filePathDoubleClicking;
        protected bool durationModifiable;
        protected bool deviceCommandEnabled;
        /// <summary>
        /// Null unless a named argument sets it.
        /// </summary>
        protected GraphItemTypes[] allowedGraphItemTypes;

        public ChCoordsTypes ChCoordsType
        {
            get { return chCoordsType; }
        }
        public bool IsArtifactInfoNeeded
        {
            get { return needArtifactInformation; }
            set { needArtifactInformation = value; }
        }
        public bool XAxisCommandEnabled
        {
            get { return xAxisCommandEnabled; }
            set { xAxisCommandEnabled = value; }
        }
        public bool YAxisCommandEnabled
        {
            get { return yAxisCommandEnabled; }
            set { yAxisCommandEnabled = value; }
        }
        public bool FilePathModifiable
        {
            get { return filePathModifiable; }
            set { filePathModifiable = value; }
        }
        public bool FilePathDoubleClicking
        {
            get { return filePathDoubleClicking; }
            set { filePathDoubleClicking = value; }
        }
        public bool DurationModifiable
        {
            get { return durationModifiable; }
            set { durationModifiable = value; }
        }
        public bool DeviceCommandEnabled
        {
            get { return deviceCommandEnabled; }
            set { deviceCommandEnabled = value; }
        }
        public GraphItemTypes[] AllowedGraphItemTypes
        {
            get { return allowedGraphItemTypes; }
            set { allowedGraphItemTypes = value; }
        }

        public AnalysisTabPageAttribute(ChCoordsTypes chCoordsType)
        {
            this.chCoordsType = chCoordsType;
        }

        /// <summary>
        /// Requires obj's string form to name a public field of its own type that carries this
        /// attribute, as an enum member annotated with it does.
        /// </summary>
        public static ChCoordsTypes GetChCoordsType(object obj)
        {
	        System.Reflection.FieldInfo fieldInfo = obj.GetType().GetField(obj.ToString());
            AnalysisTabPageAttribute attribute = (AnalysisTabPageAttribute)(Attribute.GetCustomAttribute(
                                                                        fieldInfo, typeof(AnalysisTabPageAttribute)));
            
            return attribute.ChCoordsType;
        }

        /// <summary>
        /// Uses the same field lookup as GetChCoordsType and returns the flag, which is false
        /// unless the annotation sets IsArtifactInfoNeeded.
        /// </summary>
        public static bool GetWhetherArtifactInfoNeeded(object obj)
        {
            System.Reflection.FieldInfo fieldInfo = obj.GetType().GetField(obj.ToString());
            AnalysisTabPageAttribute attribute = (AnalysisTabPageAttribute)Attribute.GetCustomAttribute(
                                                                fieldInfo, typeof(AnalysisTabPageAttribute));

            return attribute.IsArtifactInfoNeeded;
        }
    }
}
