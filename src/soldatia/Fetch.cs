/*
 * Static helpers for the request under way. They read request values, paths, the referrer and the
 * host, write to, end or redirect the response, and fetch visitor details. Every member except
 * UrlDecode reads HttpContext.Current, so it needs a live request. Each visitor property builds a
 * new Cls_Operation on every read.
 */
namespace soldatia
{
	using System;
	using System.Web;

	/// <summary>
	/// 请求与响应的取值及操作
	/// </summary>
	public class Fetch
	{
		/// <summary>
		/// 取得请求中的值，先查询字符串后表单，不存在时为空字符串
		/// </summary>
		public static string Get( string name ) {
			HttpRequest _request = HttpContext.Current.Request;
			// A name in the query string wins even when its value is empty. For example, "?a="
			// together with a posted a=1 gives an empty string.
			return _request.QueryString[name] ?? _request.Form[name] ?? string.Empty;
		}

		/// <summary>
		/// 物理路径，相对路径以当前请求的目录为准
		/// </summary>
		public static string MapPath( string path ) {
			return HttpContext.Current.Server.MapPath(path);
		}

		public static void Trace( string s ) {
			HttpContext.Current.Response.Write(s);
		}

		public static void End() {
			HttpContext.Current.Response.End();
		}

		public static void Redirect( string url ) {
			HttpContext.Current.Response.Redirect(url);
		}

		/// <summary>
		/// GB2312 编码的 URL 解码
		/// </summary>
		public static string UrlDecode( string s ) {
			// Treats %xx sequences as GB2312 bytes rather than UTF-8.
			return HttpUtility.UrlDecode(s, System.Text.Encoding.GetEncoding("gb2312"));
		}

		public static string RawUrl {
			get { return HttpContext.Current.Request.RawUrl; }
		}

		/// <summary>
		/// 来源地址，没有时为空字符串
		/// </summary>
		public static string UrlReferrer {
			get {
				Uri _referrer = HttpContext.Current.Request.UrlReferrer;
				return _referrer == null ? string.Empty : _referrer.ToString();
			}
		}

		/// <summary>
		/// 来源地址的主机与本站不同
		/// </summary>
		public static bool IsGetFromAnotherDomain {
			get {
				Uri _referrer = HttpContext.Current.Request.UrlReferrer;
				// Compares the referrer host with the requested host, ignoring case. With no
				// referrer the result is false, so direct visits count as same-domain.
				return _referrer != null && _referrer.Host.ToLower() != ServerDomain.ToLower();
			}
		}

		public static string ServerDomain {
			get { return HttpContext.Current.Request.Url.Host; }
		}

		#region 访客资料
		public static string UserIP {
			get { return new Cls_Operation().GetIP(); }
		}

		public static string IpLocation {
			get { return new Cls_Operation().GetArea(); }
		}

		public static string Url {
			get { return new Cls_Operation().GetVisitUrl(); }
		}

		public static string UserOS {
			get { return new Cls_Operation().GetOS(); }
		}

		public static string UserBrowser {
			get { return new Cls_Operation().GetBrowser(); }
		}

		public static string UserLanguage {
			get { return new Cls_Operation().GetLanguage(); }
		}

		public static string UserResolution {
			get { return new Cls_Operation().GetResolution(); }
		}
		#endregion
	}
}
