/*
 * Throw discards any buffered output and writes a minimal page showing the HTML-encoded message.
 * It then ends the response, so code after the call does not run.
 */
namespace soldatia
{
	using System.Web;

	/// <summary>
	/// 输出提示信息并结束页面
	/// </summary>
	public class Terminator
	{
		public void Throw( string message ) {
			HttpResponse _response = HttpContext.Current.Response;
			_response.Clear();
			_response.Write("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">"
				+ "\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n<head>\r\n<title>系统提示</title>\r\n</head>"
				+ "\r\n<body>\r\n<div style=\"margin:20px;font-size:12px\">" + HttpUtility.HtmlEncode(message) + "</div>\r\n</body>\r\n</html>");
			_response.End();
		}
	}
}
