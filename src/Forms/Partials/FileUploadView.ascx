<%@ Control Language="C#" AutoEventWireup="false" CodeBehind="FileUploadView.ascx.cs" Inherits="ZalmeTra.App.Forms.Partials.FileUploadView" %>
<div class="<%= FormattedCssClasses %>" style="<%= ObjectBoxStyles() %>" data-object-id="<%= ViewModel.Id %>" data-required="<%= RequiredAttributeValue() %>" data-confidential="<%= ConfidentialValue() %>">
    <% if (ShowLabel()) { %><label class="<%= FormObjectHelper.LabelCssClass(ViewModel.Properties.LabelFormatting) %>" style="<%= LabelStyles() %>"><%: ViewModel.Properties.LabelText %><%= RequiredIndicatorMarkup() %></label><% } %><%= InfoTextMarkup() %>
    <div class="object-field"><asp:PlaceHolder ID="phField" runat="server" /></div>
    <% if (Mode == FormObjectMode.Edit) { %>
    <asp:PlaceHolder ID="phScripts" runat="server"><script>
        (function () {
            var input = document.getElementById('<asp:Literal ID="ltrFileInputId" runat="server" />'),
                box = document.getElementById('<asp:Literal ID="ltrSendSeparatelyId" runat="server" />'),
                panel = document.getElementById('<asp:Literal ID="ltrReferencePanelId" runat="server" />'),
                remove = document.getElementById('<asp:Literal ID="ltrRemoveUploadedFileIconId" runat="server" />');
            // The reference's name and e-mail show while the file is to be sent separately.
            if (box && panel) {
                var toggle = function () { panel.style.display = box.checked ? '' : 'none'; };
                box.addEventListener('change', toggle);
                toggle();
            }
            // The file's extension must be one of data-file-formats (e.g. "pdf, docx"), when given.
            if (input) input.addEventListener('change', function () {
                var formats = (input.getAttribute('data-file-formats') || '').toLowerCase().replace(/[*.]/g, '').split(/[\s,;]+/).filter(Boolean),
                    ext = input.value.toLowerCase().split('.').pop();
                if (input.value && formats.length && formats.indexOf(ext) === -1) {
                    alert('Please choose a file of type ' + formats.join(', ') + '.');
                    input.value = '';
                }
            });
            // Removing the stored file deletes it at once; the kept file name is cleared so a save
            // does not write it back.
            if (remove) remove.addEventListener('click', function (e) {
                e.preventDefault();
                if (!confirm('Remove this file?')) return;
                Gm.request('DELETE', remove.href, null, function (xhr) {
                    if (xhr.status >= 300) { alert('The file could not be removed.'); return; }
                    var field = remove.parentNode, link = field.querySelector('a.download-link'), name = field.querySelector('input[type=hidden]');
                    if (link) link.parentNode.removeChild(link);
                    if (name) name.value = '';
                    remove.parentNode.removeChild(remove);
                });
            });
        })();
    </script></asp:PlaceHolder>
    <% } %>
</div>
