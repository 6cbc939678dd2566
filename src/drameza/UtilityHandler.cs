/*
 * Forum helpers that build HTML fragments and gate requests. The jump list and the breadcrumb's
 * JavaScript board map both walk BBS_Board two levels deep through obnoro.Connection: first the
 * visible top boards with B_Pid 0, then each one's visible children. Login and role checks read
 * SessionState and UserInfo, and a board's master list from the database; the attachment folder is
 * chosen by ConfigInfo. Every Prompt overload funnels into the seven-argument form, which writes a
 * self-submitting form to prompt.aspx and ends the response. Alert chooses between an
 * object-literal reply, a prompt page, and a script redirect.
 */
using System;
using System.Data;
using System.Text;
using obnoro;
using soldatia;
using System.Web;

namespace drameza
{
	// 工具包
	public class UtilityHandler
	{
		#region 相关方法处理
		// 取得跳转列表
		public static string GetBoardJump(int boardid)
		{
			// Starting from null works because concatenating null with a string yields that
			// string.
			string strJump = null;
            strJump += "\r\n\t<select name=\"boardjump\" onchange=\"boardJump(this);\" class=\"select\">";
            strJump += "\r\n\t<option value=\"-1\" selected=\"selected\">论坛快速跳转...</option>";

            Connection myConn = new Connection();
			// Only visible top boards are read here, and each one's visible children in the inner
			// query, so boards deeper than one child level are not listed; B_Orders fixes their
			// order.
			DataTable dataFields = myConn.GetDataTable("Select B_Id,B_Text From BBS_Board Where B_IsHidden = 0 And B_Pid = 0 Order By B_Orders Asc");
			if(dataFields.Rows.Count > 0)
			{
				for (int i = 0; i < dataFields.Rows.Count; i++)
				{
					strJump += "\r\n\t<option value=\"" + dataFields.Rows[i]["B_Id"].ToString() + "\" style=\"color:#000\">╋ " + dataFields.Rows[i]["B_Text"].ToString();
					// The board whose id equals boardid gets a check mark appended, at either
					// level, marking the current location.
					strJump += (Convert.ToInt32(dataFields.Rows[i]["B_Id"]) == boardid ? " √" : "") + "</option>";

					// One extra query runs per top board, so n top boards cost n+1 queries in
					// total.
					DataTable Depth1Fields = myConn.GetDataTable("Select B_Id,B_Text From BBS_Board Where B_IsHidden = 0 And B_Pid = " + dataFields.Rows[i]["B_Id"].ToString() + " Order By B_Orders Asc");
					if(Depth1Fields.Rows.Count > 0)
					{
						for (int j = 0; j < Depth1Fields.Rows.Count; j++)
						{
							strJump += "\r\n\t<option value=\"" + Depth1Fields.Rows[j]["B_Id"].ToString() + "\" style=\"color:#0365BF\"> &nbsp;&nbsp;└ " + Depth1Fields.Rows[j]["B_Text"].ToString();
							strJump += (Convert.ToInt32(Depth1Fields.Rows[j]["B_Id"]) == boardid ? " √" : "") + "</option>";
						}
					}
					Depth1Fields.Dispose();
				}
			}
			dataFields.Dispose();
			strJump += "\r\n\t</select>\r\n\t";

			return strJump;
		}

