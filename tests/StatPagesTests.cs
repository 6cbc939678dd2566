/*
 * Tests the visitor statistics over HTTP and in-process: the counter control on stat/default.aspx
 * and the admin pages, which show figures and write chart files under stat/admin/chart/. Each test
 * starts with both statistics tables emptied, seeds rows through Analysis (one row of PV, UV and
 * IP per day) and Visit (one row per visit), then reads pages through Site and chart fields
 * through Field.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using obnoro;
using Xunit;

// The visitor-statistics module over HTTP: the counter control on its host page and the four admin pages.
public class StatPagesTests
{
	static readonly string Chart = Path.Combine(Web.Root, "stat/admin/chart/");

	/// <summary>
	/// xUnit builds a new instance for every test, so both tables are emptied before each one.
	/// </summary>
	public StatPagesTests()
	{
		Assert.True(new Connection().ExecSql("Delete From Stat_Details Delete From Stat_Analysis"));
	}

	static void Analysis(DateTime day, int pv, int uv, int ip) =>
		Assert.True(new Connection().ExecSql("Insert Into Stat_Analysis (S_PV, S_UV, S_IP, S_Date) Values (" + pv + ", " + uv + ", " + ip + ", '" + day.ToShortDateString() + "')"));

	/// <summary>
	/// The serial number is built from the address, so each address counts as one visitor unless
	/// the row is changed later.
	/// </summary>
	static void Visit(string ip, string source, DateTime when) =>
		Assert.True(new Connection().ExecSql("Insert Into Stat_Details (S_SerialNumber, S_IP, S_SourceUrl, S_VisitUrl, S_VisitDate) Values ('sn" + ip + "', '" + ip + "', '" + source + "', 'http://127.0.0.1/stat/default.aspx', '" + when + "')"));

	// A page run in-process that holds the counter control, as stat/default.aspx does.
	class HostPage : System.Web.UI.Page
	{
		readonly System.Web.UI.Control control;

		public HostPage(System.Web.UI.Control control) => this.control = control;

		/// <summary>
		/// Adding the control in OnInit takes it through the rest of the page's life cycle.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			Controls.Add(control);
			base.OnInit(e);
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
		}
	}

	/// <summary>
	/// Takes the text between &amp;name= and the next &amp;, so the field needs &amp; on both
	/// sides; with no match the result is empty.
	/// </summary>
	static string Field(string file, string name) => Regex.Match(File.ReadAllText(Path.Combine(Chart, file)), "&" + name + "=([^&]*)&").Groups[1].Value;

	[Fact]
	public void CounterRecordsEachVisitAndKeepsTheVisitorsSerialNumber()
	{
		var site = new Site();
		// The referrer becomes the first visit's source; the reply is a document.write line with
		// yesterday's, today's and total views and the number online.
		var first = site.Send("stat/default.aspx", referrer: "http://www.baidu.com/s?wd=abc");
		Assert.Contains("document.write(\"昨日访问量：0 | 今日访问量：1 | 总访问量：1 | 当前在线：1人\");", Site.Text(first));
		// Site keeps the XL_SN cookie and sends it back, so the second visit carries the same
		// 15-digit serial.
		string serial = Regex.Match(string.Join(";", first.Headers.GetValues("Set-Cookie")), "XL_SN=SN=([0-9]+)").Groups[1].Value;
		Assert.Matches("^[0-9]{15}$", serial);

		Assert.Contains("今日访问量：2 | 总访问量：2", site.Get("stat/default.aspx"));
		var rows = new Connection().GetDataTable("Select * From Stat_Details Order By S_Id");
		Assert.Equal(2, rows.Rows.Count);
		Assert.All(rows.Rows.Cast<System.Data.DataRow>(), row => Assert.Equal(serial, row["S_SerialNumber"]));
		var row0 = rows.Rows[0];
		Assert.Equal("127.0.0.1", row0["S_IP"]);
		Assert.Equal("Local ipaddress", row0["S_Area"]);
		Assert.Equal("http://www.baidu.com/s?wd=abc", row0["S_SourceUrl"]);
		// A visit with no referrer is stored with the source 直接输入.
		Assert.Equal("直接输入", rows.Rows[1]["S_SourceUrl"]);
		Assert.EndsWith("/stat/default.aspx", (string)row0["S_VisitUrl"]);
		// OS and language come from the User-Agent and Accept-Language headers Site sends.
		Assert.Equal("Linux", row0["S_OS"]);
		Assert.Equal("zh-CN", row0["S_Language"]);
		Assert.Equal("1024×768", row0["S_Resolution"]);
		Assert.True(Math.Abs(((DateTime)row0["S_VisitDate"] - DateTime.Now).TotalMinutes) < 1);

		var analysis = new Connection().GetDataTable("Select S_PV, S_UV, S_IP, S_Date From Stat_Analysis");
		Assert.Equal(1, analysis.Rows.Count);
		// Two views by one serial from one address make today's row PV 2, UV 1, IP 1.
		Assert.Equal(new object[] { 2, 1, 1, DateTime.Today }, analysis.Rows[0].ItemArray);

		// Yesterday's IP figure counts addresses: one address seen under two serial numbers is one.
		Visit("10.0.0.9", "直接输入", DateTime.Now.AddDays(-1));
		Assert.True(new Connection().ExecSql("Update Stat_Details Set S_SerialNumber = 'other' Where S_Id = (Select Max(S_Id) From Stat_Details)"));
		Visit("10.0.0.9", "直接输入", DateTime.Now.AddDays(-1));
		var counter = new elvidex.web.Stat { Type = "text3" };
		// Web.Request builds the request in-process, so OutStr can be read after the page runs;
		// Render is empty, so nothing else is produced.
		new HostPage(counter).ProcessRequest(Web.Request("stat/default.aspx", headers: new System.Collections.Generic.Dictionary<string, string> { ["User-Agent"] = "Mozilla/5.0 (X11; Linux x86_64)", ["Accept-Language"] = "zh-CN" }));
		Assert.Contains("昨日IP[1] | 昨日PV[2]", counter.OutStr);
	}

	[Fact]
	public void SurveyShowsTheFiguresAndWritesTheHourChart()
	{
		DateTime today = DateTime.Today, yesterday = today.AddDays(-1);
		// Totals today 5/3/2, yesterday 7/4/3 and a year ago 9/1/1, summing to 21/8/6.
		Analysis(today, 5, 3, 2);
		Analysis(yesterday, 7, 4, 3);
		Analysis(today.AddYears(-1), 9, 1, 1);
		// Two visits now and one an hour ago, of which the page counts 2 online.
		Visit("10.0.0.1", "直接输入", DateTime.Now);
		Visit("10.0.0.2", "直接输入", DateTime.Now);
		Visit("10.0.0.3", "直接输入", DateTime.Now.AddHours(-1));

		string html = new Site().Get("stat/admin/stat_survey.aspx");
		// Days since a start day fixed in the code; the daily average is 21 / days in integer
		// division.
		int days = (int)Math.Floor((DateTime.Now - new DateTime(2024, 1, 1)).TotalDays);
		// This month adds yesterday's 7 to today's 5 only when both days share a month.
		int month = yesterday.Month == today.Month ? 12 : 5;
		Assert.Contains("<span id=\"days\">" + days + "</span>", html);
		Assert.Contains("<span id=\"online\">2</span>", html);
		Assert.Contains("<tr id=\"today\"><td>今日</td><td>5</td><td>3</td><td>2</td></tr>", html);
		Assert.Contains("<tr id=\"yesterday\"><td>昨日</td><td>7</td><td>4</td><td>3</td></tr>", html);
		Assert.Contains("<tr id=\"month\"><td>本月</td><td>" + month + "</td>", html);
		Assert.Contains("<tr id=\"total\"><td>总计</td><td>21</td><td>8</td><td>6</td></tr>", html);
		Assert.Contains("<tr id=\"average\"><td>日均</td><td>" + 21 / days + "</td>", html);
		// The highest day is the row of a year ago; today's row shares only its day of the month.
		Assert.Contains("<tr id=\"highest\"><td>最高</td><td>9</td>", html);
		Assert.Contains("<iframe src=\"chart/hour_analysis.txt\"></iframe>", html.Substring(html.IndexOf("</table>")));

		// Twenty-four hour labels end at the current hour, where this hour's two visits give 2;
		// y_max is expected at 10.
		var labels = Field("hour_analysis.txt", "x_labels").Split(',');
		Assert.Equal(24, labels.Length);
		Assert.Equal(DateTime.Now.Hour.ToString(), labels[23]);
		Assert.Equal("2", Field("hour_analysis.txt", "values").Split(',')[23]);
		Assert.Equal("10", Field("hour_analysis.txt", "y_max"));

		// On the day that statistics start the averages are over that one day.
		var context = Web.Request("stat/admin/stat_survey.aspx");
		var settings = new soldatia.Config("../admin.config");
		// With the start day set to today, Stat_Days is 0 and the average is the whole 21.
		settings["StatDateTime"] = today.ToString("yyyy-MM-dd");
		try
		{
			var survey = new elvidex.admin.Stat_Survey();
			survey.ProcessRequest(context);
			Assert.Equal(0, survey.Stat_Days);
			Assert.Equal(21, survey.iAvgdayPV);
		}
		finally
		{
			settings.RemoveSelfCache();
		}
	}

	[Fact]
	public void FlowAnalysisWritesTheDayMonthAndYearCharts()
	{
		DateTime today = DateTime.Today;
		Analysis(today, 5, 3, 2);
		// The row two years back sets the year chart's y_max to 40, while the day chart's stays
		// 10.
		Analysis(today.AddYears(-2), 40, 20, 10);
		// This month a year ago stays out of the month chart.
		Analysis(new DateTime(today.Year - 1, today.Month, DateTime.DaysInMonth(today.Year - 1, today.Month)), 7, 7, 7);
		var response = new Site().Send("stat/admin/flow_analysis.aspx");
		Assert.Equal(200, (int)response.StatusCode);
		string html = Site.Text(response);

		// In each chart the label equal to today's day, month or year finds the position where PV,
		// UV and IP hold 5, 3 and 2.
		foreach (var chart in new[] { ("day_analysis.txt", today.Day), ("month_analysis.txt", today.Month), ("year_analysis.txt", today.Year) })
		{
			Assert.Contains("<iframe src=\"chart/" + chart.Item1 + "\"></iframe>", html);
			var labels = Field(chart.Item1, "x_labels").Split(',').ToList();
			int at = labels.IndexOf(chart.Item2.ToString());
			Assert.Equal("5", Field(chart.Item1, "values").Split(',')[at]);
			Assert.Equal("3", Field(chart.Item1, "values_2").Split(',')[at]);
			Assert.Equal("2", Field(chart.Item1, "values_3").Split(',')[at]);
		}
		Assert.Equal("2024", Field("year_analysis.txt", "x_labels").Split(',')[0]);
		// Year labels start at the earliest year shown, so this index is the year two back.
		Assert.Equal("40", Field("year_analysis.txt", "values").Split(',')[today.Year - 2 - 2024]);
		Assert.Equal("40", Field("year_analysis.txt", "y_max"));
		Assert.Equal("10", Field("day_analysis.txt", "y_max"));
	}

	[Fact]
	public void ContentAnalysisCountsSearchEnginesAndDecodesKeywords()
	{
		// Two Google visits, one Baidu visit and one direct entry; the keyword is taken from the
		// referrer's q or wd value.
		Visit("10.0.0.1", "http://www.google.com/search?q=%E7%BB%9F%E8%AE%A1&hl=zh", DateTime.Now);
		Visit("10.0.0.2", "http://www.google.com/search?q=%E7%BB%9F%E8%AE%A1&hl=zh", DateTime.Now);
		Visit("10.0.0.3", "http://www.baidu.com/s?wd=%D6%D0%CE%C4", DateTime.Now);
		Visit("10.0.0.4", "直接输入", DateTime.Now);
		var response = new Site().Send("stat/admin/content_analysis.aspx");
		Assert.Equal(200, (int)response.StatusCode);
		string html = Site.Text(response);
		Assert.Contains("<iframe src=\"chart/search_analysis.xml\"></iframe>", html);
		Assert.Contains("<iframe src=\"chart/keywords_analysis.xml\"></iframe>", html);

		string engines = File.ReadAllText(Path.Combine(Chart, "search_analysis.xml"));
		// The biggest slice is pulled out, and an engine with no visits still gets a slice of 0.
		Assert.Contains("<slice title=\"Google\" color=\"0x04D215\" pull_out=\"true\">2</slice>", engines);
		Assert.Contains("<slice title=\"百度\" color=\"0x54F034\">1</slice>", engines);
		Assert.Contains("<slice title=\"必应\" color=\"0xFF6600\">0</slice>", engines);

		string keywords = File.ReadAllText(Path.Combine(Chart, "keywords_analysis.xml"));
		Assert.Contains("<slice title=\"统计\" color=\"0x54F034\" pull_out=\"true\">2</slice>", keywords);
		Assert.Contains("<slice title=\"中文\" color=\"0x04D215\">1</slice>", keywords);
		Assert.DoesNotContain("直接输入", keywords);
	}

	[Fact]
	public void VisitDetailsPagesAndDeletesTheVisits()
	{
		for (int i = 1; i <= 12; i++) Visit("10.0.1." + i, "http://example.com/from" + i, DateTime.Now);
		var ids = new Connection().GetDataTable("Select S_Id From Stat_Details Order By S_Id").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()).ToArray();
		var site = new Site();

		string first = site.Get("stat/admin/visit_details.aspx");
		// Newest first, ten to a page: page 1 holds the ten newest ids and page 2 the two oldest.
		Assert.Equal(ids.Skip(2).Reverse(), Regex.Matches(first, "name=\"id\" value=\"([0-9]+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
		Assert.Contains("visit_details.aspx?page=2", first);
		Assert.Contains("function chkPost(", first);
		string second = site.Get("stat/admin/visit_details.aspx?page=2");
		Assert.Equal(new[] { ids[1], ids[0] }, Regex.Matches(second, "name=\"id\" value=\"([0-9]+)\"").Cast<Match>().Select(m => m.Groups[1].Value));

		// Two id fields delete both rows; the 302 shows since Site follows no redirects.
		var selected = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("id", ids[0]), new System.Collections.Generic.KeyValuePair<string, string>("id", ids[5]) });
		Assert.Equal(302, (int)site.Send("stat/admin/visit_details.aspx?action=delsel", selected).StatusCode);
		Assert.Equal(10, new Connection().GetiScalar("Select Count(*) From Stat_Details"));
		Assert.Equal("", new Connection().GetScalar("Select S_Id From Stat_Details Where S_Id In (" + ids[0] + "," + ids[5] + ")"));

		// An empty body makes Send use POST instead of GET.
		Assert.Equal(302, (int)site.Send("stat/admin/visit_details.aspx?action=delall", new StringContent("")).StatusCode);
		Assert.Equal(0, new Connection().GetiScalar("Select Count(*) From Stat_Details"));
		Assert.Contains("还没有发布任何论坛公告！", site.Get("stat/admin/visit_details.aspx"));
	}
}
