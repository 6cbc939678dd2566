<%@ Page Language="C#" AutoEventWireup="false" Inherits="drameza.Login" %>
