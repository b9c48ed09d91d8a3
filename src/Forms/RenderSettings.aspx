<%@ Page Language="C#" AutoEventWireup="false" ValidateRequest="false" EnableViewState="false" CodeBehind="RenderSettings.aspx.cs" Inherits="ZalmeTra.App.Forms.RenderSettings" %>
