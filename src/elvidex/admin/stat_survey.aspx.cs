/*
 * Fills public counters with visitor statistics for today, yesterday, the current month, the whole
 * period and the daily peak, then writes an hourly line-chart file for today. All queries go
 * through the shared Conn field. SaveHourFluxData calls GetArray once per series to build comma
 * lists aligned to the same 24 hour labels, which end at the current hour. It then applies
 * GetArrayMaxValue to the page-view list to set y_max.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using elvidex;

namespace elvidex.admin
{
    public partial class Stat_Survey : System.Web.UI.Page
    {
        //声明变量
        public obnoro.Connection Conn = new obnoro.Connection();
        /// <summary>
        /// The start date from admin.config, in long date form.
        /// </summary>
        public string Start_Stat_DateTime;
        public int Stat_Days = 0;
        /// <summary>
        /// Each counter stays 0 until Page_Load assigns it.
        /// </summary>
        public int iOnline = 0, iTodayPV = 0, iTodayUV = 0, iTodayIP = 0, iYesterdayPV = 0, iYesterdayUV = 0, iYesterdayIP = 0;
        public int iAvgdayPV = 0, iAvgdayUV = 0, iAvgdayIP = 0, iMonthPV = 0, iMonthUV = 0, iMonthIP = 0, iTotalPV = 0, iTotalUV = 0, iTotalIP = 0;
        public int iHighPV = 0, iHighUV = 0, iHighIP = 0;

        //页面载入时发生的事件。
        protected void Page_Load(object sender, EventArgs e)
        {
            DateTime dtStat = Convert.ToDateTime(new soldatia.Config("../admin.config")["StatDateTime"].ToString());
            Start_Stat_DateTime = Convert.ToString(dtStat.ToLongDateString());
            // Whole days from the configured start to now, used as the divisor for the daily
            // averages below.
            Stat_Days = Convert.ToInt32(soldatia.Text.DateDiff(dtStat, DateTime.Now, "day"));
            // Visitors online are the distinct IPs with a detail row in the last 15 minutes.
            iOnline = Conn.GetiScalar("Select Count(Distinct S_IP) As Counts From Stat_Details Where S_VisitDate >= '" + DateTime.Now.AddMinutes(-15) + "'");
            // Datediff(day, S_Date, Getdate()) = 0 selects rows on the database server's current
            // calendar day; = 1 below selects the previous day, and the month queries select the
            // current calendar month.
            iTodayPV = Conn.GetiScalar("Select Sum(S_PV) As Sums From Stat_Analysis Where Datediff(day, S_Date, Getdate()) = 0");            
            iTodayUV = Conn.GetiScalar("Select Sum(S_UV) As Sums From Stat_Analysis Where Datediff(day, S_Date, Getdate()) = 0");
            iTodayIP = Conn.GetiScalar("Select Sum(S_IP) As Sums From Stat_Analysis Where Datediff(day, S_Date, Getdate()) = 0");
            iYesterdayPV = Conn.GetiScalar("Select Sum(S_PV) As Sums From Stat_Analysis Where Datediff(day, S_Date, Getdate()) = 1");
            iYesterdayUV = Conn.GetiScalar("Select Sum(S_UV) As Sums From Stat_Analysis Where Datediff(day, S_Date, Getdate()) = 1");
            iYesterdayIP = Conn.GetiScalar("Select Sum(S_IP) As Sums From Stat_Analysis Where Datediff(day, S_Date, Getdate()) = 1");
            iMonthPV = Conn.GetiScalar("Select Sum(S_PV) As Sums From Stat_Analysis Where Datediff(month, S_Date, Getdate()) = 0");
            iMonthUV = Conn.GetiScalar("Select Sum(S_UV) As Sums From Stat_Analysis Where Datediff(month, S_Date, Getdate()) = 0");
            iMonthIP = Conn.GetiScalar("Select Sum(S_IP) As Sums From Stat_Analysis Where Datediff(month, S_Date, Getdate()) = 0");
            // Totals over every row in Stat_Analysis.
            iTotalPV = Conn.GetiScalar("Select Sum(S_PV) As Sums From Stat_Analysis");
            iTotalUV = Conn.GetiScalar("Select Sum(S_UV) As Sums From Stat_Analysis");
            iTotalIP = Conn.GetiScalar("Select Sum(S_IP) As Sums From Stat_Analysis");
            // Integer division truncates, e.g. 1000 views over 7 days gives 142. When the start
            // date is today Stat_Days is 0 and the average is taken over one day.
            iAvgdayPV = iTotalPV / Math.Max(Stat_Days, 1);
            iAvgdayUV = iTotalUV / Math.Max(Stat_Days, 1);
            iAvgdayIP = iTotalIP / Math.Max(Stat_Days, 1);
            // The union merges single rows with per-day sums and sorts descending, so the scalar
            // read is taken as the highest value.
            iHighPV = Conn.GetiScalar("Select S_PV From Stat_Analysis Union Select Sum(S_PV) From Stat_Analysis Group By DatePart(day, S_Date),DatePart(month, S_Date),DatePart(year, S_Date) Order by S_PV Desc");
            iHighUV = Conn.GetiScalar("Select S_UV From Stat_Analysis Union Select Sum(S_UV) From Stat_Analysis Group By DatePart(day, S_Date),DatePart(month, S_Date),DatePart(year, S_Date) Order by S_UV Desc");
            iHighIP = Conn.GetiScalar("Select S_IP From Stat_Analysis Union Select Sum(S_IP) From Stat_Analysis Group By DatePart(day, S_Date),DatePart(month, S_Date),DatePart(year, S_Date) Order by S_IP Desc");
            // Runs after the counters; the chart is built from Stat_Details, not from the figures
            // above.
            SaveHourFluxData("chart/hour_analysis.txt");
        }

        //生成图表数据.txt
        public void SaveHourFluxData(string sFileName)
        {
            string sArrayPV = GetArray("PV"); //访问数
            string sArrayUV = GetArray("UV"); //访客数
            string sArrayIP = GetArray("IP"); //IP数
            string sArrayDT = GetArray("DT");

            // Each hour's PV counts all rows, which is never less than that hour's distinct IPs or
            // the per-IP distinct serial counts summed for UV, so the PV maximum also bounds the
            // other two series.
            string sMaxFlux = soldatia.Text.LargerValue(GetArrayMaxValue(sArrayPV));
            string sContent
                = "&title=,5,&\r\n"
                + "&y_ticks=2,10,10&\r\n"
                + "&y_legend=Chart,10,0xD2D2D2&\r\n"
                + "&y_min=0&\r\n"
                + "&bg_colour=#FFFFFF&\r\n"
                + "&x_labels=" + sArrayDT + "&\r\n"
                + "&values=" + sArrayPV + "&\r\n"
                + "&values_2=" + sArrayUV + "&\r\n"
                + "&values_3=" + sArrayIP + "&\r\n"
                + "&line_dot=2,0xFF6600,访问量,12,5&\r\n"
                + "&line_dot_2=2,0x04D215,独立访客,12,5&\r\n"
                + "&line_dot_3=2,0x0D8ECF,独立IP,12,5&\r\n"
                + "&y_max=" + sMaxFlux + "&";
            soldatia.Operation.WriteFile(soldatia.Fetch.MapPath(sFileName), sContent);
        }

        //获取数组
        //sType    Array类型
        public string GetArray(string sType)
        {
            string sArrayDefault = "";
            string sArray = "";

            // Labels run from the hour after now up to 23, then from 0 up to now, giving 24
            // entries: at 14 they are 15 to 23 and then 0 to 14. Because the queries cover only
            // today, the leading hours are later today and usually show 0.
            int i = DateTime.Now.Hour + 1;
            while (i < 24)
            {
                sArrayDefault += i.ToString() + ",";
                i++;
            }
            i = 0;
            while (i <= DateTime.Now.Hour)
            {
                sArrayDefault += i.ToString() + ",";
                i++;
            }
            // At hour 23 the first loop adds nothing, so the labels are 0 to 23.
            sArrayDefault = sArrayDefault.Substring(0, sArrayDefault.LastIndexOf(","));

            if (sType.ToUpper() != "DT")
            {
                string[] sArrayTemp;
                int m, mi;

                DataSet dsTemp = new DataSet();
                switch (sType.ToUpper())
                {
                    case "PV":
                        // PV counts every detail row per hour of today.
                        dsTemp = Conn.GetDataSet("Select Count(*),DatePart(hour, S_VisitDate) From Stat_Details Where Datediff(day, S_VisitDate, GetDate()) = 0 Group By DatePart(hour, S_VisitDate)", "HourFluxData");
                        break;
                    case "UV":
                        // UV counts distinct serial numbers per hour and IP in a temp table, then
                        // sums those counts per hour, so a serial seen from two IPs in one hour
                        // counts twice.
                        dsTemp = Conn.GetDataSet("Select Count(Distinct S_SerialNumber) As Counts,DatePart(hour, S_VisitDate) As Hours into #temptable From Stat_Details Where Datediff(day, S_VisitDate, GetDate()) = 0 Group By DatePart(hour, S_VisitDate),S_IP Select Sum(Counts) As Counts,Hours From #temptable Group By hours Drop Table #temptable", "HourFluxData");
                        break;
                    case "IP":
                        // IP counts distinct addresses per hour.
                        dsTemp = Conn.GetDataSet("Select Count(Distinct S_IP) As Counts,DatePart(hour, S_VisitDate) As Hours From Stat_Details Where Datediff(day, S_VisitDate, GetDate()) = 0 Group By DatePart(hour, S_VisitDate)", "HourFluxData");
                        break;
                    default:
                        break;
                }
                sArrayTemp = sArrayDefault.Split(',');
                for (m = 0; m < sArrayTemp.Length; m++)
                {
                    mi = 0;
                    for (int n = 0; n < dsTemp.Tables["HourFluxData"].Rows.Count; n++)
                    {
                        // Column 1 holds the hour and is compared with the label as a string;
                        // unmatched hours get 0 below.
                        if (sArrayTemp[m] == dsTemp.Tables["HourFluxData"].Rows[n][1].ToString())
                        {
                            sArray += dsTemp.Tables["HourFluxData"].Rows[n][0].ToString() + ",";
                            mi = 1;
                            break;
                        }
                        else
                        {
                            mi = 0;
                            continue;
                        }
                    }
                    if (mi == 0) sArray += "0,";
                }
                // With 24 labels the list always ends in a comma to remove.
                sArray = sArray.Substring(0, sArray.LastIndexOf(","));
                return sArray;
            }
            else
            {
                // DT returns only the labels and runs no query.
                return sArrayDefault;
            }
        }

        //获取数组最大值
        //sArray 数组
        public string GetArrayMaxValue(string sArray)
        {
            // Expects a non-empty comma list of integers; Convert.ToInt32 throws FormatException
            // on any other entry.
            string[] sArrayMax = sArray.Split(',');
            int[] iArrayMax = new int[sArrayMax.Length];
            for (int i = 0; i < sArrayMax.Length; i++)
            {
                iArrayMax[i] = Convert.ToInt32(sArrayMax[i]);
            }

            // The ascending sort leaves the largest value last.
            Array.Sort(iArrayMax);

            return iArrayMax[iArrayMax.Length - 1].ToString();
        }


        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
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
    }
}
