/*
 * Reads and writes the customer database through short-lived connections. Each call opens a new
 * connection from the Custmerconn app setting, runs one parameterized command, and disposes both.
 * Failures are swallowed and show up only as false or an empty string.
 */
using System;
using System.Data.SqlClient;

/// <summary>
/// 客户数据库（wto）连接与读写
/// </summary>
public class CDatabase
{
    public CDatabase()
    {
    }

    //新建一个未打开的客户库连接，由调用者打开
    public static SqlConnection wtoconn()
    {
        return new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["Custmerconn"].ToString());
    }

    //执行SQL语句，语句中的值以参数传入
    public static bool DBUpdate(string sqlstr, params SqlParameter[] parameters)
    {
        try
        {
            using (SqlConnection conn = wtoconn())
            using (SqlCommand cmd = Command(sqlstr, conn, parameters))
            {
                cmd.ExecuteNonQuery();
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    //读取第一行第一列的值，出错时为空字符串
    public static string DBReadData(string sqlstr, params SqlParameter[] parameters)
    {
        try
        {
            using (SqlConnection conn = wtoconn())
            using (SqlCommand cmd = Command(sqlstr, conn, parameters))
            {
                // Convert.ToString gives an empty string for no row and for a NULL value. A caller
                // cannot tell those cases apart from a failure.
                return Convert.ToString(cmd.ExecuteScalar());
            }
        }
        catch
        {
            return string.Empty;
        }
    }

    //打开连接并建立带参数的命令
    private static SqlCommand Command(string sqlstr, SqlConnection conn, SqlParameter[] parameters)
    {
        SqlCommand cmd = new SqlCommand(sqlstr, conn);
        cmd.Parameters.AddRange(parameters);
        // The connection is opened only after the command and its parameters are built. Each
        // caller's using block closes it again.
        conn.Open();
        return cmd;
    }
}
