/*
 * Lets a TypeConverter show enum values as their description text and turn that text back into the
 * value; any other conversion falls through to EnumConverter's usual name-based handling.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CybeNix.Common;

namespace CybeNix.DataProcessing
{
    /// <summary>
    /// Converts enum values to and from their Description text (see EnumExtensions.GetDescription).
    /// </summary>
    public class EnumToStringUsingDescription : EnumConverter
    {
        public EnumToStringUsingDescription(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum)
                return ((Enum)value).GetDescription();
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                foreach (Enum item in Enum.GetValues(EnumType))
                {
                    // Returns the first value whose description equals the text exactly, case
                    // included. When several values share a description, the first in
                    // Enum.GetValues order wins, and a text that matches none goes to the base
                    // converter.
                    if (item.GetDescription() == text)
                        return item;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
