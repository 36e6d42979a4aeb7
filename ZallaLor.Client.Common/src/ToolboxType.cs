/*
 * Names seven toolbox tool kinds, numbered 0 (Select) to 6 (Stamp) in declaration order.
 */
namespace ZallaLor.Client.Common
{
    public enum ToolboxType
    {
        Select,
        Signature,
        Initials,
        Mask,
        HighLight,
        Annotation,
        Stamp
    }
}
