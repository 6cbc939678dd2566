/*
 * Static wrappers over the application-wide HttpRuntime.Cache. Set uses Insert, which replaces any
 * entry under the same key, and it gives no sliding expiration.
 */
namespace soldatia
{
	using System;
	using System.Web;
	using System.Web.Caching;

	/// <summary>
	/// ASP.NET 缓存操作
	/// </summary>
	public class Caching
	{
		public static object Get( string key ) {
			return HttpRuntime.Cache.Get(key);
		}

		public static void Set( string key, object value, CacheDependency dependency, DateTime absoluteExpiration ) {
			HttpRuntime.Cache.Insert(key, value, dependency, absoluteExpiration, Cache.NoSlidingExpiration);
		}

		public static void Remove( string key ) {
			HttpRuntime.Cache.Remove(key);
		}
	}
}
