/*
 * Wraps one HttpClient aimed at Address, with a cookie jar and fixed browser headers, so a test's
 * requests act as one visitor. Send picks GET or POST by whether content is given and blocks for
 * the reply; Get and Post decode the body through Text.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;

// A browser's view of the site that start.sh serves on 127.0.0.1:8080, for the pages' tests.
class Site
{
	public const string Address = "http://127.0.0.1:8080/";
	readonly HttpClient client;

	public Site()
	{
		// Cookies persist across one Site's requests, and redirects are not followed, so a 302
		// comes back as the status.
		client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Address) };
		client.DefaultRequestHeaders.Add("Accept-Language", "zh-CN,zh;q=0.9");
		client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64; rv:120.0) Gecko/20100101 Firefox/120.0");
	}

	public HttpResponseMessage Send(string url, HttpContent content = null, string referrer = null)
	{
		var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
		// A relative referrer resolves against Address; an absolute one stays as given.
		if (referrer != null) request.Headers.Referrer = new Uri(new Uri(Address), referrer);
		return client.SendAsync(request).Result;
	}

	public string Get(string url, string referrer = null) => Text(Send(url, null, referrer));

	public string Post(string url, HttpContent content, string referrer = null) => Text(Send(url, content, referrer));

	public static string Text(HttpResponseMessage response)
	{
		var bytes = response.Content.ReadAsByteArrayAsync().Result;
		var charset = response.Content.Headers.ContentType?.CharSet;
		// With no charset the body is read as UTF-8.
		return Encoding.GetEncoding(string.IsNullOrEmpty(charset) ? "utf-8" : charset).GetString(bytes);
	}

	// Logs a member in through bbs/login.aspx.
	public string Login(string name, string password) =>
		Post("bbs/login.aspx", new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("username", name), new System.Collections.Generic.KeyValuePair<string, string>("password", password) }));
}
