/*
 * Renders one forum announcement as a standalone XHTML page. Page_Load first runs the forum-status
 * check. It then requires the "id" query value to be numeric and to match a BBS_Announce row, and
 * only then reads the full row, builds the page as one string and ends the response. Any other id
 * is passed to Terminator().Throw with a message asking the user not to edit the URL.
 */
namespace drameza
{
	using System;
	using System.Data;
    using System.Data.Common;
    using obnoro;
    using soldatia;

	/// <summary>
	/// Announcement的摘要说明。
	/// </summary>
	public class Announcement : System.Web.UI.Page
	{
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// 页面加载函数
		/// </summary>
        protected void Page_Load( object sender, EventArgs e ) {


            UtilityHandler.CheckForumStatus();	//检查论坛是否允许访问
			//如果查询字符串中的id为数字且编号有效，则显示
			if ( RegExp.IsNumeric(Fetch.Get("id")) && new Connection().GetScalar(@"Select A_Id From BBS_Announce Where A_Id = " + Fetch.Get("id")) != string.Empty ) {
				// _html starts as null; C# string concatenation treats null as empty, so the first
				// += produces a normal string.
				string _html = null;
				_html += "\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
				_html += "\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">";
				_html += "\r\n<head>";
				_html += "\r\n<title>论坛公告 - " + ConfigInfo.bbsName + "</title>";
				_html += "\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" />";
				_html += "\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"" + ConfigInfo.SkinPath + "style.css\" />";
				_html += "\r\n</head>";
				_html += "\r\n<body style=\"background-image: none;\">";
				_html += "\r\n<table border=\"0\" cellspacing=\"1\" cellpadding=\"3\" style=\"width:100%\">";
				// The row is queried a second time on a new Connection, this time reading every
				// column, because the check above only fetched A_Id.
				DataTable _dt = new Connection().GetDataTable(@"Select * From BBS_Announce Where A_Id = " + Fetch.Get("id"));
				// Columns are read by position: index 1 fills the centred heading, 2 the body
				// cell, 3 the 发布人 field and 4 the 发布时间 field, so changing the column order of
				// BBS_Announce changes what appears where.
				if ( _dt.Rows.Count > 0 ) {
					// The title and body go through Text.HtmlDecode and are written as markup,
					// while columns 3 and 4 on the next line are written as stored.
					_html += "\r\n<tr><td style=\"text-align: center; font-weight: 700; font-size: 16px; padding-top: 8px;\">" + Text.HtmlDecode(_dt.Rows[0][1].ToString()) + "</td></tr>";
					_html += "\r\n<tr><td style=\"padding: 10px; line-height: 16px; width: 100%; word-wrap: break-word; text-indent: 2em;\" valign=\"top\">" + Text.HtmlDecode(_dt.Rows[0][2].ToString()) + "</td></tr>";
					_html += "\r\n<tr><td style=\"text-align: right; padding-right: 15px;\"><b>发布人</b>:" + _dt.Rows[0][3].ToString() + "<br /><b>发布时间</b>:" + _dt.Rows[0][4].ToString() + "</td></tr>";
				}
				// The DataTable is disposed once its values have been copied into _html.
				_dt.Dispose();
				_html += "\r\n</table>";
				_html += "\r\n</body>";
				_html += "\r\n</html>";
				Response.Write(_html);
				// Response.End ends the request right after the hand-built page is written, so
				// nothing else is appended to the output.
				Response.End();
			} else {
				new Terminator().Throw("地址栏中参数“id”的值不符合要求或具有潜在威胁，请不要手动修改URL。");
			}
		}
	}
}
