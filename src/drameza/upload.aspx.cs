/*
 * Uploads one file and returns its saved path to a field in the parent page, using two passes of
 * the same page. OnInit turns away requests that have no referrer or come from another domain.
 * Page_Load picks the allowed types, size limit and save folder, either from the "type" query
 * value or from ConfigInfo. With no posted file it writes the upload form. On a post,
 * CheckPostedFile validates the "upfile" part and fills _FileType, _FileName and _FilePath; the
 * file is then saved and a script copies _FilePath into the parent control named by "ctrlid".
 * Every output goes through Trace, which writes a whole page and ends the response.
 */
namespace drameza
{
	using System;
	using System.Text;
    using System.Data.Common;
    using obnoro;
    using soldatia;

	/// <summary>
	/// Upload 的摘要说明。
	/// </summary>
	public class Upload : System.Web.UI.Page
	{
		#region 页面变量及属性
		/// <summary>
		/// "|"-separated extensions with leading dots, such as ".jpg|.gif". Page_Load sets it
		/// before CheckPostedFile reads it.
		/// </summary>
		private string _AllowTypes;
		/// <summary>
		/// Size limit in KB, compared against the posted length divided by 1024.
		/// </summary>
		private int _AllowSize;
		/// <summary>
		/// Original file name with [ ] and , replaced by full-width characters, set by
		/// CheckPostedFile.
		/// </summary>
		private string _FileName;
		/// <summary>
		/// Category code taken from the extension: 1 images, 3 .zip, 4 .doc/.xls/.mdb/.ppt, 5 .swf,
		/// and 2 anything else.
		/// </summary>
		private int _FileType;
		/// <summary>
		/// Save path relative to the bbs folder: FileSaveAtRoot, then a timestamp, then the
		/// extension.
		/// </summary>
		private string _FilePath;

		/// <summary>
		/// Folder prefix relative to the bbs folder. It ends in "/" so the timestamp can be
		/// appended directly.
		/// </summary>
		private string _FileSaveAtRoot;
		private System.Web.HttpPostedFile _PostedFile;

		/// <summary>
		/// 允许附件类型
		/// </summary>
		private string AllowTypes {
			get {
				return _AllowTypes;
			}
		}

		/// <summary>
		/// 允许附件大小
		/// </summary>
		private int AllowSize {
			get {
				return _AllowSize;
			}
		}

		/// <summary>
		/// 附件保存根目录
		/// </summary>
		private string FileSaveAtRoot {
			get {
				return _FileSaveAtRoot;
			}
		}
		#endregion

