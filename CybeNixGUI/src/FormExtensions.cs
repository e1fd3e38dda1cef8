using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace CybeNix.GUI
{
    public static class FormExtensions
    {
        /// <summary>
        /// Allows owner-less forms to be shown dialog. This DOES require that Owner property is set on the form
        /// (it is used for correctly placing the dimming form, and for dimming if Owner's own owners are not set correctly).
        /// </summary>
        /// <returns>The dialog result from the target form.</returns>
        public static DialogResult ShowDialogAndDimOwner(this Form form)
        {
            // The overload below needs an owner to place and size the dimming form.
            if (form.Owner == null) throw new InvalidOperationException("Owner not set.");

            return ShowDialogAndDimOwner(form, form.Owner); 
        }

        /// <summary>
        /// Allows owner-less forms to be shown dialog.This DOES require that owner property is set on the form
        /// (it is used for correctly placing the dimming form, and for dimming if owner-of-owner is not set correctly).
        /// </summary>
        /// <returns>The dialog result from the target form.</returns>
        public static DialogResult ShowDialogAndDimOwner(this Form form, Form owner)
        {
            // Climbs to the top MDI container, so the dim covers the whole frame and not just one
            // child window.
            while (owner.MdiParent != null)
                owner = owner.MdiParent;

            var ownerDimForm = new CybeNix.GUI.Forms.DimmingForm();
            ownerDimForm.Owner = owner;
            ownerDimForm.StartPosition = FormStartPosition.Manual;
            ownerDimForm.Location = owner.Location;
            ownerDimForm.Size = owner.Size;
            // Picks a dim color that contrasts with the owner: white over a dark back color and
            // black over a light one.
            ownerDimForm.BackColor = owner.BackColor.GetBrightness() < 0.5 ? Color.White : Color.Black;
            // Keeps the dim layer hidden whenever the dialog itself is hidden.
            EventHandler visibleHandler = (s, args) => ownerDimForm.Visible = form.Visible;
            form.VisibleChanged += visibleHandler;

            // The dim form must be shown before ShowDialog, which blocks until the dialog closes.
            ownerDimForm.Show();
            try
            {
                return form.ShowDialog(owner);
            }
            finally
            {
                form.VisibleChanged -= visibleHandler;
                // Closes the dim form however the dialog ended, also when it was only hidden.
                ownerDimForm.Close();
            }
        }
    }
}
