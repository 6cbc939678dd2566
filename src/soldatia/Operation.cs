/*
 * Writes back-office log rows and plain text files. SaveLog builds an Insert into Sys_Log from the
 * session's UserName_Back value, the last segment of the request URL, the given text, the current
 * time and the client IP. It escapes every text value through SqlEscape and returns the result of
 * ExecSql_Main. WriteFile replaces a file's contents.
 */
namespace soldatia
{
    using System;
    using System.IO;
    using System.Web;
    using obnoro;

    /// <summary>
    /// 运行记录操作模块
    /// </summary>
    public class Operation
    {
        /// <summary>
        /// 添加一条新记录
        /// </summary>
        /// <param name="s">操作记录内容</param>
        public static bool SaveLog( string s ) {
            // For a "URL" of "/admin/log.aspx", the split yields "", "admin", "log.aspx", and the
            // last element is used as L_Object.
            string _scriptname = HttpContext.Current.Request.ServerVariables["URL"].ToString();	//获取当前脚本的名称
            string[] _arrname = _scriptname.Split('/');											//分离出文件名
            // Session["UserName_Back"] must be set; ToString on a missing entry throws
            // NullReferenceException.
            string _operator = HttpContext.Current.Session["UserName_Back"].ToString();			//获得用户名
            string[] _sql = new string[11];
            _sql[0] = "Insert Into Sys_Log (L_Operator,L_Object,L_Content,L_Date,L_Ip) Values('";
            _sql[1] = SqlEscape(_operator);
            _sql[2] = "','";
            _sql[3] = SqlEscape(_arrname[_arrname.Length - 1]);
            _sql[4] = "','";
            _sql[5] = SqlEscape(s);
            _sql[6] = "','";
            // The date is formatted with the current culture's default format.
            _sql[7] = DateTime.Now.ToString();
            _sql[8] = "','";
            _sql[9] = SqlEscape(Fetch.UserIP);		//客户端IP
            _sql[10] = "')";
            if ( new Connection().ExecSql_Main(String.Concat(_sql)) ) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlEscape( string value ) {
            // Each single quote is doubled, so "it's" becomes "it''s" inside the quoted SQL
            // literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="sFileName">文件的完整物理路径</param>
        /// <param name="sFileContent">文件内容</param>
        public static void WriteFile( string sFileName, string sFileContent ) {
            if ( !File.Exists(sFileName) ) {
                File.Create(sFileName).Close();
            }
            // The StreamWriter(path) constructor overwrites any existing content and writes UTF-8
            // by default.
            StreamWriter sw = new StreamWriter(sFileName);
            sw.Write(sFileContent);
            sw.Close();
        }
    }
}
