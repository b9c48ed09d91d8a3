/*
 * Prepares the dynamic report editor for administrators by handing two JSON strings to the client
 * through hidden fields. On the first request, OnLoad reads the field definitions from a JSON file
 * and fills the choice lists of selected fields from database lookups and fixed values. It stores
 * the result in hfReportFields. It then loads the report named by the reportId query value, or
 * starts a new one, and copies it into view models with numbers and dates as strings, stored in
 * hfReport. OnInit has to set reportId before OnLoad reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalmeTra.App.Helpers;
using ZalmeTra.App.ViewModels;
using ZalmeTra.App.Models;
using Newtonsoft.Json;
using System.IO;
using NHibernate.Criterion;

namespace ZalmeTra.App.Reports.Dynamic
{
    [AspAuthorize(UserRole.Administrator)]
    public class Edit : GmPage
    {
        /// <summary>
        /// Null when the query string has no reportId, in which case OnLoad builds an empty report.
        /// </summary>
        private int? reportId;
        
        protected TextBox tbName;
        protected CheckBox cbUniqueRowsOnly;
        protected Button btnSaveAndRun;
        protected Button btnPreview;
        protected Button btnSaveAndExit;
        protected Button btnCancel;
        protected HiddenField hfReportFields;
        protected HiddenField hfReport;

        /// <summary>
        /// Reads the id before base.OnInit, so it is already set when Init handlers and every later
        /// stage run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (Request.QueryString["reportId"].IsNotNullOrEmpty())
            {
                reportId = Request.QueryString["reportId"].ToNullableInt();
            }
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs on the first request only; on a postback both hidden fields keep the values the
            // browser posted.
            if (!this.Page.IsPostBack)
            {
                //load the report fields
                string json = File.ReadAllText(Server.MapPath("~/Public/Js/dynamic-report.js"));
                // Each lookup below uses FirstOrDefault and then adds to Choices directly, so the
                // file must contain every scope and field name pair named here, or the call throws
                // NullReferenceException.
                var fields = JsonConvert.DeserializeObject<List<DynamicReportFieldConfig>>(json);

                //hack to parse in report content from the app record
                var grantType = fields.FirstOrDefault(fc => fc.Scope == "Application Information" && fc.FieldName == "welvirio-grant-type");
                // Grant types are listed by name, and each choice uses the name as both label and
                // value, so saved expressions hold names rather than ids.
                var grantTypes = DbSession.CreateCriteria<GrantType>().AddOrder(Order.Asc("Name")).List<GrantType>().ToList();
                foreach (var gt in grantTypes)
                {
                    grantType.Choices.Add(new SelectListOption(gt.Name, gt.Name));
                }

                var academicRank = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "academic-rank");
                // Ranks sort by Position first and by Name only to break ties.
                var academicRanks = DbSession.CreateCriteria<AcademicRank>().AddOrder(Order.Asc("Position")).AddOrder(Order.Asc("Name")).List<AcademicRank>().ToList();
                foreach (var a in academicRanks)
                {
                    academicRank.Choices.Add(new SelectListOption(a.Name, a.Name));
                }

                var department = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "department");
                var organizationalUnit = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "grant-organizational-unit");
                // The same department-type units feed two fields, the department and the grant
                // organizational unit, so both offer identical choices.
                var organziationalUnits = DbSession.CreateCriteria<OrganizationalUnit>().Add(Restrictions.Eq("Type", OrganizationalUnitType.Department)).AddOrder(Order.Asc("Name")).List<OrganizationalUnit>().ToList();
                foreach (var o in organziationalUnits)
                {
                    department.Choices.Add(new SelectListOption(o.Name, o.Name));
                    organizationalUnit.Choices.Add(new SelectListOption(o.Name, o.Name));
                }

                var division = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "division");
                var divisions = DbSession.CreateCriteria<OrganizationalUnit>().Add(Restrictions.Eq("Type", OrganizationalUnitType.Division)).AddOrder(Order.Asc("Name")).List<OrganizationalUnit>().ToList();
                foreach (var d in divisions)
                {
                    division.Choices.Add(new SelectListOption(d.Name, d.Name));
                }

                var thematicCenter = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "thematic-center");
                // Unlike the other unit lists, no ordering is applied to thematic centers.
                var thematicCenters = DbSession.CreateCriteria<OrganizationalUnit>().Add(Restrictions.Eq("Type", OrganizationalUnitType.ThematicCenter)).List<OrganizationalUnit>().ToList();
                foreach (var t in thematicCenters)
                {
                    thematicCenter.Choices.Add(new SelectListOption(t.Name, t.Name));
                }

                var gender = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "gender");
                // Fixed choices with the same text as label and value, kept in the order added.
                gender.Choices.Add(new SelectListOption("Male", "Male"));
                gender.Choices.Add(new SelectListOption("Female", "Female"));
                gender.Choices.Add(new SelectListOption("Other", "Other"));
                gender.Choices.Add(new SelectListOption("I choose not to provide", "I choose not to provide"));

                var race = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "race");
                race.Choices.Add(new SelectListOption("American Indian/Alaskan Native/Hawaiian Native", "American Indian/Alaskan Native/Hawaiian Native"));
                race.Choices.Add(new SelectListOption("Asian or Pacific Islander", "Asian or Pacific Islander"));
                race.Choices.Add(new SelectListOption("Black/African", "Black/African"));
                race.Choices.Add(new SelectListOption("White", "White"));
                race.Choices.Add(new SelectListOption("Hispanic", "Hispanic"));
                race.Choices.Add(new SelectListOption("Other", "Other"));
                race.Choices.Add(new SelectListOption("I choose not to provide", "I choose not to provide"));

                var ethnicity = fields.FirstOrDefault(fc => fc.Scope == "PI Demographics" && fc.FieldName == "ethnicity");
                ethnicity.Choices.Add(new SelectListOption("Hispanic", "Hispanic"));
                ethnicity.Choices.Add(new SelectListOption("Non-Hispanic", "Non-Hispanic"));
                ethnicity.Choices.Add(new SelectListOption("Other", "Other"));
                ethnicity.Choices.Add(new SelectListOption("I choose not to provide", "I choose not to provide"));

                var otherfunding = fields.FirstOrDefault(fc => fc.Scope == "Administration" && fc.FieldName == "other-funding-received");
                // Yes and No are shown, but the stored values are the strings True and False.
                otherfunding.Choices.Add(new SelectListOption("Yes", "True"));
                otherfunding.Choices.Add(new SelectListOption("No", "False"));

                var nceGranted = fields.FirstOrDefault(fc => fc.Scope == "Administration" && fc.FieldName == "nce-granted");
                nceGranted.Choices.Add(new SelectListOption("Yes", "True"));
                nceGranted.Choices.Add(new SelectListOption("No", "False"));

                var status = fields.FirstOrDefault(fc => fc.Scope == "Application Information" && fc.FieldName == "status");
                // Every ReviewStatus value except Submitted and Resubmitted becomes a choice. The
                // label is the wordified name with the two listed words upper-cased, and the value
                // is the enum name, so reports compare against enum names.
                var statuses = Enum.GetValues(typeof(ReviewStatus));
                foreach (ReviewStatus s in statuses)
                {
                    if (s == ReviewStatus.Submitted || s == ReviewStatus.Resubmitted)
                        continue;

                    status.Choices.Add(new SelectListOption(s.Wordify().Replace("Welvirio", "WELVIRIO").Replace("Priraria", "PRIRARIA"), s.ToString()));
                }

                // Serialized only after every choice has been added, so the client receives the
                // completed lists.
                hfReportFields.Value = JsonHelper.Serialize(fields);

                //loand the existing report
                DynamicReport report = new DynamicReport();
                if (this.reportId.HasValue)
                {
                    // Get returns null for an unknown or deleted id; the page then acts as a new
                    // report.
                    report = DbSession.Get<DynamicReport>(this.reportId.Value) ?? new DynamicReport();
                }
                else
                {
                    report = new DynamicReport();
                }

                var model = new DynamicReportVm();
                model.Id = report.Id.ToString();
                model.Title = report.Title;

                model.UniqueRowsOnly = report.UniqueRowsOnly;

                // Expressions and columns are copied in the report's collection order, and each
                // Position goes over as a string.
                foreach (var expression in report.Expressions)
                {
                    var r = new DynamicReportExpressionVm();

                    r.Invert = expression.Invert;
                    r.OpenBracket = expression.OpenBracket;
                    r.Scope = expression.Scope;
                    r.FieldName = expression.FieldName;
                    r.StringValue = expression.StringValue;
                    // The format keeps at most two decimals and rounds the rest, so 1234.567
                    // becomes 1234.57 and 5 becomes 5; a null bound stays null.
                    r.DecimalMinValue = expression.DecimalMinValue.HasValue ? expression.DecimalMinValue.Value.ToString("0.##").Replace(".00", "") : null;
                    r.DecimalMaxValue = expression.DecimalMaxValue.HasValue ? expression.DecimalMaxValue.Value.ToString("0.##").Replace(".00", "") : null;
                    // Dates are written as month/day/four-digit year with no time part, and a null
                    // bound stays null.
                    r.DateMinValue = expression.DateMinValue.HasValue ? expression.DateMinValue.Value.ToString("MM/dd/yyyy") : null;
                    r.DateMaxValue = expression.DateMaxValue.HasValue ? expression.DateMaxValue.Value.ToString("MM/dd/yyyy") : null;
                    r.CloseBracket = expression.CloseBracket;
                    r.BooleanOperator = expression.BooleanOperator;
                    r.Position = expression.Position.ToString();

                    model.Expressions.Add(r);
                }

                foreach (var c in report.Columns)
                {
                    var r = new DynamicReportColumnVm();

                    r.Scope = c.Scope;
                    r.FieldName = c.FieldName;
                    r.Position = c.Position.ToString();

                    model.Columns.Add(r);
                }

                hfReport.Value = JsonHelper.Serialize(model);
            }

            // base.OnLoad runs after the hidden fields are filled, so Load handlers see them
            // already set.
            base.OnLoad(e);
        }
    }
}
