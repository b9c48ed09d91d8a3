/*
 * Stores user-built reports and exports them as spreadsheets. New and Edit parse a JSON view
 * model, copy its title, flags, filter expressions and output columns onto a DynamicReport entity,
 * and save it in one transaction. Show loads a saved report, reads the field configuration file,
 * and builds an .xls workbook holding a title, a timestamp, one row per filter expression, a
 * styled header and the result rows. The result rows come from RunReport, which runs SQL built by
 * DynamicReportQuery over a direct PostgreSQL connection rather than the NHibernate session. Saved
 * expressions and columns link to display names and input types through their Scope and FieldName
 * pair.
 */
using System;
using System.IO;
using System.Web.Mvc;
using ZalmeTra.App.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZalmeTra.App.Helpers;
using NHibernate;
using NHibernate.Linq;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using NPOI.HSSF.Model;
using Npgsql;
using System.Configuration;
using System.Data;
using NHibernate.Transform;
using ZalmeTra.App.ViewModels;

namespace ZalmeTra.App.Controllers
{
    public class DynamicReportsController : GmController
    {
        /// <summary>
        /// Builds a new report from the posted JSON and returns the saved entity serialized as
        /// JSON. The child expressions and columns are linked back to the report before the single
        /// SaveOrUpdate call.
        /// </summary>
        [HttpPost]
        public ActionResult New(string reportJson)
        {
            var reportVm = JsonConvert.DeserializeObject<DynamicReportVm>(reportJson);

            var report = new DynamicReport();
            report.Title = reportVm.Title;
            report.UniqueRowsOnly = reportVm.UniqueRowsOnly;
            report.Saved = reportVm.Saved;
            foreach (var expressionVm in reportVm.Expressions)
            {
                var expression = new DynamicReportExpression();
                expression.Invert = expressionVm.Invert;
                expression.OpenBracket = expressionVm.OpenBracket;
                expression.Scope = expressionVm.Scope;
                expression.FieldName = expressionVm.FieldName;
                expression.StringValue = expressionVm.StringValue;
                // String inputs from the view model are converted with helper extensions, so empty
                // or unparsable bounds go through those helpers rather than throwing here.
                expression.DecimalMinValue = expressionVm.DecimalMinValue.ToNullableDecimal();
                expression.DecimalMaxValue = expressionVm.DecimalMaxValue.ToNullableDecimal();
                expression.DateMinValue = expressionVm.DateMinValue.ToNullableDateTime();
                expression.DateMaxValue = expressionVm.DateMaxValue.ToNullableDateTime();
                expression.CloseBracket = expressionVm.CloseBracket;
                expression.BooleanOperator = expressionVm.BooleanOperator;
                expression.Position = expressionVm.Position.ToInt();
                expression.Report = report;
                report.Expressions.Add(expression);
            }

            foreach (var columnVm in reportVm.Columns)
            {
                var column = new DynamicReportColumn();
                column.Scope = columnVm.Scope;
                column.FieldName = columnVm.FieldName;
                column.Position = columnVm.Position.ToInt();
                column.Report = report;
                report.Columns.Add(column);
            }

            // All property changes happen in memory first; the save and commit inside this
            // transaction are what write them to the database.
            using (var tx = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(report);
                tx.Commit();
            }

            return Content(JsonHelper.Serialize(report), "application/json");
        }

        [HttpPost]
        public ActionResult Edit(int id, string reportJson)
        {
            var reportVm = JsonConvert.DeserializeObject<DynamicReportVm>(reportJson);

            var report = DbSession.Get<DynamicReport>(id);
            report.Title = reportVm.Title;
            report.UniqueRowsOnly = reportVm.UniqueRowsOnly;
            report.Saved = reportVm.Saved;
            // Clearing and then re-adding means every posted expression becomes a new object, so
            // the saved set exactly mirrors the posted list rather than being merged with the old
            // one.
            report.Expressions.Clear();
            foreach (var expressionVm in reportVm.Expressions)
            {
                var expression = new DynamicReportExpression();
                expression.Invert = expressionVm.Invert;
                expression.OpenBracket = expressionVm.OpenBracket;
                expression.Scope = expressionVm.Scope;
                expression.FieldName = expressionVm.FieldName;
                expression.StringValue = expressionVm.StringValue;
                expression.DecimalMinValue = expressionVm.DecimalMinValue.ToNullableDecimal();
                expression.DecimalMaxValue = expressionVm.DecimalMaxValue.ToNullableDecimal();
                expression.DateMinValue = expressionVm.DateMinValue.ToNullableDateTime();
                expression.DateMaxValue = expressionVm.DateMaxValue.ToNullableDateTime();
                expression.CloseBracket = expressionVm.CloseBracket;
                expression.BooleanOperator = expressionVm.BooleanOperator;
                expression.Position = expressionVm.Position.ToInt();
                expression.Report = report;
                report.Expressions.Add(expression);
            }

            // Columns are rebuilt in the same clear-and-refill way as the expressions above.
            report.Columns.Clear();
            foreach (var columnVm in reportVm.Columns)
            {
                var column = new DynamicReportColumn();
                column.Scope = columnVm.Scope;
                column.FieldName = columnVm.FieldName;
                column.Position = columnVm.Position.ToInt();
                column.Report = report;
                report.Columns.Add(column);
            }

            using (var tx = DbSession.BeginTransaction())
            {
                DbSession.SaveOrUpdate(report);
                tx.Commit();
            }

            return Content(JsonHelper.Serialize(report), "application/json");
        }

