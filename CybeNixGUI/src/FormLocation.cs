/*
 * Enumerates three reference points from which a form's position is chosen.
 */
namespace CybeNix.GUI
{
    public enum FormLocation
    {
        MainFormBased,
        ParentOwnerBased,
        CursorBased
    }
}
