/*
 * Serves a captcha image as JPEG. Page_Load reads size, font and noise options from the query
 * through FillImageProperties, then GenerateCodeImage draws dashed noise lines and four random
 * characters, each in its own colour, and stores the expected answer, lowercased, in session under
 * "verification". ModeType, read from the query with a default of 2, picks the answer: mode 1 is
 * all four characters, mode 2 is every character of one randomly chosen class with a hint drawn on
 * the image, and mode 3 is the characters that share a repeated colour.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using soldatia;

namespace soldatia {
	/// <summary>
	/// ImageCode 的摘要说明。
	/// </summary>
	public class ImageCode : System.Web.UI.Page {
		public ImageCode() {
			if (Config.Settings["CheckText"] != string.Empty)
				_checktext = Config.Settings["CheckText"];
			else _checktext = "123456789abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ";
		}

		/// <summary>
		/// Numeric fields change only when the query value passes RegExp.IsNumeric. Width, height
		/// and impurity are capped only from above, at 300, 300 and 30, and fontsize has no cap.
		/// Bold and italic change only when the parameter is present, and then any text other than
		/// "true", in any case, turns the style off.
		/// </summary>
		private void FillImageProperties() {
			string str = string.Empty;
			str = Fetch.Get("width");
			if (RegExp.IsNumeric(str))
				_width = int.Parse(str);
			if (_width > 300)
				_width = 300;
			str = Fetch.Get("height");
			if (RegExp.IsNumeric(str))
				_height = int.Parse(str);
			if (_height > 300)
				_height = 300;
			str = Fetch.Get("fontsize");
			if (RegExp.IsNumeric(str))
				_fontSize = int.Parse(str);
			str = Fetch.Get("fontfamily");
			if (str.Length > 0)
				_fontFamily = str;
			str = Fetch.Get("bold").ToLower();
			if (str.Length > 0)
				_bold = str == "true";
			str = Fetch.Get("italic").ToLower();
			if (str.Length > 0)
				_italic = str == "true";
			str = Fetch.Get("impurity");
			if (RegExp.IsNumeric(str))
				_impurity = int.Parse(str);
			if (_impurity > 30)
				_impurity = 30;
		}

		private FontStyle GetFontStyle() {
			if (_bold && _italic)
				return FontStyle.Bold | FontStyle.Italic;
			else if (_bold)
				return FontStyle.Bold;
			else if (_italic)
				return FontStyle.Italic;
			else return FontStyle.Regular;
		}

		/// <summary>
		/// Reduces four bytes from the platform cryptographic generator modulo maxValue, giving 0
		/// to maxValue - 1. A maxValue of 1 or less returns 0 without reading any bytes.
		/// </summary>
		private static int SecureNext(int maxValue) {
			if (maxValue <= 1) return 0;
			byte[] buffer = new byte[4];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(buffer);
			}
			return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxValue);
		}

		/// <summary>
		/// 生成4位验证码图像，并把需输入的字符保存到会话中
		/// </summary>
		private Bitmap GenerateCodeImage() {
			bool flag;
			Random r = new Random();
			Bitmap objBitmap = new Bitmap(_width, _height);
			Graphics objGraphics = Graphics.FromImage(objBitmap);

			objGraphics.Clear(_bgcolor);

			int codeLength = 4;

			string[] colors = {
					 "#666666","#003300","#009900","#330000","#333300",
					 "#336600","#660000","#663300","#666600","#FF99FF",
					 "#FF33FF","#CCCCFF","#CC66FF","#CC00FF","#9999FF",
					 "#9933FF","#9900FF","#FF00FF","#996633","#CC3333",
					 "#FF3333","#6633FF","#0033FF","#336666","#CC9900",
					 "#6633CC","#66FF66","#009999","#99CC00","#615379",
					 "#E6649E","#B5B495","#73CEA7"        
                 };

			// When f is true the hint text sits at the top (y 2) and the noise lines stay below y
			// 16. When it is false the hint moves to the bottom strip.
			bool f = r.Next(0, 2) == 0;
			Pen p = new Pen(System.Drawing.ColorTranslator.FromHtml(colors[r.Next(0, colors.Length)]), 2);
			p.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;

			// Consecutive points form one segment, so _impurity is the number of lines.
			Point[] lp = GetRandomPointGroup(f);
			for (int i = 0; i < lp.Length; i += 2) {
				objGraphics.DrawLine(p, lp[i], lp[i + 1]);
			}
			p.Dispose();

			string str = "";
			for (int i = 0; i < codeLength; i++) {
				str += _checktext[SecureNext(_checktext.Length)].ToString();
			}

			// Each character gets a colour that no earlier character has.
			string[] co = new string[codeLength + 1];
			// co has codeLength + 1 slots and the spare slot stays null, so the inner loop always
			// reaches its last index. A colour is stored only after it has been checked against
			// every slot, and a colour already taken is drawn again.
			for (int i = 0; i < codeLength; ) {
				string s = colors[r.Next(0, colors.Length)];

				for (int c = 0; c < co.Length; c++) {
					if (co[c] == s) break;
					if (c == co.Length - 1) {
						co[i] = s;
						i++;
					}
				}
			}
			char[] b = str.ToCharArray();
			// The upper bound is exclusive, so num is 0 to 2.
			int num = r.Next(0, codeLength - 1);
			//随机三原色码
			string cs = co[num];
			//随机生成颜色相同字符个数
			int cnum = r.Next((codeLength - 2)) + 1;
			// For a code length of 4, r.Next(2) gives 0 or 1, so cnum is 1 or 2. This line raises
			// 1 to 2, so exactly two positions share the colour.
			cnum = cnum == 1 ? 2 : cnum;
			int[] r1 = new int[cnum];
			r1[0] = num;
			// Fills r1 with distinct positions from 0 to 2. A duplicate draw steps i back so that
			// slot is drawn again.
			for (int i = 1; i < cnum; i++) {
				int num1 = r.Next(0, codeLength - 1);
				bool ch = false;
				for (int a = 0; a < i; a++) {
					if (r1[a] == num1) { ch = true; break; }
				}
				if (!ch) r1[i] = num1;
				else i--;
			}

			//产生非相同字符颜色码
			string bo;
			do {
				bo = colors[r.Next(0, colors.Length)];
				flag = false;
				for (int i = 0; i < co.Length; i++) {
					if (bo == co[i]) {
						flag = true;
						break;
					}
				}
			} while (flag);

			string strevl = "";
			string tmesg = "";
			int valnum = r.Next(0, 4);
			if (ModeType == 3) {
				for (int i = 0; i < cnum; i++) {
					// The positions in r1 take colour cs, and every other position keeps a colour
					// that no other character has.
					co[r1[i]] = cs;
				}
				// The answer is every character drawn in the repeated colour, left to right.
				for (int i = 0; i < codeLength; i++) {
					if (co[i] == cs) strevl += b[i].ToString();
				}
				tmesg = "请输入图中相同色的字符";
			} else if (ModeType == 1) {
				strevl = str;
			} else if (ModeType == 2) {
				bool found = false;
				// Draws a class until the code contains at least one character of it, then joins
				// the matches in order. For the code a3Bx, class 2 gives "3" and class 1 gives
				// "aBx". Case 3 instead deletes what the other patterns cover and keeps the rest.
				while (!found) {
					switch (valnum) {
						case 0:
							if (System.Text.RegularExpressions.Regex.IsMatch(str, "[\u4e00-\u9fa5]+")){
								found = true;
								tmesg = "汉字";
								System.Text.RegularExpressions.Match ma = System.Text.RegularExpressions.Regex.Match(str, "[\u4e00-\u9fa5]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
								while (ma.Success) {
									strevl = strevl + ma.Value;
									ma = ma.NextMatch();
								}
							}
							break;
						case 1:
							if (System.Text.RegularExpressions.Regex.IsMatch(str, "[a-zA-Z]+")){
								found = true;
								tmesg = "字母";
								System.Text.RegularExpressions.Match ma = System.Text.RegularExpressions.Regex.Match(str, "[a-zA-Z]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
								while (ma.Success) {
									strevl = strevl + ma.Value;
									ma = ma.NextMatch();
								}
							}

							break;
						case 2:
							if (System.Text.RegularExpressions.Regex.IsMatch(str, "[0-9]+")){
								found = true;
								tmesg = "数字";
								System.Text.RegularExpressions.Match ma = System.Text.RegularExpressions.Regex.Match(str, "[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
								while (ma.Success) {
									strevl = strevl + ma.Value;
									ma = ma.NextMatch();
								}
							}
							break;
						case 3:
							if (System.Text.RegularExpressions.Regex.IsMatch(str, @"[^\u4e00-\u9fa5|a-zA-Z|0-9]")){
								found = true;
								tmesg = "特殊字符";
								System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("[\u4e00-\u9fa5|a-zA-Z|0-9]+");
								strevl = reg.Replace(str, "");
							}
							break;
					}
					if (!found)
						valnum = r.Next(0, 4);
				}
			}
			float suspendx = 0;
			float suspendy;
			// x steps by 10 and then by 25, giving 10, 35, 60 and 85. Random.Next throws when its
			// lower bound exceeds the upper, so y needs _height of at least 50 when f is true and
			// at least 45 otherwise.
			for (int i = 0; i < b.Length; i++) {
				int h = i == 0 ? 10 : 25;
				suspendx = suspendx + h;
				if (f) suspendy = r.Next(15, _height - 35);
				else suspendy = r.Next(0, _height - 45);

				using (System.Drawing.Font font = new System.Drawing.Font(_fontFamily, _fontSize, GetFontStyle()))
				using (SolidBrush brush = new SolidBrush(System.Drawing.ColorTranslator.FromHtml(co[i])))
					objGraphics.DrawString(b[i].ToString(), font, brush, suspendx, suspendy);
			}
			

			// The hint follows f to the top or bottom strip. Mode 1 draws no text.
			if (ModeType == 2) {
				using (System.Drawing.Font font = new System.Drawing.Font("宋体", 9, FontStyle.Regular))
				using (SolidBrush brush = new SolidBrush(System.Drawing.ColorTranslator.FromHtml("#008000")))
					objGraphics.DrawString("输入图中出现的", font, brush, 4, f ? 2 : _height - 16);

				using (System.Drawing.Font font = new System.Drawing.Font("宋体", 9, FontStyle.Regular))
				using (SolidBrush brush = new SolidBrush(System.Drawing.ColorTranslator.FromHtml("#FF0000")))
					objGraphics.DrawString(tmesg, font, brush, 90, f ? 2 : _height - 16);
			} else if (ModeType == 3) {
				using (System.Drawing.Font font = new System.Drawing.Font("宋体", 9, FontStyle.Regular))
				using (SolidBrush brush = new SolidBrush(System.Drawing.ColorTranslator.FromHtml("#FF0000")))
					objGraphics.DrawString(tmesg, font, brush, 6, f ? 2 : _height - 16);
			}

			objGraphics.Dispose();
			SessionState.Set("verification", strevl.ToLower());
			return objBitmap;
		}

		/// <summary>
		/// 获取线段数组
		/// </summary>
		/// <param name="istop">是否是顶部上方</param>
		private Point[] GetRandomPointGroup(bool istop) {
			// y avoids the 16-pixel hint strip: with istop the range is 16 to _height - 1, and
			// otherwise it is 0 to _height - 17.
			int pointnum = _impurity * 2;
			Point[] p = new Point[pointnum];

			int minseed;
			for (int i = 0; i < p.Length; i++) {
				minseed = new Random().Next(10000000, 99999999);
				int x = new Random((minseed / (i + 2) * (i + 1))).Next(0, _width);
				int y = new Random((minseed / (x + 2) * (x + 1))).Next(istop ? 16 : 0, istop ? _height : _height - 16);
				p[i] = new Point(x, y);
			}

			return p;
		}

		#region Web 窗体设计器生成的代码

		/// <summary>
		/// InitializeComponent attaches Page_Load; without it the page produces no image.
		/// </summary>
		protected override void OnInit(EventArgs e) {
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

		public int ModeType {
			get {
				// A modetype of 0 means the value has not been read yet. An absent query value
				// gives 2, and non-numeric text makes int.Parse throw. Any result other than 1, 2
				// or 3 ends the response.
				if (modetype == 0)
					modetype = Fetch.Get("modetype").Length < 1 ? 2 : int.Parse(Fetch.Get("modetype"));
				if (modetype != 1 && modetype != 2 && modetype != 3) HttpContext.Current.Response.End();
				return modetype;
			}
		}

		private void Page_Load(object sender, System.EventArgs e) {
			// This must run before GenerateCodeImage, which sizes the bitmap and the fonts from
			// these fields.
			FillImageProperties();
			Response.ContentType = "image/Jpeg";
			using (Bitmap image = GenerateCodeImage())
				image.Save(Response.OutputStream, ImageFormat.Jpeg);
		}
		#region 属性
		private int _fontSize = 22;
		private Color _bgcolor = Color.White;
		private string _fontFamily = "Arial, Helvetica, Sans-serif";
		private int _width = 125;
		private int _height = 65;
		private bool _bold = true;
		private bool _italic = false;
		private System.Drawing.Color _color = Color.Blue;
		private int _impurity = 2;
		private string _checktext;
		#endregion
		private int modetype;
	}
}
