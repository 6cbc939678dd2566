/*
 * Web helpers: one gives the absolute gap between two DateTimes as days-and-hours text, and one
 * builds an upload file name from the current tick count plus the file's lowercased extension.
 */
using System;
using System.IO;
using obnoro;
using soldatia;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;
namespace WEB
{
	public class FUNC
	{
		public FUNC()
		{
		}
		//计算两个日期相差时间
		public string DateDiff(DateTime DateTime1, DateTime DateTime2)
		{
			string dateDiff = null;
			try
			{
				TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
				TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
				// Duration makes argument order irrelevant; a 50-hour gap renders as 2 days and 2
				// hours, and minutes are dropped.
				TimeSpan ts = ts1.Subtract(ts2).Duration();
				dateDiff = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小时";
			}
			catch
			{
			}
			return dateDiff;
		}
		//文件上传 使用日期作为文件名
		public string FileName(FileUpload FU)
		{
			DateTime a=System.DateTime.Now;
			//文件名
			string FileName = Path.GetExtension(FU.FileName).ToLower();
			string FS = a.Ticks.ToString();
			return FS + FileName;
		}
	}
}
