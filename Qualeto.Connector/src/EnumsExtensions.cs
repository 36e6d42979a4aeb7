#region Module Imports

using System;
using System.ComponentModel;

#endregion // Module Imports

namespace Qualeto.Connector
{
    /// <summary>
    /// Contains extensions for the enumerations.    
    /// </summary>
    public static class EnumsExtensions
    {
        #region Extensions

        /// <summary>
        /// Returns the description for the specified value.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>The enum description for the specified value.</returns>
        public static string GetDescription(this Enum value)
        {
            var descriptionAttributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
            if (descriptionAttributes.Length == 0) return string.Empty;
            return descriptionAttributes[0].Description;
        }

        #endregion // Extensions
    }
}
