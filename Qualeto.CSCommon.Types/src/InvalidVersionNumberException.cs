using System;
using Qualeto.Types;

namespace Qualeto.CSCommon.Types
{

    /// <summary>
    /// Is thrown if a version has an invalid format.
    /// </summary>
    public class InvalidVersionNumberException : Exception
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="version">Version string.</param>
        public InvalidVersionNumberException(string version) :
            base("Invalid version number '" + version + "'.")
        {
        }
    }
}
