using System;
using System.Linq;

namespace com.lanmeno.telvonia.Toolkit.Helpers
{
    /// <summary>
    /// Conversions between enum values and the texts of their [Description] attributes.
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// Descriptions of every value of the enum type, in declaration order, e.g. as the items
        /// of a combo box.
        /// </summary>
        public static string[] GetAllDescriptions(Type enumType)
        {
            return Enum.GetValues(enumType)
                .Cast<Enum>()
                .Select(value => value.GetDescription())
                .ToArray();
        }

        /// <summary>
        /// The value whose description (or name, for a value without one) equals the text; any
        /// other text throws ArgumentException.
        /// </summary>
        public static T GetValueFromDescription<T>(string description) where T : struct
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (((Enum)(object)value).GetDescription() == description)
                {
                    return value;
                }
            }

            throw new ArgumentException($"\"{description}\" is not a {typeof(T).Name} value.", nameof(description));
        }
    }
}
