/*
 * Shows administrators a mentor report for an optionally chosen grant, either as an HTML table on
 * the page or as a downloadable Excel file. OnLoad fills the grant drop-down once, on the first
 * request. Both button handlers then call RunReport, which passes the selected grant id, or null,
 * to a database function and maps its rows onto MentorRow. RunReportHandler renders the rows into
 * a literal, and ExportReportHandler builds an .xls workbook with the same five columns and writes
 * it straight to the response.
 */
namespace ZalmeTra.App.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ZalmeTra.App.Helpers;
    using ZalmeTra.App.Models;

    using NHibernate.Criterion;
    using NPOI.HSSF.UserModel;
    using NPOI.HSSF.Util;
    using NPOI.SS.UserModel;
    using System.IO;
    using System.Text;

    [AspAuthorize(UserRole.Administrator)]
    public partial class Mentor : GmPage
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The list keeps its items across postbacks, so filling it on every load would add
            // each grant a second time.
            if (!this.Page.IsPostBack)
            {
                var grants = this.DbSession.CreateCriteria<Grant>()
                                           .AddOrder(Order.Asc("Name"))
                                           .List<Grant>()
                                           .ToList<Grant>();

                foreach (var grant in grants)
                {
                    // The grant Id becomes the item value, which ParseGrantId later reads back.
                    this.ddlGrant.Items.Add(new ListItem(grant.Name, grant.Id.ToString()));
                }
            }

            base.OnLoad(e);
        }

        protected void RunReportHandler(object sender, EventArgs e)
        {
            StringWriter stringWriter = new StringWriter();

            // The writer keeps a stack of open tags, so each RenderEndTag closes the most recently
            // opened one; the header row's five th elements must close before its tr does.
            using (HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter))
            {
                var rows = this.RunReport();
                htmlWriter.AddAttribute("class", "table table-bordered");
                htmlWriter.RenderBeginTag("table");

                htmlWriter.RenderBeginTag("tr");

                // Header labels are fixed text and are written as is.
                htmlWriter.RenderBeginTag("th");
                htmlWriter.Write("Last Name");
                htmlWriter.RenderEndTag();

                htmlWriter.RenderBeginTag("th");
                htmlWriter.Write("First Name");
                htmlWriter.RenderEndTag();

                htmlWriter.RenderBeginTag("th");
                htmlWriter.Write("Degree");
                htmlWriter.RenderEndTag();

                htmlWriter.RenderBeginTag("th");
                htmlWriter.Write("Mentor Name");
                htmlWriter.RenderEndTag();

                htmlWriter.RenderBeginTag("th");
                htmlWriter.Write("Mentor Email");
                htmlWriter.RenderEndTag();

                htmlWriter.RenderEndTag();

                foreach (var row in rows)
                {
                    htmlWriter.RenderBeginTag("tr");

                    htmlWriter.RenderBeginTag("td");
                    // Row values come from the database and are HTML-encoded, so text containing <
                    // or & shows literally instead of becoming markup.
                    htmlWriter.WriteEncodedText(row.LastName);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderBeginTag("td");
                    htmlWriter.WriteEncodedText(row.FirstName);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderBeginTag("td");
                    htmlWriter.WriteEncodedText(row.Degrees);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderBeginTag("td");
                    htmlWriter.WriteEncodedText(row.MentorName);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderBeginTag("td");
                    htmlWriter.WriteEncodedText(row.MentorEmail);
                    htmlWriter.RenderEndTag();

                    htmlWriter.RenderEndTag();
                }

                htmlWriter.RenderEndTag();

            }

            // The table is built in full before this assignment, which replaces any earlier report
            // output in the literal.
            this.ltrReportOutput.Text = stringWriter.ToString();
        }

        protected void ExportReportHandler(object sender, EventArgs e)
        {
            var rows = this.RunReport();
            // HSSF produces the older binary .xls format, which matches the file name and content
            // type set below.
            HSSFWorkbook hssfworkbook = HSSFWorkbook.Create(NPOI.HSSF.Model.InternalWorkbook.CreateWorkbook());
            HSSFSheet sheet1 = (HSSFSheet)hssfworkbook.CreateSheet("Sheet1");

            int rowIndex = 0, cellIndex = 0;
            IRow row = sheet1.CreateRow(rowIndex);
            HSSFCellStyle style = hssfworkbook.CreateCellStyle() as HSSFCellStyle;
            IFont font = hssfworkbook.CreateFont();

            //Define a cell style for header rows.
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.Color = HSSFColor.White.Index;

            style.SetFont(font);
            style.FillForegroundColor = HSSFColor.RoyalBlue.Index;
            style.FillPattern = FillPattern.SolidForeground;

            row.RowStyle = style;

            row.CreateCell(cellIndex).SetCellValue("Last Name");
            cellIndex++;

            row.CreateCell(cellIndex).SetCellValue("First Name");
            cellIndex++;

            row.CreateCell(cellIndex).SetCellValue("Degree");
            cellIndex++;

            row.CreateCell(cellIndex).SetCellValue("Mentor Name");
            cellIndex++;

            row.CreateCell(cellIndex).SetCellValue("Mentor Email");
            cellIndex++;

            // Each header cell is given the style directly, in addition to the row style; after
            // the five headers cellIndex is 5, so cells 0 through 4 are covered.
            for (int i = 0; i < cellIndex; i++)
            {
                ICell cell = sheet1.GetRow(0).GetCell(i);
                cell.CellStyle = style;
            }

            // Data starts on row 1, under the header, and cellIndex is reset to 0 for each row.
            rowIndex++;

            foreach (var report in rows)
            {
                row = sheet1.CreateRow(rowIndex);
                cellIndex = 0;

                row.CreateCell(cellIndex).SetCellValue(report.LastName);
                cellIndex++;

                row.CreateCell(cellIndex).SetCellValue(report.FirstName);
                cellIndex++;

                row.CreateCell(cellIndex).SetCellValue(report.Degrees);
                cellIndex++;

                row.CreateCell(cellIndex).SetCellValue(report.MentorName);
                cellIndex++;

                row.CreateCell(cellIndex).SetCellValue(report.MentorEmail);
                cellIndex++;

                rowIndex++;
            }

            // The bound 4 is fixed to match the five columns written above; adding a column means
            // raising it.
            for (int i = 0; i <= 4; i++)
            {
                sheet1.AutoSizeColumn(i);
            }

            using (MemoryStream exportData = new MemoryStream())
            {
                hssfworkbook.Write(exportData);
                // Clearing first drops any page output already buffered, so the response holds
                // only the workbook bytes.
                this.Response.Clear();
                this.Response.Buffer = true;
                this.Response.AddHeader("Content-Disposition", "attachment; filename=Mentor.xls");
                this.Response.ContentEncoding = Encoding.UTF8;
                this.Response.ContentType = "application/ms-excel";
                this.Response.BinaryWrite(exportData.ToArray());
                this.Response.Flush();
                // End stops further page processing, so no page markup is appended after the file.
                this.Response.End();
            }
        }

        private List<MentorRow> RunReport()
        {
            // The report function is passed the grant id as a bound parameter, which is null when
            // no grant is selected.
            string sql = "select * from MentorRows_Search(:GrantId) ";
           
            // AddEntity maps each result row onto MentorRow through that entity's column mappings.
            return this.DbSession.CreateSQLQuery(sql)
                               .AddEntity(typeof(MentorRow))
                               .SetParameter("GrantId", this.ParseGrantId())
                               .List<MentorRow>().ToList<MentorRow>();
        }

        private int? ParseGrantId()
        {
            // An empty selected value means no grant was chosen and is sent as null; otherwise the
            // value is the grant Id stored when the list was filled.
            if (this.ddlGrant.SelectedValue.IsNullOrEmpty()) return null;
            return this.ddlGrant.SelectedValue.ToInt();
        }
    }
}
