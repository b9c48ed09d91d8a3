<%@ Page Language="C#" AutoEventWireup="false" CodeBehind="Logout.aspx.cs" Inherits="ZalmeTra.App.Logout" %>
