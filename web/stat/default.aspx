<%@ Page Language="C#" %>
<%@ Register TagPrefix="elvidex" TagName="Stat" Src="~/stat/web/Stat.ascx" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head><title>访问统计</title></head>
<body>
<elvidex:Stat runat="server" Type="text2" />
</body>
</html>
