/*
 * Calls the forum's drameza classes directly inside a simulated request: ConfigInfo settings and
 * their fallbacks, UserInfo profiles and session login, and UtilityHandler's board menus,
 * permissions, attachment folder, prompts and maintenance check. Each test first calls Web.Request
 * so the classes see a current context, then seeds rows through Connection under unique names.
 * Settings changed through Config.Settings are reset with RemoveSelfCache in a finally block.
 * Output that a call writes to the response is read through Web.Run.
 */
using System;
using System.IO;
using drameza;
using obnoro;
using soldatia;
using Xunit;

// The forum's helpers in drameza in-process, against the shipped bbs.config and the stand-in.
public class DramezaTests
{
	static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

	/// <summary>
	/// Inserts an approved member with a fixed profile and returns the unique name; integral,
	/// vipright and vipsex are the values the tests vary.
	/// </summary>
	static string Member(int integral, int right, string sex = "n")
	{
		string name = Unique("member");
		Assert.True(new Connection().ExecSql("Insert Into MemberVIP (vipusername, vipuserpwd, isok, Integral, vipright, vipstatus, addtime, logintimes, enddate, loginIP, vipname, vipsex, vipemail, vipBirthday) Values ('"
			+ name + "', 'pw', 'y', " + integral + ", " + right + ", '正常', '2025-03-04', 7, '2026-12-01 08:00:00', '10.0.0.5', '张三', '" + sex + "', 'z@example.com', '1990-05-06')"));
		return name;
	}

	[Fact]
	public void ConfigInfoTakesTheSettingsOrItsDefaults()
	{
		Web.Request("bbs/index.aspx");
		Assert.Equal("论坛", ConfigInfo.bbsName);
		Assert.Equal("uploadfiles/", ConfigInfo.UploadfilePath);
		Assert.Equal(100, ConfigInfo.UploadRequireExp);
		Assert.Equal("skins/default/", ConfigInfo.SkinPath);
		Assert.Equal("images/logo.gif", ConfigInfo.bbsLogo);
		// A setting with no value comes back null, while StartRunTime falls back to DateTime's
		// default value.
		Assert.Null(ConfigInfo.MetaKeyWords);
		Assert.Equal("uploadfiles/faces/", ConfigInfo.UploadfacePath);
		Assert.Equal(10, ConfigInfo.BoardPageSize);
		Assert.Equal(323835, ConfigInfo.TopicContentLength);
		Assert.True(ConfigInfo.ShowHeaderAds);
		Assert.False(ConfigInfo.TopicAudit);
		Assert.StartsWith("妈的|", ConfigInfo.BadWords);
		Assert.Equal(default(DateTime), ConfigInfo.StartRunTime);

		// An empty SkinName still yields the default skin path, and the changed page size is seen
		// on the next read of BoardPageSize.
		Config.Settings["SkinName"] = "";
		Config.Settings["PageSizeOfTopics"] = "25";
		try
		{
			Assert.Equal("skins/default/", ConfigInfo.SkinPath);
			Assert.Equal(25, ConfigInfo.BoardPageSize);
		}
		finally
		{
			// Runs in finally so the overrides are dropped even when an assertion above fails.
			Config.Settings.RemoveSelfCache();
		}
	}

	[Fact]
	public void UserInfoReadsAMemberWithGradeAndRank()
	{
		var context = Web.Request("bbs/index.aspx");
		string name = Member(600, 0);
		var conn = new Connection();
		conn.ExecSql("Insert Into BBS_Topic (T_Bid, T_Title, T_Content, T_UserName, T_PostDT) Values (1, 't', 'c', '" + name + "', '" + DateTime.Now + "')");
		// The second topic has T_IsDelete 1, so Topics below counts only the first.
		conn.ExecSql("Insert Into BBS_Topic (T_Bid, T_Title, T_Content, T_UserName, T_PostDT, T_IsDelete) Values (1, 't', 'c', '" + name + "', '" + DateTime.Now + "', 1)");
		conn.ExecSql("Insert Into BBS_Reply (R_UserName) Values ('" + name + "')");

		var user = new UserInfo(name);
		Assert.Equal(name, user.UserName);
		Assert.Equal("张三", user.Name);
		// vipsex "n" is shown as 男 and "v" as 女, as the newcomer below checks.
		Assert.Equal("男", user.Sex);
		Assert.Equal("images/face/1.gif", user.Face);
		Assert.Equal(600, user.Integral);
		// 600 points give rank 3 and the grade title checked next; a name with no row gets rank 0
		// and an empty grade.
		Assert.Equal(3, user.Rank);
		Assert.Equal("中级会员", user.Grade);
		Assert.Equal(1, user.Topics);
		Assert.Equal(1, user.Replys);
		Assert.Equal(7, user.LoginDegree);
		Assert.Equal(new DateTime(2025, 3, 4), user.JoinDate);
		Assert.Equal("http://127.0.0.1/blog/?id=" + user.UserId, user.BlogUrl);
		// Reading a profile does not log the member in; only SetUserInfo below fills the session.
		Assert.Equal("", SessionState.GetString("username"));

		var nobody = new UserInfo(Unique("nobody"));
		Assert.Equal("", nobody.UserName);
		Assert.Equal("", nobody.Grade);
		Assert.Equal(0, nobody.Rank);

		// With vipright 1 the member gets rank 1 and the title checked next, although the integral
		// is 0.
		var newcomer = new UserInfo(Member(0, 1, "v"));
		Assert.Equal(1, newcomer.Rank);
		Assert.Equal("版主", newcomer.Grade);
		Assert.Equal("女", newcomer.Sex);

		// A member who gave no birthday still logs in.
		string nobirthday = Member(0, 0);
		// SetUserInfo must cope with a null vipBirthday; the session name proves the login went
		// through.
		conn.ExecSql("Update MemberVIP Set vipBirthday = Null Where vipusername = '" + nobirthday + "'");
		new UserInfo().SetUserInfo(nobirthday, true);
		Assert.Equal(nobirthday, context.Session["username"]);

		new UserInfo().SetUserInfo(name, true);
		Assert.Equal(name, context.Session["username"]);
		Assert.Equal(user.UserId, context.Session["userid"]);
		// Freeing this call-context slot first makes UserInfo.Current read the session set above
		// rather than a user left by an earlier test. Assert.Same then shows that later reads
		// return the same object.
		System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("User::CallContext::GetData::Current");
		try
		{
			Assert.Equal(name, UserInfo.Current.UserName);
			Assert.Same(UserInfo.Current, UserInfo.Current);
		}
		finally
		{
			// Freed again so the user read here does not carry over to other tests on this thread.
			System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("User::CallContext::GetData::Current");
		}
	}

