/*
 * Calls Cls_Operation, Doadmin, Task.FUNC and WEB.FUNC in-process inside simulated requests. Each
 * test first sets the request with Web.Request, whose address, headers and query the helpers read
 * for visitor details and page links. The pagers fill a Table with HyperLinks, which Links reads
 * back from its first row, using small DataSets built by Numbers. Database helpers are checked
 * through rows read back with Connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.UI.WebControls;
using obnoro;
using Xunit;

// Cls_Operation, Doadmin, Task.FUNC and WEB.FUNC in-process, as the site's pages would call them.
public class HelperTests
{
	/// <summary>
	/// Turns alternating name and value arguments into a header dictionary; an odd count throws on
	/// the missing value.
	/// </summary>
	static Dictionary<string, string> Headers(params string[] pairs)
	{
		var headers = new Dictionary<string, string>();
		for (int i = 0; i < pairs.Length; i += 2) headers[pairs[i]] = pairs[i + 1];
		return headers;
	}

	/// <summary>
	/// Builds one int column n holding 1 to count, in a table called name inside a new DataSet.
	/// </summary>
	static DataSet Numbers(int count, string name = "n")
	{
		var table = new DataTable(name);
		table.Columns.Add("n", typeof(int));
		for (int i = 1; i <= count; i++) table.Rows.Add(i);
		var set = new DataSet();
		set.Tables.Add(table);
		return set;
	}

	/// <summary>
	/// Expects every cell of the first row to hold a HyperLink as its first control.
	/// </summary>
	static List<HyperLink> Links(Table table) => table.Rows[0].Cells.Cast<TableCell>().Select(c => (HyperLink)c.Controls[0]).ToList();

	[Fact]
	public void ClsOperationReadsTheVisitorsFigures()
	{
		var op = new Cls_Operation();
		Web.Request("admin/list.aspx", headers: Headers("User-Agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)", "Accept-Language", "zh-CN,en;q=0.5", "Referer", "http://search.example/q/"), address: "10.2.3.4");
		Assert.Equal("10.2.3.4", op.GetIP());
		Assert.Equal("Unknown ipaddress", op.GetArea());
		// The Referer's trailing slash is dropped.
		Assert.Equal("http://search.example/q", op.GetSourceUrl());
		Assert.Equal("http://127.0.0.1/admin/list.aspx", op.GetVisitUrl());
		// The server name is the request path with its slashes removed.
		Assert.Equal("adminlist.aspx", op.GetServerName());
		// Windows NT 5.1 is reported as XP, and 5.2 below as 2003; the resolution is a fixed
		// answer, as no header carries it.
		Assert.Equal("Windows XP", op.GetOS());
		Assert.Equal("MSIE 6.0", op.GetBrowser());
		Assert.Equal("zh-CN", op.GetLanguage());
		Assert.Equal("1024×768", op.GetResolution());

		Web.Request("list.aspx", headers: Headers("Via", "1.1 proxy", "X-Forwarded-For", "1.2.3.4, 10.0.0.1", "User-Agent", "Mozilla/5.0 (X11; Linux x86_64) Opera/9.0"));
		// With a Via header, the first address of X-Forwarded-For wins, and a missing Referer
		// reads as direct entry.
		Assert.Equal("1.2.3.4", op.GetIP());
		Assert.Equal("直接输入", op.GetSourceUrl());
		Assert.Equal("Linux", op.GetOS());
		Assert.Equal("Opera", op.GetBrowser());

		Web.Request("list.aspx", address: "::1", headers: Headers("User-Agent", "Mozilla/5.0 (Windows NT 5.2) Firefox"));
		Assert.Equal("127.0.0.1", op.GetIP());
		Assert.Equal("Local ipaddress", op.GetArea());
		Assert.Equal("Windows 2003", op.GetOS());
		Assert.Equal("Other Browser", op.GetBrowser());
	}

	[Fact]
	public void ClsOperationMakesNumbersDatesAndText()
	{
		var op = new Cls_Operation();
		Assert.Matches("^[0-9]{6}$", op.GetRandNumber(6, "NUM"));
		string stamp = op.GetDateTime();
		Assert.Matches("^[0-9]+$", stamp);
		// DATE mode starts with the same first six characters as the GetDateTime stamp.
		Assert.StartsWith(stamp.Substring(0, 6), op.GetRandNumber(3, "DATE"));
		// Text longer than the limit is cut and given three dots, while text of exactly the limit
		// is left alone.
		Assert.Equal("abc...", op.Cutstring("abcdef", 3));
		Assert.Equal("abc", op.Cutstring("abc", 3));

		var from = new DateTime(2026, 1, 1, 8, 0, 0);
		// One day and two hours gives 2 in hours, not 26, and reversing the dates still gives a
		// positive 30 minutes.
		Assert.Equal(2, op.DateDif(from, from.AddDays(1).AddHours(2), "hour"));
		Assert.Equal(30, op.DateDif(from.AddMinutes(30), from, "Minute"));
		Assert.Equal(0, op.DateDif(from, from.AddDays(3), "day"));
		// DateDiff is signed and counts whole units: 730 days are 2 years or 24 months, 36 hours
		// backwards are -36, and one day is 0 weeks.
		Assert.Equal(2, op.DateDiff(from, from.AddDays(730), "year"));
		Assert.Equal(24, op.DateDiff(from, from.AddDays(730), "month"));
		Assert.Equal(-36, op.DateDiff(from.AddHours(36), from, "hour"));
		Assert.Equal(0, op.DateDiff(from, from.AddDays(1), "week"));

		string file = Path.GetTempFileName();
		op.WriteFile(file, "第一版 long text");
		// The second, shorter write leaves no trace of the first, so WriteFile replaces the file's
		// content.
		op.WriteFile(file, "第二版");
		Assert.Equal("第二版", File.ReadAllText(file));
		File.Delete(file);
	}

	[Fact]
	public void PageBarLinksThePagesAroundTheCurrentOne()
	{
		Web.Request("list.aspx", "id=3");
		var table = new Table();
		// 25 rows at 2 per page make 13 pages; with no page value the first page is current.
		var pages = Cls_Operation.PageBar(Numbers(25), "n", table, 2, 1);
		var links = Links(table);
		Assert.Equal(0, pages.CurrentPageIndex);
		// The previous link is disabled on page 1, the current page is marked active, and the next
		// link keeps id=3.
		Assert.Equal(new[] { "上一页", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "…", "下一页" }, links.Select(l => l.Text));
		Assert.False(links[0].Enabled);
		Assert.Equal("active_tnt_link", links[1].CssClass);
		Assert.Equal("http://127.0.0.1/list.aspx?id=3&page=2", links[2].NavigateUrl);
		Assert.Equal("http://127.0.0.1/list.aspx?id=3&page=2", links.Last().NavigateUrl);

		Web.Request("list.aspx", "page=12");
		table = new Table();
		pages = Cls_Operation.PageBar(Numbers(25), "n", table, 2, 0);
		links = Links(table);
		// page=12 selects index 11; the bar shows an ellipsis and then only pages 11 to 13.
		Assert.Equal(11, pages.CurrentPageIndex);
		Assert.Equal(new[] { "上一页", "…", "11", "12", "13", "下一页" }, links.Select(l => l.Text));
		Assert.True(links[0].Enabled);
		Assert.Equal("http://127.0.0.1/list.aspx?page=11", links[0].NavigateUrl);
		Assert.Equal("http://127.0.0.1/list.aspx?page=13", links.Last().NavigateUrl);

		// Links keep the query but not the old page value, also when that is the only one.
		Web.Request("list.aspx", "page=2");
		table = new Table();
		pages = Cls_Operation.PageBar(Numbers(25), "n", table, 2, 1);
		Assert.Equal(1, pages.CurrentPageIndex);
		Assert.Equal("http://127.0.0.1/list.aspx?page=3", Links(table).Last().NavigateUrl);
		Web.Request("list.aspx", "page=x");
		// A non-numeric page value falls back to the first page.
		Assert.Equal(0, Cls_Operation.PageBar(Numbers(25), "n", new Table(), 2, 1).CurrentPageIndex);

		Web.Request("list.aspx");
		table = new Table();
		// With no rows, both the previous and the next link are disabled.
		Cls_Operation.PageBar(Numbers(0), "n", table, 2, 1);
		links = Links(table);
		Assert.False(links.First().Enabled);
		Assert.False(links.Last().Enabled);
		table = new Table();
		Cls_Operation.PageBar(Numbers(25), "n", table, 2, 1);
		// Without a query, the next link's query string holds only page.
		Assert.Equal("http://127.0.0.1/list.aspx?page=2", Links(table).Last().NavigateUrl);
	}

	[Fact]
	public void DoadminBindsListsAndGridsAndRunsStatements()
	{
		Web.Request("admin/list.aspx");
		string name = "grade" + Guid.NewGuid().ToString("N").Substring(0, 6);
		// Exec reports failure as false, while Execsql lets the SqlException through.
		Assert.True(Doadmin.Exec("Insert Into User_Grade (G_Name, G_Integral) Values ('" + name + "', 99999)"));
		Assert.False(Doadmin.Exec("Insert Into NoSuchTable Values (1)"));
		Doadmin.Execsql("Update User_Grade Set G_Integral = 88888 Where G_Name = '" + name + "'");
		Assert.Throws<System.Data.SqlClient.SqlException>(() => Doadmin.Execsql("Update NoSuchTable Set x = 1"));

		var list = new DropDownList();
		// The high threshold makes the query return just the grade updated above, which Single
		// checks.
		Doadmin.ddldatabind(list, "Select G_Id, G_Name From User_Grade Where G_Integral >= 88888", "G_Name", "G_Id");
		Assert.Equal(name, list.Items.Cast<ListItem>().Single().Text);

		var list2 = new DropDownList();
		var table = new DataTable();
		table.Columns.Add("t"); table.Columns.Add("v");
		table.Rows.Add("一", "1"); table.Rows.Add("二", "2");
		// ddldatabind2 binds an existing DataTable instead of running a query.
		Doadmin.ddldatabind2(list2, table, "t", "v");
		Assert.Equal(new[] { "一:1", "二:2" }, list2.Items.Cast<ListItem>().Select(i => i.Text + ":" + i.Value));

		var grid = new GridView();
		Doadmin.gvdatabind(grid, "Select G_Name From User_Grade Where G_Integral >= 88888");
		Assert.Equal(1, grid.Rows.Count);
		Assert.Equal(name, grid.Rows[0].Cells[0].Text);
	}

	[Fact]
	public void DoadminReadsTheVisitorAndTheFiles()
	{
		Web.Request("shop/item.aspx", headers: Headers("Referer", "http://a.example/list.aspx", "User-Agent", "Mozilla/4.0 (Windows NT 5.1)", "Accept-Language", "en-US"), address: "172.16.5.9");
		Assert.Equal("172.16.5.9", Doadmin.GetRealIP());
		Assert.Equal("http://a.example/list.aspx", Doadmin.GetPreUrl());
		Assert.Equal("http://127.0.0.1/shop/item.aspx", Doadmin.GetUrl());
		// The screen size is a fixed answer written with * rather than ×.
		Assert.Equal("1024*768", Doadmin.GetScreen());
		Assert.Equal("Windows XP", Doadmin.GetOS());
		Assert.Equal("en-US", Doadmin.GetLAN());
		// 172.16.5.9 lies between 172.16.5.0 and 172.16.5.10 once each part has three digits.
		new Connection().ExecSql("Insert Into ip (ips, ipe, address) Values ('172016005000', '172016005010', '内网 地址')");
		Assert.Equal("内网 地址", Doadmin.GetArear());

		Web.Request("shop/item.aspx", headers: Headers("Via", "proxy", "X-Forwarded-For", "5.6.7.8", "User-Agent", "Something/1.0"), address: "10.0.0.7");
		Assert.Equal("5.6.7.8", Doadmin.GetRealIP());
		// With no Referer, GetPreUrl answers with the client's address.
		Assert.Equal("10.0.0.7", Doadmin.GetPreUrl());
		Assert.Equal("其他", Doadmin.GetOS());
		// An unknown User-Agent is reported as 其他, and a missing Accept-Language as an empty
		// string.
		Assert.Equal("", Doadmin.GetLAN());

		string file = Path.GetTempFileName();
		// The first delete succeeds; once the file is gone, the call answers false.
		Assert.True(Doadmin.FilePicDelete(file));
		Assert.False(File.Exists(file));
		Assert.False(Doadmin.FilePicDelete(file));
	}

	[Fact]
	public void DoadminCountsVisitsByDayMonthYearAndHour()
	{
		Web.Request("index.aspx");
		// A far-off year keeps these counters apart from rows that other visits write.
		var when = new DateTime(2031, 5, 6, 10, 20, 0);
		var conn = new Connection();
		for (int i = 1; i <= 2; i++)
		{
			// Each counter is 1 after its first call for a period and rises by 1 per call, so the
			// loop checks 1 and then 2.
			Doadmin.isdate(when);
			Doadmin.isMoth(when);
			Doadmin.isYear(when);
			Doadmin.ishorm(when);
			Assert.Equal(i, conn.GetiScalar("Select iptj From MtjIP Where adddate = '" + when.Date + "'"));
			// The month, year and hour rows are keyed by text such as 2031年5月份 and 2031年5月6日10时.
			Assert.Equal(i, conn.GetiScalar("Select ytj From YtjIP Where adddate = '2031年5月份'"));
			Assert.Equal(i, conn.GetiScalar("Select ipint From ZIP Where adddate = '2031年'"));
			Assert.Equal(i, conn.GetiScalar("Select iptj From HtjIP Where adddate = '2031年5月6日10时' And adddate2 = '2031年5月6日'"));
		}
	}

	[Fact]
	public void DoadminPagersLinkThePages()
	{
		Web.Request("news.aspx", "page=2");
		var table = new Table();
		// 7 rows at 3 per page make 3 pages, and page=2 makes index 1 current.
		var pages = Doadmin.ps(Numbers(7, "cu"), table, 3, 0);
		Assert.Equal(1, pages.CurrentPageIndex);
		var links = Links(table);
		Assert.Equal("Next", links.Last().Text);
		Assert.Equal("http://127.0.0.1/news.aspx?page=3", links.Last().NavigateUrl);
		Assert.Equal("active_tnt_link", links.Single(l => l.Text == "2").CssClass);

		table = new Table();
		Doadmin.psgb(Numbers(7, "cu"), table, 3, 0);
		links = Links(table);
		Assert.Equal("下一页", links.Last().Text);
		// psgb words its next link as 下一页, and its first link points to page 1.
		Assert.Equal("http://127.0.0.1/news.aspx?page=1", links.First().NavigateUrl);
	}

	[Fact]
	public void TaskFuncCountsViewsAndRaisesAMembersRank()
	{
		Web.Request("task/view.aspx");
		var conn = new Connection();
		Assert.True(conn.ExecSql("Insert Into taksinfo (callnum) Values (4)"));
		string task = conn.GetScalar("Select Max(id) From taksinfo");
		new Task.FUNC().TaskViewCallNum(task);
		// Each view adds 1 to callnum, so 4 becomes 5.
		Assert.Equal(5, conn.GetiScalar("Select callnum From taksinfo Where id = " + task));

		Assert.True(conn.ExecSql("Insert Into MemberVIP (vipusername, Integral, vipright) Values ('task" + Guid.NewGuid().ToString("N").Substring(0, 6) + "', 90, 0)"));
		string member = conn.GetScalar("Select Max(id) From MemberVIP");
		// 90 plus 30 gives 120. Both expected vipright values equal the new integral divided by 50
		// and truncated: 120 gives 2, and 65560 gives 1311.
		new Task.FUNC().MemberIntegral(member, 30);
		Assert.Equal(new[] { "120", "2" }, conn.GetColumns("Select Integral, vipright From MemberVIP Where id = " + member));
		conn.ExecSql("Update MemberVIP Set Integral = 65530 Where id = " + member);
		// 65530 plus 30 passes 65535, so the test shows the total is not held to 16 bits.
		new Task.FUNC().MemberIntegral(member, 30);
		Assert.Equal(new[] { "65560", "1311" }, conn.GetColumns("Select Integral, vipright From MemberVIP Where id = " + member));
	}

	/// <summary>
	/// A minimal page holding one FileUpload with ID upfile inside a form; OnLoad asks WEB.FUNC for
	/// the saved name, and Render writes nothing.
	/// </summary>
	class UploadPage : System.Web.UI.Page
	{
		public string Saved;
		readonly FileUpload upload = new FileUpload { ID = "upfile" };

		protected override void OnInit(EventArgs e)
		{
			var form = new System.Web.UI.HtmlControls.HtmlForm();
			form.Controls.Add(upload);
			Controls.Add(form);
			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e) => Saved = new WEB.FUNC().FileName(upload);

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
		}
	}

	[Fact]
	public void WebFuncNamesAnUploadByTheTimeKeepingItsExtension()
	{
		string body = "--b\r\nContent-Disposition: form-data; name=\"__EVENTTARGET\"\r\n\r\n\r\n--b\r\nContent-Disposition: form-data; name=\"upfile\"; filename=\"Photo.JPG\"\r\nContent-Type: image/jpeg\r\n\r\nxyz\r\n--b--\r\n";
		// The multipart body carries an empty __EVENTTARGET field and the file Photo.JPG under
		// upfile.
		var context = Web.Request("task/upload.aspx", headers: Headers("Content-Type", "multipart/form-data; boundary=b"), body: System.Text.Encoding.ASCII.GetBytes(body));
		var page = new UploadPage();
		long before = DateTime.Now.Ticks;
		page.ProcessRequest(context);
		Assert.Matches("^[0-9]+\\.jpg$", page.Saved);
		// The name is a number between the ticks read before and after the request, followed by
		// the lower-cased extension, so it comes from DateTime.Now.Ticks.
		Assert.InRange(long.Parse(page.Saved.Replace(".jpg", "")), before, DateTime.Now.Ticks);
	}
}
