using System;
using System.Windows.Forms;
using CybeNix.Common;

namespace CybeNix.GUI
{
    public static class ComboBoxExtensions
    {
        /// <summary>
        /// Lists the values of an enum in the combo box by their descriptions, leaving out the
        /// excluded ones. SelectedValue is the enum value itself, so it can be cast back or set
        /// from a value.
        /// </summary>
        public static void SetDataSourceToEnumValues(this ComboBox comboBox, Type enumType, params object[] excluded)
        {
            comboBox.DisplayMember = "Item3";
            comboBox.ValueMember = "Item1";
            comboBox.DataSource = enumType.EnumToExtendedList<int>(excluded);
        }
    }
}