	[Fact]
	public void UtilityHandlerBuildsTheBoardMenus()
	{
		Web.Request("bbs/board.aspx");
		var conn = new Connection();
		// The child's name holds an apostrophe, doubled for SQL, to check how each menu escapes
		// it.
		string parent = Unique("父版"), child = Unique("子'版");
		conn.ExecSql("Insert Into BBS_Board (B_Text, B_Pid) Values ('" + parent + "', 0)");
		string pid = conn.GetScalar("Select B_Id From BBS_Board Where B_Text = '" + parent + "'");
		conn.ExecSql("Insert Into BBS_Board (B_Text, B_Pid) Values ('" + child.Replace("'", "''") + "', " + pid + ")");
		// A hidden child under the same parent must not appear in the jump menu.
		conn.ExecSql("Insert Into BBS_Board (B_Text, B_Pid, B_IsHidden) Values ('hidden', " + pid + ", 1)");
		string cid = conn.GetScalar("Select B_Id From BBS_Board Where B_Text = '" + child.Replace("'", "''") + "'");

		// For board cid, the parent appears with ╋ in black, and the selected child is indented
		// with └, shown in blue and marked with a trailing √.
		string jump = UtilityHandler.GetBoardJump(int.Parse(cid));
		Assert.Contains("<option value=\"" + pid + "\" style=\"color:#000\">╋ " + parent + "</option>", jump);
		Assert.Contains("<option value=\"" + cid + "\" style=\"color:#0365BF\"> &nbsp;&nbsp;└ " + child + " √</option>", jump);
		Assert.DoesNotContain("hidden", jump);

		string bar = UtilityHandler.GetNavigation(cid, " → 发帖");
		Assert.Contains("<a href=\"board.aspx?bid=" + pid + "\" onmouseover=\"showMenu(event, " + pid + ", 0);\">" + parent + "</a>", bar);
		Assert.Contains("<a href=\"board.aspx?bid=" + cid + "\">" + child + "</a> → 发帖", bar);
		Assert.Contains("'" + cid + "':{'BoardId':" + cid + ",'Depth':1,'BoardType':'" + child.Replace("'", "\\u0027") + "','ParentId':" + pid, bar);
		Assert.Contains("var boardid = " + cid + ";", bar);
		// A top-level board is still introduced by the arrow separator, while an empty or
		// non-numeric id gives no crumb and boardid 0.
		bar = UtilityHandler.GetNavigation(pid, null);
		Assert.Contains("&nbsp;→&nbsp; <a href=\"board.aspx?bid=" + pid + "\">" + parent + "</a>", bar);
		bar = UtilityHandler.GetNavigation("", null);
		Assert.DoesNotContain("&nbsp;→&nbsp;", bar);
		Assert.Contains("var boardid = 0;", bar);
		Assert.Contains("var boardid = 0;", UtilityHandler.GetNavigation("x", null));
	}

