<%@ Application Codebehind="Global.asax.cs" Inherits="ZalmeTra.App.Global" Language="C#" %>
