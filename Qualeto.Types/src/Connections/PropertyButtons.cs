/*
 * Flag set of editor buttons shown for a property; Default shows none.
 */
using System;

namespace Qualeto.Types.Connections
{
    [Flags]
    public enum PropertyButtons
    {
        Default = 0,
        None = Default,
        ExpressionEditor = 1,
        FolderBrowser = 2
    }
}
