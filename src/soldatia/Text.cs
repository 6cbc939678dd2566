namespace soldatia
{
	using System;
	using System.Web;

	/// <summary>
	/// 文本处理
	/// </summary>
	public class Text
	{
		private static readonly Random _random = new Random();

		/// <summary>
		/// 补足两位数字，如 5 为 05
		/// </summary>
		public static string AddZero( int n ) {
			return n.ToString("00");
		}

		/// <summary>
		/// 从 from 到 to 经过的整单位数（day、hour、minute、second）
		/// </summary>
		public static int DateDiff( DateTime from, DateTime to, string unit ) {
			TimeSpan _ts = to - from;
			switch ( unit.ToLower() ) {
				case "hour":
					return (int)Math.Floor(_ts.TotalHours);
				case "minute":
					return (int)Math.Floor(_ts.TotalMinutes);
				case "second":
					return (int)Math.Floor(_ts.TotalSeconds);
				default:
					return (int)Math.Floor(_ts.TotalDays);
			}
		}

		/// <summary>
		/// 当前时间的数字形式，short 为 yyMMddHHmmss，其他为 yyyyMMddHHmmssfff
		/// </summary>
		public static string GetDateTime( string form ) {
			return DateTime.Now.ToString(form == "short" ? "yyMMddHHmmss" : "yyyyMMddHHmmssfff");
		}

		/// <summary>
		/// n 位随机数字
		/// </summary>
		public static string RandomNumber( int n ) {
			string _s = string.Empty;
			lock ( _random ) {
				for ( int i = 0; i < n; i++ ) {
					_s += _random.Next(0, 10).ToString();
				}
			}
			return _s;
		}

		public static string HtmlDecode( string s ) {
			return HttpUtility.HtmlDecode(s);
		}

		/// <summary>
		/// 放入 XML/HTML 元素内容的文本编码
		/// </summary>
		public static string TextEncode( string s ) {
			return HttpUtility.HtmlEncode(s);
		}

		/// <summary>
		/// 取左边 n 个字符
		/// </summary>
		public static string Left( string s, int n, bool flag ) {
			return s.Length > n ? s.Substring(0, n) : s;
		}

		/// <summary>
		/// 显示宽度，一个汉字计为两个字母
		/// </summary>
		public static int Len( string s ) {
			int _len = 0;
			foreach ( char c in s ) {
				_len += c > 255 ? 2 : 1;
			}
			return _len;
		}

		/// <summary>
		/// 转义 SQL 字符串中的单引号
		/// </summary>
		public static string SqlEncode( string s ) {
			return s == null ? null : s.Replace("'", "''");
		}

		public static string JoinString( params string[] s ) {
			return string.Concat(s);
		}

		/// <summary>
		/// 不小于最大值的整数刻度，用作图表的纵轴最大值，如 42 为 50，123 为 200
		/// </summary>
		public static string LargerValue( string s ) {
			int _max = Convert.ToInt32(s);
			int _step = 10;
			while ( _step * 10 <= _max ) {
				_step *= 10;
			}
			return Math.Max((_max + _step - 1) / _step * _step, _step).ToString();
		}
	}
}
