<%@ Page Language="C#" AutoEventWireup="false" Inherits="elvidex.admin.Stat_Survey" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head><title>统计概况</title></head>
<body>
<table border="1" cellspacing="0" cellpadding="3">
<tr><td colspan="4">统计开始于 <span id="start"><%= Start_Stat_DateTime %></span>，共 <span id="days"><%= Stat_Days %></span> 天，当前在线 <span id="online"><%= iOnline %></span> 人</td></tr>
<tr><th></th><th>访问量(PV)</th><th>独立访客(UV)</th><th>独立IP</th></tr>
<tr id="today"><td>今日</td><td><%= iTodayPV %></td><td><%= iTodayUV %></td><td><%= iTodayIP %></td></tr>
<tr id="yesterday"><td>昨日</td><td><%= iYesterdayPV %></td><td><%= iYesterdayUV %></td><td><%= iYesterdayIP %></td></tr>
<tr id="month"><td>本月</td><td><%= iMonthPV %></td><td><%= iMonthUV %></td><td><%= iMonthIP %></td></tr>
<tr id="total"><td>总计</td><td><%= iTotalPV %></td><td><%= iTotalUV %></td><td><%= iTotalIP %></td></tr>
<tr id="average"><td>日均</td><td><%= iAvgdayPV %></td><td><%= iAvgdayUV %></td><td><%= iAvgdayIP %></td></tr>
<tr id="highest"><td>最高</td><td><%= iHighPV %></td><td><%= iHighUV %></td><td><%= iHighIP %></td></tr>
</table>
<h3>时段流量</h3>
<iframe src="chart/hour_analysis.txt"></iframe>
</body>
</html>
