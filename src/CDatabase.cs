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

    //执行SQL语句
    public static bool DBUpdate(string sqlstr)
    {
        return new obnoro.Connection().ExecSql(sqlstr);
    }

    //读取第一行第一列的值
    public static string DBReadData(string sqlstr)
    {
        return new obnoro.Connection().GetScalar(sqlstr);
    }
}