		// 取得论坛导航
		public static string GetNavigation(string boardid, string description)
		{
			string strForumBar = null;
			strForumBar += "<span class=\"notice_bar\">";
			strForumBar += "\r\n\t<a href=\"index.aspx\" onmouseover=\"showMenu(event, 0, 0);\"><b>论坛首页</b></a>";
						
			int bid;
			// The breadcrumb links are added only when boardid parses as an integer; otherwise the
			// bar holds just the home link and the description.
			if(boardid != string.Empty && int.TryParse(boardid, out bid))
			{
				Connection myConn = new Connection();
				// One row comes back with the parent's id and name (MBID, MBT) and the board's own
				// id and name (SBID, SBT). When no board has the parent's id, as for a top board
				// whose B_Pid is 0, the parent subqueries yield NULL, which GetColumns turns into
				// empty strings.
				string[] columns = myConn.GetColumns("Select (Select B_Id From BBS_Board Where B_Id in (Select B_Pid From BBS_Board Where B_Id = " + bid 
					+ ")) As MBID, (Select B_Text From BBS_Board Where B_Id in (Select B_Pid From BBS_Board Where B_Id = " + bid 
					+ ")) As MBT, B_Id As SBID, B_Text As SBT From BBS_Board Where B_Id = " + bid);
				if(columns != null)
				{
					// Empty parent fields give a single link to the board itself. Otherwise the
					// bar reads home, then the parent with a hover menu, then the board.
					if(columns[0] == string.Empty && columns[1] == string.Empty)
					{
						strForumBar += " &nbsp;→&nbsp; <a href=\"board.aspx?bid=" + columns[2] + "\">" + columns[3] + "</a>";
					}
					else
					{
						strForumBar += " &nbsp;→&nbsp; <a href=\"board.aspx?bid=" + columns[0] + "\" onmouseover=\"showMenu(event, " + columns[0] + ", 0);\">" + columns[1] + "</a>";
						strForumBar += " &nbsp;→&nbsp; <a href=\"board.aspx?bid=" + columns[2] + "\">" + columns[3] + "</a>";
					}
				}
			}
						
			// The description is appended as given; null adds nothing.
			strForumBar += description ?? null;
			strForumBar += "\r\n\t</span>";
			
			strForumBar += "\r\n\t<script type=\"text/javascript\" src=\"scripts/popmenu.js\"></script>";
			strForumBar += "\r\n\t<script type=\"text/javascript\">\r\n\t<!--";
			// An empty, null or non-numeric boardid is written to the script as 0.
			strForumBar += "\r\n\tvar boardid = " + (int.TryParse(boardid, out bid) ? bid : 0) + ";";
			strForumBar += "\r\n\tvar boardList = {";

			Connection conn = new Connection();
			DataTable dataFields = conn.GetDataTable("Select * From BBS_Board Where B_IsHidden = 0 And B_Pid = 0 Order By B_Orders Asc");
			if(dataFields.Rows.Count > 0)
			{
				for (int i = 0; i < dataFields.Rows.Count; i++)
				{
					// Each entry keys a board by its id and holds its id, depth 0 or 1,
					// JavaScript-escaped name, parent id and URL; board 5 under board 2 gives
					// '5':{'BoardId':5,'Depth':1,...,'ParentId':2,...}.
					strForumBar += "'" + dataFields.Rows[i]["B_Id"].ToString() + "':{'BoardId':" + dataFields.Rows[i]["B_Id"].ToString() + ",'Depth':0,'BoardType':'" + HttpUtility.JavaScriptStringEncode(dataFields.Rows[i]["B_Text"].ToString()) + "','ParentId':" + dataFields.Rows[i]["B_Pid"].ToString() + ",'urlpath':'board.aspx?bid=" + dataFields.Rows[i]["B_Id"].ToString() + "'},";
					DataTable Depth1Fields = conn.GetDataTable("Select * From BBS_Board Where B_IsHidden = 0 And B_Pid = " + dataFields.Rows[i]["B_Id"].ToString() + " Order By B_Orders Asc");
					if(Depth1Fields.Rows.Count > 0)
					{
						for (int j = 0; j < Depth1Fields.Rows.Count; j++)
						{
							strForumBar += "'" + Depth1Fields.Rows[j]["B_Id"].ToString() + "':{'BoardId':" + Depth1Fields.Rows[j]["B_Id"].ToString() + ",'Depth':1,'BoardType':'" + HttpUtility.JavaScriptStringEncode(Depth1Fields.Rows[j]["B_Text"].ToString()) + "','ParentId':" + Depth1Fields.Rows[j]["B_Pid"].ToString() + ",'urlpath':'board.aspx?bid=" + Depth1Fields.Rows[j]["B_Id"].ToString() + "'},";
						}
					}
					Depth1Fields.Dispose();
				}
			}
			dataFields.Dispose();
			// The closing '0':null entry follows the comma left after the last board, so the
			// object literal stays well formed even when no boards are found.
			strForumBar += "'0':null};";
			strForumBar += "\r\n\t//-->";
			strForumBar += "\r\n\t</script>";
			strForumBar += "\r\n\t<div id=\"popmenu\" onmouseover=\"clearhidemenu()\" onmouseout=\"dynamichide(event)\" class=\"menuskin\"></div>";
			return strForumBar;
		}

		// 当前用户是否注册
		public static bool IsLogin()
		{
			// A user counts as logged in when the session username is not an empty string.
			return SessionState.GetString("username") != string.Empty;
		}

		// 检查论坛状态是否开放
		public static void CheckForumStatus()
		{
			bool isMaintaining = false;
			// An empty ServiceDown setting leaves the forum open; any other value goes through
			// Convert.ToBoolean, which accepts "true" or "false" and throws on anything else.
			if(Config.Settings["ServiceDown"] != string.Empty)
			{
				isMaintaining = Convert.ToBoolean(Config.Settings["ServiceDown"]);
			}

			if(isMaintaining)
			{
				string reason = "论坛维护，暂时关闭，请稍候访问。";
				// A non-empty ReasonOfServiceDown replaces the default text before it is passed to
				// Terminator().Throw.
				if(Config.Settings["ReasonOfServiceDown"] != string.Empty)
				{
					reason = Config.Settings["ReasonOfServiceDown"];
				}

				new Terminator().Throw(reason);
			}
		}

