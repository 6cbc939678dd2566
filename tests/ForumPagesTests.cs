/*
 * Drives the forum's pages through the Site client. Send returns the raw response for headers and
 * bytes, while Get and Post return the page text. Their optional second argument is the referring
 * page, which the admin and upload pages check before answering. Tests seed rows with Connection
 * under unique names, build upload bodies with File and WhiteImage, and read prompt messages with
 * Prompted. Files the pages save, and ads.xml when a test replaces it, are deleted or restored
 * before the test ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml;
using obnoro;
using Xunit;

// The forum's pages over HTTP, through the host, with the SQL Server stand-in behind it.
public class ForumPagesTests
{
	static readonly string Uploads = Path.Combine(Web.Root, "bbs/uploadfiles/");

	static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

	/// <summary>
	/// Stores the name and password as N'' literals so the Chinese prefix survives; the password is
	/// always secret.
	/// </summary>
	static string Member(int integral)
	{
		string name = Unique("会员");
		Assert.True(new Connection().ExecSql("Insert Into MemberVIP (vipusername, vipuserpwd, isok, Integral) Values (N'" + name + "', N'secret', 'y', " + integral + ")"));
		return name;
	}

	/// <summary>
	/// Posts the bytes under the field name upfile with the given file name, which the upload pages
	/// read.
	/// </summary>
	static MultipartFormDataContent File(string name, byte[] bytes)
	{
		var form = new MultipartFormDataContent();
		form.Add(new ByteArrayContent(bytes), "upfile", name);
		return form;
	}

	/// <summary>
	/// Builds a PNG filled with white, so any colour found later in the saved file was added by the
	/// site.
	/// </summary>
	static byte[] WhiteImage(int width, int height)
	{
		using (var bitmap = new Bitmap(width, height))
		using (var graphics = Graphics.FromImage(bitmap))
		using (var stream = new MemoryStream())
		{
			graphics.Clear(Color.White);
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			return stream.ToArray();
		}
	}

	/// <summary>
	/// Returns the value of the hidden prompt-message field, or an empty string when the page has
	/// none.
	/// </summary>
	static string Prompted(string html) => Regex.Match(html, "name=\"__Prompt_Message__\" value=\"([^\"]*)\"").Groups[1].Value;

	[Fact]
	public void AnnouncementShowsItsRowAndRefusesABadId()
	{
		var conn = new Connection();
		string title = Unique("公告");
		// The content is stored HTML-encoded and the page shows it as markup; the date is stored
		// as text.
		Assert.True(conn.ExecSql("Insert Into BBS_Announce (A_Title, A_Content, A_Poster, A_PostDT) Values ('" + title + "', '&lt;b&gt;正文&lt;/b&gt;', '版主', '12/1/2026 9:30:00 AM')"));
		string id = conn.GetScalar("Select A_Id From BBS_Announce Where A_Title = '" + title + "'");

		var response = new Site().Send("bbs/announce.aspx?id=" + id);
		Assert.Equal("utf-8", response.Content.Headers.ContentType.CharSet);
		string html = Site.Text(response);
		Assert.Contains(">" + title + "</td>", html);
		Assert.Contains("<b>正文</b>", html);
		Assert.Contains("<b>发布人</b>:版主<br /><b>发布时间</b>:" + new DateTime(2026, 12, 1, 9, 30, 0), html);

		const string refused = "地址栏中参数“id”的值不符合要求或具有潜在威胁，请不要手动修改URL。";
		// An injected condition, an id with no row and a missing id all get the same refusal.
		Assert.Contains(refused, new Site().Get("bbs/announce.aspx?id=1%20or%201=1"));
		Assert.Contains(refused, new Site().Get("bbs/announce.aspx?id=987654"));
		Assert.Contains(refused, new Site().Get("bbs/announce.aspx"));
	}

	[Fact]
	public void AdsPageWritesTheAdsOfAdsXml()
	{
		string html = new Site().Get("bbs/ads.aspx");
		Assert.Contains("var _adname = '论坛广告';", html);
		Assert.Contains("var _advalue = 'uploadfiles/ads/banner.gif';", html);
		Assert.Contains("var _adlinkurl = 'http://127.0.0.1:8080/bbs/';", html);
		var banner = new Site().Send("bbs/uploadfiles/ads/banner.gif");
		Assert.Equal("image/gif", banner.Content.Headers.ContentType.MediaType);
		// The linked banner is a 468 by 60 GIF.
		using (var image = new Bitmap(new MemoryStream(banner.Content.ReadAsByteArrayAsync().Result)))
			Assert.Equal(new Size(468, 60), image.Size);

		// With no ads in the file the page answers with none.
		string ads = Path.Combine(Web.Root, "bbs/ads.xml");
		byte[] shipped = System.IO.File.ReadAllBytes(ads);
		// Replaces the file with an empty Ads element; the bytes read above are written back in
		// finally.
		System.IO.File.WriteAllText(ads, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Ads></Ads>");
		try
		{
			var none = new Site().Send("bbs/ads.aspx");
			Assert.Equal(200, (int)none.StatusCode);
			Assert.Contains("var _adname = '';", Site.Text(none));
		}
		finally
		{
			System.IO.File.WriteAllBytes(ads, shipped);
		}
	}

	[Fact]
	public void RssListsTheNewestTopicsOfTheSiteOrOfOneBoard()
	{
		var conn = new Connection();
		string board = Unique("版面");
		Assert.True(conn.ExecSql("Insert Into BBS_Board (B_Text) Values ('" + board + "')"));
		string bid = conn.GetScalar("Select B_Id From BBS_Board Where B_Text = '" + board + "'");
		string topic = Unique("主题 & <标题>");
		// The title holds & and < >, and the content holds ]]>, which would end a CDATA section
		// early, so both check the feed's escaping. The deleted topic on the next line must not
		// appear.
		Assert.True(conn.ExecSql("Insert Into BBS_Topic (T_Bid, T_Title, T_Content, T_UserName, T_PostDT) Values (" + bid + ", '" + topic + "', '内容]]>后文', 'u', '" + DateTime.Now + "')"));
		Assert.True(conn.ExecSql("Insert Into BBS_Topic (T_Bid, T_Title, T_Content, T_PostDT, T_IsDelete) Values (" + bid + ", '已删除', '', '" + DateTime.Now + "', 1)"));

		var response = new Site().Send("bbs/rss.aspx?bid=" + bid);
		// The header names no charset; the XML is loaded from raw bytes, so its own declaration
		// decides the encoding.
		Assert.Null(response.Content.Headers.ContentType.CharSet);
		var feed = new XmlDocument();
		feed.Load(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result));
		Assert.Equal("论坛" + board + "最新主题", feed.SelectSingleNode("/rss/channel/title").InnerText);
		var items = feed.SelectNodes("/rss/channel/item");
		Assert.Equal(1, items.Count);
		Assert.Equal(topic, items[0]["title"].InnerText);
		Assert.Equal("内容]]>后文", items[0]["description"].InnerText);
		Assert.EndsWith("/bbs/topic.aspx?tid=" + conn.GetScalar("Select T_Id From BBS_Topic Where T_Title = '" + topic + "'"), items[0]["link"].InnerText);

		// A query value holding a slash and an ampersand changes no link.
		feed.Load(new MemoryStream(new Site().Send("bbs/rss.aspx?bid=" + bid + "&from=/bbs/").Content.ReadAsByteArrayAsync().Result));
		Assert.EndsWith("/bbs/topic.aspx?tid=" + conn.GetScalar("Select T_Id From BBS_Topic Where T_Title = '" + topic + "'"), feed.SelectSingleNode("/rss/channel/item/link").InnerText);
		Assert.EndsWith("/bbs/board.aspx?bid=" + bid, feed.SelectSingleNode("/rss/channel/link").InnerText);

		// Without bid the channel covers the whole site, and the topic just inserted is the first
		// item.
		feed.Load(new MemoryStream(new Site().Send("bbs/rss.aspx").Content.ReadAsByteArrayAsync().Result));
		Assert.Equal("论坛最新主题", feed.SelectSingleNode("/rss/channel/title").InnerText);
		Assert.Equal(topic, feed.SelectSingleNode("/rss/channel/item/title").InnerText);
	}

	[Fact]
	public void AdminUploadSavesAnAllowedFileAndRefusesTheRest()
	{
		var site = new Site();
		// The form lists the accepted types when the request comes from the admin folder.
		Assert.Contains("文件类型限制为：.jpg .gif .png .bmp。", site.Get("bbs/admin/upload.aspx?ctrlid=icon&type=icons", "bbs/admin/"));

		string html = site.Post("bbs/admin/upload.aspx?ctrlid=icon&type=icons", File("icon.png", WhiteImage(16, 16)), "bbs/admin/");
		// The saved path appears in the script that sets the parent's icon field, as a name of
		// digits and underscores under uploadfiles/icons/.
		string saved = Regex.Match(html, @"parent\.\$\('icon'\)\.value = '(uploadfiles/icons/[0-9_]+\.png)';").Groups[1].Value;
		Assert.NotEqual("", saved);
		string path = Path.Combine(Web.Root, "bbs", saved);
		Assert.True(System.IO.File.Exists(path));
		System.IO.File.Delete(path);

		// A disallowed extension and an empty file each get their own message, and the first also
		// offers a link back to the form.
		html = site.Post("bbs/admin/upload.aspx?ctrlid=icon&type=icons", File("movie.swf", new byte[] { 1, 2, 3 }), "bbs/admin/");
		Assert.Contains("上传失败，文件格式只能为：.jpg .gif .png .bmp ！", html);
		Assert.Contains("<a href=\"upload.aspx\">[重新上传]</a>", html);
		Assert.Contains("上传失败，请选择你要上传的文件！", site.Post("bbs/admin/upload.aspx?ctrlid=icon&type=ads", File("empty.gif", new byte[0]), "bbs/admin/"));

		// With no referring page, or one from another host, the page answers only with its
		// direct-access prompt.
		Assert.Equal("本页无法直接访问！", Prompted(site.Get("bbs/admin/upload.aspx?ctrlid=icon&type=icons")));
		Assert.Equal("本页无法直接访问！", Prompted(site.Get("bbs/admin/upload.aspx?ctrlid=icon&type=icons", "http://elsewhere.example/")));
	}

	[Fact]
	public void ForumPagesStillAnswerAfterTheAdminUploadPageReadTheSettings()
	{
		// The admin upload page shows the size limit from the settings, and the ads page requested
		// afterwards must still render with the forum name in its title.
		Assert.Contains("文件大小限制为：1024 KB。", new Site().Get("bbs/admin/upload.aspx", "bbs/admin/"));
		var response = new Site().Send("bbs/ads.aspx");
		Assert.Equal(200, (int)response.StatusCode);
		Assert.Contains("论坛广告 - 论坛", Site.Text(response));
	}

	[Fact]
	public void LoginKeepsTheMemberInTheSessionOnlyWithTheRightPassword()
	{
		string member = Member(0);
		var site = new Site();
		Assert.Contains("name=\"password\"", site.Get("bbs/login.aspx"));
		// A wrong password is refused and leaves the member logged out, as the attachment page
		// shows next.
		Assert.Equal("用户名或密码错误，请重新登录！", Prompted(site.Login(member, "wrong")));
		Assert.Contains("你还没有登录", site.Get("bbs/uploadattach.aspx", "bbs/"));
		Assert.Equal("登录成功！", Prompted(site.Login(member, "secret")));
		// Logged in with 0 points, the member is below the 100 points the attachment page
		// requires.
		Assert.Contains("积分达到100分的注册会员才能上传附件！", site.Get("bbs/uploadattach.aspx", "bbs/"));
	}

	[Fact]
	public void UploadAttachSavesAMembersImageWithTheWatermarkAndRecordsIt()
	{
		string member = Member(150);
		var site = new Site();
		site.Login(member, "secret");
		Assert.Contains("id=\"uploadform\"", site.Get("bbs/uploadattach.aspx", "bbs/"));
		// 150 points pass the limit, so this reply is about the .exe type alone.
		Assert.Contains("上传失败，文件格式只能是：.zip .rar .jpg .gif .png .bmp ！", site.Post("bbs/uploadattach.aspx", File("a.exe", new byte[] { 1 }), "bbs/"));

		string html = site.Post("bbs/uploadattach.aspx", File("photo.png", WhiteImage(200, 150)), "bbs/");
		string saved = Regex.Match(html, @"\[upload=png\](uploadfiles/attachs/[0-9_]+\.png)\[/upload\]").Groups[1].Value;
		Assert.NotEqual("", saved);
		string path = Path.Combine(Web.Root, "bbs", saved);
		using (var image = new Bitmap(path))
		{
			Assert.Equal(new Size(200, 150), image.Size);
			// The top-left area stays white. The pixel near the bottom-right corner is strongly
			// red and weakly green, which the test takes as the watermark logo.
			Assert.True(image.GetPixel(20, 20).G > 200);
			var logo = image.GetPixel(178, 139);
			Assert.True(logo.R > 200 && logo.G < 80, "the logo at the bottom right: " + logo);
		}
		System.IO.File.Delete(path);

		var row = new Connection().GetDataTable("Select F_Name, F_Path, F_Type From BBS_Upfile Where F_UserName = '" + member + "'");
		Assert.Equal(1, row.Rows.Count);
		Assert.Equal("photo.png", row.Rows[0]["F_Name"]);
		// F_Path is stored without the uploadfiles/ prefix, and F_Type is 1 for this image.
		Assert.Equal(saved.Substring("uploadfiles/".Length), row.Rows[0]["F_Path"]);
		Assert.Equal(1, row.Rows[0]["F_Type"]);
	}

	[Fact]
	public void ImageCodeAnswersAJpegOfTheAskedSizeAndStoresItsAnswer()
	{
		// Every character of a stored answer must be in this lower-case pool.
		var pool = "123456789abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ".ToLower();
		for (int mode = 1; mode <= 3; mode++)
		{
			var response = new Site().Send("bbs/imagecode.aspx?modetype=" + mode + "&width=160&height=70");
			// The content type is compared in lower case, and the image keeps the width and height
			// given in the query.
			Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType.ToLower());
			using (var image = new Bitmap(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result)))
				Assert.Equal(new Size(160, 70), image.Size);

			var context = Web.Request("bbs/imagecode.aspx", "modetype=" + mode);
			// Running the handler in-process exposes the answer it keeps in the session under
			// verification.
			new soldatia.ImageCode().ProcessRequest(context);
			string answer = (string)context.Session["verification"];
			Assert.All(answer, c => Assert.Contains(c, pool));
			// Mode 1 gives four characters, mode 2 gives only digits or only letters, and mode 3
			// gives two to four characters.
			if (mode == 1) Assert.Equal(4, answer.Length);
			if (mode == 2) Assert.True(Regex.IsMatch(answer, "^([0-9]+|[a-z]+)$"), answer);
			if (mode == 3) Assert.InRange(answer.Length, 2, 4);
		}
	}

	[Fact]
	public void PromptPagesShowWhatUtilityHandlerPosts()
	{
		// Both prompt pages read the same posted fields that UtilityHandler's prompt form fills.
		foreach (string page in new[] { "bbs/prompt.aspx", "bbs/admin/prompt.aspx" })
		{
			string html = new Site().Post(page, new FormUrlEncodedContent(new Dictionary<string, string> {
				["__Prompt_Message__"] = "操作<成功>", ["__Prompt_Title__"] = "提示", ["__Prompt_Links__"] = "<a href=\"index.aspx\">首页</a>",
				["__Prompt_AutoJump__"] = "board.aspx?bid=1", ["__Prompt_IsShowBack__"] = "1", ["__Prompt_Referer__"] = "http://127.0.0.1:8080/bbs/" }));
			// The message is encoded, while the links field is written as raw HTML.
			Assert.Contains("操作&lt;成功&gt;", html);
			Assert.Contains("<h3>提示</h3>", html);
			Assert.Contains("<a href=\"index.aspx\">首页</a>", html);
			// AutoJump becomes a three-second refresh, and IsShowBack 1 adds a back link to the
			// Referer value.
			Assert.Contains("content=\"3;url=board.aspx?bid=1\"", html);
			Assert.Contains("<a href=\"http://127.0.0.1:8080/bbs/\">返回上一页</a>", html);
		}
	}
}
