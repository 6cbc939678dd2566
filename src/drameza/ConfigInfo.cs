/*
 * Exposes the forum's settings as static typed properties over Config.Settings. Each getter reads
 * its key on every access and returns a built-in default when the stored value equals
 * string.Empty. Otherwise it returns the text, or converts it with Convert.ToInt32 or
 * Convert.ToBoolean, which throw on text that is not a number or a boolean. A null setting is not
 * equal to string.Empty. String properties therefore return null for it, integer ones give 0 and
 * boolean ones give false. Some keys differ from the property names, for example BoardPageSize
 * reads PageSizeOfTopics and SkinPath reads SkinName.
 */
using System;
using System.Web;
using soldatia;

namespace drameza
{
	/// <summary>
	/// Summary description for ConfigInfo.
	/// </summary>
	public class ConfigInfo
	{
		/// <summary>
		/// Holds no state; every member is static, so an instance is never needed.
		/// </summary>
		public ConfigInfo()
		{
		}

		/// <summary>
		/// 论坛名称
		/// </summary>
		public static string bbsName
		{
			get
			{
				// Nothing is cached here; each read goes back to Config.Settings.
				string strResult = "BBS";
				if( Config.Settings["bbsName"] != string.Empty)
				{
					strResult = Config.Settings["bbsName"];
				}
				return strResult;
			}
		}

		/// <summary>
		/// 网站图片
		/// </summary>
		public static string bbsLogo
		{
			get
			{
				string val = "images/logo.gif";
				if( Config.Settings["bbsLogo"] != string.Empty)
				{
					val = Config.Settings["bbsLogo"];
				}
				return val;
			}
		}
		/// <summary>
		/// MetaKeyWords
		/// </summary>
		public static string MetaKeyWords
		{
			get
			{
				// Unlike bbsName, the default is null, so callers of MetaKeyWords, MetaDescription
				// and MasterEmail must handle null.
				string val = null;
				if( Config.Settings["MetaKeyWords"] != string.Empty)
				{
					val = Config.Settings["MetaKeyWords"];
				}
				return val;
			}
		}

		/// <summary>
		/// MetaDescription
		/// </summary>
		public static string MetaDescription
		{
			get
			{
				string val = null;
				if( Config.Settings["MetaDescription"] != string.Empty)
				{
					val = Config.Settings["MetaDescription"];
				}
				return val;
			}
		}

		/// <summary>
		/// 管理员电子邮件
		/// </summary>
		public static string MasterEmail
		{
			get
			{
				string val = null;
				if( Config.Settings["MasterEmail"] != string.Empty)
				{
					val = Config.Settings["MasterEmail"];
				}
				return val;
			}
		}
		/// <summary>
		/// 论坛屏蔽词
		/// </summary>
		public static string BadWords
		{
			get
			{
				// Pipe-separated default list, used only when the BadWords setting is empty.
				string val = "妈的|你妈|他妈|妈b|妈比|我日|我操|法轮|fuck|shit";
				if( Config.Settings["BadWords"] != string.Empty)
				{
					val = Config.Settings["BadWords"];
				}
				return val;
			}
		}
		/// <summary>
		/// 当前皮肤
		/// </summary>
		public static string SkinPath
		{
			get
			{
				string val = null;
				if(Config.Settings["SkinName"] != string.Empty)
				{
					val = Config.Settings["SkinName"];
				}
				else
				{
					val = "default";
				}
				// For example, SkinName "blue" gives "skins/blue/", and an empty setting gives
				// "skins/default/".
				string skin = "skins/" + val + "/";
				return skin;
			}
		}

		/// <summary>
		/// 附件上传目录
		/// </summary>
		public static string UploadfilePath
		{
			get
			{
				// The trailing slash matters: Attachment joins this directly to a relative path
				// with no separator in between.
				string val = "uploadfiles/attachs/";
				if( Config.Settings["UploadfilePath"] != string.Empty)
				{
					val = Config.Settings["UploadfilePath"];
				}
				return val;
			}
		}

		/// <summary>
		/// 表情图片目录
		/// </summary>
		public static string UploadfacePath
		{
			get
			{
				string val = "uploadfiles/faces/";
				if( Config.Settings["UploadfacePath"] != string.Empty)
				{
					val = Config.Settings["UploadfacePath"];
				}
				return val;
			}
		}

