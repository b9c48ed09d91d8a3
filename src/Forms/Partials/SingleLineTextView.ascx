<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="SingleLineTextView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.SingleLineTextView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>" data-required="<%= RequiredAttributeValue() %>">
    <% if (ShowLabel()) { %><label class="<%= FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>" style="<%= LabelStyles() %>"><%: ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label><% } %><%= InfoTextMarkup() %>
    <div class="object-field"><asp:PlaceHolder ID="phField" runat="server" /></div>
</div>
