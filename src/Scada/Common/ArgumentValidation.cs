using System;

namespace Scada.Common
{
    /// <summary>
    /// Checks of method arguments; each failure names the argument.
    /// </summary>
    public static class ArgumentValidation
    {
        public static void Validate(string name, object value)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static void ValidateString(string name, string value)
        {
            Validate(name, value);
            if (value.Length == 0)
                throw new ArgumentException("The value must not be empty.", name);
        }

        public static T ValidateAndCastToObject<T>(string name, object value)
        {
            Validate(name, value);
            if (!(value is T))
                throw new ArgumentException(string.Format("The value must be of type '{0}'.", typeof(T).Name), name);
            return (T)value;
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Gives the value, or the fallback where the value is null or empty.
        /// </summary>
        public static string GetValueOrDefault(this string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
