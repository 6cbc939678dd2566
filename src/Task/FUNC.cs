/*
 * Task-module helpers: a rank-name table, a remaining-time string that defers to
 * WEB.FUNC.DateDiff, a view counter and a points update written through CDatabase, and a rank
 * label lookup. MemberIntegral runs three statements in order, because the rank is recomputed from
 * the point total written just before.
 */
using System;
using System.Data.SqlClient;
using obnoro;
using soldatia;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
namespace Task
{
	//公共函数集
	public class FUNC
	{
		//图片上传路径
		public string filepath = "~/upfile/task/";
		//等级数组
		public string[] LAY = new string[10];

		public FUNC()
		{
		}
		//赋与等级数组值
		public void SetLAY()
		{
			// LAY must be filled by calling SetLAY before use; only indexes 1 to 6 get values, so
			// index 0 and 7 to 9 stay null.
			LAY[1] = "秀才";
			LAY[2] = "举人";
			LAY[3] = "进士";
			LAY[4] = "探花";
			LAY[5] = "榜眼";
			LAY[6] = "状元"; 
		}
		//剩余时间 比较两个日期的大小 返回剩余的天数和小时数
		public string SurplusDateTime(string sdt, string edt)
		{
			DateTime dt1 = Convert.ToDateTime(sdt);
			DateTime dt2 = Convert.ToDateTime(edt);
			// A start later than the end gives "-"; otherwise the absolute day-and-hour gap is
			// returned as text.
			if (dt1.CompareTo(dt2) > 0)
			{
				return "-";
			}
			else
			{
				WEB.FUNC web = new WEB.FUNC();
				//计算相差天数 
				return web.DateDiff(Convert.ToDateTime(edt), Convert.ToDateTime(sdt));
			}
		}
		//任务查询计数
		public void TaskViewCallNum(string id)
		{
			CDatabase.DBUpdate("update taksinfo set callnum=callnum+1 where id=@id", new SqlParameter("@id", id));
		}
		//操作会员积分(ID,增减积分)升级
		public void MemberIntegral(string id, int i)
		{
			CDatabase.DBUpdate("update MemberVIP set Integral=Integral+" + i + " where id=@id", new SqlParameter("@id", id));
			int j = 0;
			j = Convert.ToInt32(CDatabase.DBReadData("select integral from membervip where id=@id", new SqlParameter("@id", id)));
			// The rank is the point total divided by 50 with integer truncation, so 149 points
			// gives 2 and 150 gives 3; a negative i can lower it.
			j = j / 50;
			CDatabase.DBUpdate("update MemberVIP set vipright=" + j + " where id=@id", new SqlParameter("@id", id));
		}
		//会员等级viptype
		public static string viptype(int type)
		{
			string pd = "";
			// Any value outside 1 to 6 reaches default and returns an empty string.
			switch (type)
			{
				case 1:
					pd = "(秀才)";
					break;
				case 2:
					pd = "(举人)";
					break;
				case 3:
					pd = "(进士)";
					break;
				case 4:
					pd = "(探花)";
					break;
				case 5:
					pd = "(榜眼)";
					break;
				case 6:
					pd = "(状元)";
					break;
				default:
					break;
			}
			return pd;
		}
	}
}
