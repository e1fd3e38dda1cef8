using System.Windows.Forms.Design;

namespace CybeNix.GUI.UserControls.Design
{
    /// <summary>
    /// Design-time support of the RangeTrackBar (named by its Designer attribute).
    /// </summary>
    public class RangeTrackBarDesigner : ControlDesigner
    {
    }
}
