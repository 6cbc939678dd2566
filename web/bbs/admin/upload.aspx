<%@ Page Language="C#" AutoEventWireup="false" Inherits="drameza.Upload" %>
