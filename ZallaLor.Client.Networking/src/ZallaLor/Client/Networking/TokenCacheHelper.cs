using System.IO;
using System.Security.Cryptography;
using Microsoft.Identity.Client;

namespace ZallaLor.Client.Networking
{
	/// <summary>
	/// Local token caching helper
	/// </summary>
	public class TokenCacheHelper
	{
		/// <summary>
		/// Local file path and name of the token cache
		/// </summary>
		public static readonly string CacheFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location + ".msalcache.bin3";
		/// <summary>
		/// Serialises file reads and writes between the before and after access callbacks.
		/// </summary>
		private static readonly object FileLock = new object();
		private static ITokenCache? _userTokenCache = null;

		/// <summary>
		/// Not synchronised, so concurrent first calls could each create and register a separate
		/// cache.
		/// </summary>
		public static ITokenCache? GetUserCache(ITokenCache tokenCache)
		{
			if (_userTokenCache == tokenCache)
				return _userTokenCache;

			_userTokenCache = tokenCache;
			_userTokenCache.SetBeforeAccess(BeforeAccessNotification);
			_userTokenCache.SetAfterAccess(AfterAccessNotification);
			return _userTokenCache;
		}

		private static void BeforeAccessNotification(TokenCacheNotificationArgs args)
		{
			lock (FileLock)
			{
				// With no file yet, null is deserialised and the cache starts empty; a file
				// written by another Windows user fails to unprotect.
				args.TokenCache.DeserializeMsalV3(File.Exists(CacheFilePath)
					? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath),
						null,
						DataProtectionScope.CurrentUser)
					: null);
			}
		}

		private static void AfterAccessNotification(TokenCacheNotificationArgs args)
		{
			// if the access operation resulted in a cache update
			if (args.HasStateChanged)
			{
				lock (FileLock)
				{
					// reflect changesgs in the persistent store
					File.WriteAllBytes(CacheFilePath,
						ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
							null,
							DataProtectionScope.CurrentUser)
					);
				}
			}
		}
	}
}
