<%@ Page Language="C#" ValidateRequest="false" %>
<%
	string title = Request.Form["__Prompt_Title__"];
	string jump = Request.Form["__Prompt_AutoJump__"];
	string referer = Request.Form["__Prompt_Referer__"];
%>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head>
<title>系统提示</title>
<% if (!string.IsNullOrEmpty(jump)) { %><meta http-equiv="refresh" content="3;url=<%= Server.HtmlEncode(jump) %>" /><% } %>
</head>
<body>
<div style="margin:20px;font-size:12px">
<% if (!string.IsNullOrEmpty(Request.Form["__Prompt_Pic__"])) { %><img src="<%= Server.HtmlEncode(Request.Form["__Prompt_Pic__"]) %>" alt="" /><% } %>
<h3><%= Server.HtmlEncode(string.IsNullOrEmpty(title) ? "系统提示" : title) %></h3>
<p id="message"><%= Server.HtmlEncode(Request.Form["__Prompt_Message__"]) %></p>
<p><%= Request.Form["__Prompt_Links__"] %></p>
<% if (!string.IsNullOrEmpty(jump)) { %><p><a href="<%= Server.HtmlEncode(jump) %>">如果页面没有自动跳转，请点击这里</a></p><% } %>
<% if (Request.Form["__Prompt_IsShowBack__"] == "1") { %><p><a href="<%= string.IsNullOrEmpty(referer) ? "javascript:history.go(-1);" : Server.HtmlEncode(referer) %>">返回上一页</a></p><% } %>
</div>
</body>
</html>
