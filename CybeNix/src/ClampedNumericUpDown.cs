using System;
using System.Windows.Forms;

internal class ClampedNumericUpDown : NumericUpDown
{        
    /// <summary>
    /// Switch to avoid entry of invalid or forbidden text.
    /// </summary>
    bool ignoreTextChanged;

    /// <summary>
    /// Avoid validation errors and only allow changes according to
    /// validation results.
    /// </summary>
    protected override void OnTextChanged(System.EventArgs e)
    {
        base.OnTextChanged(e);

        if (UserEdit)
        {
            string s = Text;
            decimal n;

            // Unparseable text stays as typed and Value is unchanged.
            if (decimal.TryParse(s, out n))
            {
                // Holds back UpdateEditText while Value is assigned, so the digits being typed are
                // not reformatted mid-entry.
                this.ignoreTextChanged = true;
                if (n >= this.Minimum && n <= this.Maximum)
                {
                    Value = n;
                }
                else
                {
                    // Input above Maximum takes it, e.g. 150 with Maximum 100 becomes 100. Input
                    // below Minimum may be the first digits of a valid number, so it stays as
                    // typed and takes Minimum only when the entry is validated.
                    if (n > Maximum)
                    {
                        Text = Maximum.ToString();
                        Value = Maximum;
                    }
                }
                ignoreTextChanged = false;
            }
        }
    }

    /// <summary>
    /// Allow text update only if ignore text changed is not set
    /// </summary>
    protected override void UpdateEditText()
    {
        if (this.ignoreTextChanged)
        {
            return;
        }

        base.UpdateEditText();
    }

    protected override void OnValidated(EventArgs e)
    {
        // Reformats the text held back during typing, now that entry is validated.
        UpdateEditText();
        base.OnValidated(e);
    }
}
