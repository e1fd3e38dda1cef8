using System;
using System.Reflection;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Attribute for the results
    /// </summary>
    public class ResultAttribute : Attribute
    {
        protected string name;
        /// <summary>
        /// Gets the name of attribute
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        protected string shortName;
        /// <summary>
        /// Gets the short name of attribute
        /// </summary>
        public string ShortName
        {
            get { return this.shortName; }
        }

        /// <summary>
        /// BaseAnalysis and IsRawNeeded are optional named arguments on the attribute; when they
        /// are left out, they stay default(AnalysesType) and false.
        /// </summary>
        protected AnalysesType baseAnalysis;
        /// <summary>
        /// Get or set the analysis which the result is based upon
        /// </summary>
        public AnalysesType BaseAnalysis
        {
            get { return this.baseAnalysis; }
            set { this.baseAnalysis = value; }
        }
        
        protected bool isRawNeeded;
        /// <summary>
        /// Gets or sets whether raw is required for computing result or not
        /// </summary>
        public bool IsRawNeeded
        {
            get { return isRawNeeded; }
            set { isRawNeeded = value; }
        }

        /// <summary>
        /// Initialize new instance of <see cref="ResultAttribute"/> class
        /// </summary>
        /// <param name="name">Name of the attribute</param>
        /// <param name="shortName">Short name of the attribute</param>
        public ResultAttribute(string name, string shortName)
        {
            this.name = name;
            this.shortName = shortName;
        }

        /// <summary>
        /// Gets the name of the result
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetName(object obj)
        {
            // obj is expected to be an enum value. Its ToString gives the member name, which is
            // also the name of the static field that carries the attribute. A combined flags value
            // or an undefined value has no such field, so GetCustomAttribute throws
            // ArgumentNullException. A member without ResultAttribute makes the cast null, and
            // reading Name then throws NullReferenceException.
            FieldInfo fi = obj.GetType().GetField(obj.ToString());

            return ((ResultAttribute)Attribute.GetCustomAttribute(fi, typeof(ResultAttribute))).Name;
        }

        /// <summary>
        /// Gets the short name of the result
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetShortName(object obj)
        {
            // Same lookup and same failure cases as GetName.
            FieldInfo fi = obj.GetType().GetField(obj.ToString());

            return ((ResultAttribute)Attribute.GetCustomAttribute(fi, typeof(ResultAttribute))).ShortName;
        }

        /// <summary>
        /// Gets the analysis type of the result
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static AnalysesType GetBaseAnaysis(object obj)
        {
            // Same lookup and same failure cases as GetName.
            FieldInfo fi = obj.GetType().GetField(obj.ToString());

            return ((ResultAttribute)Attribute.GetCustomAttribute(fi, typeof(ResultAttribute))).BaseAnalysis;
        }

        /// <summary>
        /// Gets whether the raw is needed for computation of result or not
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetWhetherRawIsNeeded(object obj)
        {
            // Same lookup as GetName; reading the field gives the same value as IsRawNeeded.
            FieldInfo fi = obj.GetType().GetField(obj.ToString());

            return ((ResultAttribute)Attribute.GetCustomAttribute(fi, typeof(ResultAttribute))).isRawNeeded;
        }
    }
}
