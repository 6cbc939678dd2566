/*
 * Validates an uploaded HTTP file, then stores it and records it in the BBS_Upfile table. Save
 * first calls CheckPostedFile, which checks the size and extension limits from ConfigInfo. On
 * success it also fills the fields Save depends on: the extension, the category code and a
 * time-stamped relative path. Image files (category 1) go through soldatia.UploadImage when
 * EnableAddLogo is set, and every other file is written with SaveAs. Save then inserts a row and
 * reads back the newest id for the uploader. PostedFile must be set before Save, and the read-only
 * properties only hold meaningful values after a Save that returned an empty string.
 */
using System;
using System.Web;
using soldatia;
using obnoro;

namespace drameza
{
	/// <summary>
	/// Attachment 的摘要说明。
	/// </summary>
	public class Attachment
	{
		/// <summary>
		/// Lowercase extension including its dot (such as ".jpg"), or empty when the file name has
		/// no dot; CheckPostedFile fills it.
		/// </summary>
		private string ext    = "";
		/// <summary>
		/// CheckPostedFile first sets this to the time-stamp base, then overwrites it with the full
		/// relative path.
		/// </summary>
		private string ImgBigUpfileName  = "";
		private string ImgMinUpfileName  = "";
		/// <summary>
		/// 附件ID
		/// </summary>
		private int _attachid;
		/// <summary>
		/// 附件原名
		/// </summary>
		private string _attachName;
		/// <summary>
		/// 附件物理保存地址
		/// </summary>
		private string _attachPath;
		/// <summary>
		/// 附件上传保存物理目录
		/// </summary>
		private string _attachSaveAtRoot;
		/// <summary>
		/// 附件大小,单位:byte
		/// </summary>
		private long _attachSize;
		/// <summary>
		/// attachType
		/// </summary>
		private int _attachType;
		/// <summary>
		/// 上传的文件
		/// </summary>
		private HttpPostedFile _postedFile;

		/// <summary>
		/// Cached uploader, filled on first read of Uploader.
		/// </summary>
		private UserInfo _user;

		/// <summary>
		/// 逻辑处理
		/// </summary>
		/// <returns></returns>
		private string CheckPostedFile()
		{
			// Every check returns its message at once, so the extension, category and paths are
			// only set after all earlier checks have passed; the method returns an empty string on
			// success.
			if (_postedFile == null)
			{
				return "上传失败，请选择你要上传的文件！";
			}
	
			// ContentLength is in bytes, while the configured limit is in KB.
			_attachSize = _postedFile.ContentLength;
			
			long RealAttachSize = ConfigInfo.AllowAttachSize;
			// When Power is 3, the limit is raised to at least 2048 KB: a configured 1024 becomes
			// 2048, while 4096 stays 4096.
			if( Uploader.Power == 3)
			{
			
				RealAttachSize = Math.Max(RealAttachSize,2048);
			}
			// Integer division truncates, so 1,049,599 bytes gives 1024 and passes a 1024 KB
			// limit.
			if (_attachSize / 1024 > RealAttachSize)
			{
				return "上传失败，每次上传文件的大小不能超过 " + RealAttachSize.ToString() + " KB！";
			}
			
			string filename = _postedFile.FileName;

			// An empty upload gets past the size check (0 / 1024 = 0), so it is caught here.
			if( filename.ToString() == string.Empty || _attachSize == 0)
			{
				return "上传失败，请选择你要上传的文件！";
			}
		

			int dot = filename.LastIndexOf(".");
			// For example, "Photo.JPG" gives ".jpg". The match below is exact against trimmed
			// config entries, so entries must be lowercase and carry the dot.
			ext = dot >= 0 ? filename.Substring(dot).ToLower() : string.Empty;
			string AllowAttachType = ConfigInfo.AllowAttachType;
			string[] Types = AllowAttachType.Split("|".ToCharArray());
			bool bl = false;
			for (int i=0; i < Types.Length; i++)
			{
				// bl keeps the last comparison's result; break stops the loop on the first match
				// so it stays true.
				bl = (ext == Types[i].Trim()) ;
				if( bl  )
				{
					break;
				}
			}
			if(!bl)
			{
				return "上传失败，文件格式只能是：" + AllowAttachType.Replace("|"," ") + " ！";
			}

			// Keeps only the text after the last backslash; with no backslash LastIndexOf gives -1
			// and the whole name is kept.
			_attachName = filename.Substring(filename.LastIndexOf("\\") + 1);
			if( Text.Len(_attachName ) > 40 )
			{
				return "附件原名过长，最多20个汉字或40个字母，请修改后再上传！";
			}

			// Square brackets and commas become their full-width forms.
			_attachName = ReplaceDisabledChars(_attachName);
			// The category code is stored with the row, and Save uses code 1 to decide on the
			// image path.
			switch ( ext )
			{
				case ".gif":
				case ".png":
				case ".bmp":
				case ".jpg":
				case ".jpe":
				case ".jpeg":
					_attachType = 1;
					break;
				case ".zip":
					_attachType = 3;
					break;
				case ".doc":
				case ".xls":
				case ".mdb":
				case ".ppt":
					_attachType = 4;
					break;
				case ".swf":
					_attachType = 5;
					break;
				default:
					_attachType = 2;
					break;
			}
		
			// An empty result signals that the folder could not be created.
			_attachSaveAtRoot = UtilityHandler.CreateAttachFolder();
			if(_attachSaveAtRoot == string.Empty)
			{
				return "创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”&nbsp; <a href=\"javascript:alert('论坛没有足够的权限创建文件夹，需要目录bbs/" + ConfigInfo.UploadfilePath.Replace("\\","\\\\") + "及其所有上级目录目录具有“列出文件夹”权限。如无法配置该权限，请到论坛后台管理在论坛设置中将“AttachSaveAt”选为固定位置。')\">[详细]</a>";
			}

			DateTime d = DateTime.Now;
			// Base name is the year, zero-padded month, day, hour, minute and second, then the
			// unpadded millisecond.
			ImgBigUpfileName = d.Year + Text.AddZero(d.Month) + Text.AddZero(d.Day) + "_" + Text.AddZero(d.Hour) + Text.AddZero(d.Minute) + Text.AddZero(d.Second) + "_" + d.Millisecond.ToString();
			ImgMinUpfileName = _attachSaveAtRoot + ImgBigUpfileName + "-i-" + ext;
			// Relative to UploadfilePath; Save prepends that directory.
			_attachPath = _attachSaveAtRoot + ImgBigUpfileName + ext;
			ImgBigUpfileName = _attachPath ;

			return string.Empty;
		}

