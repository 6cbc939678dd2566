/*
 * Static helpers for ASP.NET Web Forms pages. They run SQL text against the connection from
 * CDatabase.wtoconn and bind the results to DropDownList and GridView controls. They read details
 * of the current request: client address, referrer, URL, language, and the operating system parsed
 * from the user agent. They also keep visit counters per day, month, year and hour in four tables.
 * No member keeps state between calls; each database helper opens its own connection, and the
 * counter methods check through one connection and write through Exec on another. ps and psgb take
 * an already filled DataSet, read the "page" query parameter, append a row of Previous, numbered
 * and Next links to a Table, and return a PagedDataSource for the caller to bind.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Data;
using System.Data.SqlClient;


/// <summary>
/// Admin 的摘要说明
/// </summary>
public class Doadmin
{
    /// <summary>
    /// Nothing to initialise: every other member is static and takes what it needs from its
    /// arguments or from HttpContext.Current.
    /// </summary>
    public Doadmin()
    {
    }
    /// <summary>
    /// 初始化dropdownlist
    /// </summary>
    /// <param name="dl"></param>
    /// <param name="sqlstr"></param>
    /// <param name="dt"></param>
    /// <param name="dv"></param>
    public static void ddldatabind(System.Web.UI.WebControls.DropDownList dl,string sqlstr,string dt,string dv)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        // The adapter is handed an already open connection, so Fill leaves it open; the using
        // declaration still disposes it when the method exits, including when Fill or DataBind
        // throws.
        conn.Open(); //打开数据库	
        SqlDataAdapter da = new SqlDataAdapter(sqlstr, conn);
        DataSet ds = new DataSet();
        // sqlstr runs exactly as given, and its result lands in a table named "cu", the same name
        // ps looks up. dt and dv must name columns in that result, or DataBind throws.
        da.Fill(ds, "cu");//填充数据 ds

        // DataMember is left empty, so the list reads the DataSet's first table, which is the "cu"
        // table filled above.
        dl.DataSource = ds;
        // dt is the column shown as each item's text and dv the column stored as its value. For a
        // query returning columns name and id, passing "name" and "id" gives items whose Text is
        // name and whose Value is id.
        dl.DataTextField = dt;
        dl.DataValueField = dv;
        // DataBind rebuilds the item list from the data unless the control has
        // AppendDataBoundItems set, in which case the new items follow the existing ones.
        dl.DataBind();
        conn.Close();

    }
    /// <summary>
    /// 初始化dropdownlist
    /// </summary>
    /// <param name="dl"></param>
    /// <param name="tb"></param>
    /// <param name="dt"></param>
    /// <param name="dv"></param>
    public static void ddldatabind2(System.Web.UI.WebControls.DropDownList dl, DataTable tb, string dt, string dv)
    {
        // A DataTable can belong to only one DataSet, so Tables.Add throws ArgumentException when
        // tb already sits in another DataSet, for example a table taken straight from a filled
        // one.
        DataSet ds = new DataSet();
        ds.Tables.Add(tb);

        // With DataMember empty the list binds to the first table of ds, which is tb, so dt and dv
        // must be column names of tb.
        dl.DataSource = ds;
        dl.DataTextField = dt;
        dl.DataValueField = dv;
        dl.DataBind();


    }
    /// <summary>
    /// 绑定gridview
    /// </summary>
    /// <param name="gv"></param>
    /// <param name="sqlstr"></param>
    public static void gvdatabind(System.Web.UI.WebControls.GridView gv, string sqlstr)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        conn.Open(); //打开数据库

        // The columns that sqlstr returns are what the grid binds to: they become its columns when
        // it generates them automatically, or they feed the fields it declares.
        SqlDataAdapter da = new SqlDataAdapter(sqlstr, conn);
        DataSet ds = new DataSet();
        da.Fill(ds, "cu");//填充数据ds

        gv.DataSource = ds;
        gv.DataBind();     //绑定网格视图
        // The grid builds its rows during DataBind, so clearing the DataSet afterwards only
        // empties this local copy; the rows already created for this request stay.
        ds.Clear();
        conn.Close();
    }
    /// <summary>
    /// 执行sql语句
    /// </summary>
    /// <param name="sqlstr"></param>
    public static bool Exec(string sqlstr)
    {
        // Any exception from opening the connection or running the statement ends in the catch and
        // is reported only as false, so callers learn that it failed but not why.
        try
        {
            using SqlConnection conn = CDatabase.wtoconn();
            conn.Open(); //打开数据库
            SqlCommand Cmd = new SqlCommand();
            Cmd.CommandText = sqlstr;
            Cmd.Connection = conn;
            // The affected-row count is discarded: true means the statement ran without throwing,
            // even if it changed no rows.
            Cmd.ExecuteNonQuery();
            conn.Close();
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }

    }
    /// <summary>
    /// 执行sql语句
    /// </summary>
    /// <param name="sqlstr"></param>
    public static void Execsql(string sqlstr)
    {
        using SqlConnection conn = CDatabase.wtoconn();
        // Unlike Exec, nothing is caught here: an exception from Open or ExecuteNonQuery goes to
        // the caller, and the using declaration still disposes the connection.
        conn.Open(); //打开数据库

        SqlCommand Cmd = new SqlCommand();
        Cmd.CommandText = sqlstr;
        Cmd.Connection = conn;
        Cmd.ExecuteNonQuery();
        conn.Close();
    }

    /// <summary>
    /// 删除图片文件
    /// </summary>
    /// <param name="path">绝对路径</param>
    public static bool FilePicDelete(string path)
    {
        // The result is true only when a file existed at path and Delete returned. A missing file
        // gives false, while an exception from Delete, such as a denied or locked file, propagates
        // instead of producing false.
        bool a = false;
        // A relative path would be resolved against the process's current directory rather than
        // the web root.
        System.IO.FileInfo file = new System.IO.FileInfo(path);
        if (file.Exists)
        {
            file.Delete();
            a = true;
        }
        return a;
    }
    /// <summary>
    /// 获得访问者的真实ip
    /// </summary>
    /// <returns></returns>
    public static string GetRealIP()
    {
        string ip;
        try
        {
            // HttpContext.Current is null outside a request, so a call from a background thread
            // throws there, and the catch below passes that exception on.
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;

            // X-Forwarded-For is used only when a Via header is also present; with just one of the
            // two headers, the address of the direct peer from UserHostAddress is returned.
            if (Request.ServerVariables["HTTP_VIA"] != null && Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
            {
                // The header can list several hops separated by commas. Only the first entry is
                // kept, with surrounding spaces trimmed, and a value without a comma is returned
                // whole.
                ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString().Split(',')[0].Trim();
            }
            else
            {
                ip = Request.UserHostAddress;

            }
            return ip;

        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
    /// <summary>
    /// 获取访问的前一页url
    /// </summary>
    /// <returns></returns>
    public static string GetPreUrl()
    {
        string QianYiyeYuiURL;
        try
        {
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
            // When the browser sends no Referer, the fallback is the client's address rather than
            // a URL, so callers can receive either form of string.
            if (Request.ServerVariables["HTTP_REFERER"] != null)
            {
                QianYiyeYuiURL = Request.ServerVariables["HTTP_REFERER"];

            }
            else
            {
                QianYiyeYuiURL = Request.UserHostAddress;

            }
            return QianYiyeYuiURL;



        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
    /// <summary>
    /// 获取当前url
    /// </summary>
    /// <returns></returns>
    public static string GetUrl()
    {
        string DangaQianUrl;
        System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
        // The scheme is always written as http, whatever the request used. Server_NAME supplies
        // the host name without a port, and URL supplies the path.
        DangaQianUrl = "http://" + Request.ServerVariables["Server_NAME"].ToString() + Request.ServerVariables["URL"].ToString();
        return DangaQianUrl;
    }
    /// <summary>
    /// 获取分辩率
    /// </summary>
    /// <returns></returns>
    public static string GetScreen()
    {
        string FaRa;
        System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
        // The value is width, an asterisk, then height, for example 1920*1080, read from
        // System.Windows.Forms.Screen.PrimaryScreen.
        FaRa = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString() + "*" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height.ToString();
        return FaRa;
    }
    /// <summary>
    /// 获取操作系统
    /// </summary>
    /// <returns></returns>
    public static string GetOS()
    {
        try
        {


            // This default text is returned when none of the patterns below matches.
            string QiTa = "其他";
            System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
            // A request without a User-Agent makes UserAgent null, so ToString throws and the
            // catch returns the default text.
            string UserAgent = Request.UserAgent.ToString();
            // Order matters: Contains("NT 5") also matches NT 5.1 and NT 5.2, and Contains("NT 4")
            // matches NT 4.9, so the longer versions are tested first. These NT checks are
            // case-sensitive, while the mac, unix and linux checks lower-case the agent first.
            if (UserAgent.Contains("NT 5.2"))
            {
                QiTa = "Windows 2003";
            }
            else if (UserAgent.Contains("NT 5.1"))
            {
                QiTa = "Windows XP";
            }
            else if (UserAgent.Contains("NT 5"))
            {
                QiTa = "Windows 2000";
            }
            else if (UserAgent.Contains("NT 4.9"))
            {
                QiTa = "Windows ME";
            }
            else if (UserAgent.Contains("NT 4"))
            {
                QiTa = "Windows NT4";
            }
            else if (UserAgent.Contains("Windows 98"))
            {
                QiTa = "Windows 98";
            }
            else if (UserAgent.Contains("Windows 95"))
            {
                QiTa = "Windows 95";
            }
            else if (UserAgent.ToLower().Contains("mac"))
            {
                QiTa = "Mac";
            }
            else if (UserAgent.ToLower().Contains("unix"))
            {
                QiTa = "UNIX";
            }
            else if (UserAgent.ToLower().Contains("linux"))
            {
                QiTa = "Linux";
            }
            else if (UserAgent.Contains("SunOS"))
            {
                QiTa = "SunOS";
            }



            return QiTa;
        }
        catch (System.Exception e)
        {
            return "其他";
        }
    }
    /// <summary>
    /// 获取语言
    /// </summary>
    /// <returns></returns>
    public static string GetLAN()
    {
        System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;
        string YuYan;
        // UserLanguages is null when no Accept-Language header was sent, which gives an empty
        // string. Otherwise the first entry is returned exactly as the browser listed it.
        YuYan = Request.UserLanguages == null ? string.Empty : Request.UserLanguages[0];
        return YuYan;

    }
    /// <summary>
    /// 获取省市
    /// </summary>
    /// <returns></returns>
    public static string GetArear()
    {
        try
        {
            string address;
            using SqlConnection conn = new SqlConnection("server=ipdb.example;database=ip;user id=ipuser;pwd=PASSWORD_PLACEHOLDER;");
            conn.Open();
            // 每段补足三位再连接，如 1.2.3.40 为 001002003040，数值大小与地址顺序一致
            long ipr = Convert.ToInt64(string.Concat(Array.ConvertAll(GetRealIP().ToString().Split('.'), part => part.PadLeft(3, '0'))));
            // Both comparisons are strict, so an address equal to a range's IPS or IPE value is
            // not matched by that range. The two columns are cast to BIGINT, so they must hold
            // numbers in the same padded-digit form.
            SqlCommand comm = new SqlCommand(@"select address from IP where cast(IPS as BIGINT)<" + ipr + " and cast(IPE as BIGINT)>" + ipr + "", conn);
            // ExecuteScalar yields null when no range matches, and Convert.ToString turns that
            // into an empty string. Callers therefore get "" for an unknown address and "无法取得"
            // only when something throws.
            address = Convert.ToString(comm.ExecuteScalar());
            return address;
        }
        catch (Exception)
        {
            return "无法取得";
        }
    }
    /// <summary>
    /// 统计日期
    /// </summary>
    /// <param name="date"></param>
    public static void isdate(DateTime date)
    {
        // This connection is used only for the existence check. The insert or update runs through
        // Exec on a connection of its own, and Exec's false result on failure is not checked here.
        SqlConnection conn = CDatabase.wtoconn();
        conn.Open(); //打开数据库	
        DateTime time1;
        // Only the date part is kept, so every call during one day targets the same row. time1
        // enters the SQL through the current culture's DateTime formatting, so inserts and lookups
        // match only while that culture stays the same.
        time1 = date.Date;
        SqlCommand comm = new SqlCommand(@"select count(*) from MtjIP where adddate='" + time1 + "'", conn);
        // The first call for a day inserts the row with a count of 1, and each later call adds 1
        // to iptj.
        if (Convert.ToInt32(comm.ExecuteScalar()) > 0)
        {
            Exec(@"update MtjIP set iptj=iptj+1 where adddate='" + time1 + "'");
        }
        else
        {
            Exec(@"insert into MtjIP(adddate,iptj) values ('" + time1 + "',1)");
        }
        conn.Close();

    }

    /// <summary>
    /// 统计日期月份
    /// </summary>
    /// <param name="date"></param>
    public static void isMoth(DateTime date)
    {
        SqlConnection conn = CDatabase.wtoconn();
        conn.Open(); //打开数据库	
        // The month has no leading zero, so month 3 yields "…年3月份", not "…年03月份". That text is
        // both the stored key and the lookup key, so any other code that reads YtjIP must build it
        // the same way.
        string time1 = date.Year.ToString() + "年" + date.Month.ToString() + "月份";
        SqlCommand comm = new SqlCommand(@"select count(*) from YtjIP where adddate='" + time1 + "'", conn);
        // Same check-then-write sequence as isdate, against YtjIP and its ytj counter.
        if (Convert.ToInt32(comm.ExecuteScalar()) > 0)
        {
            Exec(@"update YtjIP set ytj=ytj+1 where adddate='" + time1 + "'");
        }
        else
        {
            Exec(@"insert into YtjIP(adddate,ytj) values ('" + time1 + "',1)");
        }
        conn.Close();
    }
    /// <summary>
    /// 统计日期年
    /// </summary>
    /// <param name="date"></param>
    public static void isYear(DateTime date)
    {
        SqlConnection conn = CDatabase.wtoconn();
        conn.Open(); //打开数据库	
        // Only the year is kept, so all calls within one calendar year update a single ZIP row
        // keyed by the year digits followed by 年.
        string time1 = date.Year.ToString() + "年";
        SqlCommand comm = new SqlCommand(@"select count(*) from ZIP where adddate='" + time1 + "'", conn);
        if (Convert.ToInt32(comm.ExecuteScalar()) > 0)
        {
            Exec(@"update ZIP set ipint=ipint+1 where adddate='" + time1 + "'");
        }
        else
        {
            Exec(@"insert into ZIP(adddate,ipint) values ('" + time1 + "',1)");
        }
        conn.Close();
    }
    /// <summary>
    /// 统计日期时
    /// </summary>
    /// <param name="date"></param>
    public static void ishorm(DateTime date)
    {
        SqlConnection conn = CDatabase.wtoconn();
        conn.Open(); //打开数据库	

        // time1 keys one row per hour. Hour is on the 24-hour clock without padding, so 9 a.m. and
        // 9 p.m. on one day give keys ending in 9时 and 21时.
        string time1 = date.Year.ToString() + "年" + date.Month.ToString() + "月" + date.Day.ToString() + "日" + date.Hour.ToString() + "时";
        // time2 leaves out the hour. It is written to adddate2 only when an hour's row is first
        // created, so all hourly rows of one day carry the same adddate2 text.
        string time2 = date.Year.ToString() + "年" + date.Month.ToString() + "月" + date.Day.ToString() + "日";
        SqlCommand comm = new SqlCommand(@"select count(*) from HtjIP where adddate='" + time1 + "'", conn);
        if (Convert.ToInt32(comm.ExecuteScalar()) > 0)
        {
            Exec(@"update HtjIP set iptj=iptj+1 where adddate='" + time1 + "'");
        }
        else
        {
            Exec(@"insert into HtjIP(adddate2,adddate,iptj) values ('" + time2 + "','" + time1 + "',1)");
        }
        conn.Close();
    }
    /// <summary>
    /// Builds the pager for a DataSet whose rows sit in a table named "cu". It derives a base URL
    /// from the current request, reads and clamps the page number, sets up the returned
    /// PagedDataSource, and appends one TableRow of links to Table1. Each call adds another row to
    /// Table1. Any nonzero s keeps the leading query parameters in the links, while s equal to 0
    /// keeps only the path.
    /// </summary>
    public static PagedDataSource ps(DataSet ds, System.Web.UI.WebControls.Table Table1, int pagesize, int s)
    {
        //根据数据集和分载控件
        //数据集赋给分载控件
        System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;

        string[] b;
        //当前页
        string url = "";
        string a1 = Request.Url.AbsoluteUri.ToString();
        // d counts every '&' in the full URL and e every '?'. The switch keeps the segments before
        // the last '&' and drops whatever follows it.
        int d = 0;
        int e = 0;
        for (int i = 0; i < a1.Length; i++)
        {

            if (a1[i] == '&')
            {
                d++;
            }
        }
        for (int i = 0; i < a1.Length; i++)
        {
            if (a1[i] == '?')
            {
                e++;
            }
        }
        // For a query ?id=5&page=2, d is 1 and url becomes ?id=5&, so page links read
        // ?id=5&page=N. With no '&', as in ?id=5, the whole URL is kept and '&' appended. With
        // more than three ampersands no case matches, url stays empty, and links hold only page=N.
        switch (d)
        {
            case 0:
                url = a1 + "&";
                break;
            case 1:
                b = a1.Split('&');
                url = b[0] + "&";
                break;
            case 2:
                b = a1.Split('&');
                url = b[0] + "&" + b[1] + "&";
                break;
            case 3:
                b = a1.Split('&');
                url = b[0] + "&" + b[1] + "&" + b[2] + "&";
                break;
        }
        // s equal to 0 overrides the switch: every query parameter is dropped and page becomes the
        // only one, so ?id=5&page=2 leads to links ?page=N. e only decides whether a '?' is
        // appended or the path is cut at the existing one.
        if (s == 0)
        {
            if (e == 0)
            {
                url = a1 + "?";
            }
            else
            {
                b = a1.Split('?');
                url = b[0] + "?";

            }
        }
        int j = 0;
        // A missing or non-numeric page value means page 1; TryParse leaves 0 in j when it fails,
        // so j is set again here.
        if (Request.QueryString["page"] == null || !int.TryParse(Request.QueryString["page"], out j))
            j = 1;

        //数据集赋给分载控件
        PagedDataSource objPage = new PagedDataSource();

        // The table name must be "cu", as filled by ddldatabind and gvdatabind; with no table of
        // that name, Tables["cu"] returns null and this line throws.
        objPage.DataSource = ds.Tables["cu"].DefaultView;
        objPage.AllowPaging = true;
        objPage.PageSize = pagesize;

        // Zero or negative page numbers are raised to 1.
        if (j < 1)
        {
            j = 1;
        }
        // A number past the end is lowered to the last page, so page=99 with 7 pages shows page 7.
        // When PageCount is 0, j ends at 0 here.
        if (Request.QueryString["page"] != null && j > objPage.PageCount)
        {
            j = objPage.PageCount;
        }
        // PagedDataSource counts pages from 0, while j counts from 1.
        objPage.CurrentPageIndex = (j - 1);



        System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
        System.Web.UI.WebControls.HyperLink link = new System.Web.UI.WebControls.HyperLink();
        link.Text = "Previous";//"上一页";
        // The link always points at page j-1. On the first page it is disabled and restyled rather
        // than removed, so the row keeps the same cells.
        link.NavigateUrl = url + "page=" + (j - 1);
        if (j <= 1)
        {
            link.Enabled = false;
            link.CssClass = "disabled_tnt_pagination";
        }
        System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
        cell.Controls.Add(link);
        row.Controls.Add(cell);


        // Page numbers appear in fixed blocks of ten: only the block holding j (1-10, 11-20, 21-30
        // or 31-40) is listed, with "…" cells where more pages lie before or after it. For j above
        // 40 none of the blocks runs, and the row holds only Previous and Next.
        if (j <= 10)
        {
            // With 25 pages and j = 4, links 1 to 10 appear followed by a trailing "…". With 6
            // pages, links 1 to 6 appear and no ellipsis.
            if (objPage.PageCount > 10)
            {
                for (int i = 1; i <= 10; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        // The current page gets the active style and no NavigateUrl, so it renders
                        // without an href and cannot be clicked.
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
                // The ellipsis is a HyperLink with no NavigateUrl, so it shows as plain text and
                // does not jump to page 11.
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                for (int i = 1; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);

                    }

                }

            }

        }

        if ((j > 10) && (j <= 20))
        {
            // A trailing "…" is added whenever there are 20 or more pages, and then all ten links
            // 11 to 20 appear; otherwise the links stop at PageCount. With 14 pages and j = 12,
            // the row reads Previous, …, 11, 12 (active), 13, 14, Next.
            if (objPage.PageCount >= 20)
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 11; i <= 20; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }

                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 11; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
            }

        }
        // Same layout for pages 21-30: with 35 pages and j = 27, the row shows …, then 21 to 30
        // with 27 active, then ….
        if ((j > 20) && (j <= 30))
        {
            if (objPage.PageCount >= 30)
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 21; i <= 30; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }

                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 21; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
            }

        }
        // Last block with numbered links, for pages 31-40. With 33 pages and j = 32, the row shows
        // … followed by 31, 32 (active) and 33.
        if ((j > 30) && (j <= 40))
        {
            if (objPage.PageCount >= 40)
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 31; i <= 40; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }

                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 31; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
            }

        }

        link = new System.Web.UI.WebControls.HyperLink();
        link.Text = "Next";//"下一页";
        // Next is disabled on the last page, but below it still receives a page=j+1 address
        // whenever PageCount is not 0.
        if (j >= objPage.PageCount)
        {
            link.Enabled = false;
            link.CssClass = "disabled_tnt_pagination";

        }
        if (objPage.PageCount != 0)//解决总页数为0的时候页面发生错误
        {
            if (j > 0)//判断是否是第零页
            {
                // On page 3 of 7 this gives url + "page=4".
                link.NavigateUrl = url + "page=" + (j + 1);
            }
            else
            {
                link.NavigateUrl = url + "page=" + (j + 2);
            }
        }
        else
        {
            // With no pages at all, the link is disabled and left without an address.
            link.Enabled = false;
            link.CssClass = "disabled_tnt_pagination";
        }
        cell = new System.Web.UI.WebControls.TableCell();
        cell.Controls.Add(link);
        row.Controls.Add(cell);
        // The row is added after any rows Table1 already holds, so a table that keeps its rows
        // across calls gains one pager row per call.
        Table1.Controls.Add(row);

        // The caller binds its data control to this object; CurrentPageIndex already matches the
        // clamped page shown as active in the row.
        return objPage;
    }
    /// <summary>
    /// Same pager as ps, with three differences: it pages the DataSet's first table whatever its
    /// name, keeps up to five leading '&amp;'-separated segments instead of three, and labels the
    /// end links 上一页 and 下一页.
    /// </summary>
    public static PagedDataSource psgb(DataSet ds, System.Web.UI.WebControls.Table Table1, int pagesize, int s)
    {
        //根据数据集和分载控件
        //数据集赋给分载控件
        System.Web.HttpRequest Request = System.Web.HttpContext.Current.Request;

        string[] b;
        //当前页
        string url = "";
        string a1 = Request.Url.AbsoluteUri.ToString();
        int d = 0;
        int e = 0;
        for (int i = 0; i < a1.Length; i++)
        {

            if (a1[i] == '&')
            {
                d++;
            }
        }
        for (int i = 0; i < a1.Length; i++)
        {
            if (a1[i] == '?')
            {
                e++;
            }
        }
        // For ?a=1&b=2&c=3&d=4&page=5, d is 4 and url becomes ?a=1&b=2&c=3&d=4&, so the links
        // carry the four leading parameters plus page=N. Six or more ampersands match no case, and
        // url stays empty.
        switch (d)
        {
            case 0:
                url = a1 + "&";
                break;
            case 1:
                b = a1.Split('&');
                url = b[0] + "&";
                break;
            case 2:
                b = a1.Split('&');
                url = b[0] + "&" + b[1] + "&";
                break;
            case 3:
                b = a1.Split('&');
                url = b[0] + "&" + b[1] + "&" + b[2] + "&";
                break;
            case 4:
                b = a1.Split('&');
                url = b[0] + "&" + b[1] + "&" + b[2] + "&" + b[3] + "&";
                break;
            case 5:
                b = a1.Split('&');
                url = b[0] + "&" + b[1] + "&" + b[2] + "&" + b[3] + "&" + b[4] + "&";
                break;
        }
        // As in ps, s equal to 0 discards every parameter and links read ?page=N.
        if (s == 0)
        {
            if (e == 0)
            {
                url = a1 + "?";
            }
            else
            {
                b = a1.Split('?');
                url = b[0] + "?";

            }
        }
        int j = 0;
        if (Request.QueryString["page"] == null || !int.TryParse(Request.QueryString["page"], out j))
            j = 1;

        //数据集赋给分载控件
        PagedDataSource objPage = new PagedDataSource();

        // Tables[0] throws IndexOutOfRangeException when the DataSet holds no table, so the caller
        // must pass a filled DataSet.
        objPage.DataSource = ds.Tables[0].DefaultView;
        objPage.AllowPaging = true;
        objPage.PageSize = pagesize;

        if (j < 1)
        {
            j = 1;
        }
        // Clamping works as in ps: page=50 with 12 pages becomes 12, and j is 0 only when
        // PageCount is 0.
        if (Request.QueryString["page"] != null && j > objPage.PageCount)
        {
            j = objPage.PageCount;
        }
        objPage.CurrentPageIndex = (j - 1);



        System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
        System.Web.UI.WebControls.HyperLink link = new System.Web.UI.WebControls.HyperLink();
        link.Text = "上一页";
        // Enabled or not, this link points at page j-1, so on page 1 its address would be page=0
        // if it were followed.
        link.NavigateUrl = url + "page=" + (j - 1);
        if (j <= 1)
        {
            link.Enabled = false;
            link.CssClass = "disabled_tnt_pagination";
        }
        System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
        cell.Controls.Add(link);
        row.Controls.Add(cell);


        // Same blocks of ten as in ps. With 8 pages and j = 8, the row lists 1 to 7 as links, then
        // 8 as the active cell.
        if (j <= 10)
        {
            if (objPage.PageCount > 10)
            {
                for (int i = 1; i <= 10; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                for (int i = 1; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);

                    }

                }

            }

        }

        // With 45 pages and j = 15, the row reads …, 11 to 20 with 15 active, then …; pages 21 to
        // 45 are reached only through Next.
        if ((j > 10) && (j <= 20))
        {
            if (objPage.PageCount >= 20)
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 11; i <= 20; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }

                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 11; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
            }

        }
        if ((j > 20) && (j <= 30))
        {
            if (objPage.PageCount >= 30)
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 21; i <= 30; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }

                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 21; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
            }

        }
        if ((j > 30) && (j <= 40))
        {
            if (objPage.PageCount >= 40)
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 31; i <= 40; i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                       link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }

                }
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
            }
            else
            {
                cell = new System.Web.UI.WebControls.TableCell();
                link = new System.Web.UI.WebControls.HyperLink();
                link.Text = "…";
                cell.Controls.Add(link);
                row.Controls.Add(cell);
                for (int i = 31; i <= (objPage.PageCount); i++)
                {
                    if (j != i)
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.NavigateUrl = url + "page=" + (i);
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                    else
                    {
                        cell = new System.Web.UI.WebControls.TableCell();
                        link = new System.Web.UI.WebControls.HyperLink();
                        link.Text = Convert.ToString(i);
                        link.CssClass = "active_tnt_link";
                        cell.Controls.Add(link);
                        row.Controls.Add(cell);
                    }
                }
            }

        }

        link = new System.Web.UI.WebControls.HyperLink();
        link.Text = "下一页";
        // A disabled Next still carries page=j+1 below, so on the last page of 12 its address
        // names page 13, which the clamp above would turn back into 12.
        if (j >= objPage.PageCount)
        {
            link.Enabled = false;
            link.CssClass = "disabled_tnt_pagination";

        }
        if (objPage.PageCount != 0)//解决总页数为0的时候页面发生错误
        {
            if (j > 0)//判断是否是第零页
            {
                link.NavigateUrl = url + "page=" + (j + 1);
            }
            else
            {
                link.NavigateUrl = url + "page=" + (j + 2);
            }
        }
        else
        {
            link.Enabled = false;
            link.CssClass = "disabled_tnt_pagination";
        }
        cell = new System.Web.UI.WebControls.TableCell();
        cell.Controls.Add(link);
        row.Controls.Add(cell);
        // The finished row goes after Table1's existing rows, exactly as in ps.
        Table1.Controls.Add(row);

        return objPage;
    }
}
