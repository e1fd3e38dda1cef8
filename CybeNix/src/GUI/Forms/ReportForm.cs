/*
 * Extends the base message dialog with a list of the items the message concerns. The list is added
 * after whatever flpTopSubRight already holds. The static Show builds the form, runs it modally
 * and returns the button result before the form is disposed.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CybeNix.Common;

namespace CybeNix.GUI.Forms
{
    /// <summary>
    /// A message form that also lists the items the message is about (files, intervals...), one
    /// per line under the body.
    /// </summary>
    public class ReportForm : BaseMessageForm
    {
        #region Fields

        private ListBox itemsListBox;

        #endregion

        #region Constructors

        public ReportForm(string title, string messageHeading, string messageBody, IEnumerable items,
            BWMessageIcon icon, BWMessageButtons buttons)
            : base(title, messageHeading, messageBody, icon, buttons)
        {
            // Copies font, margin and width from the message body so the list lines up with it.
            // IntegralHeight false keeps the height at exactly 120, and the horizontal scrollbar
            // shows long lines.
            itemsListBox = new ListBox
            {
                Font = btxtMessageBody.Font,
                HorizontalScrollbar = true,
                IntegralHeight = false,
                Margin = btxtMessageBody.Margin,
                Name = "itemsListBox",
                Size = new Size(btxtMessageBody.Width, 120),
                TabIndex = 5
            };
            // A null items gives an empty list.
            if (items != null)
            {
                // Intervals are listed by their frame bounds, e.g. "1000 - 2000".
                foreach (object item in items)
                {
                    TimeInterval interval = item as TimeInterval;
                    // Other items are added as objects, so the list box shows their ToString text.
                    itemsListBox.Items.Add(interval != null ? interval.Begin + " - " + interval.End : item);
                }
            }
            flpTopSubRight.Controls.Add(itemsListBox);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property with a read-only view of the same value.
        /// </summary>
        public new DialogAdvResult DialogAdvancedResult
        {
            get { return base.DialogAdvancedResult; }
        }

        #endregion

        #region Show Methods

        public static DialogAdvResult Show(string title, string messageHeading, string messageBody, IEnumerable items,
            BWMessageIcon icon, BWMessageButtons buttons)
        {
            using (ReportForm reportForm = new ReportForm(title, messageHeading, messageBody, items, icon, buttons))
            {
                reportForm.ShowDialog();
                // Read inside the using block, before the form is disposed.
                return reportForm.DialogAdvancedResult;
            }
        }

        #endregion
    }
}
