/*
 * Exercises the data helpers Connection, TOPdo, CDatabase, wtodo, Cls_Operation and
 * soldatia.Operation against a live database. Each test inserts rows under unique names and reads
 * them back through the same helpers, so one test's rows do not show up in another's queries.
 * Failing statements are checked by the empty answers the helpers return, since none of them
 * throws.
 */
using System;
using obnoro;
using Xunit;

// The site's data access against the SQL Server stand-in, through the site's own classes.
public class DatabaseTests
{
	/// <summary>
	/// Appends the first eight hex digits of a new GUID, so names from earlier runs or other tests
	/// don't match the Where clauses below.
	/// </summary>
	static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

	[Fact]
	public void ConnectionRunsStatementsAndReadsThemBack()
	{
		var conn = new Connection();
		string name = Unique("board");
		// Two rows share the name, with B_Orders 1 and 2, so the counting helpers below have
		// different answers to give.
		Assert.True(conn.ExecSql("Insert Into BBS_Board (B_Text, B_Pid, B_IsHidden, B_Orders) Values ('" + name + "', 0, 0, 1)"));
		Assert.True(conn.ExecSql("Insert Into BBS_Board (B_Text, B_Pid, B_IsHidden, B_Orders) Values ('" + name + "', 0, 0, 2)"));
		string id = conn.GetScalar("Select Top 1 B_Id From BBS_Board Where B_Text = '" + name + "' Order By B_Id Desc");
		Assert.Matches("^[0-9]+$", id);
		Assert.Equal(2, conn.GetiScalar("Select Count(*) From BBS_Board Where B_Text = '" + name + "'"));
		// The expected 3 is 1 + 2, the two B_Orders values, while GetiRows on the next line
		// answers 2 for the two rows.
		Assert.Equal(3, conn.GetsRows("Select B_Orders From BBS_Board Where B_Text = '" + name + "'"));
		Assert.Equal(2, conn.GetiRows("Select B_Id From BBS_Board Where B_Text = '" + name + "'"));

		var table = conn.GetDataTable("Select B_Id, B_Text From BBS_Board Where B_Text = '" + name + "' Order By B_Id");
		Assert.Equal(2, table.Rows.Count);
		// B_Id comes back typed as int here, whereas GetScalar and GetColumns hand it back as
		// text.
		Assert.IsType<int>(table.Rows[0]["B_Id"]);
		var set = conn.GetDataSet("Select B_Text From BBS_Board Where B_Id = " + id, "Boards");
		Assert.Equal(name, set.Tables["Boards"].Rows[0][0]);
		Assert.Equal(new[] { id, name }, conn.GetColumns("Select B_Id, B_Text From BBS_Board Where B_Id = " + id));

		// Closing a reader closes the connection that it read through.
		var reader = conn.GetDataReader("Select B_Text From BBS_Board Where B_Id = " + id);
		Assert.True(reader.Read());
		reader.Close();
		Assert.Equal(System.Data.ConnectionState.Closed, conn.Conn.State);
		// GetDataReader_Main reads through MainConn, and its reader is checked in the same way.
		reader = conn.GetDataReader_Main("Select B_Text From BBS_Board Where B_Id = " + id);
		Assert.True(reader.Read());
		reader.Close();
		Assert.Equal(System.Data.ConnectionState.Closed, conn.MainConn.State);
	}

	[Fact]
	public void AFailingStatementGivesTheHelpersEmptyAnswers()
	{
		var conn = new Connection();
		// Every helper gets a statement on a table that does not exist, and none throws: ExecSql
		// reports false and the readers answer "", null or 0, so callers must test for those
		// values.
		Assert.False(conn.ExecSql("Insert Into NoSuchTable Values (1)"));
		Assert.Equal("", conn.GetScalar("Select x From NoSuchTable"));
		Assert.Null(conn.GetDataTable("Select x From NoSuchTable"));
		Assert.Null(conn.GetDataSet("Select x From NoSuchTable", "x"));
		Assert.Null(conn.GetColumns("Select x From NoSuchTable"));
		Assert.Equal(0, conn.GetiScalar("Select x From NoSuchTable"));
		Assert.Equal(0, conn.GetsRows("Select x From NoSuchTable"));
		Assert.Equal(0, conn.GetiRows("Select x From NoSuchTable"));
		// The connection stays usable after the error.
		Assert.Equal(1, conn.GetiScalar("Select Count(*) From User_Grade Where G_Integral = 0"));
	}

