/*
 * Static database checks over connections from CDatabase.wtoconn. One method runs raw SQL and
 * reports success as a bool. Another tests whether a cart row exists, and two look up MemberVIP,
 * one by username and one for an active login. Each method opens its own connection and releases
 * it through using declarations, so no connection state is shared between calls.
 */
using System;
using System.Data.SqlClient;


public class TOPdo
{
    public TOPdo()
    {

    }
    #region 执行SQL语句,返回布尔型
    public static bool Execsql(string sqlstr)
    {
        // Any failure, from opening the connection to running the statement, is swallowed and
        // reported as false, so callers cannot tell the cause.
        try
        {
            using SqlConnection conn = CDatabase.wtoconn();
            conn.Open();
            using SqlCommand myCom = new SqlCommand(sqlstr, conn);
            myCom.ExecuteNonQuery();
            conn.Close();
            return true;
        }
        catch
        {
            return false;
        }
    }
    #endregion
    #region 购物车数据处理
    public static bool ExecW(int userid, int pid, string Catt)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        conn.Open();
        using SqlCommand myCom = new SqlCommand("select count(*) from cart where userid=" + userid + " and pid=" + pid + " and Attribute=@Catt", conn);
        myCom.Parameters.AddWithValue("@Catt", Catt ?? string.Empty);
        // True when at least one cart row matches user, product and attribute; a null attribute is
        // compared as an empty string.
        int k = Convert.ToInt32(myCom.ExecuteScalar());
        if (k > 0)
        {

            return true;

        }
        else

            return false;

    }
    #endregion
    //验证管理帐号是否为会员
    public static bool chkadminuser(string username)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        conn.Open();
        using SqlCommand myCom = new SqlCommand("select count(*) from MemberVIP where vipusername=@username", conn);
        myCom.Parameters.AddWithValue("@username", username ?? string.Empty);
        // True when at least one MemberVIP row has this username; a null name is matched as an
        // empty string.
        int i = Convert.ToInt32(myCom.ExecuteScalar());
        if (i > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    //会员登录
    public static bool checkUser(string UserName, string PassWord)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        conn.Open();
        using SqlCommand myCom = new SqlCommand("select count(*) from MemberVIP where vipusername=@UserName and vipuserpwd=@PassWord and isok='y'", conn);
        myCom.Parameters.AddWithValue("@UserName", UserName ?? string.Empty);
        myCom.Parameters.AddWithValue("@PassWord", PassWord ?? string.Empty);
        // Login succeeds only if a row matches both name and password and has isok set to 'y'; a
        // null argument is matched as an empty string.
        int i = Convert.ToInt32(myCom.ExecuteScalar());
        if (i > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
