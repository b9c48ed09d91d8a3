<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="DateView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.DateView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>" data-required="<%= RequiredAttributeValue() %>">
    <% if (ShowLabel()) { %><label class="<%= FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>" style="<%= LabelStyles() %>"><%: ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label><% } %><%= InfoTextMarkup() %>
    <div class="object-field"><asp:PlaceHolder ID="phField" runat="server" /></div>
    <% if (Mode == FormObjectMode.Edit) { %>
    <asp:PlaceHolder ID="phScripts" runat="server"><script>
        // The browser's own date picker; the box is posted as yyyy-MM-dd, which the server parses.
        (function () {
            var box = document.getElementById('<asp:Literal ID="ltrTextBoxId" runat="server" />'), m = /^(\d{2})\/(\d{2})\/(\d{4})$/.exec(box.value);
            box.type = 'date';
            if (m) box.value = m[3] + '-' + m[1] + '-' + m[2];
        })();
    </script></asp:PlaceHolder>
    <% } %>
</div>
