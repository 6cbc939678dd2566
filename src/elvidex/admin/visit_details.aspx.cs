/*
 * Shows visit detail records ten per page as an HTML string in _visitdetails, with a checkbox per
 * row and a select for deleting the checked rows or all rows. Page_Load reads the page number,
 * runs any requested delete and redirects, then builds the listing through GetVisitDetails.
 * GetIdList filters the posted id list before it reaches the delete statement.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace elvidex.admin
{
    public partial class Visit_Details : System.Web.UI.Page
    {
        public string action;
        public string _visitdetails;

        /// <summary>
        /// absolutePage stays 1 unless a numeric page parameter is given.
        /// </summary>
        private int pageSize = 10, absolutePage = 1;

        //获取访客详细记录
        private string GetVisitDetails()
        {
            // String concatenation treats the null starting value as empty.
            string navRet = null;

            navRet += "\r\n\t\t\t<form name=\"visitdetails\" action=\"visit_details.aspx\" method=\"post\" style=\"margin:0;padding:0\">";
            navRet += "\r\n\t\t\t<table class=\"maintable\" border=\"0\" cellspacing=\"1\" cellpadding=\"0\">";
            navRet += "\r\n\t\t\t<tr>";
            navRet += "<td class=\"title\" style=\"width:8%;text-align:center\"><input type=\"checkbox\" name=\"selectall\" onclick=\"selectallcheckbox('visitdetails', 'selectall');\" style=\"border:none\" title=\"全选\" /></td>";
            navRet += "<td class=\"title\" style=\"width:17%\">时间</td>";
            navRet += "<td class=\"title\" style=\"width:10%\">IP</td>";
            navRet += "<td class=\"title\" style=\"width:25%\">来源网址</td>";
            navRet += "<td class=\"title\" style=\"width:25%\">访问网址</td>";
            navRet += "<td class=\"title\" style=\"width:15%\">地区</td>";
            navRet += "</tr>";

            string sSQL = null;
            // Pages are taken by id, newest first. Page 1 takes the ten highest ids; page 3, for
            // example, finds the lowest id among the twenty newest and takes the ten ids just
            // below it.
            if (absolutePage == 1)
                sSQL = soldatia.Text.JoinString("Select * From Stat_Details Where S_Id in (Select Top ", pageSize.ToString(), " t1.S_Id From Stat_Details As t1 Order By t1.S_Id Desc) Order By S_Id Desc");
            else
                sSQL = soldatia.Text.JoinString("Select * From Stat_Details Where S_Id in (Select Top ", pageSize.ToString(), " t3.S_Id From Stat_Details As t3 Where t3.S_Id < (Select Min(S_Id) From (Select Top ", ((absolutePage - 1) * pageSize).ToString(), " t1.S_Id From Stat_Details As t1 Order By t1.S_Id Desc) As t2) Order By t3.S_Id Desc) Order By S_Id Desc");

            DataTable dt = new obnoro.Connection().GetDataTable(sSQL);
            // A page past the end returns no rows, so the first page is shown instead, while the
            // pager below still receives the requested page number.
            if (dt.Rows.Count == 0)
            {
                dt.Clear();
                dt = new obnoro.Connection().GetDataTable(soldatia.Text.JoinString("Select * From Stat_Details Where S_Id in (Select Top ", pageSize.ToString(), " t1.S_Id From Stat_Details As t1 Order By t1.S_Id Desc) Order By S_Id Desc"));
            }
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    navRet += "\r\n\t\t\t<tr>";
                    navRet += "<td style=\"text-align:center\"><input type=\"checkbox\" name=\"id\" value=\"" + dt.Rows[i]["S_Id"].ToString() + "\" style=\"border:none\" /></td>";
                    navRet += "<td>" + dt.Rows[i]["S_VisitDate"].ToString() + "</td>";
                    navRet += "<td>" + HttpUtility.HtmlEncode(dt.Rows[i]["S_IP"].ToString()) + "</td>";
                    // The title holds the full URL and the cell shows the value shortened by
                    // soldatia.Text.Left; both are HTML-encoded.
                    navRet += "<td title=\"" + HttpUtility.HtmlEncode(dt.Rows[i]["S_SourceUrl"].ToString()) + "\">" + HttpUtility.HtmlEncode(soldatia.Text.Left(dt.Rows[i]["S_SourceUrl"].ToString(), 25, false)) + "</td>";
                    navRet += "<td title=\"" + HttpUtility.HtmlEncode(dt.Rows[i]["S_VisitUrl"].ToString()) + "\">" + HttpUtility.HtmlEncode(soldatia.Text.Left(dt.Rows[i]["S_VisitUrl"].ToString(), 25, false)) + "</td>";
                    navRet += "<td>" + HttpUtility.HtmlEncode(dt.Rows[i]["S_Area"].ToString()) + "</td>";
                    navRet += "</tr>";
                }
            }
            else
            {
                navRet += "\r\n\t\t\t<tr><td style=\"height:25px;text-align:center;color:red\" colspan=\"5\">还没有发布任何论坛公告！</td></tr>";
            }
            navRet += "\r\n\t\t\t</table>\r\n\t\t\t</form>";
            // The pager and the operation select appear only when there are rows to act on.
            if (dt.Rows.Count > 0)
            {
                soldatia.Pager Pager = new soldatia.Pager();
                Pager.Style = 0;
                Pager.PageSize = pageSize;
                Pager.CurrentPage = absolutePage;
                // The total comes from a separate count over every row, so the pager sees the
                // whole table.
                Pager.Total = new obnoro.Connection().GetiScalar("Select Count(*) As Counts From Stat_Details");
                Pager.Calculate();
                Pager.Url = "visit_details.aspx?page={p}";
                Pager.InitPager();
                navRet += "\r\n\t\t\t<div style=\"margin:0;padding:0\">";
                navRet += "\r\n\t\t\t<span style=\"float:left;padding:5px 0;\">";
                // The select sits inside the visitdetails form, whose row checkboxes are named id.
                navRet += "\r\n\t\t\t<select name=\"operation\" onchange=\"chkPost(this, 'visitdetails');\">";
                navRet += "\r\n\t\t\t<option value=\"\" selected=\"selected\">管理选中记录...</option><option value=\"delsel\">·删除选择的记录</option><option value=\"delall\">·删除所有记录</option>";
                navRet += "\r\n\t\t\t</select>";
                navRet += "\r\n\t\t\t</span>";
                navRet += "\r\n\t\t\t<span style=\"float:right;padding:5px 0;\">\r\n\t\t\t" + Pager.PageStr + "</span>";
                navRet += "\r\n\t\t\t</div>";
            }
            dt.Dispose();
            return navRet;
        }

        //只保留数字形式的记录编号
        private static string GetIdList(string sIds)
        {
            // Splits on commas and keeps only the pieces that parse as long, rejoined with commas:
            // " 12,x, 7" gives "12,7", and null or no valid piece gives an empty string.
            string sRet = "";
            if (sIds == null) return sRet;
            foreach (string sId in sIds.Split(','))
            {
                long lId;
                if (long.TryParse(sId.Trim(), out lId))
                    sRet += (sRet == "" ? "" : ",") + lId.ToString();
            }
            return sRet;
        }

        //页面载入时发生的事件。
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only a numeric page value replaces the default of 1.
            if (soldatia.RegExp.IsNumeric(soldatia.Fetch.Get("page")))
                absolutePage = Convert.ToInt32(soldatia.Fetch.Get("page"));
            if (soldatia.Fetch.Get("action") != string.Empty)
            {
                string iSQL = null;
                switch (soldatia.Fetch.Get("action"))
                {
                    case "delsel":
                        // Without any id, the action does nothing and the list is rendered as
                        // usual.
                        if (soldatia.Fetch.Get("id") != string.Empty)
                        {
                            string sIds = GetIdList(soldatia.Fetch.Get("id"));
                            // Only the numbers rebuilt by GetIdList reach the IN list; if nothing
                            // parsed, no delete runs but the redirect still happens.
                            if (sIds != string.Empty)
                            {
                                iSQL = "Delete From Stat_Details Where S_Id In (" + sIds + ")";
                                new obnoro.Connection().ExecSql(iSQL);
                            }
                            soldatia.Fetch.Redirect("visit_details.aspx");
                        }
                        break;
                    case "delall":
                        // Deletes every detail row with no condition.
                        iSQL = "Delete From Stat_Details";
                        new obnoro.Connection().ExecSql(iSQL);
                        soldatia.Fetch.Redirect("visit_details.aspx");
                        break;
                    default:
                        break;
                }
            }
            // The listing is built after the action handling, so it reads the table as left by any
            // delete.
            _visitdetails = GetVisitDetails();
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