	[Fact]
	public void UtilityHandlerKnowsWhoIsLoggedInAndWhatTheyMayDo()
	{
		var context = Web.Request("bbs/board.aspx");
		Assert.False(UtilityHandler.IsLogin());
		Assert.Equal(0, UtilityHandler.UserIdentity());

		string master = Member(10, 1);
		var conn = new Connection();
		// B_Master holds moderator names separated by |, with this member last.
		conn.ExecSql("Insert Into BBS_Board (B_Text, B_Master) Values ('" + master + "的版', 'someone|" + master + "')");
		string bid = conn.GetScalar("Select B_Id From BBS_Board Where B_Master Like '%" + master + "'");
		context.Session["username"] = master;
		Assert.True(UtilityHandler.IsLogin());
		// vipright 1 gives identity 1 only on a board that lists the member; an unknown board id
		// gives 0.
		Assert.Equal(1, UtilityHandler.UserIdentity(bid));
		Assert.Equal(0, UtilityHandler.UserIdentity("987654"));
		// A moderator whose name is only part of another moderator's name is not that board's moderator.
		context.Session["username"] = master.Substring(0, master.Length - 1);
		conn.ExecSql("Insert Into MemberVIP (vipusername, vipuserpwd, isok, vipright) Values ('" + context.Session["username"] + "', 'pw', 'y', 1)");
		Assert.Equal(0, UtilityHandler.UserIdentity(bid));
		// A member with vipright 2 gets identity 2 even on a board that does not list them.
		context.Session["username"] = Member(10, 2);
		Assert.Equal(2, UtilityHandler.UserIdentity(bid));
	}

	[Fact]
	public void UtilityHandlerMakesTheAttachmentFolder()
	{
		Web.Request("bbs/uploadattach.aspx");
		Assert.Equal("attachs/", UtilityHandler.CreateAttachFolder());
		// The pattern is given in lower case, yet the month comes out as MM, and the folder is
		// made under bbs/uploadfiles/.
		Config.Settings["AttachSaveAt"] = "yyyymm/dd";
		string made = null;
		try
		{
			made = UtilityHandler.CreateAttachFolder();
			Assert.Equal(DateTime.Now.ToString("yyyyMM/dd/"), made);
			Assert.True(Directory.Exists(Path.Combine(Web.Root, "bbs/uploadfiles/", made)));
		}
		finally
		{
			Config.Settings.RemoveSelfCache();
			// Deletes the folder named by the first six characters of the result, the year and
			// month, together with everything made under it.
			if (made != null) Directory.Delete(Path.Combine(Web.Root, "bbs/uploadfiles/", made.Substring(0, 6)), true);
		}
	}

	[Fact]
	public void UtilityHandlerPromptsAlertsAndClosesTheForum()
	{
		// The Referer holds quotes, so the prompt form must encode them in its hidden field.
		Web.Request("bbs/post.aspx", headers: new System.Collections.Generic.Dictionary<string, string> { ["Referer"] = "http://127.0.0.1/bbs/index.aspx?q=\"a\"" });
		string page = Web.Run(() => UtilityHandler.Prompt("保存<成功>", "提示", "links", "board.aspx", false, "ok.gif"));
		Assert.Contains("<form name=\"prompt\" action=\"prompt.aspx\" method=\"post\" target=\"_blank\">", page);
		Assert.Contains("name=\"__Prompt_Message__\" value=\"保存&lt;成功&gt;\"", page);
		Assert.Contains("name=\"__Prompt_AutoJump__\" value=\"board.aspx\"", page);
		// Passing false for the back link is posted as "0", and the message arrives HTML-encoded.
		Assert.Contains("name=\"__Prompt_IsShowBack__\" value=\"0\"", page);
		Assert.Contains("name=\"__Prompt_Referer__\" value=\"http://127.0.0.1/bbs/index.aspx?q=&quot;a&quot;\"", page);

		// Each call gets a fresh request, so Web.Run reads only that call's output.
		Web.Request("bbs/post.aspx");
		// With two arguments Alert writes a script object. With true it redirects the parent
		// window, and with false it posts the prompt form to the top frame.
		Assert.Contains("{message:\"已保存\", url:\"board.aspx\"};", Web.Run(() => UtilityHandler.Alert("已保存", "board.aspx")));
		Web.Request("bbs/post.aspx");
		Assert.Contains("<script>parent.window.location.href='board.aspx';</script>", Web.Run(() => UtilityHandler.Alert("已保存", "board.aspx", true)));
		Web.Request("bbs/post.aspx");
		page = Web.Run(() => UtilityHandler.Alert("已保存", "board.aspx", false));
		Assert.Contains("target=\"_top\"", page);
		Assert.Contains("name=\"__Prompt_AutoJump__\" value=\"board.aspx\"", page);

		Web.Request("bbs/index.aspx");
		// With ServiceDown set, the check writes a default notice, which a ReasonOfServiceDown
		// text replaces.
		Config.Settings["ServiceDown"] = "true";
		try
		{
			Assert.Contains("论坛维护，暂时关闭，请稍候访问。", Web.Run(UtilityHandler.CheckForumStatus));
			Config.Settings["ReasonOfServiceDown"] = "升级中";
			Web.Request("bbs/index.aspx");
			Assert.Contains("升级中", Web.Run(UtilityHandler.CheckForumStatus));
		}
		finally
		{
			Config.Settings.RemoveSelfCache();
		}
		Web.Request("bbs/index.aspx");
		// Once the settings are reset, the check writes nothing.
		Assert.Equal("", Web.Run(UtilityHandler.CheckForumStatus));
	}
}