		private string ReplaceDisabledChars(string s)
		{
			return s.Replace("[","【").Replace("]","】").Replace( "," , "，" );
		}

		/// <summary>
		/// Save 的摘要说明。
		/// </summary>
		/// <returns></returns>
		public string Save()
		{
			// CheckPostedFile must run first, because it fills _attachPath and _attachType.
			string s = CheckPostedFile();
			if ( s != string.Empty )
					return  s;

			//---------------------------图片处理---------------------------------

			 if ( bool.Parse(Config.Settings["EnableAddLogo"]) && _attachType == 1)
			{
			

				soldatia.UploadImage img = new soldatia.UploadImage();
				img.file=_postedFile;
				img.path=ConfigInfo.UploadfilePath+_attachPath;
				img.mod=int.Parse(Config.Settings["LogoPace"].ToString());
				img.add=int.Parse(Config.Settings["AddLogoMod"].ToString());
				img.zoom=Convert.ToBoolean(Config.Settings["KeepPics"].ToString());
				img.zoompics=Config.Settings["KeppPicsSize"].ToString();
				img.view=false;
				img.viewpics="10,10";
				img.padding=1;
				img.text=Config.Settings["AddText"].ToString();
				img.textwh=Config.Settings["AddTextInfo"].ToString();
				img.font=Config.Settings["AddTextFace"].ToString();
				img.size=int.Parse(Config.Settings["AddTextSize"].ToString());
				img.colorstring=Config.Settings["AddTextColor"].ToString();
				img.modpics=Config.Settings["LogoPace0"].ToString();
				img.Save();
			}
			else
			{
				// MapPath turns the relative upload path into a physical path for SaveAs.
				_postedFile.SaveAs(Fetch.MapPath(ConfigInfo.UploadfilePath + _attachPath));
			}
			
			Connection conn = new Connection();
			// The type and size are written as quoted text values, and the time is the server's
			// current local time.
			conn.ExecSql("Insert Into BBS_Upfile (F_UserName,F_Name,F_Path,F_Type,F_Size,F_DT) Values ('" 
				+ Text.SqlEncode(Uploader.UserName) + "','"
				+ Text.SqlEncode(_attachName) + "','"
				+ _attachPath + "','"
				+ _attachType + "','"
				+ _attachSize + "','"
				+ DateTime.Now.ToString() + "')");

			// Takes the largest F_Id for this user name as the id of the row just inserted.
			_attachid = new Connection().GetiScalar("Select F_Id From BBS_Upfile Where F_UserName = '" + Text.SqlEncode(Uploader.UserName) + "' Order By F_Id Desc");
			return string.Empty;
		}

		/// <summary>
		/// AttachId 的摘要说明。
		/// </summary>
		public int AttachId
		{
			get { return _attachid; }
		}

		/// <summary>
		/// AttachName 的摘要说明。
		/// </summary>
		public string AttachName
		{
			get { return _attachName; }
			set { _attachName = value; }
		}
		/// <summary>
		/// AttachPath 的摘要说明。
		/// </summary>
		public string AttachPath
		{
			get { return _attachPath; }
		}

		/// <summary>
		/// AttachExt 的摘要说明。
		/// </summary>
		public string AttachExt
		{
			get { return ext; }
		}

		/// <summary>
		/// AttachSaveAtRoot 的摘要说明。
		/// </summary>
		public string AttachSaveAtRoot
		{
			get { return _attachSaveAtRoot; }
		}

		/// <summary>
		/// AttachSize 的摘要说明。
		/// </summary>
		public long AttachSize
		{
			get { return _attachSize; }
		}

		/// <summary>
		/// AttachType 的摘要说明。
		/// </summary>
		public int AttachType
		{
			get { return _attachType; }
		}

		/// <summary>
		/// PostedFile 的摘要说明。
		/// </summary>
		public HttpPostedFile PostedFile
		{
			get { return _postedFile; }
			set { _postedFile = value; }
		}

		/// <summary>
		/// Uploader 的摘要说明。
		/// </summary>
		public UserInfo Uploader
		{
			// Defaults lazily to UserInfo.Current; the setter lets a caller supply another user
			// instead.
			get 
			{ 
				if( _user == null )
				{
					_user = UserInfo.Current;
				}
				return _user; 
			}
			set { _user = value; }
		}
	}
}
