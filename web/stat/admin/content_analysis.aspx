<%@ Page Language="C#" AutoEventWireup="false" Inherits="elvidex.admin.Content_Analysis" %>
