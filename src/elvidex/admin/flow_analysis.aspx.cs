/*
 * Writes three line-chart text files of page views, unique visitors and unique IPs: per day over
 * the past month, per month over the last twelve months, and per year. Page_Load passes
 * SaveFluxData a grouping query, a file path and a period type. The method first builds the x-axis
 * labels in display order, then looks up each label in the query result, filling in 0 where no row
 * matches. It then writes ampersand-delimited chart variables, with y_max taken from the largest
 * page-view sum.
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
    public partial class Flow_Analysis : System.Web.UI.Page
    {
        //页面载入时发生的事件。
        protected void Page_Load(object sender, EventArgs e)
        {
            // Each call writes one chart file: days of the last month, the twelve months up to
            // this one, and every year on record.
            SaveFluxData("Select Sum(S_PV),Sum(S_UV),Sum(S_IP),DatePart(day, S_Date) As Sums From Stat_Analysis Where S_Date > '" + DateTime.Now.AddMonths(-1) + "' Group By DatePart(day, S_Date),DatePart(month, S_Date),DatePart(year, S_Date)", "chart/day_analysis.txt", "day");                                    
            // Starts at the first day of the month eleven months back, so twelve calendar months
            // including the current one are summed.
            SaveFluxData("Select Sum(S_PV),Sum(S_UV),Sum(S_IP),DatePart(month, S_Date) As Sums From Stat_Analysis Where S_Date >= '" + new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-11) + "' Group By DatePart(month, S_Date),DatePart(year, S_Date)", "chart/month_analysis.txt", "month");
            SaveFluxData("Select Sum(S_PV),Sum(S_UV),Sum(S_IP),DatePart(year, S_Date) As Sums From Stat_Analysis Group By DatePart(year, S_Date)", "chart/year_analysis.txt", "year");
        }

        //生成图表数据.txt
        public void SaveFluxData(string sCmd, string sFileName, string sType)
        {
            string sArrayPV = "", sArrayUV = "", sArrayIP = "", sArrayDT = "";
            int iArrayMaxDay = 0, i, j;
            // The configured start date only affects the year labels.
            DateTime dtStat = Convert.ToDateTime(new soldatia.Config("../admin.config")["StatDateTime"].ToString());

            switch (sType)
            {
                case "day":
                    // Day labels wrap so that the current day comes last: if today is the 15th and
                    // iArrayMaxDay is 28, the labels are 16 to 28 and then 1 to 15.
                    iArrayMaxDay = Convert.ToInt32(soldatia.Text.DateDiff(DateTime.Now.AddMonths(-1), DateTime.Now, "day"));
                    i = DateTime.Now.Day + 1;
                    while (i <= iArrayMaxDay)
                    {
                        sArrayDT += i.ToString() + ",";
                        i++;
                    }
                    j = 1;
                    while (j <= DateTime.Now.Day)
                    {
                        sArrayDT += j.ToString() + ",";
                        j++;
                    }
                    break;
                case "month":
                    // The same wrap by month: in April the labels are 5 to 12 and then 1 to 4.
                    i = DateTime.Now.Month + 1;
                    while (i <= 12)
                    {
                        sArrayDT += i.ToString() + ",";
                        i++;
                    }
                    j = 1;
                    while (j <= DateTime.Now.Month)
                    {
                        sArrayDT += j.ToString() + ",";
                        j++;
                    }
                    break;
                case "year":
                    // Year labels run from the start year to ten years past the current one; years
                    // with no rows get zeros.
                    i = dtStat.Year;
                    while (i <= (DateTime.Now.Year + 10))
                    {
                        sArrayDT += i.ToString() + ",";
                        i++;
                    }
                    break;
                default:
                    break;
            }
            // Removes the trailing comma so that Split yields no empty label.
            sArrayDT = sArrayDT.Substring(0, sArrayDT.LastIndexOf(","));
            string[] sArrayTemp = sArrayDT.Split(',');
            // One slot per label; labels with no matching row keep 0.
            int[] iArrayMax = new int[sArrayTemp.Length];

            DataSet ds = new obnoro.Connection().GetDataSet(sCmd, "FluxData");
            for (i = 0; i < sArrayTemp.Length; i++)
            {
                int iv = 0;
                for (j = 0; j < ds.Tables["FluxData"].Rows.Count; j++)
                {
                    // Labels are matched against column 3, the DatePart value, as strings, and the
                    // first matching row is used.
                    if (sArrayTemp[i] == ds.Tables["FluxData"].Rows[j][3].ToString())
                    {
                        sArrayPV += ds.Tables["FluxData"].Rows[j][0].ToString() + ",";
                        sArrayUV += ds.Tables["FluxData"].Rows[j][1].ToString() + ",";
                        sArrayIP += ds.Tables["FluxData"].Rows[j][2].ToString() + ",";
                        iArrayMax.SetValue(ds.Tables["FluxData"].Rows[j][0], i);
                        iv = 1;
                        break;
                    }
                    else
                    {
                        iv = 0;
                        continue;
                    }
                }
                // iv is 0 when no row matched this label, including when the result is empty, so
                // each series keeps exactly one value per label.
                if (iv == 0)
                {
                    sArrayPV += "0,";
                    sArrayUV += "0,";
                    sArrayIP += "0,";
                }
            }
            sArrayPV = sArrayPV.Substring(0, sArrayPV.LastIndexOf(","));
            sArrayUV = sArrayUV.Substring(0, sArrayUV.LastIndexOf(","));
            sArrayIP = sArrayIP.Substring(0, sArrayIP.LastIndexOf(","));
            // The ascending sort puts the largest page-view sum last for y_max.
            Array.Sort(iArrayMax);

            // values, values_2 and values_3 line up with x_labels position by position.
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
                + "&y_max=" + soldatia.Text.LargerValue(iArrayMax[iArrayMax.Length - 1].ToString()) + "&";

            soldatia.Operation.WriteFile(soldatia.Fetch.MapPath(sFileName), sContent);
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
