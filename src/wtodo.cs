/*
 * Admin login check: true only when UserAdmin has a row with the given name and password whose
 * isopen is 'open'. A null argument is matched as an empty string, and the connection comes from
 * CDatabase.wtoconn, released through using declarations.
 */
using System;
using System.Data.SqlClient;

public class wtodo
{
    public wtodo()
    {

    }

    public static bool checkUser(string UserName, string PassWord)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        conn.Open();
        using SqlCommand myCom = new SqlCommand("select count(*) from UserAdmin where UserName=@UserName and UserPwd=@PassWord and isopen='open'", conn);
        myCom.Parameters.AddWithValue("@UserName", UserName ?? string.Empty);
        myCom.Parameters.AddWithValue("@PassWord", PassWord ?? string.Empty);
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
