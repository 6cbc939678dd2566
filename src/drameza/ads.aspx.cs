/*
 * Serves a small page that shows one randomly chosen ad from ads.xml. The constructor resolves the
 * file path. Page_Load scans the XML and collects the text of the Name, Value and Linkurl elements
 * found at depth 2 into three "|"-joined strings, then strips the trailing "|". It embeds the
 * strings in an inline script, which splits them back into parallel arrays, picks one index and
 * writes an image link or an swf object into the content div. Ads line up by index, so each entry
 * needs all three elements for the arrays to stay aligned.
 */
namespace drameza
{
	using System;
    using System.Xml;

	/// <summary>
	/// ads 的摘要说明。
	/// </summary>
	public class Ads : System.Web.UI.Page
	{
		/// <summary>
		/// Physical path of ads.xml, resolved through Fetch.MapPath once for each page instance.
		/// </summary>
		private string _adfilepath;

		public Ads() {
            _adfilepath = soldatia.Fetch.MapPath("ads.xml");
		}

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

        protected void Page_Load( object sender, System.EventArgs e )
        {
            string adname = null;   //提取的广告名称，以"|"分隔
            string advalue = null;  //提取的广告名称对应的广告地址，以"|"分隔
            string adlinkurl = null;//提取的广告名称对应的广告链接地址，以"|"分隔

            XmlTextReader xtr = null;   //Xml读取类
            try
            {
                xtr = new XmlTextReader(_adfilepath);
                // With XmlResolver set to null, external resources referenced from the file are
                // not fetched while reading.
                xtr.XmlResolver = null;
                xtr.WhitespaceHandling = WhitespaceHandling.None;
                // MoveToContent stops on the root element. The root is therefore depth 0, each ad
                // entry is depth 1 and its fields are depth 2.
                xtr.MoveToContent();            //移动到内容
                while ( xtr.Read() )
                {
                    // Only start elements at depth 2 are taken. ReadString consumes the element's
                    // text, and the loop's next Read continues after it.
                    if ( xtr.Depth == 2 && xtr.IsStartElement() ) {
                        if ( xtr.Name == "Name" ) {
                            // Each value gets a trailing "|", so names A and B build "A|B|". A
                            // string stays null if no such element was seen.
                            adname += xtr.ReadString() + "|";
                        }
                        if ( xtr.Name == "Value" ) {
                            advalue += xtr.ReadString() + "|";
                        }
                        if ( xtr.Name == "Linkurl" ) {
                            adlinkurl += xtr.ReadString() + "|";
                        }
                    }
                }
            }
            catch ( Exception ex ) {
                // Any open or parse error is handed to Terminator().Throw with the exception
                // message.
                new soldatia.Terminator().Throw(ex.Message);                //输出错误信息
            }
            finally
            {
                // The finally block closes the reader whether or not reading failed.
                if ( xtr != null ) {
                    xtr.Close();
                    xtr = null;
                }
            }

            //去除提取内容后的最后字符"|"，文件中没有广告时为空
            adname = adname?.Substring(0, adname.LastIndexOf("|"));
            advalue = advalue?.Substring(0, advalue.LastIndexOf("|"));
            adlinkurl = adlinkurl?.Substring(0, adlinkurl.LastIndexOf("|"));

            // This htmlcode is the C# output buffer. The script written below declares its own
            // JavaScript variable with the same name.
            string htmlcode = null;     //用于输出的html内容
            htmlcode += "\r\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
            htmlcode += "\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">";
            htmlcode += "\r\n<head>";
            htmlcode += "\r\n<title>论坛广告 - " + ConfigInfo.bbsName + "</title>";
            htmlcode += "\r\n</head>";
            htmlcode += "\r\n<body style=\"margin:0;padding:0\">";
            htmlcode += "\r\n<div id=\"content\"></div>";
            htmlcode += "\r\n<script type=\"text/javascript\">";
            htmlcode += "\r\n<!--";
            // JavaScriptStringEncode escapes quotes and backslashes so each joined value stays
            // inside its single-quoted literal. A null value encodes as an empty string, which
            // split turns into a single empty entry.
            htmlcode += "\r\nvar _adname = '" + System.Web.HttpUtility.JavaScriptStringEncode(adname) + "';";                  //广告名称，与文件中对应关系
            htmlcode += "\r\nvar adname = _adname.split(\"|\")";                //按"|"分割并存入数组中
            htmlcode += "\r\nvar _advalue = '" + System.Web.HttpUtility.JavaScriptStringEncode(advalue) + "';";               //广告地址
            htmlcode += "\r\nvar advalue = _advalue.split(\"|\")";              //按"|"分割并存入数组中
            htmlcode += "\r\nvar _adlinkurl = '" + System.Web.HttpUtility.JavaScriptStringEncode(adlinkurl) + "';";            //连接地址
            htmlcode += "\r\nvar adlinkurl = _adlinkurl.split(\"|\")";          //按"|"分割并存入数组中
            htmlcode += "\r\nvar swfwidth = 468;";                              //广告宽
            htmlcode += "\r\nvar swfheight = 60;";                              //广告高
            // Math.round skews the choice. With three ads, random*2 rounds to 0 for [0,0.5), to 1
            // for [0.5,1.5) and to 2 for [1.5,2), so the first and last ads are picked half as
            // often as the middle one.
            htmlcode += "\r\nvar rndNum = Math.round(Math.random() * (advalue.length-1));";
            // The extension runs from the last "." of the chosen Value and is lowercased, so
            // "banner.GIF" gives ".gif".
            htmlcode += "\r\nvar extension = advalue[rndNum].substr(advalue[rndNum].lastIndexOf(\".\")).toLowerCase();";
            // Only .png, .gif, .jpg and .bmp build an image link wrapped in the matching Linkurl.
            // The Name becomes the alt text.
            htmlcode += "\r\nif (extension == '.png' || extension == '.gif' || extension == '.jpg' || extension == '.bmp'){";
            htmlcode += "\r\n\thtmlcode = '<a href=\"'+adlinkurl[rndNum]+'\" target=\"_blank\"><img src=\"'+advalue[rndNum]+'\" border=\"0\" alt=\"'+adname[rndNum]+'\" /></a>';";
            htmlcode += "\r\n}else if (extension == '.swf'){";
            // The swf branch writes both an object and an embed tag, and both use the fixed 468×60
            // size from swfwidth and swfheight.
            htmlcode += "\r\n\thtmlcode = '<object classid=\"clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" codebase=\"http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=5,0,0,0\" width=\"'+swfwidth+'\" height=\"'+swfheight+'\"><param name=movie value=\"'+advalue[rndNum]+'\"><PARAM NAME=\"wmode\" value=\"opaque\"><param name=\"quality\" value=\"high\"><embed src=\"'+advalue[rndNum]+'\" quality=\"high\" pluginspage=\"http://www.macromedia.com/shockwave/download/index.cgi?P1_Prod_Version=ShockwaveFlash\" type=\"application/x-shockwave-flash\" width=\"'+swfwidth+'\" height=\"'+swfheight+'\"></embed></object>';";
            htmlcode += "\r\n}";
            htmlcode += "\r\ndocument.getElementById('content').innerHTML = htmlcode;";
            htmlcode += "\r\n//-->";
            htmlcode += "\r\n</script>";
            htmlcode += "\r\n</body>";
            htmlcode += "\r\n</html>";
            Response.Write(htmlcode);
            // Response.End stops the request once the page is written.
            Response.End();
        }
	}
}
