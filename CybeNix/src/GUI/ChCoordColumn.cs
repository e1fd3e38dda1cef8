/*
 * Lets a DataGridView column show and edit ChCoord values as "row,col" text. The cell turns a
 * ChCoord into that text and parses typed text back. The column holds a DefaultChCoord, which the
 * cell shows when its value is not a ChCoord. The column's template setter allows only
 * DataGridViewChCoordCell templates, and Clone carries the default over to copies.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CybeNix.Common;
using System.Text.RegularExpressions;

namespace CybeNix.GUI
{
    public class DataGridViewChCoordCell : DataGridViewTextBoxCell
    {
        public DataGridViewChCoordCell()
        {
        }

        protected override object GetFormattedValue(object value,
                    int rowIndex, ref DataGridViewCellStyle cellStyle,
                    TypeConverter valueTypeConverter,
                    TypeConverter formattedValueTypeConverter,
                    DataGridViewDataErrorContexts context)
        {
            // Precedence is the cell value, then the column default, then "0,0". Each later step
            // overwrites the earlier one, so a null or non-ChCoord value shows the column default
            // when the column is a DataGridViewChCoordColumn.
            string result = "0,0";

            if (this.OwningColumn is DataGridViewChCoordColumn column)
            {
                var coord = column.DefaultChCoord;
                result = $"{coord.Row},{coord.Col}";
            }

            if (value is ChCoord)
            {
                var coord= (ChCoord)value;
                result = $"{coord.Row},{coord.Col}";
            }

            return result;
        }

        public override object ParseFormattedValue(object formattedValue,
                    DataGridViewCellStyle cellStyle,
                    TypeConverter formattedValueTypeConverter,
                    TypeConverter valueTypeConverter)
        {
            string stringValue = (string)formattedValue;

            // Each side accepts a single digit 1-9 or two to three digits, so values range from 0
            // to 999. A lone "0" does not match, while "00" parses to 0.
            Regex r = new Regex("^(([0-9]?[0-9][0-9])|([1-9])),(([0-9]?[0-9][0-9])|([1-9]))$");

            if (r.IsMatch(stringValue))
            {
                // Example: "12,7" gives index 2, row 12 and col 7; three digits always fit an
                // Int16.
                int index = stringValue.IndexOf(",");
                int row = Convert.ToInt16(stringValue.Substring(0, index));
                stringValue = stringValue.Substring(index + 1);
                int col = Convert.ToInt16(stringValue);
                return new ChCoord(row, col);
            }
            else
            {
                // Rejected text becomes (0,0), not the column's DefaultChCoord.
                return new ChCoord(0, 0);
            }
        }
    }

    public class DataGridViewChCoordColumn : DataGridViewColumn
    {
        ChCoord m_coord = new ChCoord(0,0);
        public DataGridViewChCoordColumn()
            : base(new DataGridViewChCoordCell())
        {
        }

        public ChCoord DefaultChCoord { get { return m_coord; } set { m_coord = value; } }
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a DataGridViewChCoordCell.
                if (value != null &&
                    !(value is DataGridViewChCoordCell))
                {
                    throw new ArgumentException("Invalid cell type, DataGridViewChCoordColumn can only contain DataGridViewChCoordCell");
                }
                base.CellTemplate = value;
            }
        }

        public override object Clone()
        {
            var column = base.Clone() as DataGridViewChCoordColumn;

            if (column != null)
            {
                // base.Clone copies only DataGridViewColumn's own settings, so without this the
                // copy would start at (0,0).
                column.DefaultChCoord = m_coord;
            }

            return column;
        }
    }
}
