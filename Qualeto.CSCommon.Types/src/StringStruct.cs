/*
 * Wraps one string in an immutable value type whose Value is set only by the constructor.
 */
using System;
using Qualeto.Types;

namespace Qualeto.CSCommon.Types
{
    public struct StringStruct
    {
        public readonly string Value;

        /// <summary>
        /// Constructor.
        /// </summary>
        public StringStruct(String value)
        {
            Value = value;
        }
    }
}