		// 当前用户身份，未登录:0 正常:3 管理员:2 版主:1
		public static int UserIdentity()
		{
			// With no board id, GetBoardMaster returns an empty string, so a Power 1 user resolves
			// to 0 here.
			return UserIdentity(null);
		}

		// 根据具体的论坛判断当前用户身份,版主身份优先
		public static int UserIdentity(string boardid)
		{
			// Power 1 counts as moderator only if the session username appears, ignoring case, in
			// the board's '|'-separated B_Master list: "a|b" with session "B" matches. Power 2 and
			// 3 return themselves; anything else, including an unlisted Power 1 user, returns 0.
			if(new UserInfo().Power == 1 && Array.IndexOf(GetBoardMaster(boardid).ToLower().Split('|'), SessionState.GetString("username").ToLower()) >= 0)
			{
				return 1;
			}
			else if(new UserInfo().Power == 2)
			{
				return 2;
			}
            else if (new UserInfo().Power == 3)
			{
				return 3;
			}
			else
			{
				return 0;
			}
		}

		// 取得论坛版主列表
		private static string GetBoardMaster(string boardid)
		{
			int bid;
			if(!int.TryParse(boardid, out bid))
			{
				return string.Empty;
			}
			// A missing board or any query failure gives an empty string through GetScalar.
			return new Connection().GetScalar("Select B_Master From BBS_Board Where B_Id = " + bid);
		}

		// 取得附件目录[yyyy/mm]
		public static string CreateAttachFolder()
		{
			DateTime now = DateTime.Now;
			string subFolder = string.Empty;
			// The setting is matched after ToLower. "attachs" and any unknown value both give
			// attachs/. "yyyymm" gives a year-and-month folder, and "yyyymm/dd" adds a day folder
			// beneath it.
			switch(ConfigInfo.AttachSaveAt.ToLower())
			{
				case "attachs":
					subFolder = "attachs/";
					break;
				case "yyyymm":
					subFolder = now.Year.ToString() + soldatia.Text.AddZero(now.Month) + "/";
					break;
				case "yyyymm/dd":
					subFolder = now.Year.ToString() + soldatia.Text.AddZero(now.Month) + "/" + soldatia.Text.AddZero(now.Day) + "/";
					break;
				default:
					subFolder = "attachs/";
					break;
			}

			// If mapping or creating the folder fails, an empty string is returned instead of the
			// subfolder, so callers must treat empty as failure.
			try
			{
				string filePath = Fetch.MapPath(ConfigInfo.UploadfilePath + subFolder);
				if(!System.IO.Directory.Exists(filePath))
				{
					System.IO.Directory.CreateDirectory(filePath);
				}
			}
			catch
			{
				return string.Empty;
			}
			return subFolder;
		}
		#endregion

		#region 过场页面处理
		/// <summary>
		/// 显示提示信息
		/// </summary>
		/// <param name="message">消息内容</param>
		public static void Prompt(string message)
		{
			// Forwards with no title, links or jump, the back link shown, an empty image, and
			// isParent true, so the form targets _top.
			Prompt(message, null, null, null, true, "", true);
		}

		/// <summary>
		/// 显示提示信息
		/// </summary>
		/// <param name="message">消息内容</param>
		/// <param name="isParent">转向上一级框架</param>
		public static void Prompt(string message, bool isParent)
		{
			Prompt(message, null, null, null, true, "", isParent);
		}

		/// <summary>
		/// 显示提示消息
		/// </summary>
		/// <param name="message">消息内容</param>
		/// <param name="title">标题</param>
		/// <param name="links">链接列表</param>
		/// <param name="autojump">自动跳转地址</param>
		/// <param name="showback">是否显示返回上一页面</param>
		/// <param name="markpic">标示图片地址</param>		
		public static void Prompt(string message, string title, string links, string autojump, bool showback, string markpic)
		{			
			// This overload fixes isParent to false, so prompt.aspx opens in a new window through
			// target _blank.
			Prompt(message, title, links, autojump, showback, markpic, false);
		}

