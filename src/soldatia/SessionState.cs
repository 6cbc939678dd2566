/*
 * Reads and writes ASP.NET session values. GetString tolerates a missing context or session and
 * turns a stored null into an empty string. Set needs both the context and the session to exist.
 */
namespace soldatia
{
	using System;
	using System.Web;

	/// <summary>
	/// 会话状态读写
	/// </summary>
	public class SessionState
	{
		/// <summary>
		/// 会话中的值，不存在或没有会话时为空字符串
		/// </summary>
		public static string GetString( string name ) {
			if ( HttpContext.Current == null || HttpContext.Current.Session == null ) {
				return string.Empty;
			}
			return Convert.ToString(HttpContext.Current.Session[name]);
		}

		public static void Set( string name, object value ) {
			HttpContext.Current.Session[name] = value;
		}
	}
}
