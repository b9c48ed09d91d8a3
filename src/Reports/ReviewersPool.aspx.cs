/*
 * Builds a report of the reviewer pool, either as an HTML table shown on the page or as an .xls
 * download, on a page marked with AspAuthorize for administrators. On the first request the page
 * fills five list boxes with filter choices: a fixed list of programs, plus ranks, departments,
 * reviewers and grants read through DbSession, each headed by a preselected "Any". Both handlers
 * call RunReport, which turns the current selections into parameters for a database search
 * procedure and gets back one row per reviewer per recently reviewed grant. Each output then
 * groups those rows by user, takes the profile fields and program flags from the group's first
 * row, and lists the group's grant names in one cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Controllers;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.Models;
using HSSF = NPOI.HSSF.UserModel;
using HSSFUtil = NPOI.HSSF.Util;
using NHibernate;
using NHibernate.Criterion;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace ZalmeTra.App.Reports {
	[AspAuthorize(UserRole.Administrator)]
	public partial class ReviewersPool : GmPage {

		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
		}

		/// <summary>
		/// Fills the filter lists only on the first request; on a postback the items and the user's
		/// selections come back from view state, and filling again would add a second copy of every
		/// option.
		/// </summary>
		protected override void OnLoad(EventArgs e) {
			if (!Page.IsPostBack) {
				// These texts must match the strings RunReport passes to ParseEligibility, because
				// a program is chosen by matching the selected value against them. Only "Any"
				// starts selected.
				var options = new List<SelectListOption>() {
					new SelectListOption("Any", "Any", true),
					new SelectListOption("ADA Pathways", "ADA Pathways"),
					new SelectListOption("Carreras", "Carreras"),
					new SelectListOption("Claflin", "Claflin"),
					new SelectListOption("Deliberative", "Deliberative"),
					new SelectListOption("Ellison", "Ellison"),
					new SelectListOption("FMD", "FMD"),
					new SelectListOption("Goodman", "Goodman"),
					new SelectListOption("Hood Foundation", "Hood Foundation"),
					new SelectListOption("Landenberger", "Landenberger"),
					new SelectListOption("Mallinckrodt", "Mallinckrodt"),
					new SelectListOption("MAO-PSDA", "MAO-PSDA"),
					new SelectListOption("Martin", "Martin"),
					new SelectListOption("MGH-MIT", "MGH-MIT"),
					new SelectListOption("NIH Early Indep", "NIH Early Indep"),
					new SelectListOption("PEW", "PEW"),
					new SelectListOption("SAC Abstracts", "SAC Abstracts"),
					new SelectListOption("Scholars", "Scholars"),
					new SelectListOption("Smith", "Smith"),
					new SelectListOption("Tosteson", "Tosteson")
				};

				foreach (var opt in options) {
					var item = new ListItem(opt.Text, opt.Value);
					item.Selected = opt.Selected;
					// Stores the option's group on the item as an attribute.
					item.Attributes["OptionGroup"] = opt.OptionGroup;
					lbEligibility.Items.Add(item);
				}

				// populate academic rank options
				var academicRanks = DbSession.CreateCriteria<AcademicRank>().AddOrder(Order.Asc("Position")).List<AcademicRank>().ToList();

				// Added as a plain string, so the item's value is "Any", which the Parse methods
				// test for. Rank items are added the same way, so ranks are filtered by name, not
				// by id.
				lbAcademicRank.Items.Add("Any");
				lbAcademicRank.Items[0].Selected = true;

				foreach (var ar in academicRanks) {
					lbAcademicRank.Items.Add(ar.Name);
				}

				// populate department list
				var departments = DbSession.CreateCriteria<Department>().AddOrder(Order.Asc("Name")).List<Department>().ToList();

				// Department items also use their name as their value, so departments reach the
				// procedure as names.
				lbDepartment.Items.Add("Any");
				lbDepartment.Items[0].Selected = true;

				foreach (var dept in departments) {
					lbDepartment.Items.Add(dept.Name);
				}

				// populate reviewer list
				var users = DbSession.CreateCriteria<User>().AddOrder(Order.Asc("LastName")).AddOrder(Order.Asc("FirstName")).Add(Restrictions.Eq("Reviewer", true)).List<User>().ToList();

				// Unlike ranks and departments, reviewer items carry the user id as value and the
				// full name as text. Only users with Reviewer set to true are listed, sorted by
				// last name and then first name.
				lbReviewer.Items.Add("Any");
				lbReviewer.Items[0].Selected = true;

				foreach (var user in users) {
					lbReviewer.Items.Add(new ListItem(user.FullName, user.Id.ToString()));
				}

				// populate grant list
				var grants = DbSession.CreateCriteria<Grant>().AddOrder(Order.Asc("Name")).List<Grant>().ToList();

				// Grant items carry the grant id as value, so the grant filter reaches the
				// procedure as ids.
				lbGrant.Items.Add("Any");
				lbGrant.Items[0].Selected = true;

				foreach (var grant in grants) {
					lbGrant.Items.Add(new ListItem(grant.Name, grant.Id.ToString()));
				}
			}

			// Called after the lists are filled, so handlers of the Load event see the populated
			// lists.
			base.OnLoad(e);
		}

		/// <summary>
		/// Renders the report as a table into a StringWriter and shows it through the literal. The
		/// text is read only after the using block has closed the writer.
		/// </summary>
		protected void RunReportHandler(object sender, EventArgs e) {
			var sw = new StringWriter();
			using (var writer = new HtmlTextWriter(sw)) {
				var data = RunReport();

				// AddAttribute queues an attribute for the next RenderBeginTag, so it must come
				// before the tag it belongs to.
				writer.AddAttribute("class", "table table-bordered");
				writer.RenderBeginTag("table");
				    writer.RenderBeginTag("thead");
				        writer.RenderBeginTag("tr");
				            writer.RenderBeginTag("th");
				                writer.Write("Name");
				            writer.RenderEndTag();

				            writer.RenderBeginTag("th");
				                writer.Write("Degree");
				            writer.RenderEndTag();
				    
				            writer.RenderBeginTag("th");
				                writer.Write("Rank");
				            writer.RenderEndTag();

				            writer.RenderBeginTag("th");
				                writer.Write("Department");
				            writer.RenderEndTag();

				            writer.RenderBeginTag("th");
				                writer.Write("Center");
				            writer.RenderEndTag();

				            writer.RenderBeginTag("th");
				                writer.Write("Email");
				            writer.RenderEndTag();

				            writer.AddAttribute("class", "long-text");
				            writer.RenderBeginTag("th");
				                writer.Write("Administrator Comments");
				            writer.RenderEndTag();

				            writer.AddAttribute("class", "long-text");
				            writer.RenderBeginTag("th");
				                writer.Write("Recently Reviewed");
				            writer.RenderEndTag();

				            // The order of these program headers must match the
				            // RenderBooleanColumn calls in each body row.
				            RenderHeaderColumn(writer, "ADA Pathways");
				            RenderHeaderColumn(writer, "Carreras");
				            RenderHeaderColumn(writer, "Claflin");
				            RenderHeaderColumn(writer, "Deliberative");
				            RenderHeaderColumn(writer, "Ellison");
				            RenderHeaderColumn(writer, "FMD");
				            RenderHeaderColumn(writer, "Goodman");
				            RenderHeaderColumn(writer, "Hood Foundation");
				            RenderHeaderColumn(writer, "Landenberger");
				            RenderHeaderColumn(writer, "Mallinckrodt");
				            RenderHeaderColumn(writer, "MAO-PSDA");
				            RenderHeaderColumn(writer, "Martin");
				            RenderHeaderColumn(writer, "MGH-MIT");
				            RenderHeaderColumn(writer, "NIH Early Indep");
				            RenderHeaderColumn(writer, "PEW");
				            RenderHeaderColumn(writer, "SAC Abstracts");
				            RenderHeaderColumn(writer, "Scholars");
				            RenderHeaderColumn(writer, "Smith");
				            RenderHeaderColumn(writer, "Tosteson");
				        writer.RenderEndTag();
				    writer.RenderEndTag();
				    
				    writer.RenderBeginTag("tbody");
				        // GroupBy keeps groups in the order each user first appears in the
				        // procedure's rows. Every group has at least one row, so r is never null.
				        foreach (var userGroup in data.GroupBy(r => r.UserId)) {
				            var r = userGroup.FirstOrDefault();

				            writer.RenderBeginTag("tr");
				                writer.RenderBeginTag("td");
				                    // Opens the profile in a popup window named userwindow;
				                    // "return false" keeps the main page where it is. Both names
				                    // are HTML-encoded, while the user id is inserted as it
				                    // stands.
				                    writer.Write(string.Format("<a href=\"{0}/Users/View.aspx?userId={1}\" onclick=\"window.open('{0}/Users/View.aspx?userId={1}', 'userwindow', 'width=800, height=600'); return false;\">{2}, {3}</a>", GetWebRoot(), r.UserId, HttpUtility.HtmlEncode(r.LastName), HttpUtility.HtmlEncode(r.FirstName)));
				                writer.RenderEndTag();

				                writer.RenderBeginTag("td");
				                    writer.Write(HttpUtility.HtmlEncode(r.Degrees));
				                writer.RenderEndTag();

				                writer.RenderBeginTag("td");
				                    writer.Write(HttpUtility.HtmlEncode(r.AcademicRank));
				                writer.RenderEndTag();

				                writer.RenderBeginTag("td");
				                    writer.Write(HttpUtility.HtmlEncode(r.DepartmentName));
				                writer.RenderEndTag();

				                writer.RenderBeginTag("td");
				                    writer.Write(HttpUtility.HtmlEncode(r.ThematicCenters));
				                writer.RenderEndTag();

				                writer.RenderBeginTag("td");
				                    writer.Write(HttpUtility.HtmlEncode(r.Email));
				                writer.RenderEndTag();

				                writer.AddAttribute("class", "long-text");
				                writer.RenderBeginTag("td");
				                    writer.Write(HttpUtility.HtmlEncode(r.CommentsAboutReviewer));
				                writer.RenderEndTag();

				                writer.AddAttribute("class", "long-text");
				                writer.RenderBeginTag("td");
				                    // Writes one line per row of the group, which means one per
				                    // recently reviewed grant. Each name is encoded, and the
				                    // "<br>" after it is written raw.
				                    foreach (var g in userGroup.ToList()) {
				                        writer.Write(HttpUtility.HtmlEncode(g.GrantName) + "<br>");
				                    }
				                writer.RenderEndTag();

				                // Program flags come from the group's first row only.
				                RenderBooleanColumn(writer, r.ReviewPathways);
				                RenderBooleanColumn(writer, r.ReviewCarreras);
				                RenderBooleanColumn(writer, r.ReviewClaflin);
				                RenderBooleanColumn(writer, r.ReviewDeliberative);
				                RenderBooleanColumn(writer, r.ReviewEllison);
				                RenderBooleanColumn(writer, r.ReviewFmd);
				                RenderBooleanColumn(writer, r.ReviewGoodman);
				                RenderBooleanColumn(writer, r.ReviewHood);
				                RenderBooleanColumn(writer, r.ReviewLandenberger);
				                RenderBooleanColumn(writer, r.ReviewMallinckrodt);
				                RenderBooleanColumn(writer, r.ReviewMaoPsda);
				                RenderBooleanColumn(writer, r.ReviewMartin);
				                RenderBooleanColumn(writer, r.ReviewMghMit);
				                RenderBooleanColumn(writer, r.ReviewNih);
				                RenderBooleanColumn(writer, r.ReviewPew);
				                RenderBooleanColumn(writer, r.ReviewSacAbstracts);
				                RenderBooleanColumn(writer, r.ReviewScholars);
				                RenderBooleanColumn(writer, r.ReviewSmith);
				                RenderBooleanColumn(writer, r.ReviewTosteson);
				            writer.RenderEndTag();
				        }
				    writer.RenderEndTag();
				writer.RenderEndTag();
			}

			ltrReportOutput.Text = sw.ToString();
		}

		/// <summary>
		/// Builds the same report as an .xls workbook with NPOI and sends it to the browser as a
		/// file download.
		/// </summary>
		protected void ExportReportHandler(object sender, EventArgs e) {
			var data = RunReport();

            // initialize empty workbook;
            var workbook = HSSFWorkbook.Create(NPOI.HSSF.Model.InternalWorkbook.CreateWorkbook());
			
			// initialize first sheet
			var worksheet = (HSSF.HSSFSheet)workbook.CreateSheet("Sheet1");

			int rowCount = 0;
			int columnCount = 0;

			// initialize header row
			var headerRow = worksheet.CreateRow(rowCount);

			// Header style: a bold white font on a solid royal blue fill.
			var cs = (HSSF.HSSFCellStyle)workbook.CreateCellStyle();
            var f = workbook.CreateFont();
            f.Boldweight = (short)FontBoldWeight.Bold;
            f.Color = HSSFColor.White.Index;
            cs.SetFont(f);
			cs.FillForegroundColor = HSSFColor.RoyalBlue.Index;
            cs.FillPattern = FillPattern.SolidForeground;
			headerRow.RowStyle = cs;

			// Unlike the HTML table, the program columns come before Recently Reviewed, which is
			// last here. The data rows below must follow this order. After these 27 calls,
			// columnCount is 27.
			headerRow.CreateCell(columnCount++).SetCellValue("Name");
			headerRow.CreateCell(columnCount++).SetCellValue("Degree");
			headerRow.CreateCell(columnCount++).SetCellValue("Rank");
			headerRow.CreateCell(columnCount++).SetCellValue("Department");
			headerRow.CreateCell(columnCount++).SetCellValue("Center");
			headerRow.CreateCell(columnCount++).SetCellValue("Email");
			headerRow.CreateCell(columnCount++).SetCellValue("Administrator Comments");
			headerRow.CreateCell(columnCount++).SetCellValue("ADA Pathways");
			headerRow.CreateCell(columnCount++).SetCellValue("Carreras");
			headerRow.CreateCell(columnCount++).SetCellValue("Claflin");
			headerRow.CreateCell(columnCount++).SetCellValue("Deliberative");
			headerRow.CreateCell(columnCount++).SetCellValue("Ellison");
			headerRow.CreateCell(columnCount++).SetCellValue("FMD");
			headerRow.CreateCell(columnCount++).SetCellValue("Goodman");
			headerRow.CreateCell(columnCount++).SetCellValue("Hood Foundation");
			headerRow.CreateCell(columnCount++).SetCellValue("Landenberger");
			headerRow.CreateCell(columnCount++).SetCellValue("Mallinckrodt");
			headerRow.CreateCell(columnCount++).SetCellValue("MAO-PSDA");
			headerRow.CreateCell(columnCount++).SetCellValue("Martin");
			headerRow.CreateCell(columnCount++).SetCellValue("MGH-MIT");
			headerRow.CreateCell(columnCount++).SetCellValue("NIH Early Indep");
			headerRow.CreateCell(columnCount++).SetCellValue("PEW");
			headerRow.CreateCell(columnCount++).SetCellValue("SAC Abstracts");
			headerRow.CreateCell(columnCount++).SetCellValue("Scholars");
			headerRow.CreateCell(columnCount++).SetCellValue("Smith");
			headerRow.CreateCell(columnCount++).SetCellValue("Tosteson");
			headerRow.CreateCell(columnCount++).SetCellValue("Recently Reviewed");

			//set each header cell color
			for (int i = 0; i < columnCount; i++) {
				// Row 0 is the header row created above, so each of its 27 cells gets the header
				// style.
				var cell = worksheet.GetRow(0).GetCell(i);

				cell.CellStyle = cs;
			}

			// Data rows start at row 1, directly below the header.
			rowCount++;
			
			// The grant list cells wrap in a style of their own, so the workbook's shared default
			// style stays as it is.
			var wrapStyle = workbook.CreateCellStyle();
			wrapStyle.WrapText = true;

			foreach (var userGroup in data.GroupBy(r => r.UserId)) {
				var r = userGroup.FirstOrDefault();

				// track row and column positions
				var row = worksheet.CreateRow(rowCount);
				// j advances through the same 27 columns as the header: 7 text cells, 19 program
				// flags, then the grant list at index 26.
				int j = 0;

				row.CreateCell(j++).SetCellValue(string.Format("{0}, {1}", r.LastName, r.FirstName));
				row.CreateCell(j++).SetCellValue(r.Degrees);
				row.CreateCell(j++).SetCellValue(r.AcademicRank);
				row.CreateCell(j++).SetCellValue(r.DepartmentName);
				row.CreateCell(j++).SetCellValue(r.ThematicCenters);
				row.CreateCell(j++).SetCellValue(r.Email);
				row.CreateCell(j++).SetCellValue(r.CommentsAboutReviewer);
				CreateBooleanColumn(row, j++, r.ReviewPathways);
				CreateBooleanColumn(row, j++, r.ReviewCarreras);
				CreateBooleanColumn(row, j++, r.ReviewClaflin);
				CreateBooleanColumn(row, j++, r.ReviewDeliberative);
				CreateBooleanColumn(row, j++, r.ReviewEllison);
				CreateBooleanColumn(row, j++, r.ReviewFmd);
				CreateBooleanColumn(row, j++, r.ReviewGoodman);
				CreateBooleanColumn(row, j++, r.ReviewHood);
				CreateBooleanColumn(row, j++, r.ReviewLandenberger);
				CreateBooleanColumn(row, j++, r.ReviewMallinckrodt);
				CreateBooleanColumn(row, j++, r.ReviewMaoPsda);
				CreateBooleanColumn(row, j++, r.ReviewMartin);
				CreateBooleanColumn(row, j++, r.ReviewMghMit);
				CreateBooleanColumn(row, j++, r.ReviewNih);
				CreateBooleanColumn(row, j++, r.ReviewPew);
				CreateBooleanColumn(row, j++, r.ReviewSacAbstracts);
				CreateBooleanColumn(row, j++, r.ReviewScholars);
				CreateBooleanColumn(row, j++, r.ReviewSmith);
				CreateBooleanColumn(row, j++, r.ReviewTosteson);
				// Each grant name is followed by a line break, so a reviewer with two grants gets
				// "A" + NewLine + "B" + NewLine. The wrap style lets those lines show within the
				// cell.
				var sb = string.Empty;

				foreach (var g in userGroup.ToList()) {
					sb += g.GrantName + Environment.NewLine;
				}

				var cell = row.CreateCell(j++);
				cell.SetCellValue(sb);
				cell.CellStyle = wrapStyle;

				rowCount++;
			}

			// auto size columns
			columnCount = 0;

			// Autosizes columns 0 through 10, which covers Name to Deliberative in the header
			// order above. Later columns keep their default width.
			while (columnCount <= 10) {
                worksheet.AutoSizeColumn(columnCount);
				columnCount++;
			}

			// write excel to memory stream			
			using (var ms = new MemoryStream()) {
             	// The workbook is written into memory first, so the whole file is ready before the
             	// response is cleared and filled.
             	workbook.Write(ms);

				// set web response
				Response.Clear();

                Response.Buffer = true;
                // Marks the response as an attachment, so the browser saves it under the name
                // ReviewersPool.xls instead of displaying it.
                Response.AddHeader("Content-Disposition", "attachment; filename=ReviewersPool.xls");
				Response.ContentEncoding = Encoding.UTF8;
				Response.ContentType = "application/ms-excel";
				Response.BinaryWrite(ms.GetBuffer());
				Response.Flush();
				// Ending the response stops the page's normal rendering, so no page markup is
				// added after the file bytes.
				Response.End();
			}
		}

		/// <summary>
		/// Runs the search procedure and returns one row per reviewer per recently reviewed grant,
		/// so a reviewer can appear in several rows. The procedure takes its arguments by position,
		/// so the order of names in the call must match its parameter list. The order of the
		/// SetParameter calls below does not matter.
		/// </summary>
		private List<ReviewersPoolRow> RunReport() {
			// Every named placeholder here needs a matching SetParameter call below. Adding a
			// filter therefore means adding it to this list at the procedure's position and also
			// giving it a value.
			var sql = "select * from ragon.ReviewersPoolRows_Search("
				+ " :ReviewClaflin, :ReviewGoodman, :ReviewMartin, :ReviewMaoPsda, :ReviewMghMit, :ReviewScholars, :ReviewFmd, :ReviewTosteson, :ReviewCarreras, :ReviewEllison,"
				+ " :ReviewPew, :ReviewSmith, :ReviewDeliberative, :ReviewSacAbstracts, :ReviewPathways, :ReviewHood, :ReviewLandenberger, :ReviewMallinckrodt, :ReviewNih, :AcademicRanks, :Departments, :ReviewerIds,"
				+ " :DueDate, :GrantIds) ";

			return DbSession.CreateSQLQuery(sql).AddEntity(typeof(ReviewersPoolRow))
								.SetParameter("ReviewClaflin", ParseEligibility("Claflin"))
								.SetParameter("ReviewGoodman", ParseEligibility("Goodman"))
								.SetParameter("ReviewMartin", ParseEligibility("Martin"))
								.SetParameter("ReviewMaoPsda", ParseEligibility("MAO-PSDA"))
								.SetParameter("ReviewMghMit", ParseEligibility("MGH-MIT"))
								.SetParameter("ReviewScholars", ParseEligibility("Scholars"))
								.SetParameter("ReviewFmd", ParseEligibility("FMD"))
								.SetParameter("ReviewTosteson", ParseEligibility("Tosteson"))
								.SetParameter("ReviewCarreras", ParseEligibility("Carreras"))
								.SetParameter("ReviewEllison", ParseEligibility("Ellison"))
								.SetParameter("ReviewPew", ParseEligibility("PEW"))
								.SetParameter("ReviewSmith", ParseEligibility("Smith"))
								.SetParameter("ReviewDeliberative", ParseEligibility("Deliberative"))
								.SetParameter("ReviewSacAbstracts", ParseEligibility("SAC Abstracts"))
								.SetParameter("ReviewPathways", ParseEligibility("ADA Pathways"))
								.SetParameter("ReviewHood", ParseEligibility("Hood Foundation"))
								.SetParameter("ReviewLandenberger", ParseEligibility("Landenberger"))
								.SetParameter("ReviewMallinckrodt", ParseEligibility("Mallinckrodt"))
								.SetParameter("ReviewNih", ParseEligibility("NIH Early Indep"))
								.SetParameter("AcademicRanks", ParseAcademicRanks())
								.SetParameter("Departments", ParseDepartments())
								.SetParameter("ReviewerIds", ParseReviewerIds())
								.SetParameter("DueDate", ParseDueDate())
								.SetParameter("GrantIds", ParseGrantIds()).List<ReviewersPoolRow>().ToList<ReviewersPoolRow>();
		}

		/// <summary>
		/// Returns null when "Any" is the only selected item, which the procedure receives as no
		/// rank filter. Otherwise it joins the selected rank names with commas, for example
		/// "Professor,Instructor". With nothing selected it returns an empty string.
		/// </summary>
		private string ParseAcademicRanks() {
            var vals = lbAcademicRank.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();

            if (vals.Count == 1 && vals.First() == "Any") return null;

			return string.Join(",", vals.ToArray());
		}

		/// <summary>
		/// Same rule as ParseAcademicRanks, applied to department names.
		/// </summary>
		private string ParseDepartments() {
            var vals = lbDepartment.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();

            if (vals.Count == 1 && vals.First() == "Any") return null;

			return string.Join(",", vals.ToArray());
		}

		/// <summary>
		/// Same rule, but the joined values are user ids, for example "12,40".
		/// </summary>
		private string ParseReviewerIds() {
            var vals = lbReviewer.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();

            if (vals.Count == 1 && vals.First() == "Any") return null;

			return string.Join(",", vals.ToArray());
		}

		/// <summary>
		/// Returns null when the box is empty or its text does not parse as a date under the
		/// current culture, so a mistyped date just means no due-date filter.
		/// </summary>
		private DateTime? ParseDueDate() {
			if (tbDueDate.Text.IsNotNullOrEmpty()) {
				DateTime parsedValue;

				if (DateTime.TryParse(tbDueDate.Text, out parsedValue)) {
					return parsedValue;
				}
			}

			return null;
		}

		/// <summary>
		/// Same rule as the other list filters, giving comma-joined grant ids or null for "Any".
		/// </summary>
		private string ParseGrantIds() {
			var vals = lbGrant.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value).ToList();

			if (vals.Count == 1 && vals.First() == "Any") return null;

			return string.Join(",", vals.ToArray());
		}

		/// <summary>
		/// Returns true or null, never false, so a program that is not selected applies no filter.
		/// SelectedValue is the value of the first selected item only. Example: with only "Any"
		/// selected, "Any".Contains("Claflin") is false, so every program gets null.
		/// </summary>
		private bool? ParseEligibility(string value) {
			if (lbEligibility.SelectedValue.Contains(value)) {
				return true;
			}

			return null;
		}

		/// <summary>
		/// Writes the text without encoding; the callers pass only fixed strings.
		/// </summary>
		private void RenderHeaderColumn(HtmlTextWriter writer, string text) {
			writer.RenderBeginTag("th");
				writer.Write(text);
			writer.RenderEndTag();
		}
				
		/// <summary>
		/// The cell is always written, so the columns stay aligned. It holds an icon element only
		/// when the flag is true.
		/// </summary>
		private void RenderBooleanColumn(HtmlTextWriter writer, bool value) {
			writer.RenderBeginTag("td");
				if (value) {
					writer.AddAttribute("class", "icon-ok");
					writer.RenderBeginTag("i");
					writer.RenderEndTag();
				}
			writer.RenderEndTag();
		}

		/// <summary>
		/// The cell is created in both branches, so every row has all 19 program cells, holding
		/// either a check mark or an empty string.
		/// </summary>
		private void CreateBooleanColumn(IRow r, int j, bool value) {
			if (value)
				r.CreateCell(j).SetCellValue("✔");
			else
				r.CreateCell(j).SetCellValue(string.Empty);
		}
	}
}
