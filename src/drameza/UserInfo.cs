/*
 * Loads one forum member's profile, points total, grade and post counts from the database into
 * read-only properties, and caches a copy for the current logical call context. Both constructors
 * first reset every field through Clear, then fill them through SetUserInfo. SetUserInfo runs
 * several separate queries: the points total, the grade table, the member row, and then the topic
 * and reply counts. Any exception in that sequence resets the object to its cleared defaults. The
 * members' user name is shared with session state: it is read from the session, and it is written
 * back only when SetUserInfo is called with isLogin true.
 */
using System;

namespace drameza
{
	public class UserInfo
	{
		private string _userid;
		private string _username;
		private string _name;
		private string _sex;
		private string _address;
		private string _email;
		private string _face;
		private string _blogurl;
		private string _lastloginip;
		private string _status;
		private string _signed;
		private string _grade;
		private string _telephone;
		private string _phone;
		private string _qq;
		private string _getpwdquestion;
		private string _getpwdanswer;
		private string _zipcode;

		private DateTime _birthday;
		private DateTime _joindate;
		private DateTime _lastlogindate;

		private int _rank=0;
		private int _degree=0;
		private int _power=0;
		private int _integral=0;
		private int _topiccount=0;
		private int _replycount=0;

		private static readonly string _CurrentUserContextName = "User::CallContext::GetData::Current";

		/// <summary>
		/// Builds the member whose user name is stored in session, or leaves the cleared defaults
		/// when the session has no name.
		/// </summary>
		public UserInfo()
		{
			Clear();
			if(soldatia.SessionState.GetString("username") != string.Empty)
				SetUserInfo(soldatia.SessionState.GetString("username"),false);
		}

