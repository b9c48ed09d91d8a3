<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" EnableViewState="false" CodeBehind="RenderObject.aspx.cs" Inherits="ZalmeTra.App.Forms.RenderObject" %>