        /// <summary>
        /// Returns the report as a downloadable .xls file built in memory.
        /// </summary>
        public ActionResult Show(int id)
        {
            // The field configuration is a JSON list read from disk on every request; each entry
            // gives a field's scope, name, display label and input type.
            string json = System.IO.File.ReadAllText(Server.MapPath("~/Public/Js/dynamic-report.js"));
            List<DynamicReportFieldConfig> fieldConfigs = JsonConvert.DeserializeObject<List<DynamicReportFieldConfig>>(json);
            var report = DbSession.Get<DynamicReport>(id);
            // HSSF writes the older binary .xls format, which matches the file name and content
            // type returned at the end.
            HSSFWorkbook workbook = HSSFWorkbook.Create(InternalWorkbook.CreateWorkbook());
            HSSFSheet sheet = (HSSFSheet)workbook.CreateSheet("Sheet1");

            int rowIndex = 0;

            // Title
            IRow titleRow = sheet.CreateRow(rowIndex);
            titleRow.CreateCell(0).SetCellValue(report.Title);
            // Merges columns 0 to 10 of this row so the title spans eleven cells.
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, 0, 10));
            rowIndex++;

            // Date
            IRow dateRow = sheet.CreateRow(rowIndex);
            // Uses the server's local clock, in a format such as "03/07/2024 2:05 PM".
            dateRow.CreateCell(0).SetCellValue(DateTime.Now.ToString("MM/dd/yyyy h:mm tt"));
            sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, 0, 10));
            rowIndex++;

            // Blank
            rowIndex++;

            // Writes one row of criteria per expression, in the collection's iteration order.
            // Every expression's Scope and FieldName must match a config entry, since fieldConfig
            // is used without a null check.
            foreach (var expression in report.Expressions)
            {
                DynamicReportFieldConfig fieldConfig = fieldConfigs.Find(fc => fc.Scope == expression.Scope && fc.FieldName == expression.FieldName);
                IRow row = sheet.CreateRow(rowIndex);
                row.CreateCell(0).SetCellValue(expression.Invert ? "NOT" : "");
                row.CreateCell(1).SetCellValue(expression.OpenBracket ? "(" : "");
                row.CreateCell(2).SetCellValue(expression.Scope);
                row.CreateCell(3).SetCellValue(fieldConfig.FieldDisplay);
                if (fieldConfig.InputType == "text" || fieldConfig.InputType == "choice")
                {
                    row.CreateCell(4).SetCellValue(expression.StringValue);
                }
                else if (fieldConfig.InputType == "decimal")
                {
                    // A decimal such as 1234.567 is written as "1234.57" and 3 as "3"; a null
                    // bound leaves the value null.
                    row.CreateCell(4).SetCellValue(expression.DecimalMinValue != null ? expression.DecimalMinValue.Value.ToString("0.##").Replace(".00", "") : null);
                    row.CreateCell(5).SetCellValue(expression.DecimalMaxValue != null ? expression.DecimalMaxValue.Value.ToString("0.##").Replace(".00", "") : null);
                }
                else if (fieldConfig.InputType == "date")
                {
                    row.CreateCell(4).SetCellValue(expression.DateMinValue != null ? expression.DateMinValue.Value.ToString("MM/dd/yyyy") : null);
                    row.CreateCell(5).SetCellValue(expression.DateMaxValue != null ? expression.DateMaxValue.Value.ToString("MM/dd/yyyy") : null);
                }
                row.CreateCell(6).SetCellValue(expression.CloseBracket ? ")" : "");
                // The last expression gets no boolean operator, since nothing follows it.
                if (expression != report.Expressions.Last()) row.CreateCell(7).SetCellValue(expression.BooleanOperator);

                rowIndex++;
            }
            // Together with the next increment, this leaves two empty rows between the criteria
            // block and the header.
            rowIndex++;

            // Blank
            rowIndex++;

            // Header
            int colIndex = 0;
            var headerRow = sheet.CreateRow(rowIndex);
            // Bold white text on a solid royal-blue fill for the column headings.
            var headerStyle = (HSSFCellStyle)workbook.CreateCellStyle();
            var headerFont = workbook.CreateFont();
            headerFont.Boldweight = (short)FontBoldWeight.Bold;
            headerFont.Color = HSSFColor.White.Index;
            headerStyle.SetFont(headerFont);
            headerStyle.FillForegroundColor = HSSFColor.RoyalBlue.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground;
            headerRow.RowStyle = headerStyle; //Apply header style to entire row
            foreach (var column in report.Columns)
            {
                // Header cells are laid out left to right in report.Columns order, which is also
                // the order used for data cells below.
                DynamicReportFieldConfig fieldConfig = fieldConfigs.Find(fc => fc.Scope == column.Scope && fc.FieldName == column.FieldName);
                headerRow.CreateCell(colIndex).SetCellValue(fieldConfig.FieldDisplay);
                colIndex++;
            }

            //bug where RowStyle doesn't work
            for (int c = 0; c < colIndex; c++)
            {
                // Re-applies the header style to each cell that was just created, so only cells 0
                // through colIndex-1 are styled.
                ICell cell = sheet.GetRow(rowIndex).GetCell(c);
                cell.CellStyle = headerStyle;
            }

            rowIndex++;

            // Rows
            var dt = RunReport(fieldConfigs, report);
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                DataRow row = dt.Rows[r];
                IRow excelRow = sheet.CreateRow(rowIndex);
                // Reads result column c by the same index as report column c, so the query's
                // select list must follow report.Columns order.
                for (int c = 0; c < report.Columns.Count; c++)
                {
                    var column = report.Columns.ToList()[c];
                    var fieldConfig = fieldConfigs.Find(fc => fc.Scope == column.Scope && fc.FieldName == column.FieldName);
                    if (fieldConfig.FieldName == "status")
                    {
                        // The status column holds a numeric ReviewStatus value; a null or
                        // non-numeric value leaves the cell uncreated. Two words in the converted
                        // text are then upper-cased.
                        var statusId = row[c].ToString().ToNullableInt();
                        if (statusId != null)
                        {
                            excelRow.CreateCell(c).SetCellValue(((ReviewStatus)statusId).Wordify().Replace("Welvirio", "WELVIRIO").Replace("Priraria", "PRIRARIA"));
                        }
                    }
                    else if (fieldConfig.FieldName == "other-funding-received" || fieldConfig.FieldName == "nce-granted")
                    {
                        // These two fields are booleans shown as Yes or No; a null or unparsable
                        // value leaves the cell empty.
                        var statusBool = row[c].ToString().ToNullableBoolean();
                        if (statusBool != null && statusBool.Value)
                        {
                            excelRow.CreateCell(c).SetCellValue("Yes");
                        }
                        else if (statusBool != null && !statusBool.Value)
                        {
                            excelRow.CreateCell(c).SetCellValue("No");
                        }
                    }
                    else if (fieldConfig.InputType == "date")
                    {
                        // Date results are reformatted as MM/dd/yyyy; other types fall through to
                        // their raw ToString text, so a database null becomes an empty string.
                        var dateVal = row[c].ToString().ToNullableDateTime();
                        if (dateVal != null)
                        {
                            excelRow.CreateCell(c).SetCellValue(dateVal.Value.ToString("MM/dd/yyyy"));
                        }
                    }
                    else
                    {
                        excelRow.CreateCell(c).SetCellValue(row[c].ToString());
                    }
                }
                rowIndex++;
            }

            // Sizing runs after all rows are written, so widths take the criteria and data text
            // sharing these columns into account.
            for (int c = 0; c <= report.Columns.Count; c++)
            {
                sheet.AutoSizeColumn(c);
            }

            byte[] workbookContents;
            // The workbook is serialized to memory so its bytes can be returned directly as the
            // response body.
            using (MemoryStream stream = new MemoryStream())
            {
                workbook.Write(stream);
                workbookContents = stream.ToArray();
            }

            string filename = "GrantManagerDynamicReport.xls";
            // Spaces are stripped from the title for the download name, so "Annual Summary"
            // becomes "AnnualSummary.xls"; an empty title keeps the default name.
            if (report.Title.IsNotNullOrEmpty()) filename = report.Title.Replace(" ", string.Empty) + ".xls";

            return File(workbookContents, "application/ms-excel", filename);
        }

        #region Helpers

        /// <summary>
        /// Runs the report's SQL and loads every result row into a DataTable. The columns, filter
        /// expressions and the unique-rows flag all go into DynamicReportQuery, which builds the
        /// command.
        /// </summary>
        private DataTable RunReport(List<DynamicReportFieldConfig> fieldConfigs, DynamicReport report)
        {
            DynamicReportQuery query = new DynamicReportQuery(fieldConfigs, report.UniqueRowsOnly, report.Columns.ToList(), report.Expressions.ToList());

            DataTable table = new DataTable();
            // Uses its own connection from the "WelvirioDb" connection string, so this query runs
            // outside the NHibernate session and any transaction open on it.
            using (NpgsqlConnection cn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["WelvirioDb"].ConnectionString))
            {
                cn.Open();
                // The command is created without a connection, so one must be assigned before it
                // is executed.
                NpgsqlCommand cmd = query.ToSqlCommand();
                cmd.Connection = cn;
                NpgsqlDataReader dr = cmd.ExecuteReader();
                // Load reads the whole result set, taking the column names and types from the
                // reader.
                table.Load(dr);
                dr.Close();
                cn.Close();
            }

            return table;
        }

        #endregion
    }
}
