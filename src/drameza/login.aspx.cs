/*
 * Member login page. A request that is not a POST gets a bare form posting back to login.aspx. A
 * POST has its username and password checked by TOPdo.checkUser. On success, the session is set
 * through UserInfo and a success prompt is shown; otherwise an error prompt asks the user to
 * retry.
 */
namespace drameza
{
	using System;
	using soldatia;

	/// <summary>
	/// 会员登录
	/// </summary>
	public class Login : System.Web.UI.Page
	{
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// 页面加载函数：显示登录表单，或验证提交的用户名和密码并保存会话
		/// </summary>
		private void Page_Load( object sender, EventArgs e ) {
			UtilityHandler.CheckForumStatus();	//检查论坛是否允许访问
			if ( Request.HttpMethod != "POST" ) {
				string _html = null;
				_html += "\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
				_html += "\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">";
				_html += "\r\n<head>";
				_html += "\r\n<title>会员登录 - " + ConfigInfo.bbsName + "</title>";
				_html += "\r\n</head>";
				_html += "\r\n<body>";
				_html += "\r\n<form name=\"login\" method=\"post\" action=\"login.aspx\">";
				_html += "\r\n用户名：<input type=\"text\" name=\"username\" /><br />";
				_html += "\r\n密　码：<input type=\"password\" name=\"password\" /><br />";
				_html += "\r\n<input type=\"submit\" value=\" 登录 \" />";
				_html += "\r\n</form>";
				_html += "\r\n</body>";
				_html += "\r\n</html>";
				Response.Write(_html);
				// Response.End stops the page here, so the credential check below runs only for
				// POST requests.
				Response.End();
			}
			// Fetch.Get looks in the query string before the form, so a username in the URL
			// overrides the posted one.
			if ( TOPdo.checkUser(Fetch.Get("username"), Fetch.Get("password")) ) {
				new UserInfo().SetUserInfo(Fetch.Get("username"), true);
				UtilityHandler.Prompt("登录成功！");
			} else {
				UtilityHandler.Prompt("用户名或密码错误，请重新登录！");
			}
		}
	}
}
