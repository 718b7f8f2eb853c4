/*
 * Attaches one character to an enum field and reads it back by reflection, so each labelled enum
 * value can be turned into its letter.
 */
using System;

namespace ShapeLib
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class CharLabeledEnumAttribute : Attribute
    {
        private char label;
        public CharLabeledEnumAttribute(char label)
        {
            this.label = label;
        }

        public static char GetLabel(Enum value)
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            // A member without the attribute yields an empty array, and ary[0] then throws.
            var ary = (CharLabeledEnumAttribute[])type.GetField(name).GetCustomAttributes(typeof(CharLabeledEnumAttribute), false);
            return ary[0].label;
        }
    }
}
