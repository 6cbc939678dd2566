using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

// The tests share the stand-in's tables and the site's files, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Sets HttpContext.Current to a request for a page of web/, as the host would, for the helpers' in-process tests.
static class Web
{
	public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/"));

	// What ASP.NET's host sets for an application's domain: with it, Server.MapPath resolves inside web/
	// and the configuration is web/web.config, as on the host.
	static Web()
	{
		var domain = AppDomain.CurrentDomain;
		domain.SetData(".appDomain", "*");
		domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
		domain.SetData(".appPath", Root);
		domain.SetData(".appVPath", "/");
		domain.SetData(".appId", "site");
		domain.SetData(".hostingVirtualPath", "/");
		domain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
	}

	public static HttpContext Request(string page, string query = "", Dictionary<string, string> headers = null, string address = "127.0.0.1", byte[] body = null)
	{
		var context = new HttpContext(new Worker(page, query, headers ?? new Dictionary<string, string>(), address, body));
		SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
			new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
		HttpContext.Current = context;
		return context;
	}

	// Runs a job that may end the response (Response.End) and returns what the response holds.
	public static string Run(Action job)
	{
		var context = HttpContext.Current;
		try
		{
			job();
		}
		catch (System.Threading.ThreadAbortException)
		{
			System.Threading.Thread.ResetAbort();
		}
		return ((Worker)((IServiceProvider)context).GetService(typeof(HttpWorkerRequest))).Output(context);
	}

	class Worker : SimpleWorkerRequest
	{
		readonly string page;
		readonly Dictionary<string, string> headers;
		readonly string address;
		readonly byte[] body;
		readonly StringWriter output;

		public Worker(string page, string query, Dictionary<string, string> headers, string address, byte[] body)
			: this(page, query, headers, address, body, new StringWriter())
		{
		}

		Worker(string page, string query, Dictionary<string, string> headers, string address, byte[] body, StringWriter output)
			: base(page, query, output)
		{
			this.page = "/" + page;
			this.headers = headers;
			this.address = address;
			this.body = body;
			this.output = output;
			if (body != null) headers["Content-Length"] = body.Length.ToString();
		}

		public string Output(HttpContext context)
		{
			try { context.Response.Flush(); } catch (HttpException) { }
			return output.ToString();
		}

		public override string GetHttpVerbName() => body == null ? "GET" : "POST";
		public override byte[] GetPreloadedEntityBody() => body;
		public override bool IsEntireEntityBodyIsPreloaded() => true;

		public override string GetFilePath() => page;
		public override string GetUriPath() => page;
		public override string GetRemoteAddress() => address;
		public override string GetServerVariable(string name) => name == "URL" ? page : base.GetServerVariable(name);
		public override string GetKnownRequestHeader(int index) => GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
		public override string GetUnknownRequestHeader(string name) => headers.TryGetValue(name, out var value) ? value : null;

		public override string[][] GetUnknownRequestHeaders()
		{
			var list = new List<string[]>();
			foreach (var header in headers)
				if (GetKnownRequestHeaderIndex(header.Key) < 0) list.Add(new[] { header.Key, header.Value });
			return list.ToArray();
		}
	}
}
