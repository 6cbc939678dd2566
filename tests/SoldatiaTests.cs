/*
 * Runs the soldatia helpers and xmlwebconfig inside the test process rather than over HTTP. Each
 * test first calls Web.Request so HttpContext.Current holds a request for a page of web/, which
 * the helpers use for paths, the query and the response. Image and Posted build a PNG and wrap it
 * as an uploaded file for the UploadImage tests. Files the tests write go under web/bbs/ or the
 * temp folder with random names and are deleted afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using obnoro;
using soldatia;
using Xunit;

// The shared helpers in soldatia and the settings file reader xmlwebconfig, in-process.
public class SoldatiaTests
{
	static readonly string Bbs = Path.Combine(Web.Root, "bbs/");

	static byte[] Image(int width, int height, Color color)
	{
		using (var bitmap = new Bitmap(width, height))
		using (var graphics = Graphics.FromImage(bitmap))
		using (var stream = new MemoryStream())
		{
			graphics.Clear(color);
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			return stream.ToArray();
		}
	}

	// A page request in bbs/ that posts one file as upfile, as a browser's form would.
	static System.Web.HttpPostedFile Posted(byte[] bytes)
	{
		// One multipart part under boundary b, so Request.Files holds just this file as upfile;
		// Web's worker adds Content-Length and makes the request a POST because a body is given.
		var body = new MemoryStream();
		var head = Encoding.ASCII.GetBytes("--b\r\nContent-Disposition: form-data; name=\"upfile\"; filename=\"up.png\"\r\nContent-Type: image/png\r\n\r\n");
		body.Write(head, 0, head.Length);
		body.Write(bytes, 0, bytes.Length);
		var tail = Encoding.ASCII.GetBytes("\r\n--b--\r\n");
		body.Write(tail, 0, tail.Length);
		var headers = new System.Collections.Generic.Dictionary<string, string> { ["Content-Type"] = "multipart/form-data; boundary=b" };
		return Web.Request("bbs/post.aspx", headers: headers, body: body.ToArray()).Request.Files["upfile"];
	}

	[Fact]
	public void XmlWebConfigReadsEachSectionOfTheCustomerSettings()
	{
		Web.Request("index.aspx");
		// Each call names a file, a section, an optional subsection (null skips that level) and an
		// item; several items read back as empty strings.
		Assert.Equal("4", xmlwebconfig.GetXMLvalue("pro", "index", "isn", "cou"));
		Assert.Equal("5", xmlwebconfig.GetXMLvalue("pro", "index", "isp", "style"));
		Assert.Equal("市场价", xmlwebconfig.GetXMLvalue("pro", "index", "ist", "pmakasname"));
		Assert.Equal("80", xmlwebconfig.GetXMLvalue("pro", "inner", "small", "picw"));
		Assert.Equal("", xmlwebconfig.GetXMLvalue("pro", "inner", "big", "hc"));
		Assert.Equal("20", xmlwebconfig.GetXMLvalue("news", "innernews", null, "cou"));
		Assert.Equal("1", xmlwebconfig.GetXMLvalue("news", "indexnew", "any", "yicstyle"));
		Assert.Equal("3", xmlwebconfig.GetXMLvalue("bbs", "liyan", null, "style"));
		Assert.Equal("", xmlwebconfig.GetXMLvalue("bbs", "bigbbs", null, "style"));
		Assert.Equal("15", xmlwebconfig.GetXMLvalue("bbs", "bigbbs", null, "cou"));
		Assert.Equal("200", xmlwebconfig.GetXMLvalue("case", "ny", null, "picw"));
		Assert.Equal("", xmlwebconfig.GetXMLvalue("Pro", "index", "isn", "cou"));
	}

	[Fact]
	public void ConfigReadsItsFileAndSeesItChangeAfterTheCache()
	{
		string name = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".config";
		string path = Path.Combine(Bbs, name);
		const string file = "<?xml version=\"1.0\" encoding=\"utf-8\"?><C><A><B><Item><Name>Colour</Name><Value>{0}</Value></Item></B></A></C>";
		File.WriteAllText(path, string.Format(file, "红"));
		try
		{
			Web.Request("bbs/index.aspx");
			Assert.Equal("红", new Config(name)["Colour"]);
			Assert.Equal("", new Config(name)["Missing"]);
			Web.Request("bbs/admin/index.aspx");
			Assert.Equal("红", new Config(name)["Colour"]);

			// After the rewrite the test polls every half second, up to 40 tries or about 20
			// seconds, since the new value is only expected once the cached copy lapses.
			File.WriteAllText(path, string.Format(file, "蓝"));
			Web.Request("bbs/index.aspx");
			string seen = null;
			for (int i = 0; i < 40 && seen != "蓝"; i++)
			{
				Thread.Sleep(500);
				seen = new Config(name)["Colour"];
			}
			Assert.Equal("蓝", seen);
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void PagerWritesTheLinksOfEachStyle()
	{
		Web.Request("bbs/list.aspx", "page=1");
		var pager = new Pager { Total = 95, PageSize = 10 };
		// 95 items at 10 a page give MaxPage 10; Url is set after Calculate and still shapes the
		// links, and on page 1 first and previous are plain spans.
		pager.Calculate();
		pager.Url = "list.aspx?page={p}";
		pager.InitPager();
		Assert.Equal(10, pager.MaxPage);
		Assert.Contains("<span class=\"page\">首页</span><span class=\"page\">上一页</span>", pager.PageStr);
		Assert.Contains("<a href=\"list.aspx?page=2\" target=\"_self\" class=\"page\">下一页</a> <a href=\"list.aspx?page=10\" target=\"_self\" class=\"page\">尾页</a>", pager.PageStr);

		// page=99 lies past the last page and is brought back to 10, where next and last become
		// spans.
		Web.Request("bbs/list.aspx", "page=99");
		pager = new Pager { Total = 95, PageSize = 10, Url = "list.aspx?page={p}" };
		pager.Calculate();
		pager.InitPager();
		Assert.Equal(10, pager.CurrentPage);
		Assert.Contains("<span class=\"page\">下一页</span><span class=\"page\">尾页</span>", pager.PageStr);
		Assert.Contains("<a href=\"list.aspx?page=9\" target=\"_self\" class=\"page\">上一页</a>", pager.PageStr);

		pager = new Pager { Total = 200, PageSize = 10, Style = 0, Url = "list.aspx?page={p}" };
		// Calculate(10) picks page 10 of 20 directly; Style 0 writes page 1, an ellipsis, numbered
		// links near the current page, the current page in bold, page 20 and a 10/20 counter.
		pager.Calculate(10);
		pager.InitPager();
		Assert.Contains("class=\"page\">1</a>\r\n\t<span class=\"page\">...</span>", pager.PageStr);
		Assert.Contains("<a href=\"list.aspx?page=7\" target=\"_self\" class=\"page\">7</a><a href=\"list.aspx?page=8\"", pager.PageStr);
		Assert.Contains("<span class=\"page\" id=\"currentpage\"><b>10</b></span>", pager.PageStr);
		Assert.Contains("<a href=\"list.aspx?page=20\" target=\"_self\" class=\"page\">20</a>", pager.PageStr);
		Assert.Contains("10/20 页", pager.PageStr);

		// Without a Url the links are the page's own path with the pager's values, whatever the
		// request's query holds.
		Web.Request("bbs/list.aspx", "page=2&q=it's");
		// The query's page=2 becomes the current page, while q stays out of every link.
		pager = new Pager { Total = 95, PageSize = 10 };
		pager.Calculate();
		pager.InitPager();
		Assert.Equal(2, pager.CurrentPage);
		Assert.Contains("<a href=\"/bbs/list.aspx?total=95&page=3\" target=\"_self\" class=\"page\">下一页</a>", pager.PageStr);
		Assert.Contains("sUrl='/bbs/list.aspx?total=95&page={p}';", pager.PageStr);
		pager = new Pager { Total = 95, PageSize = 10 };
		pager.Calculate();
		pager.InitAjaxPager();
		Assert.DoesNotContain("it's", pager.PageStr);

		pager = new Pager { Total = 30, PageSize = 10, Url = "list.aspx?page={p}" };
		pager.Calculate(2);
		// divid names the element the AjaxPage onclick fills; links keep their href and the
		// current page 2 is a plain span.
		pager.SetItem("divid", "topics");
		pager.InitAjaxPager();
		Assert.Contains("<a href=\"list.aspx?page=1\" onclick=\"AjaxPage(this, 'topics');return false;\" target=\"_self\" class=\"page\">首页</a>", pager.PageStr);
		Assert.Contains(" <span class=\"page\">2</span> ", pager.PageStr);
		pager = new Pager { Total = 30, PageSize = 10, Style = 0, Url = "list.aspx?page={p}" };
		pager.Calculate(3);
		pager.SetItem("divid", "topics");
		pager.InitAjaxPager();
		Assert.Contains("<a href=\"list.aspx?page=2\" target=\"_self\" onclick=\"AjaxPage(this, 'topics');return false;\" class=\"page\">2</a>", pager.PageStr);
		Assert.Contains("3/3 页", pager.PageStr);
	}

	[Fact]
	public void OperationWritesFiles()
	{
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
		// The shorter second write replaces the file rather than appending or leaving the old
		// tail.
		Operation.WriteFile(file, "一二三四五");
		Operation.WriteFile(file, "六");
		Assert.Equal("六", File.ReadAllText(file));
		File.Delete(file);
	}

	[Fact]
	public void UploadImageSavesCopiesZoomsAndMarks()
	{
		string stamp = Guid.NewGuid().ToString("N").Substring(0, 8);
		string path = "uploadfiles/attachs/" + stamp + ".jpg";
		string saved = Path.Combine(Bbs, path);
		try
		{
			// Save returns the original size 400,300 and makes fitted copies: 100,100 gives 100×75
			// and 50,50 gives 50×38 (300×50/400 = 37.5 becomes 38); the bad entry makes no copy,
			// so the second copy has two underscores.
			var image = new UploadImage { file = Posted(Image(400, 300, Color.White)), path = path, view = true, viewpics = "100,100|bad|50,50" };
			Assert.Equal("400,300", image.Save());
			using (var copy = new Bitmap(saved.Replace(".jpg", "_.jpg"))) Assert.Equal(new Size(100, 75), copy.Size);
			using (var copy = new Bitmap(saved.Replace(".jpg", "__.jpg"))) Assert.Equal(new Size(50, 38), copy.Size);

			// zoom rewrites the saved file itself within 200×200, keeping the ratio, and Save
			// returns the new size.
			image = new UploadImage { file = Posted(Image(400, 300, Color.White)), path = path, zoom = true, zoompics = "200,200" };
			Assert.Equal("200,150", image.Save());
			using (var zoomed = new Bitmap(saved)) Assert.Equal(new Size(200, 150), zoomed.Size);
			Assert.Equal("-3", new UploadImage { file = Posted(Image(40, 30, Color.White)), path = path, zoom = true, zoompics = "200" }.Save());

			// mod 9 puts the mark at the bottom right 5 pixels in, so (375,285) is red-dominant
			// while (375,298), inside the bottom padding, stays light.
			image = new UploadImage { file = Posted(Image(400, 300, Color.White)), path = path, add = 1, mod = 9, padding = 5 };
			Assert.Equal("400,300", image.Save());
			using (var marked = new Bitmap(saved))
			{
				Assert.True(marked.GetPixel(375, 285).R > 200 && marked.GetPixel(375, 285).G < 80);
				Assert.True(marked.GetPixel(375, 298).G > 200, "the bottom padding stays clear: " + marked.GetPixel(375, 298));
			}

			// add 2 draws the text in the given font, size and colour; mod 1 puts it top left, so
			// blue must appear in the first 60×30 pixels.
			image = new UploadImage { file = Posted(Image(400, 300, Color.White)), path = path, add = 2, mod = 1, padding = 5, text = "水印", textwh = "60,20", font = "DejaVu Sans", size = 14, colorstring = "#0000FF" };
			Assert.Equal("400,300", image.Save());
			using (var marked = new Bitmap(saved))
			{
				bool blue = false;
				for (int x = 0; x < 60; x++) for (int y = 0; y < 30; y++) blue |= marked.GetPixel(x, y).B > 150 && marked.GetPixel(x, y).R < 100;
				Assert.True(blue);
			}
			image.textwh = "60";
			Assert.Equal("-4", image.Save());
		}
		finally
		{
			foreach (var f in Directory.GetFiles(Path.GetDirectoryName(saved), stamp + "*")) File.Delete(f);
		}
	}

	[Fact]
	public void UploadImageMakesThumbnailsAndPlacesMarks()
	{
		string original = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
		string thumbnail = original.Replace(".png", "-t.jpg");
		File.WriteAllBytes(original, Image(400, 300, Color.Green));
		// Each tuple is mode, asked width and height, then the expected size from the 400×300
		// source: W keeps width and derives 75, H keeps height and derives 66 (400×50/300 = 66.7,
		// cut down), HW forces both.
		foreach (var mode in new[] { ("HW", 100, 50, 100, 50), ("W", 100, 50, 100, 75), ("H", 100, 50, 66, 50), ("CUT", 100, 100, 100, 75), ("CUT", 500, 200, 400, 200) })
		{
			UploadImage.MakeThumbnail(original, thumbnail, mode.Item2, mode.Item3, mode.Item1);
			using (var made = new Bitmap(thumbnail)) Assert.Equal(new Size(mode.Item4, mode.Item5), made.Size);
		}
		File.Delete(original);
		File.Delete(thumbnail);

		Assert.Equal(Color.FromArgb(255, 128, 0), UploadImage.GenerateColor("#FF8000"));
		Assert.Equal(Color.FromArgb(0, 255, 0), UploadImage.GenerateColor("##00FF00"));
		Web.Request("bbs/post.aspx");
		// A three-digit code is refused by writing a field valued 非法的颜色代码 to the response, which
		// Web.Run returns even if the response is ended.
		Assert.Contains("value=\"非法的颜色代码\"", Web.Run(() => UploadImage.GenerateColor("#FFF")));

		var image = new UploadImage();
		// For a 300×200 image, a 120×40 mark and padding 10: columns 10, (300−120)/2 = 90,
		// 300−120−10 = 170; rows 10, (200−40)/2 = 80, 200−40−10 = 150; mod 1 to 9 runs across then
		// down.
		string[] places = { "10,10", "90,10", "170,10", "10,80", "90,80", "170,80", "10,150", "90,150", "170,150" };
		for (int mod = 1; mod <= 9; mod++)
			Assert.Equal(places[mod - 1], string.Join(",", image.Modarray(mod, 300, 200, "33,44", 120, 40, 10)));
		Assert.Equal(new[] { "33", "44" }, image.Modarray(0, 300, 200, "33,44", 120, 40, 10));

		// Index 0 puts one underscore before .jpg and index 1 two; .JPG does not match and is
		// returned as is.
		Assert.Equal("pic_.jpg", image.Viewpath("pic.jpg", 0));
		Assert.Equal("pic__.jpg", image.Viewpath("pic.jpg", 1));
		Assert.Equal("pic.JPG", image.Viewpath("pic.JPG", 1));
	}
}
