/*
 * Names the connector pick list kinds; BrowseList, with value zero, is the only one and so also
 * the default.
 */
namespace ZallaLor.Common
{
	public enum ConnectorPickListType
	{
		BrowseList = 0
	}
}
