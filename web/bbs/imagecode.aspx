<%@ Page Language="C#" AutoEventWireup="false" Inherits="soldatia.ImageCode" %>