		#region 基础方法
		/// <summary>
		/// 判断上传文件的合法性，并生成相关属性
		/// </summary>
		/// <returns>是否合法</returns>
		private string CheckPostedFile() {
			// Returns string.Empty when the file passes and the message to show otherwise. Each
			// check returns at the first failure, so _FilePath and _FileType are only set for a
			// valid file.
			_PostedFile = Request.Files["upfile"];
			//对篡改后的非实体表单的处理
			if ( _PostedFile == null ) {
				return "上传失败，请选择你要上传的文件！";
			}
			//判断大小
			int _filesize = _PostedFile.ContentLength;
			// Integer division rounds down. With a limit of 2048, a file of 2,098,175 bytes gives
			// 2048 and passes, while 2,098,176 bytes gives 2049 and fails.
			if ( _filesize / 1024 > AllowSize ) {
				return "上传失败，文件的大小不能超过 " + AllowSize + " KB！";
			}
			//获取附件名称(不含路径)
			string _filename = _PostedFile.FileName;
			//为了防止直接绕过客户端javascript有效上传，此处也判断文件的实际大小
			if ( _filename.ToString() == string.Empty || _filesize == 0 ) {
				return "上传失败，请选择你要上传的文件！";
			}
			//判断文件类型
			int _dotindex = _filename.LastIndexOf(".");
			// The extension runs from the last "." and is lowercased, so "a.tar.GZ" gives ".gz". A
			// name without a dot gives an empty string, which never matches below.
			string _fileextname = _dotindex >= 0 ? _filename.Substring(_dotindex).ToLower() : string.Empty;
			string _allowtypes = AllowTypes;
			bool _passed = false;
			// Each allowed entry is trimmed before comparison, so a list like ".jpg | .gif" still
			// matches.
			foreach ( string _typestr in _allowtypes.Split('|') ) {
				if ( _fileextname.Length > 0 && _fileextname == _typestr.Trim() ) {
					_passed = true;
					break;
				}
			}
			if ( !_passed ) {
				return "上传失败，文件格式只能为：" + _allowtypes.Replace("|", " ") + " ！";
			}
			//判断附件原文件名长度
			_filename = _filename.Substring(_filename.LastIndexOf("\\") + 1);
			// The 40-unit limit is checked with Text.Len on the name left after cutting at the
			// last backslash, which removes any client directory part.
			if ( Text.Len(_filename) > 40 ) {
				return "附件原名过长，最多20个汉字或40个字母，请修改后再上传！";
			}
			//获取附件类型
			switch ( _fileextname ) {
				case ".gif":
				case ".png":
				case ".bmp":
				case ".jpg":
				case ".jpe":
				case ".jpeg":
					// The six image extensions map to 1. Every other allowed extension not listed
					// in the cases below falls to 2.
					_FileType = 1;
					break;
                case ".zip":
                    _FileType = 3;
                    break;
                case ".doc":
                case ".xls":
                case ".mdb":
                case ".ppt":
                    _FileType = 4;
                    break;
                case ".swf":
                    _FileType = 5;
                    break;
				default:
					_FileType = 2;
					break;
			}
			//去掉文件名中的方括号，避免与下载附件时使用的方括号无法区分
			_FileName = _filename.Replace("[", "【").Replace("]", "】").Replace(",", "，");
			//得到相对于论坛根目录的附件路径，以年月日_时分秒_毫秒格式保存，精确到毫秒
			DateTime _dt = DateTime.Now;
			// The name is the year, then month, day, hour, minute and second passed through
			// Text.AddZero, then the raw millisecond count, followed by the lowercased extension.
			_FilePath = FileSaveAtRoot + _dt.Year + Text.AddZero(_dt.Month) + Text.AddZero(_dt.Day) + "_" + Text.AddZero(_dt.Hour) + Text.AddZero(_dt.Minute) + Text.AddZero(_dt.Second) + "_" + _dt.Millisecond.ToString() + _fileextname;
			return string.Empty;
		}

