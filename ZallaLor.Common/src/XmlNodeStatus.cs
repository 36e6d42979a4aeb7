/*
 * Marks an XML node as enabled or disabled; Enabled is zero, so an unset value reads as enabled.
 */
namespace ZallaLor.Common
{
	public enum XmlNodeStatus
    {
        Enabled = 0,
        Disabled = 1
    }
}