		/// <summary>
		/// 可以上传的附件类型
		/// </summary>
		public static string AllowAttachType
		{
			get
			{
				// Attachment splits this on "|" and compares each trimmed entry to a lowercased,
				// dotted extension, so an entry such as ".JPG" never matches.
				string val = ".zip|.rar|.jpg|.gif|.png|.bmp";
				if( Config.Settings["AllowAttachType"] != string.Empty)
				{
					val = Config.Settings["AllowAttachType"];
				}
				return val;
			}
		}
		/// <summary>
		/// 附件保存模式 "YYYYMMDD","YYYYMM","YYMMDD","YYYY","YYMM","YYYY年MM月"
		/// </summary>
		public static string AttachSaveAt
		{
			get
			{
				// Default folder pattern; the summary above lists the other accepted modes.
				string val = "YYYYMM";
				if( Config.Settings["AttachSaveAt"] != string.Empty)
				{
					val = Config.Settings["AttachSaveAt"];
				}
				return val;
			}
		}
		/// <summary>
		/// 允许上传附件大小 单位KB
		/// </summary>
		public static int AllowAttachSize
		{
			get
			{
				// In KB; Attachment compares it with the file's byte size divided by 1024, and may
				// raise it to 2048 for some uploaders.
				int val = 1024;
				if( Config.Settings["AllowAttachSize"] != string.Empty)
				{
					// Throws FormatException if the setting is not a whole number.
					val = System.Convert.ToInt32(Config.Settings["AllowAttachSize"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 允许上传附件所需要的最少经验
		/// </summary>
		public static int UploadRequireExp
		{
			get
			{
				// Minimum experience an account needs before it may upload, defaulting to 100.
				int val = 100;
				if( Config.Settings["UploadRequireExp"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["UploadRequireExp"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 论坛默认每页主题数
		/// </summary>
		public static int BoardPageSize
		{
			get
			{
				int val = 10;
				// Key name differs from the property name; the same holds for ReplyPageSize and
				// SearchPageSize.
				if( Config.Settings["PageSizeOfTopics"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["PageSizeOfTopics"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 主题回复默认每页主题数
		/// </summary>
		public static int ReplyPageSize
		{
			get
			{
				int val = 10;
				if( Config.Settings["PageSizeOfReplies"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["PageSizeOfReplies"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 搜索结果每页主题数
		/// </summary>
		public static int SearchPageSize
		{
			get
			{
				int val = 10;
				if( Config.Settings["PageSizeOfSearchs"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["PageSizeOfSearchs"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 主题标题最大长度
		/// </summary>
		public static int TopicTitleLength
		{
			get
			{
				int val = 50;
				if( Config.Settings["TopicTitleLength"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["TopicTitleLength"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 主题内容最大长度
		/// </summary>
		public static int TopicContentLength
		{
			get
			{
				// Default maximum topic content length, applied when the setting is empty.
				int val = 323835;
				if( Config.Settings["TopicContentLength"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["TopicContentLength"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 回复主题增加的点数
		/// </summary>
		public static int ExperienceAddReply
		{
			get
			{
				// Points added for a reply; the following properties give the points for topics
				// and logins and the points deducted for deletions.
				int val = 2;
				if( Config.Settings["ExperienceAddReply"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["ExperienceAddReply"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 发表新主题增加的点数
		/// </summary>
		public static int ExperienceAddTopic
		{
			get
			{
				int val = 5;
				if( Config.Settings["ExperienceAddTopic"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["ExperienceAddTopic"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 登录论坛增加的点数
		/// </summary>
		public static int ExperienceLogin
		{
			get
			{
				int val = 2;
				if( Config.Settings["ExperienceLogin"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["ExperienceLogin"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 删除回复扣除的点数
		/// </summary>
		public static int ExperienceDeleteReply
		{
			get
			{
				int val = 5;
				if( Config.Settings["ExperienceDeleteReply"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["ExperienceDeleteReply"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 删除主题扣除的点数
		/// </summary>
		public static int ExperienceDeleteTopic
		{
			get
			{
				int val = 10;
				if( Config.Settings["ExperienceDeleteTopic"] != string.Empty)
				{
					val = System.Convert.ToInt32(Config.Settings["ExperienceDeleteTopic"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 论坛顶部显示广告
		/// </summary>
		public static bool ShowHeaderAds
		{
			get
			{
				// Convert.ToBoolean accepts "true"/"false" in any case and throws on other text.
				bool val = true;
				if( Config.Settings["ShowHeaderAds"] != string.Empty)
				{
					val = System.Convert.ToBoolean(Config.Settings["ShowHeaderAds"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 是否显示友情链接
		/// </summary>
		public static bool ShowFrienklink
		{
			get
			{
				bool val = true;
				if( Config.Settings["ShowFrienklink"] != string.Empty)
				{
					val = System.Convert.ToBoolean(Config.Settings["ShowFrienklink"]);
				}
				return val;
			}
		}

		/// <summary>
		/// 是否显示公告
		/// </summary>
		public static bool ShowAnnouncement
		{
			get
			{
				bool val = true;
				if( Config.Settings["ShowAnnouncement"] != string.Empty)
				{
					val = System.Convert.ToBoolean(Config.Settings["ShowAnnouncement"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 版主及以上用户发表帖子免审
		/// </summary>
		public static bool TopicAudit
		{
			get
			{
				// Defaults to off, unlike the display flags around it, which default to true.
				bool val = false;
				if( Config.Settings["TopicAudit"] != string.Empty)
				{
					val = System.Convert.ToBoolean(Config.Settings["TopicAudit"]);
				}
				return val;
			}
		}
		/// <summary>
		/// 主题显示是否显示回复人
		/// </summary>
		public static bool ShowLastModifyUser
		{
			get
			{
				bool val = true;
				if( Config.Settings["ShowLastModifyUser"] != string.Empty)
				{
					val = System.Convert.ToBoolean(Config.Settings["ShowLastModifyUser"]);
				}
				return val;
			}
		}
        /// <summary>
        /// 程序运行时间
        /// </summary>
        public static DateTime StartRunTime
        {
            get
            {
                // Ignores configuration and always returns default(DateTime), that is
                // DateTime.MinValue.
                return default(DateTime);
            }
        }

        /// <summary>
        /// Fixed name of the custom configuration file.
        /// </summary>
        public static string CustomConfigFile { get { return "bbs.config"; } }
	}	
}
