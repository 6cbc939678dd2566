/*
 * Logs every page load that hosts this control as one visit row in Stat_Details and keeps the
 * visitor's serial number in a short-lived cookie. It then counts visits from that table for the
 * last 15 minutes, today, yesterday and all time, and refreshes one Stat_Analysis row per calendar
 * day. Finally, depending on Type, it puts a script snippet that writes one of several counter
 * texts or a Flash counter into OutStr. Everything runs in Page_Load, which OnInit attaches.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using obnoro;
namespace elvidex.web
{
    /// <summary>
    /// 统计模块控件
    /// </summary>
    public class Stat : System.Web.UI.UserControl
    {
        #region 公共属性
        /// <summary>
        /// Backing field for Type; Page_Load reads it last to pick the output format.
        /// </summary>
        private string type;
        /// <summary>
        /// 统计模块类型
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// 输出统计信息
        /// </summary>
        public string OutStr;
        #endregion
        #region 数据连接变量
        /// <summary>
        /// A single connection object per control instance, used by every insert, update and count
        /// in Page_Load.
        /// </summary>
        private obnoro.Connection Conn = new obnoro.Connection();
        #endregion

        #region 初始化窗体
        /// <summary>
        /// 对象初始化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // InitializeComponent runs before the base call, so Page_Load is already attached when
            // the Load event fires.
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        #region 执行统计
        /// <summary>
        /// 转义 SQL 字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value stays inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil; null stays null, which concatenates as an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 页面加载时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Makes the response expire at once, so each load reaches the server again and is
            // counted.
            Response.Expires = 0;

            //查看COOKIE是否存在
            bool HasSerialNumber = false;

            //创建COOKIE序列号
            string VSerialNumber = soldatia.Text.GetDateTime("short") + soldatia.Text.RandomNumber(3);

            // A cookie only counts as present if it carries an SN subkey; otherwise a new one is
            // issued.
            HttpCookie CookieSN = Request.Cookies["XL_SN"];
            if (CookieSN != null && CookieSN.Values["SN"] != null)
                HasSerialNumber = true;
            if (!HasSerialNumber)
            {
                HttpCookie XL_SN = new HttpCookie("XL_SN");
                // 0.01 days is 864 seconds (14.4 minutes); once it lapses, the next load gets a
                // fresh serial number and counts as a new unique visitor.
                XL_SN.Expires = DateTime.Now.AddDays(0.01);
                XL_SN.Values.Add("SN", VSerialNumber);
                Response.AppendCookie(XL_SN);
                // Also placing the new cookie in the request collection lets the insert below read
                // SN from Request.Cookies even on a first visit, when the browser has sent no
                // cookie yet.
                Request.Cookies.Set(XL_SN);
            }

            //统计访客资料
            string VUserIP = soldatia.Fetch.UserIP;
            string IpLocation = soldatia.Fetch.IpLocation;
            // An empty referrer is stored as the label for direct entry rather than as blank text.
            string VUrlReferrer = ((soldatia.Fetch.UrlReferrer == string.Empty) ? "直接输入" : soldatia.Fetch.UrlReferrer);
            string VUrl = soldatia.Fetch.Url;
            string VUserOS = soldatia.Fetch.UserOS;
            string VUserBrowser = soldatia.Fetch.UserBrowser;
            string VUserLanguage = soldatia.Fetch.UserLanguage;
            string VUserResolution = soldatia.Fetch.UserResolution;
            string VNowTime = System.DateTime.Now.ToString();

            // The row's serial number always comes from the request cookie, which the block above
            // guarantees exists. Each text value passes through SqlText before it is concatenated.
            Conn.ExecSql("Insert Into Stat_Details(S_SerialNumber,S_IP,S_Area,S_SourceUrl,S_VisitUrl,S_OS,S_Browser,S_Language,S_Resolution,S_VisitDate) Values('" + SqlText(Request.Cookies["XL_SN"].Values["SN"]) + "','" + SqlText(VUserIP) + "','" + SqlText(IpLocation) + "','" + SqlText(VUrlReferrer) + "','" + SqlText(VUrl) + "','" + SqlText(VUserOS) + "','" + SqlText(VUserBrowser) + "','" + SqlText(VUserLanguage) + "','" + SqlText(VUserResolution) + "','" + VNowTime + "')");

            /* 当前在线数：15分钟内有访问系统的访客数 */
            int RealTimeVisit = Conn.GetiScalar("Select Count(Distinct S_IP) As Counts From Stat_Details Where S_VisitDate >= '" + System.DateTime.Now.AddMinutes(-15) + "'");

            /* 今日ＰＶ */
            int TodayTotalVisit = Conn.GetiScalar("Select Count(*) As Counts From Stat_Details Where Datediff(day, S_VisitDate, Getdate()) = 0");
            /* 昨日ＰＶ */
            int YestTotalVisit = Conn.GetiScalar("Select Count(*) As Counts From Stat_Details Where Datediff(day, S_VisitDate, Getdate()) = 1");
            /* 历史ＰＶ */
            int HisTotalVisit = Conn.GetiScalar("Select Count(*) As Counts From Stat_Details");

            /* 今日ＩＰ */
            int TodayDistiIpVisit = Conn.GetiScalar("Select Count(Distinct S_IP) As Counts From Stat_Details Where Datediff(day, S_VisitDate, Getdate()) = 0");
            /* 昨日ＩＰ */
            int YestDistiIpVisit = Conn.GetiScalar("Select Count(Distinct S_IP) As Counts From Stat_Details Where Datediff(day, S_VisitDate, Getdate()) = 1");
            /* 历史ＩＰ */
            int HisDistiIpVisit = Conn.GetiScalar("Select Count(Distinct S_IP) As Counts From Stat_Details");

            /* 今日ＵＶ */
            int TodayDistiUvVisit = Conn.GetsRows("Select Count(Distinct S_SerialNumber) As Counts From Stat_Details Where Datediff(day, S_VisitDate, Getdate()) = 0 Group By S_IP Having S_IP = S_IP");
            /* 昨日ＵＶ */
            int YestDistiUvVisit = Conn.GetsRows("Select Count(Distinct S_SerialNumber) As Counts From Stat_Details Where Datediff(day, S_VisitDate, Getdate()) = 1 Group By S_IP Having S_IP = S_IP");
            /* 历史ＵＶ */
            int HisDistiUvVisit = Conn.GetsRows("Select Count(Distinct S_SerialNumber) As Counts From Stat_Details Group By S_IP Having S_IP = S_IP");

            /* 多IP */
            int MoreIpsVisit = Conn.GetiRows("Select Count(Distinct S_VisitUrl) As Counts From Stat_Details Group By S_IP,S_SerialNumber Having S_IP = S_IP And S_SerialNumber = S_SerialNumber And Count(S_VisitUrl) > 1");

            // The server's current day, month and year, compared below with the date of the newest
            // Stat_Analysis row.
            int AnaDay = System.DateTime.Now.Day;
            int AnaMonth = System.DateTime.Now.Month;
            int AnaYear = System.DateTime.Now.Year;
            // An empty table only occurs on the first run; today's totals start the table.
            if (Conn.GetiScalar("Select Count(*) As Counts From Stat_Analysis") == 0)
            {
                Conn.ExecSql("Insert Into Stat_Analysis(S_PV,S_UV,S_IP,S_Date) Values(" + TodayTotalVisit + "," + TodayDistiUvVisit + "," + TodayDistiIpVisit + ",'" + System.DateTime.Now.ToShortDateString() + "')");
            }
            else
            {
                // The row with the highest S_Id is taken as the most recent day on record.
                DateTime AnaDate = System.Convert.ToDateTime(Conn.GetScalar("Select S_Date From Stat_Analysis Order By S_Id Desc"));
                int AnaRecoDay = AnaDate.Day;
                int AnaRecoMonth = AnaDate.Month;
                int AnaRecoYear = AnaDate.Year;
                // Only calendar parts are compared, so any time part stored in S_Date is ignored.
                if (AnaRecoDay == AnaDay && AnaRecoMonth == AnaMonth && AnaRecoYear == AnaYear)
                {
                    // Same day: today's row is overwritten with the latest totals. Each load
                    // therefore leaves it holding the counts as of that moment.
                    Conn.ExecSql("Update Stat_Analysis Set S_PV=" + TodayTotalVisit + ",S_UV=" + TodayDistiUvVisit + ",S_IP=" + TodayDistiIpVisit + ",S_Date='" + System.DateTime.Now.ToShortDateString() + "' Where Datediff(day, S_Date, Getdate()) = 0");
                }
                else
                {
                    // A new day starts a new row. The previous day's row keeps the last totals
                    // written during that day.
                    Conn.ExecSql("Insert Into Stat_Analysis(S_PV,S_UV,S_IP,S_Date) Values(" + TodayTotalVisit + "," + TodayDistiUvVisit + "," + TodayDistiIpVisit + ",'" + System.DateTime.Now.ToShortDateString() + "')");
                }
            }

            // An empty Type leaves OutStr untouched. A null Type still passes this test, matches
            // no case and falls to default.
            if (Type != string.Empty)
            {
                string tempStr = null;
                switch (Type)
                {
                    case "text":
                        tempStr = "你是本站的第 " + HisTotalVisit + " 位访客";
                        break;
                    case "text1":
                        tempStr = "当前在线：" + RealTimeVisit + "人";
                        break;
                    case "text2":
                        // Combines yesterday's, today's and all-time page views with the 15-minute
                        // online count.
                        tempStr = "昨日访问量：" + YestTotalVisit + " | 今日访问量：" + TodayTotalVisit + " | 总访问量：" + HisTotalVisit + " | 当前在线：" + RealTimeVisit + "人";
                        break;
                    case "text3":
                        tempStr = "今日IP[" + TodayDistiIpVisit + "] | 今日PV[" + TodayTotalVisit + "] | 昨日IP[" + YestDistiIpVisit + "] | 昨日PV[" + YestTotalVisit + "] | 当前在线[" + RealTimeVisit + "]";
                        break;
                    case "text4":
                        // Same figures as text3, but separated by HTML line breaks for a vertical
                        // layout.
                        tempStr = "今日IP：" + TodayDistiIpVisit + " <br /> 今日PV：" + TodayTotalVisit + " <br /> 昨日IP：" + YestDistiIpVisit + " <br /> 昨日PV：" + YestTotalVisit + " <br /> 当前在线：" + RealTimeVisit + "人";
                        break;
                    case "flash":
                        // Passes all-time, yesterday's and today's page views to the SWF as query
                        // parameters; you is always 0. The attributes use single quotes because
                        // the text is wrapped in double quotes below.
                        tempStr = "<embed src='/images/counter.swf?cgi=load=start&total=" + HisTotalVisit + "&yes=" + YestTotalVisit + "&today=" + TodayTotalVisit + "&you=0&load=end' type='application/x-shockwave-flash' width='130' height='58'></embed>";
                        break;
                    default:
                        // An unknown Type still produces a script block, but one that writes an
                        // empty string.
                        tempStr = "";
                        break;
                }
                string temp = "\r\n<script type=\"text/javascript\">";
                temp += "\r\n<!--";
                // tempStr goes into a double-quoted JavaScript string unescaped, so any new text
                // must not contain double quotes or line breaks.
                temp += "\r\ndocument.write(\"" + tempStr + "\");";
                temp += "\r\n//-->";
                temp += "\r\n</script>";
                // Callers read OutStr to get the finished script block.
                OutStr = temp;
            }
        }
        #endregion
    }
}
