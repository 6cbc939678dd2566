<%@ Page Language="C#" AutoEventWireup="false" Inherits="elvidex.admin.Content_Analysis" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head><title>内容分析</title></head>
<body>
<h3>搜索引擎</h3>
<iframe src="chart/search_analysis.xml"></iframe>
<h3>搜索关键词</h3>
<iframe src="chart/keywords_analysis.xml"></iframe>
</body>
</html>