		/// <summary>
		/// 输出相关提示信息并退出此页面的执行
		/// </summary>
		/// <param name="message">显示信息</param>
		private void Trace( string message, string scriptcode, bool showback ) {
			// Trace builds a full page and calls Response.End, which in ASP.NET aborts the
			// request. No code after a Trace call runs.
			var _sb = new StringBuilder();
			_sb.Append("\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">");
			_sb.Append("\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">");
			_sb.Append("\r\n<head>");
			_sb.Append("\r\n<title>上传文件</title>");
			_sb.Append("\r\n<link href=\"style/style.css\" rel=\"stylesheet\" type=\"text/css\" />");
			// scriptcode is inserted into the head unchanged; a null value appends nothing.
			_sb.Append(scriptcode);
			_sb.Append("\r\n</head>");
			_sb.Append("\r\n<body style=\"margin:0;padding:0;background:none;text-align:left;overflow:hidden;\">");
			_sb.Append("\r\n<table cellpadding=\"0\" cellspacing=\"0\" class=\"toptable\" style=\"width:100%;height:100%\">");
			_sb.Append("\r\n<tr><td style=\"font-size:12px\">");
			_sb.AppendFormat("{0}", message);
			if ( showback ) {
				_sb.Append(" &nbsp;<a href=\"upload.aspx\">[重新上传]</a>");
			}
			_sb.Append("\r\n</td></tr>");
			_sb.Append("\r\n</table>");
			_sb.Append("\r\n</body>");
			_sb.Append("\r\n</html>");
			System.Web.HttpContext.Current.Response.Write(_sb.ToString());
			System.Web.HttpContext.Current.Response.End();
		}
		#endregion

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

		/// <summary>
		/// 页面加载函数
		/// </summary>
		private void Page_Load( object sender, EventArgs e ) {
            StringBuilder _sb;
			// Type "ads" or "icons" selects a fixed extension list and folder with a 2048 KB
			// limit. When no type is given, the forum attachment settings from ConfigInfo are
			// used.
			if ( Fetch.Get("type") != string.Empty ) {
				switch ( Fetch.Get("type") ) {
					case "ads":
						_AllowTypes = ".jpg|.gif|.png|.bmp|.swf";
						_FileSaveAtRoot = "uploadfiles/ads/";
						break;
					case "icons":
						_AllowTypes = ".jpg|.gif|.png|.bmp";
						_FileSaveAtRoot = "uploadfiles/icons/";
						break;
				}
				_AllowSize = 2048;
			} else {
				_AllowSize = ConfigInfo.AllowAttachSize;
				_AllowTypes = ConfigInfo.AllowAttachType;
				_FileSaveAtRoot = ConfigInfo.UploadfilePath;
			}

			//如果没有选择要上传的文件
			if ( Request.Files.Count <= 0 ) {
                // No file part means this is the first visit, so the form is shown. Its action
                // carries ctrlid and type, URL-encoded, so the post back selects the same
                // settings.
                _sb = new StringBuilder();
				_sb.AppendFormat("\r\n<input type=\"hidden\" id=\"allowTypes\" value=\"{0}\" />", AllowTypes);
				_sb.AppendFormat("\r\n<form id=\"uploadform\" name=\"uploadform\" method=\"post\" action=\"upload.aspx?ctrlid={0}&type={1}\" enctype=\"multipart/form-data\" style=\"margin:0;padding:0\">", System.Web.HttpUtility.UrlEncode(Fetch.Get("ctrlid")), System.Web.HttpUtility.UrlEncode(Fetch.Get("type")));
				_sb.Append("\r\n<input type=\"file\" id=\"upfile\" name=\"upfile\" onfocus=\"IEvent('focus',this);\" onblur=\"IEvent('blur',this);\" onmouseover=\"IEvent('mouseover',this)\" onmouseout=\"IEvent('mouseout',this)\"  style=\"width:260px;height:23px;\" />");
				_sb.Append("\r\n<input type=\"submit\" id=\"submit\" name=\"submit\" class=\"button_off\" onmouseover=\"IEvent('mouseover',this)\" onmouseout=\"IEvent('mouseout',this)\"  runat=\"server\" value=\" 上传 \" onclick=\"return CheckUpload(this.form);\" />");
				_sb.Append("\r\n<br /><span style=\"font-size:12px\">文件大小限制为：" + AllowSize + " KB。<br />文件类型限制为：" + AllowTypes.Replace("|", " ") + "。</span>");
				_sb.Append("\r\n</form>");
				Trace(_sb.ToString(), "\r\n<script type=\"text/javascript\" src=\"scripts/common.js\"></script>", false);
			} else {
				// CheckPostedFile must run before SaveAs, because it is what fills _PostedFile and
				// _FilePath.
				string error = CheckPostedFile();
				if ( error != string.Empty ) {
					// Trace ends the response, so on an error neither the save nor the success
					// script below runs.
					Trace("<span style=\"font-size:14px\">" + error + "</span><br />", null, true);
				} else {
					// The path is mapped under "../../bbs/", which makes the stored _FilePath
					// relative to the bbs folder.
					_PostedFile.SaveAs(Fetch.MapPath("../../bbs/" + _FilePath));
				}

				_sb = new StringBuilder();
				_sb.Append("\r\n<script type=\"text/javascript\">");
				_sb.Append("\r\n<!--");
				// Both values are JavaScript-encoded for single-quoted literals. The parent page
				// must provide $ and an element with the ctrlid id.
				_sb.AppendFormat("\r\nparent.$('{0}').value = '{1}';", System.Web.HttpUtility.JavaScriptStringEncode(Fetch.Get("ctrlid")), System.Web.HttpUtility.JavaScriptStringEncode(_FilePath));	//返回保存后的附件路径
				// The parent's Uploadfile element is also shrunk to 30px, which fits the short
				// success message.
				_sb.Append("\r\nparent.$('Uploadfile').style.height = '30px';");
				_sb.Append("\r\n//-->");
				_sb.Append("\r\n</script>");
				Trace("<span style=\"font-size:14px\">恭喜，文件已成功上传！</span>", _sb.ToString(), false);
			}
		}
	}
}
