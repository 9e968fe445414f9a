using System;
using System.ComponentModel;

namespace com.lanmeno.telvonia.Toolkit.Helpers
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Text of the value's [Description] attribute, or its name when it has none; null for a
        /// value that the enum does not define.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }

            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? field.Name;
        }
    }
}
