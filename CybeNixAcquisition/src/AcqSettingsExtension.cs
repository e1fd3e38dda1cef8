/*
 * Turns the acquisition channels of an AcqSettings into BC regions of interest: MeaChip groups
 * AcqChs into rectangles, the empty ones are dropped, and each remaining rectangle becomes one
 * BcRoi.
 */
using System;
using System.Linq;

using CybeNix.Common;
using CybeNix.Diagnostic;
using CybeNix.Devices;

namespace CybeNix.Acquisition
{
    public static class AcqSettingsExtension
    {
        /// <summary>
        /// Gets the Region Of Interest, discarding those clusters that
        /// do not correspond to a rectangle.
        /// </summary>
        public static BcRoi[] ComputeBcRoi(this AcqSettings acqSettings)
        {
            var recArea =
                MeaChip.FromChsToRectangles(acqSettings.AcqChs);

            // All is also true when there are no rectangles at all, so that case throws too and
            // the result is never empty.
            if (recArea.All(e => e.IsEmpty))
                throw new ArgumentException();

            var rects =
                recArea.
                Where(e => !e.IsEmpty).
                ToArray();

            var bcroi = new BcRoi[rects.Length];
            for (int i = 0; i < rects.Length; i++)
            {
                // Rows shift down by one, while columns become 16-wide block indices: columns 17
                // to 32 give (17-1)/16 = 1 and (32-1)/16 = 1.
                bcroi[i].startRow = (short)(rects[i].TopRow - 1);
                bcroi[i].stopRow = (short)(rects[i].BottomRow - 1);
                bcroi[i].startCol = (short)((rects[i].LeftCol - 1) / 16);
                bcroi[i].stopCol = (short)((rects[i].RightCol - 1) / 16);
            }

            return bcroi;
        }
    }
}
