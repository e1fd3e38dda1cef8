/*
 * Runs a UI update on the thread that owns a control, going through Invoke or BeginInvoke when
 * called from another thread, and sets tooltips through one shared ToolTip.
 */
using CybeNix.Common;
using System;
using System.Windows.Forms;

namespace CybeNix.GUI
{
    public static class ControlExtensions
    {
        public static void SafeInvoke(this Control uiElement, Action updater, bool forceSynchronous)
        {
            if (uiElement == null)
            {
                throw new ArgumentNullException("uiElement");
            }

            if (uiElement.InvokeRequired)
            {
                if (forceSynchronous)
                {
                    // The lambda re-enters SafeInvoke on the owning thread, so the handle and
                    // disposal checks run there before the updater does.
                    uiElement.Invoke((Action)(() => SafeInvoke(uiElement, updater, forceSynchronous)));
                }
                else
                {
                    uiElement.BeginInvoke((Action)(() => SafeInvoke(uiElement, updater, forceSynchronous)));
                }
            }
            else
            {
                if (uiElement.IsHandleCreated == false)
                {
                    // The user is responsible for ensuring that the handle they give us
                    // exists before calling this routine, so that "would block" is false.
                    return;
                }

                if (uiElement.IsDisposed)
                {
                    throw new ObjectDisposedException("Control is already disposed.");
                }

                updater();
            }
        }

        /// <summary>
        /// One ToolTip instance serves every control passed to SetToolTip for the life of the
        /// process.
        /// </summary>
        static ToolTip tt = new ToolTip();

        public static void SetToolTip(this Control control, string text)
        {
            tt.SetToolTip(control, text);
        }
    }
}