	[Fact]
	public void MembersAndAdminsAreCheckedWithParameters()
	{
		string member = Unique("会员'");
		// The name holds an apostrophe, so this insert doubles it by hand, while checkUser and
		// chkadminuser below receive it unchanged and still find the row.
		Assert.True(TOPdo.Execsql("Insert Into MemberVIP (vipusername, vipuserpwd, isok) Values ('" + member.Replace("'", "''") + "', 'pw', 'y')"));
		Assert.True(TOPdo.checkUser(member, "pw"));
		Assert.False(TOPdo.checkUser(member, "wrong"));
		// chkadminuser finds the member inserted into MemberVIP above and rejects a name that has
		// no row.
		Assert.True(TOPdo.chkadminuser(member));
		Assert.False(TOPdo.chkadminuser(Unique("nobody")));
		Assert.False(TOPdo.Execsql("Insert Into NoSuchTable Values (1)"));

		Assert.True(CDatabase.DBUpdate("Insert Into cart (userid, pid, Attribute) Values (7, 9, 'red')"));
		// ExecW is true only for the attribute stored with user 7 and pid 9; another attribute on
		// the same pair gives false.
		Assert.True(TOPdo.ExecW(7, 9, "red"));
		Assert.False(TOPdo.ExecW(7, 9, "blue"));

		string admin = Unique("admin");
		Assert.True(CDatabase.DBUpdate("Insert Into UserAdmin (UserName, UserPwd, isopen) Values ('" + admin + "', 'pw', 'open')"));
		Assert.True(wtodo.checkUser(admin, "pw"));
		// A null password is refused even though the admin row exists.
		Assert.False(wtodo.checkUser(admin, null));
	}

	[Fact]
	public void ClsOperationReadsTheChildDatabaseAndWritesThroughItsOwn()
	{
		var op = new Cls_Operation();
		string name = Unique("op");
		// The two rows share a name so that Order By S_Id decides which URL GetRecord_Child
		// returns.
		Assert.True(op.ExecSql_Child("Insert Into Stat_Search_Engine (S_Name, S_Url) Values ('" + name + "', 'a.example')"));
		Assert.True(op.ExecSql_Child("Insert Into Stat_Search_Engine (S_Name, S_Url) Values ('" + name + "', 'b.example')"));
		Assert.Equal("a.example", op.GetRecord_Child("Select Top 1 S_Url From Stat_Search_Engine Where S_Name = '" + name + "' Order By S_Id"));
		Assert.Null(op.GetRecord_Child("Select x From NoSuchTable"));
		Assert.Equal(2, op.GetRecordCount_Child("Select Count(*) From Stat_Search_Engine Where S_Name = '" + name + "'"));
		Assert.Equal(2, op.GetColsCount_Child("Select S_Id From Stat_Search_Engine Where S_Name = '" + name + "'"));
		Assert.Equal(2, op.GetRowsCount_Child("Select 1 From Stat_Search_Engine Where S_Name = '" + name + "'"));
		Assert.Equal(2, op.GetDataSet_Child("Select * From Stat_Search_Engine Where S_Name = '" + name + "'", "e").Tables["e"].Rows.Count);

		Assert.True(op.ExecSql("Insert Into ip (ips, ipe, address) Values ('192168000010', '192168000099', 'CZ88.NET 测试 网段')"));
		Assert.False(op.ExecSql("Insert Into NoSuchTable Values (1)"));
		Web.Request("bbs/announce.aspx", address: "192.168.0.12");
		// The expected area is the stored address without its first word and without its spaces.
		Assert.Equal("测试网段", op.GetArea());
		Web.Request("bbs/announce.aspx", address: "10.9.9.9");
		Assert.Equal("Unknown ipaddress", op.GetArea());
	}

	[Fact]
	public void SaveLogWritesTheOperatorsLogOnBothConnections()
	{
		var context = Web.Request("bbs/admin/upload.aspx", address: "10.1.2.3");
		string who = Unique("管理员");
		// SaveLog takes the operator name from this session key, so a unique value lets the query
		// below find just these two entries.
		context.Session["UserName_Back"] = who;
		Assert.True(soldatia.Operation.SaveLog("删除'公告'"));
		Assert.True(new Cls_Operation().SaveLog("修改设置"));
		// L_Object is the file name of the requested page, L_Ip is the request address and L_Date
		// is the time of saving, which is checked to within a minute.
		var log = new Connection().GetDataTable("Select L_Object, L_Content, L_Date, L_Ip From Sys_Log Where L_Operator = '" + who + "' Order By L_Id");
		Assert.Equal(2, log.Rows.Count);
		Assert.Equal("upload.aspx", log.Rows[0]["L_Object"]);
		Assert.Equal("删除'公告'", log.Rows[0]["L_Content"]);
		Assert.Equal("10.1.2.3", log.Rows[1]["L_Ip"]);
		Assert.True(Math.Abs(((DateTime)log.Rows[1]["L_Date"] - DateTime.Now).TotalMinutes) < 1);
	}
}
