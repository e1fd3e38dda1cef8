using System.Windows.Forms;

namespace CybeNix.GUI.UserControls
{
    /// <summary>
    /// Base of the controls shown in the analysis tab pages of a DeviceControl. A control marked
    /// invalidated redraws itself the next time it is shown.
    /// </summary>
    public abstract class AnalysisControlBase : UserControl
    {
        #region Fields
        protected bool invalidated;
        #endregion

        #region Properties
        /// <summary>
        /// The analysis page the control is shown in.
        /// </summary>
        public abstract AnalysisPage AnalysisPage { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Tells whether the control must be redrawn for the given reason. A control that does not
        /// override it is redrawn for every reason.
        /// </summary>
        public virtual bool RequireInvalidation(InvalidationReason invalidationReason)
        {
            return true;
        }

        /// <summary>
        /// Draws the control again from the current data and settings.
        /// </summary>
        public abstract void Redraw();

        /// <summary>
        /// Marks the control so that it redraws the next time it is shown.
        /// </summary>
        public void InvalidateData()
        {
            invalidated = true;
        }
        #endregion
    }
}
