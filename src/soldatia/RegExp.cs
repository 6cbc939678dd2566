namespace soldatia
{
	using System.Text.RegularExpressions;

	/// <summary>
	/// 正则表达式验证
	/// </summary>
	public class RegExp
	{
		/// <summary>
		/// 是否为非空的数字串
		/// </summary>
		public static bool IsNumeric( string s ) {
			return s != null && Regex.IsMatch(s, "^[0-9]+$");
		}
	}
}