		/// <summary>
		/// 显示提示消息
		/// </summary>
		/// <param name="message">消息内容</param>
		/// <param name="title">标题</param>
		/// <param name="links">链接列表</param>
		/// <param name="autojump">自动跳转地址</param>
		/// <param name="showback">是否显示返回上一页面</param>
		/// <param name="markpic">标示图片地址</param>
		/// <param name="isParent">是否转向上一级框架</param>
		public static void Prompt(string message, string title, string links, string autojump, bool showback, string markpic, bool isParent)
		{
			HttpContext hc = System.Web.HttpContext.Current;
			string target = !isParent ? " target=\"_blank\"" : " target=\"_top\"";
			// Message, title, links, jump target and referrer are HTML-encoded into hidden fields,
			// while markpic is inserted as given. showback becomes 1 or 0, and the trailing script
			// submits the form as soon as the page loads.
			string strResult = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>系统提示 - " +
				ConfigInfo.bbsName + "</title><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\" /></head><body><form name=\"prompt\" action=\"prompt.aspx\" method=\"post\"" + target + 
				"><input type=\"hidden\" name=\"__Prompt_Pic__\" value=\"" +
                markpic + "\" /><input type=\"hidden\" name=\"__Prompt_Message__\" value=\"" + hc.Server.HtmlEncode(message) + "\" /><input type=\"hidden\" name=\"__Prompt_Title__\" value=\"" +
				hc.Server.HtmlEncode(title) + "\" /><input type=\"hidden\" name=\"__Prompt_Links__\" value=\"" + hc.Server.HtmlEncode(links) + "\" /><input type=\"hidden\" name=\"__Prompt_AutoJump__\" value=\"" +
				hc.Server.HtmlEncode(autojump) + "\" /><input type=\"hidden\" name=\"__Prompt_IsShowBack__\" value=\"" + Convert.ToUInt32(showback) + "\" /><input type=\"hidden\" name=\"__Prompt_Referer__\" value=\"" +
				hc.Server.HtmlEncode(Fetch.UrlReferrer) + "\" /></form><script type=\"text/javascript\">var sForm = document.forms[\"prompt\"];if(!sForm){ sForm = document.prompt; }sForm.submit();</script></body></html>";
			// Clearing first discards any output already buffered, so only this page is written
			// before Fetch.End is called.
			hc.Response.Clear();
			Fetch.Trace(strResult);
			Fetch.End();
		}
		#endregion

		#region 信息提示
		/// <summary>
		/// 信息提示
		/// </summary>
		/// <param name="message">提示内容</param>
		public static void Alert(string message)
		{
			// The one-argument Alert passes isAjaxTip true, so it answers with an object literal
			// rather than a prompt page.
			Alert(message, null, false, true);
		}

		/// <summary>
		/// 信息提示
		/// </summary>
		/// <param name="message">提示内容</param>
		/// <param name="url">关闭转向地址（NULL则不转向）</param>
		public static void Alert(string message, string url)
		{
			Alert(message, url, false, true);
		}

		/// <summary>
		/// 信息提示
		/// </summary>
		/// <param name="message">提示内容</param>
		/// <param name="url">转向地址（NULL则不转向，isAjaxTip:ture时，message，url可自定义js回调函数和函数参数）</param>
		/// <param name="isAutoJump">是否自动跳转</param>
		/// <return></return>
		public static void Alert(string message, string url, bool isAutoJump)
		{
			// This overload passes isAjaxTip false, so it always takes the prompt or redirect
			// path.
			Alert(message, url, isAutoJump, false);
		}
        /// <summary>
        /// 信息提示
        /// </summary>
        /// <param name="message">提示内容</param>
        /// <param name="url">转向地址（NULL则不转向，isAjaxTip:ture时，message，url可自定义js回调函数和函数参数）</param>
        /// <param name="isAutoJump">是否自动跳转</param>
        /// <param name="isAjaxTip">是否Ajax提示JSON信息</param>
        /// <return></return>
        public static void Alert(string message, string url, bool isAutoJump, bool isAjaxTip)
        {
            if (isAjaxTip)
            {
                // In Ajax mode the reply keeps the text/html content type, and its encoding is
                // copied from the request's encoding.
                HttpContext.Current.Response.ContentType = "text/html";
                HttpContext.Current.Response.ContentEncoding = HttpContext.Current.Request.ContentEncoding;
                if (url != null)
                {
                    // The reply holds message and, only when url is non-null, url as well; both
                    // are written without escaping.
                    Fetch.Trace("{message:\"" + message + "\", url:\"" + url + "\"};");
                }
                else
                {
                    Fetch.Trace("{message:\"" + message + "\"};");
                }

                //结束.
                Fetch.End();
            }
            else
            {
                // Without auto-jump, a non-null url becomes the prompt's auto-jump target, shown
                // in the top frame; a null url falls back to the plain one-argument prompt.
                if (!isAutoJump)
                {
                    if (url != null)
                    {
                        Prompt(message, null, null, url, true, null, true);
                    }
                    else
                    {
                        Prompt(message);
                    }
                }
                else
                {
                    // With auto-jump, no message is shown and the parent window is sent straight
                    // to url by script.
                    Fetch.Trace("<script>parent.window.location.href='" + url + "';</script>");
                    Fetch.End();
                }
            }
        }
		#endregion
	}
}
