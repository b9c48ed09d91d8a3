/*
 * Builds a stipend report for reviewers that administrators can view as an HTML table on the page
 * or download as an Excel workbook. On the first request the page fills the grant and
 * principal-investigator list boxes and the report-type drop-down. Both report handlers call
 * RunReport, which reads the filter controls, passes them to a database search function and maps
 * the result rows to ReviewersStipendRow. The rows are grouped with one of two key comparers,
 * picked by the report type. Each group becomes one output row whose amounts are summed across its
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using NHibernate.Criterion;
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ZalmeTra.App.Reports
{
    [AspAuthorize(UserRole.Administrator)]
    public partial class ReviewersStipend : GmPage
    {
		protected override void OnInit(EventArgs e)
		{
            base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The lists are filled only on the first request. A postback that ran this block again
			// would add every item a second time.
			if (!Page.IsPostBack)
            {
                var grants = DbSession.CreateCriteria<Models.Grant>().AddOrder(Order.Asc("Name")).List<Models.Grant>().ToList();
                // The "Any" item is created from text alone, so its value is also "Any".
                // ParseGrantIds and ParsePrincipleInvestigatorIds rely on that value to recognise
                // the no-filter choice.
                lbGrant.Items.Add("Any");
                lbGrant.Items[0].Selected = true;
                foreach (Models.Grant g in grants)
                {
                    lbGrant.Items.Add(new ListItem(g.Name, g.Id.ToString()));
                }

                // Only users flagged as Applicant are listed, sorted by last name and then first
                // name.
                var users = DbSession.CreateCriteria<User>().AddOrder(Order.Asc("LastName")).AddOrder(Order.Asc("FirstName")).Add(Restrictions.Eq("Applicant", true)).List<User>().ToList();
                lbPrincipleInvestigator.Items.Add("Any");
                lbPrincipleInvestigator.Items[0].Selected = true;
                foreach (User p in users)
                {
                    lbPrincipleInvestigator.Items.Add(new ListItem(p.FullName, p.Id.ToString()));
                }

                // These items also carry text only, so SelectedValue is "Aggregate" or "Detailed",
                // which are the strings the grouping switch compares against.
                ddlReportType.Items.Add(new ListItem("Aggregate"));
                ddlReportType.Items.Add(new ListItem("Detailed"));
            }

			base.OnLoad(e);
		}

        /// <summary>
        /// Writes the grouped report as an HTML table into a string and places it in the literal
        /// control. Cell text is HtmlEncoded because the literal's text is emitted as markup.
        /// </summary>
        protected void RunReportHandler(Object sender, EventArgs e)
        {
            StringWriter stringWriter = new StringWriter();
            using (HtmlTextWriter writer = new HtmlTextWriter(stringWriter))
            {
                List<ReviewersStipendRow> rows = RunReport();

                writer.AddAttribute("class", "table table-bordered");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Last Name");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("First Name");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Degree");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Department");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Sundry Fund #");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Round(s)");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Total Apps Reviewed");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Subtotal");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("IDC");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.Write("Total");
                writer.RenderEndTag();
                writer.RenderEndTag();

                List<IGrouping<ReviewersStipendRowKey, ReviewersStipendRow>> groups = null;
                // Both branches build the same key, and only the comparer differs. Aggregate
                // compares UserId alone, so a reviewer with rows in rounds 1 and 2 forms one
                // group. Detailed also compares RoundId and GroupId, so the same reviewer forms
                // two groups.
                if (ddlReportType.SelectedValue == "Aggregate")
                    groups = rows.GroupBy(r => new ReviewersStipendRowKey { UserId = r.UserId, RoundId = r.RoundId, GroupId = r.GroupId }, new ReviewersStipendRowAggregateComparer()).ToList();
                else
                    groups = rows.GroupBy(r => new ReviewersStipendRowKey { UserId = r.UserId, RoundId = r.RoundId, GroupId = r.GroupId }, new ReviewersStipendRowComparer()).ToList();

                foreach (IGrouping<ReviewersStipendRowKey, ReviewersStipendRow> g in groups)
                {
                    // The name, degree, department and fund columns come from the group's first
                    // row only, so any differing values in later rows of the group are not shown.
                    ReviewersStipendRow firstRow = g.FirstOrDefault();

                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(HttpUtility.HtmlEncode(firstRow.LastName));
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(HttpUtility.HtmlEncode(firstRow.FirstName));
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(HttpUtility.HtmlEncode(firstRow.Degrees));
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(HttpUtility.HtmlEncode(firstRow.DepartmentName));
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(HttpUtility.HtmlEncode(firstRow.SundryFundNumber));
                    writer.RenderEndTag();

                    // Each member row is encoded before the join, so the <br> separators stay as
                    // markup while the row text is escaped. Two rows give, for example, "Round 1
                    // Group 2<br>Round 3 Group 1".
                    string rounds = string.Join("<br>", g.Select(row => HttpUtility.HtmlEncode("Round " + row.RoundNumber + " Group " + row.GroupNumber)).ToArray());
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(rounds);
                    writer.RenderEndTag();

                    Int32 applicationsAssigned = 0;
                    Decimal subtotal = new Decimal(0);
                    Decimal idcAmount = new Decimal(0);
                    Decimal total = new Decimal(0);
                    foreach (ReviewersStipendRow row in g)
                    {
                        applicationsAssigned += row.ApplicationsAssigned;
                        // A row's amount is its assigned applications times its stipend amount.
                        // For example, 3 applications at $100 give $300.
                        Decimal rowAmount = (Decimal)row.ApplicationsAssigned * row.ReviewStipendAmount;
                        subtotal += rowAmount;
                        // Each row's IDC is taken at that row's own IdcPercent. Example: rows of
                        // 2 apps at $100 (10%) and 1 app at $50 (20%) give subtotal $250 and IDC $30.
                        idcAmount += rowAmount * ((Decimal)row.IdcPercent / new Decimal(100));
                        // This is recomputed on every pass, and only the value after the group's
                        // last row is written out.
                        total = subtotal + idcAmount;
                    }

                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(applicationsAssigned);
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    // "$0.00" gives two decimals with no thousands separator, so 1234.5 shows as
                    // "$1234.50".
                    writer.Write(subtotal.ToString("$0.00"));
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(idcAmount.ToString("$0.00"));
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.Write(total.ToString("$0.00"));
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }

            ltrReportOutput.Text = stringWriter.ToString();
        }

        /// <summary>
        /// Builds the same grouped report as an .xls workbook (NPOI's HSSF binary format) and sends
        /// it as a file attachment in place of the page.
        /// </summary>
        protected void ExportReportHandler(Object sender, EventArgs e)
        {
            List<ReviewersStipendRow> rows = RunReport();

            HSSFWorkbook xlsWorkBook = HSSFWorkbook.Create(NPOI.HSSF.Model.InternalWorkbook.CreateWorkbook());
            HSSFSheet xlsWorkSheet = (HSSFSheet)xlsWorkBook.CreateSheet("Sheet1");

            Int32 rowCounter = 0;
            Int32 colCounter = 0;
            var currentRow = xlsWorkSheet.CreateRow(rowCounter);
            HSSFCellStyle style = (HSSFCellStyle)xlsWorkBook.CreateCellStyle();
            var font = xlsWorkBook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            font.Color = IndexedColors.White.Index;
            style.SetFont(font);
            style.FillForegroundColor = IndexedColors.RoyalBlue.Index;
            style.FillPattern = FillPattern.SolidForeground;
            // The row style only covers empty cells of the header row. Cells that are created take
            // their own style, which the loop below assigns.
            currentRow.RowStyle = style;

            currentRow.CreateCell(colCounter).SetCellValue("Last Name");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("First Name");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Degree");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Department");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Sundry Fund #");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Round(s)/Group(s)");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Total Apps Reviewed");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Subtotal");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("IDC");
            colCounter++;
            currentRow.CreateCell(colCounter).SetCellValue("Total");
            colCounter++;

            // At this point colCounter is 10, one past the last header cell, so the loop styles
            // columns 0 to 9.
            for (Int32 i = 0; i < colCounter; i++)
            {
                var cell = xlsWorkSheet.GetRow(0).GetCell(i);
                cell.CellStyle = style;
            }

            rowCounter++;

            ICellStyle currencyStyle = xlsWorkBook.CreateCellStyle();
            // With the "$#,###.00" format, 1234.5 displays as $1,234.50. Because of the #
            // placeholders, a value below 1 such as 0.5 displays as $.50, with no leading zero.
            currencyStyle.DataFormat = xlsWorkBook.CreateDataFormat().GetFormat("$#,###.00");

            ICellStyle wrapStyle = xlsWorkBook.CreateCellStyle();
            wrapStyle.WrapText = true;

            List<IGrouping<ReviewersStipendRowKey, ReviewersStipendRow>> groups = null;
            if (ddlReportType.SelectedValue == "Aggregate")
                groups = rows.GroupBy(r => new ReviewersStipendRowKey { UserId = r.UserId, RoundId = r.RoundId, GroupId = r.GroupId }, new ReviewersStipendRowAggregateComparer()).ToList();
            else
                groups = rows.GroupBy(r => new ReviewersStipendRowKey { UserId = r.UserId, RoundId = r.RoundId, GroupId = r.GroupId }, new ReviewersStipendRowComparer()).ToList();

            foreach (IGrouping<ReviewersStipendRowKey, ReviewersStipendRow> g in groups)
            {
                ReviewersStipendRow firstRow = g.FirstOrDefault();

                var row = xlsWorkSheet.CreateRow(rowCounter);

                colCounter = 0;
                row.CreateCell(colCounter).SetCellValue(firstRow.LastName);
                colCounter++;
                row.CreateCell(colCounter).SetCellValue(firstRow.FirstName);
                colCounter++;
                row.CreateCell(colCounter).SetCellValue(firstRow.Degrees);
                colCounter++;
                row.CreateCell(colCounter).SetCellValue(firstRow.DepartmentName);
                colCounter++;
                row.CreateCell(colCounter).SetCellValue(firstRow.SundryFundNumber);
                colCounter++;

                // A newline separator, together with the wrap style assigned below, puts each
                // round and group on its own line inside one cell. No encoding is needed because
                // the cell holds plain text.
                string rounds = string.Join("\n", g.Select(rr => "Round " + rr.RoundNumber + " Group " + rr.GroupNumber).ToArray());
                var roundsCell = row.CreateCell(colCounter);
                roundsCell.SetCellValue(rounds);
                // Wrapping comes from a style of its own, so the workbook's shared default style,
                // which every other unstyled cell uses, stays as it is.
                roundsCell.CellStyle = wrapStyle;
                colCounter++;

                Int32 applicationsAssigned = 0;
                Decimal subtotal = new Decimal(0);
                Decimal idcAmount = new Decimal(0);
                Decimal total = new Decimal(0);
                foreach (ReviewersStipendRow row2 in g)
                {
                    applicationsAssigned += row2.ApplicationsAssigned;
                    Decimal rowAmount = (Decimal)row2.ApplicationsAssigned * row2.ReviewStipendAmount;
                    subtotal += rowAmount;
                    // Each row's IDC at that row's own IdcPercent, matching the web table.
                    idcAmount += rowAmount * ((Decimal)row2.IdcPercent / new Decimal(100));
                    total = subtotal + idcAmount;
                }

                row.CreateCell(colCounter).SetCellValue(applicationsAssigned);
                colCounter++;

                var subtotalCell = row.CreateCell(colCounter);
                // Decimal is cast to Double because spreadsheet cells store numbers as doubles.
                subtotalCell.SetCellValue((Double)subtotal);
                subtotalCell.CellStyle = currencyStyle;
                colCounter++;

                var idcAmountCell = row.CreateCell(colCounter);
                idcAmountCell.SetCellValue((Double)idcAmount);
                colCounter++;

                var totalCell = row.CreateCell(colCounter);
                totalCell.SetCellValue((Double)total);
                totalCell.CellStyle = currencyStyle;
                colCounter++;

                rowCounter++;
            }

            // After the loop, rowCounter is the number of groups plus one, which is the zero-based
            // index just below the last data row. With 3 groups, row 0 is the header, rows 1 to 3
            // hold data, and the total goes in row 4.
            var totalRow = xlsWorkSheet.CreateRow(rowCounter);
            var totalCellStyle = xlsWorkBook.CreateCellStyle();
            font = xlsWorkBook.CreateFont();
            font.Boldweight = (short)FontBoldWeight.Bold;
            totalCellStyle.SetFont(font);

            var totalLabelCell = totalRow.CreateCell(0);
            totalLabelCell.SetCellValue("Total");
            totalLabelCell.CellStyle = totalCellStyle;

            // colCounter is 10 both after the header and after each data row, so colCounter − 1 is
            // column 9, which is column J, the Total column.
            var totalValueCell = totalRow.CreateCell(colCounter - 1);
            // Sheet rows are zero-based but formula references are one-based. Data rows 1 to n are
            // therefore J2 to J(n+1), and rowCounter equals n+1 here. With 3 groups the formula is
            // SUM(J2:J4).
            totalValueCell.SetCellFormula("SUM(J2:J" + rowCounter + ")");
            totalValueCell.CellStyle = currencyStyle;

            // Evaluating the formula stores its computed result in the file, so a reader that does
            // not recalculate still shows the sum.
            HSSFFormulaEvaluator.EvaluateAllFormulaCells(xlsWorkBook);
            rowCounter++;

            // Columns 0 to 9 are A to J. Auto-sizing runs after every row, the total row included,
            // is written, so the widths fit all of the content.
            for (var i = 0; i <= 9; i++)
            {
                xlsWorkSheet.AutoSizeColumn(i);
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                xlsWorkBook.Write(memoryStream);

                string strPath = "Reviewers-Stipend.xls";

                Response.Clear();
                Response.Buffer = true;
                Response.AddHeader("Content-Disposition", "attachment; filename=" + strPath);
                Response.ContentEncoding = Encoding.UTF8;
                Response.ContentType = "application/ms-excel";
                Response.BinaryWrite(memoryStream.GetBuffer());
                Response.Flush();

                // Response.End stops any further page processing, so only the workbook bytes reach
                // the client. It does this by raising ThreadAbortException.
                Response.End();
            }
        }

        /// <summary>
        /// Calls the search function with five named parameters and maps each result row to
        /// ReviewersStipendRow through AddEntity. Each Parse helper returns null when its control
        /// gives no filter.
        /// </summary>
        private List<ReviewersStipendRow> RunReport()
        {
            string sql = "select * from calberel.ReviewersStipendRows_Search(:GrantIds, :PrincipleInvestigatorIds, :StipendRequestMinDate, :StipendRequestMaxDate, :FundNumber) ";

            return DbSession
                .CreateSQLQuery(sql)
                    .AddEntity(typeof(ReviewersStipendRow))
                    .SetParameter("GrantIds", ParseGrantIds())
                    .SetParameter("PrincipleInvestigatorIds", ParsePrincipleInvestigatorIds())
                    .SetParameter("StipendRequestMinDate", ParseMinDate())
                    .SetParameter("StipendRequestMaxDate", ParseMaxDate())
                    .SetParameter("FundNumber", ParseFundNumber())
                .List<ReviewersStipendRow>().ToList();
        }

        /// <summary>
        /// Returns the selected grant ids joined with commas, for example "4,7". Returns null when
        /// the only selection is "Any". With nothing selected, the result is an empty string rather
        /// than null.
        /// </summary>
        private string ParseGrantIds()
        {
            var grants = lbGrant.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();
            if (grants.Count == 1 && grants.First() == "Any")
                return null;
            return string.Join(",", grants.ToArray()); 
        }

        /// <summary>
        /// Works the same way as ParseGrantIds, but reads the principal-investigator list box.
        /// </summary>
        private string ParsePrincipleInvestigatorIds()
        {
            var people = lbPrincipleInvestigator.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();
            if (people.Count == 1 && people.First() == "Any")
                return null;
            return string.Join(",", people.ToArray());
        }

        /// <summary>
        /// DateTime.TryParse uses the current culture. Text that does not parse returns null, just
        /// as an empty box does.
        /// </summary>
        private DateTime? ParseMinDate()
        {
            DateTime minDate;
            if (tbStipendRequestMinDate.Text.IsNotNullOrEmpty() && DateTime.TryParse(tbStipendRequestMinDate.Text, out minDate))
                return minDate;
            return null;
        }

        private DateTime? ParseMaxDate()
        {
            DateTime maxDate;
            if (tbStipendRequestMaxDate.Text.IsNotNullOrEmpty() && DateTime.TryParse(tbStipendRequestMaxDate.Text, out maxDate))
                return maxDate;
            return null;
        }

        /// <summary>
        /// The fund number is passed on exactly as typed, with no trimming or format check.
        /// </summary>
        private string ParseFundNumber()
        {
            if (tbFundNumber.Text.IsNotNullOrEmpty())
                return tbFundNumber.Text;
            return null;
        }
    }

    /// <summary>
    /// The key has no Equals or GetHashCode of its own, so grouping depends entirely on the
    /// comparer passed to GroupBy.
    /// </summary>
    public class ReviewersStipendRowKey
    {
        public Int32? UserId { get; set; }
        public Int32? RoundId { get; set; }
        public Int32? GroupId { get; set; }
    }

    /// <summary>
    /// Groups keys by UserId alone, and the hash comes from the same field, as GroupBy requires.
    /// Nullable comparison treats two null UserIds as equal, so rows without a user fall into one
    /// group.
    /// </summary>
    public class ReviewersStipendRowAggregateComparer : IEqualityComparer<ReviewersStipendRowKey>
    {
        public bool Equals(ReviewersStipendRowKey x, ReviewersStipendRowKey y)
        {
            return x.UserId == y.UserId;
        }

        public int GetHashCode(ReviewersStipendRowKey r)
        {
            return r.UserId.GetHashCode();
        }
    }

    /// <summary>
    /// Equal keys always produce equal hashes because all three fields feed both methods. Different
    /// keys can collide under XOR, for example when the RoundId and GroupId values are swapped, but
    /// Equals still keeps them apart.
    /// </summary>
    public class ReviewersStipendRowComparer : IEqualityComparer<ReviewersStipendRowKey>
    {
        public bool Equals(ReviewersStipendRowKey x, ReviewersStipendRowKey y)
        {
            return x.UserId == y.UserId && x.RoundId == y.RoundId && x.GroupId == y.GroupId;
        }

        public int GetHashCode(ReviewersStipendRowKey r)
        {
            return r.UserId.GetHashCode() ^ r.RoundId.GetHashCode() ^ r.GroupId.GetHashCode();
        }
    }
}
