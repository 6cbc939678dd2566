/*
 * Uploads a post attachment from inside an editor frame. OnInit turns away requests that have no
 * referrer or come from another domain. Page_Load requires a logged-in user whose points reach
 * ConfigInfo.UploadRequireExp. It then either writes the upload form or gives the "upfile" part to
 * an Attachment object to save. On success it writes a script that pastes an [upload] or
 * [uploadfile] tag for the saved file into the parent's HTML editor. Trace writes a whole page and
 * ends the response, so every Trace call is the last step of the request.
 */
namespace drameza {
	using System;
	using System.Text;
    using System.Data.Common;
    using obnoro;
    using soldatia;

	/// <summary>
	/// UploadAttach 的摘要说明。
	/// </summary>
	public class Uploadattach : System.Web.UI.Page {

		/// <summary>
		/// Holds the last value read by AllowTypes; the property overwrites it on each access.
		/// </summary>
		private string _AllowTypes;
		/// <summary>
		/// Holds the last value computed by AllowSize; the property overwrites it on each access.
		/// </summary>
		private int _AllowSize;

		/// <summary>
		/// 输出相关提示信息
		/// </summary>
		/// <param name="message">显示信息</param>
		/// <param name="scriptcode">运行脚本</param>
		/// <param name="showback">显示返回按钮</param>
		private void Trace( string message, string scriptcode, bool showback ) {
			// Builds the result page with the skin style sheet from ConfigInfo.SkinPath, and its
			// retry link points back to uploadattach.aspx.
			var _sb = new StringBuilder();
			_sb.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
			_sb.Append("\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">");
			_sb.Append("\r\n<head>");
			_sb.Append("\r\n<title>上传附件</title>");
			_sb.AppendFormat("\r\n<link href=\"{0}style.css\" rel=\"stylesheet\" type=\"text/css\" />", ConfigInfo.SkinPath);
			_sb.Append(scriptcode);
			_sb.Append("\r\n</head>");
			_sb.Append("\r\n<body style=\"margin:0;padding:0;background-image:none;text-align:left;overflow:hidden;\">");
			_sb.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" class=\"toptable\" style=\"width:100%;height:100%\">");
			_sb.Append("\r\n<tr><td style=\"font-size:12px\">");
			_sb.AppendFormat("{0}", message);
			if ( showback ) {
				_sb.Append(" &nbsp;<a href=\"uploadattach.aspx\">[重新上传]</a>");
			}
			_sb.Append("\r\n</td></tr>");
			_sb.Append("\r\n</table>");
			_sb.Append("\r\n</body>");
			_sb.Append("\r\n</html>");
			System.Web.HttpContext.Current.Response.Write(_sb.ToString());
			// Response.End stops the request here. This is what makes the failed checks in
			// Page_Load act as early exits.
			System.Web.HttpContext.Current.Response.End();

		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e) {
			// Requests with an empty referrer or from another domain go to UtilityHandler.Prompt,
			// and this happens before the Load handler is wired.
			if ( Fetch.UrlReferrer == string.Empty || Fetch.IsGetFromAnotherDomain ) {
				UtilityHandler.Prompt("本页无法直接访问！");
			}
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

        protected string AllowTypes {
            get {
                // The property reads ConfigInfo.AllowAttachType again on every access rather than
                // keeping a fixed value.
                _AllowTypes = ConfigInfo.AllowAttachType;
                return _AllowTypes;
            }
        }

        protected int AllowSize {
            get {
                _AllowSize = ConfigInfo.AllowAttachSize;
                // Users with Power 3 get at least 2048 KB. A configured 500 becomes 2048, while
                // 4096 stays 4096.
                if ( new UserInfo().Power == 3 ) {
                    _AllowSize = System.Math.Max(_AllowSize, 2048);
                }
                return _AllowSize;
            }
        }

        private void Page_Load( object sender, System.EventArgs e ) {
            // Trace ends the request, so a user who is not logged in never reaches the points
            // check or the upload.
            if ( !UtilityHandler.IsLogin() ) {
                Trace("你还没有登录，请登录后再上传附件！", null, false);
            }


            // The check uses a strict less-than, so a user whose Integral equals UploadRequireExp
            // may upload.
            if ( new UserInfo().Integral < ConfigInfo.UploadRequireExp ) {
                Trace("积分达到" + ConfigInfo.UploadRequireExp + "分的注册会员才能上传附件！", null, false);
            }

            StringBuilder _sb;

            //如果没有选择要上传的文件
            if ( Request.Files.Count <= 0 ) {
                _sb = new StringBuilder();
                _sb.AppendFormat("\r\n<input type=\"hidden\" id=\"allowTypes\" value=\"{0}\" />", AllowTypes);
                _sb.Append("\r\n<form id=\"uploadform\" name=\"uploadform\" method=\"post\" action=\"uploadattach.aspx\" enctype=\"multipart/form-data\" style=\"margin:0;padding:0\">");
                _sb.Append("\r\n<input type=\"file\" id=\"upfile\" name=\"upfile\" onfocus=\"IEvent('focus',this);\" onblur=\"IEvent('blur',this);\" onmouseover=\"IEvent('mouseover',this)\" onmouseout=\"IEvent('mouseout',this)\"  style=\"width:280px;height:23px;\" />");
                _sb.Append("\r\n<input type=\"submit\" id=\"submit\" name=\"submit\" class=\"button_off\" onmouseover=\"IEvent('mouseover',this)\" onmouseout=\"IEvent('mouseout',this)\"  runat=\"server\" value=\" 上传 \" onclick=\"return CheckUpload(this.form);\" />");
                // The limits are shown in an alert built inside an onclick attribute. The
                // \\r\\r\\n in the C# literal becomes \r\r\n inside the JavaScript string, which
                // puts the type line below the size line.
                _sb.Append("\r\n<span style=\"font-size:12px\">&nbsp;&nbsp;<a href=\"javascript:void(0);\" onclick=\"javascript:alert('文件大小限制为：" + AllowSize + " KB。\\r\\r\\n文件类型限制为：" + AllowTypes.Replace("|", " ") + "。');\">[查看限制]</a></span>");
                _sb.Append("\r\n</form>");
                Trace(_sb.ToString(), "\r\n<script type=\"text/javascript\" src=\"scripts/common.js\"></script>", false);
            } else {
                // Attachment gets the current user and the posted part. Save returns string.Empty
                // on success and a message otherwise, as the check below relies on.
                var obj = new Attachment();
                obj.Uploader = UserInfo.Current;
                obj.PostedFile = Request.Files["upfile"];
                string error = obj.Save();

                if ( error != string.Empty ) {
                    // Trace ends the request, so no paste script is written after a failed save.
                    Trace(error, null, true);
                }

                _sb = new StringBuilder();
                _sb.Append("\r\n<script type=\"text/javascript\">");
                _sb.Append("\r\n<!--");
                // The script reaches the HtmlEditor frame inside the parent's ifrHtmlEditor
                // iframe, so the parent page must contain both.
                _sb.Append("\r\nvar f = parent.$('ifrHtmlEditor').contentWindow.document.frames['HtmlEditor'];");
                _sb.Append("\r\nif(!f.document.body.focus()){");
                _sb.Append("\r\n\tf.document.body.focus();");
                _sb.Append("\r\n}");
                //如果是图片
                switch ( obj.AttachType ) {
                    // For type 1 the tag is [upload=ext]path[/upload], with the dots removed from
                    // the extension (".jpg" becomes "jpg"). The path is UploadfilePath with
                    // backslashes turned into "/" followed by AttachPath.
                    case 1:
                        _sb.Append("\r\nif (f.document.selection){");
                        _sb.AppendFormat("\r\n\tf.document.selection.createRange().pasteHTML('<br />[upload={0}]{1}[/upload]<br />');", obj.AttachExt.Replace(".", ""), ConfigInfo.UploadfilePath.Replace("\\", "/") + obj.AttachPath);
                        // The document.selection branch and the getSelection branch paste the same
                        // text, and only one of them runs in a given browser.
                        _sb.Append("\r\n}else if(f.window.getSelection){");
                        _sb.AppendFormat("\r\n\tf.window.getSelection().createRange().pasteHTML('<br />[upload={0}]{1}[/upload]<br />');", obj.AttachExt.Replace(".", ""), ConfigInfo.UploadfilePath.Replace("\\", "/") + obj.AttachPath);
                        _sb.Append("\r\n}");
                        break;
                    default:
                        _sb.Append("\r\nif (f.document.selection){");
                        // The size is shown in KB with one decimal place, so an AttachSize of 1536
                        // gives 1536/1024 = 1.5 and "1.5kb".
                        _sb.AppendFormat("\r\n\tf.document.selection.createRange().pasteHTML('<br />[uploadfile]{0},{1},{2}kb[/uploadfile]<br />');", ConfigInfo.UploadfilePath.Replace("\\", "/") + obj.AttachPath, obj.AttachName, (Convert.ToDouble(obj.AttachSize) / 1024).ToString("f1"));
                        _sb.Append("\r\n}else if(f.window.getSelection){");
                        _sb.AppendFormat("\r\n\tf.window.getSelection().createRange().pasteHTML('<br />[uploadfile]{0},{1},{2}kb[/uploadfile]<br />');", ConfigInfo.UploadfilePath.Replace("\\", "/") + obj.AttachPath, obj.AttachName, (Convert.ToDouble(obj.AttachSize) / 1024).ToString("f1"));
                        _sb.Append("\r\n}");
                        break;
                }
                _sb.Append("\r\n//-->");
                _sb.Append("\r\n</script>");
                Trace("恭喜，附件成功上传！&nbsp; <a href=\"uploadattach.aspx\">[继续上传]</a>", _sb.ToString(), false);
            }
        }
    }
}