		public UserInfo(string sUserName)
		{
			Clear();
			SetUserInfo(sUserName,false);
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside the quoted literals built below;
		/// null passes through as null.
		/// </summary>
		private static string SqlEscape(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Rank and grade come from the grade table, which is read highest threshold first, and the
		/// comparison with each threshold is strict. With thresholds 500, 100 and 0 (three rows),
		/// 150 points fails 500 and then passes 100 at i=1, giving rank 3-1=2. 0 points is at or
		/// below the lowest threshold, so it gets rank 1 and the lowest grade. 100 points fails 100
		/// but passes 0, so it also gets rank 1. An empty grade table leaves rank and grade
		/// unchanged.
		/// </summary>
		public void SetUserInfo(string sUserName, bool isLogin)
		{
			try
			{
				_integral=new obnoro.Connection().GetiScalar("Select Integral From MemberVIP Where VipUserName = '"+SqlEscape(sUserName)+"'");
				System.Data.DataTable dtTemp = new obnoro.Connection().GetDataTable("Select G_Id,G_Name,G_Integral From User_Grade Order By G_Integral Desc");
				if(dtTemp.Rows.Count > 0)
					for(int i=0; i < dtTemp.Rows.Count; i++)
						if(_integral > Convert.ToInt32(dtTemp.Rows[i][2]))
						{
							_rank=dtTemp.Rows.Count - i;
							_grade=dtTemp.Rows[i][1].ToString();
							break;
						}
						else if(_integral <= Convert.ToInt32(dtTemp.Rows[dtTemp.Rows.Count - 1][2]))
						{
							_rank=1;
							_grade= dtTemp.Rows[dtTemp.Rows.Count - 1][1].ToString();
							break;
						}
				dtTemp.Dispose();

				System.Data.DataTable dt=new obnoro.Connection().GetDataTable(
					"Select * From MemberVIP Where VipUserName = '"+SqlEscape(sUserName)+"'");
				// An unknown user name leaves this table with no rows, so this line throws and the
				// catch block calls Clear.
				System.Data.DataRow dr=dt.Rows[0];
				_userid=dr["id"].ToString();
				_username=dr["vipusername"].ToString();
				_power=Convert.ToInt32(dr["vipright"]);
				_status=dr["vipstatus"].ToString();
				// A null date keeps the field's current value, which is the moment Clear ran when
				// called from a constructor.
				_joindate=(dr["addtime"]==DBNull.Value)?_joindate:Convert.ToDateTime(dr["addtime"]);
				_degree=(int)dr["logintimes"];
				_lastlogindate=(dr["enddate"]==DBNull.Value)?_lastlogindate:Convert.ToDateTime(dr["enddate"]);
				_lastloginip=dr["loginIP"].ToString();
				_topiccount=new obnoro.Connection().GetiScalar("Select Count(*) As Counts From BBS_Topic Where T_IsDelete = 0 And T_UserName = '"+SqlEscape(dr["vipusername"].ToString())+"'");
				_replycount=new obnoro.Connection().GetiScalar("Select Count(*) As Counts From BBS_Reply Where R_UserName = '"+SqlEscape(dr["vipusername"].ToString())+"'");

				_name=dr["vipname"].ToString();
				// Only the stored value "n" maps to the first literal; every other value,
				// including empty, maps to the second.
				_sex=(dr["vipsex"].ToString()=="n")?"男":"女";
				_address=dr["vipaddress"].ToString();
				_zipcode=dr["post"].ToString();
				_email=dr["vipemail"].ToString();
				_face=dr["vipface"].ToString();
				_birthday=(dr["vipBirthday"]==DBNull.Value)?_birthday:Convert.ToDateTime(dr["vipBirthday"]);
				_qq=dr["vipqq"].ToString();
				_signed=dr["vipsigned"].ToString();
				_telephone=dr["Telephone"].ToString();
				_phone=dr["MobilePhone"].ToString();
				_blogurl=dr["vipblogurl"].ToString();
				_getpwdquestion=dr["PWDQuestions"].ToString();
				_getpwdanswer=dr["PWDAnswer"].ToString();

				// Only a login call writes the name and id into session, so later parameterless
				// constructions find this member.
				if(isLogin)
				{
					soldatia.SessionState.Set("username",dr["vipusername"].ToString());
					soldatia.SessionState.Set("userid",dr["id"].ToString());
				}
				
				// The row is deleted from the in-memory table only, after all of its values have
				// been copied out.
				dr.Delete();
				dt.Dispose();
			}
			catch
			{
				//会员不存在或资料读取失败时不保留读了一半的资料
				Clear();
			}
		}

		/// <summary>
		/// Sets every field to its default: empty strings, zeros and DateTime.Now. Sex is set to a
		/// non-empty value and birthday to a non-minimum date, so both always count toward
		/// IntegrityRate.
		/// </summary>
		public void Clear()
		{
			_userid="";
			_username="";
			_power=0;
			_status="";
			_joindate=DateTime.Now;
			_degree=0;
			_lastlogindate=DateTime.Now;
			_lastloginip="";
			_topiccount=0;
			_replycount=0;

			_integral=0;
			_rank=0;
			_grade="";
			_name="";
			_sex="男";
			_address="";
			_zipcode="";
			_email="";
			_face="";
			_birthday=DateTime.Now;
			_qq="";
			_signed="";
			_telephone="";
			_phone="";
			_blogurl="";
			_getpwdquestion="";
			_getpwdanswer="";
		}

		/// <summary>
		/// Returns the instance already stored under the context key, if there is one. Otherwise it
		/// builds a member from the session name and stores it, so later reads in the same logical
		/// call context reuse it even if the session changes.
		/// </summary>
		public static UserInfo Current
		{
			get
			{
				object o = System.Runtime.Remoting.Messaging.CallContext.GetData(_CurrentUserContextName);
				if (o != null && o is UserInfo)
					return o as UserInfo;
				UserInfo user = new UserInfo(soldatia.SessionState.GetString("username"));
				System.Runtime.Remoting.Messaging.CallContext.SetData(_CurrentUserContextName, user);
				return user;
			}
		}

		public string UserId
		{
			get{return _userid;}
		}
		public string UserName
		{
			get{return _username;}
		}
		public string Name
		{
			get{return _name;}
		}
		public DateTime Birthday
		{
			get{return _birthday;}
		}
		public string Sex
		{
			get{return _sex;}
		}
		public string Address
		{
			get{return _address;}
		}
		public string ZipCode
		{
			get{return _zipcode;}
		}
		public string Email
		{
			get{return _email;}
		}
		/// <summary>
		/// An empty picture name falls back to a default image chosen by sex; any other name is
		/// resolved under the user-face folder.
		/// </summary>
		public string Face
		{
			get
			{
				string faceurl=null;
				if(_face==string.Empty)
					faceurl=(_sex=="男")?"images/face/1.gif":"images/face/2.gif";
				else
					faceurl="images/face/userface/"+_face;

				return faceurl;
			}
		}
		public string Status
		{
			get{return _status;}
		}
		public string Signed
		{
			get{return _signed;}
		}
		public string Telephone
		{
			get{return _telephone;}
		}
		public string Phone
		{
			get{return _phone;}
		}
		public string QQ
		{
			get{return _qq;}
		}
		public string BlogUrl
		{
			get
			{
				// This read writes a generated address into the field, so IntegrityRate reads
				// after this one count the blog entry as filled.
				if(_blogurl == string.Empty)
					_blogurl="http://"+soldatia.Fetch.ServerDomain+"/blog/?id="+_userid;
				return _blogurl;
			}
		}
		/// <summary>
		/// Counts 13 filled fields and rounds the share. For example, 7 filled gives 7/13*100 =
		/// 53.85, which rounds to "54%". The birthday check compares against DateTime.MinValue,
		/// which is what a null string converts to.
		/// </summary>
		public string IntegrityRate
		{
			get
			{
				int i=0;
				if(_name!=string.Empty) i++;
				if(_sex!=string.Empty) i++;
				if(_address!=string.Empty) i++;
				if(_zipcode!=string.Empty) i++;
				if(_email!=string.Empty) i++;
				if(_face!=string.Empty) i++;
				if(_birthday!=Convert.ToDateTime((string)null)) i++;
				if(_qq!=string.Empty) i++;
				if(_signed!=string.Empty) i++;
				if(_telephone!=string.Empty) i++;
				if(_blogurl!=string.Empty) i++;
				if(_getpwdquestion!=string.Empty) i++;
				if(_getpwdanswer!=string.Empty) i++;
				return Math.Round(i/13.0*100).ToString()+"%";
			}
		}
		public int Rank
		{
			get{return _rank;}
		}
		public int Integral
		{
			get{return _integral;}
		}
		public int Topics
		{
			get{return _topiccount;}
		}
		public int Replys
		{
			get{return _replycount;}
		}
		public int LoginDegree
		{
			get{return _degree;}
		}
		
		public DateTime JoinDate
		{
			get{return _joindate;}
		}
		public DateTime LoginDate
		{
			get{return _lastlogindate;}
		}
		public string LoginIP
		{
			get {return _lastloginip;}
		}

		public int Power
		{
			get {return _power;}
		}

		/// <summary>
		/// Power levels 3, 2 and 1 return fixed staff titles; any other value returns the
		/// points-based grade found in SetUserInfo.
		/// </summary>
		public string Grade
		{
			get 
			{
				switch(_power)
				{
					case 3:
						return "管理员";
					case 2:
						return "超级版主";
					case 1:
						return "版主";
					case 0:
					default:
						return _grade;
				}
			}
		}
	}
}
