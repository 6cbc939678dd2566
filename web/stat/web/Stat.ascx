<%@ Control Language="C#" AutoEventWireup="false" Inherits="elvidex.web.Stat" %><%= OutStr %>
