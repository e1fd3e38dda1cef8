/*
 * Rectangular region given by its start and stop row and column as 16-bit values.
 */
namespace CybeNix.Acquisition
{
    public struct BcRoi
    {
        public short startRow;
        public short startCol;
        public short stopRow;
        public short stopCol;
    }
}
