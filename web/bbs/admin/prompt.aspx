<%@ Page Language="C#" ValidateRequest="false" %><% Server.Transfer("../prompt.aspx"); %>
