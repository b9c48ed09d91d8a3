<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="TableView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.TableView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>" data-required="<%= RequiredAttributeValue() %>">
    <% if (ShowLabel()) { %><label class="<%= FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>"><%: ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label><% } %><%= InfoTextMarkup() %>
    <table class="table-object">
        <thead><asp:Literal ID="ltrTableHead" runat="server" /></thead>
        <tbody><asp:PlaceHolder ID="phFields" runat="server" /></tbody>
    </table>
</div>
