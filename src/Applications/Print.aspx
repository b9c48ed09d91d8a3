<%@ Page Title="Application" Language="C#" MasterPageFile="~/MasterPages/PrintMaster.Master" AutoEventWireup="false" CodeBehind="Print.aspx.cs" Inherits="ZalmeTra.App.Applications.Print" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <%-- wkhtmltopdf gets this page as a string, with no address to load a stylesheet from: the styles stay here. --%>
    <style>
        body.print { font-family: Arial, Helvetica, sans-serif; font-size: 13px; color: #222; margin: 0; }
        .object-box { display: inline-block; vertical-align: top; margin: 0 16px 12px 0; }
        .object-box .field-label { display: block; margin-bottom: 3px; color: #555; }
        .field-label-bold { font-weight: bold; } .field-label-italics { font-style: italic; } .field-label-underline { text-decoration: underline; }
        .required-indicator { display: none; }
        .predefinedtext-box, .linebreak-box-hidden, .pagebreak-box-hidden, .separator-box-hidden, .pdfanchor-box-hidden { display: block; }
        .checkbox-field-checked:before { content: "\2611  "; } .checkbox-field-unchecked:before { content: "\2610  "; }
        .table-object { border-collapse: collapse; } .table-object th, .table-object td { border: 1px solid #bbb; padding: 2px 6px; text-align: left; }
        table, tr, td, th { page-break-inside: avoid; }
    </style>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <asp:PlaceHolder ID="phFormObjects" runat="server" />
</asp:Content>
