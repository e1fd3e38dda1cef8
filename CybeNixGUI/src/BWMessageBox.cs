/*
 * Enumerations naming the button combinations and icon kinds that a message box can request.
 */
using CybeNix.Common;
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace CybeNix.GUI
{
    public enum BWMessageButtons
    {
        [Info("OK")]OK,
        /// <summary>
        /// Each Info text lists one caption per button, separated by a pipe.
        /// </summary>
        [Info("Yes|No")]YesNo,
        [Info("Send|Cancel")]SendCancel,
        [Info("Continue|Exit")]ContinueExit,
        [Info("Continue|Cancel")] ContinueCancel
    }

    public enum BWMessageIcon
    {
        None,
        Info,
        Tip,
        Warning,
        Exception,
        FatalError,
        Question
    }    
}
