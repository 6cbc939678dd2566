<%@ Page Language="C#" AutoEventWireup="false" Inherits="elvidex.admin.Flow_Analysis" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head><title>流量分析</title></head>
<body>
<h3>日流量</h3>
<iframe src="chart/day_analysis.txt"></iframe>
<h3>月流量</h3>
<iframe src="chart/month_analysis.txt"></iframe>
<h3>年流量</h3>
<iframe src="chart/year_analysis.txt"></iframe>
</body>
</html>
