<%@ Page Title="Dynamic Report" Language="C#" MasterPageFile="~/MasterPages/Site.Master" AutoEventWireup="false" CodeBehind="Edit.aspx.cs" Inherits="ZalmeTra.App.Reports.Dynamic.Edit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="HeadContent" runat="server">
    <script src="<%= GetWebRoot() %>/Public/Js/dynamic-report-builder.js"></script>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="MainContent" runat="server">
    <%= Flash() %>
    <h2>Dynamic Report</h2>
    <div class="form-row">
        <label for="<%= tbName.ClientID %>">Title</label>
        <asp:TextBox ID="tbName" runat="server" Columns="60" />
    </div>
    <div class="form-row">
        <label></label>
        <asp:CheckBox ID="cbUniqueRowsOnly" runat="server" Text="Unique rows only" />
    </div>
    <h3>Columns</h3>
    <ol id="report-columns"></ol>
    <div class="form-row">
        <select id="report-column-field"></select>
        <button type="button" id="report-add-column">Add column</button>
    </div>
    <h3>Filters</h3>
    <table class="grid" id="report-filters">
        <thead><tr><th>NOT</th><th>(</th><th>Field</th><th>Value</th><th>)</th><th>Then</th><th></th></tr></thead>
        <tbody></tbody>
    </table>
    <button type="button" id="report-add-filter">Add filter</button>
    <p class="error" id="report-error"></p>
    <asp:HiddenField ID="hfReportFields" runat="server" />
    <asp:HiddenField ID="hfReport" runat="server" />
    <div class="form-row">
        <asp:Button ID="btnSaveAndRun" runat="server" Text="Save &amp; Run" OnClientClick="return ReportBuilder.save('run');" />
        <asp:Button ID="btnPreview" runat="server" Text="Preview" OnClientClick="return ReportBuilder.save('preview');" />
        <asp:Button ID="btnSaveAndExit" runat="server" Text="Save &amp; Exit" OnClientClick="return ReportBuilder.save('exit');" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClientClick="return ReportBuilder.cancel();" />
    </div>
    <script>
        ReportBuilder.init({ root: '<%= GetWebRoot() %>', fields: '<%= hfReportFields.ClientID %>', report: '<%= hfReport.ClientID %>',
            title: '<%= tbName.ClientID %>', unique: '<%= cbUniqueRowsOnly.ClientID %>' });
    </script>
</asp:Content>
