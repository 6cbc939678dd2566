/*
 * Runs SQL against two SQL Server databases, reads details of the current web request, formats
 * dates, text and random digits, writes files and log rows, and builds a numbered pager row for a
 * DataSet table. Each database helper opens its connection through OpenConn or OpenConn_Child and
 * closes it again in a finally block, so the connection objects are created once per instance,
 * reused across calls and left closed between calls. Errors in those helpers are swallowed and
 * turned into a sentinel result (false, null, 0 or an empty string). The request readers depend on
 * HttpContext.Current, so they work only while a request is being served. PageBar is static and
 * uses neither connection.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Net.Mail;
using System.Data.SqlTypes;

public class Cls_Operation
{
    #region Database
    /// <summary>
    /// Created lazily by OpenConn and kept for the life of the instance. ExecSql, GetArea and
    /// SaveLog all share it, and each closes it when done, so every call opens it again.
    /// </summary>
    public SqlConnection Conn;
    /// <summary>
    /// Creates the connection only when none exists and opens it only when it is Closed, so calling
    /// this twice in a row does not open a second connection.
    /// </summary>
    public void OpenConn()
    {
        if (Conn == null)
            Conn = new SqlConnection("server=db.example;database=<database>;user id=<user>;pwd=<password>;");
        if (Conn.State == ConnectionState.Closed)
            Conn.Open();
    }
    public void CloseConn()
    {
        if (Conn != null)
            Conn.Close();
    }
    /// <summary>
    /// Returns true whenever no exception is raised, whatever the number of rows affected. A failed
    /// open, a bad statement or a server error all give false, and the finally block closes the
    /// connection on both paths.
    /// </summary>
    public Boolean ExecSql(string strSql)
    {
        try
        {
            OpenConn();
            SqlCommand strExec = new SqlCommand(strSql, Conn);
            strExec.ExecuteNonQuery();
            strExec.Dispose();
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            CloseConn();
        }
    }
    #endregion

    #region  Database 子库信息
    /// <summary>
    /// Same lazy pattern as Conn, but the connection string comes from the appSettings key
    /// "Custmerconn". If the key is missing, ToString throws inside OpenConn_Child, and every
    /// _Child helper turns that into its own sentinel value.
    /// </summary>
    public SqlConnection Conn_Child;
    public void OpenConn_Child()
    {
        if (Conn_Child == null)
            Conn_Child = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["Custmerconn"].ToString());
        if (Conn_Child.State == ConnectionState.Closed)
            Conn_Child.Open();
    }

    public void CloseConn_Child()
    {
        if (Conn_Child != null)
            Conn_Child.Close();
    }

    public Boolean ExecSql_Child(string strSql)
    {
        try
        {
            OpenConn_Child();
            SqlCommand strExec = new SqlCommand(strSql, Conn_Child);
            strExec.ExecuteNonQuery();
            strExec.Dispose();
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            CloseConn_Child();
        }
    }

    /// <summary>
    /// ExecuteScalar yields the first column of the first row. Convert.ToString maps both "no rows"
    /// (null) and DBNull to an empty string, while any exception returns null, so callers can tell
    /// an empty value from a failure.
    /// </summary>
    public String GetRecord_Child(string strSql)
    {
        try
        {
            OpenConn_Child();
            SqlCommand strExec = new SqlCommand(strSql, Conn_Child);
            String iResult = Convert.ToString(strExec.ExecuteScalar());
            strExec.Dispose();
            return iResult;
        }
        catch
        {
            return null;
        }
        finally
        {
            CloseConn_Child();
        }
    }

    /// <summary>
    /// Convert.ToInt32 turns a missing row (null) into 0. A DBNull or a non-numeric value throws
    /// and is also caught as 0, so 0 means either a real zero or a failure.
    /// </summary>
    public int GetRecordCount_Child(string strSql)
    {
        try
        {
            OpenConn_Child();
            SqlCommand strExec = new SqlCommand(strSql, Conn_Child);
            int iResult = Convert.ToInt32(strExec.ExecuteScalar());
            strExec.Dispose();
            return iResult;
        }
        catch
        {
            return 0;
        }
        finally
        {
            CloseConn_Child();
        }
    }

    /// <summary>
    /// Adds up the first column over every row returned. For example, rows holding 3, 4 and 5 give
    /// 12. A DBNull in any row, or a sum past int range, throws and makes the whole result 0.
    /// </summary>
    public int GetRowsCount_Child(string strSql)
    {
        try
        {
            int iCount = 0;
            OpenConn_Child();
            SqlCommand strExec = new SqlCommand(strSql, Conn_Child);
            SqlDataReader strResult = strExec.ExecuteReader();
            while (strResult.Read())
            {
                iCount = iCount + Convert.ToInt32(strResult[0]);
            }
            strResult.Close();
            strExec.Dispose();
            return iCount;
        }
        catch
        {
            return 0;
        }
        finally
        {
            CloseConn_Child();
        }
    }

    /// <summary>
    /// Counts the rows the reader returns and ignores their contents. A query returning seven rows
    /// gives 7, and any error gives 0.
    /// </summary>
    public int GetColsCount_Child(string strSql)
    {
        try
        {
            int iCount = 0;
            OpenConn_Child();
            SqlCommand strExec = new SqlCommand(strSql, Conn_Child);
            SqlDataReader strResult = strExec.ExecuteReader();
            while (strResult.Read())
            {
                iCount++;
            }
            strResult.Close();
            strExec.Dispose();
            return iCount;
        }
        catch
        {
            return 0;
        }
        finally
        {
            CloseConn_Child();
        }
    }

    /// <summary>
    /// Fills a single table named sDSName, the name PageBar later looks up with ds.Tables[dsName].
    /// The connection is already open, so Fill leaves it open and the finally block closes it. Any
    /// error returns null instead of a DataSet.
    /// </summary>
    public DataSet GetDataSet_Child(string strSql, string sDSName)
    {
        try
        {
            OpenConn_Child();
            DataSet objSet = new DataSet();
            SqlDataAdapter objSda = new SqlDataAdapter(strSql, Conn_Child);
            objSda.Fill(objSet, sDSName);
            objSda.Dispose();
            return objSet;
        }
        catch
        {
            return null;
        }
        finally
        {
            CloseConn_Child();
        }
    }
    #endregion    

    #region GetIP
    /// <summary>
    /// Get ip
    /// </summary>
    public String GetIP()
    {
        String sIP = null;
        // When a proxy sets HTTP_VIA and X-Forwarded-For, the first entry of X-Forwarded-For is
        // taken as the client address.
        if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_VIA"] != null && System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
        {
            sIP = (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString().Split(','))[0].Trim();
        }
        else
        {
            sIP = System.Web.HttpContext.Current.Request.UserHostAddress;
        }
        // The IPv6 loopback is rewritten to dotted form so that GetArea can split it into four
        // parts and recognise it as the local address.
        if (sIP.Contains("::1"))
        {
            sIP = "127.0.0.1";
        }
        return sIP;
    }
    #endregion


    #region Get Area
    /// <summary>
    /// Get Area
    /// </summary>
    public String GetArea()
    {
        // Everything sits in the try block. An address that is not four dotted numbers, such as an
        // IPv6 address, fails in Convert.ToInt64 and the method returns an empty string.
        try
        {
            // Each part is padded to three digits, e.g. 1.2.3.40 gives 001002003040, so the
            // numbers keep the order of the addresses.
            long longIP = Convert.ToInt64(string.Concat(Array.ConvertAll(GetIP().Split('.'), part => part.PadLeft(3, '0'))));
            OpenConn();
            // Both bounds are compared strictly, so only a range that has the address strictly
            // inside it matches. ExecuteScalar takes the address column of the first matching row,
            // and no match gives an empty string.
            SqlCommand objCmd = new SqlCommand("select address from ip where cast(ips as bigint) < " + longIP + " and cast(ipe as bigint) > " + longIP + "", Conn);
            String strArea = Convert.ToString(objCmd.ExecuteScalar());
            // Closing here and again in finally does no harm, because closing an already closed
            // SqlConnection is allowed.
            CloseConn();
            // Removes the "CZ88.NET" marker and all spaces from the stored text before the empty
            // or "IANA" test below.
            strArea = strArea.Replace("CZ88.NET", "");
            strArea = strArea.Replace(" ", "");
            if (strArea == "IANA" | strArea == "")
            {
                strArea = "Unknown ipaddress";
            }
            if (longIP == 127000000001)
            {
                strArea = "Local ipaddress";
            }
            return strArea;
        }
        catch
        {
            return "";
        }
        finally
        {
            CloseConn();
        }
    }
    #endregion

    #region GetSourceUrl
    /// <summary>
    /// Get Source Url
    /// </summary>
    public String GetSourceUrl()
    {
        String sUrl = null;
        if (System.Web.HttpContext.Current.Request.ServerVariables["HTTP_REFERER"] != null)
        {
            sUrl = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_REFERER"];
            if (sUrl != "" && sUrl.Substring(sUrl.Length - 1, 1) == "/")
            {
                sUrl = sUrl.Substring(0, sUrl.Length - 1);
            }
        }
        else
        {
            sUrl = "直接输入";
        }
        return sUrl;
    }
    #endregion

    #region GetVisitUrl
    /// <summary>
    /// Get Visit Url
    /// </summary>
    public String GetVisitUrl()
    {
        string sUrl;
        sUrl = "http://" + System.Web.HttpContext.Current.Request.ServerVariables["SERVER_NAME"].ToString() + System.Web.HttpContext.Current.Request.ServerVariables["URL"].ToString();
        if (sUrl != "" && sUrl.Substring(sUrl.Length - 1, 1) == "/")
        {
            sUrl = sUrl.Substring(0, sUrl.Length - 1);
        }
        return sUrl;
    }
    #endregion

    #region Get Server Name
    /// <summary>
    /// Get Server Name
    /// </summary>
    public String GetServerName()
    {
        // Joins the path segments with their slashes removed. For example, "/admin/list.aspx"
        // gives "adminlist.aspx". Empty segments from doubled slashes add nothing, and a path that
        // does not start with "/" gives an empty string.
        string sServerName = System.Web.HttpContext.Current.Request.ServerVariables["URL"];
        string newname = "";
        if (sServerName.StartsWith("/"))
        {
            string[] names = sServerName.Split('/');
            for (int i = 1; i < names.Length; i++)
            {
                newname = newname + names[i];
            }
        }
        return newname;
    }
    #endregion    

    #region GetResolution
    /// <summary>
    /// Get Resolution system
    /// </summary>
    public String GetResolution()
    {
        return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString() + "×" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
    }
    #endregion    

    #region GetOS
    /// <summary>
    /// Get Os System Type
    /// </summary>
    public String GetOS()
    {
        String sOS = null;
        // The first test that matches wins, so order matters. "Windows NT 5.2" and "5.1" are
        // checked before "Windows NT 5", which would match both, and "Mac" is checked before the
        // Unix and Linux tests. A string matching none of the tests gives "Other OS".
        String tmpOS = System.Web.HttpContext.Current.Request.UserAgent.ToString();
        if (tmpOS.Contains("Windows NT 6.0"))
        {
            sOS = "Windows Vista";
        }
        else if (tmpOS.Contains("Windows NT 5.2"))
        {
            sOS = "Windows 2003";
        }
        else if (tmpOS.Contains("Windows NT 5.1"))
        {
            sOS = "Windows XP";
        }
        else if (tmpOS.Contains("Windows NT 5"))
        {
            sOS = "Windows 2000";
        }
        else if (tmpOS.Contains("Win 9x 4.90"))
        {
            sOS = "Windows ME";
        }
        else if (tmpOS.Contains("Windows CE"))
        {
            sOS = "Windows CE";
        }
        else if (tmpOS.Contains("Windows 98"))
        {
            sOS = "Windows 98";
        }
        else if (tmpOS.Contains("Windows 95"))
        {
            sOS = "Windows 95";
        }
        else if (tmpOS.Contains("Mac"))
        {
            sOS = "Mac";
        }
        else if (tmpOS.Contains("Unix") | tmpOS.Contains("SunOS") | tmpOS.Contains("BSD"))
        {
            sOS = "Unix";
        }
        else if (tmpOS.Contains("Linux"))
        {
            sOS = "Linux";
        }
        else
        {
            sOS = "Other OS";
        }
        return sOS;
    }
    #endregion

    #region GetBrowser
    /// <summary>
    /// Get Browser
    /// </summary>
    public String GetBrowser()
    {
        String sBrowser = null;
        // Tests run from MSIE 7 down to MSIE 4, then Netscape and Opera, and the first match wins.
        // Anything else is reported as "Other Browser".
        String sUserAgent = System.Web.HttpContext.Current.Request.UserAgent.ToString();
        if (sUserAgent.Contains("MSIE 7"))
        {
            sBrowser = "MSIE 7.0";
        }
        else if (sUserAgent.Contains("MSIE 6"))
        {
            sBrowser = "MSIE 6.0";
        }
        else if (sUserAgent.Contains("MSIE 5"))
        {
            sBrowser = "MSIE 5.0";
        }
        else if (sUserAgent.Contains("MSIE 4"))
        {
            sBrowser = "MSIE 4.0";
        }
        else if (sUserAgent.Contains("Netscape"))
        {
            sBrowser = "Netscape";
        }
        else if (sUserAgent.Contains("Opera"))
        {
            sBrowser = "Opera";
        }
        else
        {
            sBrowser = "Other Browser";
        }
        return sBrowser;
    }
    #endregion

    #region GetLanguage
    /// <summary>
    /// Get Language
    /// </summary>
    public String GetLanguage()
    {
        String sLanguage;
        HttpRequest objRequest = System.Web.HttpContext.Current.Request;
        // Takes the first Accept-Language entry as sent, quality suffix included; empty when the
        // header is absent.
        sLanguage = objRequest.UserLanguages == null ? string.Empty : objRequest.UserLanguages[0];
        return sLanguage;
    }
    #endregion


    #region GetRandNumber
    /// <summary>
    /// 生成随机数
    /// </summary>
    /// <param name="iLength">位数</param>
    /// <param name="sType">NUM DATE</param>
    public string GetRandNumber(int iLength, String sType)
    {
        // The unchecked cast keeps the low 32 bits of the tick count, so converting a large tick
        // value never throws an overflow exception.
        Random ro = new Random(unchecked((int)DateTime.Now.Ticks));
        // A negative iLength makes this constructor throw. An iLength of 0 yields no digits,
        // giving an empty string, or the bare timestamp for "DATE".
        StringBuilder sb = new StringBuilder(iLength);
        for (int i = 0; i < iLength; i++)
        {
            // Next(0, 10) excludes its upper bound, so each digit is 0 to 9.
            sb.Append(ro.Next(0, 10));
        }
        // Only "DATE" changes the result, by putting the GetDateTime stamp in front of the digits.
        // "NUM", null and any other value return just the digits.
        switch (sType)
        {
            case "NUM": return sb.ToString();
            case "DATE": return GetDateTime() + sb.ToString();
            default: return sb.ToString();
        }
    }
    #endregion

    #region GetDateTime
    /// <summary>
    /// 自动生成日期时间
    /// </summary>
    public String GetDateTime()
    {
        // Formats the current time with the culture's default date and time pattern and then
        // strips "/", "-", ":" and spaces. The length and field order therefore follow the server
        // culture, single-digit fields stay unpadded when the pattern does not pad them, and other
        // separators or AM/PM designators are kept.
        return DateTime.Now.ToString().Replace("/", "").Replace("-", "").Replace(":", "").Replace(" ", "");
    }
    #endregion


    #region Cutstring Cut string
    /// <summary>
    /// 截取字符串
    /// </summary>
    /// <param name="sStr">字符串</param>
    /// <param name="iLen">截取长度</param>
    public string Cutstring(string sStr, int iLen)
    {
        // Length is measured in bytes of Encoding.Default, so a double-byte character counts as
        // two. For example, ten single-byte characters with iLen 6 give the first six characters
        // plus "...". A string within the limit is returned unchanged and without "...". A null
        // sStr throws.
        byte[] bt = System.Text.Encoding.Default.GetBytes(sStr);
        if (bt.Length > iLen)
            return System.Text.Encoding.Default.GetString(bt, 0, iLen) + "...";
        else
            return sStr;
    }
    #endregion

    #region DateDif 获取相差值
    /// <summary>
    /// 时间参数
    /// </summary>
    /// <param name="DateTime1">时间1</param>
    /// <param name="DateTime2">时间2</param>
    /// <param name="sType">类型:second minute hour</param>
    /// <returns>相应时间差</returns>
    public int DateDif(DateTime DateTime1, DateTime DateTime2, string sType)
    {
        int iValue = 0;
        TimeSpan dt1 = new TimeSpan(DateTime1.Ticks);
        TimeSpan dt2 = new TimeSpan(DateTime2.Ticks);
        // Duration makes the difference absolute, so argument order does not matter. Only one
        // component is read, not a total. For two times 1 day, 2 hours and 30 minutes apart,
        // "hour" gives 2 and "minute" gives 30. An unknown type gives 0, and a null type throws in
        // ToLower.
        TimeSpan dtResult = dt1.Subtract(dt2).Duration();
        switch (sType.ToLower())
        {
            case "hour": iValue = dtResult.Hours; break;
            case "minute": iValue = dtResult.Minutes; break;
            case "second": iValue = dtResult.Seconds; break;
        }
        return iValue;
    }
    #endregion

    #region DateDiff 计算时间段差
    /// <summary>
    /// 计算时间段差
    /// </summary>
    /// <param name="sType">year,month,day,second,hour,minute</param>
    public double DateDiff(DateTime DateTime1, DateTime DateTime2, string sType)
    {
        double Result = 0;
        // The difference is signed (DateTime2 minus DateTime1), so an earlier DateTime2 gives a
        // negative result.
        TimeSpan ts = new TimeSpan(DateTime2.Ticks - DateTime1.Ticks);
        switch (sType.ToLower())
        {
            // A year is taken as 365 days and a month as a twelfth of that. For example, 73 days
            // gives 0.2 years and 2.4 months. An unrecognised type leaves the result at 0.
            case "year": Result = Convert.ToDouble(ts.TotalDays / 365); break;
            case "month": Result = Convert.ToDouble((ts.TotalDays / 365) * 12); break;
            case "day": Result = Convert.ToDouble(ts.TotalDays); break;
            case "hour": Result = Convert.ToDouble(ts.TotalHours); break;
            case "minute": Result = Convert.ToDouble(ts.TotalMinutes); break;
            case "second": Result = Convert.ToDouble(ts.TotalSeconds); break;
        }
        return Result;
    }
    #endregion

    #region WriteFile 写文件
    /// <summary>
    /// 写文件
    /// </summary>
    /// <param name="sFileName">文件名</param>
    /// <param name="sFileContent">文件内容</param>
    public void WriteFile(String sFileName, String sFileContent)
    {
        // An existing file is overwritten, not appended to, because the writer below opens it with
        // append off. A missing directory throws, and nothing here catches it.
        if (!System.IO.File.Exists(sFileName))
        {
            System.IO.File.Create(sFileName).Close();
        }
        System.IO.StreamWriter objStreamWrite = new System.IO.StreamWriter(sFileName);
        objStreamWrite.Write(sFileContent);
        objStreamWrite.Close();
    }
    #endregion    

    #region SaveLog

    /// <summary>
    /// Save Log
    /// </summary>
    /// <param name="sLog">Log content</param>
    public bool SaveLog(String sLog)
    {
        // The last path segment names the logged object. For example, "/admin/user.aspx" gives
        // "user.aspx". These three values are computed outside the try block, so an exception
        // thrown here reaches the caller instead of becoming false.
        string[] arr = System.Web.HttpContext.Current.Request.ServerVariables["URL"].ToString().Split('/');
        String strDate = System.DateTime.Now.ToString();
        String strIp = GetIP();
        try
        {
            // Logging from a request whose session has no "UserName_Back" returns false.
            String strOperator = System.Web.HttpContext.Current.Session["UserName_Back"].ToString();
            OpenConn();
            SqlCommand objCmd = new SqlCommand("Insert Into Sys_Log (L_Operator,L_Object,L_Content,L_Date,L_Ip) Values(@Operator,@Object,@Content,@Date,@Ip)", Conn);
            objCmd.Parameters.AddWithValue("@Operator", strOperator);
            objCmd.Parameters.AddWithValue("@Object", arr[arr.Length - 1]);
            // A null log text becomes a database NULL. A plain null parameter value would be left
            // unsent and make the insert fail.
            objCmd.Parameters.AddWithValue("@Content", (object)sLog ?? DBNull.Value);
            // The date is stored as the culture-formatted string from DateTime.Now.ToString(), not
            // as a DateTime value.
            objCmd.Parameters.AddWithValue("@Date", strDate);
            objCmd.Parameters.AddWithValue("@Ip", (object)strIp ?? DBNull.Value);
            objCmd.ExecuteNonQuery();
            objCmd.Dispose();
            return true;
        }
        catch
        {
            return false;
        }
        finally
        {
            CloseConn();
        }
    }
    #endregion    

    /// <summary>
    /// Builds one TableRow holding a previous link, a block of up to ten page numbers with
    /// ellipses, and a next link, and adds it to sTable. It returns a PagedDataSource set to the
    /// page named by the "page" query value, which the caller binds to a list control so that only
    /// that page's rows show. Passing s as 0 drops the existing query string from the links.
    /// </summary>
    public static PagedDataSource PageBar(System.Data.DataSet ds, String dsName, Table sTable, int pagesize, int s)
    {
        //page begin
        System.Web.HttpRequest request = System.Web.HttpContext.Current.Request;

        string[] ServerNamePath;
        string Servervariables = ""; //提交地址
        // This is the whole absolute URI, including scheme, host and query. Both counting loops
        // and every split below work on that full string.
        string QueryStringName = request.Url.AbsoluteUri.ToString();
        int QueryStringNameTemp = 0;
        int QueryStringFlagTemp = 0;
        // Counts '&' in the full URL; the switch below keeps every '&'-separated piece but the last
        // so earlier query values survive while the old "page=" value, expected last, is dropped.
        for (int j = 0; j < QueryStringName.Length; j++)
        {
            if (QueryStringName[j] == '&')
            {
                QueryStringNameTemp++;
            }
        }

        for (int j = 0; j < QueryStringName.Length; j++)
        {
            if (QueryStringName[j] == '?')
            {
                QueryStringFlagTemp++;
            }
        }

        switch (QueryStringNameTemp)
        {
            case 0:
                // With no '&' the whole URL is kept, e.g. "list.aspx?id=3" gives "list.aspx?id=3&"
                // and links become "list.aspx?id=3&page=2"; "list.aspx" gives "list.aspx?", and an
                // old page value that is the only query value is dropped.
                if (QueryStringFlagTemp == 0)
                {
                    Servervariables = QueryStringName + "?";
                }
                else if (request.QueryString["page"] != null)
                {
                    Servervariables = QueryStringName.Split('?')[0] + "?";
                }
                else
                {
                    Servervariables = QueryStringName + "&";
                }
                break;

            case 1:
                // With one '&', "list.aspx?id=3&page=2" keeps "list.aspx?id=3&", and the new page
                // number is appended after it.
                ServerNamePath = QueryStringName.Split('&');
                Servervariables = ServerNamePath[0] + "&";
                break;

            case 2:
                ServerNamePath = QueryStringName.Split('&');
                Servervariables = ServerNamePath[0] + "&" + ServerNamePath[1] + "&";
                break;

            case 3:
                ServerNamePath = QueryStringName.Split('&');
                Servervariables = ServerNamePath[0] + "&" + ServerNamePath[1] + "&" + ServerNamePath[2] + "&";
                break;

            default:
                // With four or more '&', cutting just after the last '&' keeps everything except
                // the final piece, which matches what the cases above do by hand.
                Servervariables = QueryStringName.Substring(0, QueryStringName.LastIndexOf('&') + 1);
                break;
        }

        // With s at 0, every existing query value is discarded and only the path plus "?" is kept.
        // For example, "list.aspx?id=3&page=2" yields links like "list.aspx?page=4".
        if (s == 0)
        {
            if (QueryStringFlagTemp == 0)
            {
                Servervariables = QueryStringName + "?";
            }
            else
            {
                ServerNamePath = QueryStringName.Split('?');
                Servervariables = ServerNamePath[0] + "?";
            }
        }

        int cp;
        // A missing or non-numeric page value, such as two joined values, counts as page 1.
        if (request.QueryString["page"] == null || !int.TryParse(request.QueryString["page"], out cp))
        {
            cp = 1;
        }


        //创建分页对象
        PagedDataSource pds = new PagedDataSource();
        // The table must exist under dsName. DataSet.Tables returns null for an unknown name, and
        // using that null result throws.
        pds.DataSource = ds.Tables[dsName].DefaultView;
        pds.AllowPaging = true;
        pds.PageSize = pagesize;
        // Values below 1 become page 1 and values past the last page become the last page.
        if (cp < 1)
        {
            cp = 1;
        }
        // Clamping to the last page happens only when a page value was sent. Without one, cp stays
        // at 1.
        if (request.QueryString["page"] != null && cp > pds.PageCount)
        {
            cp = pds.PageCount;
        }
        // PagedDataSource counts pages from zero, while cp and the links count from one.
        pds.CurrentPageIndex = cp - 1;

        TableRow tr1 = new TableRow();     //创建行对象
        TableCell td1;
        HyperLink h1;

        //创建上一页连接
        h1 = new HyperLink();
        h1.Text = "上一页";
        // On page 1 this link still points to page=0 but is disabled. If that URL is followed
        // anyway, the parse step turns 0 back into page 1.
        h1.NavigateUrl = Servervariables + "page=" + (cp - 1).ToString();
        if (cp <= 1)
        {
            h1.Enabled = false;
            h1.CssClass = "disabled_tnt_pagination";
        }
        td1 = new TableCell();
        td1.Controls.Add(h1);
        tr1.Controls.Add(td1);

        //页码列表,分页样式处理
        if (cp <= 10)
        {
            // Inside each block, the current page is shown as a HyperLink with no URL and the
            // "active_tnt_link" class, and every other number links to its page. For the first
            // block, more than ten pages adds a trailing ellipsis, while ten or fewer pages lists
            // them all.
            if (pds.PageCount > 10)
            {
                for (int i = 1; i <= 10; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }

                td1 = new TableCell();
                h1 = new HyperLink();
                // The ellipsis cells are HyperLinks with no NavigateUrl, so they show as plain
                // text and cannot be clicked.
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);
            }
            else
            {
                for (int i = 1; i <= pds.PageCount; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }
            }
        }
        // The second block starts with an ellipsis that stands for pages 1 to 10. With 20 or more
        // pages it shows 11 to 20 and a trailing ellipsis. Otherwise it shows 11 up to the last
        // page with no trailing ellipsis.
        if (cp > 10 && cp <= 20)
        {
            if (pds.PageCount >= 20)
            {
                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);

                for (int i = 11; i <= 20; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }

                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);
            }
            else
            {
                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);

                for (int i = 11; i <= pds.PageCount; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }
            }
        }

        // Same layout for pages 21 to 30. The trailing ellipsis appears only when there are at
        // least 30 pages.
        if (cp > 20 && cp <= 30)
        {
            if (pds.PageCount >= 30)
            {
                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);

                for (int i = 21; i <= 30; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }

                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);
            }
            else
            {
                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);

                for (int i = 21; i <= pds.PageCount; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }
            }
        }

        // Same layout for pages 31 to 40. For a current page above 40, none of the blocks match,
        // and the row holds only the previous and next links.
        if (cp > 30 && cp <= 40)
        {
            if (pds.PageCount >= 40)
            {
                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);

                for (int i = 31; i <= 40; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }

                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);
            }
            else
            {
                td1 = new TableCell();
                h1 = new HyperLink();
                h1.Text = "…";
                td1.Controls.Add(h1);
                tr1.Controls.Add(td1);

                for (int i = 31; i <= pds.PageCount; i++)
                {
                    if (cp != i)
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.NavigateUrl = Servervariables + "page=" + i;
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                    else
                    {
                        td1 = new TableCell();
                        h1 = new HyperLink();
                        h1.Text = Convert.ToString(i);
                        h1.CssClass = "active_tnt_link";
                        td1.Controls.Add(h1);
                        tr1.Controls.Add(td1);
                    }
                }
            }

        }

        //创建下一页连接
        h1 = new HyperLink();
        h1.Text = "下一页";

        // On the last page, or past it, the next link is disabled and styled as disabled, though
        // it may still carry a URL.
        if (cp >= pds.PageCount)
        {
            h1.Enabled = false;
            h1.CssClass = "disabled_tnt_pagination";
        }

        // When there are no pages at all, the next link gets no URL and is disabled.
        if (pds.PageCount != 0)
        {
            if (cp > 0)
            {
                // The next link points to cp + 1. For example, on page 3 of 5 it links to page=4.
                h1.NavigateUrl = Servervariables + "page=" + (cp + 1);
            }
            else
            {
                h1.NavigateUrl = Servervariables + "page=" + (cp + 2);
            }
        }
        else
        {
            h1.Enabled = false;
            h1.CssClass = "disabled_tnt_pagination";
        }
        td1 = new TableCell();
        td1.Controls.Add(h1);
        tr1.Controls.Add(td1);

        // The row is appended, not replaced, so calling PageBar twice with the same table gives
        // two pager rows.
        sTable.Controls.Add(tr1);

        return pds;

    }

}
