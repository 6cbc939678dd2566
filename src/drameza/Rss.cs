/*
 * Serves an RSS 2.0 feed of the 30 newest non-deleted topics, either forum-wide or for one board.
 * The constructor takes the board id from the "bid" query value, with -1 meaning the whole forum,
 * and the page's folder URL. Page_Load uses these to build the channel header, query the topics
 * and write the XML by hand in gb2312. RenderItem writes each row, and the response is ended so
 * nothing else follows the XML.
 */
using System;
using System.Data;
using soldatia;
using obnoro;

namespace drameza
{
	/// <summary>
	/// Rss 的摘要说明。
	/// </summary>
	public class Rss : System.Web.UI.Page
	{
		/// <summary>
		/// 版面ID
		/// </summary>
		private int _boardid;
		/// <summary>
		/// 当前URl
		/// </summary>
		private string _url;

		public Rss()
		{
			// The scheme is always http, and the port is left out only when it is 80.
			string url = "http://" + Context.Request.Url.Host.ToLower() + ( 80 == Context.Request.Url.Port ? string.Empty : ":" + Context.Request.Url.Port.ToString()) + Fetch.RawUrl;
			// The folder of the page, taken from the address before its query string.
			_url = url.Substring(0,url.Split('?')[0].LastIndexOf("/") + 1);
			// For example, "bid=12" gives 12, while a missing or non-numeric value gives -1.
			if( RegExp.IsNumeric( Fetch.Get("bid") ))
			{
				_boardid = int.Parse(Fetch.Get("bid"));
			}
			else
				_boardid = -1;
		}
		/// <summary>
		/// Title and link are escaped with Text.TextEncode; the description goes into CDATA, with
		/// any "]]&gt;" split across two sections so the block cannot end early.
		/// </summary>
		private void RenderItem( string title,DateTime pubDate,string description,int topicid)
		{
			Response.Write("\t\t<item>\r\n");
			Response.Write("\t\t\t<title>" + Text.TextEncode(title) + "</title>\r\n");
			// "g" is the culture-dependent short date and time format.
			Response.Write("\t\t\t<pubDate>" + pubDate.ToString("g") + "</pubDate>\r\n");
			Response.Write("\t\t\t<description><![CDATA[" + (description ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>") + "]]></description>\r\n");
			Response.Write("\t\t\t<link>" + Text.TextEncode(_url + "topic.aspx?tid=" + topicid) + "</link>\r\n");
			Response.Write("\t\t</item>\r\n");
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Attaches Page_Load before the base OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			string title,link,description;
			Connection conn = new Connection();

			if( _boardid == -1 )
			{
				title = ConfigInfo.bbsName + "最新主题";
				link = _url + "index.aspx";
				description = ConfigInfo.bbsName + "最新发表的30个主题";
			}
			else
			{
				// The id is safe to embed here because the constructor only accepts numeric
				// values.
				string boardname = conn.GetScalar("Select B_Text From BBS_Board Where B_Id = " + _boardid);
				title = ConfigInfo.bbsName + boardname + "最新主题";
				link = _url + "board.aspx?bid=" + _boardid;
				description = ConfigInfo.bbsName + boardname + "版面最新发表的30个主题";
			}
			
			Response.ContentType = "text/xml";
			// Set to match the encoding named in the XML declaration below.
			Response.ContentEncoding = System.Text.Encoding.GetEncoding("gb2312");
			Response.Write("<?xml version=\"1.0\" encoding=\"gb2312\" ?>\r\n");
			Response.Write("<rss version=\"2.0\">\r\n");
			Response.Write("\t<channel>\r\n");
			Response.Write("\t\t<title>" + Text.TextEncode(title) + "</title>\r\n");
			Response.Write("\t\t<link>" + Text.TextEncode(link) + "</link>\r\n");
			Response.Write("\t\t<description>" + Text.TextEncode(description) + "</description>\r\n");
			Response.Write("\t\t<language>zh-cn</language>\r\n");

			// The join with BBS_Board leaves out topics whose board row does not exist.
			string sql = "Select Top 30 T.T_Id, T.T_Title, T.T_PostDT, T.T_Content From BBS_Topic T, BBS_Board B Where T.T_Bid = B.B_Id And T.T_IsDelete = 0";
			if( _boardid != -1 )
			{
				sql += " And T.T_Bid = " + _boardid;
			}
			sql += " Order By T.T_Id Desc";
			DataTable dt = conn.GetDataTable( sql );
			
			for( int i = 0;i < dt.Rows.Count;i++ )
			{
				// Content is cut by Text.Left to 250 before HTML-decoding; the casts expect
				// T_PostDT to be a DateTime and T_Id an int.
				this.RenderItem(dt.Rows[i]["T_Title"].ToString(),(DateTime)dt.Rows[i]["T_PostDT"],Text.HtmlDecode(Text.Left( dt.Rows[i]["T_Content"].ToString(),250,false )),(int)dt.Rows[i]["T_Id"]);
			}
			dt.Dispose();
			Response.Write("\t</channel>\r\n</rss>");
			// Ends the response so that no page markup follows the XML.
			Response.End();
		}
	}
}
