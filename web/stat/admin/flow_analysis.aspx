<%@ Page Language="C#" AutoEventWireup="false" Inherits="elvidex.admin.Flow_Analysis" %>
