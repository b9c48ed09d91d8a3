<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="ParagraphTextView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.ParagraphTextView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>" data-required="<%= RequiredAttributeValue() %>">
    <% if (ShowLabel()) { %><label class="<%= FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>" style="<%= LabelStyles() %>"><%: ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label><% } %><%= InfoTextMarkup() %>
    <div class="object-field"><asp:PlaceHolder ID="phField" runat="server" /></div>
    <% if (Mode == FormObjectMode.Edit) { %>
    <asp:PlaceHolder ID="phScripts" runat="server"><script>
        // A small rich-text editor over the text area. The area always holds the editor's HTML
        // URL-encoded, as the server decodes it; after a postback it holds what was posted.
        (function () {
            var area = document.getElementById('<asp:Literal ID="ltrTextAreaId" runat="server" />'), editor = document.createElement('div'), bar = document.createElement('div'), html = area.value;
            <% if (Page.IsPostBack) { %>try { html = decodeURIComponent(html); } catch (e) { }<% } %>
            function sync() { area.value = editor.textContent.trim() || editor.querySelector('img') ? encodeURIComponent(editor.innerHTML) : ''; }
            bar.className = 'rich-text-bar';
            [['bold', 'B'], ['italic', 'I'], ['underline', 'U'], ['insertUnorderedList', '&bull; List']].forEach(function (c) {
                var b = document.createElement('button');
                b.type = 'button';
                b.innerHTML = c[1];
                b.onclick = function () { editor.focus(); document.execCommand(c[0]); sync(); };
                bar.appendChild(b);
            });
            editor.contentEditable = 'true';
            editor.className = 'rich-text';
            editor.style.width = '<asp:Literal ID="ltrTextAreaWidth" runat="server" />px';
            editor.style.height = '<asp:Literal ID="ltrTextAreaHeight" runat="server" />px';
            editor.innerHTML = html;
            editor.addEventListener('input', sync);
            area.style.display = 'none';
            area.parentNode.insertBefore(bar, area);
            area.parentNode.insertBefore(editor, area);
            sync();
        })();
    </script></asp:PlaceHolder>
    <% } %>
</div>
