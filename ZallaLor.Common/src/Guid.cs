/*
 * Implements IGuid by returning a new random System.Guid on each call.
 */
using System;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
	public class Guid : IGuid
	{
		#region IGuid Members

	    public System.Guid NewGuid()
		{
			return System.Guid.NewGuid();
		}

		#endregion
	}
}
